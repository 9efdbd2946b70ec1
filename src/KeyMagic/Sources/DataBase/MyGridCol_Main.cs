/*
 * Builds grid columns bound to main-database field descriptors, taking the header text and
 * optional image from the field. The constructor adds right alignment for numeric fields on top of
 * the caller's flags. The NewGridCol_List helpers create width-150 columns with automatic width
 * calculation, and Cpy duplicates a column including its sort image.
 */
using System.Drawing;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridCol_Main : MyGridColumnBase
    {
        public MyFldMain p_Fld { get; private set; }

        public MyGridCol_Main(MyFldMain Fld, int Width, GridColumnFlag Flags)
            : base(Fld, Width, Flags)
        {
            p_Fld = Fld;
            // Int, Float and Double fields get RightAligned added; other types keep the flags as
            // passed.
            switch (Fld.p_TypeClass)
            {
                case FldTypeClass.Int:
                case FldTypeClass.Float:
                case FldTypeClass.Double:
                    p_Flags |= GridColumnFlag.RightAligned;
                    break;
            }
        }

        public static MyGridCol_Main New(MyFldMain Fld, int Width, GridColumnFlag Flags)
        {
            return new MyGridCol_Main(Fld, Width, Flags);
        }

        public static MyList<MyGridColumnBase> NewGridCol_List(params FldID_Main[] FldIDs)
        {
            MyList<MyGridColumnBase> List = new MyList<MyGridColumnBase>();
            foreach (FldID_Main FldID in FldIDs)
            {
                // Every column here starts at width 150 with only CalculateWidth set; the other
                // overload adds CalculateWidth to the caller's flags.
                List.Add(New(MyFldMain.Get(FldID), 150, GridColumnFlag.CalculateWidth));
            }
            return List;
        }

        public static MyList<MyGridColumnBase> NewGridCol_List(MyList<MyFldMain> Flds, GridColumnFlag Flags)
        {
            MyList<MyGridColumnBase> List = new MyList<MyGridColumnBase>();
            foreach (MyFldMain Fld in Flds)
            {
                List.Add(New(Fld, 150, Flags | GridColumnFlag.CalculateWidth));
            }
            return List;
        }

        public MyGridCol_Main Cpy()
        {
            MyGridCol_Main Col = new MyGridCol_Main(p_Fld, p_Width, p_Flags);
            Col.p_SortImage = p_SortImage;
            return Col;
        }

        public override string p_Text
        {
            get { return p_Fld.p_Text; }
        }

        public override Image p_Image
        {
            // The field image is shown only when the column has HasTitelImage set.
            get { return GetFlag(GridColumnFlag.HasTitelImage) ? p_Fld.p_Img : null; }
        }

        public override string ToString()
        {
            return p_Fld.ToString();
        }
    }
}
