/*
 * Exercises PelnovanApi against printers described by plain .printer files in a temporary folder.
 * PrinterFolder creates a random folder, points PELNOVAN_PRINTERS at it and deletes it on Dispose.
 * xUnit builds a new test class instance for each test, so each test starts with an empty folder.
 * Tests write a printer's key-value lines with Printer, call the API, then check the returned
 * code, the rewritten printer file, image files written beside it, or values read back through
 * Info.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CaldeNix;
using Xunit;

// The stand-in reads PELNOVAN_PRINTERS, one value for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A temporary printer folder, named by PELNOVAN_PRINTERS while a test runs.
    /// </summary>
    public class PrinterFolder : IDisposable
    {
        /// <summary>
        /// A random name under the temp path gives each instance its own folder; the constructor
        /// creates it.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PrinterFolder()
        {
            Directory.CreateDirectory(Dir);
            // Each new instance repoints the variable, so the API sees only the newest folder.
            Environment.SetEnvironmentVariable("PELNOVAN_PRINTERS", Dir);
        }

        /// <summary>
        /// Creates or overwrites &lt;name&gt;.printer; the text is newline-separated key-value
        /// lines such as magport 4, and the default empty text gives a printer file with no
        /// settings.
        /// </summary>
        protected void Printer(string name, string text = "") => File.WriteAllText(Path.Combine(Dir, name + ".printer"), text);

        /// <summary>
        /// Lets tests check what the API wrote back into a printer file.
        /// </summary>
        protected string PrinterFile(string name) => File.ReadAllText(Path.Combine(Dir, name + ".printer"));

        /// <summary>
        /// The recursive delete also removes the image files the API writes beside the printer
        /// files.
        /// </summary>
        public void Dispose() => Directory.Delete(Dir, true);
    }

    public class PelnovanApiTests : PrinterFolder
    {
        /// <summary>
        /// len goes in as the buffer size, 64, and comes back as the byte count including a
        /// terminating zero, which is why one byte is dropped; for model CS-270, len returns 7 and
        /// the string is the first 6 bytes.
        /// </summary>
        static string Info(string printer, uint type)
        {
            byte[] data = new byte[64];
            uint len = (uint)data.Length;
            Assert.Equal(0u, PelnovanApi.PELNOVAN_GetDeviceInfo(printer, type, data, ref len));
            return Encoding.ASCII.GetString(data, 0, (int)len - 1);
        }

        static Bitmap Gray(int width, int height, byte value)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            // GDI+ pads Stride to a multiple of 4 bytes, so filling Stride * height also sets the
            // padding; at width 5 each row holds 8 bytes, of which only 5 are pixels.
            Marshal.Copy(Enumerable.Repeat(value, data.Stride * height).ToArray(), 0, data.Scan0, data.Stride * height);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// The header is followed by pixel repeated pixels times, so a 5 by 2 colour image with
        /// pixel 200,100,50 gives the header plus 30 bytes.
        /// </summary>
        static byte[] Image(string header, int pixels, params byte[] pixel) =>
            Encoding.ASCII.GetBytes(header).Concat(Enumerable.Repeat(pixel, pixels).SelectMany(p => p)).ToArray();

        [Fact]
        public void PrintOneCardWritesTheCallersLayers()
        {
            Printer("cs-270");
            Bitmap colour = new Bitmap(5, 2);
            using (Graphics g = Graphics.FromImage(colour))
                g.Clear(Color.FromArgb(200, 100, 50));
            // Only FrontBGR and FrontK are set, and the test then expects no file for the unset
            // BackBGR layer.
            SELDAZO_CARD_PRINT_PARAMETER job = new SELDAZO_CARD_PRINT_PARAMETER { FrontBGR = colour, FrontK = Gray(5, 2, 7) };

            Assert.Equal(0u, PelnovanApi.PELNOVAN_PrintOneCard("cs-270", job, new SELDAZO_HEATING_ENERGY(), new SELDAZO_SETTINGS()));

            // Bytes are expected in red, green, blue order as 200,100,50 even though the layer is
            // named BGR, and 10 pixels match the 5 by 2 size.
            Assert.Equal(Image("P6\n5 2\n255\n", 10, 200, 100, 50), File.ReadAllBytes(Path.Combine(Dir, "cs-270.1.FrontBGR.ppm")));
            // Only 10 gray bytes are expected, so the 3 padding bytes per row that Gray filled are
            // not written.
            Assert.Equal(Image("P5\n5 2\n255\n", 10, 7), File.ReadAllBytes(Path.Combine(Dir, "cs-270.1.FrontK.pgm")));
            Assert.False(File.Exists(Path.Combine(Dir, "cs-270.1.BackBGR.ppm")));
            // The caller's bitmap must still hold its colour after the call.
            Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), colour.GetPixel(4, 1).ToArgb());
            // One printed card raises the print count of a printer file with no count line to 1.
            Assert.Equal("1", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_PRINT_COUNT));
        }

        [Fact]
        public void ExtraDataGoesToTheHdcForResinTypesOnly()
        {
            // No printer name is given; with a zero handle the test expects the resin-back layer
            // as hdc5.pgm in the printer folder.
            Assert.Equal(0u, PelnovanApi.PELNOVAN_SetExtraDataToHDC(IntPtr.Zero, PelnovanApi.PELNOVAN_DATA_RESIN_BACK, Gray(3, 1, 9)));
            Assert.Equal(Image("P5\n3 1\n255\n", 3, 9), File.ReadAllBytes(Path.Combine(Dir, "hdc5.pgm")));

            // Type 3 is not one of the resin types and is expected to return 87.
            Assert.Equal(87u, PelnovanApi.PELNOVAN_SetExtraDataToHDC(IntPtr.Zero, 3, Gray(3, 1, 9)));
        }

        [Fact]
        public void MagTracksWrittenAreReadBackOnTheMagPort()
        {
            Printer("cs-270", "magport 4\n");
            // Flag 5 sets bits 0 and 2, and the assertions below show tracks 1 and 3 stored while
            // track 2 is skipped.
            MAG_TRACK_DATA2 written = new MAG_TRACK_DATA2 { byTrackFlag = 5 };
            Encoding.ASCII.GetBytes("%B1234^DOE?").CopyTo(written.szTrack1, 0);
            Encoding.ASCII.GetBytes("not written").CopyTo(written.szTrack2, 0);
            Encoding.ASCII.GetBytes(";5678?").CopyTo(written.szTrack3, 0);
            // The port passed must match the printer's magport line, 4 here.
            Assert.Equal(0u, PelnovanApi.PELNOVAN_WriteMagTrackData("cs-270", 4, written));

            // Flag 7 sets bits 0 to 2; track 2 comes back as 256 zero bytes because it was never
            // written.
            MAG_TRACK_DATA2 read = new MAG_TRACK_DATA2 { byTrackFlag = 7 };
            Assert.Equal(0u, PelnovanApi.PELNOVAN_ReadMagTrackData("cs-270", 4, ref read));
            Assert.Equal(written.szTrack1, read.szTrack1);
            Assert.Equal(new byte[256], read.szTrack2);
            Assert.Equal(written.szTrack3, read.szTrack3);

            // Port 3 differs from the configured magport 4, so both write and read are expected to
            // return 2.
            Assert.Equal(2u, PelnovanApi.PELNOVAN_WriteMagTrackData("cs-270", 3, written));
            Assert.Equal(2u, PelnovanApi.PELNOVAN_ReadMagTrackData("cs-270", 3, ref read));
        }

        [Fact]
        public void CardLowAlertNeedsTheMessageSetting()
        {
            // The printer file starts with cardlow 1; the alert checked below depends on that line
            // together with the message setting.
            Printer("cs-270", "cardlow 1\n");
            byte mssg = 0, sound = 0;
            Assert.Equal(0u, PelnovanApi.PELNOVAN_SetCardLowSettings("cs-270", 1, 0));
            Assert.Equal(0u, PelnovanApi.PELNOVAN_QueryCardLowSettings("cs-270", ref mssg, ref sound));
            Assert.Equal((1, 0), (mssg, sound));
            byte alert = 0;
            Assert.Equal(0u, PelnovanApi.PELNOVAN_CheckCardLowMssg("cs-270", ref alert));
            Assert.Equal(1, alert);

            // With message 0 and sound 1 the same printer reports no alert, so sound alone does
            // not raise it.
            PelnovanApi.PELNOVAN_SetCardLowSettings("cs-270", 0, 1);
            PelnovanApi.PELNOVAN_CheckCardLowMssg("cs-270", ref alert);
            Assert.Equal(0, alert);
        }

        [Fact]
        public void PasswordGuardsPasswordAndSecurityMode()
        {
            Printer("cs-270");
            // An empty old password is accepted while the printer file holds no password yet.
            Assert.Equal(0u, PelnovanApi.PELNOVAN_SetPassword("cs-270", "", "s3cret"));
            Assert.Equal(0u, PelnovanApi.PELNOVAN_SetSecurityMode("cs-270", "s3cret", 2));
            // The mode is stored in the printer file as a security line.
            Assert.Contains("security 2\n", PrinterFile("cs-270"));

            // Once a password exists, the empty old password is rejected with 86, as is a wrong
            // one for SetSecurityMode.
            Assert.Equal(86u, PelnovanApi.PELNOVAN_SetPassword("cs-270", "", "other"));
            Assert.Equal(86u, PelnovanApi.PELNOVAN_SetSecurityMode("cs-270", "wrong", 0));
        }

        [Fact]
        public void EnumUsbCardPrintersListsEachPrinterFile()
        {
            Printer("cs-270");
            Printer("cs-300");
            // A 4-byte buffer is too small: the call returns 122 and sets size to the 15 bytes
            // needed, 7 for cs-270 and its zero, 7 for cs-300 and its zero, and 1 for the closing
            // zero.
            uint size = 4;
            Assert.Equal(122u, PelnovanApi.PELNOVAN_EnumUSBCardPrinters(new byte[4], ref size));
            Assert.Equal(15u, size);

            // The second call uses exactly the reported size and must succeed.
            byte[] names = new byte[size];
            Assert.Equal(0u, PelnovanApi.PELNOVAN_EnumUSBCardPrinters(names, ref size));
            Assert.Equal("cs-270\0cs-300\0\0", Encoding.ASCII.GetString(names));
        }

        [Fact]
        public void CommandsAndCardMovesShowInDeviceInfo()
        {
            // Each line feeds one device-info type: serial, model, firmware and print count.
            Printer("cs-270", "serial A123\nmodel CS-270\nfirmware 1.2.0\ncount 9\n");
            Assert.Equal("A123", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_MFG_SERIAL));
            Assert.Equal("CS-270", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_MODEL_NAME));
            Assert.Equal("1.2.0", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_FIRMWARE_VERSION));

            // Resetting rewrites count 9 to 0, while an unknown command such as 999 returns 50.
            Assert.Equal(0u, PelnovanApi.PELNOVAN_DoCommand("cs-270", PelnovanApi.PELNOVAN_COMMAND_RESET_PRINT_COUNT));
            Assert.Equal("0", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_PRINT_COUNT));
            Assert.Equal(50u, PelnovanApi.PELNOVAN_DoCommand("cs-270", 999));

            // Both MoveCard and MoveCard3 update the value read through
            // PELNOVAN_DEVINFO_CARD_POSITION, which comes back as text; MoveCard with 2 is
            // expected to return 50.
            Assert.Equal(0u, PelnovanApi.PELNOVAN_MoveCard("cs-270", PelnovanApi.MOVE_CARD_TO_FLIPPER));
            Assert.Equal("6", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_CARD_POSITION));
            Assert.Equal(0u, PelnovanApi.PELNOVAN_MoveCard3("cs-270", PelnovanApi.MOVE_CARD_TO_STANDBY_POSITION));
            Assert.Equal("10", Info("cs-270", PelnovanApi.PELNOVAN_DEVINFO_CARD_POSITION));
            Assert.Equal(50u, PelnovanApi.PELNOVAN_MoveCard("cs-270", 2));

            byte[] data = new byte[3];
            uint len = 3;
            // A 3-byte buffer cannot hold CS-270 and its zero, so 122 comes back with len set to
            // the 7 bytes needed.
            Assert.Equal(122u, PelnovanApi.PELNOVAN_GetDeviceInfo("cs-270", PelnovanApi.PELNOVAN_DEVINFO_MODEL_NAME, data, ref len));
            Assert.Equal(7u, len);
            Assert.Equal(50u, PelnovanApi.PELNOVAN_GetDeviceInfo("cs-270", PelnovanApi.PELNOVAN_DEVINFO_RIBBON_INFO, data, ref len));
        }

        [Fact]
        public void PortsReaderAndStatusComeFromThePrinter()
        {
            // One printer file supplies both COM ports, the reader name and a raw status number.
            Printer("cs-270", "magport 4\nrfport 7\nreader CS Reader 0\nstatus 1280\n");
            uint mag = 0, rf = 0, status = 0;
            Assert.Equal(0u, PelnovanApi.PELNOVAN_FindComPort("cs-270", ref mag, ref rf));
            Assert.Equal((4u, 7u), (mag, rf));
            StringBuilder reader = new StringBuilder(64);
            Assert.Equal(0u, PelnovanApi.PELNOVAN_FindSCardReader("cs-270", reader));
            Assert.Equal("CS Reader 0", reader.ToString());
            Assert.Equal(0u, PelnovanApi.PELNOVAN_CheckPrinterStatus("cs-270", ref status));
            // The status line's number is expected back unchanged as the card-jam constant.
            Assert.Equal(PelnovanApi.PELNOVAN_DS_0500_CARD_JAM, status);
        }

        [Fact]
        public void StandbyIsKeptAndEraseNeedsARectangle()
        {
            Printer("cs-270");
            // Standby position and time are saved as two consecutive lines in the printer file.
            Assert.Equal(0u, PelnovanApi.PELNOVAN_SetStandbyParameters("cs-270", 2, 30));
            Assert.Contains("standbypos 2\nstandbytime 30\n", PrinterFile("cs-270"));

            Assert.Equal(0u, PelnovanApi.PELNOVAN_EraseCardArea("cs-270", 0, 0, 100, 50));
            // The same call with 100 as both first and third argument is rejected with 87, unlike
            // the 0 to 100 span above.
            Assert.Equal(87u, PelnovanApi.PELNOVAN_EraseCardArea("cs-270", 100, 0, 100, 50));
        }

        [Fact]
        public void UnknownPrinterIsNotFound()
        {
            // No Printer call is made, so cs-999 has no file and both calls are expected to return
            // 1801.
            byte mssg = 0, sound = 0;
            Assert.Equal(1801u, PelnovanApi.PELNOVAN_QueryCardLowSettings("cs-999", ref mssg, ref sound));
            Assert.Equal(1801u, PelnovanApi.PELNOVAN_PrintOneCard("cs-999", new SELDAZO_CARD_PRINT_PARAMETER(), new SELDAZO_HEATING_ENERGY(), new SELDAZO_SETTINGS()));
        }
    }
}
