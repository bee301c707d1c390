/*
 * Builds per-app data paths under LocalAppData and, when the app runs packaged, redirects them
 * into the package's LocalCache folder. AdjustedPath finds the Local or
 * Roaming\Organization\Application segment in a path and swaps everything before it for the
 * package root, but only when that file or directory actually exists there; otherwise the path
 * comes back unchanged. MsixAppData turns any failure of ApplicationData.Current into null, which
 * both this class and AppInstance read as unpackaged.
 */
using System;
using System.IO;
using Windows.Storage;

namespace UI.Interfaces
{
    public class Storage
    {
        // %LocalAppData% direct path
        public static string LocalAppDataFolder(BundleID bundleID)
        {
            // packaged apps automatically redirect when referenced using System.Environment.GetFolderPath
            string localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string defaultRoot = localAppData + @"\" + bundleID.Organization + @"\" + bundleID.Application;

            return AdjustedPath(defaultRoot, bundleID);
        }

        public static string AdjustedPath(string path, BundleID bundleID)
        {
            // xxx > ..Local\orga\appname > ..Local\orga\appname\_v1.1 > ..Local\orga\appname\_v1.1\some.dll
            string? msixRoot = MsixFolder();
            // Unpackaged: no package root exists, so the input is returned as is.
            if(msixRoot == null)
                return path;

            foreach (var cacheKind in new []{"Local", "Roaming"})
            {
                string partialPath = cacheKind + @"\" + bundleID.Organization + @"\" + bundleID.Application;
                int partialPathIndex = path.IndexOf(partialPath);
                if (partialPathIndex != -1)
                {
                    // E.g. "...\AppData\Local\Org\App\sub\x.dll" with root R becomes
                    // "R\Local\Org\App\sub\x.dll"; the tail after the matched segment is kept.
                    string pathInPackage = msixRoot + @"\" + partialPath + path[(partialPathIndex + partialPath.Length)..];
                    if (File.Exists(pathInPackage) || Directory.Exists(pathInPackage))
                        return pathInPackage;
                    // The first kind found in the path settles it; a missing package copy does not
                    // fall through to Roaming.
                    break;
                }
            }

            // Could not make an adjustment
            return path;
        }

        private static string? MsixFolder() => MsixAppData()?.LocalCacheFolder.Path;

        // Windows.ApplicationModel.Package.Current never throws
        // Windows.Storage.ApplicationData.Current may throw System.Exception
        internal static ApplicationData? MsixAppData()
        {
            try
            {
                return ApplicationData.Current;
            }
            catch (Exception)
            {
                // Any exception is treated as running unpackaged.
                return null;
            }
        }
    }
}
