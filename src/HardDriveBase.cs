/*
 * Holds one physical disk's identity, size, test state and volumes as plain get/set properties,
 * with no validation or change notification.
 */
namespace HPSF_Resource
{
    public class HardDriveBase
    {
        string _Description;
        string _FreeSpacePercent;
        string _Manufacturer;
        string _Model;
        /// <summary>
        /// Backs TotalDriveSize; DriveItems stores the raw Size value in bytes as text, which is
        /// the form FormattingConverter's size helpers expect.
        /// </summary>
        string _TotalSize;
        string _Name;
        string _DeviceID;
        /// <summary>
        /// Compared after trimming against the scanner's XML in csSettings.isTestSupported.
        /// </summary>
        string _PNPDeviceID;
        int _DiskIndex;
        string _HardDriveTesttype;
        bool _PerformACOBTest;
        string _InterfaceType;
        /// <summary>
        /// Until set, holds 0, which none of the HDDTestStatus members use, since they start at 1.
        /// </summary>
        csSettings.HDDTestStatus _TestResult;
        string _DriveTemp;
        string _SMARTFailID;
        bool _DiagTestSupported;
        /// <summary>
        /// Sized by partition count, so trailing entries can be null when a partition has no
        /// logical disk.
        /// </summary>
        Volume[] _DriveVolumes;
        /// <summary>
        /// Counts partitions found by VolumeLoader, not logical volumes, so it can exceed the
        /// number of non-null entries in DriveVolumes.
        /// </summary>
        int _VolumeCount;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public string FreeSpacePercent
        {
            get { return _FreeSpacePercent; }
            set { _FreeSpacePercent = value; }
        }
        public string Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }
        public string Model
        {
            get { return _Model; }
            set { _Model = value; }
        }
        public string TotalDriveSize
        {
            get { return _TotalSize; }
            set { _TotalSize = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }
        public string PNPDeviceID
        {
            get { return _PNPDeviceID; }
            set { _PNPDeviceID = value; }
        }
        public int DiskIndex
        {
            get { return _DiskIndex; }
            set { _DiskIndex = value; }
        }
        public string HardDriveTesttype
        {
            get { return _HardDriveTesttype; }
            set { _HardDriveTesttype = value; }
        }
        public string InterfaceType
        {
            get { return _InterfaceType; }
            set { _InterfaceType = value; }
        }
        public bool PerformACOBTest
        {
            get { return _PerformACOBTest; }
            set { _PerformACOBTest = value; }
        }
        public csSettings.HDDTestStatus TestResult
        {
            get { return _TestResult; }
            set { _TestResult = value; }
        }
        public string DriveTemp
        {
            get { return _DriveTemp; }
            set { _DriveTemp = value; }
        }
        public string SMARTFailID
        {
            get { return _SMARTFailID; }
            set { _SMARTFailID = value; }
        }
        public bool DiagTestSupported
        {
            get { return _DiagTestSupported; }
            set { _DiagTestSupported = value; }
        }
        public Volume[] DriveVolumes
        {
            get { return _DriveVolumes; }
            set { _DriveVolumes = value; }
        }
        public int VolumeCount
        {
            get { return _VolumeCount; }
            set { _VolumeCount = value; }
        }
    }
}
