/*
 * Holds the state shared by display regions: four edge coordinates, flags for touch, pen decoding,
 * use and visibility, and an index number. Coordinate setters replace out-of-range input with 0
 * instead of rejecting it, and the region-number setter maps anything not positive to -1, so a
 * coordinate read never returns a negative value. RegionType returns None here and is overridden
 * by the button and container region classes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Commonly used region class.
    /// </summary>
    [ComVisible(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class STFamilyRegion : ISTFamilyRegion
    {
        /// <summary>
        /// Edges start at 0, so a new region is an empty rectangle at the origin until its setters
        /// run.
        /// </summary>
        private int _bottom = 0;
        private int _left = 0;
        private int _right = 0;
        private int _top = 0;
        private bool _isAcceptTouch = true;
        private bool _isDecode = true;
        private bool _isInUse = true;
        private bool _isVisible = true;
        /// <summary>
        /// -1 marks a region with no number assigned, and the setter also stores it for rejected
        /// input.
        /// </summary>
        private int _regionNumber = -1;

        /// <summary>
        /// Y address of bottom edge of button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Bottom
        {
            get
            {
                return _bottom;
            }

            set
            {
                // Accepts 0 to 65534, while 65535 and negatives become 0. For example, setting -5
                // or 70000 stores 0, and 300 is stored as given.
                if ((value < 65535) && (value > -1))
                {
                    _bottom = value;
                }
                else
                {
                    _bottom = 0;
                }
            }

        }

        /// <summary>
        /// Determines whether this region accepts touch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsAcceptTouch
        {
            get
            {
                return _isAcceptTouch;
            }

            set
            {
                _isAcceptTouch = value;
            }
        }

        /// <summary>
        /// Determines whether this region tries to decode pen positions.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDecode
        {
            get
            {
                return _isDecode;
            }

            set
            {
                _isDecode = value;
            }
        }

        /// <summary>
        /// Determines whether this region is used.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsInUse
        {
            get
            {
                return _isInUse;
            }

            // The setter is private, so IsInUse is read-only outside this class, and nothing here
            // changes it from its starting true.
            private set
            {
                _isInUse = value;
            }
        }

        /// <summary>
        /// Determines whether this region is visible.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                _isVisible = value;
            }
        }

        /// <summary>
        /// X address of left edge of button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Left
        {
            get
            {
                return _left;
            }

            set
            {
                // Uses the same range rule as Bottom, and no check ties Left to Right, so a Left
                // greater than Right is stored as given.
                if ((value < 65535) && (value > -1))
                {
                    _left = value;
                }
                else
                {
                    _left = 0;
                }
            }

        }

        /// <summary>
        /// Index number of this region.
        /// </summary>
        public int RegionNumber
        {
            get
            {
                return _regionNumber;
            }

            set
            {
                // Zero also counts as unassigned: 0 and any negative value store -1, so valid
                // numbering effectively starts at 1.
                if (value > 0)
                {
                    _regionNumber = value;
                }
                else
                {
                    _regionNumber = -1;
                }
            }
        }

        /// <summary>
        /// Type of this region.
        /// </summary>
        public virtual STFamilyDeviceDisplay.RegionType RegionType
        {
            // Base regions report None, and derived regions override this to name their kind.
            get { return STFamilyDeviceDisplay.RegionType.None; }
        }

        /// <summary>
        /// X address of right edge of button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Right
        {
            get
            {
                return _right;
            }

            set
            {
                if ((value < 65535) && (value > -1))
                {
                    _right = value;
                }
                else
                {
                    _right = 0;
                }
            }

        }

        /// <summary>
        /// Y address of top edge of button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Top
        {
            get
            {
                return _top;
            }

            set
            {
                // Top and Bottom are clamped independently, so nothing guarantees Top lies above
                // Bottom.
                if ((value < 65535) && (value > -1))
                {
                    _top = value;
                }
                else
                {
                    _top = 0;
                }
            }

        }
    }
}
