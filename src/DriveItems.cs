/*
 * For the disk whose WMI DeviceID is stored in the application property "CurrentDeviceID", builds
 * a list of HardDrive records from a Win32_DiskDrive query limited to the IDE, SATA, SCSI and USB
 * interfaces. The constructor reads that property and calls LoadDriveItems, which can also be
 * called again later to reload for another ID. VolumeLoader supplies each matched disk's
 * partitions and logical volumes, reading or refreshing their fragmentation figures along the way.
 */
namespace HPSF_Resource
{
    using System;
    using System.Management;
    using Microsoft.Win32;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;


    public class DriveItems
    {
        /// <summary>
        /// Replaced by a new list at the start of each LoadDriveItems call, so earlier results are
        /// dropped even if the reload then throws.
        /// </summary>
        private List<HardDrive> driveList;

        public IEnumerable<HardDrive> DriveList
        {
            get
            {
                return this.driveList;
            }
        }

        public DriveItems()
        {
            // The property must hold a string; a missing entry gives null, and LoadDriveItems then
            // throws.
            string currentDeviceId = (string)System.Windows.Application.Current.Properties["CurrentDeviceID"];
            this.LoadDriveItems(currentDeviceId);
        }

        public void LoadDriveItems(string DevId)
        {
            this.driveList = new List<HardDrive>();
            try
            {
                // Backslashes are doubled for the double-quoted WQL literal, so \\.\PHYSICALDRIVE0
                // is sent as \\\\.\\PHYSICALDRIVE0.
                string queryString = "Select DeviceID, PNPDeviceID, Description, Size, Manufacturer, Model,Index,InterfaceType from Win32_DiskDrive where (InterfaceType=\"IDE\" or InterfaceType=\"SATA\" or InterfaceType=\"SCSI\" or InterfaceType=\"USB\") and DeviceID=\"" + DevId.Replace("\\", "\\\\") + "\"";
                System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery(queryString);
                System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(objectQuery);
                System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                foreach (System.Management.ManagementObject managementObject in managementObjectCollection)
                {
                    string sDescription = (string)managementObject["Description"];
                    string sManufacturer = (string)managementObject["Manufacturer"];
                    string sTotalSize = Convert.ToString(managementObject["Size"]);
                    string sModel = (string)managementObject["Model"];
                    int iDiskIndex = Convert.ToInt32(managementObject["Index"]);
                    string sDeviceID = (string)managementObject["DeviceID"];
                    string sInterfaceType = (string)managementObject["InterfaceType"];
                    string sPNPDeviceID = (string)managementObject["PNPDeviceID"];
                    // VolumeLoader gets DevId rather than the row's DeviceID; because of the
                    // equality filter, both name the same disk.
                    VolumeLoader volumeLoader = new VolumeLoader(DevId);
                    int volumeCount = volumeLoader.VolumeCount;
                    Volume[] vols = null;
                    if (volumeCount > 0)
                    {
                        vols = volumeLoader.loadVolumeinfo(true);
                    }
                    // Fields this query does not supply go in as empty strings or false, and
                    // TestResult starts as Unknown. vols stays null when no partitions are found
                    // or when loadVolumeinfo fails.
                    this.driveList.Add(new HardDrive(sDescription, sDeviceID, false, iDiskIndex, "", "", "", sInterfaceType, sManufacturer, sModel, "", false, sPNPDeviceID, "", csSettings.HDDTestStatus.Unknown, sTotalSize, volumeCount, vols));
                }
                managementObjectSearcher.Dispose();
                managementObjectCollection.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }

}
