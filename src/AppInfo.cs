/*
 * Holds the app's version string and the repository locations used to check for updates; Current
 * parses the version through UpdateService.ParseVersion.
 */
using System;

namespace DiskMate
{
    /// <summary>版本号与升级源。</summary>
    public static class AppInfo
    {
        public const string Version = "1.0.2";
        public const string Repo = "teldetix/DiskMate";
        public const string RepoUrl = "https://github.com/teldetix/DiskMate";
        public const string ManifestUrl = "https://raw.githubusercontent.com/teldetix/DiskMate/main/version.txt";
        public const string ReleaseApi = "https://api.github.com/repos/" + Repo + "/releases/latest";

        /// <summary>
        /// Re-parses the constant on every access rather than caching it.
        /// </summary>
        public static System.Version Current { get { return UpdateService.ParseVersion(Version); } }
    }
}
