/*
 * Contract for a wrapper that carries out TM operations, each given as a Command<T> whose type
 * parameter names the operation; members return a matching result type or nothing. Initialize
 * takes its own InitCommand rather than a Command<T>, and UnInit takes no argument.
 */
using NGTM.Model.Commands;

namespace NGTM
{
    public interface INGTMWrapper
	{
        void Initialize(InitCommand cmd);
        void UnInit();

    	void Create(Command<Create> cmd);
        void Open(Command<Open> cmd);
        MigrateResult Migrate(Command<Migrate> cmd);
        BackupTMResult BackupTM(Command<BackupTM> cmd);
        void RestoreTM(Command<RestoreTM> cmd);

        AddEntryResult AddEntry(Command<AddEntry> cmd);
        GetEntriesResult GetEntries(Command<GetEntries> cmd);
        GetEntryResult GetEntry(Command<GetEntry> cmd);
        UpdateEntryResult UpdateEntry(Command<UpdateEntry> cmd);
        LookupResult Lookup(Command<Lookup> cmd);
        void DeleteTM(Command<DeleteTM> cmd);
        void Detach(Command<Detach> cmd);
        DeleteEntryResult DeleteEntry(Command<DeleteEntry> cmd);
        void Rename(Command<Rename> cmd);

        GetTMPropertiesResult GetProperties(Command<GetProperties> cmd);
        void SetProperties(Command<SetProperties> cmd);
        void LegacyImport(Command<LegacyTMImport> cmd);
        RegisterResult Register(Command<Register> cmd);
        ListResult List(Command<List> listCommand);
        /// <summary>
        /// The only member returning a plain int rather than a result type.
        /// </summary>
        int GetProgress(Command<GetProgress> cmd);

        void SetConfig(Command<SetConfig> cmd);

        /// <summary>
        /// Four operations sharing the TME prefix, each with its own result type.
        /// </summary>
        TMEStartResult TMEStart(Command<TMEStart> cmd);
        TMEWindowResult TMEWindow(Command<TMEWindow> cmd);
        TMECommitResult TMECommit(Command<TMECommit> cmd);
        TMEEndResult TMEEnd(Command<TMEEnd> cmd);

        ConcordanceResult Concordance(Command<Concordance> cmd);
    }
}
