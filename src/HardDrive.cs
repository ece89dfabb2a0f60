/*
 * Gives HardDriveBase a constructor that sets all eighteen of its properties at once, which is how
 * DriveItems creates each drive record.
 */
namespace HPSF_Resource
{
    public class HardDrive : HPSF_Resource.HardDriveBase
    {
        /// <summary>
        /// Arguments map one-to-one by name, except sTotalSize, which fills TotalDriveSize, and
        /// iVolumes, which fills VolumeCount. VolumeCount and DriveVolumes are set independently,
        /// so a positive count can come with a null array.
        /// </summary>
        public HardDrive(string sDescription, string sDeviceID, bool bDiagTestSupported, int iDiskIndex, string sDriveTemp, string sFreeSpacePercent, string sHardDriveTesttype, string sInterfaceType, string sManufacturer, string sModel, string sName, bool bPerformACOBTest, string sPNPDeviceID, string sSMARTFailID, csSettings.HDDTestStatus eTestResult, string sTotalSize, int iVolumes, Volume[] vols)
        {
            Description = sDescription;
            DeviceID = sDeviceID;
            DiagTestSupported = bDiagTestSupported;
            DiskIndex = iDiskIndex;
            DriveTemp = sDriveTemp;
            FreeSpacePercent = sFreeSpacePercent;
            HardDriveTesttype = sHardDriveTesttype;
            InterfaceType = sInterfaceType;
            Manufacturer = sManufacturer;
            Model = sModel;
            Name = sName;
            PerformACOBTest = bPerformACOBTest;
            PNPDeviceID = sPNPDeviceID;
            SMARTFailID = sSMARTFailID;
            TestResult = eTestResult;
            TotalDriveSize = sTotalSize;

            VolumeCount = iVolumes;
            DriveVolumes = vols;
        }
    }
}
