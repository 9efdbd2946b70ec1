/*
 * Instance data bound to a user control; it loads itself and saves either outside the database or
 * into it, returning CtrlFlag results.
 */
namespace KeyMagic.UserControls {

  public interface IMyUserCtrlInstanceData {

    void Load();

    CommonClasses.CtrlFlag SaveNoneDb();
    CommonClasses.CtrlFlag SaveToDb();

    MyUserControl p_UserCtrl { get; set; }
  }
}
