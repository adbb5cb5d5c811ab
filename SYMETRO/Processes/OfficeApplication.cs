using System;
using System.Diagnostics;
using System.IO;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The word processor the fees Word XML documents (bills, statements, instalment forms) are
    /// opened and printed with: the one registered for Word documents (MicrosoftOffice) where
    /// there is one, else an office suite found on the PATH (OpenOffice). Setup finds it;
    /// ApplicationPath is its program folder (where connect.ini goes).
    /// </summary>
    public static class OfficeApplication
    {
        private static string applicationFile;
        private static OfficeApplicationTypeEnum applicationType;

        /// <summary>The folder of the word processor found by Setup.</summary>
        public static string ApplicationPath
        {
            get { return applicationFile == null ? null : Path.GetDirectoryName(applicationFile); }
        }

        /// <summary>
        /// Finds the word processor; false, with a message, when none is installed.
        /// </summary>
        public static bool Setup()
        {
            string word = findWord();
            if (word != null)
            {
                applicationFile = word;
                applicationType = OfficeApplicationTypeEnum.MicrosoftOffice;
                return true;
            }
            string office = findOnPath(new string[] { "soffice", "soffice.exe", "swriter" });
            if (office != null)
            {
                applicationFile = office;
                applicationType = OfficeApplicationTypeEnum.OpenOffice;
                return true;
            }
            Cache.StatusMessage("No word processor was found to open the document.", UserMessageEventEnum.Error);
            return false;
        }

        /// <summary>Opens the document in the word processor for the user.</summary>
        public static void Launch(string file, OfficeDocumentTypeEnum documentType)
        {
            Process.Start(new ProcessStartInfo(applicationFile, "\"" + file + "\""));
        }

        /// <summary>
        /// Prints the documents on the default printer, one after another; empty entries are
        /// skipped. False when the word processor could not be started.
        /// </summary>
        public static bool PrintDocuments(string[] files)
        {
            foreach (string file in files)
            {
                if (file.Trim().Length == 0)
                {
                    continue;
                }
                string arguments = applicationType == OfficeApplicationTypeEnum.MicrosoftOffice
                    ? "/q /n /mFilePrintDefault /mFileExit \"" + file + "\""
                    : "--headless -p \"" + file + "\"";
                try
                {
                    using (Process printing = Process.Start(new ProcessStartInfo(applicationFile, arguments)))
                    {
                        printing.WaitForExit();
                    }
                }
                catch (System.ComponentModel.Win32Exception exception)
                {
                    Cache.StatusMessage(exception.Message, UserMessageEventEnum.Error);
                    return false;
                }
            }
            return true;
        }

        private static string findWord()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return null;
            }
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe"))
            {
                string path = key == null ? null : key.GetValue("") as string;
                return path != null && File.Exists(path) ? path : null;
            }
        }

        private static string findOnPath(string[] names)
        {
            foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                foreach (string name in names)
                {
                    string candidate = Path.Combine(folder, name);
                    if (folder.Length > 0 && File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }
    }
}
