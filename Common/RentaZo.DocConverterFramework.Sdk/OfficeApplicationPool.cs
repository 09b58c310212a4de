namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// Hands out instances of one Office application. Each call starts a new instance, so the
    /// caller always owns (and releases) what it gets.
    /// </summary>
    public abstract class OfficeApplicationPool
    {
        protected abstract object CreateApplicationClass();

        public object GetOfficeApplicationClass()
        {
            bool startedByUs = false;
            return GetOfficeApplicationClass(ref startedByUs);
        }

        public object GetOfficeApplicationClass(ref bool startedByUs)
        {
            object app = CreateApplicationClass();
            startedByUs = true;
            return app;
        }
    }
}
