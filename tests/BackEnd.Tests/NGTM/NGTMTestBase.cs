/*
 * Shared setup for the NGTM tests: every test instance gets a unique temp folder and an
 * NGTMWrapper initialized on it, and Dispose stops the engine and deletes the folder. The helpers
 * build commands, segments, TMs, entries and queries with defaults, so tests pass only the values
 * they check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NGTM;
using NGTM.Model;
using NGTM.Model.Commands;
using Xunit;

namespace BackEnd.Tests.NGTM
{
    // The engine is one per process: every NGTM test class joins this collection, so they never run in parallel.
    [CollectionDefinition("NGTM")]
    public class NGTMCollection { }

    /// <summary>Starts the engine on a fresh TM folder for each test and stops it afterwards.</summary>
    public abstract class NGTMTestBase : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ngtm-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly NGTMWrapper Ngtm = new NGTMWrapper();

        /// <summary>
        /// The engine starts in the constructor, so every test begins with it running.
        /// </summary>
        protected NGTMTestBase() { Ngtm.Initialize(new InitCommand(Folder)); }

        public void Dispose()
        {
            Ngtm.UnInit();
            // The folder is checked first, since a test may never create it.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Tags default to an empty list; format ranges are always empty.
        /// </summary>
        protected static Segment Seg(string text, List<Tag> tags = null) => new Segment(tags ?? new List<Tag>(), new List<FormatRange>(), text);

        protected static Command<T> Cmd<T>(T value) => new Command<T>(value);

        /// <summary>
        /// A null path leaves the location to the engine; the job tests show it becomes a folder
        /// named after the TM under Folder.
        /// </summary>
        protected void CreateTM(string name, string src = "en", string trg = "de", bool readOnly = false, bool? multiple = null,
            MutableTMProperties.ContextType context = MutableTMProperties.ContextType.None, string path = null)
        {
            Ngtm.Create(Cmd(new Create(name, null, new CoreTMProperties(
                new ImmutableTMProperties(context, src, trg, allowMultipleTranslations: multiple),
                new MutableTMProperties(isReadOnly: readOnly)), path)));
        }

        /// <summary>
        /// rootId goes in as the last Entry argument.
        /// </summary>
        protected AddResult Add(string tm, string source, string target, Dictionary<string, MetaItem> metas = null, ulong? rootId = null)
            => Ngtm.AddEntry(Cmd(new AddEntry(tm, new Entry(Seg(source), Seg(target), null, null, null, metas, rootId)))).Result;

        /// <summary>
        /// Sends a single query and returns the hits of its only result.
        /// </summary>
        protected List<LookupResult.Result.Hit> Lookup(string tm, string text, TMSettings settings = null)
            => Ngtm.Lookup(Cmd(new Lookup(tm, new List<Lookup.Query> { new Lookup.Query(Seg(text), null, null, null) }, settings))).Results[0].Hits;

        /// <summary>
        /// Requests entries with the arguments 0 and 100, enough for the few entries these tests
        /// add.
        /// </summary>
        protected List<EntryExtended> Entries(string tm) => Ngtm.GetEntries(Cmd(new GetEntries(tm, 0, 100))).Result.Entries;

        /// <summary>
        /// Searches one text with fixed sort parameters; only the text and the search side vary.
        /// </summary>
        protected ConcordanceResult Concordance(string tm, string text, bool targetSearch = false)
            => Ngtm.Concordance(Cmd(new Concordance(tm, new List<string> { text }, targetSearch, false, false, 50, null,
                new SortParams(ColumnField.Source, MetaField.ModifTime, FirstLastField.Last, true))));
    }
}
