/*
 * Maps each failure of the TM engine, reached through NGTMWrapper, to the exception type the
 * wrapper must throw. Cases pairs a readable name with the expected type and an action on the test
 * instance; CaseNames feeds the names to one theory, so every case runs on its own instance with a
 * fresh engine and the fixtures the constructor builds. Add and update are the exception: they
 * report a failure in their result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NGTM;
using NGTM.Exceptions;
using NGTM.Model;
using NGTM.Model.Commands;
using Xunit;

namespace BackEnd.Tests.NGTM
{
    /// <summary>Each engine failure (its error text, exceptionId or result code) mapped by NGTMWrapper to its exception.</summary>
    [Collection("NGTM")]
    public class NGTMErrorMappingTests : NGTMTestBase
    {
        /// <summary>
        /// Keys appear as theory row names and must be unique; each action receives the current
        /// test instance so it can use its Folder, Ngtm and helpers.
        /// </summary>
        static readonly Dictionary<string, (Type Expected, Action<NGTMErrorMappingTests> Act)> Cases = new Dictionary<string, (Type, Action<NGTMErrorMappingTests>)>
        {
            // "T" already exists from the constructor, so creating it again must fail.
            ["TM already exists"] = (typeof(TMAlreadyExistsException), t => t.CreateTM("T")),
            ["TM+ with context"] = (typeof(TMCreateFailedNoContextWithMultipleTranslationsException),
                t => t.CreateTM("Plus", multiple: true, context: MutableTMProperties.ContextType.Simple)),
            ["Create where a TM exists"] = (typeof(TMCreateFailedException), t => t.CreateTM("Other", path: Path.Combine(t.Folder, "T"))),
            ["Open: TM acquire failed."] = (typeof(TMNotFoundException), t => t.Ngtm.Open(Cmd(new Open("Nope")))),
            ["Open: newer schema"] = (typeof(DBSchemaStateNonCompatibleException), t => t.Ngtm.Open(Cmd(new Open("Newer")))),
            ["Migrate: newer schema"] = (typeof(TMMigrateFailedException), t => t.Ngtm.Migrate(Cmd(new Migrate("Newer")))),
            ["EntryDel: TM acquire failed."] = (typeof(TMNotFoundException), t => t.Ngtm.DeleteEntry(Cmd(new DeleteEntry("Nope", 1, false)))),
            ["EntryDel: read-only"] = (typeof(ReadOnlyTMException), t => t.Ngtm.DeleteEntry(Cmd(new DeleteEntry("RO", 1, false)))),
            ["EntryDel: unknown entry"] = (typeof(EntryDeleteFailedException), t => t.Ngtm.DeleteEntry(Cmd(new DeleteEntry("T", 42, false)))),
            ["Import file doesn't exist."] = (typeof(FileNotFoundException), t => t.Import("T", "missing.mtx", null)),
            ["Invalid import file type."] = (typeof(ArgumentOutOfRangeException), t => t.Import("T", "file.csv", "{}")),
            ["Schema import failed"] = (typeof(SetPropertiesFailedException).Assembly.GetType("NGTM.Exceptions.MetaSchemeImportFailedException"),
                t => { t.Ngtm.SetProperties(Cmd(new SetProperties("T", new CoreTMProperties(null, new MutableTMProperties(
                    new Dictionary<string, MetaSchemeItem> { ["Subject"] = new MetaSchemeItem(MetaItem.MetaType.Text) }))))); t.Import("T", "other.mtx", "{\"schema\":{\"Other\":{\"type\":1}}}"); }),
            ["PropsSet() failed"] = (typeof(SetPropertiesFailedException), t => t.Import("T", "props.mtx", "{\"props\":3}")),
            ["Importing to read-only TM is not allowed."] = (typeof(ReadOnlyTMException), t => t.Import("RO", "ro.mtx", "{}")),
            ["Register: location of another TM"] = (typeof(TMAlreadyRegisteredWithLocationException), t => t.Ngtm.Register(Cmd(new Register("Again", Path.Combine(t.Folder, "T"))))),
            ["Register: no TM there"] = (typeof(TMRegisterFailedException), t => t.Ngtm.Register(Cmd(new Register("Empty", t.Folder + "/empty")))),
            ["Rename: new name taken"] = (typeof(TMRenameFailedException), t => t.Ngtm.Rename(Cmd(new Rename("T", "RO")))),
            ["Delete unknown"] = (typeof(TMDeleteFailedException), t => t.Ngtm.DeleteTM(Cmd(new DeleteTM("Nope")))),
            ["Detach unknown"] = (typeof(TMDetachFailedException), t => t.Ngtm.Detach(Cmd(new Detach("Nope")))),
            ["Backup unknown"] = (typeof(TMBackupFailedException), t => t.Ngtm.BackupTM(Cmd(new BackupTM("Nope", t.Folder + "/b")))),
            ["Restore unreadable"] = (typeof(TMRestoreFailedException), t => t.Ngtm.RestoreTM(Cmd(new RestoreTM("R", t.Folder + "/none", null, null, null)))),
            ["PropsGet unknown"] = (typeof(GetPropertiesFailedException), t => t.Ngtm.GetProperties(Cmd(new GetProperties("Nope")))),
            ["PropsSet unknown"] = (typeof(SetPropertiesFailedException), t => t.Ngtm.SetProperties(Cmd(new SetProperties("Nope", null)))),
            ["EntryGet unknown"] = (typeof(GetEntriesFailedException), t => t.Ngtm.GetEntries(Cmd(new GetEntries("Nope", 0, 1)))),
            ["EntryGetByRootID unknown"] = (typeof(NGTMOperationFailedException), t => t.Ngtm.GetEntry(Cmd(new GetEntry("Nope", 1)))),
            ["Lookup unknown"] = (typeof(InvalidOperationException), t => t.Lookup("Nope", "x")),
            ["Concordance unknown"] = (typeof(NGTMWrapperException), t => t.Concordance("Nope", "x")),
            ["TMEStart unknown"] = (typeof(NGTMWrapperException), t => t.Ngtm.TMEStart(Cmd(new TMEStart("Nope", "h", new TMEScope(TMESortOrder.ByRootID, true, null, 0))))),
            ["GetProgress without ID"] = (typeof(MalformedCommandException), t => t.Ngtm.GetProgress(Cmd(new GetProgress(null)))),
            ["SetConfig without folder"] = (typeof(SetConfigFailedException), t => t.Ngtm.SetConfig(Cmd(new SetConfig(null)))),
        };

        /// <summary>
        /// Yields each key once as a single-argument row for MemberData.
        /// </summary>
        public static IEnumerable<object[]> CaseNames() { foreach (var k in Cases.Keys) yield return new object[] { k }; }

        public NGTMErrorMappingTests()
        {
            // Every case starts from these fixtures: a writable TM T, a read-only TM RO and a TM
            // Newer whose tm.json declares version 3.
            CreateTM("T");
            CreateTM("RO", readOnly: true);
            var newer = Path.Combine(Folder, "newer");
            Directory.CreateDirectory(newer);
            // The Open and Migrate cases for Newer expect this version to be refused.
            File.WriteAllText(Path.Combine(newer, "tm.json"), "{\"version\":3}");
            Ngtm.Register(Cmd(new Register("Newer", newer)));
        }

        void Import(string tm, string file, string content)
        {
            var path = Path.Combine(Folder, file);
            // With null content the file is left unwritten, which is how the missing-file case
            // arises; "p" is the progress ID of every import here.
            if (content != null) File.WriteAllText(path, content);
            Ngtm.LegacyImport(Cmd(new LegacyTMImport(tm, "p", path)));
        }

        [Theory]
        [MemberData(nameof(CaseNames))]
        public void EngineFailureBecomesItsException(string name)
        {
            var c = Cases[name];
            // Record.Exception returns null when nothing is thrown, and Assert.IsType wants the
            // exact type, so both a missing exception and a subclass of the expected one fail the
            // case.
            Assert.IsType(c.Expected, Record.Exception(() => c.Act(this)));
        }

        [Fact]
        public void AddAndUpdateReportFailuresInTheirResult()
        {
            // AddEntry to the read-only TM does not throw; the failure shows only as IsError on
            // the result.
            Assert.True(Ngtm.AddEntry(Cmd(new AddEntry("RO", new Entry(Seg("a"), Seg("b"), null, null, null, null)))).IsError);
            // Root ID 77 names no entry of T, so this update also fails in its result.
            Assert.True(Ngtm.UpdateEntry(Cmd(new UpdateEntry("T", new Entry(Seg("a"), Seg("b"), null, null, null, null, 77)))).IsError);
        }
    }
}
