namespace HPSF_Resource
{
    using System;
    using System.IO;
    using System.Management;
    using Microsoft.Win32;


    /// <summary>
    /// Lists the logical volumes on one disk through its partitions.
    /// </summary>
    public class VolumeLoader
    {
        private int _VolumeCount;
        private string[] DeviceId;
        private csSettings HDSettings = new csSettings();

        /// <summary>
        /// Records the DeviceID of each partition on the disk. Any query failure leaves VolumeCount
        /// at 0 and DeviceId null. The ID goes into a single-quoted WQL literal unchanged.
        /// </summary>
        internal VolumeLoader(string strDeviceID)
        {
            try
            {
                int num = 0;
                string queryString = "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + strDeviceID + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
                System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery(queryString);
                System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(objectQuery);
                System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                if (managementObjectCollection != null)
                {
                    this.VolumeCount = managementObjectCollection.Count;
                    this.DeviceId = new string[this.VolumeCount];
                    foreach (System.Management.ManagementObject managementObject in managementObjectCollection)
                    {
                        this.DeviceId[num] = (string)managementObject["DeviceID"];
                        num++;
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
        /// partitions without a logical disk leave null entries at the end, and only the first num
        /// entries are filled. A failure for any volume returns null for all of them.
        /// </summary>
        public Volume[] loadVolumeinfo(bool bRunDefrag)
        {
            Volume[] result;
            try
            {
                Volume[] array = new Volume[this.VolumeCount];
                int num = 0;
                // If the constructor failed, DeviceId is null and this throws, so the result is
                // null.
                for (int i = 0; i < this.DeviceId.Length; i++)
                {
                    string queryString = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + this.DeviceId[i] + "'} where AssocClass = Win32_LogicalDiskToPartition";
                    System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery(queryString);
                    System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(objectQuery);
                    System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                    foreach (System.Management.ManagementObject managementObject in managementObjectCollection)
                    {
                        array[num] = new Volume();
                        array[num].DriveLetter = (string)managementObject["DeviceID"];
                        array[num].FileSystem = (string)managementObject["FileSystem"];
                        array[num].TotalSize = Convert.ToString(managementObject["Size"]);

                        string volumename = (string)managementObject["VolumeName"];
                        // Only an empty label becomes "N/A", and a null one stays null.
                        if (volumename == "") volumename = "N/A";
                        array[num].VolumeName = volumename;
                        // For example, Size 107374182400 (100 GiB) and FreeSpace 32212254720 (30
                        // GiB) give "30" percent, "30 GB" free and "70 GB" used.
                        array[num].FreeSpacePercent = getFreeSpacePercent(array[num].TotalSize, Convert.ToString(managementObject["FreeSpace"]));
                        array[num].FreeSpace = this.HDSettings.ConvertFriendlySize(Convert.ToString(managementObject["FreeSpace"]));
                        double num2 = Convert.ToDouble(array[num].TotalSize) - Convert.ToDouble(managementObject["FreeSpace"]);
                        array[num].UsedSpace = this.HDSettings.ConvertFriendlySize(num2.ToString());

                        num++;
                    }
                    managementObjectSearcher.Dispose();
                    managementObjectCollection.Dispose();
                }
                // Fragmentation is filled in a second pass, after all the WMI collections are
                // disposed.
                for (int j = 0; j < num; j++)
                {
                    if (bRunDefrag)
                    {
                        // Report files are keyed by the letter alone, so "C:" becomes "C".
                        string text = array[j].DriveLetter.Substring(0, 1);
                        if (this.HDSettings.isDefragNeeded(text))
                        {
                            array[j].Fragmentation = this.runDefrag(text);
                        }
                        else
                        {
                            string path = this.HDSettings.getHPDOMPath() + "hphddefrag" + text + ".txt";
                            string text2 = "0";
                            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(path))
                            {
                                string text3;
                                while ((text3 = streamReader.ReadLine()) != null)
                                {
                                    // A later matching line overrides an earlier one, and no match
                                    // leaves "0". The text after "=" is parsed without its percent
                                    // sign, so "Percent file fragmentation = 12%" gives 12.
                                    if (text3.Contains("Percent file fragmentation"))
                                    {
                                        text2 = text3.Substring(text3.IndexOf("=") + 1).Replace("%", "");
                                    }
                                }
                            }
                            array[j].Fragmentation = Convert.ToInt32(text2);
                        }
                    }
                    else
                    {
                        array[j].Fragmentation = 888;
                    }
                }
                result = array;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
        
        private int runDefrag(string strDrive)
        {
            return 0;
        }
        
        /// <summary>
        /// Returns the whole-number percent free as text. Both values are divided by 1024 twice,
        /// which cancels out in the ratio, so 250 free of 1000 gives "25". Empty input or a parse
        /// error gives "0". A zero size gives NaN or Infinity text rather than an error.
        /// </summary>
        private string getFreeSpacePercent(string strSize, string strFree)
        {
            string result;
            try
            {
                if (strSize != null && strSize.Length > 0 && (strFree != null && strFree.Length > 0))
                {
                    double num = Convert.ToDouble(strSize);
                    double num2 = Convert.ToDouble(strFree);
                    num /= 1024.0;
                    num /= 1024.0;
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    double value = num2 / num * 100.0;
                    value = Math.Round(value, 0);
                    result = Convert.ToString(value);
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
