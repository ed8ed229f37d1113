/*
 * Exposes a native card-printer library to .NET code through static members. Public constants name
 * the ribbon, card, flag, status, info, command and position codes. Private P/Invoke declarations
 * bind the native entry points, and public wrappers call them. Most wrappers pass their arguments
 * straight through and return the native UInt32 result unchanged. Four wrappers do marshalling
 * work first. ApplyJobSetting merges job fields into the printer's DEVMODE. SetExtraDataToHDC and
 * PrintOneCard lock Bitmaps and describe them with BITMAP headers for the duration of the native
 * call. The mag-track read and write wrappers copy track bytes between the caller's struct and the
 * internal 256-byte layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;

namespace CaldeNix
{
    /// <summary>
    /// Holds no instance state: every member is a constant, a struct definition or a static method.
    /// Calls are independent of one another, and most name the target printer by its string. The
    /// native library is loaded on first use of any of its P/Invoke entry points.
    /// </summary>
    public class PelnovanApi
    {
        // ========== Ribbon types ==========
        public const uint PELNOVAN_RIBBON_TYPE_YMCKO = 0;
        /// <summary>
        /// The ribbon codes are not contiguous: 2 and 6 through 11 are absent. Compare against
        /// these names rather than iterating over a numeric range.
        /// </summary>
        public const uint PELNOVAN_RIBBON_TYPE_K = 1;
        public const uint PELNOVAN_RIBBON_TYPE_KO = 3;
        public const uint PELNOVAN_RIBBON_TYPE_YMCKOK = 4;
        public const uint PELNOVAN_RIBBON_TYPE_HALF_YMCKO = 5;
        public const uint PELNOVAN_RIBBON_TYPE_YMCKFO = 12;

        // ========== Card Types ==========        

        public const uint PELNOVAN_CARD_TYPE_BLANK_CARD = 0;
        /// <summary>
        /// With the blank card's 0 on the line above, the card type codes run consecutively from 0
        /// to 5. They are whole values, not bits, so they are compared for equality rather than
        /// combined.
        /// </summary>
        public const uint PELNOVAN_CARD_TYPE_SMART_CHIP_6PIN = 1;
        public const uint PELNOVAN_CARD_TYPE_SMART_CHIP_8PIN = 2;
        public const uint PELNOVAN_CARD_TYPE_MAG_STRIP = 3;
        public const uint PELNOVAN_CARD_TYPE_CHIP_MAG_STRIP = 4;
        public const uint PELNOVAN_CARD_TYPE_ADHESIVE_CARD = 5;

        // ========== Job Flags ==========        

        public const uint PELNOVAN_FLAG_NOT_SHOW_ERROR_MSG_DLG = 0x0000_0001;
        /// <summary>
        /// Each job flag is a single bit, so flags combine with OR. For example,
        /// NOT_SHOW_ERROR_MSG_DLG | WATCH_JOB_PRINTED = 0x0000_0001 | 0x0000_0400 = 0x0000_0401.
        /// ApplyJobSetting copies the combined value into dwFlags as given.
        /// </summary>
        public const uint PELNOVAN_FLAG_WAIT_MSG_DONE = 0x0000_0002;
        public const uint PELNOVAN_FLAG_NOT_SHOW_CLEAN_MSG = 0x0000_0100;
        public const uint PELNOVAN_FLAG_WATCH_JOB_PRINTED = 0x0000_0400;
        public const uint PELNOVAN_FLAG_NOT_EJECT_CARD_AFTER_PRINTED = 0x0000_8000;
        public const uint PELNOVAN_FLAG_MOVE_CARD_TO_STANDBY_AFTER_PRINTED = 0x00010000;

        /// <summary>
        /// These data flags are single bits (0x2 and 0x10), so both can be set at once as 0x12.
        /// ApplyJobSetting copies them into dwDataFlag.
        /// </summary>
        public const uint PELNOVAN_DATAFLAG_RESIN_FRONT = 0x0000_0002;
        public const uint PELNOVAN_DATAFLAG_RESIN_BACK = 0x0000_0010;

        // ========== Job Property Setting Flags ==========        
        public const uint FF_CARD_TYPE = 0x0000_0001;
        /// <summary>
        /// Each field flag is one bit, named after a job-property field. ApplyJobSetting copies the
        /// combined value into dwFieldFlag unchanged. For example, FF_COPIES | FF_DUPLEX = 0x40 |
        /// 0x100 = 0x140. FF_ALL_FIELDS sets all 32 bits.
        /// </summary>
        public const uint FF_FLAGS = 0x0000_0002;
        public const uint FF_DATA_FLAG = 0x0000_0004;
        public const uint FF_PARENT_HWND = 0x0000_0008;
        public const uint FF_ORIENTATION = 0x0000_0020;
        public const uint FF_COPIES = 0x0000_0040;
        public const uint FF_CUSTOM_INDEX = 0x0000_0080;
        public const uint FF_DUPLEX = 0x0000_0100;
        public const uint FF_RIBBON_TYPE = 0x0000_0200;
        public const uint FF_PRINT_COLOR = 0x0000_0400;
        public const uint FF_DITHER_K = 0x0000_0800;
        public const uint FF_LAMIN = 0x0000_1000;
        public const uint FF_ALL_FIELDS = 0xFFFF_FFFF;

        // ========== Print Sides ==========
        public const uint PELNOVAN_DUPLEX_PRINT_FRONT_SIDE = 1;
        public const uint PELNOVAN_DUPLEX_PRINT_BACK_SIDE = 2;

        // ========== Resin Data ==========
        public const uint PELNOVAN_DATA_RESIN_FRONT = 2;
        public const uint PELNOVAN_DATA_RESIN_BACK = 5;

        // ========== Job Status ==========        

        public const int WM_PELNOVAN_PRINTER = 0x5555;
        public const int MSG_JOB_BEGIN = 0x0001;
        public const int MSG_PRINT_ONE_PAGE = 0x0003;
        public const int MSG_PRINT_ONE_COPY = 0x0004;
        public const int MSG_JOB_END = 0x0006;
        public const int MSG_DEVICE_STATUS = 0x0007;
        public const int MSG_JOB_CANCELED = 0x000C;
        public const int MSG_JOB_PRINTED = 0x0018;


        // ========== Device Status ==========        

        public const uint PELNOVAN_DS_BUSY = 0x0008_0000;
        public const uint PELNOVAN_DS_OFFLINE = 0x0000_0080;
        public const uint PELNOVAN_DS_PRINTING = 0x0000_0002;
        public const uint PELNOVAN_DS_PROCESSING_DATA = 0x0000_0005;
        public const uint PELNOVAN_DS_SENDING_DATA = 0x0000_0006;
        public const uint PELNOVAN_DS_CARD_MISMATCH = 0x0001_00FE;
        public const uint PELNOVAN_DS_CMD_SEQ_ERROR = 0x0003_01FE;
        public const uint PELNOVAN_DS_SRAM_ERROR = 0x0003_0001;
        public const uint PELNOVAN_DS_SDRAM_ERROR = 0x0003_0101;
        public const uint PELNOVAN_DS_ADC_ERROR = 0x0003_0201;
        public const uint PELNOVAN_DS_NVRAM_ERROR = 0x0003_0301;
        public const uint PELNOVAN_DS_SDRAM_CHECKSUM_ERROR = 0x0003_0302;
        public const uint PELNOVAN_DS_WRITE_FAIL = 0x001F;
        public const uint PELNOVAN_DS_READ_FAIL = 0x002F;
        /// <summary>
        /// These codes carry their hex value in their name. A status of 0x0501 therefore maps to
        /// PELNOVAN_DS_0501_CARD_JAM, and several names repeat a meaning under different numbers.
        /// </summary>
        public const uint PELNOVAN_DS_0100_COVER_OPEN = 0x0100;
        public const uint PELNOVAN_DS_0101_FLIPPER_COVER_OPEN = 0x0101;
        public const uint PELNOVAN_DS_0200_IC_MISSING = 0x0200;
        public const uint PELNOVAN_DS_0201_RIBBON_MISSING = 0x0201;
        public const uint PELNOVAN_DS_0202_RIBON_MISMATCH = 0x0202;
        public const uint PELNOVAN_DS_0203_RIBBON_TYPE_ERROR = 0x0203;
        public const uint PELNOVAN_DS_0300_RIBBON_SEARCH_FAIL = 0x0300;
        public const uint PELNOVAN_DS_0301_RIBBON_OUT = 0x0301;
        public const uint PELNOVAN_DS_0302_PRINT_FAIL = 0x0302;
        public const uint PELNOVAN_DS_0303_PRINT_FAIL = 0x0303;
        public const uint PELNOVAN_DS_0304_RIBBON_OUT = 0x0304;
        public const uint PELNOVAN_DS_0400_CARD_OUT = 0x0400;
        public const uint PELNOVAN_DS_0500_CARD_JAM = 0x0500;
        public const uint PELNOVAN_DS_0501_CARD_JAM = 0x0501;
        public const uint PELNOVAN_DS_0502_CARD_JAM = 0x0502;
        public const uint PELNOVAN_DS_0503_CARD_JAM = 0x0503;
        public const uint PELNOVAN_DS_0504_CARD_JAM = 0x0504;
        public const uint PELNOVAN_DS_0505_CARD_JAM = 0x0505;
        public const uint PELNOVAN_DS_0506_CARD_JAM = 0x0506;
        public const uint PELNOVAN_DS_0507_CARD_JAM = 0x0507;
        public const uint PELNOVAN_DS_0600_CARD_MISMATCH = 0x0600;
        public const uint PELNOVAN_DS_0700_CAM_ERROR = 0x0700;
        public const uint PELNOVAN_DS_0800_FLIPPER_ERROR = 0x0800;
        public const uint PELNOVAN_DS_0900_NVRAM_ERROR = 0x0900;
        public const uint PELNOVAN_DS_1000_RIBBON_ERROR = 0x1000;
        public const uint PELNOVAN_DS_1100_RBN_TAKE_CALIB_FAIL = 0x1100;
        public const uint PELNOVAN_DS_1101_RBN_SUPPLY_CALIB_FAIL = 0x1101;
        public const uint PELNOVAN_DS_1200_ADC_ERROR = 0x1200;
        public const uint PELNOVAN_DS_1300_FW_ERROR = 0x1300;
        public const uint PELNOVAN_DS_1400_POWER_SUPPLY_ERROR = 0x1400;

        // ========== Device Info Types ==========

        public const uint PELNOVAN_DEVINFO_MFG_SERIAL = 1;
        public const uint PELNOVAN_DEVINFO_MODEL_NAME = 2;
        public const uint PELNOVAN_DEVINFO_FIRMWARE_VERSION = 3;
        public const uint PELNOVAN_DEVINFO_RIBBON_INFO = 4;
        public const uint PELNOVAN_DEVINFO_PRINT_COUNT = 5;
        public const uint PELNOVAN_DEVINFO_CARD_POSITION = 6;
        public const uint PELNOVAN_DEVINFO_UNCLEAN_COUNT = 7;
        public const uint PELNOVAN_DEVINFO_SAVE_MAINTENANCE_INFO = 8;
        public const uint PELNOVAN_DEVINFO_ATTACHED_MODULE = 9;

        // ========== Printer Commands ==========

        public const uint PELNOVAN_COMMAND_RESET_PRINTER = 100;
        public const uint PELNOVAN_COMMAND_CLEAN_CARD_PATH = 105;
        public const uint PELNOVAN_COMMAND_RESET_PRINT_COUNT = 106;
        public const uint PELNOVAN_COMMAND_FLIP_CARD = 202;
        public const uint PELNOVAN_COMMAND_AUTO_FEED_FROM_FLIPPER_ON = 203;
        public const uint PELNOVAN_COMMAND_AUTO_FEED_FROM_FLIPPER_OFF = 204;
        public const uint PELNOVAN_COMMAND_RESET_PRINTER_CLEAR_JAM = 205;
        public const uint PELNOVAN_COMMAND_TIGHTEN_RIBBON = 206;
        public const uint PELNOVAN_COMMAND_ERASE_CARD_BY_DRIVER = 207;
        public const uint PELNOVAN_COMMAND_DETECT_CARD_EMPTY = 209;

        /// <summary>
        /// These position codes are passed as dwPosition to PELNOVAN_MoveCard or
        /// PELNOVAN_MoveCard3. Values 2, 8 and 9 are not defined in this class.
        /// </summary>
        public const uint MOVE_CARD_TO_IC_ENCODER = 1;
        public const uint MOVE_CARD_TO_RFID_ENCODER = 3;
        public const uint MOVE_CARD_TO_REJECT_BOX = 4;
        public const uint MOVE_CARD_TO_HOPPER = 5;
        public const uint MOVE_CARD_TO_FLIPPER = 6;
        public const uint MOVE_CARD_TO_PRINT_FROM_FLIPPER = 7;
        public const uint MOVE_CARD_TO_STANDBY_POSITION = 10;

        /// <summary>
        /// Passed by reference to native code, so field order and widths must stay exactly as
        /// declared. Adding, removing or reordering a field changes every later offset and the
        /// Marshal.SizeOf result written into dwSize. The four string fields marshal as wide-string
        /// pointers, and ApplyJobSetting leaves them null, so they are sent as null pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct _PELNOVAN_JOB_PROPERTY
        {
            /// <summary>
            /// ApplyJobSetting fills this from Marshal.SizeOf of this struct, the marshalled size
            /// rather than any managed size.
            /// </summary>
            public UInt32 dwSize;
            public UInt32 dwCardType;
            public UInt32 dwFlags;
            public UInt32 dwDataFlag;
            public IntPtr hParentWnd;
            public IntPtr hReserved1;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pReserved1;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pReserved2;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pReserved3;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pReserved4;
            /// <summary>
            /// The orientation and copy count are 16-bit signed fields, so a copy count above 32767
            /// cannot be represented.
            /// </summary>
            public Int16 shOrientation;
            public Int16 shCopies;
            public Int16 shReserved1;
            public Int16 shReserved2;
            public UInt32 dwCustomIndex;
            public UInt32 dwFieldFlag;
            public UInt32 dwReserved3;
            public UInt32 dwReserved4;
            public ushort wReserved1;// 0
            public byte bReserved1;
            public byte byPrintAs230e; // 3 0 = not 0 = print as 230 mode
            public byte byTransparentCard; // 3 0 = not transparent card 1 = transparent card
            public byte byFlip;
            public byte byReserved1;
            public byte byCardThick; //  111 1 2 3 0 = not set.
            public byte byDuplex; // 7
            public byte byRibbonType; // 8
            public byte byPrintColor; // 9
            public byte byDitherK; // 10   0 = different YMC on front and back, 1 = same
            public byte byReserved5;
            public byte byReserved6;
            public byte byReserved7;
            public byte byRotate180; // 14   0 = not roate  non-zero = rotate 180 degrees
        };
        /// <summary>
        /// The second argument is a device context. The wrapper always passes IntPtr.Zero here and
        /// supplies the settings through the DEVMODE pointer instead.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_ApplyJobSettingW(string szPrinter, IntPtr hDC, IntPtr lpInDevMode, ref _PELNOVAN_JOB_PROPERTY lpInJobProp);

        /// <summary>
        /// The native call writes the printer status into the ref argument. That value can then be
        /// compared with the PELNOVAN_DS_ constants.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_CheckPrinterStatusW(string szPrinter, ref UInt32 lpdwStatus);

        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_DoCommandW(string szPrinter, UInt32 dwCommand);

        /// <summary>
        /// The native call reports two port numbers through the two ref arguments, one for the
        /// magnetic encoder and one for RF.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_FindComPortW(string szPrinter, ref UInt32 lpdwMagPort, ref UInt32 lpdwRFPort);

        /// <summary>
        /// A StringBuilder marshals as a writable wide-character buffer sized to its Capacity. The
        /// caller must give it enough capacity before the call.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_FindSCardReaderW(string szPrinter, StringBuilder szReaderNameW);

        /// <summary>
        /// Has no StructLayout attribute, but C# structs default to sequential layout, so fields
        /// marshal in declaration order. Each lp pointer is either IntPtr.Zero or the address of a
        /// BITMAP header that PrintOneCard allocates and frees around the single native call.
        /// </summary>
        internal struct _SELDAZO_CARD_PRINT_PARAMETER
        {
            public UInt32 dwSize;
            public UInt32 dwReserve1;
            public UInt32 dwReserve2;
            public UInt32 dwFlags;
            public byte byOrientation;
            public byte byCardThickness;
            public byte byTransparentCard;
            public byte byReserve4;
            public byte byReserve5;
            public byte byReserve6;
            public byte byReserve7;
            public byte byReserve8;
            public IntPtr lpFrontBGR;
            public IntPtr lpFrontK;
            public IntPtr lpFrontO;
            public IntPtr lpBackBGR;
            public IntPtr lpBackK;
            public IntPtr lpBackO;
            public IntPtr lpReserve1;
            public IntPtr lpReserve2;
        };
        /// <summary>
        /// Because the buffer is marked [Out], data the native call writes into it is visible in
        /// the caller's array afterward. lpdwDataLen is read and written through the same ref.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_GetDeviceInfoW(string szPrinter, UInt32 dwInfoType, [Out] byte[] lpInfoData, ref UInt32 lpdwDataLen);

        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_MoveCardW(string szPrinter, UInt32 dwPosition);

        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_MoveCard3W(string szPrinter, UInt32 dwPosition);

        /// <summary>
        /// The fields follow the order and widths of the GDI BITMAP structure. In this file bmType
        /// is set to the tag value 0x5250 rather than left at zero. bmBits points into a locked
        /// System.Drawing bitmap and is valid only until that bitmap is unlocked.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct BITMAP
        {
            public Int32 bmType;        // type of bitmap
            public Int32 bmWidth;       // pixel width
            public Int32 bmHeight;      // pixel height
            public Int32 bmWidthBytes;  // width of one scanline in bytes
            public Int16 bmPlanes;      // number of planes
            public Int16 bmBitsPixel;   // bits per pixel
            public IntPtr bmBits;       // bitmap pixel bits
        }
        /// <summary>
        /// Shares its name with the public wrapper below. C# tells them apart by parameter list
        /// (ref BITMAP here, Bitmap there), so the wrapper's call binds to this import.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_SetExtraDataToHDC(IntPtr hDC, UInt32 dwType, UInt32 x, UInt32 y, ref BITMAP lpBmp);

        /// <summary>
        /// All three structs go by reference. The native code reads them directly from the
        /// marshalled copies built in PrintOneCard.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_PrintOneCardW(string szPrinter, ref _SELDAZO_CARD_PRINT_PARAMETER lpJobPara, ref _SELDAZO_HEATING_ENERGY lpHeatEnergy, ref _SELDAZO_SETTINGS lpHTSettings);

        /// <summary>
        /// The sixteen signed bytes each hold a value from -128 to 127. They form four groups of
        /// four (front and back, for each of the Den and Sen sets), and PrintOneCard copies them
        /// one by one from the caller's struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct _SELDAZO_HEATING_ENERGY
        {
            public sbyte chFrontDenYMC;
            public sbyte chFrontDenK;
            public sbyte chFrontDenO;
            public sbyte chFrontDenResinK;

            public sbyte chBackDenYMC;
            public sbyte chBackDenK;
            public sbyte chBackDenO;
            public sbyte chBackDenResinK;

            public sbyte chFrontSenYMC;
            public sbyte chFrontSenK;
            public sbyte chFrontSenO;
            public sbyte chFrontSenResinK;

            public sbyte chBackSenYMC;
            public sbyte chBackSenK;
            public sbyte chBackSenO;
            public sbyte chBackSenResinK;
        };

        /// <summary>
        /// Made of sixteen bytes, eight Int16 values and four UInt32 values in this order.
        /// PrintOneCard copies every field from the caller's struct, reserved ones included, so any
        /// nonzero reserved value the caller sets is passed on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct _SELDAZO_SETTINGS
        {
            public byte bSpecialO; /* special O for thermal head */
            public byte bReserved2;
            public byte bReserved3;
            public byte bReserved4;

            public byte bReserved5;
            public byte bReserved6;
            public byte bReserved7;
            public byte bReserved8;

            public byte bReserved9;
            public byte bReserved10;
            public byte bReserved11;
            public byte bReserved12;

            public byte bReserved13;
            public byte bReserved14;
            public byte bReserved15;
            public byte bReserved16;

            public Int16 wReserved1;
            public Int16 wReserved2;
            public Int16 wReserved3;
            public Int16 wReserved4;

            public Int16 wReserved5;
            public Int16 wReserved6;
            public Int16 wReserved7;
            public Int16 wReserved8;

            public UInt32 dwReserved1;
            public UInt32 dwReserved2;
            public UInt32 dwReserved3;
            public UInt32 dwReserved4;
        };

        /// <summary>
        /// Each track marshals as an inline array of exactly 256 bytes. WriteMagTrackData allocates
        /// all three track arrays at that size before calling native code. ReadMagTrackData copies
        /// 256 bytes out of each track that is flagged.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct _MAG_TRACK_DATA2
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szTrack1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szTrack2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szTrack3;
            public byte byTrackFlag;
            public byte byEncodeMode;
            public byte byCoercivity;
            public byte byT2BPI;
            public byte byRawLenT1;     // not used in driver
            public byte byRawLenT2;      // not used in driver
            public byte byRawLenT3;      // not used in driver
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] byReserve;
        }
        /// <summary>
        /// dwCOM is passed through unchanged. The struct goes by reference, so the native call can
        /// fill the track arrays and update byTrackFlag.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_ReadMagTrackDataW(
            string szPrinter, UInt32 dwCOM, ref _MAG_TRACK_DATA2 lpTrackData);

        /// <summary>
        /// Sends the struct by reference with all three track buffers marshalled inline, including
        /// tracks whose bit is not set in byTrackFlag.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_WriteMagTrackDataW(
        string szPrinter, UInt32 dwCOM, ref _MAG_TRACK_DATA2 lpTrackData);

        /// <summary>
        /// Both password strings marshal as wide strings.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_SetPasswordW(
        string szPrinter, string szCurrentPasswd, string szNewPasswdW);

        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_SetSecurityModeW(
        string szPrinter, string szCurrentPasswd, int nSecurityMode);

        /// <summary>
        /// The printer list comes back as raw bytes in the caller's array. CharSet has no effect on
        /// a byte[] argument. nBufferSize is passed by reference, so the native call can read and
        /// update it.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_EnumUSBCardPrintersA(
        byte[] szPrinter, ref UInt32 nBufferSize);

        /// <summary>
        /// The four integers describe the card area as left, top, right and bottom edges.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_EraseCardAreaW(string szPrinter, int nLeft, int nTop, int nRight, int Bottom);

        /// <summary>
        /// Position and time are single bytes, so each is limited to 0 through 255.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_SetStandbyParametersW(
            string szPrinter, byte nPos, byte nTime);

        /// <summary>
        /// Both settings come back through the ref bytes.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_QueryCardLowSettingsW(
            string szPrinter, ref byte byMssg, ref byte bySound);

        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_SetCardLowSettingsW(
                string szPrinter, byte byMssg, byte bySound);

        /// <summary>
        /// The message state comes back through the ref byte.
        /// </summary>
        [DllImport("PelnovanApiW.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 PELNOVAN_CheckCardLowMssgW(
            string szPrinter, ref byte byMssg);
        // Hglobal related API from kernel32
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        /// <summary>
        /// Together with GlobalLock, these manage the movable global memory handle that
        /// PrinterSettings uses for DEVMODE.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);
        /// <summary>
        /// ApplyJobSetting uses this to release the DEVMODE handle returned by GetHdevmode.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr hMem);
        /// <summary>
        /// Builds the internal job struct from the caller's JOB_PROPERTY, copying the settable
        /// fields and zeroing every reserved field and pointer. It then takes a fresh DEVMODE
        /// handle from printerSettings, locks it to get a pointer, and lets the native call apply
        /// the job to that DEVMODE. The result is written back with SetHdevmode before the handle
        /// is freed. The order matters: SetHdevmode reads the handle's contents, so freeing first
        /// would hand it released memory. The native return code comes back unchanged.
        /// </summary>
        public static UInt32 PELNOVAN_ApplyJobSetting(System.Drawing.Printing.PrinterSettings printerSettings, ref PELNOVAN_JOB_PROPERTY JobProp)
        {
            string szPrinter = printerSettings.PrinterName;
            UInt32 dwResult = 0;
            _PELNOVAN_JOB_PROPERTY jobProperty = new _PELNOVAN_JOB_PROPERTY();

            // The size is taken from the marshalled layout, so it tracks any change to the
            // struct's fields.
            jobProperty.dwSize = (UInt32)Marshal.SizeOf(typeof(_PELNOVAN_JOB_PROPERTY));
            jobProperty.dwCardType = JobProp.dwCardType;
            jobProperty.dwFlags = JobProp.dwFlags;
            jobProperty.dwDataFlag = JobProp.dwDataFlag;
            jobProperty.hParentWnd = JobProp.hParentWnd;
            // Reserved members are cleared explicitly, so nothing the caller holds reaches native
            // code through them.
            jobProperty.hReserved1 = IntPtr.Zero;
            jobProperty.pReserved1 = null;
            jobProperty.pReserved2 = null;
            jobProperty.pReserved3 = null;
            jobProperty.pReserved4 = null;
            jobProperty.shOrientation = JobProp.shOrientation;
            jobProperty.shCopies = JobProp.shCopies;
            jobProperty.shReserved1 = 0;
            jobProperty.shReserved2 = 0;
            jobProperty.dwCustomIndex = JobProp.dwCustomIndex;
            jobProperty.dwFieldFlag = JobProp.dwFieldFlag;
            jobProperty.dwReserved3 = 0;
            jobProperty.dwReserved4 = 0;
            jobProperty.wReserved1 = 0;
            jobProperty.bReserved1 = 0;
            jobProperty.byPrintAs230e = JobProp.byPrintAs230e;
            jobProperty.byTransparentCard = JobProp.byTransparentCard;
            jobProperty.byFlip = JobProp.byFlip;
            jobProperty.byReserved1 = 0;
            jobProperty.byCardThick = JobProp.byCardThick;
            jobProperty.byDuplex = JobProp.byDuplex;
            jobProperty.byRibbonType = JobProp.byRibbonType;
            jobProperty.byPrintColor = JobProp.byPrintColor;
            jobProperty.byDitherK = JobProp.byDitherK;
            jobProperty.byReserved5 = 0;
            jobProperty.byReserved6 = 0;
            jobProperty.byReserved7 = 0;
            jobProperty.byRotate180 = JobProp.byRotate180;

            // GetHdevmode allocates a new global handle holding a copy of the current DEVMODE on
            // each call. The caller owns it and must free it.
            nint hDevMode = printerSettings.GetHdevmode();
            // GlobalLock turns the movable handle into a pointer the native code can read and
            // write.
            nint DevMode = GlobalLock(hDevMode);
            // The device context argument is IntPtr.Zero, so the job is applied through the
            // DEVMODE pointer only.
            dwResult = PELNOVAN_ApplyJobSettingW(szPrinter, IntPtr.Zero, DevMode, ref jobProperty);
            // SetHdevmode copies the possibly modified DEVMODE back into printerSettings, so later
            // printing with these settings uses it.
            printerSettings.SetHdevmode(hDevMode);
            // Frees the copy made by GetHdevmode; printerSettings keeps its own copy from
            // SetHdevmode.
            GlobalFree(hDevMode);
            return dwResult;
        }
        /// <summary>
        /// Passes through to the native call. dwStatus then holds a device status code to compare
        /// with the PELNOVAN_DS_ constants.
        /// </summary>
        public static UInt32 PELNOVAN_CheckPrinterStatus(string szPrinter, ref UInt32 dwStatus)
        {
            return PELNOVAN_CheckPrinterStatusW(szPrinter, ref dwStatus);
        }

        /// <summary>
        /// Passes through with no checks. dwCommand is expected to be one of the PELNOVAN_COMMAND_
        /// values.
        /// </summary>
        public static UInt32 PELNOVAN_DoCommand(string szPrinter, UInt32 dwCommand)
        {
            return PELNOVAN_DoCommandW(szPrinter, dwCommand);
        }
        /// <summary>
        /// The native call writes into local variables, and those are then copied to the caller's
        /// refs. The refs are therefore overwritten whether or not the result reports success; both
        /// start at 0 before the call.
        /// </summary>
        public static UInt32 PELNOVAN_FindComPort(string szPrinter, ref UInt32 dwMagPort, ref UInt32 dwRFPort)
        {
            UInt32 res = 0;
            UInt32 magport = 0;
            UInt32 rfport = 0;
            res = PELNOVAN_FindComPortW(szPrinter, ref magport, ref rfport);
            dwMagPort = magport;
            dwRFPort = rfport;
            return res;
        }
        /// <summary>
        /// Passes the caller's StringBuilder straight through, so its capacity bounds the reader
        /// name that can be returned.
        /// </summary>
        public static UInt32 PELNOVAN_FindSCardReader(string szPrinter, StringBuilder szReaderName)
        {
            return PELNOVAN_FindSCardReaderW(szPrinter, szReaderName);
        }
        /// <summary>
        /// Passes through. The caller supplies a buffer and its length, and the native call fills
        /// the buffer and reports a length through dwDataLen.
        /// </summary>
        public static UInt32 PELNOVAN_GetDeviceInfo(string szPrinter, UInt32 dwInfoType, Byte[] lpInfoData, ref UInt32 dwDataLen)
        {
            return PELNOVAN_GetDeviceInfoW(szPrinter, dwInfoType, lpInfoData, ref dwDataLen);
        }
        /// <summary>
        /// Passes through to PELNOVAN_MoveCardW with a position code from the MOVE_CARD_TO_
        /// constants.
        /// </summary>
        public static UInt32 PELNOVAN_MoveCard(string szPrinter, UInt32 dwPosition)
        {
            return PELNOVAN_MoveCardW(szPrinter, dwPosition);
        }

        /// <summary>
        /// Takes the same arguments as PELNOVAN_MoveCard but calls a separate native entry point,
        /// PELNOVAN_MoveCard3W.
        /// </summary>
        public static UInt32 PELNOVAN_MoveCard3(string szPrinter, UInt32 dwPosition)
        {
            return PELNOVAN_MoveCard3W(szPrinter, dwPosition);
        }

        /// <summary>
        /// Locks the whole bitmap as 8 bits per pixel and describes the locked pixels with a BITMAP
        /// header placed at 0,0. It then unlocks only after the native call returns, so bmBits
        /// stays valid while native code reads it.
        /// </summary>
        public static UInt32 PELNOVAN_SetExtraDataToHDC(nint hDC, UInt32 dwType, Bitmap bmp)
        {
            UInt32 dwResult = 0;
            BITMAP lpBmp;

            Rectangle cloneRect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            // Locking fixes the pixel buffer in place. Rows are padded to a multiple of four
            // bytes, so Stride can exceed Width: a width of 1013 gives a stride of 1016.
            BitmapData bmpData = bmp.LockBits(cloneRect, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            // Uses the same tag as the headers built in PrintOneCard.
            lpBmp.bmType = 0x5250;
            lpBmp.bmWidth = bmpData.Width;
            lpBmp.bmHeight = bmpData.Height;
            lpBmp.bmWidthBytes = bmpData.Stride;
            lpBmp.bmPlanes = 1;
            lpBmp.bmBitsPixel = 8;
            // Scan0 is the address of the first row in the locked buffer. It becomes invalid once
            // UnlockBits runs.
            lpBmp.bmBits = bmpData.Scan0;
            dwResult = PELNOVAN_SetExtraDataToHDC(hDC, dwType, 0, 0, ref lpBmp);
            bmp.UnlockBits(bmpData);
            return dwResult;

        }

        /// <summary>
        /// Copies the heating energy and settings field by field into their internal structs. It
        /// then prepares each of the six image layers the caller supplied. For each layer it locks
        /// the bitmap (24 bits per pixel for the BGR layers, 8 for the K and O layers), builds a
        /// BITMAP header, copies the header into unmanaged memory, and stores that address in the
        /// job struct. A null layer leaves its pointer at IntPtr.Zero. After the single native
        /// call, every header allocated is freed and every bitmap locked is unlocked. Only
        /// orientation, card thickness and the transparent-card byte come from JobPara.
        /// </summary>
        public static UInt32 PELNOVAN_PrintOneCard(string szPrinter, SELDAZO_CARD_PRINT_PARAMETER JobPara, SELDAZO_HEATING_ENERGY HeatEnergy, SELDAZO_SETTINGS HTSettings)
        {
            UInt32 dwResult = 0;
            _SELDAZO_HEATING_ENERGY pHeatEnergy;
            pHeatEnergy.chFrontDenYMC = HeatEnergy.chFrontDenYMC;
            pHeatEnergy.chFrontDenK = HeatEnergy.chFrontDenK;
            pHeatEnergy.chFrontDenO = HeatEnergy.chFrontDenO;
            pHeatEnergy.chFrontDenResinK = HeatEnergy.chFrontDenResinK;
            pHeatEnergy.chBackDenYMC = HeatEnergy.chBackDenYMC;
            pHeatEnergy.chBackDenK = HeatEnergy.chBackDenK;
            pHeatEnergy.chBackDenO = HeatEnergy.chBackDenO;
            pHeatEnergy.chBackDenResinK = HeatEnergy.chBackDenResinK;
            pHeatEnergy.chFrontSenYMC = HeatEnergy.chFrontSenYMC;
            pHeatEnergy.chFrontSenK = HeatEnergy.chFrontSenK;
            pHeatEnergy.chFrontSenO = HeatEnergy.chFrontSenO;
            pHeatEnergy.chFrontSenResinK = HeatEnergy.chFrontSenResinK;
            pHeatEnergy.chBackSenYMC = HeatEnergy.chBackSenYMC;
            pHeatEnergy.chBackSenK = HeatEnergy.chBackSenK;
            pHeatEnergy.chBackSenO = HeatEnergy.chBackSenO;
            pHeatEnergy.chBackSenResinK = HeatEnergy.chBackSenResinK;

            _SELDAZO_SETTINGS pSettings;
            pSettings.bSpecialO = HTSettings.bSpecialO;
            pSettings.bReserved2 = HTSettings.bReserved2;
            pSettings.bReserved3 = HTSettings.bReserved3;
            pSettings.bReserved4 = HTSettings.bReserved4;
            pSettings.bReserved5 = HTSettings.bReserved5;
            pSettings.bReserved6 = HTSettings.bReserved6;
            pSettings.bReserved7 = HTSettings.bReserved7;
            pSettings.bReserved8 = HTSettings.bReserved8;
            pSettings.bReserved9 = HTSettings.bReserved9;
            pSettings.bReserved10 = HTSettings.bReserved10;
            pSettings.bReserved11 = HTSettings.bReserved11;
            pSettings.bReserved12 = HTSettings.bReserved12;
            pSettings.bReserved13 = HTSettings.bReserved13;
            pSettings.bReserved14 = HTSettings.bReserved14;
            pSettings.bReserved15 = HTSettings.bReserved15;
            pSettings.bReserved16 = HTSettings.bReserved16;
            pSettings.wReserved1 = HTSettings.wReserved1;
            pSettings.wReserved2 = HTSettings.wReserved2;
            pSettings.wReserved3 = HTSettings.wReserved3;
            pSettings.wReserved4 = HTSettings.wReserved4;
            pSettings.wReserved5 = HTSettings.wReserved5;
            pSettings.wReserved6 = HTSettings.wReserved6;
            pSettings.wReserved7 = HTSettings.wReserved7;
            pSettings.wReserved8 = HTSettings.wReserved8;
            pSettings.dwReserved1 = HTSettings.dwReserved1;
            pSettings.dwReserved2 = HTSettings.dwReserved2;
            pSettings.dwReserved3 = HTSettings.dwReserved3;
            pSettings.dwReserved4 = HTSettings.dwReserved4;


            // These pointers and headers start empty for each layer and are filled only inside
            // that layer's branch below.
            nint ptrFrontBGR = IntPtr.Zero;
            BITMAP FrontBGR;
            nint ptrFrontK = IntPtr.Zero;
            BITMAP FrontK;
            nint ptrFrontO = IntPtr.Zero;
            BITMAP FrontO;
            nint ptrBackBGR = IntPtr.Zero;
            BITMAP BackBGR;
            nint ptrBackK = IntPtr.Zero;
            BITMAP BackK;
            nint ptrBackO = IntPtr.Zero;
            BITMAP BackO;
            // Initialised to null so they are definitely assigned for the cleanup branches, which
            // reuse the same null tests on JobPara.
            System.Drawing.Imaging.BitmapData FrontBGRBmpData = null;
            System.Drawing.Imaging.BitmapData FrontKBmpData = null;
            System.Drawing.Imaging.BitmapData FrontOBmpData = null;
            System.Drawing.Imaging.BitmapData BackBGRBmpData = null;
            System.Drawing.Imaging.BitmapData BackKBmpData = null;
            System.Drawing.Imaging.BitmapData BackOBmpData = null;
            _SELDAZO_CARD_PRINT_PARAMETER pJobPara;
            // Set from the marshalled size of the job struct, as in ApplyJobSetting.
            pJobPara.dwSize = (UInt32)Marshal.SizeOf(typeof(_SELDAZO_CARD_PRINT_PARAMETER));
            pJobPara.dwReserve1 = 0;
            pJobPara.dwReserve2 = 0;
            // dwFlags is always sent as 0 by this wrapper, whatever the caller's JobPara holds.
            pJobPara.dwFlags = 0;
            pJobPara.byOrientation = JobPara.byOrientation;
            pJobPara.byCardThickness = JobPara.byCardThickness;
            pJobPara.byTransparentCard = JobPara.byTransparentCard;
            pJobPara.byReserve4 = 0;
            pJobPara.byReserve5 = 0;
            pJobPara.byReserve6 = 0;
            pJobPara.byReserve7 = 0;
            pJobPara.byReserve8 = 0;
            pJobPara.lpFrontBGR = IntPtr.Zero;
            pJobPara.lpFrontK = IntPtr.Zero;
            pJobPara.lpFrontO = IntPtr.Zero;
            pJobPara.lpBackBGR = IntPtr.Zero;
            pJobPara.lpBackK = IntPtr.Zero;
            pJobPara.lpBackO = IntPtr.Zero;
            pJobPara.lpReserve1 = IntPtr.Zero;
            pJobPara.lpReserve2 = IntPtr.Zero;
            // The BGR layer is locked as 24 bits per pixel, so each row holds three bytes per
            // pixel plus padding. A width of 1013 needs 3039 bytes and gets a stride of 3040.
            if (JobPara.FrontBGR != null)
            {
                Rectangle rec1 = new Rectangle(0, 0, JobPara.FrontBGR.Width, JobPara.FrontBGR.Height);
                FrontBGRBmpData = JobPara.FrontBGR.LockBits(rec1, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                FrontBGR.bmType = 0x5250;
                FrontBGR.bmWidth = FrontBGRBmpData.Width;
                FrontBGR.bmHeight = FrontBGRBmpData.Height;
                FrontBGR.bmWidthBytes = FrontBGRBmpData.Stride;
                FrontBGR.bmPlanes = 1;
                FrontBGR.bmBitsPixel = 24;
                FrontBGR.bmBits = FrontBGRBmpData.Scan0;
                // The header is copied into freshly allocated unmanaged memory because the job
                // struct stores only pointers. fDeleteOld is false because the new block holds no
                // earlier structure to release.
                ptrFrontBGR = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BITMAP)));
                Marshal.StructureToPtr(FrontBGR, ptrFrontBGR, false);
                pJobPara.lpFrontBGR = ptrFrontBGR;
            }
            // K and O layers are locked as one byte per pixel, matching bmBitsPixel 8.
            if (JobPara.FrontK != null)
            {
                Rectangle rec2 = new Rectangle(0, 0, JobPara.FrontK.Width, JobPara.FrontK.Height);
                FrontKBmpData = JobPara.FrontK.LockBits(rec2, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                FrontK.bmType = 0x5250;
                FrontK.bmWidth = FrontKBmpData.Width;
                FrontK.bmHeight = FrontKBmpData.Height;
                FrontK.bmWidthBytes = FrontKBmpData.Stride;
                FrontK.bmPlanes = 1;
                FrontK.bmBitsPixel = 8;
                FrontK.bmBits = FrontKBmpData.Scan0;
                ptrFrontK = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BITMAP)));
                Marshal.StructureToPtr(FrontK, ptrFrontK, false);
                pJobPara.lpFrontK = ptrFrontK;
            }
            if (JobPara.FrontO != null)
            {
                Rectangle rec3 = new Rectangle(0, 0, JobPara.FrontO.Width, JobPara.FrontO.Height);
                FrontOBmpData = JobPara.FrontO.LockBits(rec3, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                FrontO.bmType = 0x5250;
                FrontO.bmWidth = FrontOBmpData.Width;
                FrontO.bmHeight = FrontOBmpData.Height;
                FrontO.bmWidthBytes = FrontOBmpData.Stride;
                FrontO.bmPlanes = 1;
                FrontO.bmBitsPixel = 8;
                FrontO.bmBits = FrontOBmpData.Scan0;
                ptrFrontO = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BITMAP)));
                Marshal.StructureToPtr(FrontO, ptrFrontO, false);
                pJobPara.lpFrontO = ptrFrontO;

            }
            if (JobPara.BackBGR != null)
            {
                Rectangle rec4 = new Rectangle(0, 0, JobPara.BackBGR.Width, JobPara.BackBGR.Height);
                BackBGRBmpData = JobPara.BackBGR.LockBits(rec4, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                BackBGR.bmType = 0x5250;
                BackBGR.bmWidth = BackBGRBmpData.Width;
                BackBGR.bmHeight = BackBGRBmpData.Height;
                BackBGR.bmWidthBytes = BackBGRBmpData.Stride;
                BackBGR.bmPlanes = 1;
                BackBGR.bmBitsPixel = 24;
                BackBGR.bmBits = BackBGRBmpData.Scan0;
                ptrBackBGR = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BITMAP)));
                Marshal.StructureToPtr(BackBGR, ptrBackBGR, false);
                pJobPara.lpBackBGR = ptrBackBGR;

            }
            if (JobPara.BackK != null)
            {
                Rectangle rec5 = new Rectangle(0, 0, JobPara.BackK.Width, JobPara.BackK.Height);
                BackKBmpData = JobPara.BackK.LockBits(rec5, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                BackK.bmType = 0x5250;
                BackK.bmWidth = BackKBmpData.Width;
                BackK.bmHeight = BackKBmpData.Height;
                BackK.bmWidthBytes = BackKBmpData.Stride;
                BackK.bmPlanes = 1;
                BackK.bmBitsPixel = 8;
                BackK.bmBits = BackKBmpData.Scan0;
                ptrBackK = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BITMAP)));
                Marshal.StructureToPtr(BackK, ptrBackK, false);
                pJobPara.lpBackK = ptrBackK;

            }
            if (JobPara.BackO != null)
            {
                Rectangle rec6 = new Rectangle(0, 0, JobPara.BackO.Width, JobPara.BackO.Height);
                BackOBmpData = JobPara.BackO.LockBits(rec6, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                BackO.bmType = 0x5250;
                BackO.bmWidth = BackOBmpData.Width;
                BackO.bmHeight = BackOBmpData.Height;
                BackO.bmWidthBytes = BackOBmpData.Stride;
                BackO.bmPlanes = 1;
                BackO.bmBitsPixel = 8;
                BackO.bmBits = BackOBmpData.Scan0;
                ptrBackO = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BITMAP)));
                Marshal.StructureToPtr(BackO, ptrBackO, false);
                pJobPara.lpBackO = ptrBackO;
            }
            // Every supplied layer is still locked at this point, so each bmBits pointer the
            // native code follows refers to live pixel memory.
            dwResult = PELNOVAN_PrintOneCardW(szPrinter, ref pJobPara, ref pHeatEnergy, ref pSettings);

            // Cleanup repeats the setup's null tests, so exactly the layers that were locked and
            // allocated are released, each header once.
            if (JobPara.FrontBGR != null)
            {
                Marshal.FreeHGlobal(pJobPara.lpFrontBGR);
                JobPara.FrontBGR.UnlockBits(FrontBGRBmpData);
            }
            if (JobPara.FrontK != null)
            {
                Marshal.FreeHGlobal(pJobPara.lpFrontK);
                JobPara.FrontK.UnlockBits(FrontKBmpData);
            }
            if (JobPara.FrontO != null)
            {
                Marshal.FreeHGlobal(pJobPara.lpFrontO);
                JobPara.FrontO.UnlockBits(FrontOBmpData);
            }
            if (JobPara.BackBGR != null)
            {
                Marshal.FreeHGlobal(pJobPara.lpBackBGR);
                JobPara.BackBGR.UnlockBits(BackBGRBmpData);
            }
            if (JobPara.BackK != null)
            {
                Marshal.FreeHGlobal(pJobPara.lpBackK);
                JobPara.BackK.UnlockBits(BackKBmpData);
            }
            if (JobPara.BackO != null)
            {
                Marshal.FreeHGlobal(pJobPara.lpBackO);
                JobPara.BackO.UnlockBits(BackOBmpData);
            }
            return dwResult;
        }

        /// <summary>
        /// Forwards only the track selection and T2BPI, clearing the other settings. After a zero
        /// result it copies 256 bytes of each track whose bit is set in the byTrackFlag returned by
        /// the native call. Bits 1, 2 and 4 select tracks 1, 2 and 3, so a returned flag of 5
        /// copies tracks 1 and 3. The caller's arrays for those tracks must already hold at least
        /// 256 bytes, or Array.Copy throws. On a nonzero result the caller's arrays are left
        /// untouched.
        /// </summary>
        public static UInt32 PELNOVAN_ReadMagTrackData(string szPrinter, UInt32 dwCOM, ref MAG_TRACK_DATA2 lpTrackData)
        {
            UInt32 dwResult = 0;
            _MAG_TRACK_DATA2 pExportData;
            pExportData = new _MAG_TRACK_DATA2();
            pExportData.byTrackFlag = lpTrackData.byTrackFlag;
            pExportData.byEncodeMode = 0;
            pExportData.byCoercivity = 0;
            pExportData.byT2BPI = lpTrackData.byT2BPI;
            pExportData.byRawLenT1 = 0;
            pExportData.byRawLenT2 = 0;
            pExportData.byRawLenT3 = 0;
            dwResult = PELNOVAN_ReadMagTrackDataW(szPrinter, dwCOM, ref pExportData);
            // Zero is treated as success here, and only then are any track bytes copied out.
            if (dwResult == 0)
            {
                if ((pExportData.byTrackFlag & 1) == 1)
                {
                    Array.Copy(pExportData.szTrack1, lpTrackData.szTrack1, 256);
                }
                if ((pExportData.byTrackFlag & 2) == 2)
                {
                    Array.Copy(pExportData.szTrack2, lpTrackData.szTrack2, 256);
                }
                if ((pExportData.byTrackFlag & 4) == 4)
                {
                    Array.Copy(pExportData.szTrack3, lpTrackData.szTrack3, 256);
                }
            }

            return dwResult;
        }

        /// <summary>
        /// Copies all settings, including the raw lengths, into a fresh internal struct. The three
        /// track buffers are allocated at 256 zero bytes each. Only flagged tracks receive the
        /// caller's data, copied at the caller's array length. A 40-byte track 1 therefore goes out
        /// with bytes 40 to 255 as zero, and an unflagged track goes out as 256 zeros. A caller
        /// array longer than 256 makes Array.Copy throw before the native call. TrackData is taken
        /// by value, so the caller's copy is not changed.
        /// </summary>
        public static UInt32 PELNOVAN_WriteMagTrackData(string szPrinter, UInt32 dwCOM, MAG_TRACK_DATA2 TrackData)
        {
            UInt32 dwResult = 0;
            _MAG_TRACK_DATA2 pImportData;
            pImportData = new _MAG_TRACK_DATA2();
            pImportData.byTrackFlag = TrackData.byTrackFlag;
            pImportData.byEncodeMode = TrackData.byEncodeMode;
            pImportData.byCoercivity = TrackData.byCoercivity;
            pImportData.byT2BPI = TrackData.byT2BPI;
            pImportData.byRawLenT1 = TrackData.byRawLenT1;
            pImportData.byRawLenT2 = TrackData.byRawLenT2;
            pImportData.byRawLenT3 = TrackData.byRawLenT3;
            // All three buffers are allocated at full size, so the inline 256-byte arrays are
            // filled even for tracks that are not written.
            pImportData.szTrack1 = new byte[256];
            pImportData.szTrack2 = new byte[256];
            pImportData.szTrack3 = new byte[256];
            if ((pImportData.byTrackFlag & 1) == 1)
            {
                Array.Copy(TrackData.szTrack1, pImportData.szTrack1, TrackData.szTrack1.Length);
            }
            if ((pImportData.byTrackFlag & 2) == 2)
            {
                Array.Copy(TrackData.szTrack2, pImportData.szTrack2, TrackData.szTrack2.Length);
            }
            if ((pImportData.byTrackFlag & 4) == 4)
            {
                Array.Copy(TrackData.szTrack3, pImportData.szTrack3, TrackData.szTrack3.Length);
            }
            dwResult = PELNOVAN_WriteMagTrackDataW(szPrinter, dwCOM, ref pImportData);

            return dwResult;
        }

        /// <summary>
        /// Passes both passwords through. The result code is the only sign of whether the current
        /// password was accepted.
        /// </summary>
        public static UInt32 PELNOVAN_SetPassword(string szPrinter, string szCurrentPasswd, string szNewPasswd)
        {
            return PELNOVAN_SetPasswordW(szPrinter, szCurrentPasswd, szNewPasswd);
        }

        /// <summary>
        /// Passes through. nSecurityMode goes to native code as a plain int with no range check.
        /// </summary>
        public static UInt32 PELNOVAN_SetSecurityMode(string szPrinter, string szCurrentPasswd, int nSecurityMode)
        {
            return PELNOVAN_SetSecurityModeW(szPrinter, szCurrentPasswd, nSecurityMode);
        }

        /// <summary>
        /// Passes the caller's byte buffer and its size through. The native call can update
        /// nBufferSize, and the caller reads it back.
        /// </summary>
        public static UInt32 PELNOVAN_EnumUSBCardPrinters(byte[] szPrinter, ref UInt32 nBufferSize)
        {
            return PELNOVAN_EnumUSBCardPrintersA(szPrinter, ref nBufferSize);
        }

        /// <summary>
        /// Passes the four edges through in left, top, right, bottom order with no check that left
        /// is less than right or top less than bottom.
        /// </summary>
        public static UInt32 PELNOVAN_EraseCardArea(string szPrinter, int nLeft, int nTop, int nRight, int nBottom)
        {
            return PELNOVAN_EraseCardAreaW(szPrinter, nLeft, nTop, nRight, nBottom);
        }

        /// <summary>
        /// Passes the two byte values through unchanged.
        /// </summary>
        public static UInt32 PELNOVAN_SetStandbyParameters(string szPrinter, byte nPos, byte nTime)
        {
            return PELNOVAN_SetStandbyParametersW(szPrinter, nPos, nTime);
        }
           
        /// <summary>
        /// Both settings are written back through the caller's ref bytes.
        /// </summary>
        public static UInt32 PELNOVAN_QueryCardLowSettings
        (string szPrinter, ref byte byMssg, ref byte bySound)
        {
            return PELNOVAN_QueryCardLowSettingsW(szPrinter, ref byMssg, ref bySound);
        }

        /// <summary>
        /// Passes both bytes through. PELNOVAN_QueryCardLowSettings reads the same pair back.
        /// </summary>
        public static UInt32 PELNOVAN_SetCardLowSettings
        (string szPrinter, byte byMssg, byte bySound)        
        {
            return PELNOVAN_SetCardLowSettingsW(szPrinter, byMssg, bySound);
        }
       
        /// <summary>
        /// The current message state is written back through the caller's ref byte.
        /// </summary>
        public static UInt32 PELNOVAN_CheckCardLowMssg(string szPrinter, ref byte byMssg)
        {
            return PELNOVAN_CheckCardLowMssgW(szPrinter, ref byMssg);
        }
    }
}
