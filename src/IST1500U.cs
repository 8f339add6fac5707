#region [ Revision History ]
// New file.  Previous version 2.1.0.139. First version 2.2.0.148.
#endregion [ ------------------------------------------------------------------ ]
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Interface provided to support extended commands for the ST1500U
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IST1500U
    {
        /// <summary>
        /// Device Name
        /// </summary>
        /// 
        string DeviceName
        {
            get;
        }

        /// <summary>
        /// Product ID
        /// </summary>
        /// 
        int ProductID
        {
            get;
        }

        /// <summary>
        /// USB Vendor ID
        /// </summary>
        /// 
        int VendorID
        {
            get;
        }

        /// <summary>
        /// Turns the backlight off
        /// </summary>
        /// <returns>
        /// ZERO Means this command was successfully executed. NEGATIVE number means this command was NOT successfully executed.
        /// </returns>
        int TurnBacklightOff();
    }
}
