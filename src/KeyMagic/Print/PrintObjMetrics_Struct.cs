/*
 * Draws a structure printout in two parts: page 1 goes through a graph metrics object and every
 * later page through a description metrics object. Both objects are built lazily in Draw while the
 * document data carries its init flag, and the flag is then cleared so that later calls reuse
 * them.
 */
using CommonClasses;
using KeyMagic.Sources;

namespace KeyMagic.Print {
    public class PrintObjMetrics_Struct : IMyPrintObjMetrics {
        MyPrintObj m_PrintObj;
        MyPrintDoc m_Doc;
        MyCont_DocuObjStruct m_DocuObjStruct;
        MyMetrics_StructGraph m_Metrics_Graph;
        MyMetrics_StructDesc m_Metrics_Desc;

        public PrintObjMetrics_Struct(MyPrintObj PrintObj) {
            this.m_PrintObj = PrintObj;
            this.m_Doc = PrintObj.p_Doc;
            this.m_DocuObjStruct = (MyCont_DocuObjStruct)PrintObj.p_DocuObj;
            m_Metrics_Graph = null;
            m_Metrics_Desc = null;
        }

        public void CalcBorders(MyGraphics g, MyDocData DocData) { }

        public bool Draw(MyGraphics g, MyDocData DocData, DocuObjDrawMode Mode) {
            var docData = (MyDocStructData)DocData;
            if (docData.m_Init) {
                MyStu_YN stu;
                switch (m_Doc.p_Mode) {
                    case PrintMode.Print:
                        stu = (MyStu_YN)docData.m_LockSys.p_Stu;
                        break;
                    case PrintMode.PrepareKeys:
                    case PrintMode.ReportDoc:
                        // Outside of printing, no lock system is read; a new Stu is built from
                        // MySysInfo.GetDefSysType_Mech with KeyLink planning.
                        stu = (MyStu_YN)MyStu.New(MySysInfo.GetDefSysType_Mech(SysSubClass.Symelor_Star), StuPlanningType.KeyLink);
                        break;
                    default:
                        // Unknown modes show a debug message but still fall back to the same new
                        // Stu, so drawing continues.
                        MyEnvironment.ShowDebugMsgBox($"unhandled case: {m_Doc.p_Mode}");
                        stu = (MyStu_YN)MyStu.New(MySysInfo.GetDefSysType_Mech(SysSubClass.Symelor_Star), StuPlanningType.KeyLink);
                        break;
                }
                m_Metrics_Graph = new MyMetrics_StructGraph(g, stu, m_Doc.p_MiddleBordersFirst, m_Doc.p_TempCult.p_Cult);
                m_Metrics_Desc = new MyMetrics_StructDesc(g, stu, m_Doc.p_MiddleBordersOther, m_Doc.p_Mode, m_Doc.p_TempCult.p_Cult);
                // Cleared so later calls reuse the stored metrics; if the flag was never set, the
                // metrics stay null and Draw returns false.
                docData.m_Init = false;
            }
            if (m_Metrics_Graph == null || m_Metrics_Desc == null) return false;

            bool ok = false;
            switch (Mode) {
                case DocuObjDrawMode.CalcMetrics:
                case DocuObjDrawMode.Draw: {
                    if (m_Metrics_Graph != null && m_Metrics_Desc != null) {
                        // CalcMetrics and Draw take the same path, while any other mode leaves ok
                        // false.
                        if (DocData.p_PagePrinting == 1)
                            ok = m_Metrics_Graph.Draw(g, Mode);
                        else
                            ok = m_Metrics_Desc.Draw(g, Mode);
                    }
                    break;
                }
            }
            return ok;
        }
    }
}
