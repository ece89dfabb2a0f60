[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HPSF_Resource.Tests
{
    using System;
    using System.IO;
    using Microsoft.Win32;

    /// <summary>
    /// Each test gets Mono's registry in a folder of the tests' own with no suite keys, an empty
    /// temp folder whose path ends with the separator, and the WMI stand-in's machine in wmi.xml.
    /// </summary>
    public abstract class MachineTest : IDisposable
    {
        protected const string Suite = "Software\\MellaDor\\HPActiveSupport";
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
        protected readonly csSettings Settings = new csSettings();

        static MachineTest()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "HPSF_Resource.Tests.registry"));
        }

        protected MachineTest()
        {
            Registry.LocalMachine.DeleteSubKeyTree("Software\\MellaDor", false);
            Registry.LocalMachine.DeleteSubKeyTree("Software\\Wow6432Node", false);
            Registry.LocalMachine.DeleteSubKeyTree("SYSTEM\\CurrentControlSet\\Services\\Accelerometer", false);
            Directory.CreateDirectory(this.Folder);
            Environment.SetEnvironmentVariable("WMI_DATA", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi.xml"));
        }

        protected static void SetValue(string key, string name, object value)
        {
            Registry.LocalMachine.CreateSubKey(key).SetValue(name, value);
        }

        public void Dispose()
        {
            Directory.Delete(this.Folder, true);
        }
    }
}
