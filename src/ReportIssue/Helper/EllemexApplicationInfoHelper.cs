using Microsoft.Win32;
using brataza.EllemexConfiguration.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Get application name, version
    /// </summary>
    sealed class EllemexApplicationInfoHelper
    {
        /// <summary>
        /// Log tag passed to Logger.Warn for this class.
        /// </summary>
        private const string tag = "EllemexProductInfoHelper";

        /// <summary>
        /// The installation registry path is turned into the installer path by replacing
        /// "Installation" with "Installer", then "Applications" is appended.
        /// </summary>
        private const string installationKey = "Installation";
        private const string installerKey = "Installer";

        private const string regAppKey = "Applications";
        private const string regPNKey = "ProductName";
        private const string regPVKey = "ProductVersion";

        private const string regIdKey = "ELLEMEX.APPID";

        /// <summary>
        /// Product names that already carry an edition; FormalizeProductName keeps these unchanged.
        /// </summary>
        private const string unformalPattern1 = "^Ellemex ([0-9]+) (Standard|Platinum|Trial|Classic)";
        /// <summary>
        /// Product names made only of "Ellemex" and a number; FormalizeProductName adds "Standard"
        /// to these.
        /// </summary>
        private const string unformalPattern2 = "^Ellemex ([0-9]+)$";

        private static readonly Regex regUnformal1 = new Regex(unformalPattern1);
        private static readonly Regex regUnformal2 = new Regex(unformalPattern2);

        /// <summary>
        /// Lowercase-only letter group with no IgnoreCase option: a capitalized name such as
        /// "Ellemex 11 Standard" matches only from "llemex", and group 2 is still the number, here
        /// "11". The edition is optional, so "Ellemex 11" matches too.
        /// </summary>
        private const string productPattern = @"([a-z]+) ([0-9]+) ?([a-z]*)";
        /// <summary>
        /// The product group whose installed apps are searched for the control center entry in
        /// GetNCCAppInfo.
        /// </summary>
        private const int ellemex11GroupId = 1024;

        /// <summary>
        /// Get installed app informations of a product. 
        /// </summary>
        /// <param name="productGroupId"></param>
        /// <returns></returns>
        public static ICollection<ApplicationInfo> GetInstalledApplicationNameVersions(int productGroudId)
        {
            ICollection<ApplicationInfo> nps =  GetInstalledApplicationNameVersionsImpl(productGroudId);
            // The control center entry is added only when the product itself has installed apps
            // and does not list it already, so an empty result stays empty. Returns null when the
            // product is unknown.
            if (nps != null && nps.Any())
            {
                ApplicationInfo nccAppInfo = GetNCCAppInfo();
                if (nccAppInfo != null && !nps.Any(ai => ai.Name == nccAppInfo.Name))
                {
                    nps.Add(nccAppInfo);
                }
            }
            return nps;
        }

        /// <summary>
        /// Each app's name is the last segment of its SubFolder path, with the former name "Ellemex
        /// Vision" replaced by "Ellemex Video".
        /// </summary>
        public static ICollection<string> GetAllApplicationNameVersions(string generationId)
        {
            return EllemexConfigAccessor.Instance.GetProductByGenerationId(generationId).Apps.Select(app => 
                {
                    string ap = app.SubFolder.Split('\\').Last();
                    if (ap == "Ellemex Vision")
                    {
                        ap = "Ellemex Video";
                    }
                    return ap;
                }
                ).ToArray();
        }

        /// <summary>
        /// Returns null when no generation number can be parsed from productName.
        /// </summary>
        public static ICollection<string> GetAllApplicationNameVersionsByProductName(string productName)
        {
            ICollection<string> apps = null;
            string gId = getGenerationIdFromProductName(productName);


            if (!string.IsNullOrEmpty(gId))
            {
                apps = EllemexConfigAccessor.Instance.GetProductByGenerationId(gId).Apps.Select(app =>
                {
                    string ap = app.SubFolder.Split('\\').Last();
                    if (ap == "Ellemex Vision")
                    {
                        ap = "Ellemex Video";
                    }
                    return ap;
                }
                ).ToArray();
            }
            return apps;
        }

        /// <summary>
        /// New product name such as
        /// Ellemex 11 Standard 11.0.07700
        /// Ellemex 11 11.0.15000
        /// Ellemex 11 Standard 11.0.15000 Retail
        /// A product name like "Ellemex 11" has no edition; it is normalized into the format as below:
        /// Ellemex 11 Standard
        /// Names that already carry an edition are returned as they are.
        /// </summary>
        /// <param name="productName"></param>
        /// <returns></returns>
        public static string FormalizeProductName(string productName)
        {
            // Example: "Ellemex 11" gives "Ellemex 11 Standard", "Ellemex 11 Platinum" is returned
            // unchanged, and any other name is returned unchanged.
            string fpn = null;
            Match match = regUnformal1.Match(productName);
            if (match.Success)
            {
                fpn = productName;
            }
            else
            {
                match = regUnformal2.Match(productName);
                if (match.Success)
                {
                    fpn = string.Format("Ellemex {0} {1}", match.Groups[1].ToString(), "Standard");
                }
                else
                {
                    fpn = productName;
                }
            }
            return fpn;
        }

        /// <summary>
        /// Get the generation id from a product name such as "Ellemex 11 Standard", e.g. 11.
        /// </summary>
        /// <param name="productName"></param>
        /// <returns></returns>
        private static string getGenerationIdFromProductName(string productName)
        {
            string generationIdFromProductName = null;
            var re = new Regex(productPattern);
            var rm = re.Match(productName);
            if (rm.Success)
            {
                generationIdFromProductName = rm.Groups[2].ToString();
            }
            return generationIdFromProductName;
        }

        /// <summary>
        /// Get Applications names and versions.
        /// Read from key "Applications"
        /// </summary>
        /// <param name="keyPath"></param>
        /// <returns></returns>
        private static ICollection<ApplicationInfo> GetApplicationNameVersionsFromRegistry(string keyPath)
        {
            // Always returns a list, which is empty when the key is missing, so callers test it
            // for emptiness, not for null.
            List<ApplicationInfo> rc = new List<ApplicationInfo>();
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);
            if (key != null)
            {
                string[] appKeyNames = key.GetSubKeyNames();
                if (appKeyNames != null)
                {
                        foreach (string appKeyName in appKeyNames)
                        {
                            string n = Commons.GetRegistryValue<string>(key, appKeyName, regPNKey);
                            // Subkeys without a product name or version are skipped. The app id
                            // comes from the ELLEMEX.APPID value converted to text, so it can be
                            // compared with the configured app Ids.
                            if (!Commons.IsNullOrWhiteSpace(n))
                            {
                                n = PatchAppName(n);
                                string v = Commons.GetRegistryValue<string>(key, appKeyName, regPVKey);
                                if (!Commons.IsNullOrWhiteSpace(v))
                                {
                                    string id = Commons.GetRegistryValue<int>(key, appKeyName, regIdKey).ToString();
                                    rc.Add(new ApplicationInfo { Name = n, Version = v, AppId = id });
                                }
                            }
                        }
                    
                }
                key.Close();
            }
            return rc;
        }

        /// <summary>
        /// Cuts any suffix after "Ellemex DuplicateManager" while keeping the casing of the
        /// registry value, so "Ellemex DuplicateManager 5" becomes "Ellemex DuplicateManager".
        /// </summary>
        static string PatchAppName(string appName)
        {
            if (appName.StartsWith("Ellemex DuplicateManager", StringComparison.OrdinalIgnoreCase) &&
                appName.Length != "Ellemex DuplicateManager".Length)
                appName = appName.Substring(0, "Ellemex DuplicateManager".Length);
            return appName;
        }

        private static ApplicationInfo GetNCCAppInfo()
        {
            ApplicationInfo nccAppInfo = null;
            var asa = GetInstalledApplicationNameVersionsImpl(ellemex11GroupId);
            if (asa != null)
            {
                // The match is exact and case-sensitive on the registry product name.
                nccAppInfo = asa.FirstOrDefault(ai => ai.Name == "Ellemex ControlCenter");
            }
            return nccAppInfo;
        }

        private static ICollection<ApplicationInfo> GetInstalledApplicationNameVersionsImpl(int productGroudId)
        {
            ICollection<ApplicationInfo> apps = null;
            EllemexProduct product = EllemexConfigAccessor.Instance.GetProductByProductGroupId(productGroudId);
            if (product != null)
            {
                if (!Commons.IsNullOrWhiteSpace(product.InstallionRegistryHKLM))
                {
                    ICollection<ApplicationInfo> ans = GetApplicationNameVersionsFromRegistry(Path.Combine(product.InstallionRegistryHKLM.Replace(installationKey, installerKey), regAppKey));
                    if (!Commons.IsNullorEmptyT(ans))
                    {
                        // Only apps whose registry id matches an app configured for the product
                        // are kept.
                        apps = ans.Where(tApp => product.Apps.Any(a => a.Id == tApp.AppId)).ToList();
                    }
                }
                else
                {
                    Logger.Warn("Can not get product InstallionRegisterKey", tag);
                }
            }
            else if (productGroudId == EllemexProductConstants.Recode || productGroudId == EllemexProductConstants.BurningROM)
            {
                EllemexProduct tnsproduct = EllemexConfigAccessor.Instance.GetSupportedProductByProductGroupId(productGroudId);
                if (tnsproduct != null)
                {
                    ICollection<ApplicationInfo> ans = GetNewApplicationNameVersionsFromRegistry(@"Software\Microsoft\Windows\CurrentVersion\Installer\neropack\");
                    if (!Commons.IsNullorEmptyT(ans))
                    {
                        // Distinct compares references here, so it does not remove entries that
                        // hold the same values. The builder below already avoids duplicate names.
                        apps = ans.Where(tApp => tnsproduct.Apps.Any(a => a.Id == tApp.AppId)).Distinct().ToList();
                    }
                }
            }
            else
            {
                Logger.Warn("Can not get product by product groud id", tag);
            }
            return apps;
        }

        /// <summary>
        /// For new install key name like C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Ellemex 2019\Ellemex Express\Ellemex Express
        /// HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Installer\neropack\   
        /// ________________18\App\0\C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Ellemex 2018\Ellemex BurningROM\Ellemex BurningROM.lnk = Ellemex BurningROM
        /// ________________18\App\1\Backup = C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Ellemex 2018\Ellemex BackItUp
        /// ________________18\App\1\C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Ellemex 2018\Ellemex BackItUp\Ellemex BackItUp.lnk = Ellemex BackItUp
        /// But for 2018 retail version, folder 2018 is Ellemex 2018
        /// </summary>
        /// <param name="keyPath"></param>
        /// <returns></returns>
        private static ICollection<ApplicationInfo> GetNewApplicationNameVersionsFromRegistry(string keyPath)
        {
            // Subkey "0" must be read before the numbered subkeys, because it fills folderNameMap,
            // which the others use to look up names. This relies on GetSubKeyNames listing "0"
            // first.
            List<ApplicationInfo> rc = new List<ApplicationInfo>();
            Dictionary<string, string> folderNameMap = new Dictionary<string, string>();

            #region Parse Folder Name and real Folder Path
            try
            {
                RegistryKey keyPathRC = Registry.LocalMachine.OpenSubKey(keyPath, false);
                if (keyPathRC != null)
                {
                    string[] appKeyNames = keyPathRC.GetSubKeyNames();
                    if (appKeyNames != null)
                    {
                        foreach (string appKeyName in appKeyNames)
                        {
                            RegistryKey targetKey = Registry.LocalMachine.OpenSubKey(keyPath + appKeyName, false);
                            if (targetKey != null)
                            {
                                if (appKeyName == "0")
                                {
                                    // For existing keys, simply get key name -value
                                    List<string> valueNames = targetKey.GetValueNames().ToList();
                                    if(Commons.IsNullorEmpty(valueNames))
                                    {
                                        // If "0" has no values, nothing can be named, so the empty
                                        // list is returned at once.
                                        return rc;
                                    }
                                    foreach(var valueName in valueNames)
                                    {
                                        //Get the app name
                                        var appName = targetKey.GetValue(valueName) as string;
                                        // Dictionary.Add throws on a repeated value name, and the
                                        // catch below then discards every result collected so far.
                                        folderNameMap.Add(valueName, appName);
                                    }
                                }
                                else
                                {
                                    string[] valueKeyNames = targetKey.GetValueNames();
                                    if (!Commons.IsNullorEmpty(valueKeyNames))
                                    {
                                        // For new keys, target lnk file \ Uninstall Link,to find exe actual file path             
                                        string fullPath = valueKeyNames[0];
                                        // A value name that is no path, or names a missing file, is skipped.
                                        if (fullPath.IndexOf('\\') < 0 || !File.Exists(fullPath)) continue;
                                        // Get folder path of actual installed app
                                        string folderPath = fullPath.Substring(0, fullPath.LastIndexOf('\\'));
                                        System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(GetShortcutTarget(fullPath));
                                        // The file version of the shortcut's target is written as
                                        // major.minor.build.private, for example 19.1.2.3.
                                        string productVerisionString = string.Format("{0}.{1}.{2}.{3}", myFileVersionInfo.FileMajorPart, myFileVersionInfo.FileMinorPart, myFileVersionInfo.FileBuildPart, myFileVersionInfo.FilePrivatePart);
                                        // get app name 
                                        KeyValuePair<string, string> kp = folderNameMap.FirstOrDefault(pathName => folderPath.Contains(pathName.Key));
                                        if (kp.Key != null && kp.Key != "")
                                        {
                                            string appId = appKeyName;
                                            string appName = kp.Value;
                                            //C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Ellemex 2019\Extras4\ELLEMEX START
                                            // Ellemex Common maps to Ellemex Smart Start in number 213
                                            if (kp.Value == "Ellemex Common")
                                            {
                                                appName = "Ellemex Start";
                                                appId = "213";
                                            }

                                            //if the app exist in the return list
                                            if (!rc.Exists(app => app.Name == appName))
                                            {
                                                rc.Add(new ApplicationInfo { Name = appName, Version = productVerisionString, AppId = appId });
                                            }
                                        }

                                    }
                                }

                            }

                        }
                    }

                }
            }
            catch (Exception)
            {
            }
            #endregion
            return rc;
        }

        /// <summary>
        /// The target of a shell link (.lnk): the local base path in its LinkInfo. Any other file,
        /// or a link without a local base path, is returned as it is.
        /// </summary>
        private static string GetShortcutTarget(string path)
        {
            if (!path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            byte[] link = File.ReadAllBytes(path);
            int linkFlags = BitConverter.ToInt32(link, 0x14);
            int linkInfo = 0x4C; // after the header
            if ((linkFlags & 1) != 0) // HasLinkTargetIDList: skip the ID list
            {
                linkInfo += 2 + BitConverter.ToUInt16(link, linkInfo);
            }
            // HasLinkInfo, with VolumeIDAndLocalBasePath in the LinkInfo flags
            if ((linkFlags & 2) == 0 || (BitConverter.ToInt32(link, linkInfo + 8) & 1) == 0)
            {
                return path;
            }

            int start = linkInfo + BitConverter.ToInt32(link, linkInfo + 16);
            return System.Text.Encoding.Default.GetString(link, start, Array.IndexOf(link, (byte) 0, start) - start);
        }
        /// <summary>
        /// Get Applications names and versions.
        /// Read from key "Applications"
        /// This method is maily for get TNS installed versions for TNS, which are not officialy supported.
        /// </summary>
        /// <param name="productGroupId"></param>
        /// <returns></returns>
        private static ICollection<ApplicationInfo> GetSupportedApplicationNameVersionsImpl(int productGroudId)
        {
            ICollection<ApplicationInfo> apps = null;
            EllemexProduct product = EllemexConfigAccessor.Instance.GetSupportedProductByProductGroupId(productGroudId);
            if (product != null)
            {
                if (!Commons.IsNullOrWhiteSpace(product.InstallionRegistryHKLM))
                {
                    ICollection<ApplicationInfo> ans = GetApplicationNameVersionsFromRegistry(Path.Combine(product.InstallionRegistryHKLM.Replace(installationKey, installerKey), regAppKey));
                    if (!Commons.IsNullorEmptyT(ans))
                    {
                        apps = ans.Where(tApp => product.Apps.Any(a => a.Id == tApp.AppId)).ToList();
                    }
                }
                else
                {
                    Logger.Warn("Can not get product InstallionRegisterKey", tag);
                }
            }
            else
            {
                Logger.Warn("Can not get product by product groud id", tag);
            }
            return apps;
        }

        /// <summary>
        /// One installed app: its name, version string, and app id as text.
        /// </summary>
        public class ApplicationInfo
        {
            public string Name { get; set; }
            public string Version { get; set; }

            public string AppId { get; set; }

            public ApplicationInfo() { }

        }
    }
}
