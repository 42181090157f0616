/*
 * Resolves the launcher, app, demo and patch folders by finding an installed program's uninstall
 * entry in the Windows registry by display name. When no entry is found, it falls back to default
 * paths from app settings. Each lookup reports through an out flag whether the default was used.
 * The app, demo and patch paths append the last segment of the matching default setting to the
 * found install location. The setup methods create missing folders, and the installed checks count
 * a default result or a folder tree with no files as not installed.
 */
using Microsoft.Win32;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CYROTO.ProjectTools
{
    public class AppHelper
    {
        /// <summary>
        /// Matched exactly against the DisplayName value of each uninstall entry.
        /// </summary>
        const string LauncherName = "Reason Launcher";

        /// <summary>
        /// Failures are logged and not rethrown, so callers get no sign that folder creation
        /// failed.
        /// </summary>
        public static void SetBasicPatchFileStructure()
        {
            try
            {
                bool dummy;
                // Only the path is used here; whether it came from the default setting is ignored.
                var launcherLocation = GetLauncherInstallationLocation(out dummy);
                var patchLocation = GetPatchFolderLocation();

                if (!Directory.Exists(launcherLocation))
                    Directory.CreateDirectory(patchLocation);

                if (!Directory.Exists(patchLocation))
                    Directory.CreateDirectory(patchLocation);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
            }
        }

        /// <summary>
        /// A null or empty argument falls back to the resolved app location.
        /// Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        public static void SetBasicAppInstalationFileStructure(string appLocation = "")
        {
            if (string.IsNullOrEmpty(appLocation))
            {
                bool dummy;
                appLocation = GetAppInstallationLocation(out dummy);
            }

            if (!Directory.Exists(appLocation))
                Directory.CreateDirectory(appLocation);
        }

        /// <summary>
        /// Same pattern as the app setup, using the resolved demo location when no path is given.
        /// </summary>
        public static void SetBasicDemoInstalationFileStructure(string demoLocation = "")
        {
            if (string.IsNullOrEmpty(demoLocation))
            {
                bool dummy;
                demoLocation = GetDemoLocation(out dummy);
            }

            if (!Directory.Exists(demoLocation))
                Directory.CreateDirectory(demoLocation);
        }

        /// <summary>
        /// With no registry entry, the DefaultAppPath setting is returned unchanged and the flag is
        /// set. Otherwise only that setting's last segment is appended: install location "C:\L\"
        /// and setting "D:\x\Game" give "C:\L\Game".
        /// </summary>
        public static string GetAppInstallationLocation(out bool returnedDefault)
        {
            returnedDefault = false;
            try
            {
                string location = FindByDisplayName(LauncherName);
                if (string.IsNullOrEmpty(location))
                {
                    location = ConfigurationManager.AppSettings["DefaultAppPath"];
                    returnedDefault = true;
                    return location;
                }

                // This is plain string concatenation, so the install location needs a trailing
                // separator. If the setting ends with a separator, GetFileName returns an empty
                // string and the location comes back unchanged.
                string app = Path.GetFileName(ConfigurationManager.AppSettings["DefaultAppPath"]);

                location += app;

                return location;
            }
            catch(Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                // The error is logged first and then rethrown to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the app and demo lookups, nothing is appended. The launcher folder is the install
        /// location itself, or DefaultPatchPath when no entry exists.
        /// </summary>
        public static string GetLauncherInstallationLocation(out bool returnedDefault)
        {
            returnedDefault = false;
            try
            {
                string location = FindByDisplayName(LauncherName);
                if (string.IsNullOrEmpty(location))
                {
                    location = ConfigurationManager.AppSettings["DefaultPatchPath"];
                    returnedDefault = true;
                }

                return location;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Mirrors GetAppInstallationLocation, but uses the DefaultDemoPath setting for both the
        /// fallback and the appended segment.
        /// </summary>
        public static string GetDemoLocation(out bool returnedDefault)
        {
            returnedDefault = false;
            try
            {
                string location = FindByDisplayName(LauncherName);
                if (string.IsNullOrEmpty(location))
                {
                    location = ConfigurationManager.AppSettings["DefaultDemoPath"];
                    returnedDefault = true;
                    return location;
                }

                string demo= Path.GetFileName(ConfigurationManager.AppSettings["DefaultDemoPath"]);

                location += demo;

                return location;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// When the default was used, DefaultPatchPath itself is the patch folder. Otherwise its
        /// last segment goes under the launcher folder.
        /// </summary>
        public static string GetPatchFolderLocation()
        {
            bool returnedDefault;
            var location = GetLauncherInstallationLocation(out returnedDefault);
            if (returnedDefault)
                return location;

            string patch = Path.GetFileName(ConfigurationManager.AppSettings["DefaultPatchPath"]);
            location += patch;
            return location;
        }

        /// <summary>
        /// Searches the 64-bit registry view first, then the 32-bit view, and returns the first
        /// match in subkey order. An empty string means neither view has the name.
        /// </summary>
        static string FindByDisplayName(string name, bool is64bit = true)
        {
            try
            {
                // On other systems the current working directory plus a separator is returned. The
                // fallback to defaults is therefore never taken there.
                if (!OperatingSystem.IsWindows())
                    return Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;

                using RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64bit ? RegistryView.Registry64 : RegistryView.Registry32);
                using RegistryKey softwareKey = key.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
                string[] subKeyNames = softwareKey.GetSubKeyNames();
                for (int j = 0; j < subKeyNames.Length; j++)
                {
                    using RegistryKey appkey = softwareKey.OpenSubKey(subKeyNames[j]);
                    // The null-conditional skips entries without a DisplayName. The == comparison
                    // is ordinal and case-sensitive.
                    if (appkey.GetValue("DisplayName")?.ToString() == name)
                    {
                        return appkey.GetValue("InstallLocation").ToString();
                    }
                }
                // The retry passes false, so the recursion stops after one extra search.
                if (is64bit)
                    return FindByDisplayName(name, false);

                return string.Empty;
            }
            catch(Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only if a registry entry was found, the folder exists and at least one file
        /// lies anywhere below it.
        /// </summary>
        public static bool CheckIfGameIsInstalled()
        {
            bool returnedDefault;
            var location = GetAppInstallationLocation(out returnedDefault);
            if (returnedDefault)
                return false;

            if (Directory.Exists(location))
            {
                var FoundFiles = new DirectoryInfo(location);
                var allFiles = FoundFiles.GetFiles("*.*", SearchOption.AllDirectories);
                if (allFiles.Any())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as the game check, applied to the demo location.
        /// </summary>
        public static bool CheckIfDemoIsInstalled()
        {
            bool returnedDefault;
            var location = GetDemoLocation(out returnedDefault);
            if (returnedDefault)
                return false;

            if (Directory.Exists(location))
            {
                var FoundFiles = new DirectoryInfo(location);
                var allFiles = FoundFiles.GetFiles("*.*", SearchOption.AllDirectories);
                if (allFiles.Any())
                    return true;
            }

            return false;
        }
    }
}
