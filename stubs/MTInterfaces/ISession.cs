// Stand-in for the translation program's plug-in interface: the sessions an engine hands to the host.
using System;

namespace RentaZo.MTInterfaces
{
    /// <summary>
    /// A lookup session: the host translates a batch of segments in one call and gets one result per segment.
    /// </summary>
    public interface ISession
    {
        TranslationResult[] TranslateSegments(string[] segments);
    }

    /// <summary>
    /// A session through which the host would store translations; the host of this project stores none.
    /// </summary>
    public interface ISessionForStoringTranslations
    {
    }

    /// <summary>
    /// The translation of one segment, or the exception that kept it from being translated.
    /// </summary>
    public class TranslationResult
    {
        public string Translation { get; set; }

        public Exception Exception { get; set; }
    }
}
