#region [ Revision History ]
// New file.  Previous version 2.1.0.139. First version 2.2.0.148.
#endregion [ ------------------------------------------------------------------ ]
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    #region [ Public Delegates / EventArgs / Interfaces ]
    /// <summary>
    /// The event handler delegate for the button selected event on a STFamilyDevice.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IButtonEvent
    {
        /// <summary>
        /// Represents the delegate for the button event on a STFamilyDevice.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">An object containing information about the event.</param>
        void ButtonEvent(object sender, STFamilyDevice.RegionSelectedEventArgs e);
    }

    /// <summary>
    /// The event handler delegate for the container selected event on a STFamilyDevice.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IContainerEvent
    {
        /// <summary>
        /// Represents the delegate for the container event on a STFamilyDevice.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">An object containing information the event.</param>
        void ContainerEvent(object sender, STFamilyDevice.RegionSelectedEventArgs e);
    }

    /// <summary>
    /// Represents the delegate for the firmware download status event on a STFamilyDevice. 2.2.5.150
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDownloadStatusEvent
    {
        /// <summary>
        /// Represents the delegate for the firmware download status event on a STFamilyDevice.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">An object containing information about the event.</param>
        void DownloadStatusEvent(object sender, STFamilyDevice.FirmwareDownloadStatusEventArgs e);
    }

    #endregion [ ------------ ]
}
