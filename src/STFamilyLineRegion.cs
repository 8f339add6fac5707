/*
 * Holds the drawing settings for one line region of a device display: background and foreground
 * colours as separate alpha, red, green and blue bytes, a container number and a line width.
 * Colour bytes are stored exactly as set, while the container number and line width setters
 * replace out-of-range input with fixed defaults. The region type always reports Line, whatever
 * the property values.
 */
using System.ComponentModel;
using System.Windows.Forms;


namespace Obvodex.STFamily
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class STFamilyLineRegion : STFamilyRegion, ISTFamilyLineRegion
    {
        /// <summary>
        /// The background starts as opaque white, because all four channel bytes default to 255.
        /// </summary>
        private byte _backgroundColorAlpha = 255;
        private byte _backgroundColorBlue = 255;
        private byte _backgroundColorGreen = 255;
        private byte _backgroundColorRed = 255;

        /// <summary>
        /// -1 means no container. The setter keeps -1 as the only non-positive value ever stored
        /// here.
        /// </summary>
        private int _containerNumber = -1;

        private byte[] _finalReport;
        /// <summary>
        /// The foreground starts as opaque black: alpha is 255, and red, green and blue take the
        /// byte default of 0.
        /// </summary>
        private byte _foregroundColorAlpha = 255;
        private byte _foregroundColorBlue;
        private byte _foregroundColorGreen;
        private byte _foregroundColorRed;

        /// <summary>
        /// The width defaults to one pixel, and the setter never stores anything smaller.
        /// </summary>
        private int _lineWidthInPixels = 1;


        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorAlpha
        {
            get { return this._backgroundColorAlpha; }
            set { this._backgroundColorAlpha = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorBlue
        {
            get { return this._backgroundColorBlue; }
            set { this._backgroundColorBlue = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorGreen
        {
            get { return this._backgroundColorGreen; }
            set { this._backgroundColorGreen = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorRed
        {
            get { return this._backgroundColorRed; }
            set { this._backgroundColorRed = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ContainerNumber
        {
            get { return this._containerNumber; }
            // Only positive numbers are kept. Zero or any negative value, such as 0 or -5, is
            // stored as -1, so readers need to test for -1 only.
            set
            {
                if (0 < value)
                {
                    this._containerNumber = value;
                }
                else
                {
                    this._containerNumber = -1;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorAlpha
        {
            get { return this._foregroundColorAlpha; }
            set { this._foregroundColorAlpha = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorBlue
        {
            get { return this._foregroundColorBlue; }
            set { this._foregroundColorBlue = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorGreen
        {
            get { return this._foregroundColorGreen; }
            set { this._foregroundColorGreen = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorRed
        {
            get { return this._foregroundColorRed; }
            set { this._foregroundColorRed = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int LineWidthInPixels
        {
            get { return this._lineWidthInPixels; }
            // Non-positive widths fall back to 1 rather than raising an error. Setting 0 or -3
            // reads back as 1.
            set
            {
                if (0 < value)
                {
                    this._lineWidthInPixels = value;
                }
                else
                {
                    this._lineWidthInPixels = 1;
                }
            }
        }

        /// <summary>
        /// The value is fixed for this class and does not depend on any property, so every instance
        /// reports Line.
        /// </summary>
        public override STFamilyDeviceDisplay.RegionType RegionType
        {
            get { return STFamilyDeviceDisplay.RegionType.Line; }
        }
    }
}
