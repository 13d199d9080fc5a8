/*
 * Holds app-wide values as static fields: display strings, photo size and quality limits, a sync
 * threshold and a minimum sync version.
 */
using System.Reflection;

namespace de.brasavik.qualanor.aldaria.mobile
{
    public static class Values
    {
        public static readonly string AppName = "aldaRia";
        public static readonly string AppVersion = "$(FileAssemblyInfo.AssemblyFileVersion.Major).$(FileAssemblyInfo.AssemblyFileVersion.Minor).$(FileAssemblyInfo.AssemblyFileVersion.Patch)";
        public static readonly string ProductName = "aldaRia";
        public static readonly string Copyright = "QUALANOR © 2024 QUALANOR";
        /// <summary>
        /// Static readonly initializers run in the order they are written, so AppInfo must stay
        /// below the four fields it joins; placed above them, it would read nulls.
        /// </summary>
        public static readonly string AppInfo = $"{ProductName}{Environment.NewLine}{AppName} {AppVersion}{Environment.NewLine}{Copyright}";
        public static readonly double SYNC_ACCEPTANCE_THRESHOLD_SECONDS = 1;
        public static readonly string ApiKey = "YOUR_API_KEY";
        public static readonly string IosAppId = "YOUR_IOS_APP_ID";
        public static readonly int PhotoMaxWidthHeight = 842;
        public static readonly int PhotoCompressionQuality = 60;
        public static readonly Version MinimumSyncVersion = new Version(2, 0, 0);
    }
}
