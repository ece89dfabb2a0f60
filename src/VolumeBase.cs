/*
 * Plain property bag for one logical volume, filled by VolumeLoader.loadVolumeinfo.
 */
namespace HPSF_Resource
{
    using System.Management;
    using Microsoft.Win32;


    public class VolumeBase
    {
        /// <summary>
        /// The logical disk's WMI DeviceID, such as "C:"; its first character names the defrag
        /// report file.
        /// </summary>
        private string _DriveLetter;
        /// <summary>
        /// Whole-number percentage text, or "0" when sizes are missing or unparsable.
        /// </summary>
        private string _FreeSpacePercent;
        private string _VolumeName;
        private string _FileSystem;
        /// <summary>
        /// Raw size in bytes as text, whereas FreeSpace and UsedSpace hold text already formatted
        /// by csSettings.ConvertFriendlySize.
        /// </summary>
        private string _TotalSize;
        private string _FreeSpace;
        private string _UsedSpace;
        /// <summary>
        /// A percentage from a defrag report, 0 when a new run is due, or 888 when loading skips
        /// fragmentation.
        /// </summary>
        private int _Fragmentation;
        private bool _IsFragmented;
        public string DriveLetter
        {
            get { return _DriveLetter; }
            set { _DriveLetter = value; }
        }
        public string FreeSpacePercent
        {
            get { return _FreeSpacePercent; }
            set { _FreeSpacePercent = value; }
        }
        public string VolumeName
        {
            get { return _VolumeName; }
            set { _VolumeName = value; }
        }
        public string FileSystem
        {
            get { return _FileSystem; }
            set { _FileSystem = value; }
        }
        public string TotalSize
        {
            get { return _TotalSize; }
            set { _TotalSize = value; }
        }
        public string FreeSpace
        {
            get { return _FreeSpace; }
            set { _FreeSpace = value; }
        }
        public string UsedSpace
        {
            get { return _UsedSpace; }
            set { _UsedSpace = value; }
        }
        public int Fragmentation
        {
            get { return _Fragmentation; }
            set { _Fragmentation = value; }
        }
        public bool IsFragmented
        {
            get { return _IsFragmented; }
            set { _IsFragmented = value; }
        }
    }
}
