// Code generated automatically by the ThisAssembly library. DO NOT EDIT.

internal class ThisAssembly
{
    public static class Git
    {
        public const string IsDirtyString = "false";
        public const bool IsDirty = false;
        public const string RepositoryUrl = "https://repo.example/tm-dev/main";
        public const string Branch = "pr999";
        public const string Commit = "fe288122f57";
        public const string Sha = "fe288122f57cd7cb9942894b636d5f451a16ca70";
        public const string CommitDate = "2026-10-21T11:01:04+02:00";
        public const string Commits = "9";
        public const string Tag = "NGTM/2.5.1-9-gfe288122f57";
        public const string BaseTag = "NGTM/2.5.1";
        public static class BaseVersion
        {
            public const string Major = "2";
            public const string Minor = "5";
            public const string Patch = "1";
        }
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
