namespace ListDisks
{
    using System;
    using HPSF_Resource;

    /// <summary>
    /// Prints the DeviceID of each IDE, SATA, SCSI or USB disk on this machine.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            foreach (string deviceId in new csSettings().getDiskCount())
            {
                Console.WriteLine(deviceId);
            }
        }
    }
}
