using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Obvodex.STFamily
{
    /// <summary>Defines a button region class. Both <see cref="STFamilyContainerRegion"/> and <see cref="STFamilyButtonRegion"/> can be added to a <see cref="STFamilyDeviceDisplay"/>. The usual way to create button regions is add one or more <see cref="STFamilyContainerRegion"/> objects at the <see cref="STFamilyDeviceDisplay.DisplayRegions"/> collection and then use the container's <see cref="ISTFamilyContainerRegion.AddRegion"/> method to add the button regions as children of the container. Only button regions that are children of a container will be able to decode pen position so the pens can be tracked and responding to touch.</summary>
    /// <seealso cref="STFamilyRegion"/>
    /// <seealso cref="STFamilyContainerRegion"/>
    /// <seealso cref="STFamilyDeviceDisplay"/>
    /// <seealso cref="ISTFamilyButtonRegion"/>
    /// <seealso cref="ISTFamilyContainerRegion"/>
    /// <seealso cref="ISTFamilyRegion"/>
    /// <seealso cref="ISTFamilyDeviceDisplay"/>
    [ComVisible(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class STFamilyButtonRegion : STFamilyRegion, ISTFamilyButtonRegion
    {
        /// <summary>
        /// Defaults give an opaque white background with opaque black caption text, the reverse of
        /// the container defaults, so a button stands out on a default container.
        /// </summary>
        private byte[] _finalReport = null;
        private byte _backgroundColorAlpha = 255;
        private byte _backgroundColorBlue = 255;
        private byte _backgroundColorGreen = 255;
        private byte _backgroundColorRed = 255;
        private string _caption = string.Empty;
        /// <summary>
        /// -1 means the button belongs to no container. The type summary says only buttons inside a
        /// container decode pen positions.
        /// </summary>
        private int _containerNumber = -1;
        private byte _foregroundColorAlpha = 255;
        private byte _foregroundColorBlue = 0;
        private byte _foregroundColorGreen = 0;
        private byte _foregroundColorRed = 0;
        /// <summary>
        /// By default, selecting the button clears its container, highlights the button, and leaves
        /// the button enabled.
        /// </summary>
        private bool _isClearContainerOnSelect = true;
        private bool _isEnabled = true;
        private bool _isHighlightOnSelect = true;

        /// <summary>Gets or sets a value that determines the alpha channel of the background color of this button region</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte BackgroundColorAlpha
        {
            get
            {
                return _backgroundColorAlpha;
            }

            set
            {
                _backgroundColorAlpha = value;
            }
        }

        /// <summary>Gets or sets a value that determines the blue channel of the background color of this button region</summary>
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

        /// <summary>Gets or sets a value that determines the green channel of the background color of this button region</summary>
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

        /// <summary>Gets or sets a value that determines the red channel of the background color of this button region</summary>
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

        /// <summary>Gets or sets a value that specifies the caption of this button region</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Caption
        {
            get
            {
                return _caption;
            }

            set
            {
                // The value is stored as given, null included. The empty-string default applies
                // only until the first assignment.
                _caption = value;
            }
        }

        /// <summary>
        ///  Gets or sets a value that determines the index of a container region to which this button belongs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ContainerNumber
        {
            get
            {
                return _containerNumber;
            }

            set
            {
                // The same rule as RegionNumber applies: only positive values are kept. Zero or a
                // negative detaches the button by storing -1.
                if (value > 0)
                {
                    _containerNumber = value;
                }
                else
                {
                    _containerNumber = -1;
                }
            }
        }

        /// <summary>Gets or sets a value that determines the alpha channel of the foreground color of this button region</summary>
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

        /// <summary>Gets or sets a value that determines the blue channel of the foreground color of this button region</summary>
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

        /// <summary>Gets or sets a value that determines the green channel of the foreground color of this button region</summary>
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

        /// <summary>Gets or sets a value that determines the red channel of the foreground color of this button region</summary>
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

        /// <summary>Determines whether the parent container should be clear after a pen decodes the position of this button region.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsClearContainerOnSelect
        {
            get
            {
                return _isClearContainerOnSelect;
            }

            set
            {
                _isClearContainerOnSelect = value;
            }
        }

        /// <summary>Determines whether this button region is enabled and capable of receiving touch.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
            }
        }

        /// <summary>Determines whether this button region shows a highlighter when a pen decodes the position on this region</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsHighlightOnSelect
        {
            get
            {
                return _isHighlightOnSelect;
            }

            set
            {
                _isHighlightOnSelect = value;
            }
        }

        /// <summary>
        /// Reports Button so the display can treat this region as a child of a container.
        /// </summary>
        public override STFamilyDeviceDisplay.RegionType RegionType
        {
            get { return STFamilyDeviceDisplay.RegionType.Button; }
        }

    }
}
