/*
 * Finds a disk's partitions and the logical volumes on them through WMI association queries, then
 * fills Volume records with sizes and fragmentation. The constructor runs the partition query and
 * stores the partition DeviceIDs and their count. loadVolumeinfo then walks those IDs, so it must
 * be called on an instance whose constructor succeeded. Fragmentation comes from per-drive report
 * files in the folder returned by csSettings.getHPDOMPath, which csSettings.isDefragNeeded also
 * checks for age.
 */
namespace HPSF_Resource
{
    using System;
    using System.IO;
    using System.Management;
    using Microsoft.Win32;


    public class VolumeLoader
    {
        private int _VolumeCount;
        /// <summary>
        /// Filled in the order WMI enumerates the partitions, one slot per partition.
        /// </summary>
        private string[] PartitionDeviceIds;
        /// <summary>
        /// Supplies the report folder, the report-age check and the byte-to-text conversion for
        /// free and used space.
        /// </summary>
        private csSettings HDSettings = new csSettings();

        /// <summary>
        /// Records the DeviceID of each partition on the disk. Any query failure leaves VolumeCount
        /// at 0 and PartitionDeviceIds null. The ID goes into a single-quoted WQL literal
        /// unchanged.
        /// </summary>
        internal VolumeLoader(string strDeviceID)
        {
            try
            {
                int index = 0;
                // Win32_DiskDriveToDiskPartition links the disk to its Win32_DiskPartition rows,
                // whose DeviceID values loadVolumeinfo uses as keys.
                string queryString = "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + strDeviceID + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
                System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery(queryString);
                System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(objectQuery);
                System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                if (managementObjectCollection != null)
                {
                    this.VolumeCount = managementObjectCollection.Count;
                    this.PartitionDeviceIds = new string[this.VolumeCount];
                    foreach (System.Management.ManagementObject managementObject in managementObjectCollection)
                    {
                        this.PartitionDeviceIds[index] = (string)managementObject["DeviceID"];
                        index++;
                    }
                    managementObjectCollection.Dispose();
                }
                else
                {
                    this.VolumeCount = 0;
                }
                managementObjectSearcher.Dispose();
            }
            catch (Exception)
            {
                this.VolumeCount = 0;
            }
        }

        internal int VolumeCount
        {
            get { return this._VolumeCount; }
            set { this._VolumeCount = value; }
        }
        
        /// <summary>
        /// Returns one Volume per logical disk found. The array is sized by partition count, so
        /// partitions without a logical disk leave null entries at the end, and only the first
        /// count entries are filled. A failure for any volume returns null for all of them.
        /// </summary>
        public Volume[] loadVolumeinfo(bool bRunDefrag)
        {
            Volume[] result;
            try
            {
                // Sized by partitions, so more logical disks than partitions would overrun it and
                // make the whole result null.
                Volume[] volumes = new Volume[this.VolumeCount];
                int count = 0;
                // If the constructor failed, PartitionDeviceIds is null and this throws, so the
                // result is null.
                for (int i = 0; i < this.PartitionDeviceIds.Length; i++)
                {
                    // Win32_LogicalDiskToPartition maps each partition to the logical disks on it;
                    // count runs across all partitions, packing volumes at the front of the array.
                    string queryString = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + this.PartitionDeviceIds[i] + "'} where AssocClass = Win32_LogicalDiskToPartition";
                    System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery(queryString);
                    System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(objectQuery);
                    System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                    foreach (System.Management.ManagementObject managementObject in managementObjectCollection)
                    {
                        volumes[count] = new Volume();
                        volumes[count].DriveLetter = (string)managementObject["DeviceID"];
                        volumes[count].FileSystem = (string)managementObject["FileSystem"];
                        volumes[count].TotalSize = Convert.ToString(managementObject["Size"]);

                        // An empty label becomes "N/A"; a null one stays null.
                        string volumename = (string)managementObject["VolumeName"];
                        if (volumename == "") volumename = "N/A";
                        volumes[count].VolumeName = volumename;
                        // FreeSpace is read three times from the same row: for the percent, the
                        // friendly text and the used-space sum.
                        volumes[count].FreeSpacePercent = getFreeSpacePercent(volumes[count].TotalSize, Convert.ToString(managementObject["FreeSpace"]));
                        volumes[count].FreeSpace = this.HDSettings.ConvertFriendlySize(Convert.ToString(managementObject["FreeSpace"]));
                        // Used space is Size minus FreeSpace in bytes, so 500 GiB with 200 GiB
                        // free gives "300 GB". A missing Size converts to "" and fails to parse,
                        // which makes the whole result null.
                        double usedSpace = Convert.ToDouble(volumes[count].TotalSize) - Convert.ToDouble(managementObject["FreeSpace"]);
                        volumes[count].UsedSpace = this.HDSettings.ConvertFriendlySize(usedSpace.ToString());

                        count++;
                    }
                    managementObjectSearcher.Dispose();
                    managementObjectCollection.Dispose();
                }
                // Fragmentation is filled only after every partition has been read, and only for
                // the count filled entries.
                for (int j = 0; j < count; j++)
                {
                    if (bRunDefrag)
                    {
                        // The report file is named from the first character, so "C:" gives
                        // hphddefragC.txt.
                        string driveLetter = volumes[j].DriveLetter.Substring(0, 1);
                        // A missing report, or one at least seven days old, counts as due and goes
                        // to runDefrag; otherwise the existing report is read.
                        if (this.HDSettings.isDefragNeeded(driveLetter))
                        {
                            volumes[j].Fragmentation = this.runDefrag(driveLetter);
                        }
                        else
                        {
                            string path = this.HDSettings.getHPDOMPath() + "hphddefrag" + driveLetter + ".txt";
                            string fragmentation = "0";
                            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(path))
                            {
                                string line;
                                while ((line = streamReader.ReadLine()) != null)
                                {
                                    // A later matching line overrides an earlier one, and no match
                                    // leaves "0". The text after "=" is parsed without its percent
                                    // sign, so "Percent file fragmentation = 12%" gives 12.
                                    if (line.Contains("Percent file fragmentation"))
                                    {
                                        fragmentation = line.Substring(line.IndexOf("=") + 1).Replace("%", "");
                                    }
                                }
                            }
                            // Convert.ToInt32 accepts spaces around the number but not a decimal
                            // point, so " 12.5" would throw and null the whole result.
                            volumes[j].Fragmentation = Convert.ToInt32(fragmentation);
                        }
                    }
                    else
                    {
                        // 888 is stored as is; FormattingConverter's @Frag format shows any value
                        // above 99 as blank.
                        volumes[j].Fragmentation = 888;
                    }
                }
                result = volumes;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
        
        /// <summary>
        /// Returns 0 for any drive letter, so volumes whose report is due get Fragmentation 0.
        /// </summary>
        private int runDefrag(string strDrive)
        {
            return 0;
        }
        
        /// <summary>
        /// Both sizes are scaled to MiB before dividing, which cancels out, so the percent is free
        /// / size × 100 rounded to a whole number: 500 GiB with 200 GiB free gives "40". Math.Round
        /// rounds halves to even, so 42.5 gives "42". Missing or unparsable input gives "0".
        /// </summary>
        private string getFreeSpacePercent(string strSize, string strFree)
        {
            string result;
            try
            {
                if (strSize != null && strSize.Length > 0 && (strFree != null && strFree.Length > 0))
                {
                    double size = Convert.ToDouble(strSize);
                    double free = Convert.ToDouble(strFree);
                    size /= 1024.0;
                    size /= 1024.0;
                    free /= 1024.0;
                    free /= 1024.0;
                    double percent = free / size * 100.0;
                    percent = Math.Round(percent, 0);
                    result = Convert.ToString(percent);
                }
                else
                {
                    result = "0";
                }
            }
            catch
            {
                result = "0";
            }
            return result;
        }

    }
}
