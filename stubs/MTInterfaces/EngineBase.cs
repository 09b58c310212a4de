// Stand-in for the translation program's plug-in interface: the engine a plug-in creates for one language pair.
using System;
using System.Drawing;

namespace RentaZo.MTInterfaces
{
    public abstract class EngineBase : IDisposable
    {
        public abstract ISession CreateLookupSession();

        public abstract void SetProperty(string name, string value);

        public abstract Image SmallIcon { get; }

        public abstract bool SupportsFuzzyCorrection { get; }

        public abstract ISessionForStoringTranslations CreateStoreTranslationSession();

        public abstract void Dispose();
    }
}
