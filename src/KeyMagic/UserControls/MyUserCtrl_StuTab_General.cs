/*
 * Column and row IDs of the general structure grid. After a title row come sections for
 * protection, location, system, planning, criteria and category, followed by five feature rows
 * each for keys and cylinders.
 */
namespace KeyMagic.UserControls {

  public enum GridColID_StuGeneral { None, Desc, Value, Info }

  public enum GridRowID_StuGeneral {
    None,

    //... Title ...
    Title,

    //... Protect ...
    Protection,

    //... Location ...
    Location,

    //... System ...
    System,
    System_Brand,

    //Planning type:
    PlanningType,

    Struct_Criteria,

    Object_Category,

    //... Key features ...
    LockSys_Feature_Key,
    /// <summary>
    /// Numbered by declaration order: the key section row is 9 and its items are 10 to 14, while
    /// the cylinder section row is 15 and its items are 16 to 20.
    /// </summary>
    LockSys_Feature_Key_Item0,
    LockSys_Feature_Key_Item1,
    LockSys_Feature_Key_Item2,
    LockSys_Feature_Key_Item3,
    LockSys_Feature_Key_Item4,

    //... Cylinder features
    LockSys_Feature_Cyl,
    LockSys_Feature_Cyl_Item0,
    LockSys_Feature_Cyl_Item1,
    LockSys_Feature_Cyl_Item2,
    LockSys_Feature_Cyl_Item3,
    LockSys_Feature_Cyl_Item4
  }
}
