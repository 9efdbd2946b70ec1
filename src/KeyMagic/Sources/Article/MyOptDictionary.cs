/*
 * Parses dynamic-rule text into tables that derive a target variable's option from the options
 * chosen for one or two source variables. Populate splits records on '•' and fields on '¦', reads
 * a RuleID from field 0, and reads each further field as a header of variables followed by option
 * rows. Each row goes through AddDictEntry. AddDictEntry keeps one MyOptDictionary per target
 * variable and adds a MyKeyOpt-to-option entry to it. TryGetOptDict and ContainesRule answer
 * lookups, and both report false until a first entry exists.
 */
using System;
using System.Collections.Generic;
using CommonClasses;

namespace KeyMagic.Sources.Article
{
    // 変数⇒Optの依存関係コレクションにおける
    // 一貫した「依存関係」の保持
    public class MyOptDictionary
    {
        // ▼RuleID
        public RuleID RuleID;
        // ▼変数配列
        public MyVar[] Vars;

        // DynamicRuleの流し込み用辞書
        public MyDictionary<MyKeyOpt, MyOpt> dict;

        private MyOptDictionary(RuleID ruleID, params MyVar[] vars)
        {
            RuleID = ruleID;
            Vars = vars;
            dict = new MyDictionary<MyKeyOpt, MyOpt>();
        }

        /// <summary>
        /// Checks the arity against the rule: Mapping_One2One needs exactly one source variable,
        /// Mapping_Two2One two, and any other RuleID throws.
        /// </summary>
        public static MyOptDictionary New(RuleID ruleID, params MyVar[] vars)
        {
            switch (ruleID)
            {
                case RuleID.Mapping_One2One:
                    if (vars.Length != 1)
                    {
                        throw new Exception("DynamicRules: error");
                    }
                    break;
                case RuleID.Mapping_Two2One:
                    if (vars.Length != 2)
                    {
                        throw new Exception("DynamicRules: error");
                    }
                    break;
                default:
                    throw new Exception("DynamicRules: error");
            }
            return new MyOptDictionary(ruleID, vars);
        }

        /// <summary>
        /// Order-sensitive, element-by-element MyVar.Equals comparison; AddDictEntry uses it to
        /// keep all rows for one target on the same sources.
        /// </summary>
        public bool IsVarEqual(MyVar[] vars)
        {
            if (vars.Length != Vars.Length)
            {
                return false;
            }

            for (int iLoop = 0; iLoop < Vars.Length; iLoop++)
            {
                if (!vars[iLoop].Equals(Vars[iLoop]))
                {
                    return false;
                }
            }
            return true;
        }
    } // public class MyOptDictionary



    // 「動的ルール」データの定義
    // 事前の想定則外のデータ設定がある場合は、
    // コード側を更に拡張せねばならない
    public class MyDynamicRules
    {
        // ▼動的ルール辞書
        private MyDictionary<MyVar, MyOptDictionary> dict;

        public MyDynamicRules()
        {
            dict = null;
        }

        /// <summary>
        /// Blank input leaves everything unchanged. A format error throws, but entries added before
        /// it remain. Repeated calls add to the same tables, so rows that repeat an existing key
        /// fail in AddDictEntry.
        /// </summary>
        public void Populate(string rules)
        {
            if (string.IsNullOrWhiteSpace(rules))
            {
                return;
            }
            string[] aryRules = rules.Split('•');
            foreach (string strRule in aryRules)
            {
                string[] aryRuleEle = strRule.Split('¦');
                // Field 0 must be an integer that converts to a defined RuleID.
                if (aryRuleEle.Length < 1
                    || !int.TryParse(
                        aryRuleEle[0], out int iRuleID)
                    || !MyTools.TryConvert2Enum<RuleID>(
                        iRuleID, out RuleID ruleID))
                {
                    throw new Exception("DynamicRules: format error");
                }

                switch (ruleID)
                {
                    case RuleID.Mapping_One2One:

                        // 0は RuleID なので 1 から
                        for (int iRuleEle = 1; iRuleEle < aryRuleEle.Length; iRuleEle++)
                        {
                            // Within a field, ';' separates the header "target^source" (row 0)
                            // from option rows "sourceOpt^targetOpt". A field holding only a
                            // header adds nothing.
                            string[] aryRule = aryRuleEle[iRuleEle].Split(';');
                            MyVar varAgent = null;
                            MyVar exporterAgent = null;
                            for (int iRule = 0; iRule < aryRule.Length; iRule++)
                            {
                                string[] aryVarOpt = aryRule[iRule].Split('^');
                                if (aryVarOpt.Length != 2)
                                {
                                    throw new Exception("DynamicRules: format error");
                                }
                                if (iRule == 0)
                                {
                                    // Header vars are re-read for each field, so different fields
                                    // can describe different targets.
                                    if (!MyArtData.TryConvert_Var(aryVarOpt[0], out varAgent)
                                        || !MyArtData.TryConvert_Var(aryVarOpt[1], out exporterAgent))
                                    {
                                        throw new Exception("DynamicRules: format error");
                                    }
                                }
                                else
                                {
                                    // Each option is resolved against its own variable's ID, which
                                    // is why the header row must come first in the field.
                                    if (!MyArtData.TryConvert_Opt(aryVarOpt[0], exporterAgent.m_VarID, out MyOpt optAgent)
                                        || !MyArtData.TryConvert_Opt(aryVarOpt[1], varAgent.m_VarID, out MyOpt optRuler))
                                    {
                                        throw new Exception("DynamicRules: format error");
                                    }
                                    // Example, assuming the tokens resolve: field "T^S;s1^t1"
                                    // stores, under target T with sources {S}, the key (s1) mapped
                                    // to option t1.
                                    AddDictEntry(ruleID, varAgent, optRuler, new MyVar[] { exporterAgent }, new MyKeyOpt(optAgent));
                                }
                            }
                        }
                        break;
                    case RuleID.Mapping_Two2One:

                        // 0は RuleID なので 1 から
                        for (int iRuleEle = 1; iRuleEle < aryRuleEle.Length; iRuleEle++)
                        {
            
                            // Same layout with two sources: header "target^source1^source2", rows
                            // "opt1^opt2^targetOpt".
                            string[] aryRule = aryRuleEle[iRuleEle].Split(';');
                            MyVar varAgent = null;
                            MyVar exporter1Agent = null;
                            MyVar exporter2Agent = null;
                            for (int iRule = 0; iRule < aryRule.Length; iRule++)
                            {
                                string[] aryVarOpt = aryRule[iRule].Split('^');
                                if (aryVarOpt.Length != 3)
                                {
                                    throw new Exception("DynamicRules: format error");
                                }
                                if (iRule == 0)
                                {
                                    if (!MyArtData.TryConvert_Var(aryVarOpt[0], out varAgent)
                                        || !MyArtData.TryConvert_Var(aryVarOpt[1], out exporter1Agent)
                                        || !MyArtData.TryConvert_Var(aryVarOpt[2], out exporter2Agent))
                                    {
                                        throw new Exception("DynamicRules: format error");
                                    }
                                }
                                else
                                {
                                    if (!MyArtData.TryConvert_Opt(aryVarOpt[0], exporter1Agent.m_VarID, out MyOpt optAgent1)
                                        || !MyArtData.TryConvert_Opt(aryVarOpt[1], exporter2Agent.m_VarID, out MyOpt optAgent2)
                                        || !MyArtData.TryConvert_Opt(aryVarOpt[2], varAgent.m_VarID, out MyOpt optRuler))
                                    {
                                        throw new Exception("DynamicRules: format error");
                                    }
                                    // Key order follows source1, source2, matching the Vars order
                                    // in the created table.
                                    AddDictEntry(ruleID, varAgent, optRuler, new MyVar[] { exporter1Agent, exporter2Agent}, new MyKeyOpt(optAgent1, optAgent2));
                                }
                            }
                        }
                        break;
                    default:
                        throw new Exception("DynamicRules: format error");
                }
            }  // foreach (string strRule in aryRules)
        }

        private void AddDictEntry(
            RuleID ruleID,
            MyVar varAgent,
            MyOpt optAgent,
            MyVar[] vars,
            MyKeyOpt keyOptRuler)
        {
            if (dict is null)
            {
                // Created lazily so that an unpopulated instance keeps dict null.
                dict = new MyDictionary<MyVar, MyOptDictionary>();
            }
            if (dict.TryGetValue(varAgent, out MyOptDictionary opts))
            {
                // A target seen before must keep the same RuleID and the same sources in the same
                // order; a mix is rejected rather than merged.
                if (opts.RuleID != ruleID || !opts.IsVarEqual(vars))
                {
                    throw new Exception("DynamicRules: error");
                }
            }
            else
            {
                // New re-checks the arity against ruleID, which the callers above already match.
                opts = MyOptDictionary.New(ruleID, vars);
                dict.Add(varAgent, opts);
            }
            // Keys compare with MyKeyOpt.Equals; when TryAdd reports failure, such as for a
            // combination already present, parsing throws instead of overwriting.
            if (!opts.dict.TryAdd(keyOptRuler, optAgent))
            {
                throw new Exception("DynamicRules: error");
            }
        }

        public bool TryGetOptDict(MyVar varAgent, out MyOptDictionary dictOpt)
        {
            dictOpt = null;
            // The null check comes first, so with no rules the method returns false and leaves
            // dictOpt null.
            return (dict != null) && dict.TryGetValue(varAgent, out dictOpt);
        }

        public bool ContainesRule(MyVar varAgent)
        {
            return TryGetOptDict(varAgent, out MyOptDictionary _);
        }


    }
}
