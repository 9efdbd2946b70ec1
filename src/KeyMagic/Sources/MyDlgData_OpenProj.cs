/*
 * Holds the data behind an open-project dialog: the file name, the template and user combo lists,
 * and the current template and user selection. The constructor fills both lists and picks the
 * defaults.
 */
using KeyMagic.Sources.DataBase;
using CommonControls;
using CommonClasses;
using System;

namespace KeyMagic.Sources
{
	public class MyDlgData_OpenProj
	{
		public MyDlgData_OpenProj(String FileName)
		{
			p_FileName = FileName;

			p_ComboBox_Templates = DbP_Cluster.New_ComboBoxList_Template();

			p_SelTemplate_Light =
			DbP_Cluster.GetRec_Template_Light_User_LoggedIn();
			p_ComboBox_Users = MyComboBoxHelper.NewProjectUser();
			// The first entry of the user list becomes the initial selection; `as` gives null if
			// its value is not a MyRecMain_User.
			p_SelUser = p_ComboBox_Users[0].p_Value as MyRecMain_User;
		}

		public string p_FileName
		{
			get;
			set;
		}

		public MyRecProgSett_Template_Light p_SelTemplate_Light
		{
			get;
			set;
		}

		public MyRecMain_User p_SelUser
		{
			get;
			set;
		}

		public MyList<MyComboBoxItem> p_ComboBox_Templates
		{
			get;
			set;
		}

		public MyList<MyComboBoxItem> p_ComboBox_Users
		{
			get;
			set;
		}

		public Object p_TemplateRef
		{
			get;
			set;
		}
	}
}
