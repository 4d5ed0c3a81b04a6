/*
 * Builds, once per process, two lists of generation and product-line pairs from the parsed XML
 * config. One list holds every product line whose HKLM shared-for-applications key has a
 * FamilyLanguage value (installed); the other holds every product line of the first three
 * generations in config order (supported). The public accessor methods read these lists from the
 * nested reader singleton and turn pairs into EllemexProduct and EllemexApplication objects. Each
 * registry read takes an HKCU and HKLM relative path pair from a product line's config entry.
 * Static helpers read the account email straight from HKCU.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using brataza.ReportIssue.Helper;

#endregion

namespace brataza.EllemexConfiguration.Helper
{
    /// <summary>
    /// Singleton front end over EllemexConfigReader. The config is parsed and the registry scanned
    /// once, on the reader's first use, and never again.
    /// </summary>
    public sealed class EllemexConfigAccessor
    {
        public enum EllemexApplicationId
        {
            /// <summary>
            /// Compared numerically both to the ELLEMEX.APPID DWORD in the registry and to the id
            /// attribute of the configured APPLICATION entries, so all three must agree.
            /// </summary>
            NCC = 63
        }

        /// <summary>
        /// Private, so the static field below holds the only instance.
        /// </summary>
        private EllemexConfigAccessor()
        {
        }


        public static EllemexConfigAccessor Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Get current language by reading regsitry key hkcc/software/ellemex/shared. This key will be used by all ellemex products
        /// </summary>
        /// <returns>if language is set and valid, the corresponding culture info will be returned, else the current UI culture will be returned.</returns>
        public CultureInfo GetCurrentLanguage()
        {
            // Default language
            CultureInfo culture = CultureInfo.CurrentUICulture;

            // Stays false when the value is missing. The property is read twice, once for the null
            // check and once for the value.
            bool disableMUI = false;
            if (EllemexConfigReader.Instance.ReadSharedProperty(RegisterProperties.RegistrySharedForApplications,
                DisableMUI) != null)
            {
                // The unboxing cast expects a DWORD, which is a boxed int. Only the value 1
                // disables MUI; any other number leaves it on.
                disableMUI = (int) EllemexConfigReader.Instance.ReadSharedProperty(
                    RegisterProperties.RegistrySharedForApplications, DisableMUI) == 1;
            }

            // While MUI is enabled, FamilyLanguage is ignored and the current UI culture is
            // returned.
            if (disableMUI)
            {
                // Ellemex will only check language in this registry key when MUI should be disabled.
                var languageString =
                    EllemexConfigReader.Instance.ReadSharedProperty(RegisterProperties.RegistrySharedForApplications,
                        FamilyLanguage) as string;
                if (!string.IsNullOrEmpty(languageString))
                {
                    try
                    {
                        // An unknown culture name throws. The catch logs it and keeps the UI
                        // culture. A valid name such as "fr-FR" yields that culture.
                        culture = new CultureInfo(languageString);
                    }
                    catch (Exception e)
                    {
                        Logger.Log(string.Format("Can not get culture({0}) from registry, {1}", languageString, e.ToString()),
                            "general.rs");
                    }
                }
            }


            return culture;
        }

        public bool IsEllemexProductInstalled
        {
            // Reflects the registry as it was when the reader was built; products installed later
            // are not seen.
            get { return EllemexConfigReader.Instance.AvailableProducts.Any(); }
        }

        public int ProductLineId
        {
            get
            {
                // On an empty list FirstOrDefault returns a default KeyValuePair whose Value is
                // null, which leads to the -1 result.
                NEROGENERATIONPRODUCTLINE productLine =
                    EllemexConfigReader.Instance.AvailableProducts.FirstOrDefault().Value;
                if (productLine != null)
                {
                    return int.Parse(productLine.id);
                }

                return -1;
            }
        }

        /// <summary>
        /// Deferred: every enumeration builds new EllemexProduct objects, and Apps is itself a lazy
        /// projection. Only the first REGISTRYINSTALLATION entry is used.
        /// </summary>
        public IEnumerable<EllemexProduct> GetInstalledProducts()
        {
            return
                EllemexConfigReader.Instance.AvailableProducts.Select(
                    ap =>
                    {
                        var p = new EllemexProduct {GenId = ap.Key.id, GenName = ap.Key.name, Id = ap.Value.id, Name = ap.Value.name};
                        if (!Commons.IsNullorEmpty(ap.Value.REGISTRYINSTALLATION))
                        {
                            // Only the HKLM path of the installation entry is copied; its HKCU
                            // path is dropped.
                            p.InstallionRegistryHKLM = ap.Value.REGISTRYINSTALLATION[0].HKLM;
                        }
                        p.Apps = ap.Value.APPLICATION.Select(
                            app =>
                                new EllemexApplication
                                {
                                    Id = app.id,
                                    Name = app.name,
                                    RegKey = app.subkey,
                                    SubFolder = app.folder
                                });
                        return p;
                    });
        }

        public EllemexProduct GetProductByProductGroupId(int prodctGroupId)
        {
            string groupId = prodctGroupId.ToString();
            // The first match in config order wins. Ids are compared as strings, so 1035 matches
            // "1035" but not "01035".
            KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE> product = EllemexConfigReader.Instance.AvailableProducts.FirstOrDefault(pair =>
            {
                return pair.Value.id == groupId;
            });
            if (product.Value != null)
            {
                var p = new EllemexProduct { GenId = product.Key.id, GenName = product.Key.name, Id = product.Value.id, Name = product.Value.name };
                if (!Commons.IsNullorEmpty(product.Value.REGISTRYINSTALLATION))
                {
                    p.InstallionRegistryHKLM = product.Value.REGISTRYINSTALLATION[0].HKLM;
                }
                // ToArray fixes Apps as a snapshot, unlike GetInstalledProducts, where Apps stays
                // a lazy projection.
                p.Apps =
                    product.Value.APPLICATION.Select(
                        app => new EllemexApplication { Id = app.id, Name = app.name, RegKey = app.subkey, SubFolder = app.folder })
                        .ToArray();
                return p;
            }

            return null;
        }

        public IEnumerable<EllemexProduct> GetSupportedProducts()
        {
            return
                EllemexConfigReader.Instance.SupportedProducts.Select(
                    ap =>
                    {
#pragma warning disable 618
                        // Warning CS0618 (use of an obsolete member) is silenced for this
                        // initializer only.
                        var p = new EllemexProduct() { GenId = ap.Key.id, GenName = ap.Key.name, Id = ap.Value.id, Name = ap.Value.name };
#pragma warning restore 618
                        if (!Commons.IsNullorEmpty(ap.Value.REGISTRYINSTALLATION))
                        {
                            p.InstallionRegistryHKLM = ap.Value.REGISTRYINSTALLATION[0].HKLM;
                        }
                        p.Apps = ap.Value.APPLICATION.Select(
                            app =>
                                new EllemexApplication
                                {
                                    Id = app.id,
                                    Name = app.name,
                                    RegKey = app.subkey,
                                    SubFolder = app.folder
                                });
                        return p;
                    });
        }

        public EllemexProduct GetSupportedProductByProductGroupId(int prodctGroupId)
        {
            string groupId = prodctGroupId.ToString();
            // Same lookup as GetProductByProductGroupId, but over the supported window, so the
            // line need not be installed.
            KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE> product =
                EllemexConfigReader.Instance.SupportedProducts.FirstOrDefault(pair =>
                {
                    return pair.Value.id == groupId;
                });
            if (product.Value != null)
            {
                EllemexProduct p = new EllemexProduct {GenId = product.Key.id, GenName = product.Key.name, Id = product.Value.id, Name = product.Value.name};
                if (!Commons.IsNullorEmpty(product.Value.REGISTRYINSTALLATION))
                {
                    p.InstallionRegistryHKLM = product.Value.REGISTRYINSTALLATION[0].HKLM;
                }
                p.Apps =
                    product.Value.APPLICATION.Select(
                            app => new EllemexApplication {Id = app.id, Name = app.name, RegKey = app.subkey, SubFolder = app.folder})
                        .ToArray();
                return p;
            }

            return null;
        }

        public EllemexProduct GetProductByGenerationId(string generationId)
        {
            KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE> product = EllemexConfigReader.Instance.AvailableProducts.FirstOrDefault(pair =>
            {
                // Matches on the generation id and returns the first installed product line of
                // that generation.
                return pair.Key.id == generationId;
            });
            if (product.Value != null)
            {
                var p = new EllemexProduct { GenId = product.Key.id, GenName = product.Key.name, Id = product.Value.id, Name = product.Value.name };
                if (!Commons.IsNullorEmpty(product.Value.REGISTRYINSTALLATION))
                {
                    p.InstallionRegistryHKLM = product.Value.REGISTRYINSTALLATION[0].HKLM;
                }
                p.Apps =
                    product.Value.APPLICATION.Select(
                        app => new EllemexApplication { Id = app.id, Name = app.name, RegKey = app.subkey, SubFolder = app.folder })
                        .ToArray();
                return p;
            }

            return null;
        }

        public string GetEllemexApplicationLocation(EllemexApplicationId application)
        {
            return EllemexConfigReader.Instance.GetAppInstallLocation(application);
        }


        public bool IsProductLineSupported(int productLineId)
        {
            // Takes the last pair of the supported window in config order and uses its id as the
            // threshold. For example, if that id is "1030", then 1030 and 1036 pass and 1029
            // fails.
            KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE> earlistSupportedProductLine =
                EllemexConfigReader.Instance.SupportedProducts.Last();
            return productLineId >= int.Parse(earlistSupportedProductLine.Value.id);
        }

        /// <summary>
        /// Folder and Application have no case in GetSharedPropertyFromEllemexConfig, so they yield
        /// no paths.
        /// </summary>
        internal enum RegisterProperties
        {
            Folder,
            RegistrySharedForAll,
            RegistrySharedForLines,
            RegistrySharedForApplications,
            RegistryInstallation,
            RegistryApplications,
            Application
        }

        private static EllemexConfigAccessor instance = new EllemexConfigAccessor();

        /// <summary>
        /// Holds the parsed config and the two product lists. Every accessor query runs against
        /// this one object.
        /// </summary>
        internal sealed class EllemexConfigReader
        {
            private ELLEMEX ellemexConfig;

            private EllemexConfigReader()
            {
                // Init runs in the constructor, so the static field initializer does the parse and
                // the registry scan. An exception there surfaces as TypeInitializationException on
                // every later access.
                this.Init();
            }

            private void Init()
            {
                this.AvailableProducts = new List<KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE>>();
                this.SupportedProducts = new List<KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE>>();

                this.ellemexConfig = RegisterXmlConfigParser.ParseELLEMEX();

                // A generation counter, not a product-line counter. With numberSupportedGens = 2
                // the test "<= 2" admits indices 0, 1 and 2, which is three generations; the
                // fourth is excluded.
                var latestGenIndex = 0;
                int numberSupportedGens = 2;

                foreach (var generation in this.ellemexConfig.Items)
                {
                    Logger.Debug("Generation " + generation.name, tag);

                    foreach (var productLine in generation.PRODUCTLINE)
                    {
                        // Every product line of an admitted generation is added, whether or not it
                        // is installed.
                        if (latestGenIndex <= numberSupportedGens)
                        {
                            this.SupportedProducts.Add(new KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE>(generation,
                                productLine));
                        }
                        // Filled independently of SupportedProducts, so a line can appear in both
                        // lists; both keep config order.
                        if (this.IsProductInstalled(productLine))
                        {
                            this.AvailableProducts.Add(new KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE>(generation,
                                productLine));
                        }
                    }

                    latestGenIndex++;
                }

                // Only logged. Later calls see an empty list and fall back to their null or -1
                // results.
                if (!this.AvailableProducts.Any())
                {
                    Logger.Error("No ellemex product is installed, since it can not find product line key in registy", tag);
                }
            }

            /*
             * FamilyLanguage value could used to check if a gen or product is installed
             */

            private bool IsProductInstalled(NEROGENERATIONPRODUCTLINE productLine)
            {
                // isReadHKCU is false, so only the HKLM path is checked. Any FamilyLanguage value
                // at all counts as installed.
                return this.ReadSharedPropertyImpl(productLine, RegisterProperties.RegistrySharedForApplications,
                           EllemexConfigAccessor.FamilyLanguage, false) != null;
            }

            /// <summary>
            /// Read property define in register.xml per productline from shared registry
            /// </summary>
            /// <param name="isReadHKCU">to read HKCU or HKLM</param>
            private object ReadSharedPropertyImpl(NEROGENERATIONPRODUCTLINE ProductLine, RegisterProperties property, string key,
                bool isReadHKCU = true)
            {
                if (ProductLine == null)
                {
                    return null;
                }

                // Holds zero or two entries: index 0 is the HKCU relative path and index 1 the
                // HKLM relative path.
                List<string> values = this.GetSharedPropertyFromEllemexConfig(ProductLine, property).ToList();

                // For the product line with id "1036", the HKCU path is replaced by the
                // shared-for-all HKCU path while the HKLM path of the requested property stays.
                // The swap happens only when both lists have entries.
                if (ProductLine.id == "1036")
                {
                    var newSharedValue = this.GetSharedPropertyFromEllemexConfig(ProductLine, RegisterProperties.RegistrySharedForAll);
                    if (newSharedValue.Count() > 0
                        && values.Count() > 1)
                    {
                        string hkcuPath = newSharedValue.ElementAt(0);
                        string hklmPath = values.ElementAt(1);
                        values.Clear();
                        values.Add(hkcuPath);
                        values.Add(hklmPath);
                    }
                }

                if (values.Any())
                {
                    object value = null;
                    if (isReadHKCU)
                    {
                        // Registry.GetValue takes the full root name, e.g.
                        // "HKEY_CURRENT_USER\...". It returns null when the key is missing and the
                        // given default, null, when the value is missing.
                        value = Registry.GetValue(Registry.CurrentUser.Name + "\\" + values.ElementAt(0), key, null);
                        if (value != null)
                        {
                            return value;
                        }
                    }

                    // Reached when HKCU was skipped or held nothing, so HKLM serves as the
                    // fallback.
                    value = Registry.GetValue(Registry.LocalMachine.Name + "\\" + values.ElementAt(1), key, null);
                    if (value != null)
                    {
                        return value;
                    }
                }

                return null;
            }

            internal object ReadSharedProperty(RegisterProperties property, string key)
            {
                // Uses the first installed line's paths; the default isReadHKCU makes HKCU win
                // over HKLM.
                NEROGENERATIONPRODUCTLINE productLine = AvailableProducts.FirstOrDefault().Value;
                if (productLine != null)
                {
                    return ReadSharedPropertyImpl(productLine, property, key);
                }

                // With no installed line, reads a fixed HKCU path instead. Any exception, such as
                // denied access, yields null.
                var path = @"Software\Ellemex\Shared";

                try
                {
                    using (var subKey = Registry.CurrentUser.OpenSubKey(path))
                    {
                        if (subKey != null)
                        {
                            return subKey.GetValue(key);
                        }
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// Read ELLEMEX.APPID find assigned application
            /// </summary>
            /// <returns>application location</returns>
            internal string GetAppInstallLocation(EllemexApplicationId appId)
            {
                var productLine = this.AvailableProducts.FirstOrDefault().Value;
                if (productLine == null)
                {
                    return null;
                }

                // Stays true until the first installed product line is reached. That line and the
                // product lines after it in config order are searched.
                bool findTarget = true;

                // Walks all generations in config order, because the installer keys of lines after
                // the installed one are searched too.
                foreach (var generation in this.ellemexConfig.Items)
                {
                    Logger.Debug("Generation " + generation.name, tag);

                    foreach (var pl in generation.PRODUCTLINE)
                    {
                        // Reference comparison works because AvailableProducts holds the same
                        // objects as ellemexConfig.Items.
                        if (pl == productLine)
                        {
                            findTarget = false;
                        }

                        if (findTarget)
                        {
                            continue;
                        }

                        // Takes the installation entry's paths; only the HKLM one (index 1) is
                        // used below.
                        var hosts = this.GetSharedPropertyFromEllemexConfig(pl, RegisterProperties.RegistryInstallation);
                        // GetSharedPropertyFromEllemexConfig returns either 0 or 2 paths, so this
                        // skips product lines without an installation entry.
                        if (hosts == null || hosts.Count() != 2)
                        {
                            continue;
                        }

                        // String.Replace swaps every "Installation" in the HKLM path, then
                        // "Applications" is appended. For example, "A\Installation" becomes
                        // "A\Installer\Applications".
                        string appKeyPath = Path.Combine(hosts.ElementAt(1).Replace(InstallationKey, InstallerKey), appicationsKey);
                        RegistryKey aappKey = Registry.LocalMachine.OpenSubKey(appKeyPath);
                        if (null == aappKey)
                        {
                            continue;
                        }

                        string[] subkeyNames = aappKey.GetSubKeyNames();
                        if (!subkeyNames.Any())
                        {
                            continue;
                        }

                        // Each subkey is one registered application; the first whose ELLEMEX.APPID
                        // matches ends the search.
                        foreach (string appName in subkeyNames)
                        {
                            RegistryKey appNameKey = aappKey.OpenSubKey(appName);
                            if (null == appNameKey)
                            {
                                continue;
                            }

                            object appIdInRegisty = appNameKey.GetValue(ellemexAppIdKey);
                            if (null == appIdInRegisty)
                            {
                                continue;
                            }

                            try
                            {
                                // The unboxing cast succeeds only for DWORD values. Any other type
                                // throws InvalidCastException, which is logged before the next
                                // subkey is tried.
                                int appIdNumberInRegisty = (int) appIdInRegisty;
                                if ((int) appId == appIdNumberInRegisty)
                                {
                                    RegistryKey userKey = appNameKey.OpenSubKey(userPropertiesKey);
                                    if (null != userKey)
                                    {
                                        // The folder comes from the first installed line's config,
                                        // even when the match was found under a later line's key.
                                        string appFolder = GetApplicationFolder(productLine, appId);
                                        // A missing INSTALLDIR or folder makes Path.Combine throw
                                        // ArgumentNullException. The catch below logs it and the
                                        // scan continues.
                                        return Path.Combine(userKey.GetValue(installDirKey) as string, appFolder);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Warn(e.ToString(), tag);
                            }
                        }
                    }
                }

                // Null when no subkey of any searched line carries the requested id.
                return null;
            }

            private string GetApplicationFolder(NEROGENERATIONPRODUCTLINE productLine, EllemexApplicationId appId)
            {
                if (productLine == null)
                {
                    return null;
                }

                // Each APPLICATION id is parsed as an int; for example, "63" matches NCC. The
                // first match wins.
                var app = productLine.APPLICATION.FirstOrDefault(delegate(NEROGENERATIONPRODUCTLINEAPPLICATION application)
                {
                    int appIdNumber = int.Parse(application.id);
                    return appIdNumber == (int) appId;
                });

                if (app == null)
                {
                    return null;
                }
                return app.folder;
            }

            /// <summary>
            /// Returns either no paths or exactly two, HKCU then HKLM, and reads only the first
            /// element of the chosen config array.
            /// </summary>
            private IEnumerable<string> GetSharedPropertyFromEllemexConfig(NEROGENERATIONPRODUCTLINE productLine,
                RegisterProperties property)
            {
                var hosts = new List<string>();
                switch (property)
                {
                    case RegisterProperties.RegistrySharedForAll:
                        if (productLine.REGISTRYSHAREDFORALL != null
                            && productLine.REGISTRYSHAREDFORALL.Length > 0)
                        {
                            hosts.Add(productLine.REGISTRYSHAREDFORALL[0].HKCU);
                            hosts.Add(productLine.REGISTRYSHAREDFORALL[0].HKLM);
                        }
                        break;
                    case RegisterProperties.RegistrySharedForLines:
                        if (productLine.REGISTRYSHAREDFORLINES != null
                            && productLine.REGISTRYSHAREDFORLINES.Length > 0)
                        {
                            hosts.Add(productLine.REGISTRYSHAREDFORLINES[0].HKCU);
                            hosts.Add(productLine.REGISTRYSHAREDFORLINES[0].HKLM);
                        }
                        break;
                    case RegisterProperties.RegistrySharedForApplications:
                        if (productLine.REGISTRYSHAREDFORAPPLICATIONS != null
                            && productLine.REGISTRYSHAREDFORAPPLICATIONS.Length > 0)
                        {
                            hosts.Add(productLine.REGISTRYSHAREDFORAPPLICATIONS[0].HKCU);
                            hosts.Add(productLine.REGISTRYSHAREDFORAPPLICATIONS[0].HKLM);
                        }
                        break;
                    case RegisterProperties.RegistryInstallation:
                        if (productLine.REGISTRYINSTALLATION != null
                            && productLine.REGISTRYINSTALLATION.Length > 0)
                        {
                            hosts.Add(productLine.REGISTRYINSTALLATION[0].HKCU);
                            hosts.Add(productLine.REGISTRYINSTALLATION[0].HKLM);
                        }
                        break;
                    case RegisterProperties.RegistryApplications:
                        if (productLine.REGISTRYAPPLICATIONS != null
                            && productLine.REGISTRYAPPLICATIONS.Length > 0)
                        {
                            hosts.Add(productLine.REGISTRYAPPLICATIONS[0].HKCU);
                            hosts.Add(productLine.REGISTRYAPPLICATIONS[0].HKLM);
                        }
                        break;
                }

                return hosts;
            }

            internal static EllemexConfigReader Instance
            {
                get { return instance; }
            }

            /// <summary>
            /// Set by a static initializer, so the private constructor runs at most once.
            /// </summary>
            private static EllemexConfigReader instance = new EllemexConfigReader();

            /// <summary>
            /// Registry names used to build the application keys: the UserProperties subkey, its
            /// INSTALLDIR value, the Installation-to-Installer swap, the Applications subkey and
            /// the ELLEMEX.APPID value.
            /// </summary>
            private const string FamilyLanguage = "FamilyLanguage";
            private const string userPropertiesKey = "UserProperties";
            private const string installDirKey = "INSTALLDIR";
            private const string InstallationKey = "Installation";
            private const string InstallerKey = "Installer";
            private const string appicationsKey = "Applications";
            private const string ellemexAppIdKey = "ELLEMEX.APPID";

            /// <summary>
            /// Set only in Init; callers get the list itself, not a copy.
            /// </summary>
            public List<KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE>> AvailableProducts { get; private set; }
            public List<KeyValuePair<NEROGENERATION, NEROGENERATIONPRODUCTLINE>> SupportedProducts { get; private set; }


        }
        private const string FamilyLanguage = "FamilyLanguage";
        private const string DisableMUI = "DisableMUI";
        private const string tag = "EllemexConfigAccessor";
        /// <summary>
        /// Threshold for IsEllemexAccountSupported.
        /// </summary>
        const int Ellemex2020GroupId = 1035;
        /// <summary>
        /// Relative to HKCU; passed to ReadCommonProperty.
        /// </summary>
        const string ellemexStartSettings = "Software\\Ellemex\\Ellemex Start\\settings";
        const string emailKey = "email";

        internal static object ReadCommonProperty(string path, string key)
        {
            // Returns null when the key is missing, and the null default when the value is
            // missing.
            return Registry.GetValue(Registry.CurrentUser.Name + "\\" + path, key, null);
        }

        internal static string GetEllemexAccount()
        {
            string account = null;
            try
            {
                // The "as" cast yields null for a value that is not a string; exceptions are
                // logged and null is returned.
                account = ReadCommonProperty(ellemexStartSettings, emailKey) as string;
            }
            catch(Exception e)
            {
                Logger.Log(string.Format("Fail to get user's email, exception {0}", e.ToString()), "general.rs");
            }
           
            return account;
        }

        /// <summary>
        /// Compares only numbers: 1035 and above return true, 1034 returns false.
        /// </summary>
        internal static bool IsEllemexAccountSupported(int groupId)
        {
            // Group ids at or above Ellemex2020GroupId have account support.
            return groupId >= Ellemex2020GroupId;
        }
    }
}
