/*
 * Holds the result of a license check: the install and license results plus an overall status.
 * Read-only properties derive validity, registration, rights and a message id from Status. The
 * constructor fills both results and sets Status to Undefined, so readers get no null results
 * unless the public fields are replaced.
 */
using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyLicStat
    {
        #region [public] [Constructor]
        public MyLicStat()
        {
            Install = new MyLicResult();
            License = new MyLicResult();
            Status = LicStatus.Undefined;
        }
        #endregion
        #region [public] Install, License, Status
        public MyLicResult Install;
        public MyLicResult License;
        public LicStatus Status;
        #endregion
        #region [public] IsValid, IsRegistered
        /// <summary>
        /// Valid also covers the two "expires soon" states, both with and without a license
        /// present. Expired, blocked, offline and undefined states are not valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                switch (Status)
                {
                    case LicStatus.OK:
                    case LicStatus.Err_Present_ExpiresSoon:
                    case LicStatus.Err_NotPresent_ExpiresSoon:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Registered is stricter than IsValid because it requires a present license.
        /// Err_NotPresent_ExpiresSoon is therefore valid but not registered, so HasRight_Order is
        /// false in that state.
        /// </summary>
        public bool IsRegistered
        {
            get { return Status == LicStatus.OK || Status == LicStatus.Err_Present_ExpiresSoon; }
        }
        #endregion
        #region [public] HasRight_KeyLink, HasRight_Order, CustNumber
        public bool HasRight_KeyLink
        {
            // Needs both a valid status and the KeyLink flag of the license itself.
            get { return IsValid && License.Lic.KeyLink; }
        }

        public bool HasRight_Order
        {
            get { return IsRegistered; }
        }

        public string CustNumber
        {
            // Reads through License.Cust, so License.Cust must not be null.
            get { return License.Cust.CustNumber; }
        }
        #endregion
        #region [public] Status Msg
        public StrID StatusStrID
        {
            get
            {
                switch (Status)
                {
                    case LicStatus.OK:
                        return StrID.LicenseActive;
                    case LicStatus.Err_Present_Expired:
                        return StrID.LicenseExpired;
                    case LicStatus.Err_Present_ExpiresSoon:
                        return StrID.LicenseExpiresSoon;
                    case LicStatus.Err_NotPresent_Expired:
                        return StrID.InstallationExpired;
                    case LicStatus.Err_NotPresent_ExpiresSoon:
                        return StrID.InstallationExpiresSoon;
                    case LicStatus.Err_NotOnline:
                        return StrID.Msg_Upd6;
                    case LicStatus.Err_Contract_Blocked:
                        return StrID.LicStat_Blocked;
                    // Undefined, Err and any other unlisted status map to LicNotValid.
                    default:
                        return StrID.LicNotValid;
                }
            }
        }
        #endregion
    }
}
