/*
 * Enumerates the HID interfaces present on the machine through SetupAPI, opens each one briefly to
 * read its vendor/product attributes and report capabilities, and returns those whose vendor and
 * product appear in _deviceTypes and whose usage passes a filter. A returned STFamilyDevice then
 * carries the path and handles used by the other helpers. GetWriteHandle must succeed before
 * GetFeatureReport or SetFeatureReport, because both send on DeviceWriteHandle. GetReadHandle
 * opens a separate overlapped handle for reads. RegisterForDeviceNotification subscribes a window
 * to HID arrival and removal messages. The nested types mirror the Win32 structures these calls
 * marshal.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;
#pragma warning disable 169, 618

namespace Obvodex.STFamily
{
    /// <summary>
    /// Every member is static, and the only static field is _deviceTypes, which nothing here
    /// writes. Any state between calls therefore lives on the STFamilyDevice objects passed in.
    /// </summary>
    internal static class STHID
    {
        /// <summary>
        /// This has the same value as GenericWrite (0x40000000), but it goes into CreateFile's
        /// flags argument rather than the access mask. GetReadHandle passes it there, so I/O on the
        /// read handle is overlapped.
        /// </summary>
        internal const uint FileFlagOverlapped = 1073741824;

        internal const uint FileShareRead = 1;

        internal const uint FileShareWrite = 2;

        /// <summary>
        /// 2147483648 is 0x80000000, which is above int.MaxValue, so these access constants are
        /// uint. GenericRead | GenericWrite gives 0xC0000000.
        /// </summary>
        internal const uint GenericRead = 2147483648;

        internal const uint GenericWrite = 1073741824;

        internal const int InvalidHandleValue = -1;

        internal const short OpenExisting = 3;

        /// <summary>
        /// These are the wait-function results for "first handle signalled" and "timed out".
        /// </summary>
        internal const short WaitObject0 = 0;

        internal const int WaitTimeout = 258;

        /// <summary>
        /// DbtDeviceArrival (0x8000) and DbtDeviceRemoveComplete (0x8004) arrive as the wParam of a
        /// WindowsMessageDeviceChange (0x219) message.
        /// </summary>
        internal const int DbtDeviceArrival = 32768;

        internal const int DbtDeviceRemoveComplete = 32772;

        internal const int DbtDeviceTypeDeviceInterface = 5;

        internal const int DbtDeviceTypeHandle = 6;

        internal const int DeviceNotifyAllInterfaceClasses = 4;

        internal const int DeviceNotifyServiceHandle = 1;

        /// <summary>
        /// Passed as Flags to RegisterDeviceNotification, it marks hRecipient as a window handle,
        /// so notifications arrive as window messages.
        /// </summary>
        internal const int DeviceNotifyWindowHandle = 0;

        internal const int WindowsMessageDeviceChange = 0x219;

        /// <summary>
        /// OR-ed with DigcfPresent in GetAttachedSTFamilyDevices: 16 | 2 = 18. This lists device
        /// interfaces only for devices currently present.
        /// </summary>
        internal const short DigcfDeviceInterface = 16;

        internal const short DigcfPresent = 2;

        /// <summary>
        /// Each row holds the vendor ID and product ID as decimal strings, then a model name, then
        /// "True"/"False" for backlight support. Each string is parsed on every comparison. 6395 is
        /// 0x18FB, the vendor tested in GetCapabilities, and product "512" is 0x200, which the
        /// result loop turns into an ST1500U.
        /// </summary>
        private static string[,] _deviceTypes =
            {
                { "6395", "512", "ST1500U", "False" },
                { "6395", "513", "ST1550U", "True" },
                { "6395", "384", "ST32000", "False" },
                { "6395", "514", "ST1525U", "False" },
                { "6395", "515", "ST1450U", "False" },
                { "6395", "516", "ST1400U", "False" },
                { "6395", "385", "SM2600", "False" },
                { "6395", "517", "ST1425", "False" },
                { "6395", "448", "ST1501", "False" },
                { "6395", "386", "SM700", "False" },
                { "6395", "450", "ST1501-PYJ", "False" },
                { "6395", "451", "ST1501B-PYJ", "True" },
                { "6395", "449", "ST1526", "True" }
            };

        /// <summary>
        /// The HidD_* functions receive the device handle either as a SafeFileHandle or as a raw
        /// int. The int forms need the numeric handle value from the caller.
        /// </summary>
        [DllImport("hid.dll", EntryPoint = "HidD_FlushQueue")]
        internal static extern bool HidD_FlushQueue(SafeFileHandle HidDeviceObject);

        [DllImport("hid.dll", EntryPoint = "HidD_FreePreparsedData")]
        internal static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        [DllImport("hid.dll", EntryPoint = "HidD_GetAttributes")]
        internal static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HiddAttributes Attributes);

        /// <summary>
        /// Callers pass ref report[0], so the native side sees the array from its first byte
        /// onward, and ReportBufferLength tells it how many bytes it may use.
        /// </summary>
        [DllImport("hid.dll", EntryPoint = "HidD_GetFeature")]
        internal static extern bool HidD_GetFeature(
            SafeFileHandle HidDeviceObject,
            ref byte lpReportBuffer,
            int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetHidGuid")]
        internal static extern void HidD_GetHidGuid(ref Guid HidGuid);

        [DllImport("hid.dll", EntryPoint = "HidD_GetInputReport")]
        internal static extern bool HidD_GetInputReport(
            int HidDeviceObject,
            ref byte lpReportBuffer,
            int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_GetNumInputBuffers")]
        internal static extern bool HidD_GetNumInputBuffers(int HidDeviceObject, ref int NumberBuffers);

        [DllImport("hid.dll", EntryPoint = "HidD_GetPreparsedData")]
        internal static extern bool HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, ref IntPtr PreparsedData);

        [DllImport("hid.dll", EntryPoint = "HidD_SetFeature")]
        internal static extern bool HidD_SetFeature(
            SafeFileHandle HidDeviceObject,
            ref byte lpReportBuffer,
            int ReportBufferLength);

        [DllImport("hid.dll", EntryPoint = "HidD_SetNumInputBuffers")]
        internal static extern bool HidD_SetNumInputBuffers(int HidDeviceObject, int NumberBuffers);

        [DllImport("hid.dll", EntryPoint = "HidD_SetOutputReport")]
        internal static extern bool HidD_SetOutputReport(
            int HidDeviceObject,
            ref byte lpReportBuffer,
            int ReportBufferLength);

        /// <summary>
        /// This returns an NTSTATUS. Success codes have the top bit clear and errors have it set,
        /// so as an int a failure is negative; GetCapabilities relies on this.
        /// </summary>
        [DllImport("hid.dll", EntryPoint = "HidP_GetCaps")]
        internal static extern int HidP_GetCaps(IntPtr PreparsedData, ref HidpCapabilities Capabilities);

        [DllImport("hid.dll", EntryPoint = "HidP_GetValueCaps")]
        internal static extern int HidP_GetValueCaps(
            short ReportType,
            ref HIDP_VALUE_CAPS[] ValueCaps,
            ref short ValueCapsLength,
            IntPtr PreparsedData);

        [DllImport("kernel32.dll", EntryPoint = "CancelIo")]
        internal static extern int CancelIo(SafeFileHandle hFile);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        internal static extern int CloseHandle(SafeFileHandle hObject);

        [DllImport("kernel32.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Auto)]
        internal static extern int CreateEvent(
            ref SecurityAttributes SecurityAttributes,
            int bManualReset,
            int bInitialState,
            string lpName);

        [DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto)]
        internal static extern SafeFileHandle CreateFile(
            string lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            ref SecurityAttributes lpSecurityAttributes,
            int dwCreationDisposition,
            uint dwFlagsAndAttributes,
            int hTemplateFile);

        /// <summary>
        /// SetLastError lets a caller read the failure code with Marshal.GetLastWin32Error. The
        /// other kernel32 imports here do not request it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetOverlappedResult", SetLastError = true)]
        internal static extern bool GetOverlappedResult(
            SafeFileHandle hFile,
            IntPtr lpOverlapped,
            ref int lpNumberOfBytesTransferred,
            bool bWait);

        [DllImport("kernel32.dll", EntryPoint = "ReadFile")]
        internal static extern int ReadFile(
            SafeFileHandle hFile,
            ref byte lpBuffer,
            int nNumberOfBytesToRead,
            ref int lpNumberOfBytesRead,
            ref Overlapped lpOverlapped);

        /// <summary>
        /// The handle array is passed as a raw pointer, so callers must be compiled unsafe and keep
        /// the array fixed during the wait.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitForMultipleObjects")]
        internal static extern unsafe int WaitForMultipleObjects(
            int nCount,
            IntPtr* lpHandles,
            bool bWaitAll,
            int dwMilliseconds);

        [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject")]
        internal static extern int WaitForSingleObject(int hHandle, int dwMilliseconds);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile")]
        internal static extern int WriteFile(
            int hFile,
            ref byte lpBuffer,
            int nNumberOfBytesToWrite,
            ref int lpNumberOfBytesWritten,
            int lpOverlapped);

        /// <summary>
        /// Returns IntPtr.Zero on failure. RegisterForDeviceNotification tests for this before
        /// storing the handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotification", CharSet = CharSet.Auto)]
        internal static extern IntPtr RegisterDeviceNotification(
            IntPtr hRecipient,
            IntPtr NotificationFilter,
            int Flags);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiCreateDeviceInfoList")]
        internal static extern int SetupDiCreateDeviceInfoList(ref Guid ClassGuid, int hwndParent);

        [DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification")]
        internal static extern bool UnregisterDeviceNotification(IntPtr Handle);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList")]
        internal static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        /// <summary>
        /// Returns nonzero while MemberIndex names an existing interface. A zero return, including
        /// the end of the list, stops the enumeration loop.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces")]
        internal static extern int SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            int DeviceInfoData,
            ref Guid InterfaceClassGuid,
            int MemberIndex,
            ref SPDeviceInterfaceData DeviceInterfaceData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Auto)]
        internal static extern IntPtr SetupDiGetClassDevs(
            ref Guid ClassGuid,
            string Enumerator,
            int hwndParent,
            int Flags);

        /// <summary>
        /// This is used in two steps: first with a null buffer and size 0 to learn RequiredSize,
        /// then with a buffer of that size to receive the path.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetail", CharSet = CharSet.Auto)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref SPDeviceInterfaceData DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            int DeviceInterfaceDetailDataSize,
            ref int RequiredSize,
            IntPtr DeviceInfoData);

        /// <summary>
        /// Fills VendorID, ProductID and DeviceVersionNumber on device from HidD_GetAttributes.
        /// Returns 0 on success and -1 on failure, in which case device is left unchanged.
        /// </summary>
        private static int GetAttributes(SafeFileHandle hidHandle, ref STFamilyDevice device)
        {
            int intReturn = -1;
            bool boolResult;

            HiddAttributes attributes;

            attributes = new HiddAttributes();
            // HidD_GetAttributes needs Size set to the structure size. For HiddAttributes that is
            // 12: one int plus three shorts is 10 bytes, padded to a 4-byte boundary.
            attributes.Size = Marshal.SizeOf(attributes);

            boolResult = HidD_GetAttributes(hidHandle, ref attributes);

            if (boolResult)
            {
                device.VendorID = attributes.VendorID;
                device.ProductID = attributes.ProductID;
                device.DeviceVersionNumber = attributes.VersionNumber;

                intReturn = 0;
            }

            return intReturn;
        }

        /// <summary>
        /// Copies usage, usage page, counts and input report length from HidP_GetCaps onto device.
        /// For vendor 0x18FB it also queries value capabilities for each report type that has any.
        /// Returns the HidP_GetCaps status when that status is non-negative, otherwise -1.
        /// </summary>
        private static int GetCapabilities(SafeFileHandle hidHandle, ref STFamilyDevice device)
        {
            int intReturn = -1;
            var HidPreparsedData = IntPtr.Zero;
            // The preparsed data is needed by every HidP call below, and is freed before the
            // return. The result of this call is not checked.
            HidD_GetPreparsedData(hidHandle, ref HidPreparsedData);

            var capabilities = new HidpCapabilities();
            // The NTSTATUS is kept as the return value, so on success the caller receives the
            // positive status code rather than 0.
            intReturn = HidP_GetCaps(HidPreparsedData, ref capabilities);

            if (intReturn > -1)
            {
                device.Usage = capabilities.Usage;
                device.UsagePage = capabilities.UsagePage;
                device.NumberFeatureButtonCaps = capabilities.NumberFeatureButtonCaps;
                device.NumberFeatureDataIndices = capabilities.NumberFeatureDataIndices;
                device.NumberInputButtonCaps = capabilities.NumberInputButtonCaps;
                device.NumberInputDataIndices = capabilities.NumberInputDataIndices;
                device.NumberLinkCollectionNodes = capabilities.NumberLinkCollectionNodes;
                device.NumberOutputButtonCaps = capabilities.NumberOutputButtonCaps;
                device.NumberOutputDataIndices = capabilities.NumberOutputDataIndices;
                device.InputReportByteLength = capabilities.InputReportByteLength;

                HIDP_VALUE_CAPS[] featureValueCaps;
                HIDP_VALUE_CAPS[] inputValueCaps;
                HIDP_VALUE_CAPS[] outputValueCaps;

                int featureResult;
                int inputResult;
                int outputResult;

                featureResult = -1;
                inputResult = -1;
                outputResult = -1;

                // VendorID must already be set, so GetAttributes has to run first. With the order
                // used in the enumeration loop, value caps are only queried for vendor 0x18FB.
                if (device.VendorID == 0x18FB)
                {
                    if (capabilities.NumberFeatureValueCaps > 0)
                    {
                        featureValueCaps = new HIDP_VALUE_CAPS[capabilities.NumberFeatureValueCaps];
                        short count = 0;
                        featureResult = HidP_GetValueCaps(
                            (short)ReportType.HidpFeature,
                            ref featureValueCaps,
                            ref count,
                            HidPreparsedData);
                        // The status is reduced to 1 for a non-negative result and 2 for a
                        // failure. The starting -1 remains when the device reports no feature
                        // value caps.
                        if (featureResult > -1) { featureResult = 1; }
                        else { featureResult = 2; }
                    }

                    if (capabilities.NumberInputValueCaps > 0)
                    {
                        inputValueCaps = new HIDP_VALUE_CAPS[capabilities.NumberInputValueCaps];

                        short count;

                        count = 0;
                        inputResult = HidP_GetValueCaps(
                            (short)ReportType.HidpInput,
                            ref inputValueCaps,
                            ref count,
                            HidPreparsedData);
                        if (inputResult > -1)
                        {
                            inputResult = 1;
                        }
                        else
                        {
                            inputResult = 2;
                        }
                    }

                    if (capabilities.NumberOutputValueCaps > 0)
                    {
                        outputValueCaps = new HIDP_VALUE_CAPS[capabilities.NumberOutputValueCaps];
                        short count = 0;
                        outputResult = HidP_GetValueCaps(
                            (short)ReportType.HidpOutput,
                            ref outputValueCaps,
                            ref count,
                            HidPreparsedData);
                        if (outputResult > -1) { outputResult = 1; }
                        else { outputResult = 2; }
                    }
                }
            }
            else
            {
                intReturn = -1;

            }

            // This runs on both branches, so the preparsed data obtained above is freed before the
            // method returns.
            HidD_FreePreparsedData(HidPreparsedData);
            return intReturn;
        }

        /// <summary>
        /// Under code access security, this asserts the right to call unmanaged code, so callers up
        /// the stack are not checked for that permission.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static STFamilyDevice[] GetAttachedSTFamilyDevices()
        {
            // HidD_GetHidGuid supplies the interface class GUID of HID devices. It is used both to
            // build the device set and to enumerate interfaces within it.
            Guid HidGuid = Guid.Empty;
            HidD_GetHidGuid(ref HidGuid);

            IntPtr deviceInfoSet = SetupDiGetClassDevs(ref HidGuid, null, 0, DigcfPresent | DigcfDeviceInterface);

            SPDeviceInterfaceData deviceInterfaceData = new SPDeviceInterfaceData();
            int Result = 0, StructureSize = 0, index = 0;
            SPDeviceInterfaceDetailData deviceInterfaceDetailData = new SPDeviceInterfaceDetailData();
            IntPtr buffer = IntPtr.Zero;
            IntPtr buffer2 = IntPtr.Zero;
            IntPtr devicePathName = IntPtr.Zero;
            ArrayList devices = new ArrayList();
            SPDeviceInfoData deviceData = new SPDeviceInfoData();
            STFamilyDevice device;
            SecurityAttributes attributes = new SecurityAttributes();

            // The security attributes give a null descriptor and make the handles inheritable.
            // NLength comes to 12, three ints.
            attributes.BInheritHandle = Convert.ToInt32(true);
            attributes.LpSecurityDescriptor = 0;
            attributes.NLength = Marshal.SizeOf(attributes);
            SafeFileHandle deviceHandle;
            int i;
            // Each pass handles one interface index (0, 1, 2, ...) until
            // SetupDiEnumDeviceInterfaces reports none at that index.
            for (; ; )
            {
                // The native call checks CBSize on every call, so it is set before each
                // enumeration.
                deviceInterfaceData.CBSize = Marshal.SizeOf(deviceInterfaceData);
                Result = SetupDiEnumDeviceInterfaces(
                    deviceInfoSet,
                    0,
                    ref HidGuid,
                    index,
                    ref deviceInterfaceData);

                if (Result == 0)
                {
                    break;
                }
                else
                {
                    // Sizing call: only StructureSize is wanted here, so the return value is
                    // ignored.
                    SetupDiGetDeviceInterfaceDetail(
                    deviceInfoSet,
                    ref deviceInterfaceData,
                    IntPtr.Zero,
                    0,
                    ref StructureSize,
                    IntPtr.Zero);
                    deviceInterfaceDetailData.CBSize = Marshal.SizeOf(deviceInterfaceDetailData);
                    buffer = Marshal.AllocHGlobal(StructureSize);
                    // This sets cbSize at the start of the raw detail buffer to one int plus one
                    // character, matching the native structure's header size: 4 + 2 = 6 with
                    // Unicode characters, 5 with ANSI. The native call checks this value.
                    Marshal.WriteInt32(buffer, 4 + Marshal.SystemDefaultCharSize);
                    deviceData.CBSize = Marshal.SizeOf(deviceData);
                    // A separate unmanaged SPDeviceInfoData with CBSize set receives the device's
                    // instance handle during the second detail call.
                    buffer2 = Marshal.AllocHGlobal(Marshal.SizeOf(deviceData));
                    Marshal.StructureToPtr(deviceData, buffer2, true);
                    SetupDiGetDeviceInterfaceDetail(
                        deviceInfoSet,
                        ref deviceInterfaceData,
                        buffer,
                        StructureSize,
                        ref StructureSize,
                        buffer2);
                    // The path string begins right after the 4-byte cbSize in the detail buffer.
                    devicePathName = new IntPtr(buffer.ToInt64() + 4);


                    device = new STFamilyDevice();
                    device.DevicePathName = Marshal.PtrToStringAuto(devicePathName);
                    // Both unmanaged buffers are read into managed values before being freed,
                    // because the path and DeviceInstance must be copied out first.
                    deviceData = (SPDeviceInfoData)Marshal.PtrToStructure(buffer2, typeof(SPDeviceInfoData));
                    Marshal.FreeHGlobal(buffer2);
                    device.DeviceInstance = deviceData.DeviceInstance;
                    Marshal.FreeHGlobal(buffer);
                    // Desired access 0 opens the device for querying only, which is enough for
                    // HidD_GetAttributes and HidD_GetPreparsedData without needing read or write
                    // rights.
                    deviceHandle = CreateFile(
                        device.DevicePathName,
                        0,
                        STHID.FileShareRead | STHID.FileShareWrite,
                        ref attributes,
                        STHID.OpenExisting,
                        0,
                        0);
                    if (!deviceHandle.IsInvalid)
                    {
                        // Both return codes are ignored. If either call fails, the fields it would
                        // set keep their defaults, such as VendorID 0, which matches no table row.
                        GetAttributes(deviceHandle, ref device);
                        GetCapabilities(deviceHandle, ref device);
                        deviceHandle.Close();
                        // The first handle is closed, then the path is opened again with share
                        // mode 0. The handle in deviceHandle is closed below in either case.
                        deviceHandle =
                            CreateFile(
                                device.DevicePathName,
                                0,
                                0,
                                ref attributes,
                                OpenExisting,
                                0,
                                0);
                    }

                    deviceHandle.Close();
                    // The table has one row per vendor/product pair, so an interface is added at
                    // most once. One physical device that exposes several interfaces is tested
                    // once per interface.
                    for (i = 0; i < _deviceTypes.GetLength(0); i++)
                    {
                        if (device.VendorID == int.Parse(_deviceTypes[i, 0])
                            && device.ProductID == int.Parse(_deviceTypes[i, 1]))
                        {
                            // Only interfaces with usage page 0, or with usage page 13 and usage
                            // 0, are kept. Example: a matching 6395/512 interface with UsagePage
                            // 13 and Usage 2 is skipped.
                            if (device.UsagePage == 0 || (device.UsagePage == 13 && device.Usage == 0))
                            {
                                device.DeviceName = _deviceTypes[i, 2];
                                device.BacklightSupport = bool.Parse(_deviceTypes[i, 3]);
                                devices.Add(device);
                            }
                        }
                    }

                    // The index only advances after an interface was handled. A zero return from
                    // enumeration leaves the loop before this line.
                    index = index + 1;
                }
            }

            // The device set from SetupDiGetClassDevs is released once enumeration ends.
            SetupDiDestroyDeviceInfoList(deviceInfoSet);

            // Entries with product 0x200 are rebuilt as ST1500U objects with the listed fields
            // copied over. All other entries are returned as the same objects that were collected.
            STFamilyDevice[] detectedDevices = new STFamilyDevice[devices.Count];
            // The result array keeps the order of devices, so position j in the output is the j-th
            // accepted interface.
            for (int j = 0; j < devices.Count; j++)
            {
                // 0x200 is 512, the ST1500U row in _deviceTypes.
                if (((STFamilyDevice)devices[j]).VendorID == 0x18FB
                    && ((STFamilyDevice)devices[j]).ProductID == 0x200)
                {
                    var device1500U = new ST1500U();
                    device1500U.DevicePathName = ((STFamilyDevice)devices[j]).DevicePathName;
                    device1500U.DeviceInstance = ((STFamilyDevice)devices[j]).DeviceInstance;
                    device1500U.BacklightSupport = ((STFamilyDevice)devices[j]).BacklightSupport;
                    device1500U.DeviceVersionNumber = ((STFamilyDevice)devices[j]).DeviceVersionNumber;
                    device1500U.Usage = ((STFamilyDevice)devices[j]).Usage;
                    device1500U.UsagePage = ((STFamilyDevice)devices[j]).UsagePage;
                    device1500U.NumberFeatureButtonCaps = ((STFamilyDevice)devices[j]).NumberFeatureButtonCaps;
                    device1500U.NumberFeatureDataIndices = ((STFamilyDevice)devices[j]).NumberFeatureDataIndices;
                    device1500U.NumberInputButtonCaps = ((STFamilyDevice)devices[j]).NumberInputButtonCaps;
                    device1500U.NumberInputDataIndices = ((STFamilyDevice)devices[j]).NumberInputDataIndices;
                    device1500U.NumberLinkCollectionNodes = ((STFamilyDevice)devices[j]).NumberLinkCollectionNodes;
                    device1500U.NumberOutputButtonCaps = ((STFamilyDevice)devices[j]).NumberOutputButtonCaps;
                    device1500U.NumberOutputDataIndices = ((STFamilyDevice)devices[j]).NumberOutputDataIndices;
                    device1500U.InputReportByteLength = ((STFamilyDevice)devices[j]).InputReportByteLength;
                    detectedDevices[j] = device1500U;
                }
                else
                {
                    detectedDevices[j] = (STFamilyDevice)devices[j];
                }
            }


            return detectedDevices;
        }

        /// <summary>
        /// Reads a feature report into report through DeviceWriteHandle, so GetWriteHandle must
        /// have succeeded first. Returns 0 on success and -1 on failure. An empty array throws on
        /// report[0] before the native call.
        /// </summary>
        internal static int GetFeatureReport(ref byte[] report, STFamilyDevice device)
        {
            int intReturn = -1;
            bool boolResult = false;

            // The buffer is filled in place. Its length tells HidD_GetFeature how much data to
            // return, and report[0] carries the report ID being requested.
            boolResult = HidD_GetFeature(device.DeviceWriteHandle, ref report[0], report.Length);
            if (boolResult)
            {
                intReturn = 0;
            }

            return intReturn;
        }

        /// <summary>
        /// Opens the pad for overlapped reads with GenericRead | GenericWrite access. Stores the
        /// handle on device and returns 0 only if it is valid.
        /// </summary>
        internal static int GetReadHandle(STFamilyDevice device)
        {
            int intReturn = -1;

            SecurityAttributes security = new SecurityAttributes();

            security.BInheritHandle = Convert.ToInt32(true);
            security.LpSecurityDescriptor = 0;
            security.NLength = Marshal.SizeOf(security);

            device.DeviceReadHandle = CreateFile(
                device.DevicePathName,
                GenericRead | GenericWrite,
                FileShareRead | FileShareWrite,
                ref security,
                OpenExisting,
                FileFlagOverlapped,
                0);

            if (device.DeviceReadHandle != null && !device.DeviceReadHandle.IsInvalid)
            {
                intReturn = 0;
            }

            return intReturn;
        }

        /// <summary>
        /// Like GetReadHandle but without FileFlagOverlapped, so I/O on this handle is synchronous.
        /// Stores the handle in DeviceWriteHandle, which GetFeatureReport and SetFeatureReport use,
        /// and returns 0 only for a valid handle.
        /// </summary>
        internal static int GetWriteHandle(STFamilyDevice device)
        {
            int intReturn = -1;

            SecurityAttributes security = new SecurityAttributes();

            security.BInheritHandle = Convert.ToInt32(true);
            security.LpSecurityDescriptor = 0;
            security.NLength = Marshal.SizeOf(security);

            // The handle is assigned even when invalid, so after a failure DeviceWriteHandle holds
            // that invalid handle and the method returns -1.
            device.DeviceWriteHandle = CreateFile(
                device.DevicePathName,
                GenericRead | GenericWrite,
                FileShareRead | FileShareWrite,
                ref security,
                OpenExisting,
                0,
                0);

            if (device.DeviceWriteHandle != null && !device.DeviceWriteHandle.IsInvalid)
            {
                intReturn = 0;
            }

            return intReturn;
        }

        /// <summary>
        /// Registers formHandle to receive device-change messages for every HID interface, not only
        /// the given device. Stores the notification handle on device and returns 0 on success, -1
        /// on failure.
        /// </summary>
        internal static int RegisterForDeviceNotification(IntPtr formHandle, STFamilyDevice device)
        {
            int intReturn = -1;
            IntPtr deviceNotificationHandle = IntPtr.Zero;

            IntPtr deviceBroadcastHeader = IntPtr.Zero;

            DeviceBroadcastDeviceInterface deviceBroadcastDeviceInterface =
                new DeviceBroadcastDeviceInterface();

            Guid hidGuid = Guid.Empty;

            HidD_GetHidGuid(ref hidGuid);

            // Marshal.SizeOf gives 32 here: three ints (12), the Guid (16) and the short (2) make
            // 30, padded to a 4-byte boundary.
            deviceBroadcastDeviceInterface.DbccSize = Marshal.SizeOf(deviceBroadcastDeviceInterface);
            deviceBroadcastDeviceInterface.DbccDeviceType = DbtDeviceTypeDeviceInterface;
            deviceBroadcastDeviceInterface.DbccReserved = 0;
            deviceBroadcastDeviceInterface.DbccClassGuid = hidGuid;

            // The filter is copied to unmanaged memory because RegisterDeviceNotification takes it
            // as a raw pointer.
            deviceBroadcastHeader = Marshal.AllocHGlobal(deviceBroadcastDeviceInterface.DbccSize);
            Marshal.StructureToPtr(deviceBroadcastDeviceInterface, deviceBroadcastHeader, true);

            deviceNotificationHandle = RegisterDeviceNotification(
                formHandle,
                deviceBroadcastHeader,
                DeviceNotifyWindowHandle);

            // The filter buffer is freed right after the call returns, whether registration
            // succeeded or not.
            Marshal.FreeHGlobal(deviceBroadcastHeader);
            if (deviceNotificationHandle.ToInt32() != IntPtr.Zero.ToInt32())
            {
                device.DeviceNotificationHandle = deviceNotificationHandle;
                intReturn = 0;
            }

            return intReturn;
        }

        /// <summary>
        /// Sends report as a feature report on DeviceWriteHandle, with report[0] as the report ID.
        /// Returns 0 on success and -1 on failure. An empty array throws before the native call.
        /// </summary>
        internal static int SetFeatureReport(byte[] report, STFamilyDevice device)
        {
            int intReturn = -1;
            bool boolResult = false;

            boolResult = HidD_SetFeature(device.DeviceWriteHandle, ref report[0], report.Length);
            if (boolResult)
            {
                intReturn = 0;
            }

            return intReturn;
        }

        #region Nested type: DeviceBroadcastDeviceInterface

        /// <summary>
        /// This is the filter form of a device-interface broadcast. DbccName is a single short that
        /// only reserves the first character of the name, which is not used when filtering.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DeviceBroadcastDeviceInterface
        {
            public int DbccSize;
            public int DbccDeviceType;
            public int DbccReserved;
            public Guid DbccClassGuid;
            public short DbccName;
        }

        #endregion

        #region Nested type: DeviceBroadcastDeviceInterface1

        /// <summary>
        /// This is a fixed-size form of the same broadcast, with the class GUID as 16 raw bytes and
        /// room for a 255-character Unicode name inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class DeviceBroadcastDeviceInterface1
        {
            public int DbccSize;
            public int DbccDeviceType;
            public int DbccReserved;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            public byte[] DbccClassGuid;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public char[] DbccName;
        }

        #endregion

        #region Nested type: DeviceBroadcastHeader

        /// <summary>
        /// This is the common header shared by device broadcasts. DbchDeviceType says which fuller
        /// structure follows, for example DbtDeviceTypeDeviceInterface (5) or DbtDeviceTypeHandle
        /// (6).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DeviceBroadcastHeader
        {
            public int DbchSize;
            public int DbchDeviceType;
            public int DbchReserved;
        }

        #endregion

        #region Nested type: FeatureReport

        /// <summary>
        /// FeatureReport, InputReport and OutputReport have identical fields.
        /// </summary>
        internal struct FeatureReport
        {
            public byte ReportID;
            public short ByteCount;
            public short UsagePage;
            public short BitSize;
            public int HasNull;
        }

        #endregion

        #region Nested type: FeatureReportID

        /// <summary>
        /// Report IDs for feature reports. FeatureReportLength uses the same member names, so a
        /// request can look up its ID and its buffer length by the same name.
        /// </summary>
        internal enum FeatureReportID
        {
            SetRunMode = 10,

            GetSetFrequencyAmplitude = 20,

            GetVersionInfo = 22,

            SetDownloadFirmware = 25,

            GetSetErrorCorrectionTable = 26,

            SetDownloadFirmwareComplete = 29,

            GetSetModeFlagsGlassCornersTotalSamplesFilterFrequency = 41,

            GetDisplayInfo = 100,

            SetDisplayContent = 101,

            GetSetDisplaySettings = 102,

            GetRegionInformation = 110,

            GetRegionDefaults = 111,

            SetRegionInformation = 112,

            SetUpdateRegion = 113,

            SetDeleteRegion = 114,

            SetSaveRegionChanges = 115,

            GetSetCalibration = 130
        }

        #endregion

        #region Nested type: FeatureReportLength

        /// <summary>
        /// Buffer lengths paired by name with FeatureReportID.
        /// </summary>
        internal enum FeatureReportLength
        {
            SetRunMode = 2,

            GetSetFrequencyAmplitude = 4,

            GetVersionInfo = 9,

            SetDownloadFirmware = 134,

            /// <summary>
            /// 0x801 is 2049, the largest length in this enum.
            /// </summary>
            GetSetErrorCorrectionTable = 0x801,

            SetDownloadFirmwareComplete = 3,

            GetSetModeFlagsGlassCornersTotalSamplesFilterFrequency = 6,

            GetDisplayInfo = 10,

            SetDisplayContent = 2,

            GetSetDisplaySettings = 7,

            /// <summary>
            /// GetRegionInformation and GetRegionDefaults are given length 0 here.
            /// </summary>
            GetRegionInformation = 0,

            GetRegionDefaults = 0,

            SetRegionInformation = 41,

            SetUpdateRegion = 12,

            SetDeleteRegion = 2,

            SetSaveRegionChanges = 2,

            GetSetCalibration = 2
        }

        #endregion

        #region Nested type: HIDP_VALUE_CAPS

        /// <summary>
        /// With explicit layout, each field's offset is fixed, and a bool is forced to one byte
        /// with MarshalAs I1.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct HIDP_VALUE_CAPS
        {
            [FieldOffset(0)] public ushort UsagePage;

            [FieldOffset(2)] public byte ReportID;

            [FieldOffset(3), MarshalAs(UnmanagedType.I1)]
            public bool IsAlias;

            [FieldOffset(4)] public ushort BitField;

            [FieldOffset(6)] public ushort LinkCollection;

            [FieldOffset(8)] public ushort LinkUsage;

            [FieldOffset(10)] public ushort LinkUsagePage;

            [FieldOffset(12), MarshalAs(UnmanagedType.I1)]
            public bool IsRange;

            [FieldOffset(13), MarshalAs(UnmanagedType.I1)]
            public bool IsStringRange;

            [FieldOffset(14), MarshalAs(UnmanagedType.I1)]
            public bool IsDesignatorRange;

            [FieldOffset(15), MarshalAs(UnmanagedType.I1)]
            public bool IsAbsolute;

            [FieldOffset(16), MarshalAs(UnmanagedType.I1)]
            public bool HasNull;

            [FieldOffset(17)] public char Reserved;

            [FieldOffset(18)] public ushort BitSize;

            [FieldOffset(20)] public ushort ReportCount;

            [FieldOffset(22)] public ushort Reserved2a;

            [FieldOffset(24)] public ushort Reserved2b;

            [FieldOffset(26)] public ushort Reserved2c;

            [FieldOffset(28)] public ushort Reserved2d;

            [FieldOffset(30)] public ushort Reserved2e;

            [FieldOffset(32)] public ushort UnitsExp;

            [FieldOffset(34)] public ushort Units;

            [FieldOffset(36)] public short LogicalMin;

            [FieldOffset(38)] public short LogicalMax;

            [FieldOffset(40)] public short PhysicalMin;

            [FieldOffset(42)] public short PhysicalMax;

            /// <summary>
            /// Range and NotRange share offset 44, like a union. IsRange decides which view holds
            /// meaningful data. NotRange reuses the Range layout, so its UsageMin slot is the one
            /// holding the single usage.
            /// </summary>
            [FieldOffset(44)] public Range Range;

            [FieldOffset(44)] public Range NotRange;
        }

        #endregion

        #region Nested type: HiddAttributes

        /// <summary>
        /// Size must be set by the caller before HidD_GetAttributes, as GetAttributes does.
        /// VendorID and ProductID are shorts, so values above 0x7FFF would read as negative.
        /// </summary>
        internal struct HiddAttributes
        {
            public int Size;
            public short VendorID;
            public short ProductID;
            public short VersionNumber;
        }

        #endregion

        #region Nested type: HidpCapabilities

        /// <summary>
        /// Five shorts, 17 reserved shorts and ten counts make 32 shorts, or 64 bytes. The Reserved
        /// array only marshals correctly because of its ByValArray size.
        /// </summary>
        internal struct HidpCapabilities
        {
            public short Usage;
            public short UsagePage;
            public short InputReportByteLength;
            public short OutputReportByteLength;
            public short FeatureReportByteLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public short[] Reserved;

            public short NumberLinkCollectionNodes;
            public short NumberInputButtonCaps;
            public short NumberInputValueCaps;
            public short NumberInputDataIndices;
            public short NumberOutputButtonCaps;
            public short NumberOutputValueCaps;
            public short NumberOutputDataIndices;
            public short NumberFeatureButtonCaps;
            public short NumberFeatureValueCaps;
            public short NumberFeatureDataIndices;
        }

        #endregion

        #region Nested type: InputReport

        internal struct InputReport
        {
            public byte ReportID;
            public short ByteCount;
            public short UsagePage;
            public short BitSize;
            public int HasNull;
        }

        #endregion

        #region Nested type: OutputReport

        internal struct OutputReport
        {
            public byte ReportID;
            public short ByteCount;
            public short UsagePage;
            public short BitSize;
            public int HasNull;
        }

        #endregion

        #region Nested type: Overlapped

        /// <summary>
        /// All fields are int. HEvent holds the event handle that an overlapped ReadFile signals
        /// when it completes.
        /// </summary>
        internal struct Overlapped
        {
            public int Internal;
            public int InternalHigh;
            public int Offset;
            public int OffsetHigh;
            public int HEvent;
        }

        #endregion

        #region Nested type: Range

        internal struct Range
        {
            public ushort UsageMin;
            public ushort UsageMax;
            public ushort StringMin;
            public ushort StringMax;
            public ushort DesignatorMin;
            public ushort DesignatorMax;
            public ushort DataIndexMin;
            public ushort DataIndexMax;
        }

        #endregion

        #region Nested type: ReportType

        /// <summary>
        /// The members take the implicit values 0, 1 and 2. They are cast to short when passed to
        /// HidP_GetValueCaps.
        /// </summary>
        internal enum ReportType
        {
            HidpInput,

            HidpOutput,

            HidpFeature
        }

        #endregion

        #region Nested type: SPDeviceInfoData

        /// <summary>
        /// CBSize must equal the structure size before the native call. DeviceInstance is the field
        /// copied into STFamilyDevice.DeviceInstance.
        /// </summary>
        internal struct SPDeviceInfoData
        {
            public int CBSize;
            public Guid ClassGuid;
            public int DeviceInstance;
            public int Reserved;
        }

        #endregion

        #region Nested type: SPDeviceInterfaceData

        internal struct SPDeviceInterfaceData
        {
            public int CBSize;
            public Guid InterfaceClassGuid;
            public int Flags;
            public int Reserved;
        }

        #endregion

        #region Nested type: SPDeviceInterfaceDetailData

        /// <summary>
        /// The enumeration loop reads the path straight from a raw buffer at offset 4 instead of
        /// marshalling into this struct.
        /// </summary>
        internal struct SPDeviceInterfaceDetailData
        {
            public int CBSize;
            public string DevicePath;
        }

        #endregion

        #region Nested type: SecurityAttributes

        /// <summary>
        /// NLength must be the structure size, 12 here. A zero LpSecurityDescriptor means no
        /// explicit descriptor, and BInheritHandle 1 makes the resulting handles inheritable.
        /// </summary>
        internal struct SecurityAttributes
        {
            public int NLength;
            public int LpSecurityDescriptor;
            public int BInheritHandle;
        }

        #endregion
    }
}
