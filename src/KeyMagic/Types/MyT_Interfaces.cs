/*
 * Type identifiers for values and controls, reported by any type that implements IMyTypes.
 */
namespace KeyMagic.Types {

  public enum TypeID : int {

		/// <summary>
		/// The first nine members have fixed numbers from 0 to 8. From Font on, the numbers follow
		/// declaration order (Font is 9, Rectangle is 10), so inserting a member shifts every later
		/// one.
		/// </summary>
		Undefined = 0,

    Null = 1,
    Int32 = 2,
    Double = 3,
    String = 4,
    Guid = 5,
    Bool = 6,
    DateTime = 7,
    Bitmap = 8,
    Font,
    Rectangle,

    IList,
    ICollection,

    IMyList,

    TextBox,
    MyTextBox,
    MyComboBox,
    MyComboBoxWithButton,

    TabPage,
    MyTableLayoutPanel,

    Label,
    MyLabel,

    CheckBox,

    MyPictureBox,
    RadioButton,

    DbNull,
    LayoutID,
    StrID,
    SuitingType,
    MxDataType,
    CultureID,
    SortDirection, SortType,
    PlaceHolder,
    Status,
    SystemType,
    ProtectType,
    MyLayout,
    MyCulture,
    MyPrintDocList,
    MyPrintDocOrder,
    MyPrintDocLetter,
    MyPrintDocMatrix,
    MyTblRec,
    MyOverview,
    MyDlgStatePrint,
    MyDlgStatePrintSett

  }

  public interface IMyTypes {

    TypeID p_TypeID { get; }

  }
}
