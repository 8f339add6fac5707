using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    /// <summary>Defines a container region class. Both <see cref="STFamilyContainerRegion"/> and <see cref="STFamilyButtonRegion"/> can be added to a <see cref="STFamilyDeviceDisplay"/>. The usual way to create button regions is add one or more <see cref="STFamilyContainerRegion"/> objects at the <see cref="STFamilyDeviceDisplay.DisplayRegions"/> collection and then use the container's <see cref="AddRegion"/> method to add the button regions as children of the container. Only button regions that are children of a container will be able to decode pen position so the pens can be tracked and responding to touch.</summary>
    /// <seealso cref="STFamilyRegion"/>
    /// <seealso cref="STFamilyDeviceDisplay"/>
    /// <seealso cref="STFamilyButtonRegion"/>
    /// <seealso cref="ISTFamilyButtonRegion"/>
    /// <seealso cref="ISTFamilyContainerRegion"/>
    /// <seealso cref="ISTFamilyRegion"/>
    /// <seealso cref="ISTFamilyDeviceDisplay"/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(false)]
    public class STFamilyContainerRegion : STFamilyRegion, ISTFamilyContainerRegion
    {
        /// <summary>
        /// Defaults give an opaque black background with white foreground, the inverse of the
        /// button defaults.
        /// </summary>
        private byte[] _finalReport = null;
        private byte _backgroundColorAlpha = 255;
        private byte _backgroundColorBlue = 0;
        private byte _backgroundColorGreen = 0;
        private byte _backgroundColorRed = 0;
        private byte _foregroundColorAlpha = 255;
        private byte _foregroundColorBlue = 255;
        private byte _foregroundColorGreen = 255;
        private byte _foregroundColorRed = 255;
        /// <summary>
        /// Containers start framed and with pen ink turned on. Both can be switched off
        /// independently.
        /// </summary>
        private bool _hasFrame = true;
        private bool _isInkEnabled = true;

        /// <summary>
        /// Gets or sets a value that determines the alpha channel of the background color of this countainer region
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorAlpha
        {
            get
            {
                return _backgroundColorAlpha;
            }

            set
            {
                // Alpha 255 is fully opaque. Each channel is a byte, so values outside 0 to 255
                // cannot be stored and need no range check, unlike the coordinates.
                _backgroundColorAlpha = value;
            }
        }

        /// <summary>Gets or sets a value that determines the blue channel of the background color of this container region</summary>

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorBlue
        {
            get
            {
                return _backgroundColorBlue;
            }

            set
            {
                _backgroundColorBlue = value;
            }
        }

        /// <summary>Gets or sets a value that determines the green channel of the background color of this container region</summary>

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorGreen
        {
            get
            {
                return _backgroundColorGreen;
            }

            set
            {
                _backgroundColorGreen = value;
            }
        }

        /// <summary>Gets or sets a value that determines the red channel of the background color of this container region</summary>

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorRed
        {
            get
            {
                return _backgroundColorRed;
            }

            set
            {
                _backgroundColorRed = value;
            }
        }

        /// <summary>Gets or sets a value that determines the alpha channel of the foreground color of this countainer region</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorAlpha
        {
            get
            {
                return _foregroundColorAlpha;
            }

            set
            {
                _foregroundColorAlpha = value;
            }
        }

        /// <summary>Gets or sets a value that determines the blue channel of the foreground color of this container region</summary>

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorBlue
        {
            get
            {
                return _foregroundColorBlue;
            }

            set
            {
                _foregroundColorBlue = value;
            }
        }

        /// <summary>Gets or sets a value that determines the green channel of the foreground color of this container region</summary>

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorGreen
        {
            get
            {
                return _foregroundColorGreen;
            }

            set
            {
                _foregroundColorGreen = value;
            }
        }

        /// <summary>Gets or sets a value that determines the red channel of the foreground color of this container region</summary>

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ForegroundColorRed
        {
            get
            {
                return _foregroundColorRed;
            }

            set
            {
                _foregroundColorRed = value;
            }
        }

        /// <summary>Gets or sets a value determining whether a border frame is drawn around the edges of this container</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool HasFrame
        {
            get
            {
                return _hasFrame;
            }

            set
            {
                // Only the flag is stored here. Nothing in this class draws the frame.
                _hasFrame = value;
            }
        }

        /// <summary>Gets or sets a value determining whether pen ink is turned on for this container region</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsInkEnabled
        {
            get
            {
                return _isInkEnabled;
            }

            set
            {
                // Only the flag is stored here. Whether ink appears depends on code that reads it.
                _isInkEnabled = value;
            }
        }

        /// <summary>Gets the type of this region.</summary>
        public override STFamilyDeviceDisplay.RegionType RegionType
        {
            // Reports Container, the region type the type summary describes as the parent that
            // holds buttons.
            get { return STFamilyDeviceDisplay.RegionType.Container; }
        }

    }
}
