using System;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public class PrepareWord
    {
        /// <summary>
        /// This method inserts an ini file called connect.ini into the office application folder for word. This controls the data source
        /// that will be displayed to the user for merge functionality.
        /// </summary>
        public static bool InsertINIFileForWord(string path)
        {
            // Returns false before touching any file if the office application cannot be set up,
            // since ApplicationPath is not usable then.
            if (!OfficeApplication.Setup())
                return false;

            String sourcePath = "";
            String dPath = "";


            try
            {
                dPath = OfficeApplication.ApplicationPath + "\\connect.ini";
                sourcePath = path + "\\connect.ini";
                // Overwrites any existing connect.ini. Only IOException is handled here; a missing
                // folder or a denied access throws to the caller.
                System.IO.File.Copy(sourcePath, dPath, true);
            }
            catch (System.IO.IOException)
            {
                Cache.StatusMessage("File is in use by another process.", UserMessageEventEnum.Critical);
                return false;
            }

            return true;

        }


    }
}
