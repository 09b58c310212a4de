/*
 * Defines the exceptions the wrapper throws when an engine command fails. All but
 * SetConfigFailedException derive from NGTMWrapperException, which keeps the TM name and an
 * optional error message in protected readonly fields. Each subclass overrides Message to build
 * its text from those fields and any extra values it stores. SetConfigFailedException derives
 * straight from Exception, so a catch of NGTMWrapperException does not catch it. Only
 * NGTMWrapperException and GetPropertiesFailedException carry [Serializable] and a serialization
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace NGTM.Exceptions
{
    /// <summary>
    /// Internal, so code outside this assembly that gets it from LegacyImport can only catch it as
    /// NGTMWrapperException or Exception.
    /// </summary>
    internal class MetaSchemeImportFailedException : NGTMWrapperException
    {
        public MetaSchemeImportFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "MetaScheme import failed to execute for " + tmName + ".";
            }
        }
    }

    public class TMCreateFailedNoContextWithMultipleTranslationsException : NGTMWrapperException
    {
        /// <summary>
        /// errMsg defaults to "", which keeps the Length check in Message from reading a null
        /// string when callers omit it.
        /// </summary>
        public TMCreateFailedNoContextWithMultipleTranslationsException(string tmName, string errMsg = "") : base(tmName, errMsg) { }

        public override string Message
        {
            get
            {
                // The TM name, a colon and, when errMsg is non-empty, a space and errMsg: tmName
                // "Main" with "use context" gives "Main: use context", and with "" gives "Main:".
                // errMsg must be non-null because its Length is read.
                return tmName + ":" + (errMsg.Length == 0 ? "" : " " + errMsg) + "";
            }
        }
    }

    [Serializable]
    public class GetPropertiesFailedException : NGTMWrapperException
    {
        public GetPropertiesFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "GetProperties operation failed to execute for " + tmName + ".";
            }
        }

        /// <summary>
        /// Serialization constructor for the [Serializable] type; it forwards info and context to
        /// the base constructor of the same shape.
        /// </summary>
        protected GetPropertiesFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public class TMCreateFailedException : NGTMWrapperException
    {
        // TM could not be created
        public TMCreateFailedException(string tmName, string errMsg = "") : base(tmName, errMsg) { }

        public override string Message
        {
            get
            {
                // With errMsg "disk full" this gives "TM creation failed for Main. disk full";
                // with "" it stops after the period. errMsg must be non-null because its Length is
                // read.
                return "TM creation failed for " + tmName + "." + (errMsg.Length == 0 ? "" : " " + errMsg) + "";
            }
        }
    }

    public class SetPropertiesFailedException : NGTMWrapperException
    {
        public SetPropertiesFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "SetProperties operation failed to execute for " + tmName + ".";
            }
        }
    }

    public class LegacyTMImportFailedException : NGTMWrapperException
    {
        public LegacyTMImportFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "Legacy TM Import operation failed to execute for " + tmName + ".";
            }
        }
    }

    /// <summary>
    /// Derives from Exception, not NGTMWrapperException, because it reports a storage path rather
    /// than a TM name.
    /// </summary>
    public class SetConfigFailedException : Exception
    {
        public SetConfigFailedException(string ngtmPath)
        {
            this.ngtmPath = ngtmPath;
        }

        public override string Message
        {
            get
            {
                return "SetConfig operation failed to execute for setting " + ngtmPath + " as TMsLocation.";
            }
        }

        /// <summary>
        /// The folder that SetConfig tried to set as the TMs location; it is only read by Message.
        /// </summary>
        string ngtmPath;
    }

    public class RemoveTagsFailedException : NGTMWrapperException
    {
        public RemoveTagsFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "Remove tags failed for " + tmName + ".";
            }
        }
    }

    public class ReplaceAllFailedException : NGTMWrapperException
    {
        public ReplaceAllFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "ReplaceAll operation failed for " + tmName + ".";
            }
        }
    }

    public class ChangeMetadataFailedException : NGTMWrapperException
    {
        public ChangeMetadataFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "Change metadata failed for " + tmName + ".";
            }
        }
    }

    public class AddEntryFailedException : NGTMWrapperException
    {
        public AddEntryFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "Entry has been failed to be added to " + tmName + ".";
            }
        }
    }

    public class DBSchemaStateNonCompatibleException : NGTMWrapperException
    {
        /// <summary>
        /// Keeps the schema state the engine reported so that Message can name it.
        /// </summary>
        public DBSchemaStateNonCompatibleException(string tmName, NGTM.Model.DBSchemaState dbSchemaState) : base(tmName)
        {
            this.dbSchemaState = dbSchemaState;
        }

        public override string Message
        {
            get
            {
                // The schema state is joined by string concatenation, so its ToString form appears
                // in the text.
                return "TM open failed for " + tmName + " with non-compatible DB schema state " + dbSchemaState + ".";
            }
        }

        NGTM.Model.DBSchemaState dbSchemaState;
    }

    public class EntryDeleteFailedException : NGTMWrapperException
    {
        public EntryDeleteFailedException(string tmName, UInt64 entryID, Boolean byRootID, String resultS) : base(tmName)
        {
            this.entryID = entryID;
            this.byRootID = byRootID;
            this.resultS = resultS;
        }

        public override string Message
        {
            get
            {
                // With ID 42, byRootID true and result "x" in TM "Main": Entry deletion failed for
                // ID 42 (byRootID=True) in Main TM with error "x".
                return "Entry deletion failed for ID " + entryID + " (byRootID=" + byRootID + ") in " + tmName + " TM with error \"" + resultS + "\".";
            }
        }

        protected readonly UInt64 entryID;
        protected readonly Boolean byRootID;
        protected readonly String resultS;
    }


    public class TMBackupFailedException : NGTMWrapperException
    {
        public TMBackupFailedException(string tmName, string destination, String errMsg) : base(tmName, errMsg)
        {
            this.destination = destination;
        }

        public override string Message
        {
            get
            {
                // errMsg goes between parentheses as given, so an empty errMsg yields "TM backup
                // of Main to bak failed ()."
                return "TM backup of " + tmName + " to " + destination + " failed (" + errMsg + ").";
            }
        }

        protected readonly string destination;
    }

    public class TMDeleteFailedException : NGTMWrapperException
    {
        public TMDeleteFailedException(string tmName, string errMsg) : base(tmName, errMsg) { }

        public override string Message
        {
            get
            {
                // String concatenation renders a null errMsg as empty, giving "TM deletion failed
                // for Main ()."
                return "TM deletion failed for " + tmName + " (" + errMsg + ").";
            }
        }
    }

    public class GetEntriesFailedException : NGTMWrapperException
    {
        public GetEntriesFailedException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "GetEntries operation failed to execute for " + tmName + ".";
            }
        }
    }

    public class MalformedCommandException : NGTMWrapperException
    {
        /// <summary>
        /// The parameterless base constructor leaves tmName and errMsg null; Message reads only the
        /// operation name.
        /// </summary>
        public MalformedCommandException(string operation) : base() { this.operation = operation; }

        public override string Message
        {
            get
            {
                return "Malformed command for " + operation + ".";
            }
        }

        string operation;
    }

    [Serializable]
    public class NGTMWrapperException : Exception
    {
        /// <summary>
        /// errMsg defaults to "" so that subclasses which read errMsg.Length work when callers omit
        /// it.
        /// </summary>
        public NGTMWrapperException(string tmName, string errMsg = "") : base()
        {
            this.tmName = tmName;
            this.errMsg = errMsg;
        }

        /// <summary>
        /// Used when no TM is involved; errMsg is also left at its default of null.
        /// </summary>
        public NGTMWrapperException() { this.tmName = null; }

        protected NGTMWrapperException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Set only by the constructors and read by the subclasses' Message overrides.
        /// </summary>
        protected readonly string tmName;
        protected readonly string errMsg;
    }

    public class NGTMOperationFailedException : NGTMWrapperException
    {
        public NGTMOperationFailedException(string operationName, string tmName):base(tmName)
        {
            OperationName = operationName;
        }

        public override string Message
        {
            get
            {
                // With operation "GetEntry" and TM "Main" this gives "GetEntry operation failed to
                // execute for Main."
                return OperationName + " operation failed to execute for " + tmName + ".";
            }
        }

        string OperationName;
    }

    public class TMAlreadyRegisteredWithLocationException : NGTMWrapperException
    {
        public TMAlreadyRegisteredWithLocationException(string tmName, string tmPath) : base(tmName)
        {
            this.tmPath = tmPath;
        }

        public override string Message
        {
            get
            {
                // Unlike TMAlreadyExistsException, the clash here is the path, so Message names
                // both the TM and its location.
                return "Registering TM failed for " + tmName + " because its location (" + tmPath + ") has been already registered for a different TM.";
            }
        }

        readonly string tmPath;
    }

    public class TMAlreadyExistsException : NGTMWrapperException
    {
        public TMAlreadyExistsException(string tmName) : base(tmName) { }

        public override string Message
        {
            get
            {
                return "TM already exists with name " + tmName + ".";
            }
        }
    }

    public class ReadOnlyTMException : NGTMWrapperException
    {
        public ReadOnlyTMException(string tmName, string operation) : base(tmName)
        {
            this.operation = operation;
        }

        public override string Message
        {
            get
            {
                // With TM "Main" and operation "DeleteEntry" this gives "TM with name Main is
                // read-only, so DeleteEntry cannot be executed."
                return "TM with name " + tmName + " is read-only, so " + operation + " cannot be executed.";
            }
        }

        string operation;
    }
}
