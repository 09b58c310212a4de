/*
 * Owns the process-wide link to the native TMCompact.dll engine. Initialize builds the single
 * instance under a lock, and its constructor sets up a JSON serializer and starts the engine.
 * Instance then hands that object out, and UnInit finishes the engine and clears it so that
 * Initialize can run again. Command is the one route to the engine: it serializes a request to
 * UTF-8 JSON, has the engine create and run a command, deserializes the reply straight from engine
 * memory, and then destroys the native command.
 */
using NGTM.Diagnostics;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace NGTM
{
    internal sealed class NGTMEngineLibHandler
    {
        private static NGTMEngineLibHandler instance = null;
        private static object instanceLock = new object();

        static Meter meterJsonSerialize = new Meter();
        static Meter meterJsonDeserialize = new Meter();
        static Meter meterExecuteCommand = new Meter();
        static Meter meterDestroyCommand = new Meter();

        [DllImport("TMCompact.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool TMCompactInit([In] byte[] configStringUtf8, [In] UInt64 configStringUtf8Len);

        [DllImport("TMCompact.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool TMCompactCreateAndExecuteCommand([In] byte[] jsonStringUtf8InputCommand, [In] UInt64 jsonStringUtf8InputCommandLen,
            out IntPtr createdCommand, out IntPtr jsonStringUtf8OutputCommand, out UInt64 jsonStringUtf8OutputCommandLen);

        [DllImport("TMCompact.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void TMCompactDestroyCommand([In] IntPtr createdCommand);

        [DllImport("TMCompact.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool TMCompactFinish();

        /// <summary>
        /// Created once in the constructor and shared by every Command call for both writing
        /// requests and reading replies.
        /// </summary>
        private JsonSerializer serializer;

        private NGTMEngineLibHandler(string initConfigJsonString)
        {
            // Null properties are left out of requests, so unset optional fields never reach the
            // engine, and no indentation is added.
            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None
            };
            serializer = JsonSerializer.Create(settings);

            var initConfigUtf8Bytes = Encoding.UTF8.GetBytes(initConfigJsonString);
            var initConfigUtf8BytesLen = (UInt64)initConfigUtf8Bytes.Length;
            // The byte length is passed alongside the array because Encoding.UTF8.GetBytes adds no
            // terminator.
            var successInit = TMCompactInit(initConfigUtf8Bytes, initConfigUtf8BytesLen);
            // Throwing here leaves the instance field unassigned in Initialize, so a later
            // Initialize may try again.
            if (!successInit)
                throw new System.InvalidOperationException("Initializing the NGTM engine failed. Configuration input string was: " + initConfigJsonString);
        }

        public static void Initialize(string initConfigJsonString)
        {
            lock (instanceLock)
            {
                // A second Initialize without UnInit in between throws instead of replacing the
                // running instance.
                if (instance != null)
                    throw new System.InvalidOperationException("NGTMEngineLibHandler singleton is already initialized.");

                instance = new NGTMEngineLibHandler(initConfigJsonString);
            }
        }

        public static void UnInit()
        {
            lock (instanceLock)
            {
                // Finishing the engine and clearing the field happen under the same lock, so
                // Initialize cannot set a new instance between the two steps.
                TMCompactFinish();

                instance = null;
            }
        }

        /// <summary>
        /// Reads the field once without the lock and, if it was null, again under it, then returns
        /// what it read. Callers get an exception instead of null when the engine is not
        /// initialized.
        /// </summary>
        public static NGTMEngineLibHandler Instance
        {
            get
            {
                var current = instance;
                if (current == null)
                {
                    lock (instanceLock)
                    {
                        current = instance;
                        if (current == null)
                            throw new System.InvalidOperationException("NGTMEngineLibHandler singleton is not initialized yet.");
                    }
                }

                return current;
            }
        }

        /// <summary>
        /// Returns the engine's success flag. The reply is deserialized into commandJsonResult
        /// whether or not the flag is true, so callers read error details from it after a failure.
        /// </summary>
        public unsafe Boolean Command<TCommand, TResult>(TCommand commandJson, out TResult commandJsonResult)
        {
            IntPtr createdCommand = IntPtr.Zero;
            Boolean success = false;
            try
            {
                var ms = new MemoryStream(4096);
                // Passing false means no byte order mark is written, so the engine receives bare
                // JSON; the same encoding object decodes the reply.
                var encoding = new UTF8Encoding(false);
                var writer = new StreamWriter(ms, encoding);
                var jsonWriter = new JsonTextWriter(writer);
                serializer.Serialize(jsonWriter, commandJson);
                // Flushing pushes the text buffered in the JsonTextWriter and StreamWriter into
                // ms; without it ms.Length would miss the tail of the request.
                jsonWriter.Flush();
                // GetBuffer returns the whole internal array, which can be longer than the data
                // (4096 bytes for a 120-byte request), so ms.Length, not the array length, tells
                // the engine how many bytes count.
                byte[] commandUtf8Bytes = ms.GetBuffer();
                UInt64 commandUtf8BytesLen = (UInt64)ms.Length;

                IntPtr resultUtf8Bytes = IntPtr.Zero;
                UInt64 resultUtf8BytesLen = 0;
                success = TMCompactCreateAndExecuteCommand(commandUtf8Bytes, commandUtf8BytesLen, out createdCommand, out resultUtf8Bytes, out resultUtf8BytesLen);

                // Wraps the engine's output pointer as a read-only stream of exactly
                // resultUtf8BytesLen bytes without copying it, which is why the method is unsafe.
                var resultStream = new UnmanagedMemoryStream((byte*)resultUtf8Bytes.ToPointer(), (long)resultUtf8BytesLen, (long)resultUtf8BytesLen, FileAccess.Read);
                var reader = new StreamReader(resultStream, encoding);
                var jsonReader = new JsonTextReader(reader);
                // Reading the reply here, before the finally block destroys the command, keeps
                // every read of engine memory ahead of its destruction.
                commandJsonResult = serializer.Deserialize<TResult>(jsonReader);
            }
            finally
            {
                // Runs even when serialization or deserialization throws, so the native command is
                // handed back on every path.
                TMCompactDestroyCommand(createdCommand);
            }

            return success;
        }

        /// <summary>
        /// Finishes the engine only for the live instance. One that UnInit discarded, or whose
        /// initialization failed, must not finish the engine of the instance after it.
        /// </summary>
        ~NGTMEngineLibHandler()
        {
            if (instance == this)
                TMCompactFinish();
        }
    }
}
