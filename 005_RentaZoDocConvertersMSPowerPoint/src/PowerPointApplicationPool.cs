/*
 * A single shared pool, reached through Instance, whose override gives the OfficeApplicationPool
 * base a new PowerPoint application wrapper each time it calls CreateApplicationClass.
 */
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.PowerPointInteropWrappers;

namespace RentaZo.DocConverters.MSPowerPoint
{
    /// <summary>
    /// Hands out PowerPoint instances.
    /// </summary>
    public class PowerPointApplicationPool : OfficeApplicationPool
    {
        public static PowerPointApplicationPool Instance { get; } = new PowerPointApplicationPool();

        protected override object CreateApplicationClass()
        {
            return new ApplicationClassWrapper();
        }
    }
}
