/*
 * Describes one variable: its number, its numeric ID and a description per article language. New
 * builds one from a delimited record and returns null on any format error. New_Unknown builds a
 * placeholder with ID VarID_Unknown and generated texts for every language.
 */
using CommonClasses;
using System;
using System.Linq;

namespace KeyMagic.Sources.Article
{
  public class MyVar
  {
    //============
    public static Int32 VarID_Unknown = -1;

    //============
    public Int32 m_VarID;

    //============
    public String m_VarNo;

    //============
    MyDictionary<ArtLang, String> m_Dict_Desc;

    //============
    public Boolean m_ShowAsText;

    //************************
    public MyVar()
    {
      //------------
      m_Dict_Desc = new MyDictionary<ArtLang, String>();

      //------------
      m_ShowAsText = false;
    }

    //************************
    public String GetDesc(MyCult Cult)
    {
      //------------
      if (Cult == null)
      {
        // A null culture means the current one, which the Desc property relies on.
        Cult = MyCultureInfos.Current;
      }

      //------------
      return m_Dict_Desc[Cult.p_ArticleLang];
    }

    //************************
    public String Desc
    {
      get
      {
        // to have the same scheme with Opt and OptCombi
        return GetDesc(null);
      }
    }

    //************************
    public static MyVar New(String s)
    {

      //------------
      MyVar var = new MyVar();


      //------------
      String[] sa_Ids = s.Split('¦');

      //------------
      if (sa_Ids.Length < 3)
      {
        // At least the number, the ID and one description block are required.
        return null;
      }
      for (int cc0 = 0; cc0 < sa_Ids.Length; ++cc0)
      {
        switch (cc0)
        {
          case 0: // VarNo
            var.m_VarNo = sa_Ids[cc0];
            break;
          case 1: // Variable ID
            // Any integer is accepted, including -1, which makes a parsed variable report
            // IsUnknown.
            if (!int.TryParse(sa_Ids[cc0], out var.m_VarID))
            {
              return null;
            }
            break;

          default:
            // A block is split into language entries such as "L1‣t1^L2‣t2^L3‣t3^L4‣t4"; fewer than
            // four entries reject the whole record.
            String[] sa_Desc = sa_Ids[cc0].Split('^');
            if (sa_Desc.Length < 4)
            {
              return null;
            }
            for (int cc1 = 0; cc1 < sa_Desc.Length; ++cc1)
            {
              // Each entry needs exactly one separator and a language code that TryConvert_ArtLang
              // accepts.
              String[] sa = sa_Desc[cc1].Split('‣');
              if (sa.Length != 2)
              {
                return null;
              }
              ArtLang al;
              if (!MyArtData.TryConvert_ArtLang(sa[0], out al))
              {
                return null;
              }
              // Later blocks add to the same dictionary, so all blocks after the ID contribute
              // descriptions.
              var.m_Dict_Desc.Add(al, sa[1]);
            }
            break;
        }
      }

      //------------
      return var;
    }

    //************************
    public Boolean IsUnknown
    {
      get
      {
        return this.m_VarID == VarID_Unknown;
      }
    }

    //************************
    public static MyVar New_Unknown(String VarNo)
    {
      //------------
      MyVar var = new MyVar();
      var.m_VarID = VarID_Unknown;
      var.m_VarNo = VarNo;


      foreach (ArtLang Lang in MyTools.GetEnumValues(ArtLang.Unknown))
      {
        // The text for each language is formatted with the first program culture using that
        // article language, or null when none does, along with the unknown text and the variable
        // number.
        var.m_Dict_Desc.Add(Lang, MyCult.GetStr_Format("{0}: {1}",
          MyCultureInfos.List_ProgCult.FirstOrDefault(c => c.p_ArticleLang == Lang),
          StrID.Unknown, VarNo));
      }

      //------------
      return var;
    }
  }
}
