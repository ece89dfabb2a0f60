namespace HPSF_Resource.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Xunit;

    /// <summary>
    /// Disks and volumes, answered by the WMI stand-in from stubs/wmi.xml.
    /// </summary>
    public class DriveTests : MachineTest
    {
        private const string SataDisk = "\\\\.\\PHYSICALDRIVE0";

        public DriveTests()
        {
            SetValue(Suite + "\\HPDOM", "Path", this.Folder);
        }

        [Fact]
        public void GetDiskCountListsTheIdeSataScsiAndUsbDisks()
        {
            // PHYSICALDRIVE2 is left out of the list, matching the test below where it loads as no
            // drive at all.
            Assert.Equal(new[] { SataDisk, "\\\\.\\PHYSICALDRIVE1", "\\\\.\\PHYSICALDRIVE3" }, this.Settings.getDiskCount());

            // With WMI_DATA naming a file that does not exist, getDiskCount returns null instead
            // of throwing; the next test's MachineTest constructor points WMI_DATA back at
            // wmi.xml.
            Environment.SetEnvironmentVariable("WMI_DATA", this.Folder + "missing.xml");
            Assert.Null(this.Settings.getDiskCount());
        }

        [Fact]
        public void LoadDriveItemsFillsTheDiskAndItsVolumes()
        {
            // The report's line "Percent file fragmentation = 12%" gives C: a Fragmentation of 12,
            // while D: has no report and gets 0.
            File.WriteAllText(this.Folder + "hphddefragC.txt", "Volume C:\r\n    Percent file fragmentation = 12%\r\n");

            HardDrive drive = Assert.Single(Load(SataDisk));
            Assert.Equal("Disk drive", drive.Description);
            Assert.Equal(SataDisk, drive.DeviceID);
            Assert.Equal(0, drive.DiskIndex);
            Assert.Equal("SATA", drive.InterfaceType);
            Assert.Equal("(Standard disk drives)", drive.Manufacturer);
            Assert.Equal("ST500DM002 SATA Disk Device", drive.Model);
            Assert.Equal("IDE\\DISKST500DM002\\5&1A2B3C&0&0.0.0", drive.PNPDeviceID);
            Assert.Equal("500105249280", drive.TotalDriveSize);
            // No health-check log folder is set up here, so the test status stays Unknown.
            Assert.Equal(csSettings.HDDTestStatus.Unknown, drive.TestResult);
            Assert.Equal(2, drive.VolumeCount);

            Volume c = drive.DriveVolumes[0];
            Assert.Equal("C:", c.DriveLetter);
            Assert.Equal("NTFS", c.FileSystem);
            Assert.Equal("107374182400", c.TotalSize);
            Assert.Equal("System", c.VolumeName);
            // C: holds 107374182400 bytes, which is 100 GB in binary units, so 30 percent free
            // gives 30 GB free and 70 GB used.
            Assert.Equal("30", c.FreeSpacePercent);
            Assert.Equal("30 GB", c.FreeSpace);
            Assert.Equal("70 GB", c.UsedSpace);
            Assert.Equal(12, c.Fragmentation);

            Volume d = drive.DriveVolumes[1];
            Assert.Equal("D:", d.DriveLetter);
            Assert.Equal("N/A", d.VolumeName);
            Assert.Equal(0, d.Fragmentation);
        }

        [Fact]
        public void OtherInterfacesAndDisksWithoutPartitionsGiveNoVolumes()
        {
            Assert.Empty(Load("\\\\.\\PHYSICALDRIVE2"));

            HardDrive scsi = Assert.Single(Load("\\\\.\\PHYSICALDRIVE3"));
            Assert.Equal(0, scsi.VolumeCount);
            // A disk without volumes keeps DriveVolumes null, not an empty array.
            Assert.Null(scsi.DriveVolumes);
        }

        [Fact]
        public void VolumesLoadedWithoutDefragShow888()
        {
            Volume[] volumes = new VolumeLoader(SataDisk).loadVolumeinfo(false);
            // When false is passed, the defrag reports are not read and each volume's
            // Fragmentation is 888 instead of a reading.
            Assert.Equal(new[] { 888, 888 }, volumes.Select(volume => volume.Fragmentation));
        }

        [Fact]
        public void TestIsSupportedOnlyForDrivesTheScannerListsAsAvailable()
        {
            foreach (string file in new[] { "MiniHwScan.exe", "System.Management.dll" })
            {
                // The scanner and the System.Management.dll it loads are copied into the folder
                // registered as the HPDOM path.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), this.Folder + file);
            }
            HardDrive sata = Load(SataDisk).Single();
            HardDrive usb = Load("\\\\.\\PHYSICALDRIVE1").Single();

            Assert.True(this.Settings.isTestSupported(sata));
            Assert.False(this.Settings.isTestSupported(usb));
            // Once the PNPDeviceID is one the scanner did not list, the answer turns false, so
            // drives are matched to the scanner's list by that ID.
            sata.PNPDeviceID = "PCI\\UNLISTED";
            Assert.False(this.Settings.isTestSupported(sata));
        }

        /// <summary>
        /// The DriveItems constructor needs a running WPF application, so the list is loaded on an
        /// uninitialized instance.
        /// </summary>
        private static IEnumerable<HardDrive> Load(string deviceId)
        {
            DriveItems items = (DriveItems)FormatterServices.GetUninitializedObject(typeof(DriveItems));
            // DriveList gets only the disk with the given DeviceID, or nothing when that disk is
            // of another interface.
            items.LoadDriveItems(deviceId);
            return items.DriveList;
        }
    }
}
