using System;

namespace SYMETRO.Utilities
{
    /// <summary>
    /// One FilesetInstallControl/FilesetId entry of a file-deployment manifest: a fileset that
    /// takes part in the install control, and whether the next step may line up with its
    /// dbtoa batt task (true unless the entry's attribute says otherwise).
    /// </summary>
    public class FilesetInstallControl
    {
        int filesetId;
        Boolean nextStepCanDbtoABatt;

        public FilesetInstallControl(int filesetId, Boolean nextStepCanDbtoABatt)
        {
            this.filesetId = filesetId;
            this.nextStepCanDbtoABatt = nextStepCanDbtoABatt;
        }

        public int FilesetId
        {
            get { return this.filesetId; }
        }

        public Boolean NextStepCanDbtoABatt
        {
            get { return this.nextStepCanDbtoABatt; }
        }
    }
}
