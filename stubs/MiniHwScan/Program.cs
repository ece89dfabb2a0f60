// A stand-in for the hardware scanner MiniHwScan.exe, which can't be had here. It writes
// infoMiniHwScan.xml into its working directory, with one MiniHwScan_LogicalDevice for each
// Win32_DiskDrive that WMI (on this machine, the stand-in in stubs/System.Management) lists:
// its PNPDeviceID, and Available "YES" when the drive's Status is "OK", else "NO".
namespace MiniHwScan
{
    using System.Management;
    using System.Xml.Linq;

    public static class Program
    {
        public static void Main()
        {
            XElement root = new XElement("MiniHwScan");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("SELECT PNPDeviceID, Status FROM Win32_DiskDrive")))
            {
                foreach (ManagementObject drive in searcher.Get())
                {
                    root.Add(new XElement(
                        "MiniHwScan_LogicalDevice",
                        new XAttribute("Class", "Win32_DiskDrive"),
                        new XAttribute("PNPDeviceID", (string)drive["PNPDeviceID"]),
                        new XAttribute("Available", (string)drive["Status"] == "OK" ? "YES" : "NO")));
                }
            }
            root.Save("infoMiniHwScan.xml");
        }
    }
}
