/*
 * Validation result codes, and a three-way setting for generating zero items.
 */
namespace KeyMagic.Sources.DataBase {

  public enum ValidateResult {

    Unknown,

    OK,

    Err,

    Err_Null,

    Err_Type,
    Err_StrLen,

    Err_Range_DateTime,
    Err_Range_Quantity,
  };

  public enum GenerateZeroItemsMode {
    UseCommonDataSettings,
    No,
    Yes
  }
}
