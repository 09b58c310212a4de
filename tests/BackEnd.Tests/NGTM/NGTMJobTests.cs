/*
 * Runs each job of the TM library once through NGTMWrapper: starting and stopping the engine, the
 * TM lifecycle, entries, lookup, concordance, backup, restore and migration, legacy import, edit
 * sessions and progress. Each test starts from the base class, which initializes the engine on an
 * empty folder and stops it afterwards, and builds its TMs and entries with the base helpers. Some
 * tests restart the engine or register folders whose tm.json they write by hand to reach states
 * the create job does not produce.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NGTM;
using NGTM.Exceptions;
using NGTM.Model;
using NGTM.Model.Commands;
using Xunit;

namespace BackEnd.Tests.NGTM
{
    /// <summary>One test per job of the TM library, through NGTMWrapper and the stand-in engine.</summary>
    [Collection("NGTM")]
    public class NGTMJobTests : NGTMTestBase
    {
        [Fact]
        public void EngineStartsStops_KeepsTheTMsOfItsFolder_OrInMemoryForTempDB()
        {
            CreateTM("Kept");
            // Initializing a running engine throws, and calls after UnInit throw, so each restart
            // needs UnInit first.
            Assert.Throws<InvalidOperationException>(() => Ngtm.Initialize(new InitCommand(Folder)));
            Ngtm.UnInit();
            Assert.Throws<InvalidOperationException>(() => Ngtm.List(Cmd(new List())));
            // Started again on the same folder, the engine lists the TM created before the
            // restart, so TMs persist in their folder.
            Ngtm.Initialize(new InitCommand(Folder));
            Assert.Equal(new[] { "Kept" }, Ngtm.List(Cmd(new List())).Result.List.Select(t => t.Name));

            Ngtm.UnInit();    // the temp-DB engine keeps its TMs in memory only
            // The test ends with this engine running, which the base Dispose then stops.
            Ngtm.Initialize(InitCommand.CreateTempTMOnly(null, "E", false, ""));
            CreateTM("Temp");
            Add("Temp", "In memory.", "Im Speicher.");
            var temp = Assert.Single(Ngtm.List(Cmd(new List())).Result.List);
            // A TM of the temp-DB engine has an empty location.
            Assert.Equal(("Temp", ""), (temp.Name, temp.Location));
            Assert.Single(Lookup("Temp", "In memory."));
        }

        [Fact]
        public void TMLifecycle_CreateOpenPropsRenameDetachRegisterDelete()
        {
            // The languages are fixed at creation as immutable properties, while the description
            // is set afterwards as a mutable one.
            CreateTM("Old", "en", "fr");
            Ngtm.Open(Cmd(new Open("Old")));
            Ngtm.SetProperties(Cmd(new SetProperties("Old", new CoreTMProperties(null, new MutableTMProperties(description: "news")))));
            var props = Ngtm.GetProperties(Cmd(new GetProperties("Old"))).Result;
            Assert.Equal(("en", "fr", "news"), (props.Properties.ImmutableProperties.SourceLanguage, props.Properties.ImmutableProperties.TargetLanguage, props.Properties.MutableProperties.Description));

            Ngtm.Rename(Cmd(new Rename("Old", "New")));
            // List takes a name pattern; "N*" matches only the renamed TM.
            var tm = Assert.Single(Ngtm.List(Cmd(new List("N*"))).Result.List);
            // Renaming also moves the TM to a folder named after its new name.
            Assert.Equal(("New", Path.Combine(Folder, "New")), (tm.Name, tm.Location));

            // Detach removes the TM from the list but leaves its files, so it can be registered
            // again from tm.Location under another name.
            Ngtm.Detach(Cmd(new Detach("New")));
            Assert.Empty(Ngtm.List(Cmd(new List())).Result.List);
            // The first register reports a new registration; repeating it with the same name and
            // location reports TMAlreadyRegistered instead of throwing.
            Assert.False(Ngtm.Register(Cmd(new Register("Back", tm.Location))).TMAlreadyRegistered);
            Assert.True(Ngtm.Register(Cmd(new Register("Back", tm.Location))).TMAlreadyRegistered);

            Ngtm.DeleteTM(Cmd(new DeleteTM("Back")));
            // Unlike Detach, DeleteTM removes the TM's files.
            Assert.False(File.Exists(Path.Combine(tm.Location, "tm.json")));
            Assert.Empty(Ngtm.List(Cmd(new List())).Result.List);
        }

        [Fact]
        public void Entries_AddUpdateGetDelete()
        {
            CreateTM("T");
            var first = Add("T", "Good morning.", "Guten Morgen.");
            // A new entry is its own root: RootId equals Id.
            Assert.Equal((AddEntryResultType.Inserted, first.Id), (first.ResultType, first.RootId));
            // Adding the identical pair again changes nothing.
            Assert.Equal(AddEntryResultType.NoChange, Add("T", "Good morning.", "Guten Morgen.").ResultType);
            // Snapshot of the entry taken before the next add, used below as a stale copy.
            var before = Ngtm.GetEntry(Cmd(new GetEntry("T", first.Id))).Result.Entry;
            var second = Add("T", "Good morning.", "Morgen!");    // same source, single translation: a new version
            Assert.Equal((AddEntryResultType.Updated, first.Id), (second.ResultType, second.RootId));
            // Updating from the stale snapshot is refused with EntryAlreadyModified, since the
            // entry changed after it was read.
            Assert.Equal(AddEntryResultType.EntryAlreadyModified, Ngtm.UpdateEntry(Cmd(new UpdateEntry("T", before))).Result.ResultType);

            // The last Entry argument is the root ID that the update targets.
            var update = new Entry(Seg("Good morning."), Seg("Moin."), null, null, null, null, first.Id);
            Assert.Equal(AddEntryResultType.Updated, Ngtm.UpdateEntry(Cmd(new UpdateEntry("T", update))).Result.ResultType);
            var got = Ngtm.GetEntry(Cmd(new GetEntry("T", first.Id))).Result;
            Assert.Equal((GetResult.Exists, "Moin."), (got.GetResult, got.Entry.Target.Text));

            Add("T", "Good night.", "Gute Nacht.");
            Assert.Equal(new[] { "Good morning.", "Good night." }, Entries("T").Select(e => e.Source.Text));
            Ngtm.DeleteEntry(Cmd(new DeleteEntry("T", first.Id, true)));
            // After DeleteEntry the ID reports Deleted, whereas an ID never used reports Invalid.
            Assert.Equal(GetResult.Deleted, Ngtm.GetEntry(Cmd(new GetEntry("T", first.Id))).Result.GetResult);
            Assert.Equal(GetResult.Invalid, Ngtm.GetEntry(Cmd(new GetEntry("T", 999))).Result.GetResult);
        }

        [Fact]
        public void Lookup_ScoresBySimilarityToTheStoredSource()
        {
            CreateTM("T");
            Add("T", "The cat sat on the mat.", "Die Katze saß auf der Matte.");
            Add("T", "Press the green button.", "Drücken Sie die grüne Taste.");

            // An exact source match scores 100, and only that entry is returned.
            Assert.Equal(100, Assert.Single(Lookup("T", "The cat sat on the mat.")).Score);
            // "a" in place of "the" gives a fuzzy match; the hit still carries the stored target.
            var fuzzy = Assert.Single(Lookup("T", "The cat sat on a mat."));
            Assert.InRange(fuzzy.Score, 50, 99);
            Assert.Equal("Die Katze saß auf der Matte.", fuzzy.Target.Text);
            // With no similar source, Lookup returns no hits rather than a low score.
            Assert.Empty(Lookup("T", "Something else entirely"));
            // Reverse lookup searches the targets and returns the stored source as the hit's
            // Target.
            var reverse = Assert.Single(Lookup("T", "Drücken Sie die grüne Taste.", new TMSettings(reverseLookup: true)));
            Assert.Equal((100, "Press the green button."), (reverse.Score, reverse.Target.Text));
        }

        [Fact]
        public void Concordance_ReturnsEntriesWithTheRangesOfTheSearchedText()
        {
            CreateTM("T");
            Add("T", "Press the green button.", "Drücken Sie die grüne Taste.");
            Add("T", "The green light is on.", "Das grüne Licht ist an.");
            Add("T", "Stop.", "Halt.");

            // Upper-case "GREEN" finds "green", so matching ignores case; "Stop." is not counted.
            var res = Concordance("T", "GREEN");
            Assert.Equal(2UL, res.TotalResultsNum);
            // Ranges are character offsets into the source: "green" starts at index 10 in "Press
            // the green button." and at 4 in "The green light is on.", each of length 5.
            Assert.Equal(new[] { (10, 5), (4, 5) }, res.Result.Select(r => (r.TextRanges[0].Start, r.TextRanges[0].Length)));
            // With targetSearch the ranges point into the target text.
            var target = Assert.Single(Concordance("T", "Licht", targetSearch: true).Result);
            Assert.Equal("Das grüne Licht ist an.".IndexOf("Licht"), target.TextRanges[0].Start);
        }

        [Fact]
        public void BackupRestoreAndMigrate()
        {
            CreateTM("T");
            Add("T", "One.", "Eins.");
            var backup = Path.Combine(Folder, "T.bak");
            // A backup reports a positive LastModified.
            Assert.True(Ngtm.BackupTM(Cmd(new BackupTM("T", backup))).Result.LastModified > 0);
            // Restoring under a new name gives a second TM that holds the backed-up entry.
            Ngtm.RestoreTM(Cmd(new RestoreTM("Copy", backup, null, null, null)));
            Assert.Equal("Eins.", Assert.Single(Entries("Copy")).Target.Text);

            // a TM of the older schema (version 1: entries without IDs) must be migrated before it opens
            var old = Path.Combine(Folder, "old");
            Directory.CreateDirectory(old);
            File.WriteAllText(Path.Combine(old, "tm.json"), "{\"version\":1,\"entries\":[{\"source\":{\"text\":\"Two.\"},\"target\":{\"text\":\"Zwei.\"}}]}");
            Ngtm.Register(Cmd(new Register("Old", old)));
            // Open refuses the version-1 TM until Migrate reports Success; after that it opens.
            Assert.Throws<DBSchemaStateNonCompatibleException>(() => Ngtm.Open(Cmd(new Open("Old"))));
            Assert.Equal(DBMigrationResult.Success, Ngtm.Migrate(Cmd(new Migrate("Old", "m1"))).Result.DBMigrationResult);
            Ngtm.Open(Cmd(new Open("Old")));
            // The migrated entry must carry an ID other than ulong.MaxValue.
            Assert.NotEqual(ulong.MaxValue, Assert.Single(Entries("Old")).ID);
        }

        [Fact]
        public void LegacyImport_AddsTheEntriesAndSchemaOfTheFile()
        {
            CreateTM("T");
            var file = Path.Combine(Folder, "legacy.mtx");
            // The file brings a schema item Client with choices A and B, a description and two
            // entries.
            File.WriteAllText(file, "{\"schema\":{\"Client\":{\"type\":2,\"choices\":[\"A\",\"B\"]}},\"props\":{\"description\":\"old\"}," +
                "\"entries\":[{\"source\":{\"text\":\"Yes.\"},\"target\":{\"text\":\"Ja.\"}},{\"source\":{\"text\":\"No.\"},\"target\":{\"text\":\"Nein.\"}}]}");
            Ngtm.LegacyImport(Cmd(new LegacyTMImport("T", "imp", file)));
            // The entries are appended in file order, and the file's description and choices
            // become the TM's.
            Assert.Equal(new[] { "Ja.", "Nein." }, Entries("T").Select(x => x.Target.Text));
            var mutable = Ngtm.GetProperties(Cmd(new GetProperties("T"))).Result.Properties.MutableProperties;
            Assert.Equal(("old", "A|B"), (mutable.Description, string.Join("|", mutable.MetaScheme["Client"].Choices)));
        }

        [Fact]
        public void TMESession_FiltersSortsPagesAndCommits()
        {
            CreateTM("T");
            Add("T", "b red car", "rotes Auto");
            Add("T", "a red door", "rote Tür");
            Add("T", "c blue sky", "blauer Himmel");
            // The filter keeps the entries containing "red", two of the three.
            var filter = new TMEFilter(new[] { "red" }, null, false, 0, 0, 0, null, null);
            // Size counts the filtered entries; sorted by source text, "a red door" comes before
            // "b red car".
            Assert.Equal(2U, Ngtm.TMEStart(Cmd(new TMEStart("T", "h", new TMEScope(TMESortOrder.BySourceText, true, filter, 0)))).Result.Size);
            // Positions 0 and 1 of the sorted, filtered view.
            var window = Ngtm.TMEWindow(Cmd(new TMEWindow("T", "h", new List<int> { 0, 1 }))).Results;
            Assert.Equal(new[] { "a red door", "b red car" }, window.Select(r => r.Entry.Source.Text));

            // Both operations use OperationScope(1) and replace within the source; the final text
            // "b green bus" shows both were applied to "b red car".
            var replace = new TMEOperation(new OperationScope(1), TMEOperation.ReplaceAllTypes.Source, "red", "green", false, true);
            var again = new TMEOperation(new OperationScope(1), TMEOperation.ReplaceAllTypes.Source, "car", "bus", false, true);
            Assert.True(Ngtm.TMECommit(Cmd(new TMECommit("T", "h", new List<TMEOperation> { replace, again }))).Result.Modified);
            // While session "h" is open, the TM reports one current editor.
            Assert.Equal(1U, Ngtm.GetProperties(Cmd(new GetProperties("T"))).Result.CurrentEditorCount);
            Ngtm.TMEEnd(Cmd(new TMEEnd("T", "h")));
            // The committed replacements are in the stored entries after the session ends.
            Assert.Contains("b green bus", Entries("T").Select(x => x.Source.Text));
            // Handle "h" is no longer valid after TMEEnd, so a window request throws.
            Assert.Throws<NGTMWrapperException>(() => Ngtm.TMEWindow(Cmd(new TMEWindow("T", "h", new List<int> { 0 }))));
        }

        [Fact]
        public void Progress_ReportsPartsPer10000OfAnImport()
        {
            CreateTM("T");
            var file = Path.Combine(Folder, "legacy.txml");
            File.WriteAllText(file, "{\"entries\":[{\"source\":{\"text\":\"Yes.\"},\"target\":{\"text\":\"Ja.\"}}]}");
            // An import ID not yet used reports 0.
            Assert.Equal(0, Ngtm.GetProgress(Cmd(new GetProgress("p1"))));
            Ngtm.LegacyImport(Cmd(new LegacyTMImport("T", "p1", file)));
            // Right after LegacyImport returns, the same ID reports 10000, a complete import in
            // parts per 10000.
            Assert.Equal(10000, Ngtm.GetProgress(Cmd(new GetProgress("p1"))));
        }
    }
}
