/*
 * Generic envelope that every result class here derives from: the request comes back as T under
 * "command", and any failure comes back under "error" with a text and an exception id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NGTM.Model.Commands {
    public class Command<T> {
        public Command(T cmd) { Value = cmd; }
        [JsonProperty("command")]
        public T Value { get; private set; }
        [JsonProperty("error")]
        public Error ErrorObj { get; private set; }

        public class Error {
            [JsonProperty("text")]
            public string Text { get; private set; }
            /// <summary>
            /// StringEnumConverter matches exceptionId by member name, so renaming a member changes
            /// what is recognised while reordering does not. A name not listed here makes
            /// deserialization fail.
            /// </summary>
            [JsonProperty("exceptionId")]
            [JsonConverter(typeof(StringEnumConverter))]
            public ExceptionIdType ExceptionId { get; private set; }

            public enum ExceptionIdType {
                UNKNOWN_ERROR,
                TMAlreadyExists,
                TMAlreadyRegisteredWithLocationException
            }
        }
    }
}
