#region [ Revision History ]
// First version 2.2.3.151.
#endregion [ ------------------------------------------------------------------ ]
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.ComponentModel;

namespace Obvodex.STFamily
{
    [ComVisible(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class STSignature : ISTSignature
    {
        /// <summary>
        /// Pad coordinates run from 0 to 65535 on both axes, matching ushort.MaxValue, which
        /// alignment uses as the far edge.
        /// </summary>
        private const int MaximumPixelsHeight = 65535;
        private const int MaximumPixelsWidth = 65535;
        private const int MinimumPixelsHeight = 0;
        private const int MinimumPixelsWidth = 0;

        [ComVisible(false)]
        public struct ImageInMemory
        {
            /// <summary>
            /// Points into a block from Marshal.AllocHGlobal; whoever receives the struct owns that
            /// block and must release it with Marshal.FreeHGlobal.
            /// </summary>
            unsafe public byte* startingLocation;
            public int imageSize;
            public ImageType fileType;
        }
        
        /// <summary>
        /// Represents all of the line segments that make up a user's signature.
        /// </summary>
        private ArrayList _signature;

        private Bitmap _drawArea;

        /// <summary>
        /// Represents all of the line segments that make up a user's signature.
        /// </summary>
        protected ArrayList Signature
        {
            get { return _signature; }
            set { this._signature = value; }
        }

        /// <summary>
        /// Represents allowable alignments for a user's digital signature.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum Align
        {
            /// <summary>
            /// Represents not align the digital signature.
            /// </summary>
            None = 0,

            /// <summary>
            /// Represents align the digital signature to the top and left side of its image.
            /// </summary>
            TopLeft = 1,

            /// <summary>
            /// Represents align the digital signature to the top and center of its image.
            /// </summary>
            Top = 2,

            /// <summary>
            /// Represents align the digital signature to the top and right side of its image.
            /// </summary>
            TopRight = 3,

            /// <summary>
            /// Represents align the digital signature to the left and center of its image.
            /// </summary>
            Left = 4,

            /// <summary>
            /// Represents center the digital signature in its image.
            /// </summary>
            Center = 5,

            /// <summary>
            /// Represents align the digital signature to the right and center of its image.
            /// </summary>
            Right = 6,

            /// <summary>
            /// Represents align the digital signature to the bottom and left side of its image.
            /// </summary>
            BottomLeft = 7,

            /// <summary>
            /// Represents align the digital signature to the bottom and center of its image.
            /// </summary>
            Bottom = 8,

            /// <summary>
            /// Represents align the digital signature to the bottom and right side of its image.
            /// </summary>
            BottomRight = 9,
        }

        /// <summary>
        /// Represents the type of image to save with.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComVisible(false)]
        public enum ImageType
        {
            /// <summary>
            /// Represents Microsoft Bitmap file type.
            /// </summary>
            BMP = 0,

            /// <summary>
            /// Represents Joint Photographic Experts Group file type.
            /// </summary>
            JPEG = 1,

            /// <summary>
            /// Represents Graphics Interchange Format file type.
            /// </summary>
            GIF = 2,

            /// <summary>
            /// Represents Tagged Image File Format file type.
            /// </summary>
            TIFF = 3,

            /// <summary>
            /// Represents Portable Network Graphics file type.
            /// </summary>
            PNG = 4,
        }
        
        /// <summary>
        /// Represents ways to crop a user's digital signature.
        /// </summary>
        [FlagsAttribute]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum Crop
        {
            /// <summary>
            /// Represents not cropping the digital signature.
            /// </summary>
            None = 0,

            /// <summary>
            /// Represents cropping all whitespace to the left of the digital signature.
            /// </summary>
            Left = 1,

            /// <summary>
            /// Represents cropping all whitespace to the right of the digital signature.
            /// </summary>
            Right = 2,

            /// <summary>
            /// Represents cropping all whitespace to the top of the digital signature.
            /// </summary>
            Top = 4,

            /// <summary>
            /// Represents cropping all whitespace to the bottom of the digital signature.
            /// </summary>
            Bottom = 8,

            /// <summary>
            /// Represents cropping all whitespace surrounding the digital signature.
            /// </summary>
            All = 15,
        }

        /// <summary>
        /// Public constructor for the STSignature object.
        /// </summary>
        public STSignature()
        {
            this._signature = new ArrayList();
        }

        /// <summary>
        /// Draws a filled circle at the given signature point.
        /// </summary>
        /// <param name="g">Reference to the graphics context.</param>
        /// <param name="pnt">The signature point to draw.</param>
        /// <param name="lineThickness">Diameter of the circle.</param>
        private int DrawCircle(Graphics g, STSignaturePoint pnt, int lineThickness)
        {
            int result = -1;
            Rectangle ell;
            ell = new Rectangle();

            // The 0 to 65535 coordinate is scaled to the bitmap, e.g. X 32768 on a 200 pixel wide
            // image gives about 100. Half the thickness is subtracted so the circle is centred on
            // the point; lineThickness / 2 is integer division, so 1 gives 0.
            ell.X = (int)Math.Round((double)pnt.X / MaximumPixelsWidth * this._drawArea.Width) - lineThickness / 2;
            ell.Y = (int)Math.Round((double)pnt.Y / MaximumPixelsHeight * this._drawArea.Height) - lineThickness / 2;
            ell.Width = lineThickness;
            ell.Height = lineThickness;
            SolidBrush s = new SolidBrush(Color.FromArgb(pnt.A, pnt.R, pnt.G, pnt.B));
            g.FillEllipse(s, ell);
            s.Dispose();
            result = 0;
            return result;
        }

        /// <summary>
        /// Draws a line segment between the two given points.
        /// </summary>
        /// <param name="g">Reference to the graphics context.</param>
        /// <param name="lastPoint">The previous signature point.</param>
        /// <param name="currentPoint">The current signature point.</param>
        private int DrawLine(Graphics g, STSignaturePoint lastPoint, STSignaturePoint currentPoint, int lineThickness)
        {
            int result = -1;
            // The segment is drawn in the colour of its earlier point, so a colour change shows
            // from the following segment on.
            Pen p = new Pen(Color.FromArgb(lastPoint.A, lastPoint.R, lastPoint.G, lastPoint.B), lineThickness);
            g.DrawLine(p, new Point((int)Math.Round((double)lastPoint.X / MaximumPixelsWidth * this._drawArea.Width), (int)Math.Round((double)lastPoint.Y / MaximumPixelsHeight * this._drawArea.Height)),
                          new Point((int)Math.Round((double)currentPoint.X / MaximumPixelsWidth * this._drawArea.Width), (int)Math.Round((double)currentPoint.Y / MaximumPixelsHeight * this._drawArea.Height)));
            p.Dispose();
            result = 0;
            return result;
        }

        /// <summary>
        /// Draws a user's digital signature.
        /// </summary>
        private int DrawSignature()
        {
            int result = -1;
            // _drawArea must already hold a bitmap of the output size; each caller creates one
            // just before this call and disposes it afterwards.
            Graphics g = Graphics.FromImage(this._drawArea);
            g.Clear(Color.White);

            STSignaturePoint currentPoint = null;
            STSignaturePoint previousPoint = null;

            // GetSignaturePoint returns -1 when pointInLine passes the end of a segment and -2
            // when lineSegment passes the last segment. The inner loop stops on either value; the
            // outer loop resets -1 to 0 to go on to the next segment and ends only on -2.
            int lineSegment = 1;
            int pointInLine = 1;
            result = 0;
            while (result >= 0)
            {

                while (result >= 0)
                {
                    currentPoint = this.GetSignaturePoint(lineSegment, pointInLine, ref result);
                    if (result >= 0)
                    {
                        // Each point gets a dot so that a stroke with a single point still shows.
                        DrawCircle(g, currentPoint, 1);
                        if (currentPoint != null && previousPoint != null)
                        {
                            DrawLine(g, previousPoint, currentPoint, 1);
                        }

                        previousPoint = currentPoint;
                        currentPoint = null;
                    }
                    pointInLine++;
                }
                // Clearing the previous point keeps separate strokes from being joined by a line.
                previousPoint = null;
                currentPoint = null;
                lineSegment++;
                pointInLine = 1;
                if (result > -2) result = 0;
            }
            g.Dispose();
            result = 0;

            return result;
        }

        /// <summary>
        /// Adds a new STSignaturePoint object to the end of the current line
        /// segment.
        /// </summary>
        /// <param name="signaturePoint">The new point to add to the current line segment. </param>
        public int AddPoint(STSignaturePoint signaturePoint)
        {
            int result = -1;
            // An empty signature is given its first segment so the indexing below has a segment to
            // add to.
            if (this._signature.Count < 1)
            {
                this._signature.Add(new ArrayList());
            }
            // A null point returns -3 and adds nothing. A pen-up point opens a new segment only
            // when the current one has points, so repeated pen-up points never produce empty
            // segments.
            if (signaturePoint == null || signaturePoint.SwitchStatus == STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerDown)
            {
                if (signaturePoint != null)
                {
                    ((ArrayList)this._signature[this._signature.Count - 1]).Add(signaturePoint);
                    result = 0;
                }
                else
                {
                    result = -3;
                }
            }
            else if (((ArrayList)this._signature[this._signature.Count - 1]).Count != 0)
            {
                this._signature.Add(new ArrayList());
                result = 0;
            }
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int AddPoint(STSignaturePoint signaturePoint, int lineSegment, int pointInLine, bool isBeforeLocation)
        {
            int result = -1;
            if (signaturePoint != null)
            {
                if (lineSegment - 1 < this.Signature.Count)
                {
                    if (pointInLine - 1 < ((ArrayList)this.Signature[lineSegment - 1]).Count)
                    {
                        if (isBeforeLocation)
                        {
                            ((ArrayList)this._signature[lineSegment - 1]).Insert(pointInLine - 1, signaturePoint);
                            result = 0;
                        }
                        else
                        {
                            if (((ArrayList)this.Signature[lineSegment - 1]).Count > pointInLine)
                            {
                                ((ArrayList)this._signature[lineSegment - 1]).Insert(pointInLine, signaturePoint);
                            }
                            else
                            {
                                ((ArrayList)this._signature[lineSegment - 1]).Add(signaturePoint);
                            }
                            result = 0;
                        }
                    }
                    else
                    {
                        result = -1;
                    }
                }
                else
                {
                    result = -2;
                }
            }
            else
            {
                result = -3;
            }
            return result;
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int AlignSignature(Align alignType)
        {
            // Bounds start at the opposite extremes so the first point sets them. With no points
            // they stay at 65535 and 0.
            int sigXMin = MaximumPixelsWidth;
            int sigXMax = MinimumPixelsWidth;
            int sigYMin = MaximumPixelsHeight;
            // The min/max scan is the same one CropSignature uses; both treat 65535 as the far
            // edge of the pad.
            int sigYMax = MinimumPixelsHeight;

            for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
            {
                for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                {
                    // Get information to perform crop (x - coordinate)
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X < sigXMin)
                    {
                        sigXMin = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X;
                    }
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X > sigXMax)
                    {
                        sigXMax = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X;
                    }

                    // Get information to perform crop (y - coordinate)
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y < sigYMin)
                    {
                        sigYMin = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y;
                    }
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y > sigYMax)
                    {
                        sigYMax = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y;
                    }
                }
            }

            // If alignType has Left or TopLeft or Bottomleft, 
            // align the digital signature to the left.
            if ((alignType == Align.BottomLeft) || (alignType == Align.Left) || (alignType == Align.TopLeft))
            {
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Move the digital signature point to the left.
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X - sigXMin;
                    }
                }
            }
            else if ((alignType == Align.BottomRight) || (alignType == Align.Right) || (alignType == Align.TopRight))
            {
                // If alignType has Right or TopRight or Bottomright, 
                // align the digital signature to the right.
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Move the digital signature point to the right.
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X + (ushort.MaxValue - sigXMax);
                    }
                }
            }

            // If alignType has Bottom or BottomRight or Bottomleft, 
            // align the digital signature to the bottom.
            if ((alignType == Align.BottomLeft) || (alignType == Align.BottomRight) || (alignType == Align.Bottom))
            {
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Move the digital signature point to the bottom.
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y + (ushort.MaxValue - sigYMax);
                    }
                }
            }
            else if ((alignType == Align.TopLeft) || (alignType == Align.Top) || (alignType == Align.TopRight))
            {
                // If alignType has Top or TopRight or Topleft, 
                // align the digital signature to the top.
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Move the digital signature point to the top.
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y - sigYMin;
                    }
                }
            }

            // Centring moves the bounding box so that its left and top gap equals (65535 - extent)
            // / 2. For example, X spanning 1000 to 11000 gives (65535 - 10000) / 2 rounded =
            // 27768, so every X is shifted by +26768. Top and Bottom centre X alone, Left and Right
            // centre Y alone.
            if (alignType == Align.Center || alignType == Align.Top || alignType == Align.Bottom || alignType == Align.Left || alignType == Align.Right)
            {
                // Calculate the offset of the X and Y points respectively
                int sigXDifference = sigXMax - sigXMin;
                int sigYDifference = sigYMax - sigYMin;

                int sigMiddleX = (alignType == Align.Left || alignType == Align.Right) ? sigXMin : (int)Math.Round(((double)(ushort.MaxValue - sigXDifference) / 2));
                int sigMiddleY = (alignType == Align.Top || alignType == Align.Bottom) ? sigYMin : (int)Math.Round(((double)(ushort.MaxValue - sigYDifference) / 2));

                // Move to the right
                if (sigMiddleX > sigXMin)
                {
                    for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                    {
                        for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                        {
                            // Move the digital signature point to the center horizontally.
                            ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X + (sigMiddleX - sigXMin);
                        }
                    }
                }
                else if (sigMiddleX < sigXMin)    // Move to the left
                {
                    for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                    {
                        for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                        {
                            // Move the digital signature point to the center horizontally.
                            ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X - (sigXMin - sigMiddleX);
                        }
                    }
                }

                // Move to the bottom
                if (sigMiddleY > sigYMin)
                {
                    for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                    {
                        for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                        {
                            // Move the digital signature point to the center vertically.
                            ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y + (sigMiddleY - sigYMin);
                        }
                    }
                }
                else if (sigMiddleY < sigYMin)      // Move to the top
                {
                    for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                    {
                        for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                        {
                            // Move the digital signature point to the center vertically.
                            ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y - (sigYMin - sigMiddleY);
                        }
                    }
                }

            }
            return 0;
        }

        /// <summary>
        /// Clears all of the line segments associated with a user's digital
        /// signature.
        /// </summary>
        public int ClearSignature()
        {
            int result = -1;
            this._signature.Clear();
            result = 0;
            return result;
        }

        /// <summary>
        /// Copies the users digital signature to the Windows clipboard.
        /// </summary>
        /// <param name="saveType">Save as an image.</param>
        /// <param name="imageWidthInPixels">Image width in pixels.</param>
        /// <param name="imageHeightInPixels">Image height in pixels.</param>
        /// <returns>
        /// The result of saving the signature to an image.
        /// <para>If the signature is saved to an image successfully then this
        /// method will return 0.  If there was a failure then this method will
        /// return -1.</para>
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CopyToClipboard(ImageType saveType, int imageWidthInPixels, int imageHeightInPixels)
        {
            int result = -1;
            if ((imageHeightInPixels > 0) && (imageWidthInPixels > 0))
            {
                this._drawArea = new Bitmap(imageWidthInPixels, imageHeightInPixels, PixelFormat.Format32bppArgb);
                this.DrawSignature();
                // The clipboard keeps a copy of its own: Mono's reads the image only when it is
                // asked for it, after the draw area is disposed.
                Clipboard.SetImage(new Bitmap(this._drawArea));
                this._drawArea.Dispose();
                result = 0;
            }
            else
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Crops the signature.
        /// </summary>
        /// <param name="cropType">The type of cropping to use.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CropSignature(Crop cropType)
        {
            // Cropping stretches rather than shifts. Each point moves by a share of the gap that
            // falls off linearly towards the far side of the bounding box, so the box ends up
            // touching the edge and the opposite side stays in place. Where all points share an X
            // (or a Y), the box has no width (or height) and every point takes a share of 0.
            int sigXMin = MaximumPixelsWidth;
            int sigXMax = MinimumPixelsWidth;
            int sigYMin = MaximumPixelsHeight;
            int sigYMax = MinimumPixelsHeight;

            for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
            {
                for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                {
                    // Get information to perform crop (x - coordinate)
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X < sigXMin)
                    {
                        sigXMin = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X;
                    }
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X > sigXMax)
                    {
                        sigXMax = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X;
                    }

                    // Get information to perform crop (y - coordinate)
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y < sigYMin)
                    {
                        sigYMin = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y;
                    }
                    if (((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y > sigYMax)
                    {
                        sigYMax = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y;
                    }
                }
            }

            // Crop left side of the signature image
            if ((cropType & Crop.Left) == Crop.Left)
            {
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Proportional to the existing point
                        double proportionX = (double)(((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X - sigXMin) / Math.Max(1, sigXMax - sigXMin);
                        double invertedProportionX = (1 - proportionX);

                        // Move the digital signature point.
                        double proportionalXAdjust = (invertedProportionX * sigXMin);
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X - (int)Math.Round(proportionalXAdjust);
                    }
                }
                // The box has been updated after the left crop so a later Right crop scales from
                // the new left edge of 0.
                sigXMin = MinimumPixelsWidth;
            }

            // Crop right side of the signature image
            if ((cropType & Crop.Right) == Crop.Right)
            {
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Proportional to the existing point
                        double proportionX = (double)(((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X - sigXMin) / Math.Max(1, sigXMax - sigXMin);
                        // Example: with X from 0 to 10000, a point at 10000 moves by 55535 to
                        // 65535, and a point at 5000 moves by about half that.
                        double proportionalXAdjust = (proportionX * (MaximumPixelsWidth - sigXMax));

                        // Move the digital signature point.
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X + (int)Math.Round(proportionalXAdjust);
                    }
                }
                sigXMax = MaximumPixelsWidth;
            }

            // Crop top side of the signature image
            if ((cropType & Crop.Top) == Crop.Top)
            {
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Proportional to the existing point
                        double proportionY = (double)(((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y - sigYMin) / Math.Max(1, sigYMax - sigYMin);
                        double invertedProportionY = (1 - proportionY);

                        // Move the digital signature point.
                        double proportionalYAdjust = (invertedProportionY * sigYMin);
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y - (int)Math.Round(proportionalYAdjust);
                    }
                }
                sigYMin = MinimumPixelsHeight;
            }

            // Crop bottom side of the signature image
            if ((cropType & Crop.Bottom) == Crop.Bottom)
            {
                for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                {
                    for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                    {
                        // Proportional to the existing point
                        double proportionY = (double)(((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y - sigYMin) / Math.Max(1, sigYMax - sigYMin);
                        double proportionalYAdjust = (proportionY * (MaximumPixelsHeight - sigYMax));

                        // Move the digital signature point.
                        ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y = ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y + (int)Math.Round(proportionalYAdjust);
                    }
                }
                sigYMax = MaximumPixelsHeight;
            }
            return 0;
        }

        /// <summary>
        /// Opens a signature file.
        /// </summary>
        /// <param name="filePathName">The full path to the signature source.</param>
        /// <returns>
        /// The result of reading the signature file.
        /// <para>0 if the file was read, -5 if it does not exist, else -1</para>
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetSignatureFromFile(string filePathName)
        {
            int result = -1;
            FileInfo sigFile = new FileInfo(filePathName);
            if (sigFile.Exists)
            {
                ArrayList previousSignature = (ArrayList)this._signature.Clone();
                try
                {
                    using (StreamReader sr = sigFile.OpenText())
                    {
                        // The current signature is cleared before parsing, and put back when a
                        // read fails partway.
                        this._signature.Clear();
                        STSignaturePoint currentPoint;
                        string currentLine = string.Empty;
                        // The file format is one point per line as "X,Y-A R G B", with a blank
                        // line ending each stroke, which is the format SaveAsFile writes. Blank
                        // lines become pen-up points, and AddPoint turns them into segment breaks.
                        while ((currentLine = sr.ReadLine()) != null)
                        {
                            currentPoint = new STSignaturePoint();
                            if (currentLine != "")
                            {
                                // A malformed line makes Parse throw FormatException, or indexing
                                // throw IndexOutOfRangeException; both are caught below.
                                string[] pointFields = currentLine.Split(',', '-', ' ');
                                currentPoint.X = System.Int32.Parse(pointFields[0]);
                                currentPoint.Y = System.Int32.Parse(pointFields[1]);
                                currentPoint.A = System.Byte.Parse(pointFields[2]);
                                currentPoint.R = System.Byte.Parse(pointFields[3]);
                                currentPoint.G = System.Byte.Parse(pointFields[4]);
                                currentPoint.B = System.Byte.Parse(pointFields[5]);
                                currentPoint.SwitchStatus = STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerDown;
                            }
                            else
                            {
                                currentPoint.X = 0;
                                currentPoint.Y = 0;
                                currentPoint.SwitchStatus = STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerUp;
                                currentPoint.A = 255;
                                currentPoint.R = 0;
                                currentPoint.G = 0;
                                currentPoint.B = 0;
                            }
                            AddPoint(currentPoint);
                        }
                    }
                    result = 0;
                }
                catch (FileNotFoundException)
                {
                    result = -1;
                }
                catch (UnauthorizedAccessException)
                {
                    result = -1;
                }
                catch (DirectoryNotFoundException)
                {
                    result = -1;
                }
                catch (SecurityException)
                {
                    result = -1;
                }
                catch (SystemException)
                {
                    this._signature = previousSignature;
                    result = -1;
                }

            }
            else
            {
                result = -5;
            }
            return result;
        }

        /// <summary>
        /// Get a signature point from the specificed line segment and point.
        /// </summary>
        /// <param name="lineSegment">The line segment the point is apart of.</param>
        /// <param name="pointInLine">Point in the specified line segment.</param>
        /// <param name="result">The result of the method call.</param>
        /// <returns>
        /// Returns the signature point contained in the signature destination.
        /// </returns>
        public STSignaturePoint GetSignaturePoint(int lineSegment, int pointInLine, ref int result)
        {
            STSignaturePoint returnedSigPt = new STSignaturePoint();
            if ((lineSegment > 0) && (pointInLine > 0))
            {
                if ((lineSegment - 1) > this._signature.Count - 1)
                    result = -2;
                else if (pointInLine > ((ArrayList)this._signature[lineSegment - 1]).Count)
                    result = -1;
                else
                {
                    returnedSigPt = (STSignaturePoint)((ArrayList)this._signature[lineSegment - 1])[pointInLine - 1];
                    result = 0;
                }
            }
            else
            {
                result = -3;
            }
            return returnedSigPt;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Remove(int lineSegment, int pointInLine)
        {
            int result = -1;
            if ((lineSegment - 1) < this._signature.Count)
            {
                if ((pointInLine - 1) < ((ArrayList)this._signature[lineSegment - 1]).Count)
                {
                    ((ArrayList)this._signature[lineSegment - 1]).RemoveAt(pointInLine - 1);
                    result = 0;
                }
                else
                {
                    result = -1;
                }
            }
            else
            {
                result = -2;
            }
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Replace(STSignaturePoint signaturePoint, int lineSegment, int pointInLine)
        {
            int result = -1;
            // When the segment index is past the end, the && stops before the segment list is
            // indexed.
            if (((lineSegment - 1) < this._signature.Count) && ((pointInLine - 1) < ((ArrayList)this._signature[lineSegment - 1]).Count))
            {
                ((ArrayList)this._signature[lineSegment - 1]).RemoveAt(pointInLine - 1);
                ((ArrayList)this._signature[lineSegment - 1]).Insert(pointInLine - 1, signaturePoint);
                result = 0;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SaveAsFile(string filePathName)
        {
            int result = -1;

            // Test to make sure we have a valid file path and name
            DirectoryInfo sigDir = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(filePathName)));
            if (sigDir.Exists)
            {
                try
                {
                    // Create the file.
                    using (StreamWriter sw = System.IO.File.CreateText(filePathName))
                    {
                        for (int segmentIndex = 0; segmentIndex < this._signature.Count; segmentIndex++)
                        {
                            for (int pointIndex = 0; pointIndex < ((ArrayList)this._signature[segmentIndex]).Count; pointIndex++)
                            {
                                sw.WriteLine(((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).X.ToString() + "," + ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).Y.ToString() + "-" + ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).A.ToString() + " " + ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).R.ToString() + " " + ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).G.ToString() + " " + ((STSignaturePoint)((ArrayList)this._signature[segmentIndex])[pointIndex]).B.ToString());
                            }
                            // Mark the end of a line segment
                            sw.WriteLine();
                        }
                        result = 0;
                    }
                }
                catch (ObjectDisposedException)
                {
                    result = -1;
                }
                catch (IOException)
                {
                    result = -1;
                }
            }
            else
            {
                result = -5;
            }
            return result;
        }

        /// <summary>
        /// Save the users digital signature to an image file.
        /// </summary>
        /// <param name="saveType">Save as an image.</param>
        /// <param name="imageWidthInPixels">Image width in pixels.</param>
        /// <param name="imageHeightInPixels">Image height in pixels.</param>
        /// <param name="filePathName">The full path to the location where the file
        /// should be stored.</param>
        /// <returns>
        /// The result of saving the signature to an image.
        /// <para>If the signature is saved to an image successfully then this
        /// method will return 0.  If there was a failure then this method will
        /// return -1.</para>
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SaveAsImage(ImageType saveType, int imageWidthInPixels, int imageHeightInPixels, string filePathName)
        {
            int result = -1;
            // Test to make sure we have a valid file path and name
            DirectoryInfo sigDir = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(filePathName)));
            if (sigDir.Exists)
            {
                if ((imageHeightInPixels > 0) && (imageWidthInPixels > 0))
                {
                    this._drawArea = new Bitmap(imageWidthInPixels, imageHeightInPixels, PixelFormat.Format32bppArgb);
                    this.DrawSignature();

                    ImageCodecInfo[] CodecInfo = ImageCodecInfo.GetImageEncoders();
                    // Quality 85 is passed to every encoder.
                    EncoderParameter Param = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);
                    EncoderParameters Params = new EncoderParameters(1);
                    int Codecs = 0;
                    for (Codecs = 0; Codecs < CodecInfo.Length; Codecs++)
                    {
                        // The encoder is found by MIME type built from the enum name, e.g. PNG
                        // gives "image/png". When nothing matches, Codecs ends equal to
                        // CodecInfo.Length and the later indexing throws.
                        if (CodecInfo[Codecs].MimeType == "image/" + saveType.ToString().ToLower())
                            break;
                    }
                    Params.Param[0] = Param;

                    string[] splitExt = filePathName.Split('.');
                    // The file extension is replaced or added to match saveType, e.g. "sig.txt"
                    // with PNG becomes "sig.png". The extension comparison ignores case. A dot in a
                    // folder's name is no extension: "out.d/sig" becomes "out.d/sig.png".
                    if (splitExt[splitExt.Length - 1].ToUpper() != saveType.ToString().ToUpper())
                    {
                        if (Path.GetFileName(filePathName).Contains("."))
                        {
                            filePathName = string.Empty;
                            for (int i = 0; i < splitExt.Length - 1; i++)
                            {
                                filePathName += splitExt[i] + ".";
                            }
                        }
                        else
                        {
                            filePathName += ".";
                        }
                        filePathName += saveType.ToString().ToLower();
                    }
                    try
                    {
                        this._drawArea.Save(filePathName, CodecInfo[Codecs], Params);
                    }
                    finally
                    {
                        // Released even when the save throws, e.g. for a locked file.
                        this._drawArea.Dispose();
                        Params.Dispose();
                    }
                    result = 0;
                }
                else
                {
                    result = -1;
                }
            }
            else
            {
                result = -5;
            }
            return result;
        }

        /// <summary>
        /// Save the users digital signature to a unmanaged memory type.
        /// </summary>
        /// <param name="saveType">Save as an image.</param>
        /// <param name="imageWidthInPixels">Image width in pixels.</param>
        /// <param name="imageHeightInPixels">Image height in pixels.</param>
        /// <param name="result">The result of saving the signature to the requested format.
        /// <para>If the image is saved the value will be 0, otherwise -1.</para>
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public ImageInMemory SaveInMemory(ImageType saveType, int imageWidthInPixels, int imageHeightInPixels, ref int result)
        {
            ImageInMemory imageInfo = new ImageInMemory();
            if ((imageHeightInPixels > 0) && (imageWidthInPixels > 0))
            {
                this._drawArea = new Bitmap(imageWidthInPixels, imageHeightInPixels, PixelFormat.Format32bppArgb);
                this.DrawSignature();

                MemoryStream ms = new MemoryStream();
                ImageCodecInfo[] CodecInfo = ImageCodecInfo.GetImageEncoders();
                EncoderParameter Param = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);
                EncoderParameters Params = new EncoderParameters(1);
                int Codecs = 0;
                for (Codecs = 0; Codecs < CodecInfo.Length; Codecs++)
                {
                    if (CodecInfo[Codecs].MimeType == "image/" + saveType.ToString().ToLower())
                        break;
                }
                Params.Param[0] = Param;

                this._drawArea.Save(ms, CodecInfo[Codecs], Params);
                this._drawArea.Dispose();
                // MemoryStream.ToArray still returns the data after Close.
                ms.Close();
                byte[] buffer = ms.ToArray();

                // The caller must free this block with Marshal.FreeHGlobal using startingLocation.
                // When the copy fails, result is -1 but the block is still allocated and pointed
                // to.
                IntPtr unmanagedMemBlock = Marshal.AllocHGlobal(buffer.Length);
                imageInfo.startingLocation = (byte*)unmanagedMemBlock.ToPointer();
                imageInfo.imageSize = buffer.Length;
                imageInfo.fileType = saveType;
                try
                {
                    UnmanagedMemoryStream umStream = new UnmanagedMemoryStream(imageInfo.startingLocation, buffer.Length, buffer.Length, FileAccess.Write);
                    umStream.Write(buffer, 0, buffer.Length);
                    umStream.Close();
                    result = 0;
                }
                catch (SecurityException)
                {
                    result = -1;
                }
                catch (ArgumentNullException)
                {
                    result = -1;
                }
                catch (ArgumentOutOfRangeException)
                {
                    result = -1;
                }
                catch (ObjectDisposedException)
                {
                    result = -1;
                }
                catch (NotSupportedException)
                {
                    result = -1;
                }
                catch (IOException)
                {
                    result = -1;
                }
                catch (ArgumentException)
                {
                    result = -1;
                }
            }
            else
            {
                result = -1;
            }

            return imageInfo;
        }
    }
}
