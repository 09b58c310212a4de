/*
 * Checks that the shared resource manager returns English text for a known key and returns an
 * unknown key unchanged.
 */
using RentaZo.Common;
using Xunit;

namespace BackEnd.Tests.Common
{
    public class ResourceTests
    {
        [Fact]
        public void KnownKeyGivesEnglishTextAndUnknownKeyGivesTheKey()
        {
            Assert.Equal("Warning", RentaZoResourceManager.Instance.GetString("ClipboardLookupTool.Warning"));
            Assert.Equal("No.Such.Key", RentaZoResourceManager.Instance.GetString("No.Such.Key"));
        }
    }
}
