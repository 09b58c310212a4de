/// <summary>
/// Build-time constants describing the source revision this assembly was produced from. Every value
/// is a compile-time constant, so callers that read them get the literal baked into their own
/// binary.
/// </summary>
class ThisAssembly
{
    public ThisAssembly()
    {
    }

    /// <summary>
    /// Git related constants.
    /// </summary>
    public static class Git
    {
        /// <summary>
        /// The string and bool forms are kept side by side so the same flag can be read either as
        /// text or as a boolean.
        /// </summary>
        public const string IsDirtyString = "false";
        public const bool IsDirty = false;

        /// <summary>
        /// Gets the value of the git repository url, or string.empty if it's not defined.
        /// </summary>
        public const string RepositoryUrl = "https://git.example/product/Main";

        /// <summary>
        /// Gets the value of the git branch, or string.empty if it's not defined.
        /// </summary>
        public const string Branch = "pr999";

        /// <summary>
        /// Gets the value of the git commit, or string.empty if it's not defined.
        /// </summary>
        public const string Commit = "fe288122f57";

        /// <summary>
        /// Gets the value of the git sha, or string.empty if it's not defined.
        /// </summary>
        public const string Sha = "fe288122f57cd7cb9942894b636d5f451a16ca70";

        /// <summary>
        /// Gets the value of the git commit date, or string.empty if it's not defined.
        /// </summary>
        public const string CommitDate = "2026-10-21T11:01:04+02:00";

        /// <summary>
        /// Gets the value of the git commit count, or -1 if it's not defined.
        /// </summary>
        public const string Commits = "9";
        /// <summary>
        /// Tag is the full describe-style string, while BaseTag is only the tag name it was counted
        /// from.
        /// </summary>
        public const string Tag = "NGTM/2.5.1-9-gfe288122f57";
        public const string BaseTag = "NGTM/2.5.1";

        /// <summary>
        /// The base version.
        /// </summary>
        public static class BaseVersion
        {
            public const string Major = "2";

            public const string Minor = "5";

            public const string Patch = "1";
        }

        /// <summary>
        /// The SemVer patch is derived from the base patch plus the commit count, so it differs
        /// from BaseVersion.Patch whenever commits follow the base tag. For example, base patch 1
        /// with 9 commits gives 10.
        /// </summary>
        public static class SemVer
        {
            public const string Major = "2";

            public const string Minor = "5";

            public const string Patch = "10";

            public const string Label = "";

            public const string DashLabel = "";

            public const string Source = "Tag";
        }
    }
}
