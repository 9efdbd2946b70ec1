/*
 * Declares callback delegate types and shared interfaces for the controls. ValidationDelegate
 * returns an IMyIsValid, so a validation result is read through its p_IsValid property.
 * IMyMatrixRec_KeyOrCyl and IMyMatrixRec_Suiting both extend IMyMatrixRec, and the former returns
 * the latter from Matrix_GetForeignRec_Suiting.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
  #region ==================== Delegates ====================

  /// <summary>
  /// Both arguments are object, so an implementation must cast and compare them itself.
  /// </summary>
  public delegate bool MyComboBoxValueIsEqual(object A, object B);  // ComboBox
  public delegate void OnBtnClick(MyButton btn, object param);      // button click
  public delegate void OnClick(MyTextBox mtb, object Param);        // textbox
  public delegate void OnCommonCtrlBtnClick(Control c, object BtnTag); // Control with button, e.g. TextBox, ComboBox, ...
  public delegate void OnFind(FindCmd Cmd);                         // Find
  public delegate void OnLabelBtnClick(MyLabel l);                  // label click
  public delegate void OnPictureBoxDoubleClick(MyPictureBox pb);    // picturebox
  /// <summary>
  /// Unlike the other text-box callbacks, this one returns a bool to its caller.
  /// </summary>
  public delegate bool OnReturn(MyTextBox mtb);                     // textbox
  public delegate IMyIsValid ValidationDelegate(object Value);

  #endregion

  #region ==================== Interfaces ====================

  /// <summary>
  /// Internal, so only code inside this assembly can implement or call it.
  /// </summary>
  internal interface IMyCalcOptimalWidth
  {
    int CalcOptimalWidth();
  }
  public interface IMyIsValid
  {
    bool p_IsValid { get; }
  }

  public interface IMyMatrixRec
  {
    int p_ID { get; }
    MxRecType p_MxRecType { get; }
    bool IsMxCylSideA { get; set; }
    bool IsMxCylSideB { get; set; }

    /// <summary>
    /// With params, a caller may pass no extra arguments, in which case p is an empty array.
    /// </summary>
    MyCellInfo GetCellInfo(object o, params object[] p);
  }
  public interface IMyMatrixRec_KeyOrCyl:IMyMatrixRec
  {
    IMyMatrixRec_Suiting Matrix_GetForeignRec_Suiting();
  }
  public interface IMyMatrixRec_Suiting:IMyMatrixRec
  {
    /// <summary>
    /// Written fully qualified because this file has no using for KeyMagic.Sources.
    /// </summary>
    KeyMagic.Sources.SuitingType p_SuitingType { get; }
    bool p_IsCylSuiting { get; }
  }
  public interface IMyMxScreenCol
  {
    string p_Text { get; }
    string p_TextRotZM { get; }
    Image p_Img { get; }
    Image p_ImgRotZM { get; }
    /// <summary>
    /// p_Width is the only settable member, so a column's width can be changed through this
    /// interface while its texts and images are read-only.
    /// </summary>
    int p_Width { get; set; }
    bool p_RightAligned { get; }
  }

  #endregion
}
