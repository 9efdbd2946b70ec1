/*
 * Loads lookup tables for old-style article descriptions from two database tables and uses them to
 * turn a stored article item into display information. Extract_OldArt and Extract_OldVarOpt fill
 * the two static dictionaries before the display methods read them, and a system type or language
 * that was never loaded is treated as not old. GetDispInfo branches on the article type. Catalogue
 * articles are listed variable by variable with feature-based status images. Free text goes to
 * GetDispText_FreeText, which separates the article descriptor and parses the trailing
 * variable/option tokens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonClasses;
using VistaDB;
using VistaDB.Provider;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System.Drawing;
using System.Linq;

namespace KeyMagic.Sources.Article
{
    public static class MyArtDataOld
    {
        /// <summary>
        /// Holds, per system type, the old article descriptors for keys and for non-keys, which
        /// IsOldArticle reads.
        /// </summary>
        private static readonly MyDictionary<SystemType, (MyHashSet<string> listKey, MyHashSet<string> listNonKey)> m_Dict_ArtOld;
        /// <summary>
        /// Maps, per article language, each variable number to its display description and options,
        /// and each option number to its display description and the old texts that identify it.
        /// </summary>
        private static readonly MyDictionary<ArtLang, MyDictionary<int, (string dispVarDesc, MyDictionary<int, (string dispOptDesc, MyHashSet<string> listOldOptDesc)> dictOpt)>> m_Dict_OldVarOpt;

        static MyArtDataOld()
        {
            m_Dict_ArtOld = new MyDictionary<SystemType, (MyHashSet<string>, MyHashSet<string>)>();
            m_Dict_OldVarOpt = new MyDictionary<ArtLang, MyDictionary<int, (string, MyDictionary<int, (string, MyHashSet<string>)>)>>();
        }



        #region ======== 구기사 및 구기사변수, 선택사 ========

        /// <summary>
        /// Record values hold '•'-separated entries of exactly three '¦' fields: article system
        /// string, '^'-separated key descriptors and '^'-separated non-key descriptors. Returns
        /// false at the first malformed entry or unknown system string, keeping whatever was added
        /// before it.
        /// </summary>
        public static bool Extract_OldArt()
        {
            var listRec = DbA_Cluster.A.LoadList_All(MyTblArt.p_OldArt);
            foreach (MyRecArt_OldArticle rec in listRec)
            {
                string[] arrRoutee = rec.p_Values.Split('•');
                foreach (string routee in arrRoutee)
                {
                    string[] arrField = routee.Split('¦');
                    if (arrField.Length != 3)
                        return false;
                    string artSysStr = arrField[0];
                    if (!MySysInfo.TryGet_Info_ByArtSysStr(artSysStr, out var sysInfo))
                        return false;
                    var sysType = sysInfo.m_SysType;
                    // The tuple is a copy, but its two sets are shared with the stored entry, so
                    // the additions below reach the dictionary.
                    if (!m_Dict_ArtOld.TryGetValue(sysType, out var pair))
                    {
                        pair = (new MyHashSet<string>(), new MyHashSet<string>());
                        m_Dict_ArtOld.Add(sysType, pair);
                    }
                    string oldArtDesc = arrField[1];
                    string[] arrKeyNo = oldArtDesc.Split('^');
                    // The TryAdd result is not checked here, so repeated descriptors are
                    // tolerated.
                    foreach (string keyNo in arrKeyNo)
                        pair.listKey.TryAdd(keyNo);
                    string oldNonKeyArtDesc = arrField[2];
                    string[] arrNonKeyNo = oldNonKeyArtDesc.Split('^');
                    foreach (string nonKeyNo in arrNonKeyNo)
                        pair.listNonKey.TryAdd(nonKeyNo);
                }
            }
            return true;
        }

        /// <summary>
        /// Entries hold '¦' fields: language, variable number, variable description and an optional
        /// fourth field of '^'-separated options written as 'number;display text;more old texts'.
        /// Returns false at the first bad entry, at a variable number repeated within a language,
        /// or at an old text repeated within an option, with earlier entries left loaded.
        /// </summary>
        public static bool Extract_OldVarOpt()
        {
            var listRec = DbA_Cluster.A.LoadList_All(MyTblArt.p_OldVarOpt);
            foreach (MyRecArt_OldVarOpt rec in listRec)
            {
                string[] arrRoutee = rec.p_Values.Split('•');
                foreach (string routee in arrRoutee)
                {
                    string[] arrField = routee.Split('¦');
                    if (arrField.Length < 3)
                        return false;
                    string artLangStr = arrField[0];
                    if (!MyArtData.TryConvert_ArtLang(artLangStr, out var artLang))
                        return false;
                    string varNoStr = arrField[1];
                    if (!int.TryParse(varNoStr, out var varNo))
                        return false;
                    string varDesc = arrField[2];
                    if (!m_Dict_OldVarOpt.TryGetValue(artLang, out var dictVar))
                    {
                        dictVar = new MyDictionary<int, (string, MyDictionary<int, (string, MyHashSet<string>)>)>();
                        m_Dict_OldVarOpt.Add(artLang, dictVar);
                    }
                    // The variable is stored before its options are parsed; the inner dictionary
                    // is shared by reference, so the options added below still reach the stored
                    // entry.
                    var pair_Var = (varDesc, new MyDictionary<int, (string, MyHashSet<string>)>());
                    if (!dictVar.TryAdd(varNo, pair_Var))
                        return false;
                    if (arrField.Length > 3)
                    {
                        string optRoutee = arrField[3];
                        string[] arrRoutee_Opt = optRoutee.Split('^');
                        foreach (string item_Opt in arrRoutee_Opt)
                        {
                            string[] arrField_Opt = item_Opt.Split(';');
                            if (arrField_Opt.Length < 2)
                                return false;
                            string optNoStr = arrField_Opt[0];
                            string optDesc = arrField_Opt[1];
                            if (!int.TryParse(optNoStr, out var optNo))
                                return false;
                            if (!pair_Var.Item2.TryGetValue(optNo, out var pair_Opt))
                            {
                                pair_Opt = (optDesc, new MyHashSet<string>());
                                pair_Var.Item2.Add(optNo, pair_Opt);
                            }
                            // Starting at index 1 makes the display text an old text too: '10;10
                            // mm;10mm' gives option 10 shown as '10 mm' and matched by '10 mm' or
                            // '10mm'. A repeated option number reuses its first entry.
                            for (int i = 1; i < arrField_Opt.Length; ++i)
                            {
                                string oldOptDesc = arrField_Opt[i];
                                if (!pair_Opt.Item2.TryAdd(oldOptDesc))
                                    return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when nothing was loaded for the system type; isKey picks the key or the
        /// non-key set.
        /// </summary>
        private static bool IsOldArticle(string desc, SystemType sysType, bool isKey)
        {
            if (m_Dict_ArtOld.TryGetValue(sysType, out var pair))
            {
                if (isKey)
                    return pair.listKey.Contains(desc);
                return pair.listNonKey.Contains(desc);
            }
            return false;
        }

        /// <summary>
        /// Returns the first option found whose old texts contain optDesc, with numbers padded to
        /// three and five digits (variable 7 and option 12 give '007' and '00012'), and uses the
        /// matched text itself as OptDesc and DispFreeText. Otherwise it returns an empty item and
        /// false.
        /// </summary>
        private static bool TryFindVarOpt(MyDictionary<int, (string dispVarDesc, MyDictionary<int, (string dispOptDesc, MyHashSet<string> listOldOptDesc)> dictOpt)> dictVar, string optDesc, out MyArtDispItem dispItem)
        {
            foreach (var pair_Var in dictVar)
            {
                foreach (var pair_Opt in pair_Var.Value.dictOpt)
                {
                    if (pair_Opt.Value.listOldOptDesc.Contains(optDesc))
                    {
                        dispItem = new MyArtDispItem(pair_Var.Key.ToString("D3"), pair_Var.Value.dispVarDesc, pair_Opt.Key.ToString("D5"), optDesc);
                        dispItem.DispFreeText = dispItem.OptDesc;
                        return true;
                    }
                }
            }
            dispItem = new MyArtDispItem();
            return false;
        }

        /// <summary>
        /// A null record gives empty display info; featureInfo is null when the record has no lock
        /// system.
        /// </summary>
        public static MyArtDispInfo GetDispInfo(IMyRecMain_KeyOrCyl recKeyOrCyl)
        {
            if (recKeyOrCyl == null) return new MyArtDispInfo();
            MyRecMain_LockSys recLockSys = recKeyOrCyl.GetForeignRec_LockSys();
            var featureInfo = recLockSys == null ? null : recLockSys.p_FeatureInfo;
            return GetDispInfo(recKeyOrCyl.ArtItem, featureInfo);
        }

        public static MyArtDispInfo GetDispInfo(MyArtItem artItem, MyFeatureInfo featureInfo)
        {
            switch (artItem.ArtType)
            {
                case ArtType.Empty:
                    return new MyArtDispInfo();
                case ArtType.FreeText:
                    return GetDispText_FreeText(artItem.Text, artItem.SysType, artItem.IsKey, artItem.StatusImg);
                case ArtType.Article:
                    {
                        var artDispInfo = new MyArtDispInfo();
                        artDispInfo.ArtDescTitle = MyCult.GetStr(StrID.Desc);
                        artDispInfo.ArtDesc = artItem.Art.Desc;
                        artDispInfo.ArtStatusImage = artItem.StatusImg;
                        if (artItem.OnError)
                            artDispInfo.ArtHint = MyCult.GetStr(StrID.Please_Adjust);
                        foreach (MyVarOptItem varOptItem in artItem.GetSortedList_VarOptItem())
                        {
                            var item = new MyArtDispItem();
                            // featureList stays null when there is no feature info or the variable
                            // is not a feature.
                            if (featureInfo == null || !featureInfo.IsFeature(artItem.IsKey, varOptItem.Var, out MyFeatureList featureList))
                                featureList = null;
                            item.VarDesc = varOptItem.VarDesc;
                            item.OptDesc = varOptItem.Opt.Desc;
                            item.StatusImg = varOptItem.StatusImage(featureList);
                            artDispInfo.listDispItem.Add(item);
                        }
                        return artDispInfo;
                    }
                // Any other article type shows the debug message box and falls back to empty
                // display info.
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return new MyArtDispInfo();
            }
        }

        /// <summary>
        /// 테스트 용
        /// </summary>
        /// <param name="artItem"></param>
        /// <returns></returns>
        public static MyArtDispInfo GetDispInfo(MyArtItem artItem)
        {
            // Passes no feature info, so every status image gets a null feature list.
            return GetDispInfo(artItem, (MyFeatureInfo)null);
        }

        /// <summary>
        /// Variable numbers 55, 60 and 65 count as length variables: for a non-key, old-article
        /// parsing then shows the option description instead of the raw 'var/opt' token.
        /// </summary>
        private static bool IsLengthVarNo(int varNo)
        {
            switch (varNo)
            {
                case 55:
                case 60:
                case 65:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The descriptor is the first two units joined by '/' if that is an old descriptor, else
        /// the first unit; the article is old only if the chosen descriptor is found. The rest is
        /// split into space-separated tokens read from the end. Items keep the text's order because
        /// each is inserted at the front or at a rising offset.
        /// </summary>
        private static MyArtDispInfo GetDispText_FreeText(string text, SystemType sysType, bool isKey, Image statusImg)
        {
            var artDispInfo = new MyArtDispInfo();
            string s = text.TrimStart('*');
            string[] arrUnit = s.Split(new char[] { ' ', '/' });
            if (arrUnit.Length == 0)
                return artDispInfo;
            string remained;
            if (arrUnit.Length > 1)
            {
                string arrUnit0 = arrUnit[0];
                string arrUnit1 = arrUnit[1];
                // Units split by a space are also joined with '/', so 'AB 12 ...' tests 'AB/12'.
                string truple = string.Format("{0}/{1}", arrUnit0, arrUnit1);
                if (IsOldArticle(truple, sysType, isKey))
                {
                    artDispInfo.ArtDesc = truple;
                    remained = (s.TrimStart(truple)).TrimStart('/');
                    artDispInfo.IsOldArt = true;
                }
                else if (IsOldArticle(arrUnit0, sysType, isKey))
                {
                    artDispInfo.ArtDesc = arrUnit0;
                    remained = (s.TrimStart(artDispInfo.ArtDesc)).TrimStart('/');
                    artDispInfo.IsOldArt = true;
                }
                else
                {
                    artDispInfo.ArtDesc = arrUnit0;
                    remained = s.TrimStart(artDispInfo.ArtDesc);
                    artDispInfo.IsOldArt = false;
                }
            }
            else
            {
                string key = arrUnit[0];
                if (IsOldArticle(key, sysType, isKey))
                {
                    artDispInfo.ArtDesc = key;
                    remained = (s.TrimStart(artDispInfo.ArtDesc)).TrimStart('/');
                    artDispInfo.IsOldArt = true;
                }
                else
                {
                    artDispInfo.ArtDesc = key;
                    remained = s.TrimStart(artDispInfo.ArtDesc);
                    artDispInfo.IsOldArt = false;
                }
            }

            if (!m_Dict_OldVarOpt.TryGetValue(MyCultureInfos.Current.p_ArticleLang, out var dictVar))
            {
                artDispInfo.IsOldArt = false; //dictVar가 없으면 IsOldArt의 결과와 상관없이  false로 해서 현재 카탈로그 스타일로 디스플레이 
                dictVar = null;
            }
            string[] arrChar = remained.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            artDispInfo.ArtDescTitle = MyCult.GetStr(StrID.Desc);
            artDispInfo.ArtStatusImage = statusImg;

            // Text on an article system that is not recognised as old gets the 'unknown' hint;
            // other systems get no hint.
            bool isArticleSys = MySysInfo.TryGet_Info_BySysType(sysType, out var sysInfo) && sysInfo.IsArticleSys;
            if (artDispInfo.IsOldArt)
            {
                artDispInfo.ArtHint = MyCult.GetStr(StrID.OldArticle);
            }
            else if (isArticleSys)
            {
                artDispInfo.ArtHint = MyCult.GetStr(StrID.Unknown);
            }
            else
                artDispInfo.ArtHint = string.Empty;

            if (arrChar.Length == 0)
                return artDispInfo;

            bool isValid = true;
            // In the old-article case the loop stops at the first token, counting from the end,
            // that is not a 'number/number' pair. That token and all tokens before it are then
            // handled as one piece of free text.
            for (int index = arrChar.Length - 1; index >= 0 && isValid; --index)
            {
                string charVarOpt = arrChar[index];
                // dictVar is not null here, since a missing language table forces IsOldArt to
                // false above.
                if (artDispInfo.IsOldArt)
                {
                    if (isValid && string.IsNullOrWhiteSpace(charVarOpt))
                        continue;
                    string[] arrVarOpt = charVarOpt.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (isValid && arrVarOpt.Length == 2
                        && int.TryParse(arrVarOpt[0], out var varNo) && int.TryParse(arrVarOpt[1], out var optNo))
                    {
                        string varNoStr = varNo.ToString("D3");
                        string optNoStr = optNo.ToString("D5");
                        // Descriptions start as the padded numbers ('5/10' gives '005' and
                        // '00010') and are replaced only by descriptions found in the table.
                        var item = new MyArtDispItem(varNoStr, varNoStr, optNoStr, optNoStr);
                        item.DispFreeText = charVarOpt;
                        if (dictVar.TryGetValue(varNo, out var pair_Var))
                        {
                            item.VarDesc = pair_Var.Item1;
                            if (pair_Var.dictOpt.TryGetValue(optNo, out var pair_Opt))
                                item.OptDesc = pair_Opt.Item1;
                            if (!isKey && IsLengthVarNo(varNo))
                                item.DispFreeText = item.OptDesc;
                        }
                        artDispInfo.listDispItem.Insert(0, item);
                        continue;
                    }
                    isValid = false;

                    string freeText;
                    // freeText is remained up to the token after this one, or all of remained when
                    // this is the last token: 'RED/BLUE 5/10 7/3' fails at 'RED/BLUE' and gives
                    // 'RED/BLUE '.
                    if (index < arrChar.Length - 1)
                    {
                        int nextIndex = remained.LastIndexOf(arrChar[index + 1]);
                        if (nextIndex >= 0)
                            freeText = remained.Substring(0, nextIndex);
                        else
                            freeText = remained;
                    }
                    else
                        freeText = remained;

                    // The text is split on '/' only, so spaces stay inside pieces. Each step tries
                    // two adjacent pieces joined by '/', then joined by a space, then one piece
                    // alone. Unmatched pieces become plain free-text items, inserted ahead of the
                    // trailing pairs in text order.
                    arrVarOpt = freeText.Trim().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int arrVarOpt_Offset = 0, dispOffset = 0; arrVarOpt_Offset < arrVarOpt.Length;)
                    {
                        string text_VarOpt = arrVarOpt[arrVarOpt_Offset];
                        MyArtDispItem dispItem;
                        if (arrVarOpt_Offset + 1 < arrVarOpt.Length && TryFindVarOpt(dictVar, string.Format("{0}/{1}", text_VarOpt, arrVarOpt[arrVarOpt_Offset + 1]), out dispItem))
                        {
                            arrVarOpt_Offset += 2;
                        }
                        else if (arrVarOpt_Offset + 1 < arrVarOpt.Length && TryFindVarOpt(dictVar, string.Format("{0} {1}", text_VarOpt, arrVarOpt[arrVarOpt_Offset + 1]), out dispItem))
                        {
                            arrVarOpt_Offset += 2;
                        }
                        else if (TryFindVarOpt(dictVar, text_VarOpt, out dispItem))
                        {
                            ++arrVarOpt_Offset;
                        }
                        else
                        {
                            dispItem = new MyArtDispItem();
                            dispItem.OptDesc = dispItem.DispFreeText = text_VarOpt;
                            ++arrVarOpt_Offset;
                        }
                        artDispInfo.listDispItem.Insert(dispOffset++, dispItem);
                    }
                }
                else
                {
                    // Outside old articles each token becomes one item. An 'a/b' token has numeric
                    // parts padded as above and other parts kept, anything else stays whole, and
                    // isValid stays true so all tokens are read.
                    string[] arr = charVarOpt.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    MyArtDispItem item = new MyArtDispItem();
                    if (arr.Length == 2)
                    {
                        item.VarDesc = int.TryParse(arr[0], out var varNo) ? varNo.ToString("D3") : arr[0];
                        item.OptDesc = int.TryParse(arr[1], out var optNo) ? optNo.ToString("D5") : arr[1];
                    }
                    else
                        item.OptDesc = charVarOpt;
                    item.DispFreeText = charVarOpt;
                    artDispInfo.listDispItem.Insert(0, item);
                }
            }

            return artDispInfo;
        }

        #endregion

    }
}
