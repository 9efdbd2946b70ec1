/*
 * Builds the item lists that fill combo boxes: each public factory returns a new MyList of
 * MyComboBoxItem, pairing a stored value with its display text and sometimes a small image. Most
 * enum-backed lists go through _NewComboBoxList, which reads the values for a FldValueListType
 * from MyFldValues and sorts them by display text. The other lists come from database users,
 * installed printers, an integer range, fixed enum arrays, table metadata or
 * MyTools.GetEnumValues. Ordering differs by list: some are sorted, some keep source order, and a
 * few pin one entry first. No list is cached, so every call builds fresh items.
 */
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System.Drawing;
using System.Drawing.Printing;
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.Tools;

namespace KeyMagic.Sources
{
    public class MyComboBoxHelper
    {
        /// <summary>
        /// Wraps each value that MyFldValues.GetList yields in an item whose text comes from
        /// GetDispText, then sorts the items with MyComboBoxItem.NewComparer. An empty value list
        /// gives an empty result.
        /// </summary>
        private static MyList<MyComboBoxItem> _NewComboBoxList(FldValueListType ListType)
        {
            MyList<MyComboBoxItem> MyList = new MyList<MyComboBoxItem>();
            foreach (object Value in MyFldValues.GetList(ListType))
            {
                MyList.Add(new MyComboBoxItem(Value, MyFldValues.GetDispText(Value)));
            }
            // SystemCode is the only list type left unsorted, so its entries keep the order in
            // which GetList returns them.
            if (ListType != FldValueListType.SystemCode)
            {
                MyList.SortExt(MyComboBoxItem.NewComparer());
            }
            return MyList;
        }


        #region General
        /// <summary>
        /// Each of these one-line factories just names its FldValueListType, so all of them return
        /// lists sorted by the standard item comparer.
        /// </summary>
        public static MyList<MyComboBoxItem> NewSortMode_Fld() { return _NewComboBoxList(FldValueListType.SortMode_Fld); }
        public static MyList<MyComboBoxItem> NewSortMode_FldAndInputOrder() { return _NewComboBoxList(FldValueListType.SortMode_FldAndInputOrder); }
        public static MyList<MyComboBoxItem> NewSortType() { return _NewComboBoxList(FldValueListType.SortType); }
        public static MyList<MyComboBoxItem> NewSortDirection() { return _NewComboBoxList(FldValueListType.SortDirection); }
        public static MyList<MyComboBoxItem> NewKeyStat_Chg() { return _NewComboBoxList(FldValueListType.KeyStat_Chg); }
        public static MyList<MyComboBoxItem> NewKeyStat_Split() { return _NewComboBoxList(FldValueListType.KeyStat_Split); }
        public static MyList<MyComboBoxItem> NewOrdStat_Chg() { return _NewComboBoxList(FldValueListType.OrdStat_Chg); }
        public static MyList<MyComboBoxItem> NewCylStat_Chg() { return _NewComboBoxList(FldValueListType.CylStat_Chg); }
        public static MyList<MyComboBoxItem> NewKeyStat_GiveOut() { return _NewComboBoxList(FldValueListType.KeyStat_GiveOut); }
        public static MyList<MyComboBoxItem> NewKeyStat_GiveBack() { return _NewComboBoxList(FldValueListType.KeyStat_GiveBack); }

        public static MyList<MyComboBoxItem> NewKeySuiting_Type() { return _NewComboBoxList(FldValueListType.KeySuiting_Type); }
        public static MyList<MyComboBoxItem> NewCylSuiting_Type() { return _NewComboBoxList(FldValueListType.CylSuiting_Type); }

        /// <summary>
        /// The value of each item is the user record itself, not an id, and its text is
        /// GetName(true). The list is sorted by that text.
        /// </summary>
        public static MyList<MyComboBoxItem> NewProjectUser()
        {
            MyList<MyComboBoxItem> MyList = new MyList<MyComboBoxItem>();
            // The loaded row list is disposed by the using block once the loop has finished. The
            // foreach casts every row to MyRecMain_User, so a row of any other type would throw
            // InvalidCastException.
            using (MyList<MyGridRowBase> obj = DbM_Cluster.M.LoadList_All(MyTblMain.p_User))
            {
                foreach (MyRecMain_User item in obj)
                {
                    MyList.Add(new MyComboBoxItem(item, item.GetName(true)));
                }
            }
            MyList.SortExt(MyComboBoxItem.NewComparer());
            return MyList;
        }

        /// <summary>
        /// The list arrives already sorted by _NewComboBoxList and is sorted again here so that
        /// NoOrderType comes first. The remaining entries follow, ordered by display text.
        /// </summary>
        public static MyList<MyComboBoxItem> NewOrderType()
        {
            MyList<MyComboBoxItem> ComboBoxList = _NewComboBoxList(FldValueListType.Order_Type);
            ComboBoxList.SortExt(new MyComparer_WithDelegate<MyComboBoxItem>(delegate (MyComboBoxItem A, MyComboBoxItem B)
            {
                OrderType type = (OrderType)A.p_Value;
                OrderType type2 = (OrderType)B.p_Value;
                // NoOrderType outranks any other value, whatever its text. When both sides are
                // NoOrderType, neither branch matches and the text comparison returns 0. For
                // example, with NoOrderType, "Repair" and "New", the result is NoOrderType, "New",
                // "Repair".
                if (type == OrderType.NoOrderType && type2 != OrderType.NoOrderType)
                {
                    return -1;
                }
                if (type != OrderType.NoOrderType && type2 == OrderType.NoOrderType)
                {
                    return 1;
                }
                // string.CompareTo compares the two texts using the current culture's rules.
                return MyFldValues.GetDispText(type).CompareTo(MyFldValues.GetDispText(type2));
            }));
            return ComboBoxList;
        }

        /// <summary>
        /// Same pattern as NewOrderType: NoShipmentType is pinned to the top and the other shipment
        /// types are sorted by display text.
        /// </summary>
        public static MyList<MyComboBoxItem> NewShipmentType()
        {
            MyList<MyComboBoxItem> ComboBoxList = _NewComboBoxList(FldValueListType.Order_ShipmentType);
            ComboBoxList.SortExt(new MyComparer_WithDelegate<MyComboBoxItem>(delegate(MyComboBoxItem A, MyComboBoxItem B)
            {
                ShipmentType type = (ShipmentType)A.p_Value;
                ShipmentType type2 = (ShipmentType)B.p_Value;
                if (type == ShipmentType.NoShipmentType && type2 != ShipmentType.NoShipmentType)
                {
                    return -1;
                }
                if (type != ShipmentType.NoShipmentType && type2 == ShipmentType.NoShipmentType)
                {
                    return 1;
                }
                return MyFldValues.GetDispText(type).CompareTo(MyFldValues.GetDispText(type2));
            }));
            return ComboBoxList;
        }

        /// <summary>
        /// Goes through _NewComboBoxList like the others, but because SystemCode is excluded from
        /// sorting, the entries keep GetList order.
        /// </summary>
        public static MyList<MyComboBoxItem> NewSystemCode() { return _NewComboBoxList(FldValueListType.SystemCode); }


        /// <summary>
        /// Each installed printer name serves as both the value and the text, shown with the
        /// printer icon. The names are sorted alphabetically.
        /// </summary>
        public static MyList<MyComboBoxItem> NewPrinters(bool AddSystemDefault)
        {
            MyList<MyComboBoxItem> MyList = new MyList<MyComboBoxItem>();
            foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
            {
                MyList.Add(new MyComboBoxItem(installedPrinter, installedPrinter, Resources.Printer_16x16));
            }
            MyList.SortExt(MyComboBoxItem.NewComparer());
            // The default entry is inserted after the sort, so it stays at index 0 no matter how
            // its localized text compares with the printer names.
            if (AddSystemDefault)
            {
                MyList.Insert(0, new MyComboBoxItem(string.Empty, MyCult.GetStr(StrID.DefaultPrinter), Resources.OK_16x16));
            }
            return MyList;
        }

        /// <summary>
        /// Maps 0 to the Automatic text and 1 to the FirstLine text. Every other value, negative
        /// ones included, is formatted as the number, a space and the Line_p text; for example, 3
        /// becomes "3 " followed by that text.
        /// </summary>
        private static string LinesPerRow2Text(int Lines)
        {
            switch (Lines)
            {
                case 0: return MyCult.GetStr(StrID.Automatic);
                case 1: return MyCult.GetStr(StrID.FirstLine);
                default: return MyCult.GetStr_Format("{0} {1}", Lines, StrID.Line_p);
            }
        }

        /// <summary>
        /// Adds one item for each integer from Min to Max inclusive, with the integer as the value.
        /// Min = 0 and Max = 3 gives four items: Automatic, the first-line text, then the texts for
        /// 2 and 3. If Min &gt; Max, the list is empty.
        /// </summary>
        public static MyList<MyComboBoxItem> NewLinesPerRow(int Min, int Max)
        {
            MyList<MyComboBoxItem> MyList = new MyList<MyComboBoxItem>();
            for(int Lines = Min; Lines <= Max; Lines++)
            {
                MyList.Add(new MyComboBoxItem(Lines, LinesPerRow2Text(Lines)));
            }
            return MyList;
        }

        /// <summary>
        /// Uses a fixed set of three formats, kept in array order and not sorted. The key variant
        /// ends with the colour format.
        /// </summary>
        public static MyList<MyComboBoxItem> NewArtForm_Key()
        {
            MyList<MyComboBoxItem> MyList = new MyList<MyComboBoxItem>();
            foreach (ArtInfoStrFormat value in new ArtInfoStrFormat[3]
            {
                ArtInfoStrFormat.Disp_Art_Only,
                ArtInfoStrFormat.Disp_Art_With_Options,
                ArtInfoStrFormat.Disp_Art_Color
            })
            {
                MyList.Add(new MyComboBoxItem(value, MyArtData.Format2Text(value)));
            }
            return MyList;
        }

        /// <summary>
        /// Same as NewArtForm_Key, except that the third entry is the length format instead of the
        /// colour format.
        /// </summary>
        public static MyList<MyComboBoxItem> NewArtForm_Cyl()
        {
            MyList<MyComboBoxItem> MyList = new MyList<MyComboBoxItem>();
            foreach (ArtInfoStrFormat value in new ArtInfoStrFormat[3]
            {
                ArtInfoStrFormat.Disp_Art_Only,
                ArtInfoStrFormat.Disp_Art_With_Options,
                ArtInfoStrFormat.Disp_Art_Length
            })
            {
                MyList.Add(new MyComboBoxItem(value, MyArtData.Format2Text(value)));
            }
            return MyList;
        }

        #endregion

        #region Documents

        /// <summary>
        /// Returns the same two-entry list whether it is given the base table type or its suiting
        /// type, so a caller can switch between the pair. Item text is the table's p_TextPlural and
        /// the image is its p_Img.
        /// </summary>
        public static MyList<MyComboBoxItem> NewDisplayMatrixTbl(DocuObjTblType TblType)
        {
            switch(TblType)
            {
                case DocuObjTblType.Cyl:
                case DocuObjTblType.CylSuiting:
                    return new MyList<MyComboBoxItem>
                    {
                        new MyComboBoxItem(DocuObjTblType.Cyl, MyTblMain.p_Cyl.p_TextPlural, MyTblMain.p_Cyl.p_Img),
                        new MyComboBoxItem(DocuObjTblType.CylSuiting, MyTblMain.p_CylSuiting.p_TextPlural, MyTblMain.p_CylSuiting.p_Img),
                    };

                case DocuObjTblType.Key:
                case DocuObjTblType.KeySuiting:
                    return new MyList<MyComboBoxItem>
                    {
                        new MyComboBoxItem(DocuObjTblType.Key, MyTblMain.p_Key.p_TextPlural, MyTblMain.p_Key.p_Img),
                        new MyComboBoxItem(DocuObjTblType.KeySuiting, MyTblMain.p_KeySuiting.p_TextPlural, MyTblMain.p_KeySuiting.p_Img),
                    };
            }
            // Any other table type gets null instead of an empty list, so callers must check the
            // result before using it.
            return null;
        }

        /// <summary>
        /// Values without a localized string fall back to their enum name.
        /// </summary>
        private static string DocuObjMatrixRange2Text(DocuObjMatrixRange Type)
        {
            switch (Type)
            {
                case DocuObjMatrixRange.All: return MyCult.GetStr(StrID.All);
                case DocuObjMatrixRange.OnlyAffected: return MyCult.GetStr(StrID.Affected);
            }
            return Type.ToString();
        }

        /// <summary>
        /// The two range options are returned in a fixed order, All first, with text from
        /// DocuObjMatrixRange2Text.
        /// </summary>
        public static MyList<MyComboBoxItem> NewMatrixRange()
        {
            return new MyList<MyComboBoxItem>
            {
                new MyComboBoxItem(DocuObjMatrixRange.All, DocuObjMatrixRange2Text(DocuObjMatrixRange.All)),
                new MyComboBoxItem(DocuObjMatrixRange.OnlyAffected, DocuObjMatrixRange2Text(DocuObjMatrixRange.OnlyAffected)),
            };
        }

        /// <summary>
        /// Fixed list of the key table and the key suiting table, with text from GetText_Plural()
        /// and images from p_Img.
        /// </summary>
        public static MyList<MyComboBoxItem> NewMatrixShowKeys()
        {
            return new MyList<MyComboBoxItem>
            {
                new MyComboBoxItem(DocuObjTblType.Key, MyTblMain.p_Key.GetText_Plural(), MyTblMain.p_Key.p_Img),
                new MyComboBoxItem(DocuObjTblType.KeySuiting, MyTblMain.p_KeySuiting.GetText_Plural(), MyTblMain.p_KeySuiting.p_Img),
            };
        }

        /// <summary>
        /// Counterpart of NewMatrixShowKeys for the cylinder table and the cylinder suiting table.
        /// </summary>
        public static MyList<MyComboBoxItem> NewMatrixShowCyls()
        {
            return new MyList<MyComboBoxItem>
            {
                new MyComboBoxItem(DocuObjTblType.Cyl, MyTblMain.p_Cyl.GetText_Plural(), MyTblMain.p_Cyl.p_Img),
                new MyComboBoxItem(DocuObjTblType.CylSuiting, MyTblMain.p_CylSuiting.GetText_Plural(), MyTblMain.p_CylSuiting.p_Img),
            };
        }

        /// <summary>
        /// Values without a localized string show their enum name instead.
        /// </summary>
        private static string DocuObjLineType2Text(DocuObjLineType Type)
        {
            switch (Type)
            {
                case DocuObjLineType.Line: return MyCult.GetStr(StrID.Line);
                case DocuObjLineType.DottedLine: return MyCult.GetStr(StrID.Line_Dotted);
                case DocuObjLineType.DashedLine: return MyCult.GetStr(StrID.Line_Dashed);
                case DocuObjLineType.DoubleLine: return MyCult.GetStr(StrID.Line_Double);
            }
            return Type.ToString();
        }

        /// <summary>
        /// Values without a matching line image get the warning icon, so an unmapped entry is still
        /// shown with an image.
        /// </summary>
        private static Image DocuObjLineType2Img(DocuObjLineType Type)
        {
            switch (Type)
            {
                case DocuObjLineType.Line: return Resources.Line_16x16;
                case DocuObjLineType.DottedLine: return Resources.LineDotted_16x16;
                case DocuObjLineType.DashedLine: return Resources.LineDashed_16x16;
                case DocuObjLineType.DoubleLine: return Resources.LineDouble_16x16;
            }
            return Resources.Warning1_16x16;
        }

        /// <summary>
        /// Every value returned by MyTools.GetEnumValues, called with Unknown as its argument, is
        /// added in the order returned, with no sorting. Text and image come from the two helpers
        /// above, so a value they do not map appears with its enum name and the warning icon.
        /// </summary>
        public static MyList<MyComboBoxItem> NewDocuObjLineTypes()
        {
            MyList<MyComboBoxItem> MyComboBoxList = new MyList<MyComboBoxItem>();
            foreach (DocuObjLineType Value in MyTools.GetEnumValues<DocuObjLineType>(DocuObjLineType.Unknown))
            {
                MyComboBoxList.Add(new MyComboBoxItem(Value, DocuObjLineType2Text(Value), DocuObjLineType2Img(Value)));
            }
            return MyComboBoxList;
        }


        /// <summary>
        /// Maps the three alignments to localized strings; any other value falls back to its enum
        /// name.
        /// </summary>
        private static string DocuObjImgAlignment2Text(KeyMagic.Print.ImgAlignment alignment)
        {
            switch (alignment)
            {
                case KeyMagic.Print.ImgAlignment.Left: return MyCult.GetStr(StrID.LeftAligned);
                case KeyMagic.Print.ImgAlignment.Right: return MyCult.GetStr(StrID.RightAligned);
                case KeyMagic.Print.ImgAlignment.Centered: return MyCult.GetStr(StrID.Centered);
            }
            return alignment.ToString();
        }

        /// <summary>
        /// Any alignment other than the three handled here gets the warning icon.
        /// </summary>
        private static Image DocuObjImgAlignment2Img(KeyMagic.Print.ImgAlignment alignment)
        {
            switch (alignment)
            {
                case KeyMagic.Print.ImgAlignment.Left: return Resources.LeftAligned;
                case KeyMagic.Print.ImgAlignment.Right: return Resources.RightAligned;
                case KeyMagic.Print.ImgAlignment.Centered: return Resources.CenterAligned;
            }
            return Resources.Warning1_16x16;
        }

        /// <summary>
        /// Built the same way as NewDocuObjLineTypes: values come from MyTools.GetEnumValues called
        /// with Unknown, unsorted, with text and image from the alignment helpers.
        /// </summary>
        public static MyList<MyComboBoxItem> NewDocuObjImgAlignment()
        {
            MyList<MyComboBoxItem> MyComboBoxList = new MyList<MyComboBoxItem>();
            foreach (KeyMagic.Print.ImgAlignment Value in MyTools.GetEnumValues<KeyMagic.Print.ImgAlignment>(KeyMagic.Print.ImgAlignment.Unknown))
            {
                MyComboBoxList.Add(new MyComboBoxItem(Value, DocuObjImgAlignment2Text(Value), DocuObjImgAlignment2Img(Value)));
            }
            return MyComboBoxList;
        }



        #endregion


    }
}
