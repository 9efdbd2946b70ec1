/*
 * Collects the per-panel records for one layout change, indexed by panel and grouped by the
 * SplitContainer each panel sits in. HandlePanels works per split container: it removes outgoing
 * controls, collapses sides that get no control, sets colours and splitter width, and places each
 * panel below its toolbar or over the full parent, depending on the layout. Panels outside a split
 * container are only stored for lookup and are not touched by HandlePanels.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.UserControls;
using System.Linq;

namespace KeyMagic
{
    public class MyUserCtrl_Info
    {
        /// <summary>
        /// Every added record, keyed by its panel, for GetPanelInfo.
        /// </summary>
        private MyDictionary<Panel, MyPanel_Info> m_Dict_PanelInfo;
        /// <summary>
        /// Records grouped by the split container that holds their panel; only these groups are
        /// processed by HandlePanels.
        /// </summary>
        private MyDictionary<SplitContainer, MyList<MyPanel_Info>> m_Dict_SplitContainer;
        public MyForm m_Form;

        public MyUserCtrl_Info(MyForm Form)
        {
            this.m_Dict_PanelInfo = new MyDictionary<Panel, MyPanel_Info>();
            this.m_Dict_SplitContainer = new MyDictionary<SplitContainer, MyList<MyPanel_Info>>();
            this.m_Form = Form;
        }

        /// <summary>
        /// Records with a split container are also appended to that container's list, which is
        /// created on first use.
        /// </summary>
        public void AddPanelInfo(MyPanel_Info Info)
        {
            m_Dict_PanelInfo.Add(Info.m_Pan, Info);
            if (Info.m_SplitContainer != null)
            {
                MyList<MyPanel_Info> liInfos;
                if (!m_Dict_SplitContainer.TryGetValue(Info.m_SplitContainer, out liInfos))
                {
                    liInfos = new MyList<MyPanel_Info>();
                    m_Dict_SplitContainer.Add(Info.m_SplitContainer, liInfos);
                }
                liInfos.Add(Info);
            }
        }

        /// <summary>
        /// The panel must have been added through AddPanelInfo first.
        /// </summary>
        public MyPanel_Info GetPanelInfo(Panel Pan)
        {
            return m_Dict_PanelInfo[Pan];
        }

        public void HandlePanels(MyLayout NewLay)
        {
            foreach (KeyValuePair<SplitContainer, MyList<MyPanel_Info>> keyValue in this.m_Dict_SplitContainer)
            {
                SplitContainer sc = keyValue.Key;
                // Old controls leave before the collapse and layout steps below.
                keyValue.Value.ForEach(i => i.RemCtrl());
                // A side collapses when a panel in it receives no new control. Example: when the
                // new layout gives the panel in Panel2 no type, Panel2 collapses and Panel1 fills
                // the container.
                sc.Panel1Collapsed = keyValue.Value.Any(i => sc.Panel1 == i.m_Pan.Parent && i.m_Type_New == null);
                sc.Panel2Collapsed = keyValue.Value.Any(i => sc.Panel2 == i.m_Pan.Parent && i.m_Type_New == null);
                sc.SplitterWidth = 2;
                Color backColor = sc.BackColor = sc.Panel1.BackColor = sc.Panel2.BackColor = MyAppearance.GetColor(ColorID.Ctrl_Back);
                foreach (MyPanel_Info i in keyValue.Value)
                {   
                    Control ctrlParent = i.m_Pan.Parent;
                    if (ctrlParent != null)
                    {
                        Panel pan = i.m_Pan;
                        ToolStrip ts = i.m_Ts;
                        pan.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        // Without a toolbar the offset stays 0, so the default bounds start at y =
                        // -1.
                        int tsHeight = 0;
                        if (ts != null)
                        {
                            ts.Padding = new Padding(4, 0, 4, 2);
                            ts.Height = 28;
                            tsHeight = ts.Height;
                        }
                        bool flag = true;
                        // Example with toolbar height 28 and a 500x400 parent: default bounds are
                        // (0, 27, 499, 372), overlapping the toolbar by one pixel. Overview
                        // layouts whose group holds the matching overview control fill the parent
                        // and hide the toolbar; the Wait layout fills the parent but keeps the
                        // toolbar visible.
                        switch (NewLay.p_ID)
                        {
                            case LayoutID.LockSys_StructOverview:
                            case LayoutID.Key_StructOverview:
                            case LayoutID.Cyl_StructOverview:
                                if (keyValue.Value.Any(x => x.m_Type_New == typeof(MyCtrl_StructOverviewKeyOrCyl)))
                                {
                                    pan.Bounds = new System.Drawing.Rectangle(0, 0, ctrlParent.Width, ctrlParent.Height);
                                    flag = false;
                                }
                                else
                                {
                                    pan.Bounds = new Rectangle(0, tsHeight - 1, ctrlParent.Width - 1, ctrlParent.Height - tsHeight);
                                }
                                break;
                            case LayoutID.LockSys_StructOverviewMixed:
                            case LayoutID.Key_StructOverviewMixed:
                            case LayoutID.Cyl_StructOverviewMixed:
                                if (keyValue.Value.Any(x => x.m_Type_New == typeof(MyCtrl_StructOverviewMixed)))
                                {
                                    pan.Bounds = new System.Drawing.Rectangle(0, 0, ctrlParent.Width, ctrlParent.Height);
                                    flag = false;
                                }
                                else
                                {
                                    pan.Bounds = new Rectangle(0, tsHeight - 1, ctrlParent.Width - 1, ctrlParent.Height - tsHeight);
                                }
                                break;
                            case LayoutID.Wait:
                                pan.Bounds = new System.Drawing.Rectangle(0, 0, ctrlParent.Width, ctrlParent.Height);
                                break;
                            default:
                                pan.Bounds = new Rectangle(0, tsHeight - 1,
                                    ctrlParent.Width - 1,
                                    ctrlParent.Height - tsHeight);
                                break;
                        }
                        if (ts != null)
                        {
                            ts.Visible = flag;
                        }
                        // The panel is transparent so the parent's colour shows through; the
                        // parent takes the record's colour unless the form sets
                        // NoSetPanelBackGround.
                        pan.BackColor = Color.Transparent;
                        if (!m_Form.IsFlagSet(FormFlag.NoSetPanelBackGround))
                        {
                            ctrlParent.BackColor = i.m_cBack;
                        }
                    }
                }
                // Repaints the splitter at once after the size and colour changes.
                sc.Invalidate(sc.SplitterRectangle);
                sc.Update();
            }
        }
    }
}
