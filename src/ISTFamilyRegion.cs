using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Represents the STFamilyRegion object for COM
    /// </summary>
    /// <completionlist cref="Obvodex.STFamily.STFamilyRegion" />
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyRegion
    {
    }

    /// <summary>
    /// Represents the STFamilyButtonRegion object for COM
    /// </summary>
    /// <completionlist cref="Obvodex.STFamily.STFamilyButtonRegion" />
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyButtonRegion
    {
    }

    /// <summary>
    /// Represents the STFamilyContainerRegion object for COM
    /// </summary>
    /// <completionlist cref="Obvodex.STFamily.STFamilyContainerRegion" />
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyContainerRegion
    {
    }

    /// <summary>
    /// Represents the STFamilyLineRegion object for COM
    /// </summary>
    /// <completionlist cref="Obvodex.STFamily.STFamilyLineRegion" />
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISTFamilyLineRegion
    {
    }
}
