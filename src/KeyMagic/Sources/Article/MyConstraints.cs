/*
 * Parses constraint text into a map from constraint ID to constraint, where each constraint pairs
 * variables with the set of options allowed for them. Records are separated by '•'. Within a
 * record, '¦' separates the integer ID from the 'var^opt;opt' groups. Variables and options are
 * resolved through MyArtData's converters. Any malformed part throws an Exception rather than
 * being skipped, so a bad record aborts the whole parse.
 */
using CommonClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KeyMagic.Sources.Article
{
    // 変数配列の制約条件
    public class MyConstraints
    {
        // ▼ConstraintsID
        public int ConstraintsID;

        /// <summary>
        /// One entry per var^opts group, in input order; AddVarOpt guarantees each option set has
        /// at least one member.
        /// </summary>
        public MyList<Tuple<MyVar, MyHashSet<MyOpt>>> listVarOpt;

        public MyConstraints()
        {
            ConstraintsID = 0;
            listVarOpt = new MyList<Tuple<MyVar, MyHashSet<MyOpt>>>();
        } 

        /// <summary>
        /// Only the option set is checked; the variable is not, and adding the same variable twice
        /// gives two separate entries.
        /// </summary>
        public void AddVarOpt(MyVar var, MyHashSet<MyOpt> hashOpt)
        {
            if (hashOpt.Count <= 0)
            {
                throw new Exception("Constraints: hashOpt empty");
            }
            listVarOpt.Add(
                Tuple.Create(var, hashOpt));
        }

        /// <summary>
        /// Returns null, not an empty dictionary, for null, empty or whitespace input, so callers
        /// must handle both. Example, assuming the converters accept the tokens: "3¦v1^a;b¦v2^c"
        /// yields ID 3 with two entries, v1 allowed {a, b} and v2 allowed {c}.
        /// </summary>
        public static MyDictionary<int, MyConstraints> Populate(string constraintsStr)
        {
            if (string.IsNullOrWhiteSpace(constraintsStr))
            {
                return null;
            }
            string[] arrConst = constraintsStr.Split('•');
            MyDictionary<int, MyConstraints> dicConst = new MyDictionary<int, MyConstraints>();
            foreach (string strConst in arrConst)
            {
                string[] arrEle = strConst.Split('¦');
                // At least three fields are required: the ID plus at least two var^opt groups, so
                // a record with a single group is rejected.
                if (arrEle.Length < 3)
                {
                    throw new Exception("constraints: length invalid)");
                }
                MyConstraints cons = new MyConstraints();
                for (int iEle = 0; iEle < arrEle.Length; iEle++)
                {
                    string strEle = arrEle[iEle];
                    if (iEle == 0)
                    {
                        // Field 0 is always the ID and must parse as an integer.
                        if (!int.TryParse(strEle, out int constID))
                        {
                            throw new Exception("constraints: ID invalid)");
                        }
                        cons.ConstraintsID = constID;
                    }
                    else
                    {
                        //▼ 「var」+「ValHash」単位で分離する
                        string[] arrVarOptHash = strEle.Split('^');
                        // Each group must be exactly "var^options", with one '^'.
                        if (arrVarOptHash.Length != 2)
                        {
                            throw new Exception("constraints: var/opt length invalid");
                        }
                        MyVar var = null;
                        for (int iVar = 0; iVar < arrVarOptHash.Length; iVar++)
                        {
                            string strVar = arrVarOptHash[iVar];
                            switch (iVar)
                            {
                                case 0:
                                    // Slot 0 sets var, which slot 1 needs, so the variable must
                                    // come before the '^'.
                                    if (!MyArtData.TryConvert_Var(strVar, out var))
                                    {
                                        throw new Exception("constraints: var invalid");
                                    }
                                    break;
                                case 1:
                                    string[] arrOpt = strVar.Split(';');
                                    if (arrOpt.Length < 1)
                                    {
                                        throw new Exception("constraints: opt length invalid");
                                    }
                                    MyHashSet<MyOpt> hashOpt = new MyHashSet<MyOpt>();
                                    foreach (string strOpt in arrOpt)
                                    {
                                        // Each option is resolved in the context of the variable's
                                        // ID parsed just before.
                                        if (!MyArtData.TryConvert_Opt(strOpt, var.m_VarID, out MyOpt opt))
                                        {
                                            throw new Exception("constraints: opt invalid");
                                        }
                                        // The same option listed twice in one group is an error,
                                        // not silently merged.
                                        if (!hashOpt.TryAdd(opt))
                                        {
                                            throw new Exception("constraints: opt duplicate");
                                        }
                                    }
                                    cons.AddVarOpt(var, hashOpt);
                                    break;
                                default:
                                    throw new Exception("constraints: error");
                            }
                        }  // for (int iVar = 0; iVar < arrVarOptHash.Length; iVar++)
                    }  // else of if (iEle == 0)
                } // for (int iEle = 0; iEle < arrEle.Length; iEle++)
                // Keyed by the parsed ID, not by the record's position in the text.
                dicConst.Add(cons.ConstraintsID, cons);
            } // foreach (string strConst in arrConst)
            return dicConst;
        } // public static MyDictionary<int, MyConstraints> Populate
    } // public class MyConstraints
} // namespace KeyMagic.Sources.Article
