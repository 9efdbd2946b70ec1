/*
 * Supplies the program's images and its drag cursor from generated data rather than stored
 * resources. Each accepted image name yields a new blank bitmap, sized from a trailing _WxH in the
 * name, or 16x16 when there is none. DragCol yields a cursor file built in memory. The static
 * properties all go through one lazily created instance, whose GetObject override decides by name
 * alone. GetResourceSet packs the same blank bitmaps into a ResourceSet once and hands that cached
 * set to every later caller, whatever culture or flags they pass.
 */
using CommonClasses;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;

namespace KeyMagic.Properties
{
    public class Resources : ResourceManager
    {
        #region Fields

        /// <summary>
        /// Prefix marking ImgID members that are left out of the accepted names, so GetObject
        /// returns null for them instead of a blank bitmap.
        /// </summary>
        private const string Virtual = "Virtual_";
        /// <summary>
        /// The single instance behind ResourceManager; it stays null until that property is first
        /// read.
        /// </summary>
        private static Resources m_ResourceManager;
        /// <summary>
        /// Result of the first GetResourceSet call, reused by every later call regardless of the
        /// culture asked for.
        /// </summary>
        private static ResourceSet m_ResourceSet;
        /// <summary>
        /// Captures width and height from a name ending in _WxH: Cyl_87x87 gives 87 and 87,
        /// Mx_X_Blue_13x16 gives 13 wide and 16 high, and Sort_up does not match.
        /// </summary>
        private static readonly Regex m_RegexSize = new Regex(@"_(\d+)x(\d+)$");
        /// <summary>
        /// The names GetObject and GetResourceSet accept: every ImgID name without the Virtual_
        /// prefix plus this fixed list. GetObject tests DragCol before consulting this set.
        /// </summary>
        private static readonly MyHashSet<string> m_Hash_ImgNames = new MyHashSet<string>(
            Enum.GetNames(typeof(ImgID)).Where(x => !x.StartsWith(Virtual)).Concat(new[] {
                "Address_16x16",
                "AnonymPicture",
                "Build_50x50",
                "Build_64x64",
                "CenterAligned",
                "ComboBoxArrow_16x16",
                "Cyl_16x16",
                "Cyl_50x50",
                "Cyl_87x87",
                "CylArticle_16x16",
                "CylSuiting_16x16",
                "CylSuiting_64x64",
                "Del_16x16",
                "DragColInsert",
                "EposActive_16x16",
                "EposDeleted_16x16",
                "EposNotActive_16x16",
                "Equal_16x16",
                "ExclamationMark_16x16",
                "Export_16x16",
                "Export_64x64",
                "Find_16x16",
                "Find_Cancel_16x16",
                "FindDlg_16x16",
                "Goto_16x16",
                "Import_16x16",
                "Import_64x64",
                "Infos_16x16",
                "JournalCommon_50x50",
                "JournalCommon_64x64",
                "Key_16x16",
                "Key_50x50",
                "Key_64x64",
                "Key_87x87",
                "KeyArticle_16x16",
                "KeySuiting_16x16",
                "KeySuiting_64x64",
                "LeftAligned",
                "Line_16x16",
                "LineDashed_16x16",
                "LineDotted_16x16",
                "LineDouble_16x16",
                "LockSys_50x50",
                "LockSys_64x64",
                "LockSys_87x87",
                "Logo_DK_long",
                "MainCon",
                "Minus_16x16",
                "Mx_X_Blue_13x16",
                "Mx_X_Blue_16x16",
                "New_16x16",
                "OK_16x16",
                "OpenDlg_16x16",
                "OptDefault_16x16",
                "OptFeature_16x16",
                "OptMarked_16x16",
                "Order_48x48",
                "Order_64x64",
                "Person",
                "Person_16x16",
                "Person_64x64",
                "Plus_16x16",
                "Printer_16x16",
                "Rhombus_Grey_16x16",
                "RightAligned",
                "Save_16x16",
                "Settings_16x16",
                "Sort_down",
                "Sort_up",
                "Stop_16x16",
                "Struct_16x16",
                "StructOverview_16x16",
                "SynchSuiting_16x16",
                "Transparent_16x16",
                "Wait1_15x15",
                "Wait2_15x15",
                "Wait3_15x15",
                "Warning1_16x16",
                "Warning2_16x16",
                "YellowDot_16x16",
            }));

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so the only instance is the one ResourceManager creates. The base is given this
        /// type, but the GetObject and GetResourceSet overrides below answer without reading stored
        /// resources.
        /// </summary>
        private Resources() : base(typeof(Resources))
        {
        }

        #endregion

        #region Members

        /// <summary>
        /// Created on first access and reused afterwards; every static property below calls
        /// GetObject through it, so they all get the overridden behaviour.
        /// </summary>
        public static ResourceManager ResourceManager => m_ResourceManager ??= new Resources();

        /// <summary>
        /// Bytes of the 32x32 cursor file produced by _NewCursor, built anew on each read.
        /// </summary>
        public static byte[] DragCol => (byte[])ResourceManager.GetObject(nameof(DragCol));

        /// <summary>
        /// Each Bitmap property asks GetObject for its own name and casts the result. Since
        /// GetObject builds a new Bitmap per call, every read returns a fresh blank image sized by
        /// the name. A name outside the accepted set gives null.
        /// </summary>
        public static Bitmap Address_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Address_16x16));
        public static Bitmap AnonymPicture => (Bitmap)ResourceManager.GetObject(nameof(AnonymPicture));
        public static Bitmap Build_50x50 => (Bitmap)ResourceManager.GetObject(nameof(Build_50x50));
        public static Bitmap Build_64x64 => (Bitmap)ResourceManager.GetObject(nameof(Build_64x64));
        public static Bitmap CenterAligned => (Bitmap)ResourceManager.GetObject(nameof(CenterAligned));
        public static Bitmap ComboBoxArrow_16x16 => (Bitmap)ResourceManager.GetObject(nameof(ComboBoxArrow_16x16));
        public static Bitmap Cyl_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Cyl_16x16));
        public static Bitmap Cyl_50x50 => (Bitmap)ResourceManager.GetObject(nameof(Cyl_50x50));
        public static Bitmap Cyl_87x87 => (Bitmap)ResourceManager.GetObject(nameof(Cyl_87x87));
        public static Bitmap CylArticle_16x16 => (Bitmap)ResourceManager.GetObject(nameof(CylArticle_16x16));
        public static Bitmap CylSuiting_16x16 => (Bitmap)ResourceManager.GetObject(nameof(CylSuiting_16x16));
        public static Bitmap CylSuiting_64x64 => (Bitmap)ResourceManager.GetObject(nameof(CylSuiting_64x64));
        public static Bitmap Del_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Del_16x16));
        public static Bitmap DragColInsert => (Bitmap)ResourceManager.GetObject(nameof(DragColInsert));
        public static Bitmap EposActive_16x16 => (Bitmap)ResourceManager.GetObject(nameof(EposActive_16x16));
        public static Bitmap EposDeleted_16x16 => (Bitmap)ResourceManager.GetObject(nameof(EposDeleted_16x16));
        public static Bitmap EposNotActive_16x16 => (Bitmap)ResourceManager.GetObject(nameof(EposNotActive_16x16));
        public static Bitmap Equal_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Equal_16x16));
        public static Bitmap ExclamationMark_16x16 => (Bitmap)ResourceManager.GetObject(nameof(ExclamationMark_16x16));
        public static Bitmap Export_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Export_16x16));
        public static Bitmap Export_64x64 => (Bitmap)ResourceManager.GetObject(nameof(Export_64x64));
        public static Bitmap Find_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Find_16x16));
        public static Bitmap Find_Cancel_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Find_Cancel_16x16));
        public static Bitmap FindDlg_16x16 => (Bitmap)ResourceManager.GetObject(nameof(FindDlg_16x16));
        public static Bitmap Goto_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Goto_16x16));
        public static Bitmap Import_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Import_16x16));
        public static Bitmap Import_64x64 => (Bitmap)ResourceManager.GetObject(nameof(Import_64x64));
        public static Bitmap Infos_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Infos_16x16));
        public static Bitmap JournalCommon_50x50 => (Bitmap)ResourceManager.GetObject(nameof(JournalCommon_50x50));
        public static Bitmap JournalCommon_64x64 => (Bitmap)ResourceManager.GetObject(nameof(JournalCommon_64x64));
        public static Bitmap Key_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Key_16x16));
        public static Bitmap Key_50x50 => (Bitmap)ResourceManager.GetObject(nameof(Key_50x50));
        public static Bitmap Key_64x64 => (Bitmap)ResourceManager.GetObject(nameof(Key_64x64));
        public static Bitmap Key_87x87 => (Bitmap)ResourceManager.GetObject(nameof(Key_87x87));
        public static Bitmap KeyArticle_16x16 => (Bitmap)ResourceManager.GetObject(nameof(KeyArticle_16x16));
        public static Bitmap KeySuiting_16x16 => (Bitmap)ResourceManager.GetObject(nameof(KeySuiting_16x16));
        public static Bitmap KeySuiting_64x64 => (Bitmap)ResourceManager.GetObject(nameof(KeySuiting_64x64));
        public static Bitmap LeftAligned => (Bitmap)ResourceManager.GetObject(nameof(LeftAligned));
        public static Bitmap Line_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Line_16x16));
        public static Bitmap LineDashed_16x16 => (Bitmap)ResourceManager.GetObject(nameof(LineDashed_16x16));
        public static Bitmap LineDotted_16x16 => (Bitmap)ResourceManager.GetObject(nameof(LineDotted_16x16));
        public static Bitmap LineDouble_16x16 => (Bitmap)ResourceManager.GetObject(nameof(LineDouble_16x16));
        public static Bitmap LockSys_50x50 => (Bitmap)ResourceManager.GetObject(nameof(LockSys_50x50));
        public static Bitmap LockSys_64x64 => (Bitmap)ResourceManager.GetObject(nameof(LockSys_64x64));
        public static Bitmap LockSys_87x87 => (Bitmap)ResourceManager.GetObject(nameof(LockSys_87x87));
        public static Bitmap Logo_DK_long => (Bitmap)ResourceManager.GetObject(nameof(Logo_DK_long));
        public static Bitmap MainCon => (Bitmap)ResourceManager.GetObject(nameof(MainCon));
        public static Bitmap MatrixRight_16x16 => (Bitmap)ResourceManager.GetObject(nameof(MatrixRight_16x16));
        public static Bitmap Minus_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Minus_16x16));
        public static Bitmap Mx_X_Blue_13x16 => (Bitmap)ResourceManager.GetObject(nameof(Mx_X_Blue_13x16));
        public static Bitmap Mx_X_Blue_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Mx_X_Blue_16x16));
        public static Bitmap New_16x16 => (Bitmap)ResourceManager.GetObject(nameof(New_16x16));
        public static Bitmap OK_16x16 => (Bitmap)ResourceManager.GetObject(nameof(OK_16x16));
        public static Bitmap OpenDlg_16x16 => (Bitmap)ResourceManager.GetObject(nameof(OpenDlg_16x16));
        public static Bitmap OptDefault_16x16 => (Bitmap)ResourceManager.GetObject(nameof(OptDefault_16x16));
        public static Bitmap OptFeature_16x16 => (Bitmap)ResourceManager.GetObject(nameof(OptFeature_16x16));
        public static Bitmap OptMarked_16x16 => (Bitmap)ResourceManager.GetObject(nameof(OptMarked_16x16));
        public static Bitmap Order_48x48 => (Bitmap)ResourceManager.GetObject(nameof(Order_48x48));
        public static Bitmap Order_64x64 => (Bitmap)ResourceManager.GetObject(nameof(Order_64x64));
        public static Bitmap Person => (Bitmap)ResourceManager.GetObject(nameof(Person));
        public static Bitmap Person_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Person_16x16));
        public static Bitmap Person_64x64 => (Bitmap)ResourceManager.GetObject(nameof(Person_64x64));
        public static Bitmap Plus_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Plus_16x16));
        public static Bitmap Printer_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Printer_16x16));
        public static Bitmap Rhombus_Grey_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Rhombus_Grey_16x16));
        public static Bitmap RightAligned => (Bitmap)ResourceManager.GetObject(nameof(RightAligned));
        public static Bitmap Save_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Save_16x16));
        public static Bitmap Settings_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Settings_16x16));
        public static Bitmap Sort_down => (Bitmap)ResourceManager.GetObject(nameof(Sort_down));
        public static Bitmap Sort_up => (Bitmap)ResourceManager.GetObject(nameof(Sort_up));
        public static Bitmap Stop_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Stop_16x16));
        public static Bitmap Struct_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Struct_16x16));
        public static Bitmap StructOverview_16x16 => (Bitmap)ResourceManager.GetObject(nameof(StructOverview_16x16));
        public static Bitmap SynchSuiting_16x16 => (Bitmap)ResourceManager.GetObject(nameof(SynchSuiting_16x16));
        public static Bitmap Transparent_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Transparent_16x16));
        public static Bitmap Wait1_15x15 => (Bitmap)ResourceManager.GetObject(nameof(Wait1_15x15));
        public static Bitmap Wait2_15x15 => (Bitmap)ResourceManager.GetObject(nameof(Wait2_15x15));
        public static Bitmap Wait3_15x15 => (Bitmap)ResourceManager.GetObject(nameof(Wait3_15x15));
        public static Bitmap Warning1_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Warning1_16x16));
        public static Bitmap Warning2_16x16 => (Bitmap)ResourceManager.GetObject(nameof(Warning2_16x16));
        public static Bitmap YellowDot_16x16 => (Bitmap)ResourceManager.GetObject(nameof(YellowDot_16x16));

        #endregion

        #region ResourceManager

        /// <summary>
        /// Culture plays no part here, so this form forwards with null.
        /// </summary>
        public override object GetObject(string name) => GetObject(name, null);

        /// <summary>
        /// Chooses by name only and ignores culture: DragCol gives cursor bytes, an accepted image
        /// name gives a new blank bitmap, and null or any other name gives null rather than an
        /// exception.
        /// </summary>
        public override object GetObject(string name, CultureInfo culture)
        {
            // Checked first, so this name returns cursor bytes even if the set below also
            // contained it.
            if (name == nameof(DragCol)) { return _NewCursor(); }
            // Null is tested before the set lookup so a null name falls through to the final null
            // return.
            if (name != null && m_Hash_ImgNames.Contains(name)) { return _NewBitmap(name); }
            return null;
        }

        /// <summary>
        /// Builds one ResourceSet holding a blank bitmap for every accepted name and caches it. The
        /// culture and both flags are never consulted, so every caller gets the same set.
        /// </summary>
        public override ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            if (m_ResourceSet == null)
            {
                // Receives the serialized resources; the ResourceSet later reads from a separate
                // copy of these bytes.
                MemoryStream ms = new MemoryStream();
                using (ResourceWriter Writer = new ResourceWriter(ms))
                {
                    foreach (string name in m_Hash_ImgNames)
                    {
                        Writer.AddResource(name, _NewBitmap(name));
                    }
                    // Generate must run before ToArray so the buffer holds the complete resource
                    // data; copying earlier would capture an incomplete set.
                    Writer.Generate();
                    m_ResourceSet = new ResourceSet(new MemoryStream(ms.ToArray()));
                }
            }
            return m_ResourceSet;
        }

        #endregion

        #region Private

        /// <summary>
        /// Size comes from the name: Wait1_15x15 gives a 15x15 bitmap, Order_48x48 gives 48x48, and
        /// Logo_DK_long, lacking a suffix, gives 16x16. A new object is returned on every call.
        /// </summary>
        private static Bitmap _NewBitmap(string name)
        {
            Match m = m_RegexSize.Match(name);
            return m.Success ? new Bitmap(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)) : new Bitmap(16, 16);
        }

        /// <summary>
        /// Writes a complete cursor file in memory: a 6-byte file header, one 16-byte directory
        /// entry, a 40-byte bitmap info header, a two-colour palette and two masks.
        /// </summary>
        private static byte[] _NewCursor()
        {
            const int Size = 32;
            // At one bit per pixel each mask takes 32*32/8 = 128 bytes.
            const int MaskLen = Size * Size / 8;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                // File header: reserved 0, type 2 for a cursor, one image.
                w.Write((short)0); w.Write((short)2); w.Write((short)1);
                // Directory entry: 32 by 32 pixels, followed by a zero colour count and a zero
                // reserved byte.
                w.Write((byte)Size); w.Write((byte)Size); w.Write((byte)0); w.Write((byte)0);
                // Hotspot at the top-left corner, (0,0).
                w.Write((short)0); w.Write((short)0);
                // Image data size 40 + 8 + 2*128 = 304 bytes, starting at offset 22, directly
                // after the 6-byte header and the 16-byte entry.
                w.Write(40 + 8 + 2 * MaskLen); w.Write(22);
                // Bitmap info header of 40 bytes. Height is written as 64 because it covers the
                // XOR and AND masks stacked, each 32 rows. One plane, one bit per pixel.
                w.Write(40); w.Write(Size); w.Write(2 * Size); w.Write((short)1); w.Write((short)1);
                // No compression, image size 2*128 = 256 bytes, then zero resolutions and colour
                // counts.
                w.Write(0); w.Write(2 * MaskLen); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                // Two palette entries of 4 bytes each: black, then white.
                w.Write(0x00000000); w.Write(0x00FFFFFF);
                // XOR mask: all zero bits.
                w.Write(new byte[MaskLen]);
                // AND mask: all one bits. Combined with the zero XOR mask, every pixel leaves the
                // screen unchanged, so the cursor draws nothing.
                for (int i = 0; i < MaskLen; i++) { w.Write((byte)0xFF); }
                // Flush pushes the writer's buffered bytes into the stream before ToArray copies
                // it.
                w.Flush();
                return ms.ToArray();
            }
        }

        #endregion
    }
}
