#region [ Revision History ]
// New file.  Previous version 2.1.0.139. First version 2.2.0.148.
#endregion [ ------------------------------------------------------------------ ]
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Represents the display of a STFamily device.
    /// </summary>
    /// <include file='STFamilyDeviceDoc.xml' path='doc/members/member[@name="ISTFamilyDeviceDisplay"]/*' />
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyDeviceDisplay
    {
        /// <summary>
        /// Clears the device display.
        /// </summary>
        /// <include file='STFamilyDeviceDoc.xml' path='doc/members/member[@name="M:Obvodex.STFamily.ISTFamilyDeviceDisplay.ClearDisplay"]/summary/*' />
        /// <result type="int">
        /// <include file='STFamilyDeviceDoc.xml' path='doc/members/member[@name="M:Obvodex.STFamily.ISTFamilyDeviceDisplay.ClearDisplay"]/result/*' />
        /// </result>
        /// <example>
        /// <include file='STFamilyDeviceDoc.xml' path='doc/members/member[@name="M:Obvodex.STFamily.ISTFamilyDeviceDisplay.ClearDisplay"]/example/*' />
        /// </example>
        /// <seealso href="b0cbfa3b-2bf8-4ea5-983e-fe92212ef6a5.htm">Graffiti on the device display</seealso>
        /// <seealso href="Overview_ContainerGraffiti.htm">Using Containers</seealso>
        int ClearDisplay();
    }
}
