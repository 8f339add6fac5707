#region [ Revision History ]
// New file.  Previous version 2.1.0.139. First version 2.2.0.148.
#endregion [ ------------------------------------------------------------------ ]
using System.ComponentModel;
using System.Resources;
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    #region [ Public Interface ]

    /// <summary>
    /// Represents the STFamilyDevices Manager object for COM
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyDevicesManager
    {
        #region [ GetNumberOfSTFamilyDevices ]
        /// <summary>
        /// Number of devices.
        /// </summary>
        /// <returns>
        /// A count of devices able to be used with the system.
        /// </returns>
        /// <seealso cref="Obvodex.STFamily.ISTFamilyDevicesManager.GetSTFamilyDevice"/>
        int GetNumberOfSTFamilyDevices();
        #endregion [ ------------------------------ ]

        #region [ GetSTFamilyDevice ]
        /// <summary>
        /// Get a object representing a device instance.
        /// </summary>
        /// <param name="deviceNumber">An int32 value represent the device number.
        /// A device number can range from zero the number of devices found.</param>
        /// <param name="dev">An object reference that represents the device instance 
        /// that maps to deviceNumber.</param>
        /// <seealso cref="Obvodex.STFamily.ISTFamilyDevicesManager.GetNumberOfSTFamilyDevices"/>
        void GetSTFamilyDevice(int deviceNumber, ref ISTFamilyDevice dev);
        #endregion [ ------------------------------ ]
    }

    #endregion [ ------------------------------ ]
}
