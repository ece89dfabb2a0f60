/*
 * Checks the csSettings registry getters under the suite key, the switch to the Wow6432Node view,
 * drive health read from HealthCheckHD.xml in the log folder, the accelerometer status, when
 * defrag is supported and due, and size formatting. Each test starts from MachineTest's cleared
 * registry and empty folder, so any value a test relies on is written with SetValue first.
 */
namespace HPSF_Resource.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class SettingsTests : MachineTest
    {
        [Fact]
        public void GettersReadTheSuiteSettings()
        {
            SetValue(Suite, "Version", "5.1");
            SetValue(Suite + "\\LOGS", "Path", "/logs/");
            SetValue(Suite + "\\HPDOM", "Path", "/hpdom/");
            SetValue(Suite + "\\HPHD", "Path", "/app/");
            SetValue(Suite + "\\HPHD", "TestDate", "2026-12-01");
            SetValue(Suite + "\\HPHC", "Path", "/hc/");

            Assert.Equal("5.1", this.Settings.getAppVersion());
            Assert.Equal("/logs/", this.Settings.getLogPath());
            Assert.Equal("/hpdom/", this.Settings.getHPDOMPath());
            Assert.Equal("/app/", this.Settings.getappPath());
            Assert.Equal("2026-12-01", this.Settings.getTestDate());
            Assert.Equal("/hc/", this.Settings.getHCPath());
        }

        [Fact]
        public void CheckAllModeAndSendDataTakeOnlyTheirExactWord()
        {
            // With no Send value, hcSendData is false. Matching is case-sensitive: True and Yes
            // turn the flags on, while true and yes leave them off.
            Assert.False(this.Settings.hcSendData);
            SetValue(Suite + "\\HPHD", "CheckAll", "True");
            SetValue(Suite + "\\HPHC", "Send", "Yes");
            Assert.True(this.Settings.isCheckAllMode());
            Assert.True(this.Settings.hcSendData);

            SetValue(Suite + "\\HPHD", "CheckAll", "true");
            SetValue(Suite + "\\HPHC", "Send", "yes");
            Assert.False(this.Settings.isCheckAllMode());
            Assert.False(this.Settings.hcSendData);
        }

        [Fact]
        public void TheWow6432NodeViewIsReadOnlyWhenItHoldsAVersion()
        {
            SetValue(Suite + "\\LOGS", "Path", "/native/");
            SetValue("Software\\Wow6432Node\\MellaDor\\HPActiveSupport\\LOGS", "Path", "/wow/");
            // A Wow6432Node copy holding only LOGS is not enough: set64BitPath gives an empty
            // prefix until Version exists there. After that it returns "Wow6432Node\", and the
            // getters read the values from that view.
            Assert.Equal("", this.Settings.set64BitPath());
            Assert.Equal("/native/", this.Settings.getLogPath());

            SetValue("Software\\Wow6432Node\\MellaDor\\HPActiveSupport", "Version", "5.1");
            Assert.Equal("Wow6432Node\\", this.Settings.set64BitPath());
            Assert.Equal("/wow/", this.Settings.getLogPath());
        }

        [Fact]
        public void DriveHealthComesFromTheHealthCheckLog()
        {
            SetValue(Suite + "\\LOGS", "Path", this.Folder);
            // Before the log file exists, both lookups fall back: the status is Unknown and the
            // SMART ID is empty.
            Assert.Equal(csSettings.HDDTestStatus.Unknown, this.Settings.getHDDStatus("0"));
            Assert.Equal("", this.Settings.getSMARTID("0"));

            File.WriteAllText(this.Folder + "HealthCheckHD.xml",
                "<HDDCheck>" +
                "<Drive DriveID='0'><TestResult>2574</TestResult></Drive>" +
                "<Drive DriveID='1'><TestResult>2576</TestResult><SMARTID>C5</SMARTID></Drive>" +
                "<Drive DriveID='2'><TestResult>2569</TestResult></Drive>" +
                "<Drive DriveID='3'><TestResult>2561</TestResult></Drive>" +
                "</HDDCheck>");
            // Codes in TestResult map 2574 to Pass, 2576 to SMARTFail and 2569 to Fail. Code 2561
            // gives Unknown, and so does a DriveID that is not in the file.
            Assert.Equal(csSettings.HDDTestStatus.Pass, this.Settings.getHDDStatus("0"));
            Assert.Equal(csSettings.HDDTestStatus.SMARTFail, this.Settings.getHDDStatus("1"));
            Assert.Equal(csSettings.HDDTestStatus.Fail, this.Settings.getHDDStatus("2"));
            Assert.Equal(csSettings.HDDTestStatus.Unknown, this.Settings.getHDDStatus("3"));
            Assert.Equal(csSettings.HDDTestStatus.Unknown, this.Settings.getHDDStatus("4"));
            Assert.Equal("C5", this.Settings.getSMARTID("1"));
            // Drive 0 is in the log but has no SMARTID element, so its SMART ID is empty.
            Assert.Equal("", this.Settings.getSMARTID("0"));
        }

        [Fact]
        public void AccelerometerStatusFollowsItsParametersKey()
        {
            const string Parameters = "SYSTEM\\CurrentControlSet\\Services\\Accelerometer\\Parameters";
            Assert.Equal(csSettings.AcceloStatus.NotInstalled, this.Settings.AccelerometerStatus());
            // An Enabled DWORD of 1 gives On and 0 gives Off; when the Parameters key is absent,
            // the status is NotInstalled.
            SetValue(Parameters, "Enabled", 1);
            Assert.Equal(csSettings.AcceloStatus.On, this.Settings.AccelerometerStatus());
            SetValue(Parameters, "Enabled", 0);
            Assert.Equal(csSettings.AcceloStatus.Off, this.Settings.AccelerometerStatus());
        }

        [Fact]
        public void DefragIsSupportedOnIdeAndSataAndDueWithoutAFreshReport()
        {
            Assert.True(this.Settings.isDefragSupported(Drive("IDE")));
            Assert.True(this.Settings.isDefragSupported(Drive("SATA")));
            Assert.False(this.Settings.isDefragSupported(Drive("USB")));

            SetValue(Suite + "\\HPDOM", "Path", this.Folder);
            // With no hphddefragC.txt in the HPDOM folder, defrag is due. A freshly written report
            // means it is not due, and a report last written seven days ago makes it due again.
            Assert.True(this.Settings.isDefragNeeded("C"));
            File.WriteAllText(this.Folder + "hphddefragC.txt", "");
            Assert.False(this.Settings.isDefragNeeded("C"));
            File.SetLastWriteTime(this.Folder + "hphddefragC.txt", DateTime.Now.AddDays(-7));
            Assert.True(this.Settings.isDefragNeeded("C"));
        }

        [Fact]
        public void FriendlySizesAreInGigabytesOrMegabytes()
        {
            // 1610612736 bytes is 1.5 times 1073741824, so it shows as 1.5 GB. 536870912 is under
            // one GB and is 512 times 1048576, so it shows as 512 MB. An empty string comes back
            // empty.
            Assert.Equal("1.5 GB", this.Settings.ConvertFriendlySize("1610612736"));
            Assert.Equal("512 MB", this.Settings.ConvertFriendlySize("536870912"));
            Assert.Equal("", this.Settings.ConvertFriendlySize(""));
        }

        private static HardDrive Drive(string interfaceType)
        {
            // Every argument except the interface type is left blank, zero, false or null, since
            // the defrag support checks above vary only that.
            return new HardDrive("", "", false, 0, "", "", "", interfaceType, "", "", "", false, "", "", csSettings.HDDTestStatus.Unknown, "", 0, null);
        }
    }
}
