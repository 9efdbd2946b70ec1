/*
 * Keeps the Clone() results of a user record's template and privilege containers so a settings
 * dialog can edit them. Save first lets the template dialog data write into its template, then
 * assigns both objects to the record's container and stores the record. Without Save, the record
 * keeps its earlier containers.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyProjSettUserData
    {
        public MyProjSettUserData(MyRecMain_User RecUser)
        {
            p_RecUser       = RecUser;
            p_Template      = RecUser.p_Container.p_Template.Clone();
            p_Privilege     = RecUser.p_Container.p_Privilege.Clone();
            p_TemplateData  = new MyDlgData_User_Template(p_Template);
        }

        public MyRecMain_User           p_RecUser       { get; private set; }
        public MyCont_User_Template     p_Template      { get; private set; }
        public MyCont_User_Privilege    p_Privilege     { get; private set; }
        public MyDlgData_User_Template  p_TemplateData  { get; private set; }

        public void Save()
        {
            p_TemplateData.Save();
            p_RecUser.p_Container.p_Template    = p_Template;
            p_RecUser.p_Container.p_Privilege   = p_Privilege;
            p_RecUser.UpdateRec();
        }
    }
}
