#region [ Revision History ]
// New file.  Previous version 2.1.5.142. First version 2.2.6.153.
#endregion [ ------------------------------------------------------------------ ]
using System;
using System.Drawing;

namespace Obvodex.STFamily
{
    /// <summary>
    /// Represents a single signature point.
    /// </summary>
    public class STSignaturePoint : ISTSignaturePoint
    {
        /// <summary>
        /// Color of the signature point.
        /// </summary>
        private Color _signatureColor = Color.Black;

        /// <summary>
        /// Location of the signature point.
        /// </summary>
        private Point _signaturePoint = new Point(0, 0);

        /// <summary>
        /// Current switch status of the signature point.
        /// </summary>
        private InputDeviceStatus _switchStatus = InputDeviceStatus.PenTipSwitchFingerDown;

        /// <summary>
        /// Alpha value of the signature point.
        /// </summary>
        public byte A
        {
            get
            {
                return this._signatureColor.A;
            }

            set
            {
                // Color is an immutable struct, so each channel setter rebuilds the whole colour
                // from the other three channels and the new value.
                this._signatureColor = Color.FromArgb(value, this._signatureColor.R, this._signatureColor.G, this._signatureColor.B);
            }
        }

        /// <summary>
        /// Blue value of the signature point.
        /// </summary>
        public byte B
        {
            get
            {
                return this._signatureColor.B;
            }
            set
            {
                this._signatureColor = Color.FromArgb(this._signatureColor.A, this._signatureColor.R, this._signatureColor.G, value);
            }
        }

        /// <summary>
        /// Green value of the signature point.
        /// </summary>
        public byte G
        {
            get
            {
                return this._signatureColor.G;
            }
            set
            {
                this._signatureColor = Color.FromArgb(this._signatureColor.A, this._signatureColor.R, value, this._signatureColor.B);
            }
        }

        /// <summary>
        /// Red value of the signature point.
        /// </summary>
        public byte R
        {
            get
            {
                return this._signatureColor.R;
            }
            set
            {
                this._signatureColor = Color.FromArgb(this._signatureColor.A, value, this._signatureColor.G, this._signatureColor.B);
            }
        }

        /// <summary>
        /// The switch status of the signature point.  PenTipSwitchFingerDown represents that
        /// the pen is down (writing), while PenTipSwitchFingerUp represents that the pen is up (not writing).
        /// </summary>
        public InputDeviceStatus SwitchStatus
        {
            // Only PenTipSwitchFingerDown points are stored by STSignature.AddPoint; an up status
            // starts a new line segment instead of being kept.
            get
            {
                return this._switchStatus;
            }
            set
            {
                // A new point defaults to PenTipSwitchFingerDown with a black, fully opaque colour
                // at 0,0.
                this._switchStatus = value;
            }
        }

        /// <summary>
        /// The X-direction coordinate of a signature point.
        /// </summary>
        public int X
        {
            get
            {
                return this._signaturePoint.X;
            }
            // Coordinates are expected in the range 0 to 65535; the renderer scales them by the
            // image size, so values outside that range fall off the image.
            set
            {
                this._signaturePoint.X = value;
            }
        }

        /// <summary>
        /// The Y-direction coordinate of a signature point.
        /// </summary>
        public int Y
        {
            get
            {
                return this._signaturePoint.Y;
            }
            set
            {
                this._signaturePoint.Y = value;
            }
        }

        /// <summary>
        /// Constructor for the STSignaturePoint object.
        /// </summary>
        public STSignaturePoint() { }

        /// <summary>
        /// Represents the status of a signature point.
        /// 1) PenTipSwitchFingerUp - Represents that a signature point is not being written.
        /// 2) PenTipSwitchFingerDown - Represents that a signature point is being written.
        /// </summary>
        [FlagsAttribute]
        public enum InputDeviceStatus
        {
            /// <summary>
            /// Represents that a signature point is not being written.
            /// <para>Current value is = 0</para>
            /// </summary>
            PenTipSwitchFingerUp = 0,

            /// <summary>
            /// Represents that a signature point is being written.
            /// <para>Current value is = 1</para>
            /// </summary>
            PenTipSwitchFingerDown = 1,
        }
    }
}
