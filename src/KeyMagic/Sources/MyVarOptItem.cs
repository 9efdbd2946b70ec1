/*
 * Pairs a variant option with a chosen option and exposes their numbers and description for
 * display, a status icon, and a string form for storage.
 */
using KeyMagic.Properties;
using KeyMagic.Sources.Article;
using System.Drawing;

namespace KeyMagic.Sources
{
    public class MyVarOptItem
    {
        public MyVarOpt m_VarOpt;

        public MyVarOptItem(MyVarOpt VarOpt, MyOpt Opt)
        {
            m_VarOpt = VarOpt;
            m_Opt = Opt;
        }

        private MyOpt m_Opt;
        public MyOpt Opt { get { return m_Opt; } set { m_Opt = value; } }

        public MyVar Var { get { return m_VarOpt.m_Var; } }
        public string VarNo { get { return m_VarOpt.VarNo; } }
        public string VarDesc { get { return Var.Desc; } }
        public string OptNo { get { return Opt.m_OptNo; } }

        /// <summary>
        /// An option that is unknown, or that still asks for a selection, counts as an error.
        /// </summary>
        public bool OnError { get { return Opt.IsUnknown || Opt.IsPleaseSel; } }

        public Image StatusImage(MyFeatureList featureList)
        {
            if (OnError)
                return Resources.Warning2_16x16;
            // Shows the Warning1 icon when the feature list has a special feature selected whose
            // option is not this item's option. A null list or an empty selection skips this
            // check.
            if (featureList != null && featureList.FeatureSel != null && featureList.FeatureSel.IsSpecFeature && featureList.FeatureSel.m_opt != Opt)
                return Resources.Warning1_16x16;
            return Resources.OK_16x16;
        }

        public string Format_ForDB()
        {
            // Joins the variable number and option number with MyArtItem.sDelimiter3. For example,
            // VarNo "12" and OptNo "3" give "12", then the delimiter, then "3".
            return string.Format("{0}{1}{2}", VarNo, MyArtItem.sDelimiter3, OptNo);
        }
    }
}
