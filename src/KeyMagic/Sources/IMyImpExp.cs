/*
 * Defines the contracts through which an import or export run is driven and shown. An import
 * supplies load, analyse and import jobs, and an export supplies analyse and export jobs. Each job
 * takes the MyForm_Worker that runs it and returns an object. Both kinds share grid display, error
 * lookup per ImpExpStep and the error dialog through IMyImpExp. Row objects expose cell info per
 * column ID and their errors, while the option and step interfaces let controls react when options
 * are read or a step is reported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Unlike the Job_ methods below, which return object, a job of this delegate type returns a
    /// typed MyImpExpResult.
    /// </summary>
    public delegate MyImpExpResult ImpExpJob(MyForm_Worker Worker);

    public interface IMyImpExp : IDisposable
    {
        void DisplayGridData(MyGrid Grid, ImpExpStep Step, MyImpExpResult Result);
        MyImpExpErr_Info ErrDlg_LoadInfo(object Param);
        void ErrDlg_Show(IWin32Window owner, object Param);
        IEnumerable<IMyImpExpErrItem> GetError(ImpExpStep Step);
    }

    public interface IMyImp : IMyImpExp
    {
        LayoutID GetLayID_FirstOption();

        object Job_Load(MyForm_Worker Worker);
        object Job_Analyse(MyForm_Worker Worker);
        object Job_Import(MyForm_Worker Worker);
    }

    public interface IMyExp : IMyImpExp
    {
        string QueryFileName();
        void QueryShowWebPortal();

        object Job_Analyse(MyForm_Worker Worker);
        object Job_Export(MyForm_Worker Worker);
    }

    public interface IMyImpExpErrItem
    {
        bool IsError();
        string Format();
    }

    public interface IMyImpExpErrRow
    {
        string GetErrText();

        MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec
        { get; }
    }

    public interface IMyImpExpRowObject<T>
    {
        MyCellInfo GetCellInfo(T ColID);
        IEnumerable<IMyImpExpErrItem> GetErrors();
    }

    public interface IMyImpExpRowObject_Rec
    {
        MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec
        { get; }
    }

    public interface IMyImpExpRow_Properties
    {
        MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec
        { get; }

        IEnumerable<IMyImpExpErrItem> p_Errors
        { get; }
    }

    public interface IMyImpExp_OptionCtrl
    {
        /// <summary>
        /// Returns a bool and reports, through the out parameter, the layout to show next; every
        /// implementation must assign Next before returning.
        /// </summary>
        bool OnReadOption(out LayoutID Next);
    }

    public interface IMyImpExp_StepCtrl
    {
        void OnStep(ImpExpStep Step, MyImpExpResult Result);
    }
}
