/*
 * Stores one article: its flag bits, the key and cylinder types those flags allow, and
 * per-location tables of variables and option offsets. SetFlag ORs in new flag bits and recomputes
 * the allowed key or cylinder types from static lookup tables. The combo-list, compatibility and
 * Fix_ methods then read those allowed types, falling back to every type when the article imposes
 * no restriction. TryAdd fills the per-location tables, OptimizeMemory merges locations with equal
 * contents so they share one table pair, and TryParse_VarOpt looks option pairs up in them. The
 * two static instances act as markers: ArtType compares by reference to tell "empty" and "free
 * text" apart from real articles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using CommonClasses;
using KeyMagic.Sources.DataBase;
using CommonControls;

namespace KeyMagic.Sources.Article
{
  /// <summary>
  /// Instances are compared by reference against m_Art_Empty and m_Art_FreeText, so those two
  /// objects must never be replaced after the static constructor runs.
  /// </summary>
  public class MyArt
  {
    //============
    public static MyArt m_Art_Empty;

    //============
    public static MyArt m_Art_FreeText;

    //============
    /// <summary>
    /// Flag-Filter and Key-Bitmask.
    /// </summary>
    static MyDictionary<ArtFlag, KeyType[]> m_Dict_KeyType;

    //============
    /// <summary>
    /// Flag-Filter and Cyl-Bitmask.
    /// </summary>
    static MyDictionary<ArtFlag, CylType[]> m_Dict_CylType;

    //============
    /// <summary>
    /// No Flag-Filter and Undefined-Cyl.
    /// </summary>
    static CylType[] m_CylType_Undefined;

    //============
    /// <summary>
    /// No Flag-Filter and Undefined-Key.
    /// </summary>
    static KeyType[] m_KeyType_Undefined;

    //============
    /// <summary>
    /// No Flag-Filter and all Cyls.
    /// </summary>
    static CylType[] m_CylType_All;

    //============
    /// <summary>
    /// No Flag-Filter and all Keys.
    /// </summary>
    static KeyType[] m_KeyType_All;

    //============
    static MyDictionary<ArtFlag, EposMediaType> m_dictEposTypeMapper;

    //============
    public SystemType m_Sys;

    //============
    public String m_FixElecDesc;

    //============
    public String m_FixEposDesc;

    //============
    public String m_ArtNo;

    //============
    String m_Desc;

    //============
    /// <summary>
    /// Flag-Infos, which are vendor specific.
    /// </summary>
    ArtFlag m_Flag;

    //============
    /// <summary>
    /// The possible Cyl-Types.
    /// </summary>
    CylType[] m_CylType;

    //============
    /// <summary>
    /// The possible Key-Types.
    /// </summary>
    KeyType[] m_KeyType;

    //============
    public MyArtMatrix m_Matrix;

    //============
    public MyDynamicRules m_DynamicRules;

    //============
    public MyDictionary<MyHashSet<MyVar>, MyList<MyConstraints>> m_Dict_Constraints;

    //============
    /// <summary>
    /// SortedDictionary of all changing VarNo-Descriptions.
    /// </summary>
    /// <remarks>
    /// There are changings over the time, see Command 0205. 
    /// This is the reason, why the changing VarNo-Description is stored article specific.
    /// </remarks>
    public MyDictionary<LocationID, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>> m_Dict_Loc2VarOpt;

    //============
    static MyArt()
    {
      //------------
      m_Art_Empty = new MyArt();

      //------------
      m_Art_FreeText = new MyArt();

      //------------
      m_Dict_KeyType = new MyDictionary<ArtFlag, KeyType[]>();
      // SetFlag looks keys up with m_Flag & _Mask_KeyType, so only an exact masked combination
      // matches; any other combination leaves the key types undefined.
      m_Dict_KeyType.Add(ArtFlag._KeyType_MechElec, new KeyType[] { KeyType.MechElec_Suiting_Yes, KeyType.MechElec_Suiting_No });
      m_Dict_KeyType.Add(ArtFlag.Mech, new KeyType[] { KeyType.Mech });
      m_Dict_KeyType.Add(ArtFlag.Elec, new KeyType[] { KeyType.Elec });

      //------------
      m_Dict_CylType = new MyDictionary<ArtFlag, CylType[]>();
      // Looked up with m_Flag & _Mask_CylType; a plain Mech or Elec mask gives only the one-sided
      // A type, and the underscore masks give the A==B / A!=B pair.
      m_Dict_CylType.Add(ArtFlag._CylType_MechElec, new CylType[] { CylType.MechElec_A_EQUAL_B, CylType.MechElec_A_NOT_EQUAL_B });
      m_Dict_CylType.Add(ArtFlag._CylType_A_MechElec, new CylType[] { CylType.MechElec_A });
      m_Dict_CylType.Add(ArtFlag.Mech, new CylType[] { CylType.Mech_A });
      m_Dict_CylType.Add(ArtFlag._CylType_Mech, new CylType[] { CylType.Mech_A_EQUAL_B, CylType.Mech_A_NOT_EQUAL_B });
      m_Dict_CylType.Add(ArtFlag.Elec, new CylType[] { CylType.Elec_A });
      m_Dict_CylType.Add(ArtFlag._CylType_Elec, new CylType[] { CylType.Elec_A_EQUAL_B, CylType.Elec_A_NOT_EQUAL_B });

      //------------
      m_CylType_Undefined = new CylType[1];
      m_KeyType_Undefined = new KeyType[1];

      //------------
      m_CylType_All = new CylType[] { CylType.Mech_A, CylType.Mech_A_EQUAL_B, CylType.Mech_A_NOT_EQUAL_B,
        CylType.Elec_A, CylType.Elec_A_EQUAL_B, CylType.Elec_A_NOT_EQUAL_B,
        CylType.MechElec_A, CylType.MechElec_A_EQUAL_B, CylType.MechElec_A_NOT_EQUAL_B};
      // Full lists offered by the combo-box builders whenever an article has no restriction or is
      // not a real article.
      m_KeyType_All = new KeyType[] { KeyType.Mech, KeyType.Elec, KeyType.MechElec_Suiting_Yes, KeyType.MechElec_Suiting_No };

      //------------
      m_dictEposTypeMapper = new MyDictionary<ArtFlag, EposMediaType>()
      {
        { ArtFlag.MasterA_LegicAdvant, EposMediaType.MasterA_LegicAdvant },
        { ArtFlag.MasterA_LegicPrime,  EposMediaType.MasterA_LegicPrime  },
        { ArtFlag.MasterB_LegicAdvant, EposMediaType.MasterB_LegicAdvant },
        { ArtFlag.MasterB_LegicPrime,  EposMediaType.MasterB_LegicPrime  },
        { ArtFlag.MasterT_LegicAdvant, EposMediaType.MasterT_LegicAdvant },
        { ArtFlag.MasterA_MifareDesfire,  EposMediaType.MasterA_MifareDesfire  },
        { ArtFlag.MasterB_MifareDesfire,  EposMediaType.MasterB_MifareDesfire  },
        { ArtFlag.MasterT_MifareDesfire,  EposMediaType.MasterT_MifareDesfire  },
        { ArtFlag.C1_LegicAdvant, EposMediaType.SCC1_LegicAdvant },
        { ArtFlag.C2_LegicAdvant, EposMediaType.SCC2_LegicAdvant },
        { ArtFlag.C1_LegicPrime, EposMediaType.SCC1_LegicPrime   },
        { ArtFlag.C2_LegicPrime, EposMediaType.SCC2_LegicPrime },
        { ArtFlag.C_MifareDesfire, EposMediaType.SCC_MifareDesfire },
        { ArtFlag.User_LegicAdvant, EposMediaType.User_AllTechnologies },
        { ArtFlag.User_LegicPrime, EposMediaType.User_AllTechnologies },
        { ArtFlag.User_MifareDesfire, EposMediaType.User_AllTechnologies },
        { ArtFlag.User_MifareClassic, EposMediaType.User_AllTechnologies },
        { ArtFlag.User_LegicCTC, EposMediaType.User_AllTechnologies },
        { ArtFlag.User_ADT, EposMediaType.User_AllTechnologies },
        { ArtFlag.SAM54_LegicPrime, EposMediaType.SAM54_LegicPrime },
        { ArtFlag.SAM59_LegicPrime, EposMediaType.SAM59_LegicPrime },
        { ArtFlag.SAM64_LegicPrime, EposMediaType.SAM64_LegicPrime },
      };
    }

    //************************
    public MyArt()
    {
      //------------
      m_Desc = String.Empty;

      //------------
      m_FixElecDesc = String.Empty;

      //------------
      m_FixEposDesc = String.Empty;

      //------------
      m_Flag = ArtFlag.None;

      //------------
      m_DynamicRules = null;

      //------------
      m_Dict_Loc2VarOpt = new MyDictionary<LocationID, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>>();
      // Every location value from GetEnumValues gets its own empty pair of tables up front, so
      // TryAdd and the GetDict_ methods find an entry before any data is loaded; the pairs are
      // only shared after OptimizeMemory.
      foreach (LocationID locID in MyTools.GetEnumValues<LocationID>(LocationID.Unknown))
      {
        m_Dict_Loc2VarOpt.Add(locID, Tuple.Create<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>(
          new MySortedDictionary<string, MyVarOpt>(), new MyDictionary<MyVO_NO, MyVOMX_Off>()));
      }
    }

    //************************
    bool TryAddHelper(LocationID locID, MyVarOpt varOpt, MyOpt opt, int optOff, int mxOff)
    {
      // A location without an entry fails the add instead of creating one.
      Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>> tuple;
      if (!m_Dict_Loc2VarOpt.TryGetValue(locID, out tuple))
      {
        return false;
      }
      var vo = new MyVO_NO(varOpt.m_Var.m_VarNo, opt.m_OptNo);
      // The first offset is the number of variables already stored for this location, so calling
      // this before or after the two-argument TryAdd for the same variable changes it by one.
      var voMX = new MyVOMX_Off(tuple.Item1.p_Count, optOff, mxOff);
      // A second add of the same variable/option pair is refused, and the existing offsets stay.
      if (!tuple.Item2.TryAdd(vo, voMX))
      {
        return false;
      }
      return true;
    }

    //************************
    bool TryAddHelper(LocationID locID, MyVarOpt varOpt)
    {
      Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>> tuple;
      if (!m_Dict_Loc2VarOpt.TryGetValue(locID, out tuple))
      {
        return false;
      }
      // A variable number that already exists is refused, so the first MyVarOpt stored for a
      // number wins.
      if (tuple.Item1.ContainesKey(varOpt.m_Var.m_VarNo))
      {
        return false;
      }
      tuple.Item1.Add(varOpt.m_Var.m_VarNo, varOpt);
      return true;
    }

    //************************
    public bool TryAdd(MyHashSet<LocationID> hashLocID, MyVarOpt varOpt, MyOpt opt, int optOff, int mxOff)
    {
      // An empty location set is a failure, not a no-op success.
      if (hashLocID.Count == 0)
      {
        return false;
      }
      // Stops at the first failing location; locations already filled keep their new entries, and
      // the set's iteration order decides which those are.
      foreach (LocationID locID in hashLocID)
      {
        if (!TryAddHelper(locID, varOpt, opt, optOff, mxOff))
        {
          return false;
        }
      }
      return true;
    }

    //************************
    public bool TryAdd(MyHashSet<LocationID> hashLocID, MyVarOpt varOpt)
    {
      if (hashLocID.Count == 0)
      {
        return false;
      }
      foreach (LocationID locID in hashLocID)
      {
        if (!TryAddHelper(locID, varOpt))
        {
          return false;
        }
      }
      return true;
    }

    //************************
    public bool OptimizeMemory()
    {
      // Each group holds a location set and the tables of its first location; later locations with
      // equal contents join that group instead of keeping their own tables.
      MyList<Tuple<MyHashSet<LocationID>, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>>> lst =
        new MyList<Tuple<MyHashSet<LocationID>, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>>>();
      foreach (KeyValuePair<LocationID, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>> kv in m_Dict_Loc2VarOpt)
      {
        bool b = false;
        foreach (Tuple<MyHashSet<LocationID>, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>> loop in lst)
        {
          // Equal means the same variable entries in sorted order and the same offset values in
          // enumeration order; the offset dictionary's keys are not compared.
          if (loop.Item2.Item1.p_List.SequenceEqual(kv.Value.Item1.p_List) && loop.Item2.Item2.Values.SequenceEqual(kv.Value.Item2.Values))
          {
            loop.Item1.Add(kv.Key);
            b = true;
            break;
          }
        }
        if (!b)
        {
          lst.Add(Tuple.Create<MyHashSet<LocationID>, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>>(
            new MyHashSet<LocationID>(new LocationID[] { kv.Key}), Tuple.Create<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>(kv.Value.Item1, kv.Value.Item2)));
        }
      }

      // Rebuilt so every location in a group points to the same tuple; for example, if A and C
      // match but B differs, A and C share A's tables. From then on a TryAdd on A also changes C.
      m_Dict_Loc2VarOpt = new MyDictionary<LocationID, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>>();
      foreach (Tuple<MyHashSet<LocationID>, Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>>> loop in lst)
      {
        foreach (LocationID locID in loop.Item1)
        {
          m_Dict_Loc2VarOpt.Add(locID, loop.Item2);
        }
      }
      // Always reports success.
      return true;
    }

    //************************
    public MySortedDictionary<String, MyVarOpt> GetDict_VarOpt(LocationID locID)
    {
      Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>> tuple;
      if (m_Dict_Loc2VarOpt.TryGetValue(locID, out tuple))
      {
        return tuple.Item1;
      }

      // An unknown location shows a debug box and returns a fresh empty table that is not stored,
      // so anything added to it is lost.
      MyEnvironment.ShowDebugMsgBox();
      return new MySortedDictionary<String, MyVarOpt>();
    }

    //************************
    public MyDictionary<MyVO_NO, MyVOMX_Off> GetDict_MxOff(LocationID locID)
    {
      Tuple<MySortedDictionary<String, MyVarOpt>, MyDictionary<MyVO_NO, MyVOMX_Off>> tuple;
      if (m_Dict_Loc2VarOpt.TryGetValue(locID, out tuple))
      {
        return tuple.Item2;
      }

      // Same fallback as GetDict_VarOpt: the returned empty table is detached from the article.
      MyEnvironment.ShowDebugMsgBox();
      return new MyDictionary<MyVO_NO, MyVOMX_Off>();
    }

    //************************
    public void SetFlag(ArtFlag Flag)
    {
      // Flags only accumulate here; bits are never cleared, and the allowed types are recomputed
      // from the full combined value on every call.
      m_Flag |= Flag;
      if (IsFlagSet(ArtFlag.Key))
      {
        // Key articles get their key types from the masked flags and never restrict cylinder
        // types.
        if (!m_Dict_KeyType.TryGetValue(m_Flag & ArtFlag._Mask_KeyType, out m_KeyType))
        {
          m_KeyType = m_KeyType_Undefined;
        }
        m_CylType = m_CylType_Undefined;
      }
      else
      {
        // Anything without the Key flag is treated as a cylinder article, and its key types become
        // unrestricted.
        if (!m_Dict_CylType.TryGetValue(m_Flag & ArtFlag._Mask_CylType, out m_CylType))
        {
          m_CylType = m_CylType_Undefined;
        }
        m_KeyType = m_KeyType_Undefined;
      }
    }

    //************************
    public EposMediaType EposMediaType
    {
      get
      {
        // Only electronic key articles have a media type; cylinders and mechanical keys give
        // Undefined.
        if (!p_IsKey || !IsFlagSet(ArtFlag.Elec))
        {
          return EposMediaType.Undefined;
        }
        switch (ArtType)
        {
          case ArtType.Article:
            EposMediaType ret;
            // All User_ flags map to the same User_AllTechnologies value, so the technology is not
            // kept for user media.
            if (m_dictEposTypeMapper.TryGetValue(m_Flag & ArtFlag.ElecTypeMask, out ret))
            {
              return ret;
            }
            return EposMediaType.Undefined;
          case ArtType.FreeText:
          case ArtType.Empty:
            return EposMediaType.Undefined;
          default:
            MyEnvironment.ShowDebugMsgBox();
            return EposMediaType.Undefined;
        }
      }
    }

    //************************
    public Boolean IsFlagSet(ArtFlag Mask)
    {
      // True only when every bit of the mask is set, so ArtFlag.None always gives true.
      if ((m_Flag & Mask) == Mask)
      {
        return true;
      }
      return false;
    }

    //************************
    public Boolean IsAnyFlagSet(ArtFlag Mask)
    {
      // True when at least one bit of the mask is set, so ArtFlag.None always gives false.
      return (m_Flag & Mask) != ArtFlag.None;
    }

    //************************
    public static MyList<MyComboBoxItem> GetComboBoxCylTypeList(MyRecMain_Cyl cyl)
    {
      CylType[] cylTypes;
      // A missing record, a marker article or an unrestricted article offers all nine cylinder
      // types.
      if (cyl == null || cyl.ArtItem.Art.ArtType != ArtType.Article || cyl.ArtItem.Art.m_CylType == m_CylType_Undefined)
      {
        cylTypes = m_CylType_All;
      }
      else
      {
        cylTypes = cyl.ArtItem.Art.m_CylType;
      }
      MyList<MyComboBoxItem> lst = new MyList<MyComboBoxItem>();
      foreach (CylType loop in cylTypes)
      {
        lst.Add(new MyComboBoxItem(loop, MyFldValues.GetDispText(loop)));
      }
      return lst;
    }

    //************************
    public static MyList<MyComboBoxItem> GetComboBoxKeyTypeList(MyRecMain_Key key)
    {
      KeyType[] keyTypes;
      // Same rule as the cylinder list: no record, a marker article or unrestricted key types
      // offer all four key types.
      if (key == null || key.ArtItem.Art.ArtType != ArtType.Article || key.ArtItem.Art.m_KeyType == m_KeyType_Undefined)
      {
        keyTypes = m_KeyType_All;
      }
      else
      {
        keyTypes = key.ArtItem.Art.m_KeyType;
      }
      MyList<MyComboBoxItem> lst = new MyList<MyComboBoxItem>();
      foreach (KeyType loop in keyTypes)
      {
        lst.Add(new MyComboBoxItem(loop, MyFldValues.GetDispText(loop)));
      }
      return lst;
    }

    //************************
    public bool IsKeyTypeCompatible(KeyType keyType)
    {
      //------------
      if (ArtType != ArtType.Article || m_KeyType == m_KeyType_Undefined)
      {
        // Marker articles and unrestricted articles accept any type, which also means the Fix_
        // methods never index the undefined arrays.
        return true;
      }

      //------------
      return m_KeyType.Contains(keyType);
    }

    //************************
    public bool IsCylTypeCompatible(CylType cylType)
    {
      //------------
      if (ArtType != ArtType.Article || m_CylType == m_CylType_Undefined)
      {
        return true;
      }

      //------------
      return m_CylType.Contains(cylType);
    }

    //************************
    public void Fix_CylType(MyRecMain_Cyl recCyl)
    {
      if (!IsCylTypeCompatible(recCyl.p_CylType))
      {
        // An incompatible value is replaced by the first allowed type, the first entry of the
        // SetFlag table row.
        recCyl.p_CylType = m_CylType[0];
      }
    }

    //************************
    public void Fix_KeyType(MyRecMain_Key recKey)
    {
      if (!IsKeyTypeCompatible(recKey.p_KeyType))
      {
        recKey.p_KeyType = m_KeyType[0];
      }
    }

    //************************
    public bool p_IsKey
    {
      get
      {
        return IsFlagSet(ArtFlag.Key);
      }
    }

    //************************
    public bool p_IsCyl
    {
      get
      {
        return IsFlagSet(ArtFlag.Cyl);
      }
    }

    //************************
    public bool p_SpecPerm_NotAllowed
    {
      get
      {
        return IsFlagSet(ArtFlag.KeyLink_NotAllowedWithSpecPerm);
      }
    }


    //************************
    public Boolean HasFixElecDesc
    {
      get
      {
        return IsAnyFlagSet(ArtFlag._MaskFixElecDesc);
      }
    }

    //************************
    public Boolean HasFixEposDesc
    {
      get
      {
        return !String.IsNullOrWhiteSpace(m_FixEposDesc);
      }
    }

    //************************
    public ArtType ArtType
    {
      get
      {
        // Reference comparison against the static markers; a new MyArt with the same fields still
        // reports Article.
        if (this == m_Art_Empty)
        {
          return ArtType.Empty;
        }
        if (this == m_Art_FreeText)
        {
          return ArtType.FreeText;
        }
        return ArtType.Article;
      }
    }

    //************************
    public String Desc
    {
      get
      {
        switch (ArtType)
        {
          case Article.ArtType.Article:
            return m_Desc;
          case Article.ArtType.FreeText:
            // Marker articles show localized fixed texts and ignore any value stored through the
            // setter.
            return MyCult.GetStr_Obj(StrID.FreeText);
          case Article.ArtType.Empty:
            return MyCult.GetStr_Obj(StrID.WithoutArticle);
          default:
            MyEnvironment.ShowDebugMsgBox();
            return "?";
        }
      }
      // Stored for every instance, but only Article instances return it.
      set
      {
        m_Desc = value;
      }
    }

    //************************
    public int GetDim(LocationID locID)
    {
      // The number of variables at the location; an unknown location gives 0 after the debug box.
      return GetDict_VarOpt(locID).p_Count;
    }

    //************************
    public String FixElecDesc
    {
      get
      {
        // The stored text is returned only while a _MaskFixElecDesc bit is set, unlike
        // HasFixEposDesc, which checks the text itself.
        if (HasFixElecDesc)
        {
          return m_FixElecDesc;
        }
        return String.Empty;
      }
    }

    //************************
    public Boolean TryParse_VarOpt(LocationID locID, String[] sa, out MyVO_NO vo, out Boolean saveToDb)
    {
      vo = null;
      saveToDb = true;

      //------------
      MyVarOpt varOpt;
      // sa is expected as [variable number, option number]; shorter input is padded with empty
      // strings and longer input fails with vo null.
      var count = sa.Length;
      switch (count)
      {
        case 0:
          sa = new String[] { String.Empty, String.Empty };
          goto case 2;
        case 1:
          sa = new String[] { sa[0], String.Empty };
          goto case 2;
        case 2:
          //------------
          if (String.IsNullOrWhiteSpace(sa[0]))
          {
            // When the array has length 2 these writes go into the caller's array, so blanks there
            // become the localized unknown text.
            sa[0] = MyCult.GetStr(StrID.Unknown);
          }
          if (String.IsNullOrWhiteSpace(sa[1]))
          {
            sa[1] = MyCult.GetStr(StrID.Unknown);
          }

          // A known variable marked not to be saved returns success with vo null and saveToDb
          // false, before any option lookup.
          if (GetDict_VarOpt(locID).TryGetValue(sa[0], out varOpt))
          {
            if (!varOpt.SaveToDb)
            {
              // This entry should not be saved to DB
              saveToDb = false;
              return true;
            }
          }

          var Dict = GetDict_MxOff(locID);
          // origVO keeps the untouched pair so a failed search can still hand back the values that
          // were tried first.
          var origVO = vo = new MyVO_NO(sa[0], sa[1]);
          if (Dict.ContainsKey(vo))
          {
            // Try with the original data
            return true;
          }
          // PadLeft fills short numbers to five digits, e.g. "7" becomes "00007"; longer strings
          // are left unchanged.
          vo = new MyVO_NO(sa[0], sa[1].PadLeft(5, '0'));
          if (Dict.ContainsKey(vo))
          {
            // Try with the modified data
            return true;
          }
          // Removes leading zeros, e.g. "00007" becomes "7"; an all-zero option becomes an empty
          // string.
          vo = new MyVO_NO(sa[0], sa[1].TrimStart('0'));
          if (Dict.ContainsKey(vo))
          {
            // Try with the further modified data
            return true;
          }
          // On failure vo carries the original pair, not the last variant tried.
          vo = origVO; // restore
          return false;
        default:
          return false;
      }
    }
  }
}
