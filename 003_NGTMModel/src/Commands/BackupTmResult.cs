/*
 * Reply to TMBackup: the base Command holds the echoed request and any error, and Result carries
 * only a lastModified number.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class BackupTMResult : Command<BackupTM> {
        
        private BackupTMResult():base(null){}
        [JsonProperty("result")]
        public BackupResult Result { get; private set; }

    }
    public class BackupResult {
        [JsonProperty("lastModified")]
        public ulong LastModified { get; private set; }

    }
}
