/*
 * Holds the backlight wiring of the hard keyboard's buttons: for each button name, the port it
 * sits on, the one bit it occupies there, and the byte values that mean on and off. MakeMap must
 * run before the static map is read. Each call builds a new dictionary and fills it from one of
 * two layouts, chosen by the keyboard map type. Every entry is created through Add or AddInv,
 * which differ only in whether the on value is 0 and the off value is the bit, or the reverse. The
 * shift and mask constants name bit positions in four groups, which the non-portable layout places
 * on ports 1 to 4.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure;

namespace HardKeyboardAdapter
{
    /// <summary>
    /// 硬键盘中白光命令的数据
    /// </summary>
    internal class ButtonBackLightControl
    {
        /// <summary>
        /// Bit positions 0 to 7 of the first group, which the non-portable layout puts on port 1.
        /// Each mask below shifts 1 left by its position, so TGC_MASK is 1 and HARMONIC_MASK is
        /// 128.
        /// </summary>
        internal const byte TGC_SHIFT = 0;
        internal const byte M_SHIFT = 1;
        internal const byte PW_SHIFT = 2;
        internal const byte CF_SHIFT = 3;
        internal const byte B_SHIFT = 4;
        internal const byte CW_SHIFT = 5;
        internal const byte PDI_SHIFT = 6;
        internal const byte HARMONIC_SHIFT = 7;

        internal const byte TGC_MASK = (1 << TGC_SHIFT);
        internal const byte M_MASK = (1 << M_SHIFT);
        internal const byte PW_MASK = (1 << PW_SHIFT);
        internal const byte CF_MASK = (1 << CF_SHIFT);
        internal const byte B_MASK = (1 << B_SHIFT);

        internal const byte CW_MASK = (1 << CW_SHIFT);
        internal const byte PDI_MASK = (1 << PDI_SHIFT);
        internal const byte HARMONIC_MASK = (1 << HARMONIC_SHIFT);

        /// <summary>
        /// The second group goes on port 2 in the non-portable layout. Positions restart at 0
        /// because each port has its own byte, so FREEZE_MASK and TGC_MASK are both 1 but address
        /// different ports.
        /// </summary>
        internal const byte FREEZE_SHIFT = 0;
        internal const byte AUTO_SHIFT = 1;
        internal const byte ROI_SHIFT = 2;
        internal const byte ALLKEYS_SHIFT = 3;
        internal const byte MEASURE_SHIFT = 4;
        internal const byte CLEAR_SHIFT = 5;
        internal const byte ZOOM_SHIFT = 6;
        internal const byte CURSOR_SHIFT = 7;

        internal const byte FREEZE_MASK = (1 << FREEZE_SHIFT);
        internal const byte AUTO_MASK = (1 << AUTO_SHIFT);
        internal const byte ROI_MASK = (1 << ROI_SHIFT);
        internal const byte ALLKEYS_MASK = (1 << ALLKEYS_SHIFT);
        internal const byte MEASURE_MASK = (1 << MEASURE_SHIFT);
        internal const byte CLEAR_MASK = (1 << CLEAR_SHIFT);
        internal const byte ZOOM_MASK = (1 << ZOOM_SHIFT);
        internal const byte CURSOR_MASK = (1 << CURSOR_SHIFT);

        /// <summary>
        /// The third group goes on port 3 in the non-portable layout; ENTER_MASK is 1 and D4D_MASK
        /// is 128.
        /// </summary>
        internal const byte ENTER_SHIFT = 0;
        internal const byte ROTATION_STEER_SHIFT = 1;
        internal const byte DEPTH_SHIFT = 2;
        internal const byte RIGHT_SHIFT = 3;
        internal const byte LEFT_SHIFT = 4;
        internal const byte TVI_SHIFT = 5;
        internal const byte TD_SHIFT = 6;
        internal const byte D4D_SHIFT = 7;

        internal const byte ENTER_MASK = (1 << ENTER_SHIFT);
        internal const byte ROTATION_STEER_MASK = (1 << ROTATION_STEER_SHIFT);
        internal const byte DEPTH_MASK = (1 << DEPTH_SHIFT);
        internal const byte RIGHT_MASK = (1 << RIGHT_SHIFT);
        internal const byte LEFT_MASK = (1 << LEFT_SHIFT);
        internal const byte TVI_MASK = (1 << TVI_SHIFT);
        internal const byte TD_MASK = (1 << TD_SHIFT);
        internal const byte D4D_MASK = (1 << D4D_SHIFT);

        /// <summary>
        /// The fourth group goes on port 4 in both layouts and uses only bits 0 to 3.
        /// </summary>
        internal const byte PRINT_SHIFT = 0;
        internal const byte STORE_TO_USB_SHIFT = 1;
        internal const byte STORE_TO_HDD_SHIFT = 2;
        internal const byte MD_LINE_SHIFT = 3;

        internal const byte PRINT_MASK = (1 << PRINT_SHIFT);
        internal const byte STORE_TO_USB_MASK = (1 << STORE_TO_USB_SHIFT);
        internal const byte STORE_TO_HDD_MASK = (1 << STORE_TO_HDD_SHIFT);
        internal const byte MD_LINE_MASK = (1 << MD_LINE_SHIFT);

        /// <summary>
        /// This is bit 5 of port 4, value 32. The non-portable branch of MakeMap writes the same
        /// value as a literal, while the portable branch uses 64.
        /// </summary>
        internal const byte Freeze2_MASK = (1 << 5);
        /// <summary>
        /// Maps each button name to its wiring. It is null until MakeMap first runs and is replaced
        /// as a whole on each later call, so any reference to an older dictionary keeps the older
        /// layout.
        /// </summary>
        public static Dictionary<AlsarenKbdBacklightNameEnum, ButtonBackLightControl> buttonBLCtrl;
        /// <summary>
        /// button的名称
        /// </summary>
        public AlsarenKbdBacklightNameEnum Name;

        /// <summary>
        /// 对应的port号
        /// </summary>
        public byte port;

        /// <summary>
        /// port号的on值
        /// </summary>
        public byte on;

        /// <summary>
        /// port号的off值
        /// </summary>
        public byte off;

        /// <summary>
        /// button在port上的mask
        /// </summary>
        public byte mask;

        /// <summary>
        /// 硬键盘的类型
        /// </summary>
        private const int PortableKeyboard = 1;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">backlight的名称</param>
        public ButtonBackLightControl(AlsarenKbdBacklightNameEnum name, byte portNumber, int bitMask, bool inverse = false)
        {
            Name = name;
            port = portNumber;

            // With inverse, on is the bit itself and off is 0. Without it, on is 0 and off is the
            // bit, so the on state is written as a cleared bit. In both cases mask equals
            // whichever of on and off holds the bit.
            if (inverse)
            {
                off = 0;
                // Only the low eight bits of bitMask are kept, so 256 would become 0. A bitMask of
                // 64 gives mask and on the value 0x40.
                mask = on = (byte)(0xff & bitMask);
            }
            else
            {
                // For a bitMask of 16, on is 0 and both mask and off are 0x10.
                on = 0;
                mask = off = (byte)(0xff & bitMask);
            }
        }

        /// <summary>
        /// Needs buttonBLCtrl to exist, which MakeMap creates first. Because the indexer assigns, a
        /// second call for the same name replaces the earlier entry instead of throwing.
        /// </summary>
        private static void Add(AlsarenKbdBacklightNameEnum name, byte port, int mask)
        {
            buttonBLCtrl[name] = new ButtonBackLightControl(name, port, mask, false);
        }

        /// <summary>
        /// Works like Add, but on is the bit itself. Both layouts use it only for TGC and ALLKEYS.
        /// </summary>
        private static void AddInv(AlsarenKbdBacklightNameEnum name, byte port, int mask)
        {
            buttonBLCtrl[name] = new ButtonBackLightControl(name, port, mask, true);
        }

        /// <summary>
        /// 初始化白光的数据。
        /// </summary>
        /// <param name="keyboardMapType"></param>
        internal static void MakeMap(int keyboardMapType)
        {
            // A fresh dictionary on each call drops every entry of an earlier layout before the
            // chosen layout is filled in.
            buttonBLCtrl = new Dictionary<AlsarenKbdBacklightNameEnum, ButtonBackLightControl>();

            // Map type 1 selects the portable layout. Every other value, including 0 and unknown
            // types, falls to the non-portable layout.
            if (keyboardMapType == PortableKeyboard)
            {
                // The portable layout moves many buttons to other ports and bits and writes them
                // as literal bit values: 128 is bit 7, 64 bit 6, 32 bit 5, 16 bit 4, 8 bit 3, 2
                // bit 1 and 1 bit 0. TGC gets a mask of 0 here, so its on, off and mask are all 0.
                AddInv(AlsarenKbdBacklightNameEnum.KBN_TGC, 1, 0);
                Add(AlsarenKbdBacklightNameEnum.KBN_M, 2, 64);
                Add(AlsarenKbdBacklightNameEnum.KBN_PW, 1, PW_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CF, 1, CF_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_B, 1, B_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CW, 3, 128);
                Add(AlsarenKbdBacklightNameEnum.KBN_PDI, 3, PDI_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_HARMONIC, 3, 32);

                Add(AlsarenKbdBacklightNameEnum.KBN_FREEZE, 3, 16);
                Add(AlsarenKbdBacklightNameEnum.KBN_AUTO, 1, 32);
                // Named masks appear where the portable bit matches the non-portable one, as for
                // ROI at port 2, bit 2.
                Add(AlsarenKbdBacklightNameEnum.KBN_ROI, 2, ROI_MASK);
                AddInv(AlsarenKbdBacklightNameEnum.KBN_ALLKEYS, 2, ALLKEYS_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_MEASURE, 2, MEASURE_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CLEAR, 2, CLEAR_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_ZOOM_BODYPATTERN, 1, 2);
                Add(AlsarenKbdBacklightNameEnum.KBN_CURSOR, 2, CURSOR_MASK);

                Add(AlsarenKbdBacklightNameEnum.KBN_ENTER, 3, ENTER_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_ROTATION_STEER, 3, ROTATION_STEER_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_DEPTH, 3, DEPTH_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_RIGHT, 2, 1);
                Add(AlsarenKbdBacklightNameEnum.KBN_LEFT, 3, 8);

                Add(AlsarenKbdBacklightNameEnum.KBN_TVI, 1, 64);
                Add(AlsarenKbdBacklightNameEnum.KBN_TD, 2, 2);
                Add(AlsarenKbdBacklightNameEnum.KBN_D4D, 1, D4D_MASK);

                Add(AlsarenKbdBacklightNameEnum.KBN_PRINT, 4, PRINT_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_STORE_TO_USB, 4, STORE_TO_USB_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_STORE_TO_HDD, 4, STORE_TO_HDD_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_MD_LINE, 4, MD_LINE_MASK);

                // In this layout Freeze2 sits on port 4 at value 64, which is bit 6.
                Add(AlsarenKbdBacklightNameEnum.KBN_Freeze2, 4, 64);
            }
            else
            {
                // In the non-portable layout each button takes its group's named mask on that
                // group's port. Ports 1 to 3 carry eight buttons each, and port 4 carries five.
                AddInv(AlsarenKbdBacklightNameEnum.KBN_TGC, 1, TGC_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_M, 1, M_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_PW, 1, PW_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CF, 1, CF_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_B, 1, B_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CW, 1, CW_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_PDI, 1, PDI_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_HARMONIC, 1, HARMONIC_MASK);

                Add(AlsarenKbdBacklightNameEnum.KBN_FREEZE, 2, FREEZE_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_AUTO, 2, AUTO_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_ROI, 2, ROI_MASK);
                AddInv(AlsarenKbdBacklightNameEnum.KBN_ALLKEYS, 2, ALLKEYS_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_MEASURE, 2, MEASURE_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CLEAR, 2, CLEAR_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_ZOOM_BODYPATTERN, 2, ZOOM_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_CURSOR, 2, CURSOR_MASK);

                Add(AlsarenKbdBacklightNameEnum.KBN_ENTER, 3, ENTER_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_ROTATION_STEER, 3, ROTATION_STEER_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_DEPTH, 3, DEPTH_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_RIGHT, 3, RIGHT_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_LEFT, 3, LEFT_MASK);

                Add(AlsarenKbdBacklightNameEnum.KBN_TVI, 3, TVI_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_TD, 3, TD_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_D4D, 3, D4D_MASK);

                Add(AlsarenKbdBacklightNameEnum.KBN_PRINT, 4, PRINT_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_STORE_TO_USB, 4, STORE_TO_USB_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_STORE_TO_HDD, 4, STORE_TO_HDD_MASK);
                Add(AlsarenKbdBacklightNameEnum.KBN_MD_LINE, 4, MD_LINE_MASK);

                // This is the same value as Freeze2_MASK, 32, on port 4.
                Add(AlsarenKbdBacklightNameEnum.KBN_Freeze2, 4, (1 << 5));
            }
        }
    }
}
