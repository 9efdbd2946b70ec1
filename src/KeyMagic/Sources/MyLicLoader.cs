/*
 * Determines the program's license state at startup and stores it in the shared Stat.
 * StartupWorker makes sure a manual license file exists by copying a default, then loads or
 * creates the automatic install license and prefers a manual license file when one exists. For
 * certain environment users it substitutes a debug license. Otherwise it consults the online
 * source. It then saves the automatic file if needed and maps the chosen result to a LicStatus.
 */
using System;
using System.IO;
using CommonClasses;
namespace KeyMagic.Sources
{
	public static class MyLicLoader
	{
		public static MyLicStat Stat = new MyLicStat();
		static void LicManuelHandlingForOlderVers()
		{
			string PathAndFile_Manual = MyPath.PathAndFile_LicenseManualTxt;
			string PathAndFile_Default = MyPath.PathAndFile_DefaultLicenseManualTxtX86;
			try
			{
				// An existing manual file is never overwritten; failures of the check or copy are
				// swallowed so startup continues.
				if ( File.Exists( PathAndFile_Manual ) )
					return;
				if ( File.Exists( PathAndFile_Default ) )
					File.Copy( PathAndFile_Default, PathAndFile_Manual );
			}
			catch { }
		}
		public static void StartupWorker( string data )
		{
			LicManuelHandlingForOlderVers();
			MyLicFileAuto FileAuto = new MyLicFileAuto();
			MyLicFileManual FileManual = new MyLicFileManual();
			MyLicFileOnline FileOnline = new MyLicFileOnline();
			MyLicResult Lic_Install;
			Lic_Install = FileAuto.CreateOrLoad();
			Stat.Install = Lic_Install;
			MyLicResult Lic_Manual;
			if ( FileManual.FileExists )
			{
				// The manual search receives the install license only if it loaded OK, otherwise
				// null.
				Lic_Manual = FileManual.LoadAndFind(Lic_Install.IsOK ? Lic_Install.Lic : null);
				Stat.License = Lic_Manual;
			}
			else
				Stat.License = Lic_Install;
			bool IsDbgLicense = false;
			// For two environment users and a matching licensee name, a debug license of the type
			// for the current program variant is built from the automatic file's code, and the
			// online check is skipped.
			if ( MyEnvironment.p_Current.m_User == EnvUser.Beat
					|| MyEnvironment.p_Current.m_User == EnvUser.Helen
			) {
				if ( Stat.License.Lic.UserFirstName == "Tomas"
						&& Stat.License.Lic.UserFamilyName == "Halvorsen"
				) {
					LicType Type;
					switch ( MyDefines.m_ProgVariant )
					{
						default: Type = LicType.New_Professional; break;
						case ProgVariant.Standard: Type = LicType.New_Standard; break;
					}
					MyLicCode LicCode;
					LicResult OkEns;
					LicCode = FileAuto.Lic.Code;
					OkEns = LicResult.OK;
					Stat.License = MyLicResult.NewDbg( Type, LicCode, OkEns );
					IsDbgLicense = true;
				}
			}
			if ( IsDbgLicense == false )
			{
				MyLicResult Lic_Online = FileOnline.Find(data, Stat.License.Lic);
				switch ( Lic_Online.Result )
				{
					case LicResult.OK:
						Stat.License = Lic_Online;
						// A successful online result is copied into the automatic file, which is
						// then no longer on its first online test, and its retry list is cleared.
						FileAuto.Cust = Lic_Online.Cust;
						FileAuto.Lic = Lic_Online.Lic;
						FileAuto.IsFirstOnlineTest = false;
						FileAuto.RetryList_Clear();
						break;
					case LicResult.NotOnline:
						switch ( Stat.License.Origin )
						{
							// Keine weiteren Einschränkungen prüfen, da es sich um ein 
							// benutzerbezogenes Lizenzfile handelt
							case LicOrigin.LocalManual: 
								break;
							case LicOrigin.LocalAuto:
								// Offline with an automatic license: if this is not the first
								// online test and today's date is newly added to the retry list,
								// the install license is kept; otherwise the offline result
								// stands. Origins other than manual or automatic throw.
								if ( FileAuto.IsFirstOnlineTest == false
										&& FileAuto.RetryList_TryAdd( DateTime.Now.Date )
								)
									Stat.License = Lic_Install;
								else
									Stat.License = Lic_Online;
								break;
							default: throw new MyLicException( LicResult.Other );
						}
						break;
					default:
						// Any other online result replaces the license and clears the retry list.
						Stat.License = Lic_Online;
						FileAuto.RetryList_Clear();
						break;
				}
			}
			if ( FileAuto.SaveIt )
				Stat.Install = FileAuto.Save();
			switch ( Stat.License.Result )
			{
				case LicResult.OK:
					switch ( Stat.License.Lic.ContractStatus )
					{
						case LicContractStatus.Free:
						case LicContractStatus.Contract_Subscription:
							// DateTime.MaxValue means no expiry. Otherwise the license is expired
							// once today is past the expiry date and expires soon within 14 days:
							// with expiry on day 20, day 10 gives 24 > 20, so ExpiresSoon; day 5
							// gives 19, so OK.
							if ( Stat.License.Lic.DateExpire == DateTime.MaxValue )
								Stat.Status = LicStatus.OK;
							else if ( DateTime.Now.Date > Stat.License.Lic.DateExpire.Date )
								Stat.Status = LicStatus.Err_Present_Expired;
							else
								if ( DateTime.Now.Date.AddDays(14 ) > Stat.License.Lic.DateExpire.Date)
								Stat.Status = LicStatus.Err_Present_ExpiresSoon;
							else
								Stat.Status = LicStatus.OK;
							break;
						case LicContractStatus.Blocked:
							Stat.Status = LicStatus.Err_Contract_Blocked; break;
						case LicContractStatus.OutOfOrder:
							Stat.Status = LicStatus.Err_Contract_OutOfOrder; break;
						default:
							Stat.Status = LicStatus.Err_Contract; break;
					}
					break;
				case LicResult.NotOnline:
					Stat.Status = LicStatus.Err_NotOnline;
					break;
				case LicResult.NoLicense:
					// Without a license, the install license's expiry decides; any date not yet
					// past counts as expiring soon, however far away it is.
					if ( DateTime.Now.Date > Stat.Install.DateExpire.Date )
						Stat.Status = LicStatus.Err_NotPresent_Expired;
					else
						Stat.Status = LicStatus.Err_NotPresent_ExpiresSoon;
					break;
				default:
					Stat.Status = LicStatus.Err;
					break;
			}
		}
	}
}
