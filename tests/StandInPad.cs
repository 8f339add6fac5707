using System;
using System.IO;
using System.Linq;
using Obvodex.STFamily;
using Xunit;

namespace Obvodex.STFamily.Tests
{
    /// <summary>
    /// Sets up the stand-in pad for one test: its product, a pen file and a fresh report log, in a
    /// folder of its own that goes with the test.
    /// </summary>
    internal sealed class StandInPad : IDisposable
    {
        public StandInPad(string product = null, params string[] penLines)
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "stpad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
            string penFile = Path.Combine(this.Folder, "pen.txt");
            File.WriteAllLines(penFile, penLines);
            Environment.SetEnvironmentVariable("STPAD_PRODUCT", product);
            Environment.SetEnvironmentVariable("STPAD_PEN", penFile);
            Environment.SetEnvironmentVariable("STPAD_LOG", Path.Combine(this.Folder, "log.txt"));
        }

        public string Folder { get; private set; }

        /// <summary>
        /// The first pad, found as a caller finds it.
        /// </summary>
        public ISTFamilyDevice Find()
        {
            ISTFamilyDevice device = null;
            new STFamilyDevicesManager().GetSTFamilyDevice(0, ref device);
            return device;
        }

        public STFamilyDevice Open()
        {
            ISTFamilyDevice device = this.Find();
            Assert.Equal(0, device.Open());
            return (STFamilyDevice)device;
        }

        public STFamilyDeviceDisplay OpenDisplay(out STFamilyDevice device)
        {
            ISTFamilyDeviceDisplay display = null;
            device = this.Open();
            device.GetCurrentDisplay(ref display);
            return (STFamilyDeviceDisplay)display;
        }

        /// <summary>
        /// The reports the pad was sent since the last call, as hex text, one a line.
        /// </summary>
        public string[] TakeReports()
        {
            string log = Path.Combine(this.Folder, "log.txt");
            string[] reports = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            File.Delete(log);
            return reports;
        }

        public static byte[] Bytes(string report)
        {
            return report.Split(' ').Select(text => Convert.ToByte(text, 16)).ToArray();
        }

        public void Dispose()
        {
            Directory.Delete(this.Folder, true);
        }
    }
}
