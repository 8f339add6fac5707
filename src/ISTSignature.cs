#region [ Revision History ]
// New file.  Previous version 2.1.0.139. First version 2.2.3.151.
#endregion [ ------------------------------------------------------------------ ]
using System;
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Represents the STSignature object for COM
    /// </summary>
    /// <completionlist cref="Obvodex.STFamily.STSignature" />
    [Guid("5C099D3A-C60F-4dcb-9DA7-A8F00BD4D56D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ISTSignature
    {
    }

    /// <summary>
    /// Represents the STSignaturePoint object for COM
    /// </summary>
    /// <completionlist cref="Obvodex.STFamily.STSignaturePoint" />
    [Guid("CB13AD4A-820A-415c-9909-868A14597235")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTSignaturePoint
    {

    }
}
