/*
 * Reply to a Register request, holding one flag read from the JSON key TMAlreadyRegistered and set
 * by the constructor.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class RegisterResult : Command<Register>
    {
        [JsonProperty("TMAlreadyRegistered")]
        public bool TMAlreadyRegistered { get; private set; }

        public RegisterResult(bool tmAlreadyRegistered) : base(null)
        {
            TMAlreadyRegistered = tmAlreadyRegistered;
        }
    }
}
