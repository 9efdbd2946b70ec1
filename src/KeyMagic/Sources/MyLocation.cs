/*
 * Keeps the fixed set of supported locations and which one is current. A static constructor builds
 * seven entries, ordered with Switzerland first, OtherLocations last and the rest by localized
 * name. Init_StartUp derives the start-up and current location from a culture. Each instance gives
 * its display text and image, and tests compatibility with a system type through its location
 * flag. It also gives the characters and length limits allowed for a text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Globalization;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources
{
	public class MyLocation
	{
		private static MySortedDictionary<LocationID, MyLocation> m_Dict;

		public LocationID m_ID;
		private StrID m_StrID;
		public ImgID m_ImgID;
		private SysInfoFlag m_Flag_Location;

		static MyLocation()
		{
			MyList<MyLocation> List = new MyList<MyLocation>();
			List.Add(
				new MyLocation(
					LocationID.Switzerland,
					StrID.Switzerland, ImgID.Switzerland_16x16, "CH",
					SysInfoFlag.Location_Switzerland));
			List.Add(
				new MyLocation(
					LocationID.Germany,
					StrID.Germany, ImgID.Germany_16x16, "DE", SysInfoFlag.Location_Other));
			List.Add(
				new MyLocation(
					LocationID.Netherlands,
					StrID.Netherlands, ImgID.Netherland_16x16, "NL", SysInfoFlag.Location_Other));
			List.Add(
				new MyLocation(
					LocationID.United_Kingdom,
					StrID.UnitedKingdom, ImgID.UnitedKingdom_16x16, "GB", SysInfoFlag.Location_Other));
			List.Add(
				new MyLocation(
					LocationID.OtherLocations,
					StrID.OtherLocations, ImgID.World_16x16, "XX", SysInfoFlag.Location_Other));
			List.Add(
				new MyLocation(
					LocationID.Austria,
					StrID.Austria, ImgID.Austria_16x16, "AT", SysInfoFlag.Location_Other));
			List.Add(
				new MyLocation(
					LocationID.France,
					StrID.France, ImgID.France_16x16, "FR", SysInfoFlag.Location_Other));
			m_Dict =
				new MySortedDictionary<LocationID, MyLocation>(
					new MyComparer_WithDelegate<MyLocation>(
						new ComparerDelegate<MyLocation>(
							delegate(MyLocation A, MyLocation B)
							{
								// The order of the tests matters: OtherLocations is checked before
								// Switzerland, so it sorts last even against Switzerland. For
								// example, Switzerland vs Germany gives -1 and OtherLocations vs
								// Switzerland gives 1. Germany vs France falls through to
								// comparing the localized Text.
								return A.m_ID == LocationID.OtherLocations && B.m_ID != LocationID.OtherLocations
									? 1
									: A.m_ID != LocationID.OtherLocations && B.m_ID == LocationID.OtherLocations
										? -1
										: A.m_ID == LocationID.Switzerland && B.m_ID != LocationID.Switzerland
											? -1
											: A.m_ID != LocationID.Switzerland && B.m_ID == LocationID.Switzerland
												? 1
												: A.Text.CompareTo(B.Text);
							}
						)));

			// Starts with every bit of Location_Mask and clears each location's flag. Any bit left
			// over means a location flag in the mask has no entry here, and that raises a debug
			// message box.
			SysInfoFlag Flag = SysInfoFlag.Location_Mask;
			foreach (MyLocation L in List)
			{
				Flag &= ~L.m_Flag_Location;
				m_Dict.Add(L.m_ID, L);
			}

			if (Flag != 0)
			{
				MyEnvironment.ShowDebugMsgBox();
			}
		}

		public static MyList<MyLocation> List
		{
			get
			{
				return m_Dict.p_List;
			}
		}

		/// <summary>
		/// Switzerland is both the start-up and the current location until Init_StartUp runs, and
		/// it stays so for cultures that method does not recognise.
		/// </summary>
		private static LocationID m_Default = LocationID.Switzerland;
		public static LocationID CurrentID_StartUp
		{
			get;
			set;
		} = m_Default;

		private static LocationID m_Current = m_Default;
		public static LocationID CurrentID
		{
			get;
			set;
		} = m_Default;

		public static MyLocation Current_StartUp
		{
			get
			{
				return m_Dict[CurrentID_StartUp];
			}
		}

		public static MyLocation Current
		{
			get
			{
				return m_Dict[CurrentID];
			}
		}

		public static MyLocation Get(
			LocationID ID)
		{
			_ = m_Dict.TryGetValue(ID, out MyLocation L);
			return L;
		}

		public static void Init_StartUp(
			CultureInfo Startup)
		{
			// Full culture names are matched first, so the Swiss and country-specific cultures win
			// over the language fallback; for example, "fr-CH" gives Switzerland, not France.
			String Name = Startup.Name.ToLower();
			switch (Name)
			{
				case "de-ch":
				case "fr-ch":
				case "it-ch":
					CurrentID_StartUp = LocationID.Switzerland;
					break;
				case "de-de":
					CurrentID_StartUp = LocationID.Germany;
					break;
				case "de-at":
					CurrentID_StartUp = LocationID.Austria;
					break;
				case "en-gb":
					CurrentID_StartUp = LocationID.United_Kingdom;
					break;
				default:
					// Only other cultures reach this point. "en-US" gives United_Kingdom and
					// "fr-CA" gives France, while "it-IT" matches no language and falls back to
					// m_Default.
					String TwoLetter = Startup.TwoLetterISOLanguageName.ToLower();
					switch (TwoLetter)
					{
						case "nl":
							CurrentID_StartUp = LocationID.Netherlands;
							break;
						case "en":
							CurrentID_StartUp = LocationID.United_Kingdom;
							break;
						case "de":
							CurrentID_StartUp = LocationID.Germany;
							break;
						case "fr":
							CurrentID_StartUp = LocationID.France;
							break;
						default:
							CurrentID_StartUp = m_Default;
							break;
					}
					break;
			}

			// The current location is reset to the start-up one, so calling this again discards
			// any change made to CurrentID.
			CurrentID = CurrentID_StartUp;
		}

		public static MyList<MyComboBoxItem> NewComboBoxList()
		{
			MyList<MyComboBoxItem> List = new MyList<MyComboBoxItem>();
			foreach (MyLocation L in m_Dict.p_List)
			{
				// Each item carries the MyLocation itself as its value, in the dictionary's sorted
				// order.
				List.Add(
					new MyComboBoxItem(
						L,
						L.Text,
						L.p_Img));
			}

			return List;
		}

		public string p_TwoLetterCountryName
		{
			get;
			set;
		}

		public MyLocation(
			LocationID ID,
			StrID sID,
			ImgID ImgID,
			String TwoLetterCountryName,
			SysInfoFlag Flag)
		{
			m_ID = ID;
			m_StrID = sID;
			m_ImgID = ImgID;

			p_TwoLetterCountryName = TwoLetterCountryName;
			m_Flag_Location = Flag;
		}

		public Image p_Img
		{
			get
			{
				return MyImageResource.GetImage(m_ImgID);
			}
		}

		public SysInfoFlag SysInfoFlag_Location
		{
			get
			{
				return m_Flag_Location;
			}
		}

		public String Text
		{
			get
			{
				return MyCult.GetStr(m_StrID);
			}
		}

		public String TextExt
		{
			get
			{
				return MyCult.GetStr_Format(
					"{0} - {1}",
					m_StrID,
					p_TwoLetterCountryName);
			}
		}

		public String GetText(MyCult Cult)
		{
			return MyCult.GetStr(m_StrID, Cult);
		}

		public bool IsCompatible(
			SystemType sys)
		{
			// Only one level of mapping is followed: a mapped system type has its flag tested on
			// the mapped type's info. If either lookup fails, the result is false.
			if (MySysInfo.TryGet_Info_BySysType(
				sys, out MySysInfo Info))
			{
				if (Info.m_SysType == Info.m_SysTypeMapped)
				{
					return Info.IsFlagSet(m_Flag_Location);
				}

				if (MySysInfo.TryGet_Info_BySysType(
					Info.m_SysTypeMapped, out Info))
				{
					return Info.IsFlagSet(m_Flag_Location);
				}
			}

			return false;
		}

		private static char[] CH_Char =
			{
			'.', '-', '/' };

		private static char[] Other_Char =
			{

			'.', '-', '\\', '/', '+', ':', '_', '&', ';' };

		public bool IsCharSetValid(
			SystemType systemType,
			String Text)
		{
			// Outside SystemType.Other, only upper-case ASCII letters, digits and the location's
			// punctuation pass, so lower case fails. An empty Text passes, since All holds for no
			// characters.
			if (systemType == SystemType.Other)
			{
				return true;
			}

			// For example, "AB-12/3" passes for Switzerland but "AB_1" fails, while other
			// locations accept it.
			if (m_ID == LocationID.Switzerland)
			{
				return Text.All(
					delegate(Char c)
					{
						return ('A' <= c && c <= 'Z') ||
							('0' <= c && c <= '9') ||
							CH_Char.Contains(c);
					});
			}

			return Text.All(
				delegate(Char c)
				{
					return ('A' <= c && c <= 'Z') ||
					('0' <= c && c <= '9') ||
					Other_Char.Contains(c);
				});
		}

		public long Len_KeyLink_Mech_Min
		{
			get
			{
				return 2;
			}
		}

		public long Len_KeyLink_Mech_Max
		{
			get
			{
				// The result is 8 for Switzerland, 14 for Austria and 12 elsewhere;
				// Len_KeyLink_Elec_Max reuses this value.
				switch (m_ID)
				{
					case LocationID.Switzerland:
						return 8;
					case LocationID.Austria:
						return 14;
					default:
						return 12;
				}
			}
		}

		public long Len_KeyLink_Elec_Min
		{
			get
			{
				return 1;
			}
		}

		public long Len_KeyLink_Elec_Max
		{
			get
			{
				return Len_KeyLink_Mech_Max;
			}
		}

		public long Len_Conventional_Min
		{
			get
			{
				return 1;
			}
		}

		public long Len_Conventional_Max(bool forKey)
		{
			// forKey only changes the Swiss limit, giving 12 instead of 8.
			if (forKey)
			{
				switch (m_ID)
				{
					case LocationID.Switzerland:
						return 12;
					case LocationID.Austria:
						return 14;
					default:
						return 12;
				}
			}
			else
			{
				switch (m_ID)
				{
					case LocationID.Switzerland:
						return 8;
					case LocationID.Austria:
						return 14;
					default:
						return 12;
				}
			}
		}
	}
}
