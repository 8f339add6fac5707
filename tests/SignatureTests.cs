using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Obvodex.STFamily;
using Xunit;

namespace Obvodex.STFamily.Tests
{
    public class SignatureTests
    {
        private static STSignaturePoint Point(int x, int y, bool isDown = true)
        {
            return new STSignaturePoint
            {
                X = x, Y = y,
                SwitchStatus = isDown ? STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerDown : STSignaturePoint.InputDeviceStatus.PenTipSwitchFingerUp
            };
        }

        /// <summary>
        /// Every stroke of the signature as its points' "X,Y" text.
        /// </summary>
        private static string[][] Strokes(STSignature signature)
        {
            var strokes = new System.Collections.Generic.List<string[]>();
            int result = 0;
            for (int stroke = 1; result != -2; stroke++)
            {
                var points = new System.Collections.Generic.List<string>();
                for (int point = 1; ; point++)
                {
                    STSignaturePoint found = signature.GetSignaturePoint(stroke, point, ref result);
                    if (result != 0)
                    {
                        break;
                    }

                    points.Add(found.X + "," + found.Y);
                }

                if (result == -1)
                {
                    strokes.Add(points.ToArray());
                }
            }

            return strokes.ToArray();
        }

        /// <summary>
        /// Two strokes: a line across the middle, then a dot.
        /// </summary>
        private static STSignature Signed()
        {
            var signature = new STSignature();
            signature.AddPoint(Point(0, 32768));
            signature.AddPoint(Point(65535, 32768));
            signature.AddPoint(Point(0, 0, false));
            signature.AddPoint(new STSignaturePoint { X = 100, Y = 200, R = 10, G = 20, B = 30, A = 40 });
            return signature;
        }

        [Fact]
        public void EditsPointsAndStrokes()
        {
            var signature = new STSignature();
            Assert.Equal(-1, signature.AddPoint(Point(0, 0, false)));
            Assert.Equal(0, signature.AddPoint(Point(1, 1)));
            Assert.Equal(0, signature.AddPoint(Point(2, 2)));
            Assert.Equal(0, signature.AddPoint(Point(0, 0, false)));
            Assert.Equal(-1, signature.AddPoint(Point(0, 0, false)));
            Assert.Equal(0, signature.AddPoint(Point(3, 3)));
            Assert.Equal(-3, signature.AddPoint(null));
            Assert.Equal(new[] { new[] { "1,1", "2,2" }, new[] { "3,3" } }, Strokes(signature));

            int result = 0;
            signature.GetSignaturePoint(1, 3, ref result);
            Assert.Equal(-1, result);
            signature.GetSignaturePoint(3, 1, ref result);
            Assert.Equal(-2, result);
            signature.GetSignaturePoint(0, 1, ref result);
            Assert.Equal(-3, result);

            Assert.Equal(0, signature.AddPoint(Point(9, 9), 1, 1, true));
            Assert.Equal(0, signature.AddPoint(Point(8, 8), 1, 1, false));
            Assert.Equal(0, signature.AddPoint(Point(7, 7), 2, 1, false));
            Assert.Equal(new[] { -1, -2, -3 }, new[] { signature.AddPoint(Point(5, 5), 1, 9, true), signature.AddPoint(Point(5, 5), 9, 1, true), signature.AddPoint(null, 1, 1, true) });
            Assert.Equal(new[] { new[] { "9,9", "8,8", "1,1", "2,2" }, new[] { "3,3", "7,7" } }, Strokes(signature));

            Assert.Equal(0, signature.Remove(1, 2));
            Assert.Equal(0, signature.Replace(Point(6, 6), 2, 2));
            Assert.Equal(new[] { -1, -2, -1 }, new[] { signature.Remove(1, 9), signature.Remove(9, 1), signature.Replace(Point(5, 5), 9, 1) });
            Assert.Equal(new[] { new[] { "9,9", "1,1", "2,2" }, new[] { "3,3", "6,6" } }, Strokes(signature));

            Assert.Equal(0, signature.ClearSignature());
            Assert.Empty(Strokes(signature));
        }

        [Theory]
        [InlineData(STSignature.Align.None, "1000,2000", "11000,6000")]
        [InlineData(STSignature.Align.TopLeft, "0,0", "10000,4000")]
        [InlineData(STSignature.Align.Top, "27768,0", "37768,4000")]
        [InlineData(STSignature.Align.TopRight, "55535,0", "65535,4000")]
        [InlineData(STSignature.Align.Left, "0,30768", "10000,34768")]
        [InlineData(STSignature.Align.Center, "27768,30768", "37768,34768")]
        [InlineData(STSignature.Align.Right, "55535,30768", "65535,34768")]
        [InlineData(STSignature.Align.BottomLeft, "0,61535", "10000,65535")]
        [InlineData(STSignature.Align.Bottom, "27768,61535", "37768,65535")]
        [InlineData(STSignature.Align.BottomRight, "55535,61535", "65535,65535")]
        public void AlignsTheSignatureOnThePad(STSignature.Align alignType, string first, string last)
        {
            var signature = new STSignature();
            signature.AddPoint(Point(1000, 2000));
            signature.AddPoint(Point(0, 0, false));
            signature.AddPoint(Point(11000, 6000));
            Assert.Equal(0, signature.AlignSignature(alignType));
            Assert.Equal(new[] { new[] { first }, new[] { last } }, Strokes(signature));
        }

        [Theory]
        [InlineData(STSignature.Crop.Left, "0,2000", "5500,4000")]
        [InlineData(STSignature.Crop.Right, "1000,2000", "33268,4000")]
        [InlineData(STSignature.Crop.Top, "1000,0", "6000,3000")]
        [InlineData(STSignature.Crop.Bottom, "1000,2000", "6000,33768")]
        [InlineData(STSignature.Crop.All, "0,0", "32768,32768")]
        public void CropsTheSignatureToTheEdges(STSignature.Crop cropType, string first, string middle)
        {
            var signature = new STSignature();
            signature.AddPoint(Point(1000, 2000));
            signature.AddPoint(Point(6000, 4000));
            signature.AddPoint(Point(11000, 6000));
            Assert.Equal(0, signature.CropSignature(cropType));
            string[] points = Strokes(signature)[0];
            Assert.Equal(new[] { first, middle }, points.Take(2));
            int[] last = points[2].Split(',').Select(int.Parse).ToArray();
            Assert.Equal((cropType & STSignature.Crop.Right) != 0 ? 65535 : 11000, last[0]);
            Assert.Equal((cropType & STSignature.Crop.Bottom) != 0 ? 65535 : 6000, last[1]);
        }

        [Fact]
        public void CropsATapIntoTheCorner()
        {
            var signature = new STSignature();
            signature.AddPoint(Point(500, 700));
            Assert.Equal(0, signature.CropSignature(STSignature.Crop.Left | STSignature.Crop.Top));
            Assert.Equal("0,0", Strokes(signature)[0][0]);
        }

        [Fact]
        public void SavesAndReadsSignatureFiles()
        {
            using (var pad = new StandInPad())
            {
                string file = Path.Combine(pad.Folder, "signature.txt");
                Assert.Equal(0, Signed().SaveAsFile(file));
                Assert.Equal(new[] { "0,32768-255 0 0 0", "65535,32768-255 0 0 0", "", "100,200-40 10 20 30", "" }, File.ReadAllLines(file));

                var read = new STSignature();
                Assert.Equal(0, read.GetSignatureFromFile(file));
                Assert.Equal(new[] { new[] { "0,32768", "65535,32768" }, new[] { "100,200" }, new string[0] }, Strokes(read));
                int result = 0;
                STSignaturePoint coloured = read.GetSignaturePoint(2, 1, ref result);
                Assert.Equal(new byte[] { 40, 10, 20, 30 }, new[] { coloured.A, coloured.R, coloured.G, coloured.B });

                string current = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(pad.Folder);
                Assert.Equal(0, Signed().SaveAsFile("again.txt"));
                Directory.SetCurrentDirectory(current);
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(pad.Folder, "again.txt")));

                File.WriteAllText(Path.Combine(pad.Folder, "cut.txt"), "100,200-40 10\n");
                Assert.Equal(-1, read.GetSignatureFromFile(Path.Combine(pad.Folder, "cut.txt")));
                Assert.Equal("100,200", Strokes(read)[1][0]);

                Assert.Equal(-5, read.SaveAsFile(Path.Combine(pad.Folder, "missing", "signature.txt")));
                Assert.Equal(-5, read.GetSignatureFromFile(Path.Combine(pad.Folder, "missing.txt")));
            }
        }

        [Fact]
        public void DrawsTheStrokesIntoImageFilesOfEachType()
        {
            using (var pad = new StandInPad())
            {
                STSignature signature = Signed();
                foreach (STSignature.ImageType type in Enum.GetValues(typeof(STSignature.ImageType)))
                {
                    string asked = Path.Combine(pad.Folder, type == STSignature.ImageType.BMP ? "plain" : "signature.txt");
                    Assert.Equal(0, signature.SaveAsImage(type, 200, 100, asked));
                    string written = Path.Combine(pad.Folder, (type == STSignature.ImageType.BMP ? "plain." : "signature.") + type.ToString().ToLower());
                    using (var image = new Bitmap(written))
                    {
                        Assert.Equal(new Size(200, 100), image.Size);
                        Assert.True(image.GetPixel(100, 50).GetBrightness() < 0.5, type + " has no stroke");
                        Assert.True(image.GetPixel(100, 20).GetBrightness() > 0.9, type + " is not white");
                    }
                }

                Assert.Equal(0, signature.SaveAsImage(STSignature.ImageType.PNG, 200, 100, Path.Combine(pad.Folder, "kept.PNG")));
                Assert.True(File.Exists(Path.Combine(pad.Folder, "kept.PNG")));
                Directory.CreateDirectory(Path.Combine(pad.Folder, "out.d"));
                Assert.Equal(0, signature.SaveAsImage(STSignature.ImageType.PNG, 200, 100, Path.Combine(pad.Folder, "out.d", "plain")));
                Assert.True(File.Exists(Path.Combine(pad.Folder, "out.d", "plain.png")));
                Assert.Equal(-1, signature.SaveAsImage(STSignature.ImageType.PNG, 0, 100, Path.Combine(pad.Folder, "none.png")));
                Assert.Equal(-5, signature.SaveAsImage(STSignature.ImageType.PNG, 200, 100, Path.Combine(pad.Folder, "missing", "none.png")));
            }
        }

        [Fact]
        public unsafe void SavesTheImageInUnmanagedMemory()
        {
            int result = -1;
            STSignature.ImageInMemory image = Signed().SaveInMemory(STSignature.ImageType.PNG, 200, 100, ref result);
            Assert.Equal(0, result);
            Assert.Equal(STSignature.ImageType.PNG, image.fileType);
            var encoded = new byte[image.imageSize];
            Marshal.Copy(new IntPtr(image.startingLocation), encoded, 0, encoded.Length);
            Marshal.FreeHGlobal(new IntPtr(image.startingLocation));
            using (var decoded = new Bitmap(new MemoryStream(encoded)))
            {
                Assert.Equal(new Size(200, 100), decoded.Size);
                Assert.True(decoded.GetPixel(100, 50).GetBrightness() < 0.5);
            }

            Signed().SaveInMemory(STSignature.ImageType.PNG, 200, 0, ref result);
            Assert.Equal(-1, result);
        }

        [Fact]
        public void CopiesTheImageToTheClipboard()
        {
            Assert.Equal(0, Signed().CopyToClipboard(STSignature.ImageType.BMP, 200, 100));
            Assert.True(Clipboard.ContainsImage());
            Assert.Equal(-1, Signed().CopyToClipboard(STSignature.ImageType.BMP, 200, -1));
        }
    }
}
