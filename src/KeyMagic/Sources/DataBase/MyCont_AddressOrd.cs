/*
 * Address record backed by a keyed container. The member table registers a Guid field and string
 * fields, and the typed properties read and write them by ID. It implements IMyAddress by mapping
 * placeholders to field IDs through MyPlaceHolderInfo, and that mapping drives both the emptiness
 * test and copying from another address. GetDispText builds a one-line summary that leaves out
 * blank parts.
 */
using CommonClasses;
using System;
using System.Drawing;
using System.Linq;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_AddressOrd : MyContainer<MyCont_AddressOrd>, IMyAddress
    {
        /// <summary>
        /// Returns the shared static table, so every instance uses the same member registration.
        /// </summary>
        public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }

        /// <summary>
        /// Registered once for the type; only the Guid field is given an explicit type class.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict = RegisterMember(
            new MyContItem(ContID.Addr_Guid, ContTypeClass.Guid),
            new MyContItem(ContID.Addr_Name),
            new MyContItem(ContID.Addr_Company),
            new MyContItem(ContID.Addr_FirstName),
            new MyContItem(ContID.Addr_Name1),
            new MyContItem(ContID.Addr_Name2),
            new MyContItem(ContID.Addr_Address1),
            new MyContItem(ContID.Addr_Address2),
            new MyContItem(ContID.Addr_PostCode),
            new MyContItem(ContID.Addr_Place),
            new MyContItem(ContID.Addr_PhoneOffice),
            new MyContItem(ContID.Addr_Fax),
            new MyContItem(ContID.Addr_Email),
            new MyContItem(ContID.Addr_Title),
            new MyContItem(ContID.Addr_Salutation),
            new MyContItem(ContID.Addr_WebAddress),
            new MyContItem(ContID.Addr_Country),
            new MyContItem(ContID.Addr_Abreviation)
            );

        /// <summary>
        /// The typed accessors cast the stored value to string, so these fields have to hold a
        /// string or null.
        /// </summary>
        public string p_Company { get { return (string)GetValue(ContID.Addr_Company); } set { SetValue(ContID.Addr_Company, value); } }
        public string p_FirstName { get { return (string)GetValue(ContID.Addr_FirstName); } set { SetValue(ContID.Addr_FirstName, value); } }
        public string p_Name1 { get { return (string)GetValue(ContID.Addr_Name1); } set { SetValue(ContID.Addr_Name1, value); } }
        public string p_Name2 { get { return (string)GetValue(ContID.Addr_Name2); } set { SetValue(ContID.Addr_Name2, value); } }
        public string p_Address1 { get { return (string)GetValue(ContID.Addr_Address1); } set { SetValue(ContID.Addr_Address1, value); } }
        public string p_Address2 { get { return (string)GetValue(ContID.Addr_Address2); } set { SetValue(ContID.Addr_Address2, value); } }
        public string p_Postcode { get { return (string)GetValue(ContID.Addr_PostCode); } set { SetValue(ContID.Addr_PostCode, value); } }
        public string p_Place { get { return (string)GetValue(ContID.Addr_Place); } set { SetValue(ContID.Addr_Place, value); } }
        public string p_Country { get { return (string)GetValue(ContID.Addr_Country); } set { SetValue(ContID.Addr_Country, value); } }

        /// <summary>
        /// True when every placeholder mapped to this type gives null, empty or whitespace text.
        /// Only fields reachable through a placeholder count. With no placeholders at all, All
        /// returns true.
        /// </summary>
        public bool IsEmpty()
        {
            return MyPlaceHolderInfo.GetPlaceHolder<MyCont_AddressOrd>().All(ph => string.IsNullOrWhiteSpace(GetPlaceHolderText(ph)));
        }

        /// <summary>
        /// Example: Company "Firm", FirstName "Ann", Name1 "Lee", empty Address1, Postcode "1234"
        /// and Place "Town" give "Firm, Ann Lee, 1234 Town". Blank parts and their separators are
        /// left out, and an all-blank address gives an empty string.
        /// </summary>
        public string GetDispText()
        {
            string Name = string.Join(" ", new string[] { p_FirstName, p_Name1 }.Where(s => !string.IsNullOrWhiteSpace(s)));
            return string.Join(", ", new string[] { p_Company, Name, p_Address1, string.Join(" ", new string[] { p_Postcode, p_Place }.Where(s => !string.IsNullOrWhiteSpace(s))) }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        #region IMyAddress

        public Guid AddrGuid
        {
            // A missing or non-Guid stored value reads as Guid.Empty instead of throwing.
            get { object o = GetValue(ContID.Addr_Guid); return o is Guid g ? g : Guid.Empty; }
            set { SetValue(ContID.Addr_Guid, value); }
        }

        public string AddrDesc
        {
            // Backed by the Addr_Name field, which is separate from Name1 and Name2.
            get { return (string)GetValue(ContID.Addr_Name); }
            set { SetValue(ContID.Addr_Name, value); }
        }

        public Image AddrLogo
        {
            // Always returns the shared default logo; assignments are discarded.
            get { return MyImageResource.GetImage(ImgID.Virtual_AddressDefaultLogo); }
            set { }
        }

        public string GetPlaceHolderText(PlaceHolder ph)
        {
            // A placeholder without a field on this type, or a field holding a non-string value,
            // gives an empty string, never null.
            if (MyPlaceHolderInfo.TryGetID<MyCont_AddressOrd, ContID>(ph, out ContID id))
                return GetValue(id) as string ?? string.Empty;
            return string.Empty;
        }

        public void SetPlaceHolderText(PlaceHolder ph, string s)
        {
            // Placeholders that map to no field here are ignored.
            if (MyPlaceHolderInfo.TryGetID<MyCont_AddressOrd, ContID>(ph, out ContID id))
                SetValue(id, s);
        }

        /// <summary>
        /// Copies the text of every placeholder this type maps, then sets the Guid and description
        /// directly. A null source throws.
        /// </summary>
        public void CpyFrom(IMyAddress addrFrom)
        {
            foreach (PlaceHolder ph in MyPlaceHolderInfo.GetPlaceHolder<MyCont_AddressOrd>())
                SetPlaceHolderText(ph, addrFrom.GetPlaceHolderText(ph));
            AddrGuid = addrFrom.AddrGuid;
            AddrDesc = addrFrom.AddrDesc;
        }

        #endregion
    }
}
