/*
 * Exception types for failed TM operations, all deriving from NGTMWrapperException and handing it
 * a TM name and error text. Each overrides Message to build its text from those inherited values
 * plus any extra fields it stores itself. Types with no error detail pass an empty string as
 * errMsg, and their Message leaves it out.
 */
using NGTM.Model;
namespace NGTM.Exceptions
{
	/// <summary>
	/// Message puts errMsg in parentheses after the name, e.g. name "A" and errMsg "locked" give
	/// "TM detach failed for A (locked).".
	/// </summary>
	public class TMDetachFailedException : NGTMWrapperException
	{
		public TMDetachFailedException(string tmName, string errMsg) : base(tmName, errMsg)
		{
		}

		public override string Message
		{
			get
			{
				return "TM detach failed for " + tmName + " (" + errMsg + ").";
			}
		}
	}

	/// <summary>
	/// The base gets an empty errMsg, and Message reports the operation kept in this class instead:
	/// operation "open" with name "A" gives "Requested open for A timed out.".
	/// </summary>
	public class TMEngineTimeOutException : NGTMWrapperException
	{
		private string operation;
		public TMEngineTimeOutException(string tmName, string operation) : base(tmName, "")
		{
			this.operation = operation;
		}
 
		public override string Message
		{
			get
			{
				return "Requested " + operation + " for " + tmName + " timed out.";
			}
		}
	}

	public class TMMigrateFailedException : NGTMWrapperException
	{
		public TMMigrateFailedException(string tmName, string errMsg) : base(tmName, errMsg)
		{
		}

		public override string Message
		{
			get
			{
				return "TM migrate failed for " + tmName + " (" + errMsg + ").";
			}
		}
	}

	public class TMNotFoundException : NGTMWrapperException
	{
		/// <summary>
		/// Only the name is taken, so Message is just "Not found TM: " plus that name and a period.
		/// </summary>
		public TMNotFoundException(string tmName) : base(tmName, "")
		{
		}

        public override string Message
		{
			get
			{
				return "Not found TM: " + tmName + ".";
			}
		}
	}

	public class TMOpenFailedException : NGTMWrapperException
	{
		public TMOpenFailedException(string tmName): base(tmName, "")
		{
		}

		public override string Message
		{
			get
			{
				return "TM open failed for " + tmName + ".";
			}
		}
	}

	public class TMRegisterFailedException : NGTMWrapperException
	{
		public TMRegisterFailedException(string tmName, string errMsg) : base(tmName, errMsg)
		{
		}

		public override string Message
		{
			get
			{
				return "Registering TM failed for " + tmName + " (" + errMsg + ").";
			}
		}
	}

    public class TMRenameFailedException : NGTMWrapperException
    {
        protected readonly string tmNewName;
        protected readonly string tmNewPath;

        /// <summary>
        /// The old name goes to the base as tmName, so Message reads old name, then new name, then
        /// new path, then errMsg in parentheses.
        /// </summary>
        public TMRenameFailedException(string tmOldName, string tmNewName, string tmNewPath, string errMsg) : base(tmOldName, errMsg)
        {
            this.tmNewName = tmNewName;
            this.tmNewPath = tmNewPath;
        }

        public override string Message
		{
			get
			{
				return "TM rename from " + tmName + " to " + tmNewName + " at " + tmNewPath + " failed (" + errMsg + ").";
			}
		}
    }

    public class TMRestoreFailedException : NGTMWrapperException
	{
        protected readonly string source;
        protected readonly string destination;
        protected readonly string temporary;
        protected readonly string db;

        /// <summary>
        /// Message combines source, destination and temporary with the inherited name and errMsg.
        /// </summary>
        public TMRestoreFailedException(string tmName, string source, string destination, string temporary, string db, string errMsg) : base(tmName, errMsg)
        {
            this.source = source;
            this.destination = destination;
            this.temporary = temporary;
            this.db = db;
        }

        public override string Message
		{
			get
			{
				return "TM backup of " + tmName + " from " + source + " to " + destination +
				" with temporary location " + temporary + " failed (" + errMsg + ").";
			}
		}
	}
}
