/*
 * Decides whether the questionnaire PDF forms are installed by looking for two fixed file names in
 * a shared per-machine folder. AreFormsInstalled passes the path built by InstallDirectory to
 * ScanPathForAsqFiles.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace GalvoZa.WellChildModule.AsqComponent
{
    public class FormInstallation
    {
        public string InstallDirectory()
        {
            // This is a shared per-machine folder under common application data, ending in
            // GARRALIN\WCM\ASQ.
            return Path.Combine(
                Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "GARRALIN"),
                    "WCM"),
                "ASQ");
        }

        public bool AreFormsInstalled()
        {
            return ScanPathForAsqFiles(InstallDirectory());
        }

        /// <summary>
        /// Counts directory entries whose name matches a target key and returns true as soon as
        /// every target has been seen. Names compare case-sensitively, a subfolder with a matching
        /// name also counts, and a missing or unreadable folder gives false.
        /// </summary>
        public bool ScanPathForAsqFiles(string aPath)
        {
            Dictionary<string, bool> targets = new Dictionary<string,bool>();
            targets["36 Month Questionnaire.pdf"] = true;
            targets["Page 1 Questionnaire.pdf"] = true;

            int foundCount = 0;

            try
            {
                foreach (string file in Directory.GetFileSystemEntries(aPath))
                {
                    string name = Path.GetFileName(file);
                    if (targets.ContainsKey(name))
                        foundCount++;

                    // With only "Page 1 Questionnaire.pdf" present, the count stops at 1 of 2, so
                    // the loop ends and false is returned.
                    if (foundCount == targets.Count)
                        return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
