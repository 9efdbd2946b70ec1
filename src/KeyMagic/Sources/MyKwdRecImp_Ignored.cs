/*
 * Record type that only runs the base constructor and adds no fields or checks of its own.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
  public class MyKwdRecImp_Ignored : MyKwdRecImp
  {
    public MyKwdRecImp_Ignored(MyKwdModImp Mod, MyList<string> List_Fld)
          : base(Mod, List_Fld)
    {
    }
  }
}
