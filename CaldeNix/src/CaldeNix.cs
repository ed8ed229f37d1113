namespace CaldeNix
{
    using System;
    using System.Drawing;

    // The PELNOVAN_JOB_PROPERTY class provides parameters to the PELNOVAN_CardWriteBitmap function during an add card printing job
    public class PELNOVAN_JOB_PROPERTY
    {

        /// <summary>
        /// Specifies the size of the card in printing.
        ///
        ///It can be one of the following values:
        ///0x00000000 CP80, Custom card size with 80.0mm length for proofing machine CP80
        ///0x00000002 86mmW Custom card size with 86.0mm length
        ///0x00000080 A1 One size "A4" is used in print function, recommend to get exact card properties by calling PELNOVAN_CardGetProperties function
        ///0x00000081 A2 The same as A1
        ///0x00000082 A3 The same as A1
        ///0x00000083 A4 The same as A1
        ///0x00000084 A5 The same as A1
        ///0x00000085 A6 The same as A1
        ///
        ///0x00000091 CR80 One size "CR80" is used in print function, recommend to get exact card properties by calling PELNOVAN_CardGetProperties function
        ///0x00000120 A1CUT
        ///0x00000121 A2CUT
        ///0x00000122 A3CUT
        ///0x00000123 A4CUT
        ///0x00000124 A5CUT
        /// </summary>
        public uint dwCardType;

        /// <summary>
        /// Specifies several special settings.
        ///
        ///If the printer type is CP40, it can include the following flags:
        ///0x00000000 Standard(default) The mode is used for general cards
        ///0x00000001 HighDen Set high heating for high definition printing
        ///0x00000002 LargeMargin Set larger bottom margin for large-margin(mag stripe) cards
        ///
        ///If the printer type is CP80 or CP80S, it can include the following flags:
        ///0x00000001 High Print with heating mode high(default)
        ///0x00000002 Normal Print with heating mode normal(for CP80)
        ///0x00000010 HeatEnergyMode Print with heating energy value(for CP80)
        ///The energy value is from SELDAZO_HEATING_ENERGY.chFrontDenYMC to .chBackSenResinK
        ///0x00000004 PointBack Rotate back image
        ///0x00000008 UVBoth Print both Y,M,C,T,V panels
        ///0x00000100 Brilliant Do brilliant process(for CP80S)
        ///
        ///If the printer type is CP90, it can include the following flags:
        ///0x00000000 (default) Standard YMC resin
        ///0x00000001 HighContrast Intense usage YMC resin
        ///0x00000100 RefValue HeatEnergy value reference
        ///
        ///Before that, the printer mode must be set using the PELNOVAN_PrintSetInfo function.
        /// </summary>
        public uint dwFlags;

        /// <summary>
        /// Flags to add the additional parameter
        /// </summary>
        public uint dwDataFlag;

        /// <summary>
        /// A window handle to own the dialog box. It can be null.
        /// </summary>
        public IntPtr hParentWnd;

        /// <summary>
        /// Specifies the orientation of the card in printing.
        ///0x00000000 LE Landscape mode, the frontside
        ///0x00000001 PE Portrait mode, the frontside
        ///0x00000002 LE1 Landscape mode, the backside
        ///0x00000003 PE1 Portrait mode, the backside
        /// </summary>
        public short shOrientation;

        /// <summary>
        /// The number for same cards to be printed, if any print data is required
        /// </summary>
        public short shCopies;

        /// <summary>
        ///0x00000000 Standard(default) Nomal print
        ///0x00000080 Proof Proofing mode, not consume tape
        ///0x00000100 SynBitmaps Print multiple cards with pre-mixed bitmaps(like Duplex)
        /// </summary>
        public uint dwCustomIndex;

        /// <summary>
        ///0x00000000 Standard(default value) Set very thin spacing on the edges and recommend for clear backing CP100-DX card
        ///0x00000002 Vinyl Recommend for CP100-DX with opaque backing card
        ///0x00000004 Vinyl CP100-DX with opaque backing card which is not flat
        ///0x00000008 Embossable PVC or synthetic material
        ///			 </summary>
        public uint dwFieldFlag;

        /// <summary>
        /// Specifies whether the card is transparent.
        /// 0(default) The card is non-transparent It uses Kp panel to print underlayer
        /// 1 The card is transparent It uses Kc panel to print underlayer
        /// </summary>
        public byte byTransparentCard;

        /// <summary>
        /// Upside Down Flipping
        ///0 A frontside to flip(default)
        ///1 A backside to flip
        ///2 Both front and backside to flip
        /// </summary>
        public byte byFlip;

        /// <summary>
        /// The thcickness of the card to be printed
        /// 0(default) The card thickness becomes 30mils
        /// 1 30mils
        /// 2 25mils
        /// 3 20mils
        /// 4 10mils
        /// </summary>
        public byte byCardThick;


        /// <summary>
        /// Specifies whether one or both of the card surfaces is printed. 
        ///0 The print is on both sides of the card(default)
        /// 1 The print is on one side of the card
        /// </summary>
        public byte byDuplex;

        /// <summary>
        /// Specifies whether the FULL panel to be printed
        /// On CP40, 0 The black panel is K
        /// On older model printers, 1 The black panel is O
        /// </summary>
        public byte byRibbonType;

        /// <summary>
        /// The value to represent PVC or other materials
        /// the PRINT COLOUR is darker. 0 Normal printing(default)
        /// 1 General default
        /// 5  PVC
        /// 10  T-Shirt
        /// </summary>
        public byte byPrintColor;

        /// <summary>
        /// Specifies if the K panel is printed with an image
        ///0 Print the image
        ///1 Do not print the image for monochrome cards
        /// </summary>
        public byte byDitherK;

        /// <summary>
        /// Set to a nonzero byte to turn the printed image by 180 degrees; 0 leaves it as is. Kept
        /// separate from byFlip, which chooses the side to flip.
        /// </summary>
        public byte byRotate180;

        /// <summary>
        /// A byte switch for printing as the 230e model; 0 leaves it off. Only the byte type is
        /// fixed here, so any other values come from the printer SDK.
        /// </summary>
        public byte byPrintAs230e;

    }


    // Defines The Export Of ZCardDrawParamEx
    public class SELDAZO_CARD_PRINT_PARAMETER
    {
        /// <summary>
        /// The orientation enumeration to be printed 
        /// </summary>
        public byte byOrientation;

        /// <summary>
        /// Thickness enumeration of the card
        /// </summary>
        public byte byCardThickness = 0;

        /// <summary>
        /// It is set to true if the card is transparent 
        /// </summary>
        public byte byTransparentCard = 0;

        // YMC Or Resin FrontSide

        /// <summary>
        /// It is set YMC Or Resin FrontSide Picture
        /// </summary>
        public Bitmap FrontBGR = null;

        /// <summary>
        /// It is set Front K Panel Bitmap
        /// </summary>
        public Bitmap FrontK = null;

        /// <summary>
        /// It is set Front O Panel Bitmap
        /// </summary>
        public Bitmap FrontO = null;

        // YMC Or Resin BackSide
        public Bitmap BackBGR = null;
        /// <summary>
        /// Back K panel bitmap, matching FrontK for the backside. It stays null unless assigned,
        /// and a null panel bitmap gives that panel no image.
        /// </summary>
        public Bitmap BackK = null;
        /// <summary>
        /// Back O panel bitmap, matching FrontO for the backside; null unless assigned.
        /// </summary>
        public Bitmap BackO = null;
    };


    /// <summary>
    ///  Heating thermal energy settings on CP80 series printers. 
    /// </summary>
    public class SELDAZO_HEATING_ENERGY
    {
        /// <summary>
        /// Signed bytes, so a value can be below zero; every field starts at 0. Only used when
        /// dwFlags carries HeatEnergyMode on CP80, which reads the range from chFrontDenYMC to
        /// chBackSenResinK, so the fields keep this order.
        /// </summary>
        public SByte  chFrontDenYMC = 0;
        public SByte  chFrontDenK = 0;
        public SByte  chFrontDenO = 0;
        public SByte  chFrontDenResinK = 0;
        public SByte  chBackDenYMC = 0;
        public SByte  chBackDenK = 0;
        public SByte  chBackDenO = 0;
        public SByte  chBackDenResinK = 0;
        /// <summary>
        /// The Sen group repeats the Den group field for field: front YMC, K, O, ResinK, then back
        /// YMC, K, O, ResinK. A new value added to one group needs its match in the other to keep
        /// the two groups parallel.
        /// </summary>
        public SByte  chFrontSenYMC = 0;
        public SByte  chFrontSenK = 0;
        public SByte  chFrontSenO = 0;
        public SByte  chFrontSenResinK = 0;
        public SByte  chBackSenYMC = 0;
        public SByte  chBackSenK = 0;
        public SByte  chBackSenO = 0;
        public SByte  chBackSenResinK = 0;
    };



    // For new printer  starting with CP80S Pro and CP80W Pro

    public class SELDAZO_SETTINGS
    {
        /// <summary>
        /// The only named setting in this class; everything after it is reserved and left at 0.
        /// </summary>
        public byte bSpecialO = 0;

        /// <summary>
        /// Reserved bytes start at bReserved2, so bSpecialO takes the first byte slot. Keep the
        /// count and order when adding a setting, and rename a reserved slot rather than inserting
        /// a new field.
        /// </summary>
        public byte bReserved2 = 0;
        public byte bReserved3 = 0;
        public byte bReserved4 = 0;
        public byte bReserved5 = 0;
        public byte bReserved6 = 0;
        public byte bReserved7 = 0;
        public byte bReserved8 = 0;
        public byte bReserved9 = 0;
        public byte bReserved10 = 0;
        public byte bReserved11 = 0;
        public byte bReserved12 = 0;
        public byte bReserved13 = 0;
        public byte bReserved14 = 0;
        public byte bReserved15 = 0;
        public byte bReserved16 = 0;

        /// <summary>
        /// Int16 reserved values, signed, all starting at 0.
        /// </summary>
        public Int16 wReserved1 = 0;
        public Int16 wReserved2 = 0;
        public Int16 wReserved3 = 0;
        public Int16 wReserved4 = 0;
        public Int16 wReserved5 = 0;
        public Int16 wReserved6 = 0;
        public Int16 wReserved7 = 0;
        public Int16 wReserved8 = 0;

        /// <summary>
        /// UInt32 reserved values, all starting at 0.
        /// </summary>
        public UInt32 dwReserved1 = 0;
        public UInt32 dwReserved2 = 0;
        public UInt32 dwReserved3 = 0;
        public UInt32 dwReserved4 = 0;		 
    };


    /// <summary>
    /// Magnetic stripe data for PELNOVAN_ReadMagTrackData and PELNOVAN_WriteMagTrackData.
    /// </summary>
    public class MAG_TRACK_DATA2
    {
        /// <summary>
        /// Track buffers of 256 bytes each, the size the native struct holds.
        /// </summary>
        public byte[] szTrack1 = new byte[256];
        public byte[] szTrack2 = new byte[256];
        public byte[] szTrack3 = new byte[256];

        /// <summary>
        /// Bit 1 for track 1, bit 2 for track 2, bit 4 for track 3.
        /// </summary>
        public byte byTrackFlag = 0;
        public byte byEncodeMode = 0;
        public byte byCoercivity = 0;
        public byte byT2BPI = 0;
        public byte byRawLenT1 = 0;
        public byte byRawLenT2 = 0;
        public byte byRawLenT3 = 0;
    };
}
