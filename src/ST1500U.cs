/*
 * Models one ST-family device by overriding the base device's name, product ID and vendor ID with
 * fixed values, and adds backlight calls that check IsDeviceOpened and then BacklightSupport to
 * choose their integer result.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Resources;
using Microsoft.Win32.SafeHandles;

namespace Obvodex.STFamily
{
    public class ST1500U : STFamilyDevice, IST1500U
    {
        public override string DeviceName
        {
            get
            {
                return "ST1500U";
            }

            // The assigned value is ignored, and the base property always receives the same fixed
            // name.
            internal set
            {
                base.DeviceName = "ST1500U";
            }
        }

        public override int ProductID
        {
            get
            {
                return 0x200;
            }

            internal set
            {
                base.ProductID = 0x200;
            }
        }

        public override int VendorID
        {
            get
            {
                return 0x18FB;
            }

            internal set
            {
                base.VendorID = 0x18FB;
            }
        }

        public ST1500U()
        {
        }

        public int TurnBacklightOff()
        {
            if (IsDeviceOpened)
            {
                if (BacklightSupport)
                {
                    return base.DeviceInstance;
                }

                return base.DeviceInstance;
            }

            return base.DeviceInstance;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int TurnBacklightOn(int brightness)
        {
            // Starts at -1 and keeps that value when the device is open and supports backlight;
            // otherwise it becomes -7 (open, no backlight support) or -10 (not open).
            int functionReturnCode = -1;
            if (IsDeviceOpened)
            {
                if (!BacklightSupport)
                {
                    functionReturnCode = -7;
                }
            }
            else
            {
                functionReturnCode = -10;
            }

            return functionReturnCode;
        }
    }
}
