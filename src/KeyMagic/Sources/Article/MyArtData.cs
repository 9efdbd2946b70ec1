/*
 * Loads an article database into static in-memory lookups and answers queries against them.
 * LoadNew opens the file read-only and keeps its system record. It then parses variant/option
 * rows, article rows and, from a given data version on, special-feature rows, each packed as text
 * split on '•', '¦', '^' and ';'. Extract_VarOpt has to run before Extract_Art and
 * Extract_SpecFeatures, because both resolve variant and option IDs through m_Dict_Var and
 * m_Dict_Opt. Parsed articles land in the per-system Sys2Art containers built by the static
 * constructor, which TryGetArt, GetList and GetComboBoxData later read, adding the Z00 system
 * where a system carries the Add_Z00 flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Article {

	public static class MyArtData {
		public delegate void SetText (string Text);

		/// <summary>
		/// One Sys2Art per article system type, created in the static constructor; lookups index it
		/// by the mapped system type, so the indexer relies on every mapped article type having an
		/// entry.
		/// </summary>
		public static CommonClasses.MyDictionary<CommonClasses.SystemType, Sys2Art> m_Dict_SysArt;

		/// <summary>
		/// Variant ID to variant. LoadNew creates it fresh in a using block for each load, so
		/// TryConvert_Var only resolves IDs while a load is running.
		/// </summary>
		public static CommonClasses.MyDictionary<int, MyVar> m_Dict_Var;

		/// <summary>
		/// Keyed by the (variant ID, option ID) pair, so the same option ID can appear under
		/// several variants.
		/// </summary>
		public static CommonClasses.MyDictionary<MyVO_ID, MyOpt> m_Dict_Opt;

		public static CommonClasses.MyDictionary<string, MyArt> m_Dict_Art;

		/// <summary>
		/// Set by LoadNew once the database opens; while null the version, date and user properties
		/// below return empty text or DateTime.MinValue.
		/// </summary>
		public static KeyMagic.Sources.DataBase.MyRecArt_System m_Rec_System;

		public static MyVarOpt m_VarOpt_Unknown;

		/// <summary>
		/// Stays null when the Z00 system info cannot be found; TryGetArt checks for this before
		/// using it.
		/// </summary>
		public static CommonClasses.MySysInfo m_SysInfo_Z00;

		/// <summary>
		/// Variant number to that variant's options keyed by option number, filled by
		/// Extract_VarOpt.
		/// </summary>
		public static CommonClasses.MyDictionary<string, MyArtData.MyVarOptDict> m_Dict_VarOpt;

		/// <summary>
		/// Special features flagged as key features: variant number to the variant and its features
		/// by option number, both levels sorted by their string keys.
		/// </summary>
		public static CommonClasses.MySortedDictionary<string, System.ValueTuple<MyVar, CommonClasses.MySortedDictionary<string, MyFeature>>> DictKeyFeature;

		/// <summary>
		/// Same layout as DictKeyFeature, for every special feature whose flags lack the Key bit.
		/// </summary>
		public static CommonClasses.MySortedDictionary<string, System.ValueTuple<MyVar, CommonClasses.MySortedDictionary<string, MyFeature>>> DictCylFeature;

		/// <summary>
		/// Holds the last name passed to LoadNew that pointed to an existing file, even if opening
		/// it then failed.
		/// </summary>
		public static System.String m_FileName;

		static MyArtData()
		{
            m_Dict_VarOpt = [];
            DictKeyFeature = [];
            DictCylFeature = [];
            m_FileName = string.Empty;
            m_Dict_SysArt = [];
            foreach (SystemType s in MySysInfo.GetHash_ArticleSys ())
            {
                m_Dict_SysArt.Add (s, new Sys2Art (s));
            }
            // The failed TryGet leaves the out value unspecified, so it is set to null explicitly.
            if (!MySysInfo.TryGet_Info_BySysType (SystemType.Symelor_Z00, out m_SysInfo_Z00)) {
				m_SysInfo_Z00 = null;
			}
		}

		/// <summary>
		/// Looks in the system's own mapped container first. Only if nothing is found, and the
		/// system has Add_Z00 and Z00 is itself an article system, does it search the Z00
		/// container. Art is null whenever false is returned.
		/// </summary>
		public static bool TryGetArt (MySysInfo SysInfo, bool IsKey, string ArtDesc, out MyArt Art)
		{
			Art = null;
			
			if (!SysInfo.IsArticleSys) {
				return false;
			}

			Art = m_Dict_SysArt [SysInfo.m_SysTypeMapped].TryGet (IsKey, ArtDesc);
			if (Art != null) {
				return true;
			}

			if (!SysInfo.IsFlagSet (SysInfoFlag.Add_Z00) || m_SysInfo_Z00 == null || !m_SysInfo_Z00.IsArticleSys) {
				return false;
			}

			Art = m_Dict_SysArt [m_SysInfo_Z00.m_SysTypeMapped].TryGet (IsKey, ArtDesc);
			return (Art != null);
		}

		/// <summary>
		/// Concatenates the key or cylinder articles of each given system in argument order,
		/// without removing duplicates; no systems gives an empty list.
		/// </summary>
		public static MyList<MyArt> GetList (bool IsKey, params MySysInfo [] Infos)
		{
			MyList<MyArt> List = [];
            foreach (MySysInfo i in Infos) {
				List.AddRange (m_Dict_SysArt [i.m_SysTypeMapped].GetDict (IsKey).Values);
			}
			return List;
		}

		public static System.String Vers_Str => (m_Rec_System != null) ? m_Rec_System.p_ArticleVers_Str : string.Empty;
        public static System.DateTime Date_Source => (m_Rec_System != null) ? m_Rec_System.p_Date_Data : System.DateTime.MinValue;
        public static System.String Date_Source_Str => (m_Rec_System != null) ? m_Rec_System.p_Date_Date_Str : string.Empty;
        public static System.String Date_Production_Str => (m_Rec_System != null) ? m_Rec_System.p_Date_Prod_Str : string.Empty;
        public static System.String UserName_Str => (m_Rec_System != null) ? m_Rec_System.p_UserName : string.Empty;

        /// <summary>
        /// The first '•' segment describes the variant and each later segment one of its options.
        /// Returns false on the first segment that fails to parse, leaving anything already added
        /// in the dictionaries.
        /// </summary>
        public static bool Extract_VarOpt (MyRecArt_VarOpt Rec)
		{
			System.String [] RowSplit = Rec.p_Values.Split ('•');
			
			MyVar var = null;
			MyArtData.MyVarOptDict varOpt = null;

			for (int R = 0; R < RowSplit.Length; R++) {
				if (R == 0) {
					var = MyVar.New (RowSplit [R]);
					if (var == null) {
						return false;
					}
					m_Dict_Var.Add (var.m_VarID, var);

					varOpt = new MyArtData.MyVarOptDict (var);
					m_Dict_VarOpt.Add (var.m_VarNo, varOpt);
				} else {
					MyOpt opt = MyOpt.New (RowSplit [R]);
					if (opt == null) {
						return false;
					}

					// Option rows can only follow the variant row, so var and varOpt are set here.
					m_Dict_Opt.Add (new MyVO_ID (var.m_VarID, opt.m_OptID), opt);
					varOpt.AddOpt (opt);
				}
			}
			return true;
		}

		/// <summary>
		/// Any integer is accepted as a flag value, but at most one bit of the Minute | MainOrSide
		/// mask may be set. v &amp; (v - 1) clears the lowest set bit, so it is zero only for zero
		/// or a single bit: v = 4 gives 4 &amp; 3 = 0 (accepted), v = 6 gives 6 &amp; 5 = 4
		/// (rejected).
		/// </summary>
		public static bool TryConvert_ArtFlag (string s, out ArtFlag Flag)
		{
			if (int.TryParse (s, out int i)) {
				Flag = (ArtFlag)i;
				int v = (int)Flag & (int)(ArtFlag.Minute | ArtFlag.MainOrSide);
				return ((v & (v - 1)) == 0);
			} else {
				Flag = ArtFlag.None;
				return false;
			}
		}

		/// <summary>
		/// No range check: any integer becomes a VarFlag.
		/// </summary>
		public static bool TryConvert_VarFlag (string s, out VarFlag Flag)
		{
			if (int.TryParse (s, out int i)) {
				Flag = (VarFlag)i;
				return true;
			} else {
				Flag = VarFlag.None;
				return false;
			}
		}

		/// <summary>
		/// Rejects text that is not an integer, an integer that is not a member of ArtLang, and
		/// ArtLang.Unknown itself.
		/// </summary>
		public static bool TryConvert_ArtLang (string s, out ArtLang Lang)
		{
			Lang = ArtLang.Unknown;
			return (int.TryParse (s, out int i)
			 && MyTools.TryConvert2Enum (i, out Lang)
			 && (Lang != ArtLang.Unknown));
		}

		public static bool TryConvert_Var (string s, out MyVar Var)
		{
			Var = null;
			return (int.TryParse (s, out int i) && m_Dict_Var.TryGetValue (i, out Var));
		}

		public static bool TryConvert_Opt (string s, int VarID, out MyOpt Opt)
		{
			Opt = null;
			return (int.TryParse (s, out int i) && m_Dict_Opt.TryGetValue (new MyVO_ID (VarID, i), out Opt));
		}

		/// <summary>
		/// Files the article under its unmapped m_Sys; for a system without a container it shows a
		/// debug box and drops the article.
		/// </summary>
		public static void AddArt (MyArt Art)
		{
			if (!m_Dict_SysArt.TryGetValue (Art.m_Sys, out Sys2Art s)) {
				MyEnvironment.ShowDebugMsgBox ();
				return;
			}
			s.Add (Art);
		}

		/// <summary>
		/// One record holds a bit matrix, optional dynamic rules and constraint definitions shared
		/// by all its articles. Text holds one article per '•' row. Each row's '¦' columns are:
		/// column 0 the system, column 1 six '^' attributes, and every further column one variant.
		/// Any malformed field makes the whole record fail.
		/// </summary>
		public static bool Extract_Art (MyRecArt_Article Rec)
		{
			if (!Rec.GetData (out byte [] Bits, out System.String Text, out System.String DynamicRules, out System.String Constraints)) {
				return false;
			}

			// A single matrix instance is shared by every article of this record; option indexes
			// are checked against its m_Mapper_Off count.
			MyArtMatrix Matrix = new MyArtMatrix ();
			Matrix.Init (Bits);

			MyDynamicRules m_DynamicRules;
			if (string.IsNullOrWhiteSpace (DynamicRules)) {
				m_DynamicRules = null;
			} else {
				m_DynamicRules = new MyDynamicRules ();
				m_DynamicRules.Populate (DynamicRules);
			}

			MyDictionary<int, MyConstraints> m_Dict_Constraints = MyConstraints.Populate (Constraints);

			System.String [] RowSplit = Text.Split ('•');

			for (int R = 0; R < RowSplit.Length; R++) {
				System.String [] ColSplit = RowSplit [R].Split ('¦');

				MyArt k = new MyArt ();
				k.m_Matrix = Matrix;

				MyHashSet<System.Int32> Hash_ConstraintIDs = null;

				for (int C = 0; C < ColSplit.Length; C++) {
					switch (C) {
					case 0: {
							if (!MySysInfo.TryGet_Info_ByArtSysStr (ColSplit [C], out MySysInfo SysInfo)) {
								return false;
							}
							// A mapped system here only raises a debug box; parsing continues with
							// the unmapped system type.
							if (SysInfo.IsFlagSet (SysInfoFlag.IsMappedSys)) {
								MyEnvironment.ShowDebugMsgBox ();
							}
							k.m_Sys = SysInfo.m_SysType;

							break;
						}
					case 1: {
							System.String [] Attr = ColSplit [C].Split ('^');
							if (Attr.Length != 6) {
								return false;
							}

							k.m_ArtNo = Attr [0];
							k.Desc = Attr [1];
							k.m_FixElecDesc = Attr [2];
							k.m_FixEposDesc = Attr [3];
							if (!TryConvert_ArtFlag (Attr [4], out ArtFlag Flag)) {
								return false;
							}
							k.SetFlag (Flag);

							// Optional ';'-separated constraint IDs; a non-integer or a repeated
							// ID fails the record.
							System.String IDs = Attr [5];
							if (!string.IsNullOrWhiteSpace (IDs)) {
								System.String [] IDArr = IDs.Split (';');
								if (IDArr.Length > 0) {
									Hash_ConstraintIDs = [];
                                    foreach (System.String id in IDArr)
                                    {
                                        if (!int.TryParse (id, out int ID))
                                        {
                                            return false;
                                        }

                                        if (!Hash_ConstraintIDs.TryAdd (ID))
                                        {
                                            return false;
                                        }
                                    }
                                }
							}
							break;
						}
					// Variant column. The first ';' segment is "variant^default option^variant
					// flag^location..." with at least one location. Each later segment is
					// "option^matrix index". For example "7^^0^2;5^0;6^1" gives variant 7, no
					// default, flag 0, location 2, then options 5 and 6 at matrix indexes 0 and 1.
					default: {
							System.String [] Opts = ColSplit [C].Split (';');
							if (Opts.Length < 1) {
								return false;
							}

							MyVarOpt VarOpt = new MyVarOpt ();
							int hasDef = 0;
							MyHashSet<LocationID> Hash_LocIDs = new MyHashSet<LocationID> ();
							for (int O = 0; O < Opts.Length; O++) {
								System.String [] OptSplit = Opts [O].Split ('^');
								if (O == 0) {
									if (OptSplit.Length < 4) {
										return false;
									}
									for (int i = 0; i < OptSplit.Length; i++) {
										System.String attr = OptSplit [i];
										switch (i) {
										case 0: {
												if (!TryConvert_Var (attr, out VarOpt.m_Var)) {
													return false;
												}
												break;
											}
										case 1: {
												// An empty default is allowed and replaced by
												// MyOpt.PleaseSelect after the loop.
												if ((attr.Length > 0) && !TryConvert_Opt (attr, VarOpt.m_Var.m_VarID, out VarOpt.m_DefOpt)) {
													return false;
												}
												break;
											}
										case 2: {
												if (!TryConvert_VarFlag (attr, out VarOpt.m_VarFlag)) {
													return false;
												}
												break;
											}
										default: {
												// Every remaining attribute is a location: it must
												// be an integer, a LocationID member and not
												// repeated within this variant.
												if (!int.TryParse (attr, out int LocID) || !MyTools.TryConvert2Enum (LocID, out LocationID l) || !Hash_LocIDs.TryAdd (l)) {
													return false;
												}
												break;
											}
										}
									}
								} else {
									if (OptSplit.Length != 2) {
										return false;
									}

									MyOpt opt = null;
									// The option's position in m_List_Opt, taken before it is
									// added.
									int locationIdx = VarOpt.m_List_Opt.Count;
									for (int i = 0; i < OptSplit.Length; i++) {
										System.String attr = OptSplit [i];
										switch (i) {
										case 0: {
												if (!TryConvert_Opt (attr, VarOpt.m_Var.m_VarID, out opt)) {
													return false;
												}

												VarOpt.m_List_Opt.Add (opt);
												if ((VarOpt.m_DefOpt != null) && (VarOpt.m_DefOpt == opt)) {
													hasDef++;
												}
												break;
											}
										case 1: {
												if (!int.TryParse (attr, out int Idx)) {
													return false;
												}
												// The matrix index must lie in 0 ..
												// m_Mapper_Off.Count - 1.
												if ((Idx < 0) || (Idx >= Matrix.m_Mapper_Off.Count)) {
													return false;
												}
												if (!k.TryAdd (Hash_LocIDs, VarOpt, opt, locationIdx, Idx)) {
													return false;
												}
												break;
											}
										default: {
												return false;
											}
										}
									}
								}
							}
							// A given default must appear exactly once among the listed options:
							// listed twice gives hasDef 2, not listed gives 0, and both fail.
							if (VarOpt.m_DefOpt == null) {
								VarOpt.m_DefOpt = MyOpt.PleaseSelect;
							} else if (hasDef != 1) {
								return false;
							}

							// A variant with a dynamic rule needs the record's rules text to
							// contain a rule for that variant.
							if (VarOpt.HasDynamicRule) {
								if ((m_DynamicRules == null) || !m_DynamicRules.ContainesRule (VarOpt.m_Var)) {
									return false;
								}
								k.m_DynamicRules = m_DynamicRules;
							}

							if (!k.TryAdd (Hash_LocIDs, VarOpt)) return false;

							break;
						}
					}
				}

				// Constraint IDs without any constraint data fail the record. Otherwise each ID
				// must exist, and the constraints are grouped by the set of variants they involve.
				k.m_Dict_Constraints = null;
				if (m_Dict_Constraints == null) {
					if (Hash_ConstraintIDs != null) {
						return false;
					}
				} else {
					if (Hash_ConstraintIDs != null) {
						if (Hash_ConstraintIDs.Count <= 0) {
							return false;
						}
						// The set comparer makes two variant sets with the same members the same
						// key, whatever their order.
						k.m_Dict_Constraints = new MyDictionary<MyHashSet<MyVar>, MyList<MyConstraints>>(HashSet<MyVar>.CreateSetComparer());

                        foreach (int i in Hash_ConstraintIDs) {
							if (!m_Dict_Constraints.TryGetValue (i, out MyConstraints cs)) {
								return false;
							}

							MyHashSet<MyVar> vars = new MyHashSet<MyVar>(from x in cs.listVarOpt select x.Item1);
							if (!k.m_Dict_Constraints.TryGetValue (vars, out MyList<MyConstraints> list)) {
								list = new MyList<MyConstraints> ();
								k.m_Dict_Constraints.Add (vars, list);
							}
							list.Add (cs);
						}
					}
				}

				k.OptimizeMemory ();

				AddArt (k);
			}

			return true;
		}

		/// <summary>
		/// Each '•' row has five '¦' columns: flags, variant ID, description, option ID and a ';'
		/// list of system strings. A feature is added to the global key or cylinder dictionary and
		/// to each listed system's per-variant list. Requires m_Rec_System to be set, as LoadNew
		/// does before calling it.
		/// </summary>
		public static System.Boolean Extract_SpecFeatures (MyRecArt_SpecFeatures Rec)
		{
			// Caches system string to Sys2Art for this record, so each system string is resolved
			// only once.
			using (MyDictionary<System.String, Sys2Art> SysSearch = new MyDictionary<System.String, Sys2Art> ()) {

				System.String [] RowSplit = Rec.p_Values.Split ('•');
				for (int i = 0; i < RowSplit.Length; i++) {
					System.String [] ColSplit = RowSplit [i].Split ('¦');
					if (ColSplit.Length != 5) {
						return false;
					}

					if (!int.TryParse (ColSplit [0], out int af)) {
						return false;
					}

					ArtFlag ArtFlag = (ArtFlag)af;
					// Newer data versions keep every bit of CanHaveSpecFeature; older ones keep
					// only Key and Cyl.
					if (m_Rec_System.p_ArticleVers >= MyDefines_Article_Symelor.VersWithSpecFeature2) {
						ArtFlag &= ArtFlag.CanHaveSpecFeature;
					} else {
						ArtFlag &= (ArtFlag.Key | ArtFlag.Cyl);
					}

					// Anything without the Key bit, even flags with neither bit, is filed as a
					// cylinder feature.
					bool IsKey = ((ArtFlag & ArtFlag.Key) == ArtFlag.Key);

					if (!TryConvert_Var (ColSplit [1], out MyVar Var)) {
						return false;
					}

					System.String desc = ColSplit [2];

					if (!TryConvert_Opt (ColSplit [3], Var.m_VarID, out MyOpt Opt)) {
						return false;
					}

					System.String [] Arts = ColSplit [4].Split (';');
					foreach (System.String Art in Arts) {
						if (!SysSearch.TryGetValue (Art, out Sys2Art s)) {
							if (!MySysInfo.TryGet_Info_ByArtSysStr (Art, out MySysInfo SysInfo)) {
								return false;
							}

							if (!m_Dict_SysArt.TryGetValue (SysInfo.m_SysTypeMapped, out s)) {
								return false;
							}

							SysSearch.Add (Art, s);
						}

						// A new feature object is made for each listed system; the global
						// dictionary keeps only the first one per option number.
						MyFeature NewFeature = new MyFeature (Var, desc, Opt);
						if (IsKey) {
							if (!DictKeyFeature.TryGetValue (Var.m_VarNo, out System.ValueTuple<MyVar, MySortedDictionary<System.String, MyFeature>> d)) {
								d = new System.ValueTuple<MyVar, MySortedDictionary<System.String, MyFeature>> (Var, []);
								DictKeyFeature.Add (Var.m_VarNo, d);
							}

							// TryAdd keeps the first feature stored for an option number and
							// ignores later ones.
							d.Item2.TryAdd (Opt.m_OptNo, NewFeature);

						} else {
							if (!DictCylFeature.TryGetValue (Var.m_VarNo, out System.ValueTuple<MyVar, MySortedDictionary<System.String, MyFeature>> d)) {
								d = new System.ValueTuple<MyVar, MySortedDictionary<System.String, MyFeature>> (Var, new MySortedDictionary<System.String, MyFeature> ());
								DictCylFeature.Add (Var.m_VarNo, d);
							}

							d.Item2.TryAdd (Opt.m_OptNo, NewFeature);
						}
						

						if (IsKey) {
							if (s.m_Dict_Features_Key.ContainsKey (Var.m_VarNo)) {
								s.m_Dict_Features_Key [Var.m_VarNo].Add (NewFeature);
							} else {
								// Once a system has Max_Feature_Key distinct variants, features of
								// a new variant are dropped with a debug box; variants already
								// present still collect features.
								if (s.m_Dict_Features_Key.Count >= MyGridRow_StuGeneral.Max_Feature_Key) {
									MyEnvironment.ShowDebugMsgBox ("change Max_Feature_Key");
								} else {
									MyList<MyFeature> feats = new MyList<MyFeature> (NewFeature);
									s.m_Dict_Features_Key.Add (Var.m_VarNo, feats);
								}
							}
						} else {
							if (s.m_Dict_Features_Cyl.ContainsKey (Var.m_VarNo)) {
								s.m_Dict_Features_Cyl [Var.m_VarNo].Add (NewFeature);
							} else {
								if (s.m_Dict_Features_Cyl.Count >= MyGridRow_StuGeneral.Max_Feature_Cyl) {
									MyEnvironment.ShowDebugMsgBox ("change Max_Feature_Cyl");
								} else {
									MyList<MyFeature> feats = new MyList<MyFeature> (NewFeature);
									s.m_Dict_Features_Cyl.Add (Var.m_VarNo, feats);
								}
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Totals over all systems, recomputed by LoadNew after the articles are parsed.
		/// </summary>
		public static System.Int32 Key_Art_Cnt { get; set; }
		public static System.Int32 Cyl_Art_Cnt { get; set; }

		/// <summary>
		/// Returns an error for a blank name, NotExist for a missing file, an error naming the
		/// failing step, or OK. Exceptions become an error result.
		/// </summary>
		public static KeyMagic.Sources.DataBase.MyDbResult LoadNew (System.String full_name)
		{
			try {
				if (string.IsNullOrWhiteSpace (full_name)) {
					return new MyDbResult (DbResult.Err, $"fileName: {(full_name == null ? "null" : full_name)}");
				}
				if (!File.Exists (full_name)) {
					return MyDbResult.NotExist;
				}

				m_FileName = full_name;

				MyDbResult dbResult = DbA_Cluster.A.Open_MultiProcessReadOnly (full_name);
				if (!dbResult.IsSuccess) {
					// A plain Err is replaced by one labelled "open"; other non-success results
					// pass through unchanged.
					return (dbResult.m_Result == DbResult.Err) ? new MyDbResult (DbResult.Err, "open") : dbResult;
				}

				m_Rec_System = DbA_Cluster.A.Rec_System;
				MyVers.Vers_ArticleDB = m_Rec_System.p_ArticleVers;

				// Variant and option lookups exist only for the length of this load; the using
				// blocks dispose them when it ends, including on early returns.
				using (m_Dict_Var = []) {

					using (m_Dict_Opt = []) {
						using (MyList<MyGridRowBase> Rows = DbA_Cluster.A.LoadList_All (MyTblArt.p_VarOpt)) {
							foreach (MyGridRowBase row in Rows) {
								if (!Extract_VarOpt ((MyRecArt_VarOpt)row)) {
									return new MyDbResult (DbResult.Err, "Extract_VarOpt");
								}
							}
						}

						using (MyList<MyGridRowBase> Rows = DbA_Cluster.A.LoadList_All (MyTblArt.p_Art)) {
							foreach (MyGridRowBase row in Rows) {
								if (!Extract_Art ((MyRecArt_Article)row)) {
									return new MyDbResult (DbResult.Err, "Extract_Art");
								}
							}
						}

						// Special-feature rows are read only from VersWithSpecFeature1 on.
						if (m_Rec_System.p_ArticleVers >= MyDefines_Article_Symelor.VersWithSpecFeature1) {
							using (MyList<MyGridRowBase> Rows = DbA_Cluster.A.LoadList_All (MyTblArt.p_SpecFeat)) {
								foreach (MyGridRowBase row in Rows) {
									if (!Extract_SpecFeatures ((MyRecArt_SpecFeatures)row)) {
										return new MyDbResult (DbResult.Err, "Extract_SpecFeatures");
									}
								}
							}
						}

						// These consistency checks only raise debug boxes and never fail the load.
						if ((MyCtrl_ProgSett_Options.FeatureKeyCtrlCnt != DictKeyFeature.p_Count) || (MyCtrl_ProgSett_Options.FeatureCylCtrlCnt != DictCylFeature.p_Count)) {
							MyEnvironment.ShowDebugMsgBox ("check MyCtrl_ProgSett_Options ctrl count");
						}
						if ((MyCtrl_ProgSett_Options.FeatureKeyCtrlCnt > MyGridRow_StuGeneral.Max_Feature_Key) || (MyCtrl_ProgSett_Options.FeatureCylCtrlCnt > MyGridRow_StuGeneral.Max_Feature_Cyl)) {
							MyEnvironment.ShowDebugMsgBox ("check Max_Feature_Key");
						}
					}
				}

				Key_Art_Cnt = 0;
				Cyl_Art_Cnt = 0;
				foreach (Sys2Art s in m_Dict_SysArt.Values) {
					Key_Art_Cnt += s.GetDict (true).Count;
					Cyl_Art_Cnt += s.GetDict (false).Count;
				}

				// Older-format data is extracted after the current data, and only for versions
				// from VersWithOldData on.
				if (m_Rec_System.p_ArticleVers >= MyDefines_Article_Symelor.VersWithOldData) {
					if (!MyArtDataOld.Extract_OldArt ()) {
						return new MyDbResult (DbResult.Err, "Extract_OldArt");
					}
					if (!MyArtDataOld.Extract_OldVarOpt ()) {
						return new MyDbResult (DbResult.Err, "Extract_OldVarOpt");
					}
				}

				return MyDbResult.OK;

			} catch (Exception e) {

				return new MyDbResult (DbResult.Err, e);
			} finally {

				// The database is closed on every path, including early returns and exceptions.
				DbA_Cluster.A.Close ();
			}
		}

		/// <summary>
		/// Returns null when the system is unknown or not an article system.
		/// </summary>
		private static Sys2Art GetSys2Art(SystemType Sys)
		{
			if (MySysInfo.TryGet_Info_BySysType (Sys, out MySysInfo SysInfo) && SysInfo.IsArticleSys) {
				return m_Dict_SysArt [SysInfo.m_SysTypeMapped];
			}
			return null;
		}

		/// <summary>
		/// Adds Z00's articles for systems flagged Add_Z00. If Z00 is unavailable it raises a debug
		/// box and uses the system's own list; a non-article system gets data built from null.
		/// </summary>
		public static MyArtComboBoxData GetComboBoxData (SystemType Sys, bool IsKey)
		{
			if (MySysInfo.TryGet_Info_BySysType(Sys, out MySysInfo SysInfo) && SysInfo.IsArticleSys) {
				if (SysInfo.IsFlagSet (SysInfoFlag.Add_Z00)) {
					if (MySysInfo.TryGet_Info_BySysType (SystemType.Symelor_Z00, out MySysInfo z00SysInfo) && z00SysInfo.IsArticleSys) {
						return new MyArtComboBoxData (GetList (IsKey, SysInfo, z00SysInfo));
					}
					MyEnvironment.ShowDebugMsgBox ();
					return new MyArtComboBoxData (GetList (IsKey, SysInfo));
				}

				return new MyArtComboBoxData (GetList (IsKey, SysInfo));
			}

			return new MyArtComboBoxData (null);
		}

		public static MyList<System.String> GetSpecPermNotAllowedArtList(SystemType Sys)
		{
			Sys2Art s = GetSys2Art (Sys);
			// An empty list is returned as null, so callers only need a null check.
			return ((s == null) || (s.m_List_SpecPerm_NotAllowedArt.Count == 0)) ? null : s.m_List_SpecPerm_NotAllowedArt;
		}

		/// <summary>
		/// Formats without a localized text fall back to the enum member name.
		/// </summary>
		public static System.String Format2Text (ArtInfoStrFormat f)
		{
			return f switch {
				ArtInfoStrFormat.Disp_Art_Only => MyCult.GetStr (StrID.ArtForm_ArticleOnly),
				ArtInfoStrFormat.Disp_Art_With_Options => MyCult.GetStr (StrID.ArtForm_ShortText),
				ArtInfoStrFormat.Disp_Art_Color => MyCult.GetStr (StrID.ArtForm_Color),
				ArtInfoStrFormat.Disp_Art_Length => MyCult.GetStr (StrID.ArtForm_Length),
				_ => f.ToString (),
			};
		}

		/// <summary>
		/// Options of one variant keyed by option number, built by Extract_VarOpt.
		/// </summary>
		public class MyVarOptDict {

			public MyVar m_Var;

			public CommonClasses.MyDictionary<System.String, MyOpt> m_Dict_Opt;

			public MyVarOptDict (MyVar Var)
			{
				this.m_Var = Var;
				this.m_Dict_Opt = new CommonClasses.MyDictionary<System.String, MyOpt> ();
			}

			public void AddOpt (MyOpt Opt) => this.m_Dict_Opt.Add (Opt.m_OptNo, Opt);
        }
	}
}
