namespace Zenlarel.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// The main manifest is the asset list the hot update leaves in the main resource path.
        /// </summary>
        public const string manifestFolder = "";
        public const string mainManifestFile = "mainVersions.json";
    }
}
