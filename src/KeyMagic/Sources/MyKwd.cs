/*
 * Builds the lookup tables that convert between the short text codes of a keyword import/export
 * format and the program's enum values, record ids and address fields. The constructor fills every
 * table once, and the public mapping methods only read them afterwards. A field id selects a group
 * holding a bidirectional string/value table and optional custom converters. The generic path
 * looks up the text or value in the table, and a custom converter replaces that lookup where one
 * is set. The SystemCode converters switch between a letter encoding for ImpExpVers.Kwd_13 and the
 * numeric table for other versions.
 */
using CommonClasses;
using System;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Every instance builds its own copies of the tables in the constructor, except the
    /// system-type table, which is shared by reference with MySysInfo.
    /// </summary>
    public class MyKwd
    {

        #region Konstruktoren

        /// <summary>
        /// All mapping methods read tables that _Init_Mapper creates, so the object can only be
        /// used once this call has returned.
        /// </summary>
        public MyKwd()
        {

            _Init_Mapper();

        }

        #endregion

        #region Methoden

        /// <summary>
        /// Fills m_Mapper_KwdModInfo, m_Mapper_Str2KwdRid, m_Mapper_Addr and m_Dict_Mapper in that
        /// order. The two SystemCode converters and the SuitingType converter read m_Dict_Mapper,
        /// so they work only once it is assigned at the end of this method.
        /// </summary>
        private void _Init_Mapper()
        {

            // Gets one MyKwdModInfo per record id in the array below, which holds 18 ids. TimeObj
            // is not among them, although m_Mapper_Str2KwdRid can return it.
            m_Mapper_KwdModInfo = new MyDictionary<KwdRid, MyKwdModInfo>();

            foreach (KwdRid X in new KwdRid[]{KwdRid.Header, KwdRid.LockSys, KwdRid.Cyl, KwdRid.Key, KwdRid.Build, KwdRid.Pers, KwdRid.KeySuiting, KwdRid.CylSuiting, KwdRid.Suiting, KwdRid.Order, KwdRid.JourKey, KwdRid.JourCyl, KwdRid.JourOrd, KwdRid.Journal, KwdRid.MechFunc, KwdRid.Conn_Pers_Ord, KwdRid.Epos, KwdRid.Ignored})
                m_Mapper_KwdModInfo.Add(X, new MyKwdModInfo(X));

            // Record prefixes are matched as whole strings, so "J", "JK", "JD" and "JS" are
            // separate keys. KeySuiting, CylSuiting and Ignored have no prefix here, so
            // Map_Str2KwdRid never returns them.
            m_Mapper_Str2KwdRid = new MyDictionary<string, KwdRid>
            {
                {"O", KwdRid.Header},
                {"L", KwdRid.LockSys},
                {"D", KwdRid.Cyl},
                {"K", KwdRid.Key},
                {"B", KwdRid.Build},
                {"P", KwdRid.Pers},
                {"C", KwdRid.Suiting},
                {"S", KwdRid.Order},
                {"JK", KwdRid.JourKey},
                {"JD", KwdRid.JourCyl},
                {"JS", KwdRid.JourOrd},
                {"J", KwdRid.Journal},
                {"F", KwdRid.MechFunc},
                {"W", KwdRid.Conn_Pers_Ord},
                {"Z", KwdRid.TimeObj},
                {"EP", KwdRid.Epos}
            };

            // Maps each address field id to a pair: one of the four static address fields of
            // MyCont_Ord (sender, shipping, recipient, billing) and the address component inside
            // it. This gives 4 × 16 = 64 entries, and each block uses the same sixteen ContID
            // values in the same order.
            m_Mapper_Addr = new MyDictionary<KwdFid, Tuple<MyFldMain, ContID>>
            {
                {KwdFid.O_Sender_Company, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Company)},
                {KwdFid.O_Sender_Salutation, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Salutation)},
                {KwdFid.O_Sender_Title, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Title)},
                {KwdFid.O_Sender_FirstName, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_FirstName)},
                {KwdFid.O_Sender_Name1, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Name1)},
                {KwdFid.O_Sender_Name2, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Name2)},
                {KwdFid.O_Sender_Abreviation, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Abreviation)},
                {KwdFid.O_Sender_Address1, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Address1)},
                {KwdFid.O_Sender_Address2, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Address2)},
                {KwdFid.O_Sender_PostCode, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_PostCode)},
                {KwdFid.O_Sender_Place, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Place)},
                {KwdFid.O_Sender_Country, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Country)},
                {KwdFid.O_Sender_PhoneOffice, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_PhoneOffice)},
                {KwdFid.O_Sender_Fax, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Fax)},
                {KwdFid.O_Sender_Email, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_Email)},
                {KwdFid.O_Sender_WebAddress, Tuple.Create(MyCont_Ord.m_Fld_Sender, ContID.Addr_WebAddress)},

                {KwdFid.O_Shipping_Company, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Company)},
                {KwdFid.O_Shipping_Salutation, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Salutation)},
                {KwdFid.O_Shipping_Title, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Title)},
                {KwdFid.O_Shipping_FirstName, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_FirstName)},
                {KwdFid.O_Shipping_Name1, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Name1)},
                {KwdFid.O_Shipping_Name2, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Name2)},
                {KwdFid.O_Shipping_Abreviation, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Abreviation)},
                {KwdFid.O_Shipping_Address1, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Address1)},
                {KwdFid.O_Shipping_Address2, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Address2)},
                {KwdFid.O_Shipping_PostCode, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_PostCode)},
                {KwdFid.O_Shipping_Place, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Place)},
                {KwdFid.O_Shipping_Country, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Country)},
                {KwdFid.O_Shipping_PhoneOffice, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_PhoneOffice)},
                {KwdFid.O_Shipping_Fax, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Fax)},
                {KwdFid.O_Shipping_Email, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_Email)},
                {KwdFid.O_Shipping_WebAddress, Tuple.Create(MyCont_Ord.m_Fld_Shipping, ContID.Addr_WebAddress)},

                {KwdFid.O_Recipient_Company, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Company)},
                {KwdFid.O_Recipient_Salutation, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Salutation)},
                {KwdFid.O_Recipient_Title, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Title)},
                {KwdFid.O_Recipient_FirstName, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_FirstName)},
                {KwdFid.O_Recipient_Name1, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Name1)},
                {KwdFid.O_Recipient_Name2, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Name2)},
                {KwdFid.O_Recipient_Abreviation, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Abreviation)},
                {KwdFid.O_Recipient_Address1, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Address1)},
                {KwdFid.O_Recipient_Address2, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Address2)},
                {KwdFid.O_Recipient_PostCode, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_PostCode)},
                {KwdFid.O_Recipient_Place, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Place)},
                {KwdFid.O_Recipient_Country, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Country)},
                {KwdFid.O_Recipient_PhoneOffice, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_PhoneOffice)},
                {KwdFid.O_Recipient_Fax, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Fax)},
                {KwdFid.O_Recipient_Email, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_Email)},
                {KwdFid.O_Recipient_WebAddress, Tuple.Create(MyCont_Ord.m_Fld_Recipient, ContID.Addr_WebAddress)},

                {KwdFid.O_Billing_Company, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Company)},
                {KwdFid.O_Billing_Salutation, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Salutation)},
                {KwdFid.O_Billing_Title, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Title)},
                {KwdFid.O_Billing_FirstName, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_FirstName)},
                {KwdFid.O_Billing_Name1, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Name1)},
                {KwdFid.O_Billing_Name2, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Name2)},
                {KwdFid.O_Billing_Abreviation, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Abreviation)},
                {KwdFid.O_Billing_Address1, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Address1)},
                {KwdFid.O_Billing_Address2, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Address2)},
                {KwdFid.O_Billing_PostCode, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_PostCode)},
                {KwdFid.O_Billing_Place, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Place)},
                {KwdFid.O_Billing_Country, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Country)},
                {KwdFid.O_Billing_PhoneOffice, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_PhoneOffice)},
                {KwdFid.O_Billing_Fax, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Fax)},
                {KwdFid.O_Billing_Email, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_Email)},
                {KwdFid.O_Billing_WebAddress, Tuple.Create(MyCont_Ord.m_Fld_Billing, ContID.Addr_WebAddress)}
            };

            // Each group lists the code table, the field ids that use it, an optional
            // value-to-text converter and an optional text-to-value converter. A null converter
            // means the plain table lookup is used in that direction. The loop at the end expands
            // this list into m_Dict_Mapper.
            MyList<Tuple<MyDictionary_BiDirectional<string, object>, MyList<KwdFid>, Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>>> m = new MyList<Tuple<MyDictionary_BiDirectional<string, object>, MyList<KwdFid>, Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>>>();

            // The SuitingType group sets only a text-to-value converter, so writing still uses the
            // table. For example, SuitingType.Z_With_E writes as "2". Reading first goes through
            // Map_Str2Value_SuitingType, which adds the empty/"8" rule for the journal fields.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {
                {"0", SuitingType.CylNormal},
                {"1", SuitingType.E},
                {"2", SuitingType.Z_With_E},
                {"3", SuitingType.M_With_E},
                {"4", SuitingType.CylZ},
                {"5", SuitingType.CylM},

                {"6", SuitingType.KeyNormal},
                {"7", SuitingType.KeySpec},
            }), new MyList<KwdFid>
            {
                KwdFid.C_SuitingType,
                KwdFid.J_CylSuiting_SuitingTypeA,
                KwdFid.J_KeySuiting_SuitingType,
                KwdFid.JK_KeySuiting_SuitingType,
                KwdFid.JD_CylSuiting_SuitingTypeA,
                KwdFid.JD_CylSuiting_SuitingTypeB
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)Map_Str2Value_SuitingType));

            // Object categories use letter codes with "-" for not defined. The letter set has
            // gaps, for example there is no "I" or "J", so text outside the listed letters finds
            // no value.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {
                {"-", LockSys_ObjCat.ObjCat_NotDefined},
                {"A", LockSys_ObjCat.ObjCat_Healthcare},
                {"B", LockSys_ObjCat.ObjCat_Banks},
                {"C", LockSys_ObjCat.ObjCat_Business},
                {"D", LockSys_ObjCat.ObjCat_Schooling},
                {"E", LockSys_ObjCat.ObjCat_PrivateBuildings},
                {"F", LockSys_ObjCat.ObjCat_PublicBuildings},
                {"G", LockSys_ObjCat.ObjCat_Malls},
                {"H", LockSys_ObjCat.ObjCat_Hotels},
                {"K", LockSys_ObjCat.ObjCat_Energy},
                {"L", LockSys_ObjCat.ObjCat_Airports},
                {"M", LockSys_ObjCat.ObjCat_Military},
                {"N", LockSys_ObjCat.ObjCat_Transportation},
                {"P", LockSys_ObjCat.ObjCat_Telecom},
                {"Z", LockSys_ObjCat.ObjCat_OtherBuildings}
            }), new MyList<KwdFid>(KwdFid.L_ObjectCategory), (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // The same dictionary instance as MySysInfo.m_Mapper_SysType2Kwd is put into the
            // group, so any change made to it through either reference is seen by both.
            m.Add(Tuple.Create(MySysInfo.m_Mapper_SysType2Kwd, new MyList<KwdFid>
            {
                KwdFid.L_System,
                KwdFid.J_LockSys_Mech_System,
                KwdFid.J_LockSys_Elec_System,
                KwdFid.JK_LockSys_System,
                KwdFid.JD_LockSys_System
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // The location codes run from "0" (other locations) to "6". The same table serves the
            // location field of the lock system record and of both journal records.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {
                {"0", LocationID.OtherLocations},
                {"1", LocationID.Germany},
                {"2", LocationID.United_Kingdom},
                {"3", LocationID.Netherlands},
                {"4", LocationID.Austria},
                {"5", LocationID.Switzerland},
                {"6", LocationID.France},

            }), new MyList<KwdFid>
            {
                KwdFid.L_Location,
                KwdFid.JK_LockSys_Location,
                KwdFid.JD_LockSys_Location
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // Cylinder status codes cover "0" to "29". The depot statuses start at "10" here,
            // while in the key status table "0" already means Depot01. The same text therefore
            // means different values per field, which is why the table is chosen by field id and
            // not by value type.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {
                {"0", Status.Cyl_Mounted},
                {"1", Status.Cyl_Reserved},
                {"2", Status.Cyl_Loss},
                {"3", Status.Cyl_Destroied},
                {"4", Status.Cyl_UserDef_Status1},
                {"5", Status.Cyl_UserDef_Status2},
                {"6", Status.Cyl_UserDef_Status3},
                {"7", Status.Cyl_Defect},

                {"8", Status.Cyl_Projected},
                {"9", Status.Cyl_Ordered},
                {"10", Status.Cyl_Depot01},
                {"11", Status.Cyl_Depot02},
                {"12", Status.Cyl_Depot03},
                {"13", Status.Cyl_Depot04},
                {"14", Status.Cyl_Depot05},
                {"15", Status.Cyl_Depot06},
                {"16", Status.Cyl_Depot07},
                {"17", Status.Cyl_Depot08},
                {"18", Status.Cyl_Depot09},
                {"19", Status.Cyl_Depot10},
                {"20", Status.Cyl_Depot11},
                {"21", Status.Cyl_Depot12},
                {"22", Status.Cyl_Depot13},
                {"23", Status.Cyl_Depot14},
                {"24", Status.Cyl_Depot15},
                {"25", Status.Cyl_Depot16},
                {"26", Status.Cyl_Export},
                {"27", Status.Cyl_Import},
                {"28", Status.Cyl_Protocol},
                {"29", Status.Cyl_Produced}
            }), new MyList<KwdFid>
            {
                KwdFid.D_Status,
                KwdFid.JD_StatusOld,
                KwdFid.JD_StatusNew
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // Key status codes also cover "0" to "29", but in a different order from cylinder
            // status. Old and new journal status both use this table.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {
                {"0", Status.Key_Depot01},
                {"1", Status.Key_Depot02},
                {"2", Status.Key_Depot03},
                {"3", Status.Key_Depot04},
                {"4", Status.Key_Depot05},
                {"5", Status.Key_Depot06},
                {"6", Status.Key_Depot07},
                {"7", Status.Key_Depot08},
                {"8", Status.Key_Depot09},
                {"9", Status.Key_Depot10},
                {"10", Status.Key_Depot11},
                {"11", Status.Key_Depot12},
                {"12", Status.Key_Depot13},
                {"13", Status.Key_Depot14},
                {"14", Status.Key_Depot15},
                {"15", Status.Key_Depot16},
                {"16", Status.Key_Reserved},
                {"17", Status.Key_Loss},
                {"18", Status.Key_Destroied},
                {"19", Status.Key_UserDef_Status1},
                {"20", Status.Key_UserDef_Status2},
                {"21", Status.Key_UserDef_Status3},
                {"22", Status.Key_Defect},

                {"23", Status.Key_Projected},
                {"24", Status.Key_Ordered},
                {"25", Status.Key_Issued},
                {"26", Status.Key_Export},
                {"27", Status.Key_Import},
                {"28", Status.Key_Protocol},
                {"29", Status.Key_Produced}
            }), new MyList<KwdFid>
            {
                KwdFid.K_Status,
                KwdFid.JK_StatusOld,
                KwdFid.JK_StatusNew
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // Order status codes run from "0" to "9" and are shared by the order record and both
            // order journal status fields.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>()
            {
                {"0", Status.Ord_Projected},
                {"1", Status.Ord_Ordered},
                {"2", Status.Ord_Delivered},
                {"3", Status.Ord_AtCustomer},
                {"4", Status.Ord_Charged},
                {"5", Status.Ord_Finished},
                {"6", Status.Ord_Complained},
                {"7", Status.Ord_UserDef_Status1},
                {"8", Status.Ord_UserDef_Status2},
                {"9", Status.Ord_UserDef_Status3}
            }), new MyList<KwdFid>
            {
                KwdFid.O_Status,
                KwdFid.JS_StatusOld,
                KwdFid.JS_StatusNew
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // Cylinder type codes start at "1"; there is no "0" entry, so "0" finds no value when
            // read.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {
                {"1", CylType.Mech_A_EQUAL_B},
                {"2", CylType.Mech_A_NOT_EQUAL_B},
                {"3", CylType.MechElec_A_EQUAL_B},
                {"4", CylType.MechElec_A_NOT_EQUAL_B},
                {"5", CylType.Elec_A_EQUAL_B},
                {"6", CylType.Elec_A_NOT_EQUAL_B},
                {"7", CylType.Mech_A},
                {"8", CylType.Elec_A},
                {"9", CylType.MechElec_A}
            }), new MyList<KwdFid>
            {
                KwdFid.D_Type,
                KwdFid.JD_Cyl_Type
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // Key type codes skip "2", so only "1", "3", "4" and "5" are recognised.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>()
            {
                {"1", KeyType.Mech},
                {"3", KeyType.MechElec_Suiting_Yes},
                {"4", KeyType.MechElec_Suiting_No},
                {"5", KeyType.Elec},
            }), new MyList<KwdFid>
            {
                KwdFid.K_Type,
                KwdFid.JK_Key_Type
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // "255" stands for OrderType.Undefined, next to the two real types "1" and "2".
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>()
            {
                {"1", OrderType.New},
                {"2", OrderType.Reorder},
                {"255", OrderType.Undefined},
            }), new MyList<KwdFid>()
            {
                KwdFid.O_Type,
                KwdFid.JS_Ord_Type,
                KwdFid.J_Order_Type
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // As with order type, "255" maps to ShipmentType.Undefined, and "1" to "4" are the
            // real shipment types.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>()
            {
                {"1", ShipmentType.Collect},
                {"2", ShipmentType.Economy},
                {"3", ShipmentType.Priority},
                {"4", ShipmentType.Express},
                {"255", ShipmentType.Undefined}
            }), new MyList<KwdFid>()
            {
                KwdFid.O_ShipmentType,
                KwdFid.JS_Ord_ShipmentType,
                KwdFid.J_Order_ShipmentType
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // The journal type field maps to record ids, not to a separate enum, so
            // TryMap_Str2Value must be called with T = KwdRid for J_JournalType.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>()
            {
                {"1", KwdRid.JourKey},
                {"2", KwdRid.JourCyl},
                {"3", KwdRid.JourOrd}
            }), new MyList<KwdFid>()
            {
                KwdFid.J_JournalType
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // EPOS status has three codes, "0" to "2", used only by EP_Status.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>()
            {
                {"0", EposStatus.Active},
                {"1", EposStatus.NotActive},
                {"2", EposStatus.Deleted}

            }), new MyList<KwdFid>()
            {
                KwdFid.EP_Status
            }, (Func<KwdFid, ImpExpVers, object, string>)null, (Func<KwdFid, ImpExpVers, string, object>)null));

            // Only this group sets both converters. Writing goes through Map_Value2Str_SystemCode
            // and reading goes through Map_Str2Value_SystemCode, and both fall back to this
            // numeric table for versions other than Kwd_13.
            m.Add(Tuple.Create(new MyDictionary_BiDirectional<string, object>(new MyDictionary<string, object>
            {   
                {"0", SystemCode.Unknown},
                {"1", SystemCode.E},
                {"2", SystemCode.F}
            }), new MyList<KwdFid>()
            {
                KwdFid.L_SystemCode,
                KwdFid.JK_LockSys_SystemCode,
                KwdFid.JD_LockSys_SystemCode,
                KwdFid.J_LockSys_Mech_SystemCode,
                KwdFid.J_LockSys_Elec_SystemCode
            }, (Func<KwdFid, ImpExpVers, object, string>)Map_Value2Str_SystemCode, (Func<KwdFid, ImpExpVers, string, object>)Map_Str2Value_SystemCode));

            // Each stored triple is ordered (value-to-text converter, text-to-value converter,
            // table). This differs from the group order, so Item1, Item2 and Item3 mean different
            // things here than in m.
            m_Dict_Mapper = new MyDictionary<KwdFid, Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>>>();

            // Every field id of every group goes into the same table. A field id listed in two
            // groups would be added twice, so each id belongs in exactly one group.
            foreach (Tuple<MyDictionary_BiDirectional<string, object>, MyList<KwdFid>, Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>> Y in m)
                foreach (KwdFid X in Y.Item2)
                    m_Dict_Mapper.Add(X, Tuple.Create(Y.Item3, Y.Item4, Y.Item1));

        }

        /// <summary>
        /// Returns the empty string when the value is null or not a SystemCode, and when no text is
        /// found for it.
        /// </summary>
        private string Map_Value2Str_SystemCode(KwdFid fid, ImpExpVers vers, object value)
        {

            if (value != null && value.GetType() == typeof(SystemCode))
            {

                SystemCode sc = (SystemCode)value;

                // Kwd_13 uses letters. For example, SystemCode.E gives "E". SystemCode.Unknown has
                // no case, so it falls through to the empty string at the end.
                if (vers == ImpExpVers.Kwd_13)
                {
                    switch (sc)
                    {
                        case SystemCode.E:
                            return "E";
                        case SystemCode.F:
                            return "F";
                    }
                }
                else
                {
                    // Other versions use the numeric table registered for this field. For example,
                    // SystemCode.F gives "2" and Unknown gives "0".
                    Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>> m;
                    if (m_Dict_Mapper.TryGetValue(fid, out m))
                    {
                        string s;
                        if (m.Item3.TryGetValueA(value, out s))
                            return s;
                    }
                }
            }

            // A value that cannot be written always becomes the empty string, and never null.
            return string.Empty;

        }

        /// <summary>
        /// Converts an internal value to its text code for field fid. The empty string means either
        /// that the field has no table here or that the value is not in it.
        /// </summary>
        public string Map_Value2Str(KwdFid fid, ImpExpVers vers, object A)
        {

            Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>> m;
            // Fields without a group, such as free text or dates, are not handled here and give
            // the empty string.
            if (!m_Dict_Mapper.TryGetValue(fid, out m))
                return string.Empty;

            // With no value-to-text converter, the table is searched by value. For example, for
            // K_Type, KeyType.Elec gives "5".
            if (m.Item1 == null)
            {

                string b;
                if (!m.Item3.TryGetValueA(A, out b))
                    return string.Empty;

                return b;

            }
            else
            {
                // Only the SystemCode group has a converter in this position, and it uses vers.
                // The plain table lookup above ignores vers.
                return m.Item1(fid, vers, A);
            }

        }

        /// <summary>
        /// Always returns a SystemCode, never null: blank or unknown text gives SystemCode.Unknown.
        /// TryMap_Str2Value therefore reports success for any text on these fields.
        /// </summary>
        public object Map_Str2Value_SystemCode(KwdFid fid, ImpExpVers vers, string B)
        {

            if (!string.IsNullOrWhiteSpace(B))
            {

                // In Kwd_13 the text is trimmed and made upper case first, so " e " reads as
                // SystemCode.E. Digits such as "1" are not recognised in this version and give
                // Unknown.
                if (vers == ImpExpVers.Kwd_13)
                {

                    switch (B.ToUpper().Trim())
                    {
                        case "E":
                            return SystemCode.E;
                        case "F":
                            return SystemCode.F;
                    }

                }
                else
                {

                    // Other versions look up the text unchanged in the numeric table. For example,
                    // "1" gives SystemCode.E, and " 1" with a space is not found and gives
                    // Unknown.
                    Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>> m;
                    object val;
                    if (m_Dict_Mapper.TryGetValue(fid, out m))
                        if (m.Item3.TryGetValueB(B, out val))
                            return val;

                }

            }

            return SystemCode.Unknown;

        }

        /// <summary>
        /// Returns a SuitingType or null. Null makes TryMap_Str2Value report failure.
        /// </summary>
        public object Map_Str2Value_SuitingType(KwdFid fid, ImpExpVers vers, string B)
        {

            // The five journal suiting fields treat blank text and "8" as SuitingType.Empty.
            // C_SuitingType is not in this list, so for it blank text and "8" give null.
            switch (fid)
            {

                case KwdFid.J_KeySuiting_SuitingType:
                case KwdFid.J_CylSuiting_SuitingTypeA:
                case KwdFid.JK_KeySuiting_SuitingType:
                case KwdFid.JD_CylSuiting_SuitingTypeA:
                case KwdFid.JD_CylSuiting_SuitingTypeB:
                    if (string.IsNullOrWhiteSpace(B) || B == "8")
                        return SuitingType.Empty;
                    break;

            }

            // After the special cases, the table is used. For example, "4" gives SuitingType.CylZ,
            // and "9" finds nothing.
            if (!string.IsNullOrWhiteSpace(B))
            {

                Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>> m;
                if (m_Dict_Mapper.TryGetValue(fid, out m))
                {

                    object Value;
                    if (m.Item3.TryGetValueB(B, out Value))
                        return Value;

                }
            }

            // Null signals unreadable text to TryMap_Str2Value.
            return null;
        }

        /// <summary>
        /// Converts text to a value of type T for field fid. It returns true only when a value was
        /// found and its runtime type is T itself or a class derived from T.
        /// </summary>
        public bool TryMap_Str2Value<T>(KwdFid fid, ImpExpVers vers, string B, out T Value)
        {

            // Value is set first so that it holds default(T) on every false return.
            Value = default(T);

            Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>> m;
            // Fields without a group cannot be read through this method.
            if (!m_Dict_Mapper.TryGetValue(fid, out m))
                return false;

            object save;

            // With no text-to-value converter, blank text and text missing from the table both
            // fail here. No trimming is done, so " 1" does not match "1".
            if (m.Item2 == null)
            {

                if (string.IsNullOrWhiteSpace(B))
                    return false;

                if (!m.Item3.TryGetValueB(B, out save))
                    return false;

            }
            else
            {
                // A converter decides on blank input itself. For example, for
                // JD_CylSuiting_SuitingTypeA a blank string gives SuitingType.Empty and the call
                // succeeds.
                save = m.Item2(fid, vers, B);
            }

            if (save != null)
            {

                Type ot = save.GetType();
                // The runtime type must match T exactly or derive from it. For example, K_Type
                // with "3" gives KeyType.MechElec_Suiting_Yes, so T = KeyType succeeds and T = int
                // fails. T = object accepts any value, because every type derives from object.
                if (ot == typeof(T) || ot.IsSubclassOf(typeof(T)))
                {

                    Value = (T)save;

                    return true;

                }

            }

            return false;

        }

        /// <summary>
        /// Turns a record prefix into its record id. Any prefix not in m_Mapper_Str2KwdRid,
        /// including null-free but unlisted text, gives KwdRid.Unknown rather than failing.
        /// </summary>
        public KwdRid Map_Str2KwdRid(string s)
        {
            KwdRid key;
            if (!m_Mapper_Str2KwdRid.TryGetValue(s, out key))
                return KwdRid.Unknown;
            return key;
        }

        /// <summary>
        /// Takes the character's code as an int and accepts it only when MyTools.TryConvert2Enum
        /// turns that code into a KwdDelimiter other than None.
        /// </summary>
        public bool IsDelimiter(char Delimiter)
        {
            KwdDelimiter temp;
            return MyTools.TryConvert2Enum<KwdDelimiter>((int)Delimiter, out temp) && temp != KwdDelimiter.None;
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        /// Holds one MyKwdModInfo per record id listed in _Init_Mapper, keyed by that id.
        /// </summary>
        public MyDictionary<KwdRid, MyKwdModInfo> m_Mapper_KwdModInfo;

        public static char m_Delimiter_ArticleData = '-';
        /// <summary>
        /// Field id → (value-to-text converter, text-to-value converter, code table), where a null
        /// converter means the table lookup is used in that direction.
        /// </summary>
        public MyDictionary<KwdFid, Tuple<Func<KwdFid, ImpExpVers, object, string>, Func<KwdFid, ImpExpVers, string, object>, MyDictionary_BiDirectional<string, object>>> m_Dict_Mapper;

        /// <summary>
        /// Eight digits: year, month, day, with no separators.
        /// </summary>
        public static string m_Date_Format = "yyyyMMdd";
        /// <summary>
        /// Six digits on a 24-hour clock: hours, minutes, seconds.
        /// </summary>
        public static string m_Time_Format = "HHmmss";
        public static bool speedUp = true;

        /// <summary>
        /// Record prefix text → record id, read by Map_Str2KwdRid.
        /// </summary>
        public MyDictionary<string, KwdRid> m_Mapper_Str2KwdRid;
        /// <summary>
        /// Address field id → (address field of MyCont_Ord, component inside it).
        /// </summary>
        public MyDictionary<KwdFid, Tuple<MyFldMain, ContID>> m_Mapper_Addr;

        #endregion

    }

}
