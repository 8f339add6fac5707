using System;
using System.Resources;
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    #region [ Public Interface ]

    /// <summary>
    /// Represents a STFamily device for COM.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyDevice
    {
        /// <summary>
        /// The current run mode of the device.
        /// </summary>
        STFamilyDevice.RunMode CurrentRunMode
        {
            // Each interface here has the IUnknown layout only, so COM clients must bind to it
            // early through its vtable; IDispatch late binding is not available.
            get;
            set;
        }

        /// <summary>
        /// The instance number of the device.
        /// </summary>
        int DeviceInstance
        {
            get;
        }

        /// <summary>
        /// Device Name
        /// </summary>
        string DeviceName
        {
            get;
        }

        /// <summary>
        /// Version number of the device.
        /// </summary>
        int DeviceVersionNumber
        {
            get;
        }

        /// <summary>
        /// Whether the device is opened.
        /// </summary>
        bool IsDeviceOpened
        {
            get;
        }

        /// <summary>
        /// Represents the count of registrations for button selected events.
        /// </summary>
        int IsRegisteredForButtonSelectedEvent
        {
            get;
        }

        /// <summary>
        /// Represents the count of active listener for button selected events.
        /// </summary>
        /// 
        /// <returns>
        /// A count of active listener for button selected events.
        /// </returns>
        /// <remarks>
        /// Most object become registered for an event when the given event/s 
        /// are fired first.  This method allows you to check the status of the
        /// event listener if you have some code that needs to be registered
        /// as soon as you get it.  If there are no listeners then you can add
        /// the listener easily using AddButtonSelectedEventListener.
        /// </remarks>
        /// <seealso cref="Obvodex.STFamily.ISTFamilyDevice.AddButtonSelectedEventListener"/>
        int IsRegisteredForButtonSelectedListener
        {
            get;
        }

        /// <summary>
        /// Represents the count of registrations for the container selected event.
        /// </summary>
        int IsRegisteredForContainerSelectedEvent
        {
            get;
        }

        /// <summary>
        /// Represents the count of active listener for the container selected event.
        /// </summary>
        /// 
        /// <returns>
        /// A count of active listener for the container selected event.
        /// </returns>
        /// <remarks>
        /// Most objects become registered for an event when the given event/s 
        /// are fired first.  This method allows you to check the status of the
        /// event listener if you have some code that needs to be registered
        /// as soon as you get it.  If there are no listeners then you can add
        /// the listener easily using AddContainerSelectedEventListener.
        /// </remarks>
        /// <seealso cref="Obvodex.STFamily.ISTFamilyDevice.AddContainerSelectedEventListener"/>
        int IsRegisteredForContainerSelectedListener
        {
            get;
        }

        /// <summary>
        /// Kernel version of the device.
        /// </summary>
        string KernalVersion
        {
            get;
        }

        /// <summary>
        /// Product ID
        /// </summary>
        int ProductID
        {
            get;
        }

        /// <summary>
        /// USB Vendor ID
        /// </summary>
        int VendorID
        {
            get;
        }

        /// <summary>
        /// Adds a listener for button selected events.
        /// </summary>
        void AddButtonSelectedEventListener();

        /// <summary>
        /// Adds a listener for container selected events.
        /// </summary>
        void AddContainerSelectedEventListener();

        /// <summary>
        /// Closes the device.
        /// </summary>
        int Close();

        /// <summary>
        /// Downloads firmware to the device.
        /// </summary>
        /// <param name="filePathName">The full path to the firmware file.</param>
        int DownloadFirmware(string filePathName);

        /// <summary>
        /// Gets the calibration state of the device.
        /// </summary>
        int GetCalibrationState();

        /// <summary>
        /// Gets a coordinate packet from the device.
        /// </summary>
        /// <param name="regionNumber">The region the point belongs to.</param>
        /// <param name="sigPoint">The signature point read.</param>
        void GetCoordinatePacket(ref int regionNumber, ref ISTSignaturePoint sigPoint);

        /// <summary>
        /// Gets the current display of the device.
        /// </summary>
        /// <param name="display">The current device display.</param>
        void GetCurrentDisplay(ref ISTFamilyDeviceDisplay display);

        /// <summary>
        /// Opens the device.
        /// </summary>
        int Open();

        /// <summary>
        /// Removes the listener for button selected events.
        /// </summary>
        void RemoveButtonSelectedEventListener();

        /// <summary>
        /// Removes the listener for container selected events.
        /// </summary>
        void RemoveContainerSelectedEventListener();

        /// <summary>
        /// Starts calibration of the device.
        /// </summary>
        int StartCalibration();

        /// <summary>
        /// Starts reading from the device.
        /// </summary>
        int StartReading();

        /// <summary>
        /// Starts reading from the device in the given run mode.
        /// </summary>
        /// <param name="selectedRunMode">The run mode to read in.</param>
        int StartReading(STFamilyDevice.RunMode selectedRunMode);

        /// <summary>
        /// Stops reading from the device.
        /// </summary>
        int StopReading();

        /// <summary>
        /// Stops reading from the device in the given run mode.
        /// </summary>
        /// <param name="selectedRunMode">The run mode to stop.</param>
        int StopReading(STFamilyDevice.RunMode selectedRunMode);
    }

    #endregion [ ------------------------------ ]
}
