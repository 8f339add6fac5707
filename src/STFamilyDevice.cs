using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Represents one pad of the ST family. STHID finds it and fills in its identity and
    /// capabilities; this class opens it and exchanges the feature and input reports through STHID.
    /// Methods return 0 or more on success, -1 on failure, -5 for a missing file and -10 when the
    /// device is not opened.
    /// </summary>
    [ComSourceInterfaces(typeof(IButtonEvent), typeof(IContainerEvent), typeof(IDownloadStatusEvent))]
    public class STFamilyDevice : ISTFamilyDevice
    {
        #region [ Private Fields ]

        /// <summary>
        /// How long a read waits for an input report, in milliseconds.
        /// </summary>
        private const int CoordinatePacketTimeout = 100;

        /// <summary>
        /// Firmware bytes carried by one SetDownloadFirmware report.
        /// </summary>
        private const int FirmwareBlockLength = 128;

        private STFamilyDeviceDisplay _currentDisplay = null;
        private RunMode _currentRunMode = RunMode.Coordinate;
        private volatile bool _isButtonListenerRunning = false;
        private volatile bool _isContainerListenerRunning = false;
        private string _kernalVersion = string.Empty;
        private Thread _listenerThread = null;

        #endregion [ ------------------------------ ]

        #region [ Constructor / Events ]

        /// <summary>
        /// Constructor for the STFamilyDevice object. STHID.GetAttachedSTFamilyDevices fills it in.
        /// </summary>
        public STFamilyDevice()
        {
        }

        /// <summary>
        /// Raised by the button listener when the pen selects a button region of the current display.
        /// </summary>
        public event EventHandler<RegionSelectedEventArgs> ButtonEvent;

        /// <summary>
        /// Raised by the container listener when the pen selects a container region of the current display.
        /// </summary>
        public event EventHandler<RegionSelectedEventArgs> ContainerEvent;

        /// <summary>
        /// Raised by DownloadFirmware after each block of the firmware file is sent.
        /// </summary>
        public event EventHandler<FirmwareDownloadStatusEventArgs> DownloadStatusEvent;

        #endregion [ ------------------------------ ]

        #region [ Public Properties ]

        /// <summary>
        /// The run mode that StartReading() and StopReading() use.
        /// </summary>
        public RunMode CurrentRunMode
        {
            get { return this._currentRunMode; }
            set { this._currentRunMode = value; }
        }

        /// <summary>
        /// The instance number of the device.
        /// </summary>
        public int DeviceInstance { get; internal set; }

        /// <summary>
        /// Device Name, taken from the model table.
        /// </summary>
        public virtual string DeviceName { get; internal set; }

        /// <summary>
        /// Version number of the device.
        /// </summary>
        public int DeviceVersionNumber { get; internal set; }

        /// <summary>
        /// Whether the device is opened.
        /// </summary>
        public bool IsDeviceOpened { get; private set; }

        /// <summary>
        /// The count of handlers registered for the button selected event.
        /// </summary>
        public int IsRegisteredForButtonSelectedEvent
        {
            get { return this.ButtonEvent == null ? 0 : this.ButtonEvent.GetInvocationList().Length; }
        }

        /// <summary>
        /// The count of listeners running for button selected events.
        /// </summary>
        public int IsRegisteredForButtonSelectedListener
        {
            get { return this._isButtonListenerRunning ? 1 : 0; }
        }

        /// <summary>
        /// The count of handlers registered for the container selected event.
        /// </summary>
        public int IsRegisteredForContainerSelectedEvent
        {
            get { return this.ContainerEvent == null ? 0 : this.ContainerEvent.GetInvocationList().Length; }
        }

        /// <summary>
        /// The count of listeners running for container selected events.
        /// </summary>
        public int IsRegisteredForContainerSelectedListener
        {
            get { return this._isContainerListenerRunning ? 1 : 0; }
        }

        /// <summary>
        /// Kernel version of the device, read by Open.
        /// </summary>
        public string KernalVersion
        {
            get { return this._kernalVersion; }
        }

        /// <summary>
        /// Product ID
        /// </summary>
        public virtual int ProductID { get; internal set; }

        /// <summary>
        /// USB Vendor ID
        /// </summary>
        public virtual int VendorID { get; internal set; }

        #endregion [ ------------------------------ ]

        #region [ Internal Properties ]

        internal bool BacklightSupport { get; set; }

        /// <summary>
        /// Characters a button caption may have on the display, read by Open.
        /// </summary>
        internal int CaptionLength { get; private set; }

        internal IntPtr DeviceNotificationHandle { get; set; }

        internal string DevicePathName { get; set; }

        /// <summary>
        /// The overlapped handle that input reports are read through; an invalid handle while the
        /// pad is not open.
        /// </summary>
        internal SafeFileHandle DeviceReadHandle { get; set; } = new SafeFileHandle(new IntPtr(STHID.InvalidHandleValue), false);

        /// <summary>
        /// The handle that feature reports go through; an invalid handle while the pad is not open,
        /// so a report sent or read then fails instead of throwing.
        /// </summary>
        internal SafeFileHandle DeviceWriteHandle { get; set; } = new SafeFileHandle(new IntPtr(STHID.InvalidHandleValue), false);

        internal short InputReportByteLength { get; set; }

        internal short NumberFeatureButtonCaps { get; set; }

        internal short NumberFeatureDataIndices { get; set; }

        internal short NumberInputButtonCaps { get; set; }

        internal short NumberInputDataIndices { get; set; }

        internal short NumberLinkCollectionNodes { get; set; }

        /// <summary>
        /// Regions the display of the device holds, read by Open.
        /// </summary>
        internal int NumberOfRegions { get; private set; }

        internal short NumberOutputButtonCaps { get; set; }

        internal short NumberOutputDataIndices { get; set; }

        internal short Usage { get; set; }

        internal short UsagePage { get; set; }

        #endregion [ ------------------------------ ]

        #region [ Open / Close ]

        /// <summary>
        /// Opens the read and write handles, then reads the display information (byte 1 the
        /// number of regions, byte 2 the caption length) and the version information (four
        /// numbers of two bytes each, low byte first).
        /// </summary>
        public int Open()
        {
            int returnValue = -1;

            if (STHID.GetReadHandle(this) == 0 && STHID.GetWriteHandle(this) == 0)
            {
                this.IsDeviceOpened = true;

                byte[] displayInfo = CreateFeatureReport(STHID.FeatureReportID.GetDisplayInfo);
                if (STHID.GetFeatureReport(ref displayInfo, this) == 0)
                {
                    this.NumberOfRegions = displayInfo[1];
                    this.CaptionLength = displayInfo[2];
                }

                byte[] versionInfo = CreateFeatureReport(STHID.FeatureReportID.GetVersionInfo);
                if (STHID.GetFeatureReport(ref versionInfo, this) == 0)
                {
                    this._kernalVersion = string.Format(
                        "{0}.{1}.{2}.{3}",
                        BitConverter.ToUInt16(versionInfo, 1),
                        BitConverter.ToUInt16(versionInfo, 3),
                        BitConverter.ToUInt16(versionInfo, 5),
                        BitConverter.ToUInt16(versionInfo, 7));
                }

                returnValue = 0;
            }
            else
            {
                this.ReleaseHandles();
            }

            return returnValue;
        }

        /// <summary>
        /// Stops the listeners and releases both handles.
        /// </summary>
        public int Close()
        {
            int returnValue = -1;

            if (this.IsDeviceOpened)
            {
                this._isButtonListenerRunning = false;
                this._isContainerListenerRunning = false;
                this.StopListener();
                this.ReleaseHandles();
                this.IsDeviceOpened = false;
                returnValue = 0;
            }
            else
            {
                returnValue = -10;
            }

            return returnValue;
        }

        #endregion [ ------------------------------ ]

        #region [ Reading ]

        /// <summary>
        /// Starts reading in CurrentRunMode.
        /// </summary>
        public int StartReading()
        {
            return this.StartReading(this.CurrentRunMode);
        }

        /// <summary>
        /// Sends the run mode to the device and makes it the current run mode.
        /// </summary>
        public int StartReading(RunMode selectedRunMode)
        {
            int returnValue = -1;

            if (this.IsDeviceOpened)
            {
                returnValue = this.SendRunMode(selectedRunMode);
                if (returnValue == 0)
                {
                    this.CurrentRunMode = selectedRunMode;
                }
            }
            else
            {
                returnValue = -10;
            }

            return returnValue;
        }

        /// <summary>
        /// Stops reading in CurrentRunMode.
        /// </summary>
        public int StopReading()
        {
            return this.StopReading(this.CurrentRunMode);
        }

        /// <summary>
        /// Puts the device back in its idle mode.
        /// </summary>
        /// <param name="selectedRunMode">The run mode that reading was started in.</param>
        public int StopReading(RunMode selectedRunMode)
        {
            int returnValue = -1;

            if (this.IsDeviceOpened)
            {
                returnValue = this.SendRunMode(RunMode.Idle);
            }
            else
            {
                returnValue = -10;
            }

            return returnValue;
        }

        /// <summary>
        /// Reads one input report: byte 1 the region number, bytes 2 and 3 X, bytes 4 and 5 Y
        /// (low byte first) and byte 6 the switch status. When no report comes in time, or the
        /// device is not opened, regionNumber is -1 and sigPoint is left as it is.
        /// </summary>
        public void GetCoordinatePacket(ref int regionNumber, ref ISTSignaturePoint sigPoint)
        {
            regionNumber = -1;

            if (this.IsDeviceOpened)
            {
                byte[] inputReport = new byte[this.InputReportByteLength];
                int bytesRead = 0;
                STHID.SecurityAttributes security = new STHID.SecurityAttributes();
                security.NLength = Marshal.SizeOf(security);
                STHID.Overlapped overlapped = new STHID.Overlapped();
                overlapped.HEvent = STHID.CreateEvent(ref security, 0, 0, null);

                STHID.ReadFile(this.DeviceReadHandle, ref inputReport[0], inputReport.Length, ref bytesRead, ref overlapped);
                if (STHID.WaitForSingleObject(overlapped.HEvent, CoordinatePacketTimeout) == STHID.WaitObject0)
                {
                    STSignaturePoint packetPoint = new STSignaturePoint();
                    packetPoint.X = BitConverter.ToUInt16(inputReport, 2);
                    packetPoint.Y = BitConverter.ToUInt16(inputReport, 4);
                    packetPoint.SwitchStatus = (STSignaturePoint.InputDeviceStatus)(inputReport[6] & 1);
                    regionNumber = inputReport[1];
                    sigPoint = packetPoint;
                }
                else
                {
                    STHID.CancelIo(this.DeviceReadHandle);
                }

                STHID.CloseHandle(new SafeFileHandle(new IntPtr(overlapped.HEvent), false));
            }
        }

        #endregion [ ------------------------------ ]

        #region [ Region Selected Listeners ]

        /// <summary>
        /// Starts listening for button selections on an opened device.
        /// </summary>
        public void AddButtonSelectedEventListener()
        {
            if (this.IsDeviceOpened)
            {
                this._isButtonListenerRunning = true;
                this.StartListener();
            }
        }

        /// <summary>
        /// Starts listening for container selections on an opened device.
        /// </summary>
        public void AddContainerSelectedEventListener()
        {
            if (this.IsDeviceOpened)
            {
                this._isContainerListenerRunning = true;
                this.StartListener();
            }
        }

        /// <summary>
        /// Stops listening for button selections.
        /// </summary>
        public void RemoveButtonSelectedEventListener()
        {
            this._isButtonListenerRunning = false;
            this.StopListener();
        }

        /// <summary>
        /// Stops listening for container selections.
        /// </summary>
        public void RemoveContainerSelectedEventListener()
        {
            this._isContainerListenerRunning = false;
            this.StopListener();
        }

        #endregion [ ------------------------------ ]

        #region [ Firmware / Calibration / Display ]

        /// <summary>
        /// Sends the file in SetDownloadFirmware reports (bytes 1 to 4 the file offset, low byte
        /// first, byte 5 the count of data bytes, then the data), then SetDownloadFirmwareComplete
        /// with the count of reports sent.
        /// </summary>
        /// <param name="filePathName">The full path to the firmware file.</param>
        public int DownloadFirmware(string filePathName)
        {
            int returnValue = -1;

            if (this.IsDeviceOpened)
            {
                if (File.Exists(filePathName))
                {
                    byte[] firmware = File.ReadAllBytes(filePathName);
                    int blockCount = (firmware.Length + FirmwareBlockLength - 1) / FirmwareBlockLength;

                    returnValue = 0;
                    for (int blockCounter = 0; blockCounter < blockCount && returnValue == 0; blockCounter++)
                    {
                        int offset = blockCounter * FirmwareBlockLength;
                        int count = Math.Min(FirmwareBlockLength, firmware.Length - offset);
                        byte[] firmwareBlock = CreateFeatureReport(STHID.FeatureReportID.SetDownloadFirmware);
                        BitConverter.GetBytes(offset).CopyTo(firmwareBlock, 1);
                        firmwareBlock[5] = (byte)count;
                        Array.Copy(firmware, offset, firmwareBlock, 6, count);

                        returnValue = STHID.SetFeatureReport(firmwareBlock, this);
                        if (returnValue == 0 && this.DownloadStatusEvent != null)
                        {
                            this.DownloadStatusEvent(this, new FirmwareDownloadStatusEventArgs((offset + count) * 100 / firmware.Length));
                        }
                    }

                    if (returnValue == 0)
                    {
                        byte[] downloadComplete = CreateFeatureReport(STHID.FeatureReportID.SetDownloadFirmwareComplete);
                        BitConverter.GetBytes((ushort)blockCount).CopyTo(downloadComplete, 1);
                        returnValue = STHID.SetFeatureReport(downloadComplete, this);
                    }
                }
                else
                {
                    returnValue = -5;
                }
            }
            else
            {
                returnValue = -10;
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the calibration state, byte 1 of the GetSetCalibration report.
        /// </summary>
        public int GetCalibrationState()
        {
            int returnValue = -1;

            if (this.IsDeviceOpened)
            {
                byte[] calibration = CreateFeatureReport(STHID.FeatureReportID.GetSetCalibration);
                if (STHID.GetFeatureReport(ref calibration, this) == 0)
                {
                    returnValue = calibration[1];
                }
            }
            else
            {
                returnValue = -10;
            }

            return returnValue;
        }

        /// <summary>
        /// Starts calibration by sending 1 in byte 1 of the GetSetCalibration report.
        /// </summary>
        public int StartCalibration()
        {
            int returnValue = -1;

            if (this.IsDeviceOpened)
            {
                byte[] calibration = CreateFeatureReport(STHID.FeatureReportID.GetSetCalibration);
                calibration[1] = 1;
                returnValue = STHID.SetFeatureReport(calibration, this);
            }
            else
            {
                returnValue = -10;
            }

            return returnValue;
        }

        /// <summary>
        /// Hands out the one display of the device, holding a slot for each of its regions.
        /// </summary>
        /// <param name="display">The current device display.</param>
        public void GetCurrentDisplay(ref ISTFamilyDeviceDisplay display)
        {
            if (this._currentDisplay == null)
            {
                this._currentDisplay = new STFamilyDeviceDisplay();
                this._currentDisplay.ConnectToDevice(this);
            }

            STFamilyRegion[] regions = this._currentDisplay.Regions;
            if (regions.Length < this.NumberOfRegions)
            {
                Array.Resize(ref regions, this.NumberOfRegions);
                for (int regionCounter = 0; regionCounter < regions.Length; regionCounter++)
                {
                    regions[regionCounter] = regions[regionCounter] ?? new STFamilyRegion();
                }

                this._currentDisplay.Regions = regions;
            }

            display = this._currentDisplay;
        }

        #endregion [ ------------------------------ ]

        #region [ Private Methods ]

        /// <summary>
        /// A report buffer with its ID in byte 0, as long as the FeatureReportLength of the same name.
        /// </summary>
        private static byte[] CreateFeatureReport(STHID.FeatureReportID reportID)
        {
            byte[] report = new byte[(int)Enum.Parse(typeof(STHID.FeatureReportLength), reportID.ToString())];
            report[0] = (byte)reportID;
            return report;
        }

        /// <summary>
        /// Reads packets while a listener runs and raises the event of the selected region's type.
        /// </summary>
        private void Listen()
        {
            while (this._isButtonListenerRunning || this._isContainerListenerRunning)
            {
                int regionNumber = -1;
                ISTSignaturePoint packetPoint = null;
                this.GetCoordinatePacket(ref regionNumber, ref packetPoint);

                STFamilyRegion[] regions = this._currentDisplay == null ? new STFamilyRegion[0] : this._currentDisplay.Regions;
                if (regionNumber > 0 && regionNumber <= regions.Length)
                {
                    EventHandler<RegionSelectedEventArgs> handler = null;
                    if (regions[regionNumber - 1].RegionType == STFamilyDeviceDisplay.RegionType.Button && this._isButtonListenerRunning)
                    {
                        handler = this.ButtonEvent;
                    }
                    else if (regions[regionNumber - 1].RegionType == STFamilyDeviceDisplay.RegionType.Container && this._isContainerListenerRunning)
                    {
                        handler = this.ContainerEvent;
                    }

                    if (handler != null)
                    {
                        handler(this, new RegionSelectedEventArgs(regionNumber));
                    }
                }
            }
        }

        private void ReleaseHandles()
        {
            this.DeviceReadHandle.Close();
            this.DeviceReadHandle = new SafeFileHandle(new IntPtr(STHID.InvalidHandleValue), false);
            this.DeviceWriteHandle.Close();
            this.DeviceWriteHandle = new SafeFileHandle(new IntPtr(STHID.InvalidHandleValue), false);
        }

        private int SendRunMode(RunMode selectedRunMode)
        {
            byte[] runMode = CreateFeatureReport(STHID.FeatureReportID.SetRunMode);
            runMode[1] = (byte)selectedRunMode;
            return STHID.SetFeatureReport(runMode, this);
        }

        /// <summary>
        /// Starts the one thread that serves both listeners, unless it runs already.
        /// </summary>
        private void StartListener()
        {
            if (this._listenerThread == null)
            {
                this._listenerThread = new Thread(this.Listen);
                this._listenerThread.IsBackground = true;
                this._listenerThread.Start();
            }
        }

        /// <summary>
        /// Waits for the listener thread to end once no listener runs.
        /// </summary>
        private void StopListener()
        {
            if (this._listenerThread != null && !this._isButtonListenerRunning && !this._isContainerListenerRunning)
            {
                this._listenerThread.Join();
                this._listenerThread = null;
            }
        }

        #endregion [ ------------------------------ ]

        #region [ Nested Types ]

        /// <summary>
        /// The run modes sent in the SetRunMode report.
        /// </summary>
        [ComVisible(false)]
        public enum RunMode
        {
            /// <summary>
            /// The device sends no input reports.
            /// </summary>
            Idle = 0x00,

            /// <summary>
            /// The device sends a coordinate packet for each pen position.
            /// </summary>
            Coordinate = 0x01
        }

        /// <summary>
        /// Information about a firmware download in progress.
        /// </summary>
        public class FirmwareDownloadStatusEventArgs : EventArgs
        {
            internal FirmwareDownloadStatusEventArgs(int percentComplete)
            {
                this.PercentComplete = percentComplete;
            }

            /// <summary>
            /// The share of the firmware file sent so far, from 0 to 100.
            /// </summary>
            public int PercentComplete { get; private set; }
        }

        /// <summary>
        /// Information about a region that the pen selected.
        /// </summary>
        public class RegionSelectedEventArgs : EventArgs
        {
            internal RegionSelectedEventArgs(int regionNumber)
            {
                this.RegionNumber = regionNumber;
            }

            /// <summary>
            /// The number of the selected region.
            /// </summary>
            public int RegionNumber { get; private set; }
        }

        #endregion [ ------------------------------ ]
    }
}
