using System.ComponentModel;

namespace RentaZo.Controls
{
    public static class DesignHelper
    {
        /// <summary>
        /// True while a designer, not the program, is creating the control.
        /// </summary>
        public static bool IsDesigning()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }
    }
}
