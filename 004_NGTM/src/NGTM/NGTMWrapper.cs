/*
 * Exposes the engine as typed operations. Each method passes its command to
 * NGTMEngineLibHandler.Instance.Command, gets the deserialized reply, and on a false return turns
 * that reply into an exception. Failures are told apart by comparing the reply's error text with
 * exact strings, or in Register by an exception id, and cases that match nothing fall through to a
 * general exception. Initialize must run before any other method, since Instance throws until
 * then, and UnInit ends the engine. AddEntry and UpdateEntry ignore the success flag and return
 * the reply as it is.
 */
using Newtonsoft.Json;
using System.IO;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using NGTM.Exceptions;
using NGTM.Model;
using NGTM.Model.Commands;
using NGTM.Diagnostics;

using System.Linq;

namespace NGTM
{
    public class NGTMWrapper : INGTMWrapper
    {
        public void Initialize(InitCommand cmd)
        {
            // JsonConvert here uses default settings, which keep null properties, unlike the
            // handler's serializer that drops them from every later command.
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(cmd);
            NGTMEngineLibHandler.Initialize(jsonString);
        }

        public void UnInit()
        {
            NGTMEngineLibHandler.UnInit();
        }

        /// <exception cref="TMCreateFailedNoContextWithMultipleTranslationsException">The selected translation languages needs context enabled</exception>
        /// <exception cref="TMCreateFailedException">TM creation failed</exception>
        /// <exception cref="TMEngineTimeOutException">Timeout reached while executing the command</exception>
        /// <exception cref="TMAlreadyExistsException">TM with an existing name</exception>
        public void Create(Command<Create> cmd)
        {
            // The reply is read back into the same Command<Create> type, so its Value and ErrorObj
            // come from the engine's response rather than from cmd.
            NGTM.Model.Commands.Command<Create> jsonRes;
            var result = NGTMEngineLibHandler.Instance.Command(cmd, out jsonRes);

            // Each text must match exactly, case included; other wording or a missing ErrorObj
            // ends in TMCreateFailedException with the text or "". The TM name thrown comes from
            // the reply's Value, not from cmd.
            if (!result)
                if (jsonRes.ErrorObj?.Text == "TM already exists")
                    throw new TMAlreadyExistsException(jsonRes.Value.TranslationMemoryName);
                else if (jsonRes.ErrorObj?.Text == "TMCreate timed out")
                    throw new TMEngineTimeOutException(jsonRes.Value.TranslationMemoryName, "Create");
                else if (jsonRes.ErrorObj?.Text == "In a TM+, you can either use multiple translations or context. The TM+ was not created.")
                    throw new TMCreateFailedNoContextWithMultipleTranslationsException(jsonRes.Value.TranslationMemoryName, jsonRes.ErrorObj.Text);
                else
                    throw new TMCreateFailedException(jsonRes.Value.TranslationMemoryName, jsonRes.ErrorObj?.Text ?? "");
        }

        /// <exception cref="TMNotFoundException">There is no TM with a given name</exception>
        /// <exception cref="DBSchemaStateNonCompatibleException">The TM with a given name needs to be upgraded</exception>
        /// <exception cref="TMOpenFailedException">The TM with a given name cannot be opened</exception>
        public void Open(Command<Open> cmd)
        {
            OpenResult jsonRes;
            var result = NGTMEngineLibHandler.Instance.Command(cmd, out jsonRes);

            // The order matters: the not-found text is checked first, then the schema state, so a
            // failure that still reports Compatible becomes TMOpenFailedException. Not-found uses
            // cmd's TM name; the other two use the reply's.
            if (!result)
                if (jsonRes.ErrorObj?.Text == "TM acquire failed.")
                    throw new TMNotFoundException(cmd.Value.TranslationMemoryName);
                else if (jsonRes.Result.DBSchemaState != DBSchemaState.Compatible)
                    throw new DBSchemaStateNonCompatibleException(jsonRes.Value.TranslationMemoryName, jsonRes.Result.DBSchemaState);
                else
                    throw new TMOpenFailedException(jsonRes.Value.TranslationMemoryName);
        }

        /// <exception cref="TMMigrateFailedException">TM cannot be migrated to the new schema</exception>
        public MigrateResult Migrate(Command<Migrate> cmd)
        {
            MigrateResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            // The error text may be null when the reply has no ErrorObj; it is passed on as it is.
            if (!ret)
                throw new TMMigrateFailedException(result.Value.TranslationMemoryName, result.ErrorObj?.Text);

            return result;
        }

        public BackupTMResult BackupTM(Command<BackupTM> cmd)
        {
            BackupTMResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            // The engine's error text is not read, so the message ends in "failed ()."
            if (!ret)
                throw new TMBackupFailedException(cmd.Value.TranslationMemoryName, cmd.Value.Destination, "");

            return result;
        }

        public void RestoreTM(Command<RestoreTM> cmd)
        {
            NGTM.Model.Commands.Command<RestoreTM> jsonRes;
            var result = NGTMEngineLibHandler.Instance.Command(cmd, out jsonRes);

            // Carries source, destination, temporary and DB values from the request so the message
            // can show what was attempted.
            if (!result)
                throw new TMRestoreFailedException(cmd.Value.TranslationMemoryName, cmd.Value.Source, cmd.Value.Destination, cmd.Value.Temporary, cmd.Value.DB, "");
        }

        public AddEntryResult AddEntry(Command<AddEntry> cmd)
        {
            AddEntryResult result;
            // The success flag is discarded; callers must inspect the returned reply to learn
            // whether the entry was added.
            NGTMEngineLibHandler.Instance.Command(cmd, out result);
            return result;
        }

        public GetEntriesResult GetEntries(Command<GetEntries> cmd)
        {
            GetEntriesResult result;
            var res = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!res)
                throw new GetEntriesFailedException(cmd.Value.TranslationMemoryName);
            return result;

        }

        public GetEntryResult GetEntry(Command<GetEntry> cmd)
        {
            GetEntryResult result;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if(!isSuccessful)
            {
                // The operation name is given as a string and shows at the start of the message.
                throw new NGTMOperationFailedException("GetEntry", cmd.Value.TranslationMemoryName);
            }
            return result;
        }

        public UpdateEntryResult UpdateEntry(Command<UpdateEntry> cmd)
        {
            UpdateEntryResult result;
            // As in AddEntry, failure is not turned into an exception, and the reply is returned
            // as received.
            NGTMEngineLibHandler.Instance.Command(cmd, out result);
            return result;
        }

        public LookupResult Lookup(Command<Lookup> cmd)
        {
            LookupResult result;
            var res = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            // The exception message is the whole request re-serialized with default settings,
            // nulls included, so the failing lookup can be seen in full.
            if (!res)
                throw new InvalidOperationException(JsonConvert.SerializeObject(cmd));
            return result;
        }

        /// <exception cref="TMNotFoundException">There is no TM with a given name</exception>
        /// <exception cref="ReadOnlyTMException">The TM with a given name is read-only</exception>
        /// <exception cref="EntryDeleteFailedException">The delete operation failed such as there is no Entry with a given ID</exception>
        public DeleteEntryResult DeleteEntry(Command<DeleteEntry> cmd)
        {
            DeleteEntryResult result;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!isSuccessful)
            {
                // The null-conditional chains let a missing reply, ErrorObj or DeleteResult fall
                // to the final branch. A ResultN of 5 is mapped to ReadOnlyTMException; any other
                // failure carries ResultS, or "" when absent.
                if ((result?.ErrorObj?.Text ?? "") == "TM acquire failed.")
                    throw new TMNotFoundException(cmd.Value.TranslationMemoryName);
                else if (result?.DeleteResult?.ResultN == 5)
                    throw new ReadOnlyTMException(cmd.Value.TranslationMemoryName, "DeleteEntry");
                else
                    throw new EntryDeleteFailedException(cmd.Value.TranslationMemoryName, cmd.Value.EntryID, cmd.Value.ByRootID, result?.DeleteResult?.ResultS ?? "");
            }
            return result;
        }

        /// <exception cref="TMDeleteFailedException">TM with a given name does not exist</exception>
        public void DeleteTM(Command<DeleteTM> cmd)
        {
            NGTM.Model.Commands.Command<DeleteTM> res;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out res);

            // The error text can be null here; the exception's Message then shows empty
            // parentheses.
            if (!isSuccessful)
                throw new TMDeleteFailedException(cmd.Value.TranslationMemoryName, res.ErrorObj?.Text);
        }

        /// <exception cref="TMDetachFailedException"> If a TM with a given name does not exist </exception>
        public void Detach(Command<Detach> cmd)
        {
            NGTM.Model.Commands.Command<Detach> res;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out res);

            if (!isSuccessful)
                throw new TMDetachFailedException(cmd.Value.TranslationMemoryName, res.ErrorObj?.Text);
        }

        /// <exception cref="TMRenameFailedException">The old name is not found, the new name is taken or the move failed</exception>
        public void Rename(Command<Rename> cmd)
        {
            NGTM.Model.Commands.Command<Rename> res;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out res);

            // The old name, new name and new path all go into the exception, since any of them can
            // be the cause.
            if (!isSuccessful)
                throw new TMRenameFailedException(cmd.Value.TranslationMemoryOldName, cmd.Value.TranslationMemoryNewName, cmd.Value.TranslationMemoryNewPath, res?.ErrorObj?.Text ?? "");
        }

        /// <exception cref="TMAlreadyRegisteredWithLocationException">The location is registered for a different TM</exception>
        /// <exception cref="TMRegisterFailedException">The register failed for any other reason, e.g. the name is taken</exception>
        public RegisterResult Register(Command<Register> cmd)
        {
            RegisterResult result;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out result);

            // Register is told apart by the ExceptionId value rather than by error text; every
            // other failure, including a missing reply, becomes TMRegisterFailedException.
            if (!isSuccessful)
                if (result?.ErrorObj?.ExceptionId == Command<Register>.Error.ExceptionIdType.TMAlreadyRegisteredWithLocationException)
                    throw new TMAlreadyRegisteredWithLocationException(cmd.Value.TranslationMemoryName, cmd.Value.TMPath);
                else
                    throw new TMRegisterFailedException(cmd.Value.TranslationMemoryName, result?.ErrorObj?.Text ?? "");
            return result;
        }

        /// <exception cref="GetPropertiesFailedException">Thrown when operation failed to execute</exception>
        public GetTMPropertiesResult GetProperties(Command<GetProperties> cmd)
        {
            GetTMPropertiesResult result;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!isSuccessful)
                throw new GetPropertiesFailedException(cmd.Value.TranslationMemoryName);
            return result;
        }

        /// <exception cref="SetPropertiesFailedException">Thrown when operation failed to execute</exception>
        public void SetProperties(Command<SetProperties> cmd)
        {
            // The reply is discarded, since only the success flag is needed.
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out NGTM.Model.Commands.Command<SetProperties> _);
            if (!isSuccessful)
                throw new SetPropertiesFailedException(cmd.Value.TranslationMemoryName);
        }

        /// <exception cref="LegacyTMImportFailedException">Thrown when import failed</exception>
        /// <exception cref="FileNotFoundException">Thrown when the input file does not exist</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the input file is not .mtx or .txml</exception>
        /// <exception cref="MetaSchemeImportFailedException">Thrown when the input MetaScheme does not match with the target TM MetaScheme</exception>
        /// <exception cref="SetPropertiesFailedException">Thrown when the input Properties cannot be set to the target properties</exception>
        public void LegacyImport(Command<LegacyTMImport> cmd)
        {
            NGTM.Model.Commands.Command<LegacyTMImport> res;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out res);

            // Exact error texts map to specific exceptions, so the order of the checks does not
            // change the outcome; unmatched text, or no ErrorObj, gives
            // LegacyTMImportFailedException.
            if (!isSuccessful)
                if (res.ErrorObj?.Text == "Import file doesn't exist.")
                    throw new FileNotFoundException(cmd.Value.PathToEntriesMtx);
                else if (res.ErrorObj?.Text == "Invalid import file type.")
                    throw new ArgumentOutOfRangeException(cmd.Value.PathToEntriesMtx);
                else if (res.ErrorObj?.Text == "Schema import failed")
                    throw new MetaSchemeImportFailedException(cmd.Value.TranslationMemoryName);
                else if (res.ErrorObj?.Text == "PropsSet() failed")
                    throw new SetPropertiesFailedException(cmd.Value.TranslationMemoryName);
                else if (res.ErrorObj?.Text == "Importing to read-only TM is not allowed.")
                    throw new ReadOnlyTMException(cmd.Value.TranslationMemoryName, "LegacyImport");
                else
                    throw new LegacyTMImportFailedException(cmd.Value.TranslationMemoryName);
        }

        public void SetConfig(Command<SetConfig> cmd)
        {
            NGTM.Model.Commands.Command<SetConfig> res;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out res);

            if (!isSuccessful)
                throw new SetConfigFailedException(cmd.Value.NGTMPath);
        }

        /// <exception cref="TMEngineTimeOutException">Thrown when timeout has been reached while waiting to command result</exception>
        public ListResult List(Command<List> cmd)
        {
            ListResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!ret)
            {
                // Any failure of List is reported as a timeout with an empty TM name, since no
                // error text is read.
                throw new TMEngineTimeOutException("", "List");
            }

            return result;
        }

        /// <exception cref="MalformedCommandException">Thrown when command is no properly formed</exception>
        public int GetProgress(Command<GetProgress> cmd)
        {
            GetProgressResult res;
            var isSuccessful = NGTMEngineLibHandler.Instance.Command(cmd, out res);

            if (!isSuccessful)
                throw new MalformedCommandException("GetProgress");

            // PartsPer10000 is returned unscaled: 2500 means a quarter done, and dividing by 100
            // gives 25 percent.
            return res.ProgressResult.PartsPer10000;
        }

        public TMEStartResult TMEStart(Command<TMEStart> cmd)
        {
            TMEStartResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!ret)
                throw new NGTMWrapperException(cmd.Value.TranslationMemoryName);

            return result;
        }

        public TMEWindowResult TMEWindow(Command<TMEWindow> cmd)
        {
            TMEWindowResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!ret)
                throw new NGTMWrapperException(cmd.Value.TranslationMemoryName);

            return result;
        }

        public TMECommitResult TMECommit(Command<TMECommit> cmd)
        {
            TMECommitResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!ret)
                throw new NGTMWrapperException(cmd.Value.TranslationMemoryName);

            return result;
        }

        public TMEEndResult TMEEnd(Command<TMEEnd> cmd)
        {
            TMEEndResult result;
            var ret = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            if (!ret)
                throw new NGTMWrapperException(cmd.Value.TranslationMemoryName);

            return result;
        }

        /// <summary>
        /// The two overloads are chosen by list element type; each returns the list it was given
        /// and does not read the segment.
        /// </summary>
        static List<RangeInfo> TransformTextIndexes(Segment s, List<RangeInfo> r)
        {
            return r;
        }

        static List<TransRangeInfo> TransformTextIndexes(Segment s, List<TransRangeInfo> tr)
        {
            return tr;
        }

        /// <exception cref="NGTMWrapperException">Thrown when result couldn't be obtained.</exception>
        public ConcordanceResult Concordance(Command<Concordance> cmd)
        {
            ConcordanceResult result;
            var success = NGTMEngineLibHandler.Instance.Command(cmd, out result);
            // A failed concordance stops here, before the reply's Result list is read.
            if (!success)
                throw new NGTMWrapperException(cmd.Value.TranslationMemoryName);

            // TextRanges are paired with the searched side, which is Target when TargetSearch is
            // set and Source otherwise.
            result.Result.ForEach(r =>
            {
                r.TextRanges = TransformTextIndexes(cmd.Value.TargetSearch ? r.EntryHit.Target : r.EntryHit.Source, r.TextRanges);
            });

            // TransRanges are paired with the other side of the entry than TextRanges were.
            result.Result.ForEach(r =>
            {
                r.TransRanges = TransformTextIndexes(cmd.Value.TargetSearch ? r.EntryHit.Source : r.EntryHit.Target, r.TransRanges);
            });

            return result;
        }
    }
}
