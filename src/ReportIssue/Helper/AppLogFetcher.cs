/*
 * Finds where an installed app writes its logs and packs those logs into a zip in the temp folder.
 * GetAppLogFolder resolves the product from EllemexConfigAccessor by group id and the app by
 * formal name. It then builds a path under the local or roaming AppData folder from the app's
 * SubFolder, with per-app rules. CompressAppLogs calls it, checks that the folder exists, picks
 * that app's log files and hands them to CompressFiles, which writes the archive. All members are
 * static; the only mutable shared field is the Random r used for zip name suffixes.
 */
using brataza.EllemexConfiguration.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace brataza.ReportIssue.Helper
{
    internal sealed class AppLogFetcher
    {
        private const string tag = "AppLogFetcher";
        /// <summary>
        /// Matches every name; Directory.EnumerateFiles with this pattern lists only the top level
        /// of a folder, never subfolders.
        /// </summary>
        private const string searchPattern = "*";

        private const string ellemex = "Ellemex";
        private const string mediaHomeLogFolderName = "MHLog";
        private const string ellemexBackItUpLogFolderName = "Log";
        private const string ellemexRecoderLogFolderName = "Xml\\Logs";
        private const string ellemexDuplicateManagerLogFolderName = "Log";
        private const string ellemexVisionFolderName = "Ellemex Vision";

        //To match the pattern: Ellemex 2019
        private const string ellemexGenerationPattern = @"^(Ellemex) (\d+)(\\.*)";

        /// <summary>
        /// Fixed log file names; GetLogFiles joins each with the resolved log folder and keeps only
        /// those that exist, so missing names are skipped silently.
        /// </summary>
        private static readonly string[] ellemexVideoLogFiles =
        {
            "EllemexVideoLog.txt",
            "EllemexExportServerLog.txt",
            "EllemexBurnServerLog.txt",
        };

        private static readonly string[] ellemexBurningROMLogFiles =
        {
            "EllemexHistory.log",
        };

        /// <summary>
        /// Used for the EllemexDuplicateManager case in CompressAppLogs; the EllemexBackItUp case
        /// zips its whole log folder instead of this list.
        /// </summary>
        private static readonly string[] ellemexBackItUpLogFiles =
        {
            "log.log",
        };

        /// <summary>
        /// Public and shared; Next(1000) gives the 0 to 999 suffix of zip names, so a repeated
        /// suffix reuses the same temp path, which CompressFiles deletes and rewrites.
        /// </summary>
        public static Random r = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// Returns null when the app name is unknown, the product is not installed or has no
        /// matching app entry; the path is not checked for existence here, so callers must test it.
        /// </summary>
        public static string GetAppLogFolder(string appFormalName, int productGroupId)
        {
            string logFolderPath = null;

            EllemexProduct product = EllemexConfigAccessor.Instance.GetProductByProductGroupId(productGroupId);
            // Only Recode and Burning ROM fall back to the supported-product list; for any other
            // uninstalled product, product stays null and no folder is looked up.
            if (product == null) //not installed yet or not supported
            {
                //For Burning ROM (productGroupId=1037) and Ellemex Recode (productGroupId=1035), still provide the log collection
                if (productGroupId == EllemexProductConstants.Recode || productGroupId == EllemexProductConstants.BurningROM)
                {
                    product = EllemexConfigAccessor.Instance.GetSupportedProductByProductGroupId(productGroupId);
                }
            }

            // appEnumVal is the value the switch compares against EllemexAppConstants; a null app,
            // as for an unknown formal name, skips the switch and yields null after the warning.
            EllemexAppTagAttribute app = EllemexAppConstants.GetAppNamesByFormalName(appFormalName, out int appEnumVal);

            if (app != null && product != null)
            {
                // A GenId that is not an integer leaves genId64 at 0, and that 0 is what the
                // MediaHomeIn64bitGen comparisons below see.
                int.TryParse(product.GenId, out int genId64);

                switch (appEnumVal)
                {
                    case EllemexAppConstants.EllemexMediaHome:
                        // At or above MediaHomeIn64bitGen the path comes from the product's app
                        // entry under LocalApplicationData plus MHLog; below it, the fixed path
                        // from GetEllemexMediaHomeLogFolder is used and the app list is not
                        // consulted.
                        if (genId64 >= EllemexAppConstants.MediaHomeIn64bitGen)
                        {
                            logFolderPath = GetApplicationFolder(app.Name, true, product);
                            // A null from GetApplicationFolder is passed on instead of combined,
                            // so a missing app entry gives null rather than a bare subfolder name.
                            logFolderPath = logFolderPath == null ? null : Path.Combine(logFolderPath, mediaHomeLogFolderName);
                        }
                        else
                        {
                            logFolderPath = GetEllemexMediaHomeLogFolder();
                        }
                        break;
                    case EllemexAppConstants.EllemexRecode:
                        logFolderPath = GetApplicationFolder(app.Name, false, product);
                        // Recode logs sit two levels down, Xml then Logs, under the roaming
                        // SubFolder.
                        logFolderPath = logFolderPath == null ? null : Path.Combine(logFolderPath, ellemexRecoderLogFolderName);
                        break;
                    case EllemexAppConstants.EllemexBackItUp:
                        logFolderPath = GetApplicationFolder(app.Name, true, product);
                        // Replace is case-sensitive and changes every occurrence of FormalName in
                        // the whole path; if FormalName does not occur, the path is left
                        // unchanged.
                        logFolderPath = logFolderPath?.Replace(app.FormalName, app.Abbreviation);  //Workaround: the log folder of some products uses the app abbreviation instead of the formal name
                        logFolderPath = logFolderPath == null ? null : Path.Combine(logFolderPath, ellemexBackItUpLogFolderName);
                        break;
                    case EllemexAppConstants.EllemexDuplicateManager:
                        // The true flag makes GetApplicationFolder prefix the product's GenName to
                        // the SubFolder; the result then gets the same Log folder name as
                        // EllemexBackItUp.
                        logFolderPath = GetApplicationFolder(app.Name, false, product, true);
                        logFolderPath = logFolderPath == null ? null : Path.Combine(logFolderPath, ellemexBackItUpLogFolderName);
                        break;
                    case EllemexAppConstants.EllemexBurningROM:
                        if (genId64 >= EllemexAppConstants.MediaHomeIn64bitGen)
                        {
                            logFolderPath = GetApplicationFolder(app.Name, false, product);
                        }
                        else
                        {
                            // Older Burning ROM generations keep logs under the next generation's
                            // folder name; GetTranslatedApplicationFolder rewrites the subfolder for that.
                            logFolderPath = GetTranslatedApplicationFolder(app.Name, false, product);
                        }
                        break;
                    case EllemexAppConstants.PatchesVal: //For products "Ellemex Update", "Burning ROM/StartSmart patches", "OEM preloading patches"
                        // app is swapped for the Burning ROM entry, so the lookup below searches
                        // product.Apps for Burning ROM's name and patch products resolve to
                        // Burning ROM's log folder; CompressAppLogs groups the two cases the same
                        // way.
                        app = EllemexAppConstants.GetAppNamesByValue(EllemexAppConstants.EllemexBurningROM);
                        if (genId64 >= EllemexAppConstants.MediaHomeIn64bitGen)
                        {
                            logFolderPath = GetApplicationFolder(app.Name, false, product);
                        }
                        else
                        {
                            logFolderPath = GetTranslatedApplicationFolder(app.Name, false, product);
                        }
                        break;
                    default:
                        // Any other app, including EllemexVideo, is found by Alias when it is set,
                        // otherwise by Name, under the roaming folder with no log subfolder added.
                        logFolderPath = GetApplicationFolder(app.Alias ?? app.Name, false, product);
                        break;
                }
            }
            else
            {
                Logger.Warn("Can not find app " + appFormalName, tag);
            }

            Logger.Debug("App log folder path: " + logFolderPath, tag);

            return logFolderPath;
        }

        //Comporess the app log folder or files into a zip file
        public static string CompressAppLogs(string appFormalName, int productGroupId)
        {
            string compressedFilePath = null;

            // GetAppLogFolder never checks the disk, so this Directory.Exists test is what turns a
            // missing folder into a null result.
            string logFolder = GetAppLogFolder(appFormalName, productGroupId);

            if (logFolder != null && Directory.Exists(logFolder))
            {
                // The app is looked up again only to get Name and appEnumVal; an app with no case
                // in the switch below leaves the result null.
                EllemexAppTagAttribute app = EllemexAppConstants.GetAppNamesByFormalName(appFormalName, out int appEnumVal);

                if (app != null)
                {
                    // Example: Name "MediaHome" with Next returning 42 gives "MediaHome_42", which
                    // becomes "MediaHome_42.zip" in the temp folder.
                    string zipName = app.Name + "_" + r.Next(1000);

                    switch (appEnumVal)
                    {
                        case EllemexAppConstants.EllemexMediaHome:
                            // Materialised as a List so the files from the roaming mfmmc folder
                            // can be appended; both folders contribute top-level files only.
                            List<string> logFiles = Directory.EnumerateFiles(logFolder, searchPattern).ToList();

                            //Add NMMHM log file
                            string ellemexMediaFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ellemex\\mfmmc");

                            if (Directory.Exists(ellemexMediaFolder))
                            {
                                var nmmhmLogFiles = Directory.EnumerateFiles(ellemexMediaFolder, searchPattern);
                                if (nmmhmLogFiles != null && nmmhmLogFiles.Any() && logFiles != null)
                                {
                                    logFiles.AddRange(nmmhmLogFiles);
                                }
                            }

                            if (logFiles != null && logFiles.Any())
                            {
                                compressedFilePath = CompressFiles(logFiles, zipName);
                            }
                            else
                            {
                                Logger.Debug("Can not enumerate any log file", tag);
                                compressedFilePath = null;
                            }
                            break;
                        case EllemexAppConstants.EllemexVideo:
                            // Only the listed video log names found in the folder are zipped; when
                            // none exist CompressFiles returns null.
                            compressedFilePath = CompressFiles(GetLogFiles(ellemexVideoLogFiles, logFolder), zipName);
                            break;
                        case EllemexAppConstants.EllemexRecode:
                            // Every top-level .log file in the resolved Xml\Logs folder.
                            compressedFilePath = CompressFiles(GetLogFiles("*.log", logFolder), zipName);
                            break;
                        case EllemexAppConstants.EllemexBackItUp:
                            // The pattern overload zips each top-level file of the Log folder, not
                            // its subfolders.
                            compressedFilePath = CompressFolder(logFolder, searchPattern, zipName);
                            break;
                        case EllemexAppConstants.EllemexBurningROM:
                        case EllemexAppConstants.PatchesVal: //Burning ROM Patche and StartSmart Patches
                            // Both cases read the same history log from the Burning ROM folder
                            // that GetAppLogFolder resolved for them.
                            compressedFilePath = CompressFiles(GetLogFiles(ellemexBurningROMLogFiles, logFolder), zipName);
                            break;
                        case EllemexAppConstants.EllemexDuplicateManager:
                            compressedFilePath = CompressFiles(GetLogFiles(ellemexBackItUpLogFiles, logFolder), zipName);
                            break;

                    }
                }
            }

            return compressedFilePath;
        }

        //AppData\\Local\\Ellemex\\MHLog folder
        private static string GetEllemexMediaHomeLogFolder()
        {
            // Fixed path, LocalApplicationData joined with the ellemex and MHLog names; in
            // GetAppLogFolder it serves only generations below MediaHomeIn64bitGen.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ellemex, mediaHomeLogFolderName);
        }

        //AppData\\Roaming\\Ellemex\\Ellemex Vision folder
        private static string GetEllemexVideoLogFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ellemex, ellemexVisionFolderName);
        }

        //Local: AppData\\Local\\Ellemex\\$AppSubFolder
        //Non local: AppData\\Roaming\\Ellemex\\$AppSubFolder
        private static string GetApplicationFolder(string appName, bool isLocalUserFolder, EllemexProduct product, bool useGenName = false)
        {
            // Matches by exact, case-sensitive Name; with no match the caller gets null, and each
            // caller in GetAppLogFolder passes that null on.
            EllemexApplication app = product.Apps.FirstOrDefault(candidate => candidate.Name == appName);
            if (app == null)
            {
                Logger.Warn("Error: Can not find app in Ellemex SXS conf file " + appName, tag);
                return null;
            }

            Environment.SpecialFolder specialFolder = isLocalUserFolder ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.ApplicationData;
            string folder = app.SubFolder;

            //Workaround: For Duplicate Manager, the Gen Name (like 2018(in Ellemex 2018)) needs to be used along with the subfolder
            if (useGenName && !folder.StartsWith(product.GenName, StringComparison.OrdinalIgnoreCase))
            {
                // Example: GenName "G5" and SubFolder "Dup" give "G5\Dup"; a SubFolder already
                // starting with "g5" in any case is left as it is.
                folder = product.GenName + "\\" + folder;
            }

            return Path.Combine(Environment.GetFolderPath(specialFolder), ellemex, folder);
        }

        //Local: AppData\\Local\\Ellemex\\$AppSubFolder
        //Non local: AppData\\Roaming\\Ellemex\\$AppSubFolder
        private static string GetTranslatedApplicationFolder(string appName, bool isLocalUserFolder, EllemexProduct product)
        {
            EllemexApplication app = product.Apps.FirstOrDefault(candidate => candidate.Name == appName);
            if (app == null)
            {
                Logger.Warn("Error: Can not find app in Ellemex SXS conf file " + appName, tag);
                return null;
            }

            Environment.SpecialFolder specialFolder = isLocalUserFolder ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.ApplicationData;

            // GetTranslatedSubFolder returns its input unchanged when the pattern does not match,
            // so the fallback below only takes effect when the result is empty.
            string folder = GetTranslatedSubFolder(app.SubFolder);

            return Path.Combine(Environment.GetFolderPath(specialFolder), ellemex, (!string.IsNullOrEmpty(folder)) ? folder : app.SubFolder);
        }

        private static string GetTranslatedSubFolder(string subFolder)
        {
            // The verbatim pattern needs a literal backslash after the number, so a SubFolder that
            // ends right after the number does not match and comes back unchanged.
            Regex regex = new Regex(ellemexGenerationPattern);
            Match match = regex.Match(subFolder);
            //Convert the pattern Ellemex 2019 to Ellemex 20 (last two digits of the next generation)
            if (match.Success)
            {
                // Worked example: "Ellemex 123\Logs" gives groups "Ellemex", "123" and "\Logs";
                // 123 becomes 124, its last two digits "24" are kept, and the result is "Ellemex
                // 24\Logs".
                string version = match.Groups[2].ToString();
                int version2 = int.Parse(version);
                version2++;
                version = version2.ToString();
                version = version.Substring(version.Length - 2, 2);
                subFolder = string.Format("{0} {1}{2}", match.Groups[1].ToString(), version, match.Groups[3].ToString());
            }

            return subFolder;
        }

        //Compress folder to zip file
        private static string CompressFolder(string folder, string zipName)
        {
            // An existing zip is deleted first because ZipFile.CreateFromDirectory throws when the
            // target file exists; unlike the pattern overload, this overload includes subfolders.
            string compressedFilePath = Path.Combine(Path.GetTempPath(), zipName + ".zip");

            try
            {
                if (File.Exists(compressedFilePath))
                {
                    File.Delete(compressedFilePath);
                }

                System.IO.Compression.ZipFile.CreateFromDirectory(folder, compressedFilePath);

            }
            catch (Exception ex)
            {
                // Any failure is logged with its full exception text and turned into a null result
                // instead of propagating.
                Logger.Error("Can not compress folder " + folder, tag);
                Logger.Error(ex.ToString(), tag);

                return null;
            }

            return compressedFilePath;
        }

        //Compress folder(files with searching pattern) into a zip file
        private static string CompressFolder(string folder, string fileSearchPattern, string zipName)
        {
            // The folder must exist, as CompressAppLogs checks beforehand; this call is outside
            // any try block, so EnumerateFiles throwing DirectoryNotFoundException reaches the
            // caller.
            IEnumerable<string> files = Directory.EnumerateFiles(folder, fileSearchPattern);
            if (files != null && files.Any())
            {
                return CompressFiles(files, zipName);
            }
            else
            {
                Logger.Debug("Can not enumerate any log file", tag);
                return null;
            }

        }

        //Compress a file to a zip file
        public static string CompressFile(string file, string zipName)
        {
            // A null or empty path gives null; otherwise a 0 to 999 suffix is added, as for app
            // zips, and the single file goes through CompressFiles.
            if (!string.IsNullOrEmpty(file))
            {
                string zipName2 = zipName + "_" + r.Next(1000);
                return CompressFiles(new List<string>() { file }, zipName2);
            }

            return null;
        }

        //Compress a set of log files into a zip file
        private static string CompressFiles(IEnumerable<string> files, string zipName)
        {
            // files may be a lazy query, such as a GetLogFiles result; Any() runs it here and the
            // foreach runs it again, so File.Exists is evaluated twice per name.
            if (files == null || !files.Any())
            {
                Logger.Debug("No log file exists", tag);
                return null;
            }

            string compressedFilePath = Path.Combine(Path.GetTempPath(), zipName + ".zip");

            try
            {
                // A zip left at the same temp path, for example by a repeated random suffix, is
                // removed so the new archive starts empty.
                if (File.Exists(compressedFilePath))
                {
                    File.Delete(compressedFilePath);
                }

                using (FileStream zipToOpen = new FileStream(compressedFilePath, System.IO.FileMode.Create))
                {
                    using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                    {

                        foreach (string file in files)
                        {
                            // Entries use the bare file name, so every file lands at the zip root
                            // and folder structure is dropped.
                            string entryName = Path.GetFileName(file);

                            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
                            {
                                // FileShare.ReadWrite allows copying a log the running app still
                                // has open for writing; the StreamWriter only wraps the entry
                                // stream, and the bytes go straight to its BaseStream.
                                using (FileStream fileStrem = new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                                {
                                    fileStrem.CopyTo(writer.BaseStream);
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // A failure on any file abandons the whole call and returns null instead of the
                // path, even if earlier files were already written.
                Logger.Error("Can not compress files", tag);
                Logger.Error(ex.ToString(), tag);

                return null;
            }

            return compressedFilePath;
        }

        public static IEnumerable<string> GetLogFiles(string[] logFileNames, string folder)
        {
            // Deferred: the names are joined with folder and filtered by File.Exists each time the
            // result is enumerated, not when this method is called.
            return logFileNames.Select(file => Path.Combine(folder, file)).Where(path => File.Exists(path));
        }

        public static IEnumerable<string> GetLogFiles(string fileNamePattern, string folder)
        {
            // Top-level files only, matched by a pattern such as "*.log".
            return Directory.EnumerateFiles(folder, fileNamePattern);
        }
    }
}
