/*
 * Captures one signature from the first attached pad. The pad is opened, and its display gets a
 * container for the pen and an OK button tied to it. Coordinate packets are then read until the
 * button region is hit or a read returns no packet. Points that fall in the container are
 * collected into an STSignature, which is written as signature.txt and as a 400 by 300 PNG into
 * the folder named by the first argument.
 */
using System;
using System.IO;
using Obvodex.STFamily;

namespace Obvodex.STFamily.Example
{
    /// <summary>
    /// Finds a pad, lays out a container with a button, gathers the pen's strokes in the container
    /// until the button is pressed, and saves them as a signature file and a PNG image in the
    /// folder named on the command line.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var manager = new STFamilyDevicesManager();
            int padCount = manager.GetNumberOfSTFamilyDevices();
            Console.WriteLine("Pads found: " + padCount);
            // Returns 1 before any pad is opened, so nothing needs closing on this path.
            if (padCount == 0 || args.Length == 0)
            {
                Console.WriteLine(padCount == 0 ? "No pad is attached." : "Name an output folder.");
                return 1;
            }

            ISTFamilyDevice pad = null;
            // Index 0 exists because padCount is above 0, and the manager reuses the list from the
            // search it just made.
            manager.GetSTFamilyDevice(0, ref pad);
            if (pad.Open() != 0)
            {
                Console.WriteLine("The pad could not be opened.");
                return 1;
            }

            Console.WriteLine("Opened {0}, vendor 0x{1:X4}, product 0x{2:X4}, kernel {3}", pad.DeviceName, pad.VendorID, pad.ProductID, pad.KernalVersion);

            ISTFamilyDeviceDisplay deviceDisplay = null;
            pad.GetCurrentDisplay(ref deviceDisplay);
            var display = (STFamilyDeviceDisplay)deviceDisplay;
            // The button's Top of 52000 lies below the container's Bottom of 49151, so the two
            // rectangles do not overlap.
            var container = new STFamilyContainerRegion { Left = 0, Right = 65534, Top = 0, Bottom = 49151 };
            display.AddRegion(container);
            var button = new STFamilyButtonRegion { ContainerNumber = container.RegionNumber, Left = 45000, Right = 65534, Top = 52000, Bottom = 65534, Caption = "OK" };
            display.AddRegion(button);
            display.UploadAllRegions();

            var signature = new STSignature();
            int region = 0;
            ISTSignaturePoint point = null;
            pad.StartReading();
            // GetCoordinatePacket sets region to -1 when no report arrives within its wait, so a
            // pause in pen input ends capture just as the button does.
            for (pad.GetCoordinatePacket(ref region, ref point); region != -1 && region != button.RegionNumber; pad.GetCoordinatePacket(ref region, ref point))
            {
                // Packets from any other region are dropped.
                if (region == container.RegionNumber)
                {
                    signature.AddPoint((STSignaturePoint)point);
                }
            }

            Console.WriteLine(region == button.RegionNumber ? "The button was pressed." : "No more pen input came.");
            Directory.CreateDirectory(args[0]);
            string signatureFile = Path.Combine(args[0], "signature.txt");
            string imageFile = Path.Combine(args[0], "signature.png");
            Console.WriteLine("Wrote {0}: {1}", signatureFile, signature.SaveAsFile(signatureFile));
            Console.WriteLine("Wrote {0}: {1}", imageFile, signature.SaveAsImage(STSignature.ImageType.PNG, 400, 300, imageFile));
            // The pad goes back to idle only after both files are written, and is closed last.
            pad.StopReading();
            pad.Close();
            return 0;
        }
    }
}
