/*
 * Gathers machine settings and disk health data from the registry, WMI, report files and an
 * external scanner for the other classes. Most registry readers build their key path as
 * "Software\" plus the prefix from set64BitPath, and each of these re-runs that check on every
 * call. Paths read from the registry are joined to file names without a separator, so the stored
 * paths must end with one. The class keeps no state between calls, so any instance gives the same
 * answers.
 */
namespace HPSF_Resource
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Xml;
    using Microsoft.Win32;
    using System.Management;
    using System.Diagnostics;


    public class csSettings
    {
       
        /// <summary>
        /// Result of a disk check as read by getHDDStatus; DriveItems starts every drive at
        /// Unknown.
        /// </summary>
        public enum HDDTestStatus
        {
            Pass = 1,
            Fail = 2,
            SMARTFail = 3,
            Unknown = 4

        }

        /// <summary>
        /// Whether the accelerometer service is enabled, disabled or absent, as read by
        /// AccelerometerStatus.
        /// </summary>
        internal enum AcceloStatus
        {
            On = 1,
            Off = 2,
            NotInstalled = 3
        }

        /// <summary>
        /// Returns the DeviceIDs of disks with the four listed interface types, despite the name.
        /// On an exception it returns null if the query failed, or the array as filled so far if
        /// enumeration failed.
        /// </summary>
        public string[] getDiskCount()
        {
            string[] array = null;
            try
            {
                System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery("Select DeviceID from Win32_DiskDrive where InterfaceType=\"IDE\" or InterfaceType=\"SATA\" or InterfaceType=\"SCSI\" or InterfaceType=\"USB\"");
                System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(objectQuery);
                System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                int count = managementObjectCollection.Count;
                array = new string[count];
                int num = 0;
                foreach (System.Management.ManagementObject managementObject in managementObjectCollection)
                {
                    array[num] = (string)managementObject["DeviceID"];
                    num++;
                }
                managementObjectSearcher.Dispose();
                managementObjectCollection.Dispose();
                return array;
            }
            catch (Exception)
            {
                return array;
            }
        }

        /// <summary>
        /// The LOGS key must exist: a missing key gives null from OpenSubKey, and GetValue then
        /// throws.
        /// </summary>
        internal string getLogPath()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\LOGS");
            object value = registryKey.GetValue("Path");
            return (string)value;
        }

        /// <summary>
        /// Exact, case-sensitive match, so only IDE and SATA disks qualify.
        /// </summary>
        internal bool isDefragSupported(HardDrive _HardDrive)
        {
            return _HardDrive.InterfaceType == "IDE" || _HardDrive.InterfaceType == "SATA";
        }

        internal string getAppVersion()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport");
            object value = registryKey.GetValue("Version");
            return (string)value;
        }

        /// <summary>
        /// Runs the scanner executable from the getHPDOMPath folder, hidden, waits for it, then
        /// reads the XML it writes there. The first Win32_DiskDrive device whose trimmed
        /// PNPDeviceID matches decides the answer: Available equal to "YES" gives true. No file, no
        /// match, a missing attribute or any failure to start gives false.
        /// </summary>
        internal bool isTestSupported(HardDrive _HardDrive)
        {
            bool result;
            try
            {
                string pnpDeviceId = _HardDrive.PNPDeviceID.Trim();
                Process process = new Process();
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = this.getHPDOMPath() + "MiniHwScan.exe";
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.WorkingDirectory = this.getHPDOMPath();
                process.StartInfo = processStartInfo;
                process.Start();
                // WaitForExit blocks the calling thread until the scan ends, so the XML is read
                // only after the process exits.
                process.WaitForExit();
                process.Dispose();
                XmlDocument xmlDocument = new XmlDocument();
                if (File.Exists(this.getHPDOMPath() + "infoMiniHwScan.xml"))
                {
                    xmlDocument.Load(this.getHPDOMPath() + "infoMiniHwScan.xml");
                    XmlNodeList xmlNodeList = xmlDocument.DocumentElement.SelectNodes("MiniHwScan_LogicalDevice[@Class='Win32_DiskDrive']");
                    if (xmlNodeList == null)
                    {
                        result = false;
                    }
                    else
                    {
                        for (int i = 0; i < xmlNodeList.Count; i++)
                        {
                            string nodePnpDeviceId = xmlNodeList[i].Attributes["PNPDeviceID"].Value;
                            if (nodePnpDeviceId.Trim() == pnpDeviceId.Trim())
                            {
                                result = (xmlNodeList[i].Attributes["Available"].Value == "YES");
                                return result;
                            }
                        }
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        

        internal string getappPath()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHD");
            object value = registryKey.GetValue("Path");
            return (string)value;
        }

        /// <summary>
        /// Its result is the folder for the scanner, its XML and the defrag reports, joined
        /// directly to file names.
        /// </summary>
        internal string getHPDOMPath()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPDOM");
            object value = registryKey.GetValue("Path");
            return (string)value;
        }

        /// <summary>
        /// Returns the stored text as is, or null if the value is absent; a missing key throws.
        /// </summary>
        internal string getTestDate()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHD");
            object value = registryKey.GetValue("TestDate");
            return (string)value;
        }

        /// <summary>
        /// Only the exact text "True" counts; a missing value gives false, while a missing key
        /// throws.
        /// </summary>
        internal bool isCheckAllMode()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHD");
            object value = registryKey.GetValue("CheckAll");
            return (string)value == "True";
        }

        /// <summary>
        /// Only the exact text "Yes" counts, and any failure, including a missing key, gives false.
        /// </summary>
        internal bool hcSendData
        {
            get
            {
                bool result;
                try
                {
                    RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC");
                    object value = registryKey.GetValue("Send");
                    result = ((string)value == "Yes");
                }
                catch
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns "Wow6432Node\" when that key under the 32-bit registry view exists and has a
        /// Version value, and "" otherwise or on any error, so callers can read either view with
        /// one path form.
        /// </summary>
        internal string set64BitPath()
        {
            string result;
            try
            {
                string prefix = "";
                if (Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\MellaDor\\HPActiveSupport") != null)
                {
                    if (Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\MellaDor\\HPActiveSupport").GetValue("Version", null) != null)
                    {
                        prefix = "Wow6432Node\\";
                    }
                }
                result = prefix;
            }
            catch
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// A drive's report counts as stale once its last write time plus seven days is at or
        /// before now: a report written eight days ago gives true, one written yesterday gives
        /// false. A missing report also gives true.
        /// </summary>
        internal bool isDefragNeeded(string DriveLetter)
        {
            bool result;
            if (File.Exists(this.getHPDOMPath() + "hphddefrag" + DriveLetter + ".txt"))
            {
                result = (File.GetLastWriteTime(this.getHPDOMPath() + "hphddefrag" + DriveLetter + ".txt").AddDays(7.0) <= System.DateTime.Now);
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Finds the Drive element whose DriveID attribute equals DriveID in the health check log
        /// and maps its TestResult code: two listed codes give Pass, one gives SMARTFail, seven
        /// give Fail. Any other code, a missing node or a missing file gives Unknown, and a
        /// malformed file throws.
        /// </summary>
        internal csSettings.HDDTestStatus getHDDStatus(string DriveID)
        {
            csSettings.HDDTestStatus result;
            if (File.Exists(this.getLogPath() + "HealthCheckHD.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(this.getLogPath() + "HealthCheckHD.xml");
                XmlNode xmlNode = xmlDocument.SelectSingleNode("HDDCheck/Drive[@DriveID='" + DriveID + "']/TestResult");
                if (xmlNode == null)
                {
                    result = HDDTestStatus.Unknown;
                }
                else
                {
                    string innerText = xmlNode.InnerText;
                    if (innerText == "2560" || innerText == "2574")
                    {
                        result = HDDTestStatus.Pass;
                    }
                    else if (innerText == "2576")
                    {
                        result = HDDTestStatus.SMARTFail;
                    }
                    else if (innerText == "2562" || innerText == "2563" || innerText == "2566" || innerText == "2568" || innerText == "2569" || innerText == "2570" || innerText == "2572")
                    {
                        result = HDDTestStatus.Fail;
                    }
                    else
                    {
                        result = HDDTestStatus.Unknown;
                    }
                }
            }
            else
            {
                result = HDDTestStatus.Unknown;
            }
            return result;
        }

        /// <summary>
        /// Reads the SMARTID text for the same Drive element as getHDDStatus; a missing file or
        /// element gives "".
        /// </summary>
        internal string getSMARTID(string DriveID)
        {
            string result;
            if (File.Exists(this.getLogPath() + "HealthCheckHD.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(this.getLogPath() + "HealthCheckHD.xml");
                XmlNode xmlNode = xmlDocument.SelectSingleNode("HDDCheck/Drive[@DriveID='" + DriveID + "']/SMARTID");
                if (xmlNode == null)
                {
                    result = "";
                }
                else
                {
                    result = xmlNode.InnerText;
                }
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// A missing Parameters key means NotInstalled. Enabled defaults to 0 when absent, and only
        /// a value whose text is "1" gives On, so "0", "2" or a missing value give Off.
        /// </summary>
        internal csSettings.AcceloStatus AccelerometerStatus()
        {
            csSettings.AcceloStatus result;
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Accelerometer\\Parameters");
            if (registryKey == null)
            {
                result = csSettings.AcceloStatus.NotInstalled;
            }
            else
            {
                object value = registryKey.GetValue("Enabled", 0);
                string text = value.ToString();
                if (text == "1")
                {
                    result = csSettings.AcceloStatus.On;
                }
                else
                {
                    result = csSettings.AcceloStatus.Off;
                }
            }
            return result;
        }

        internal string getHCPath()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC");
            object value = registryKey.GetValue("Path");
            return (string)value;
        }

        /// <summary>
        /// Turns a byte count into GB or MB text. Above 0.99 GiB it shows GiB with up to two
        /// decimals, so 1610612736 gives "1.5 GB" and exactly 1 GiB gives "1 GB". This branch also
        /// wins between 0.99 and 1 GiB, so 1015 MiB gives ".99 GB", and the four-character MB case
        /// below is reached only from 1000 to about 1013.76 MiB.
        /// </summary>
        internal string ConvertFriendlySize(string sz)
        {
            string result;
            try
            {
                if (sz != null && sz.Length > 0)
                {
                    double num = Convert.ToDouble(sz);
                    num /= 1024.0;
                    num /= 1024.0;
                    num /= 1024.0;
                    if (num > 0.99)
                    {
                        sz = num.ToString("#.##");
                        sz += " GB";
                    }
                    else if (num < 1.0)
                    {
                        num *= 1024.0;
                        // Keeps the first three characters of the MiB text, or four from 1000 MiB
                        // up, so 512.25 gives "512" and 1005.5 gives "1005". Text shorter than
                        // three characters, such as "50", throws and the result is "".
                        sz = num.ToString().Substring(0, num < 1000.0 ? 3 : 4) + " MB";
                    }
                    result = sz;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
