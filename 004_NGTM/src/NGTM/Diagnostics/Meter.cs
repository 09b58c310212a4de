/*
 * Timing hooks with empty bodies; every call is dropped at compile time unless the caller defines
 * NGTM_DIAGNOSTICS_METERS.
 */
using System.Diagnostics;

namespace NGTM.Diagnostics
{
    public class Meter
    {
        [Conditional("NGTM_DIAGNOSTICS_METERS")]
        public void Initialize(string name) 
        {
        }

        [Conditional("NGTM_DIAGNOSTICS_METERS")]
        public void Start()
        {
        }

        [Conditional("NGTM_DIAGNOSTICS_METERS")]
        public void Stop()
        {
        }
    }
}
