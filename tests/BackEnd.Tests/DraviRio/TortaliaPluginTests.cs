/*
 * Tests the Tortalia machine translation plug-in through the methods its host calls: the language
 * pair check, the options dialog, engine creation and batch translation. Settings are built in
 * code and serialized as the host would pass them, and the log goes into a temp folder made for
 * each test. Tests that need the service start a local service host on a shared JSON data file,
 * which each test alters to forbid groups or to fail translation calls. EditOptions blocks while
 * its form is shown, so dialog tests use timers that run in its message loop to drive the form and
 * close any message boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using DraviRio;
using RentaZo.MTInterfaces;
using RentaZo.Tortalia.src.Models;
using Tortalia_JSONclasses;
using TortaliaService;
using Xunit;

namespace BackEnd.Tests.DraviRio
{
    /// <summary>
    /// The plug-in through its entry class against the service stand-in. One class, so the tests
    /// that share the plug-in's static log run one after another.
    /// </summary>
    public class TortaliaPluginTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tortalia-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The environment records help topics, so the help button can be checked without opening a
        /// viewer.
        /// </summary>
        private readonly TortaliaMTPlugin plugin = new TortaliaMTPlugin { Environment = new HelpRecorder() };
        /// <summary>
        /// Only StartService sets this field; Dispose stops the service when it was started, and
        /// the retry test reads its call count.
        /// </summary>
        private TortaliaServiceHost service;

        public TortaliaPluginTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            service?.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Takes the place of the host's environment; ShowHelp adds each requested topic to Topics.
        /// </summary>
        private class HelpRecorder : IEnvironment2
        {
            public readonly List<string> Topics = new List<string>();
            public void ShowHelp(string topic) => Topics.Add(topic);
        }

        /// <summary>
        /// Starts the stand-in on a free loopback port with the test data, changed by the given options.
        /// </summary>
        private string StartService(bool groupsForbidden = false, int failTranslationCalls = 0)
        {
            var serializer = new JavaScriptSerializer();
            // The base data is read from the test output folder and is never changed, because each
            // test writes its own altered copy.
            var data = serializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DraviRio", "tortalia-data.json")));
            data["groupsForbidden"] = groupsForbidden;
            data["failTranslationCalls"] = failTranslationCalls;
            var dataFile = Path.Combine(folder, "data.json");
            File.WriteAllText(dataFile, serializer.Serialize(data));
            // Binding to port 0 lets the system pick a free loopback port, which is read and then
            // released so the service can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            service = new TortaliaServiceHost(port, dataFile);
            service.Start();
            return service.BaseUrl;
        }

        private PluginSettings Settings(string baseUrl, string apiKey, bool logEnabled, params EngineModel[] engines)
        {
            // The log path is the temp folder, so TortaliaMT.log lands where Dispose deletes it.
            var general = new TortaliaMTGeneralSettings { BaseURL = baseUrl, logEnabled = logEnabled, logPath = folder, Engines = engines.ToList() };
            // GetSerializedSettings produces the PluginSettings form that the host passes into the
            // plug-in's methods.
            return new TortaliaMTOptions(general, new TortaliaMTSecureSetting { APIKey = apiKey }).GetSerializedSettings();
        }

        private static EngineModel Engine(int id, string src, string trg) =>
            new EngineModel { Id = id, Uuid = "e-" + id, SourceLanguage = src, TargetLanguage = trg };

        private static T Field<T>(object form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        /// <summary>
        /// Shows the options dialog through the entry class and drives it once it is open; message
        /// boxes it opens are closed and their texts collected.
        /// </summary>
        private PluginSettings RunDialog(PluginSettings settings, List<string> messages, Action<TortaliaMTOptionsForm> drive)
        {
            // Two timers: a timer does not tick again while its own handler waits in a message box.
            using (var closer = new Timer { Interval = 50 })
            using (var driver = new Timer { Interval = 50 })
            {
                closer.Tick += (s, e) =>
                {
                    // Message boxes are found by the name of their form type. Each one adds
                    // "caption: text" to messages before it is closed; if the private text field
                    // is missing, the text part is left empty.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        messages.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box));
                        box.Close();
                    }
                };
                driver.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<TortaliaMTOptionsForm>().FirstOrDefault();
                    if (form != null)
                    {
                        // The driver stops before calling drive, so the form is driven only once,
                        // even though drive itself opens boxes and pumps messages.
                        driver.Stop();
                        drive(form);
                    }
                };
                closer.Start();
                driver.Start();
                // EditOptions shows the form modally, and both timers tick inside its message loop
                // until the dialog closes and the settings come back.
                return plugin.EditOptions(null, settings);
            }
        }

        private static void Connect(TortaliaMTOptionsForm form, string baseUrl, string apiKey)
        {
            Field<TextBox>(form, "tbBaseURL").Text = baseUrl;
            Field<TextBox>(form, "tbAPIKey").Text = apiKey;
            // Validate connects with the typed URL and key, and on success it fills the group and
            // engine lists.
            Field<Button>(form, "btnValidate").PerformClick();
        }

        private static void Check(TortaliaMTOptionsForm form, string uuid)
        {
            // Items[uuid] is null when no row has that key, so checking an unlisted engine throws.
            Field<ListView>(form, "lvEngines").Items[uuid].Checked = true;
        }

        // Job 1: the host asks whether a pair is supported.
        [Fact]
        public void LanguagePairCheck_AnswersFromTheConfiguredEngines()
        {
            // No service listens on this port, so the answer comes from the configured engines
            // alone.
            var settings = Settings("http://127.0.0.1:1", "k", false, Engine(10, "en", "de"));

            Assert.True(plugin.IsLanguagePairSupported(new LanguagePairSupportedParams("eng-US", "ger", settings)));
            // Swapping the same two languages gives false, so the check keeps the pair's
            // direction.
            Assert.False(plugin.IsLanguagePairSupported(new LanguagePairSupportedParams("ger", "eng-US", settings)));
        }

        // Job 2: Connect lists groups and engines, an engine is selected, OK stores the settings.
        [Fact]
        public void OptionsDialog_ConnectSelectAndOk_StoresTheSettings()
        {
            var url = StartService();
            var messages = new List<string>();
            int listed = 0, groups = 0;

            // The starting settings are empty, so everything that gets stored comes from what
            // drive types and selects.
            var stored = RunDialog(Settings("", "", true), messages, form =>
            {
                Connect(form, url, "test-key");
                listed = Field<ListView>(form, "lvEngines").Items.Count;
                groups = Field<ComboBox>(form, "cbGroups").Items.Count;
                Check(form, "e-10");
                Field<Button>(form, "btnHelp").PerformClick();
                Field<Button>(form, "btnOK").PerformClick();
            });

            var options = new TortaliaMTOptions(stored);
            // The test data yields three listed engines and three entries in the group list.
            Assert.Equal(3, listed);
            Assert.Equal(3, groups);
            Assert.Empty(messages);
            Assert.Equal(url, options.GeneralSettings.BaseURL);
            Assert.Equal("test-key", options.SecureSettings.APIKey);
            // -1 is the same value the group resolver gives when no single group fits.
            Assert.Equal(-1, options.GeneralSettings.group.id);
            Assert.Equal(new[] { 10 }, options.GeneralSettings.Engines.Select(e => e.Id));
            Assert.Equal(new[] { "tortalia-by-rentazo-plugin-settings.html" }, ((HelpRecorder)plugin.Environment).Topics);
        }

        // OK without an engine keeps the dialog open; Cancel then leaves the stored settings as they were.
        [Fact]
        public void OptionsDialog_OkWithoutEngineThenCancel_KeepsTheSettings()
        {
            var url = StartService();
            string status = null;

            var stored = RunDialog(Settings("", "", false), new List<string>(), form =>
            {
                Connect(form, url, "test-key");
                // OK with no engine checked keeps the form open and sets the validation label, so
                // Cancel can still be clicked afterwards.
                Field<Button>(form, "btnOK").PerformClick();
                status = Field<Label>(form, "tbAPIKeyValidation").Text;
                Field<Button>(form, "btnCancel").PerformClick();
            });

            var options = new TortaliaMTOptions(stored);
            Assert.Equal("Choose an engine.", status);
            // The stored settings equal the ones passed in: an empty URL and key, and no group,
            // since Settings sets none.
            Assert.Equal(("", ""), (options.GeneralSettings.BaseURL, options.SecureSettings.APIKey));
            Assert.Null(options.GeneralSettings.group);
        }

        // Job 3: the host translates a batch through the engine's lookup session; a pair without an engine fails.
        [Fact]
        public void Translation_TranslatesTheBatchAndRefusesAPairWithoutEngine()
        {
            var settings = Settings(StartService(), "test-key", false, Engine(10, "en", "de"));

            using (var engine = plugin.CreateEngine("eng-GB", "ger-DE", settings))
            {
                // The second segment holds <, & and >, and the expected output keeps them exactly
                // as given, so they come through the request and the response unchanged.
                var results = engine.CreateLookupSession().TranslateSegments(new[] { "The contract is signed.", "Each party pays <5 & more>." });

                Assert.Equal(new[] { "Der Vertrag ist unterschrieben.", "Each Partei zahlt <5 & more>." }, results.Select(r => r.Translation));
                Assert.All(results, r => Assert.Null(r.Exception));
            }
            // No engine is configured for English to French, so creating the engine throws a plain
            // Exception.
            var ex = Assert.Throws<Exception>(() => plugin.CreateEngine("eng", "fre", settings));
            Assert.Equal("No matching engine found!", ex.Message);
        }

        // Job 4: with logging on, each step is a line tagged with the session id and the request tracker.
        [Fact]
        public void Logging_WritesATaggedLinePerStep()
        {
            var settings = Settings(StartService(), "test-key", true, Engine(10, "en", "de"));

            using (var engine = plugin.CreateEngine("eng", "ger", settings))
                engine.CreateLookupSession().TranslateSegments(new[] { "The contract" });

            var lines = File.ReadAllLines(Path.Combine(folder, "TortaliaMT.log"));
            // One batch of one segment gives three log lines: start, request duration and
            // completion.
            Assert.Equal(3, lines.Length);
            Assert.Contains("Translating 1 segment(s)", lines[0]);
            Assert.Contains("Tortalia request duration", lines[1]);
            Assert.Contains("Translation in Tortalia is complete", lines[2]);
            // Words three and four of each line are the two tags. Distinct and Single show that
            // every line shares one session id and one request tracker, each eight hex digits
            // after a T or R prefix.
            var tags = lines.Select(l => string.Join(" ", l.Split(' ').Skip(2).Take(2))).Distinct().ToList();
            Assert.Single(tags);
            Assert.Matches(@"^\[T[0-9a-f]{8}\] \[R[0-9a-f]{8}\]$", tags[0]);
        }

        // Exact mapped codes first, then main languages; the mapping table's keys match case-sensitively.
        [Theory]
        [InlineData("eng-GB", "ger", true)]       // exact, case ignored: en-GB > DE
        [InlineData("eng-029", "fre", true)]      // en-cb maps to en-029
        [InlineData("bos", "spa", false)]         // bs maps to bs-Latn, so plain bs no longer matches
        [InlineData("uzb-UZ", "dut", true)]       // UZ-UZ is no key of the table and stays as it is
        public void LanguagePairMatching(string src, string trg, bool supported)
        {
            // No service is started, because matching reads only the engines in the settings; each
            // engine serves one inline case.
            var settings = Settings("", "", false, Engine(1, "en-GB", "DE"), Engine(3, "en-cb", "fr"), Engine(5, "bs", "es"), Engine(6, "UZ-UZ", "nl"));

            Assert.Equal(supported, plugin.IsLanguagePairSupported(new LanguagePairSupportedParams(src, trg, settings)));
        }

        [Fact]
        public void GroupResolution_OneAvailableGroupOrAll()
        {
            var groups = new List<EngineGroup> { new EngineGroup { id = 1 }, new EngineGroup { id = 2 } };
            var all = new List<Engine>
            {
                new Engine { id = 10, group_id = 1, uuid = "e-10" }, new Engine { id = 11, group_id = 2, uuid = "e-11" },
                new Engine { id = 12, group_id = 1, uuid = "e-12" }, new Engine { id = 14, group_id = 3, uuid = "e-14" },
            };

            // Engines 10 and 12 are both in group 1, and 99 is not in the full list and is
            // skipped, so the result is group 1.
            Assert.Equal(1, TortaliaMTGroupResolver.ResolveGroupId(groups, new List<EngineModel> { Engine(10, "en", "de"), Engine(12, "en", "fr"), Engine(99, "x", "y") }, all));
            // Engines 10 and 11 sit in groups 1 and 2, so no single group fits and -1 is returned.
            Assert.Equal(-1, TortaliaMTGroupResolver.ResolveGroupId(groups, new List<EngineModel> { Engine(10, "en", "de"), Engine(11, "en", "fr") }, all));
            // Engine 14's group 3 is not among the available groups, which also gives -1.
            Assert.Equal(-1, TortaliaMTGroupResolver.ResolveGroupId(groups, new List<EngineModel> { Engine(14, "en", "de") }, all));
            // An engine that is missing from the full list leaves no group to pick.
            Assert.Equal(-1, TortaliaMTGroupResolver.ResolveGroupId(groups, new List<EngineModel> { Engine(99, "en", "de") }, all));
        }

        // A failed translation call is retried once on a freshly looked-up dispatcher; a second failure
        // reaches the host as both exceptions, for every segment.
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Translation_RetriesOnceAfterAFailedDispatcher(int failingCalls)
        {
            // The service fails the given number of translation calls before it answers normally,
            // and logging is on so the log can be checked.
            var settings = Settings(StartService(failTranslationCalls: failingCalls), "test-key", true, Engine(10, "en", "de"));

            TranslationResult[] results;
            using (var engine = plugin.CreateEngine("eng", "ger", settings))
                results = engine.CreateLookupSession().TranslateSegments(new[] { "The contract", "is signed" });

            // Both cases make exactly two calls, because the batch goes out in one call and a
            // failure gets only one retry.
            Assert.Equal(2, service.TranslationCalls);
            var log = File.ReadAllText(Path.Combine(folder, "TortaliaMT.log"));
            if (failingCalls == 1)
            {
                Assert.Equal(new[] { "Der Vertrag", "ist unterschrieben" }, results.Select(r => r.Translation));
                Assert.Contains("Translation in Tortalia is complete after RefreshDispatchUrl", log);
            }
            else
            {
                // When both calls fail, every segment carries an AggregateException that holds two
                // WebExceptions, one from each call.
                Assert.All(results, r => Assert.Equal(2, Assert.IsType<AggregateException>(r.Exception).InnerExceptions.OfType<WebException>().Count()));
                Assert.Contains("Translation failed", log);
            }
        }

        // Groups answering 403 leave only "All"; a wrong key is reported as invalid.
        [Fact]
        public void OptionsDialog_ForbiddenGroupsAndWrongKey()
        {
            var url = StartService(groupsForbidden: true);
            var messages = new List<string>();
            bool groupsEnabled = true;
            int groups = 0, listed = 0;
            string wrongKeyText = null;

            RunDialog(Settings("", "", false), messages, form =>
            {
                Connect(form, url, "test-key");
                groupsEnabled = Field<ComboBox>(form, "cbGroups").Enabled;
                groups = Field<ComboBox>(form, "cbGroups").Items.Count;
                listed = Field<ListView>(form, "lvEngines").Items.Count;
                // Connecting again with a wrong key is reported both on the validation label and
                // in a message box that carries the 401 status.
                Connect(form, url, "wrong-key");
                wrongKeyText = Field<Label>(form, "tbAPIKeyValidation").Text;
                Field<Button>(form, "btnCancel").PerformClick();
            });

            // The group list is disabled and holds a single entry, while the three engines are
            // still listed.
            Assert.False(groupsEnabled);
            Assert.Equal(1, groups);
            Assert.Equal(3, listed);
            Assert.Equal("Could not connect. Check the base URL and the API key.", wrongKeyText);
            Assert.Contains(messages, m => m.Contains("(401)") && m.Contains("API key error"));
        }

        // A second engine for a selected pair is refused; an engine without instances is warned about.
        [Fact]
        public void OptionsDialog_OneEnginePerLanguagePair()
        {
            var url = StartService();
            var messages = new List<string>();

            var stored = RunDialog(Settings(url, "test-key", false), messages, form =>
            {
                // No Connect is needed here: the URL and key are already in the settings, and
                // Check would throw if the rows had not been listed when the form opened.
                Check(form, "e-10");
                Check(form, "e-11");
                // Engine 11 is refused as a second engine for the pair that engine 10 already
                // covers, while engine 13 is kept after a warning that it has no running instance.
                Check(form, "e-13");
                Field<Button>(form, "btnOK").PerformClick();
            });

            Assert.Equal(2, messages.Count);
            Assert.Contains("Another engine for this language pair is already selected", messages[0]);
            Assert.Contains("no running instance", messages[1]);
            // Sorting the ids makes the check independent of the order in which the engines are
            // stored.
            Assert.Equal(new[] { 10, 13 }, new TortaliaMTOptions(stored).GeneralSettings.Engines.Select(e => e.Id).OrderBy(i => i));
        }
    }
}
