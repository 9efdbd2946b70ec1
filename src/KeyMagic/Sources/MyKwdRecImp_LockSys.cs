/*
 * Handles a lock system record of the import. The constructor analyses the master flag and the
 * structure fields at once, and the version decides whether a location field is read. The feature
 * field is only built in Init, so BaseCondOK and New_Rec need Init to have run. New_Rec creates a
 * database record through the structure helper only when all three parts are present and the
 * structure is valid. AnalyseOrUpdate skips fields already handled here, writes the feature value
 * itself and passes other fields to the base class.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources;


namespace KeyMagic.Sources
{
  /***
  * Info: for design guidelines and terminology see MyKwdRecImp.cs 
  */
  public class MyKwdRecImp_LockSys : MyKwdRecImp
  {
    public MyKwdImpFld_Master m_Master;
    public MyKwdImpFld_Stu m_Stu;
    public MyKwdImpFld_Feature m_Feature;


    public MyKwdRecImp_LockSys(MyKwdModImp Mod, MyList<string> List_Fld)
      : base(Mod, List_Fld)
    {
      m_Master = new MyKwdImpFld_Master(this, KwdFid.L_Master);
      m_Master.Analyse();
      // first analyse step for all OTHER flds
      if (Vers == ImpExpVers.Kwd_13)
        m_Stu = new MyKwdImpFld_Stu(this, KwdFid.L_System, KwdFid.L_Struct, KwdFid.Unknown);
      else
        m_Stu = new MyKwdImpFld_Stu(this, KwdFid.L_System, KwdFid.L_Struct, KwdFid.L_Location);
      m_Stu.Analyse();
    }

    public override void Init()
    {
      // m_Feature stays null until this runs, which is why the overrides below depend on Init.
      m_Feature = new MyKwdImpFld_Feature(this);
      m_Feature.Analyse();
      base.Init();
    }

    public override bool BaseCondOK()
    {
      if (m_Master.BaseErr || m_Stu.BaseErr || m_Feature.BaseErr)
        return false;

      return m_Stu.Valid;
    }


    public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
    {
      if (BaseCondOK())
        return m_Stu.New_Rec();
      else // base cond failed: - do it like kwd
        return null;
    }

    public override void AnalyseOrUpdate(AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
    {
      switch (Fid.KwdFid)
      {
        // These fields are read by the helpers built in the constructor, so the base handling is
        // skipped for them.
        case KwdFid.L_System:
        case KwdFid.L_SystemType:
        case KwdFid.L_Master:
        case KwdFid.L_Struct:
        case KwdFid.L_Location:
          break;
        case KwdFid.L_FeatureSpecFunc:
          if (m_Feature.m_Has_Feature)
          {
            if (m_Feature.m_Status == ImpFldStatus.Valid1)
            {
              if (Mode == AnalyseMode.Update)
              {
                // The feature is always written for new records, and for matched existing records
                // only when the header type is a lock download. A feature that did not validate
                // only adds a hint, and only during the base-condition pass.
                bool UpdateCond;
                switch (Rec_Match)
                {
                  case MatchMode.Rec_Import_Match: UpdateCond = m_Mod.Hdr.m_Type.m_Type == ImpExpType.KWD_Lock_Download; break;
                  case MatchMode.Rec_Import_New: UpdateCond = true; break;
                  default: UpdateCond = false; break;
                }
                if (UpdateCond)
                  Rec.SetValue(FldID_Main.LockSys_Feature, m_Feature.m_FeatureInfo.ToString_DB_AddGlobalPreset());
              }
            }
            else
              if (Mode == AnalyseMode.BaseCond)
               Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint_Fld, Fid.KwdFid));
          }
          break;
        default:
          base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
          break;
      }
    }
  }
}
