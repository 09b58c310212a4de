/*
 * Defines the enums shared by the model's requests and replies, such as memory state, schema
 * state, migration outcome, context type and entry update outcome. Members without explicit values
 * are numbered from 0 in declaration order, so inserting or reordering a member changes the number
 * its name stands for.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace NGTM.Model
{
    public enum ContextType : byte
    {
        None = 0, Simple = 1, Double = 2
    }

    public enum DBMigrationResult
    {
        Success,
        Incompatible,
        Error,
        InProgress
    }

    public enum DBSchemaState
    {
        Compatible,
        Error,
        Incompatible,
        BackwardMigratable,
        ForwardMigratable,
        Dirty,
        HigherVersion,
    }

    public enum Roles : byte
    {
        None,
        Translator,
        Reviewer1,
        Reviewer2
    }

    public enum TMESortOrder
    { ByRootID, BySourceText, ByTargetText, ByModifDate }

    public enum TMState : byte
    {
        Closed,
        Opening,
        Opened,
        Closing
    }
}

namespace NGTM.Model.Commands
{
    /// <summary>
    /// UpdateEntryResult.IsError treats every value from TimeOut (3) upward as an error, so any new
    /// non-error kind has to go before TimeOut.
    /// </summary>
    public enum AddEntryResultType
    {
        Inserted,
        Updated,
        NoChange,
        TimeOut,
        Error,
        ReadOnlyTM,
        EntryAlreadyModified,
        EmptySourceSegment,
        TooManyTags,
        TooLongSegment
    }

    /// <summary>
    /// The EnumMember values give the three-letter names that a string-based serializer writes
    /// instead of the member names, for example Pre for Prefix. None is pinned to -1, and the
    /// others take 0 to 5.
    /// </summary>
    public enum ColumnField
    {
        [EnumMember(Value = "Pre")]
        Prefix,
        [EnumMember(Value = "Mid")]
        Middle,
        [EnumMember(Value = "Suf")]
        Suffix,
        [EnumMember(Value = "Src")]
        Source,
        [EnumMember(Value = "Tgt")]
        Target,
        [EnumMember(Value = "Met")]
        Meta,
        [EnumMember(Value = "Non")]
        None = -1
    }

    public enum ErrorTypes
    {
        [EnumMember(Value = "Unk")]
        Unknown,
        [EnumMember(Value = "Wrd")]
        TooManySimilarWords,
        [EnumMember(Value = "Seg")]
        TooManySegments

    }

    public enum FirstLastField
    {
        [EnumMember(Value = "Fst")]
        First,
        [EnumMember(Value = "Lst")]
        Last
    }

    public enum GetResult
    {
        Exists,
        Deleted,
        Invalid,
        Error
    }

    public enum MetaField
    {
        [EnumMember(Value = "Usr")]
        User,
        [EnumMember(Value = "Mod")]
        ModifTime
    }
}
