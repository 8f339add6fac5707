/*
 * Checks STFamilyDevicesManager and STFamilyDevice against a StandInPad that each test creates in
 * a using block. The assertions read its Folder and the feature reports returned by TakeReports as
 * hex strings. The tests cover finding pads by product number, and opening and closing. They check
 * the -10 result of calls on a closed pad and reading coordinate packets. They also cover the
 * single listener thread raising button and container events, firmware sent in blocks with
 * progress, and calibration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Obvodex.STFamily;
using Xunit;

namespace Obvodex.STFamily.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void FindsPadsThroughTheModelTable()
        {
            ISTFamilyDevice device = null;
            var manager = new STFamilyDevicesManager();
            using (new StandInPad())
            {
                // Each GetNumberOfSTFamilyDevices call searches again and replaces the manager's
                // list, so one manager serves all three blocks.
                Assert.Equal(1, manager.GetNumberOfSTFamilyDevices());
                manager.GetSTFamilyDevice(0, ref device);
                var pad = Assert.IsType<ST1500U>(device);
                Assert.Equal("ST1500U", pad.DeviceName);
                Assert.Equal(0x18FB, pad.VendorID);
                Assert.Equal(0x200, pad.ProductID);
                // Only index 0 exists, so the range check in GetSTFamilyDevice hands out null.
                manager.GetSTFamilyDevice(1, ref device);
                Assert.Null(device);
            }

            using (new StandInPad("513"))
            {
                Assert.Equal(1, manager.GetNumberOfSTFamilyDevices());
                manager.GetSTFamilyDevice(0, ref device);
                // Product 513 yields the base STFamilyDevice rather than a model type, yet it
                // still gets a device name.
                Assert.IsType<STFamilyDevice>(device);
                Assert.Equal("ST1550U", device.DeviceName);
                Assert.Equal(513, device.ProductID);
            }

            using (new StandInPad("999"))
            {
                Assert.Equal(0, manager.GetNumberOfSTFamilyDevices());
            }
        }

        [Fact]
        public void OpensAndClosesThePad()
        {
            using (var pad = new StandInPad())
            {
                ISTFamilyDevice device = pad.Find();
                Assert.False(device.IsDeviceOpened);
                Assert.Equal(0, device.Open());
                Assert.True(device.IsDeviceOpened);
                // Open builds this string from four two-byte numbers of the version report, low
                // byte first.
                Assert.Equal("1.4.0.2", device.KernalVersion);
                Assert.Equal(0, device.Close());
                Assert.False(device.IsDeviceOpened);

                // Once closed, each call here returns -10 and sends nothing, which the empty
                // TakeReports confirms.
                Assert.Equal(-10, device.Close());
                Assert.Equal(-10, device.StartReading());
                Assert.Equal(-10, device.StopReading());
                Assert.Equal(-10, device.StartCalibration());
                Assert.Equal(-10, device.GetCalibrationState());
                // DownloadFirmware checks the open state before the file, so it returns -10
                // whether or not the file exists.
                Assert.Equal(-10, device.DownloadFirmware(Path.Combine(pad.Folder, "pen.txt")));
                Assert.Empty(pad.TakeReports());
            }
        }

        [Fact]
        public void OpenFailsWhenThePadIsGone()
        {
            using (var pad = new StandInPad())
            {
                ISTFamilyDevice device = pad.Find();
                Environment.SetEnvironmentVariable("STPAD_PRODUCT", "513");
                // Open returns -1 only when the read or write handle cannot be obtained, and
                // IsDeviceOpened then stays false.
                Assert.Equal(-1, device.Open());
                Assert.False(device.IsDeviceOpened);
            }
        }

        [Fact]
        public void ReadsPenInputUntilNoPacketComes()
        {
            using (var pad = new StandInPad(null, "3 100 200 1", "4 65535 0 0"))
            {
                STFamilyDevice device = pad.Open();
                int region = 0;
                ISTSignaturePoint point = null;
                Assert.Equal(0, device.StartReading(STFamilyDevice.RunMode.Coordinate));

                device.GetCoordinatePacket(ref region, ref point);
                var first = (STSignaturePoint)point;
                // Switch bit 1 maps to PenTipSwitchFingerDown and 0 to PenTipSwitchFingerUp, since
                // only the low bit of byte 6 is kept.
                Assert.Equal(new object[] { 3, 100, 200, STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerDown }, new object[] { region, first.X, first.Y, first.SwitchStatus });
                device.GetCoordinatePacket(ref region, ref point);
                var second = (STSignaturePoint)point;
                Assert.Equal(new object[] { 4, 65535, 0, STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerUp }, new object[] { region, second.X, second.Y, second.SwitchStatus });
                device.GetCoordinatePacket(ref region, ref point);
                // With no packet left, the read waits its 100 ms and returns -1, leaving point
                // unchanged.
                Assert.Equal(-1, region);

                Assert.Equal(0, device.StopReading());
                // StopReading sends Idle but keeps CurrentRunMode, so a later StartReading()
                // resumes in Coordinate.
                Assert.Equal(STFamilyDevice.RunMode.Coordinate, device.CurrentRunMode);
                // Each report is the SetRunMode ID followed by the mode: 1 for Coordinate, then 0
                // for Idle.
                Assert.Equal(new[] { "0A 01", "0A 00" }, pad.TakeReports());
                device.Close();
            }
        }

        [Fact]
        public void RaisesEventsForSelectedButtonsAndContainers()
        {
            using (var pad = new StandInPad(null, "5 1 1 1", "1 100 100 1", "2 500 500 1"))
            {
                STFamilyDevice device;
                STFamilyDeviceDisplay display = pad.OpenDisplay(out device);
                display.AddRegion(new STFamilyContainerRegion());
                // The assertions expect the container as region 1 and this button as region 2.
                display.AddRegion(new STFamilyButtonRegion { ContainerNumber = 1 });
                var buttons = new List<int>();
                var containers = new List<int>();
                EventHandler<STFamilyDevice.RegionSelectedEventArgs> onButton = (sender, e) => buttons.Add(e.RegionNumber);
                device.ButtonEvent += onButton;
                device.ContainerEvent += (sender, e) => containers.Add(e.RegionNumber);
                Assert.Equal(1, device.IsRegisteredForButtonSelectedEvent);

                // Each open reads the pen file from its start; one listener runs at a time.
                device.AddButtonSelectedEventListener();
                Assert.Equal(1, device.IsRegisteredForButtonSelectedListener);
                // Polls up to 100 times at 50 ms for the listener thread to raise an event.
                for (int wait = 0; wait < 100 && buttons.Count == 0; wait++)
                {
                    Thread.Sleep(50);
                }

                // With no listener left running, the thread is joined and cleared, so the next
                // listener starts a new one.
                device.RemoveButtonSelectedEventListener();
                Assert.Equal(0, device.IsRegisteredForButtonSelectedListener);
                device.Close();
                Assert.Equal(0, device.Open());
                // Packets are read again from region 5: region 1 now raises ContainerEvent, while
                // region 2 is ignored because the button listener is off.
                device.AddContainerSelectedEventListener();
                Assert.Equal(1, device.IsRegisteredForContainerSelectedListener);
                for (int wait = 0; wait < 100 && containers.Count == 0; wait++)
                {
                    Thread.Sleep(50);
                }

                // Close clears both listener flags and joins the thread, which the zero count then
                // shows.
                Assert.Equal(0, device.Close());
                Assert.Equal(0, device.IsRegisteredForContainerSelectedListener);
                // The event count is the length of the invocation list, so removing the one
                // handler brings it to 0.
                device.ButtonEvent -= onButton;
                Assert.Equal(0, device.IsRegisteredForButtonSelectedEvent);
                Assert.Equal(new[] { 2 }, buttons);
                Assert.Equal(new[] { 1 }, containers);
            }
        }

        [Fact]
        public void DownloadsFirmwareInBlocks()
        {
            using (var pad = new StandInPad())
            {
                STFamilyDevice device = pad.Open();
                // 300 bytes make (300 + 127) / 128 = 3 blocks at offsets 0, 128 and 256, carrying
                // 128, 128 and 44 bytes.
                byte[] firmware = Enumerable.Range(0, 300).Select(value => (byte)value).ToArray();
                string firmwareFile = Path.Combine(pad.Folder, "firmware.bin");
                File.WriteAllBytes(firmwareFile, firmware);
                var progress = new List<int>();
                device.DownloadStatusEvent += (sender, e) => progress.Add(e.PercentComplete);

                Assert.Equal(0, device.DownloadFirmware(firmwareFile));
                byte[][] reports = pad.TakeReports().Select(StandInPad.Bytes).ToArray();
                Assert.Equal(4, reports.Length);
                // A block report is 134 bytes: the ID, four offset bytes and the count byte,
                // followed by room for 128 data bytes.
                Assert.All(reports.Take(3), block => Assert.Equal(new[] { 25, 134 }, new[] { block[0], block.Length }));
                // The first eight offset bytes are block 0 at 0 and block 1 at 128, low byte
                // first.
                Assert.Equal(new byte[] { 0, 0, 0, 0, 128, 0, 0, 0 }, reports.Take(3).SelectMany(block => block.Skip(1).Take(4)).Take(8));
                // Taking block[5] data bytes from each block rebuilds the file, so the last block
                // adds only 44.
                Assert.Equal(firmware, reports.Take(3).SelectMany(block => block.Skip(6).Take(block[5])));
                // The closing report carries the block count 3 as two bytes, low byte first.
                Assert.Equal(new byte[] { 29, 3, 0 }, reports[3]);
                // Integer division gives 12800 / 300 = 42, 25600 / 300 = 85, then 30000 / 300 =
                // 100.
                Assert.Equal(new[] { 42, 85, 100 }, progress);

                Assert.Equal(-5, device.DownloadFirmware(Path.Combine(pad.Folder, "missing.bin")));
                device.Close();
            }
        }

        [Fact]
        public void StartsCalibrationAndReadsItsState()
        {
            using (var pad = new StandInPad())
            {
                STFamilyDevice device = pad.Open();
                Assert.Equal(0, device.StartCalibration());
                Assert.Equal(new[] { "82 01" }, pad.TakeReports());
                // GetCalibrationState returns byte 1 of the report read back.
                Assert.Equal(1, device.GetCalibrationState());
                device.Close();
            }
        }
    }
}
