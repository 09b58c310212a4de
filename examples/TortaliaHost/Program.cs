/*
 * Plays the translation program's side for a machine-translation plug-in. It loads the plug-in's
 * settings from a JSON file, then runs the one action given on the command line. options shows the
 * plug-in's dialog and writes back the settings it returns, and check asks whether a language pair
 * is supported. translate creates an engine for the pair and translates the remaining arguments as
 * one batch of segments.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using DraviRio;
using RentaZo.MTInterfaces;

namespace TortaliaHost
{
    /// <summary>
    /// Does the translation program's part for the Tortalia plug-in: keeps its settings in a file,
    /// opens its options dialog, asks about language pairs and translates segments.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Help requests from the plug-in are only printed to the console.
        /// </summary>
        private class HostEnvironment : IEnvironment2
        {
            public void ShowHelp(string topic) => Console.WriteLine("Help topic: " + topic);
        }

        public static int Main(string[] args)
        {
            var settingsFile = "tortalia-settings.json";
            // --settings is recognized only as the first two arguments; they are dropped so that
            // args[0] is the action.
            if (args.Length >= 2 && args[0] == "--settings")
            {
                settingsFile = args[1];
                args = args.Skip(2).ToArray();
            }
            // check needs exactly a source and a target, and translate needs at least one segment
            // after them. options accepts any further arguments without using them.
            if (args.Length == 0 || (args[0] == "check" && args.Length != 3) || (args[0] == "translate" && args.Length < 4) || !new[] { "options", "check", "translate" }.Contains(args[0]))
            {
                Console.Error.WriteLine("usage: TortaliaHost.exe [--settings <file>] options | check <src> <trg> | translate <src> <trg> <segment>...");
                return 2;
            }

            var serializer = new JavaScriptSerializer();
            // With no settings file the plug-in gets empty settings; only options writes the file.
            var settings = File.Exists(settingsFile) ? serializer.Deserialize<PluginSettings>(File.ReadAllText(settingsFile)) : new PluginSettings();
            var plugin = new TortaliaMTPlugin { Environment = new HostEnvironment() };

            switch (args[0])
            {
                case "options":
                    System.Windows.Forms.Application.EnableVisualStyles();
                    File.WriteAllText(settingsFile, serializer.Serialize(plugin.EditOptions(null, settings)));
                    Console.WriteLine("Settings saved to " + settingsFile);
                    return 0;
                case "check":
                    var supported = plugin.IsLanguagePairSupported(new LanguagePairSupportedParams(args[1], args[2], settings));
                    Console.WriteLine("{0} > {1}: {2}", args[1], args[2], supported ? "supported" : "not supported");
                    return supported ? 0 : 1;
                default:
                    EngineBase engine;
                    try
                    {
                        engine = plugin.CreateEngine(args[1], args[2], settings);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                        return 1;
                    }
                    using (engine)
                    {
                        // All segments from args[3] on go to the engine in one call, which yields
                        // one result per segment, in order.
                        var results = engine.CreateLookupSession().TranslateSegments(args.Skip(3).ToArray());
                        foreach (var result in results)
                            Console.WriteLine(result.Exception == null ? result.Translation : "Error: " + result.Exception.Message);
                        // Every result is printed first; the exit code is 1 if any segment failed.
                        return results.Any(r => r.Exception != null) ? 1 : 0;
                    }
            }
        }
    }
}
