/*
 * Keeps a fixed registry that sorts each placeholder into a class and pairs it with a table from a
 * record or control type to the enum ID of the matching field. The static constructor fills this
 * registry once, before any other member of the class is used; every other member only reads it.
 * The lookups turn a placeholder into a main field, into display text or into a typed ID, and they
 * pick placeholders by type or by the kind of document object. Placeholders of the General and
 * TblTitle classes get empty ID tables, so their text comes from localized strings rather than
 * from fields.
 */
using System;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources;

/// <summary>
/// Global class to retrieve the "Static" PlaceHolder structure
/// </summary>
public static class MyPlaceHolderInfo
{
    /// <summary>
    /// Registry filled only by the static constructor: the key is the placeholder, and the value is
    /// its class plus a table mapping a type (a control, an app-data record or a main record) to
    /// the enum ID of that field in it.
    /// </summary>
    static MyDictionary<PlaceHolder, (PlaceHolderClass, MyDictionary<Type, Enum>)> dict;

    /// <summary>
    /// Builds a fresh type-to-ID table from the given pairs and returns it with the placeholder. It
    /// does not touch dict; the constructor gathers these results and registers them afterwards
    /// under one class.
    /// </summary>
    static (PlaceHolder, MyDictionary<Type, Enum>) Add(PlaceHolder ph, params(Type, Enum)[] vta)
    {
        MyDictionary<Type, Enum> vti = new();
        foreach((Type type, Enum id) in vta)
        {
            vti.Add(type, id);
        }
        return (ph, vti);
    }

    static (PlaceHolder, PlaceHolder, MyDictionary<Type, Enum>) Add(PlaceHolder ph1, PlaceHolder ph2, (Type, Enum) vt)
    {
        MyDictionary<Type, Enum> vti = new() { { vt.Item1, vt.Item2 } };
        return (ph1, ph2, vti);
    }

    /// <summary>
    /// Registers every (placeholder, table) entry under the same class. Each entry keeps the table
    /// object it was given.
    /// </summary>
    static void Add(PlaceHolderClass phc, params (PlaceHolder, MyDictionary<Type, Enum>)[] vta)
    {
        foreach ((PlaceHolder ph, MyDictionary<Type, Enum> x) in vta)
            dict.Add(ph, (phc, x));
    }

    /// <summary>
    /// Registers each placeholder pair under two classes. Both placeholders of a pair point at the
    /// same table instance, so they resolve to the same field IDs and differ only in their class.
    /// </summary>
    static void Add(PlaceHolderClass phc1, PlaceHolderClass phc2, params (PlaceHolder, PlaceHolder, MyDictionary<Type, Enum>)[] vta)
    {
        foreach ((PlaceHolder ph1, PlaceHolder ph2, MyDictionary<Type, Enum> x) in vta)
        {
            dict.Add(ph1, (phc1, x));
            dict.Add(ph2, (phc2, x));
        }
    }

    /// <summary>
    /// Fills the registry in four groups: General, TblTitle, address fields and lock-system pairs.
    /// A placeholder left out of all groups stays unregistered, so GetClass reports Unknown for it
    /// and GetText returns "?".
    /// </summary>
    static MyPlaceHolderInfo()
    {
        dict = new();
        // Page, page total, date and time get empty tables. TryGetID therefore returns false for
        // them, and GetPlaceHolder<T> never lists them.
        foreach (PlaceHolder ph in new PlaceHolder[] 
        { 
            PlaceHolder.Page, 
            PlaceHolder.PageTot, 
            PlaceHolder.Date, 
            PlaceHolder.Time
        })
            Add(PlaceHolderClass.General, (ph, new MyDictionary<Type, Enum>()));

        // Only the total count belongs to the table-title class; it is the one class
        // GetGridRowList offers for table objects.
        foreach (PlaceHolder ph in new PlaceHolder[] 
        { 
            PlaceHolder.T_TotCnt 
        })
            Add(PlaceHolderClass.TblTitle, (ph, new MyDictionary<Type, Enum>()));

        // Each address placeholder maps up to five types to their own field of the same meaning.
        // A_Company, for example, gives ContID.Addr_Company for the address control and
        // FldID_Main.Person_Company for the person record. Deposit, balances, user-defined fields
        // and the like exist only for person and journal-key records, and A_RDate and A_KQty only
        // for person records.
        foreach((PlaceHolder, MyDictionary<Type,Enum>) x in new (PlaceHolder, MyDictionary<Type, Enum>)[]
        {
            Add(PlaceHolder.A_Company, 
                (typeof(MyCont_AddressOrd), ContID.Addr_Company),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Company),
                (typeof(MyRecMain_Address), FldID_Main.Address_Company),
                (typeof(MyRecMain_Person), FldID_Main.Person_Company),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Company)
            ),
            Add(PlaceHolder.A_FName,
                (typeof(MyCont_AddressOrd), ContID.Addr_FirstName),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_FirstName),
                (typeof(MyRecMain_Address), FldID_Main.Address_FirstName),
                (typeof(MyRecMain_Person), FldID_Main.Person_FirstName),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_FirstName)
            ),
            Add(PlaceHolder.A_Name1,
                (typeof(MyCont_AddressOrd), ContID.Addr_Name1),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Name1),
                (typeof(MyRecMain_Address), FldID_Main.Address_Name1),
                (typeof(MyRecMain_Person), FldID_Main.Person_Name1),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Name1)
            ),
            Add(PlaceHolder.A_Name2,
                (typeof(MyCont_AddressOrd), ContID.Addr_Name2),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Name2),
                (typeof(MyRecMain_Address), FldID_Main.Address_Name2),
                (typeof(MyRecMain_Person), FldID_Main.Person_Name2),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Name2)
            ),
            Add(PlaceHolder.A_Addr1,
                (typeof(MyCont_AddressOrd), ContID.Addr_Address1),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Address1),
                (typeof(MyRecMain_Address), FldID_Main.Address_Address1),
                (typeof(MyRecMain_Person), FldID_Main.Person_Address1),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Address1)
            ),
            Add(PlaceHolder.A_Addr2,
                (typeof(MyCont_AddressOrd), ContID.Addr_Address2),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Address2),
                (typeof(MyRecMain_Address), FldID_Main.Address_Address2),
                (typeof(MyRecMain_Person), FldID_Main.Person_Address2),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Address2)
            ),
            Add(PlaceHolder.A_ZIP,
                (typeof(MyCont_AddressOrd), ContID.Addr_PostCode),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_PostCode),
                (typeof(MyRecMain_Address), FldID_Main.Address_PostCode),
                (typeof(MyRecMain_Person), FldID_Main.Person_PostCode),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_PostCode)
            ),
            Add(PlaceHolder.A_Place,
                (typeof(MyCont_AddressOrd), ContID.Addr_Place),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Place),
                (typeof(MyRecMain_Address), FldID_Main.Address_Place),
                (typeof(MyRecMain_Person), FldID_Main.Person_Place),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Place)
            ),
            Add(PlaceHolder.A_Phone,
                (typeof(MyCont_AddressOrd), ContID.Addr_PhoneOffice),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_PhoneOffice),
                (typeof(MyRecMain_Address), FldID_Main.Address_PhoneOffice),
                (typeof(MyRecMain_Person), FldID_Main.Person_PhoneOffice),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_PhoneOffice)
            ),
            Add(PlaceHolder.A_Fax,
                (typeof(MyCont_AddressOrd), ContID.Addr_Fax),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Fax),
                (typeof(MyRecMain_Address), FldID_Main.Address_Fax),
                (typeof(MyRecMain_Person), FldID_Main.Person_Fax),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Fax)
            ),
            Add(PlaceHolder.A_Email,
                (typeof(MyCont_AddressOrd), ContID.Addr_Email),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Email),
                (typeof(MyRecMain_Address), FldID_Main.Address_Email),
                (typeof(MyRecMain_Person), FldID_Main.Person_Email),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Email)
            ),
            Add(PlaceHolder.A_Title,
                (typeof(MyCont_AddressOrd), ContID.Addr_Title),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Title),
                (typeof(MyRecMain_Address), FldID_Main.Address_Title),
                (typeof(MyRecMain_Person), FldID_Main.Person_Title),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Title)
            ),
            Add(PlaceHolder.A_Salut,
                (typeof(MyCont_AddressOrd), ContID.Addr_Salutation),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Salutation),
                (typeof(MyRecMain_Address), FldID_Main.Address_Salutation),
                (typeof(MyRecMain_Person), FldID_Main.Person_Salutation),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Salutation)
            ),
            Add(PlaceHolder.A_Web,
                (typeof(MyCont_AddressOrd), ContID.Addr_WebAddress),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_WebAddress),
                (typeof(MyRecMain_Address), FldID_Main.Address_WebAddress),
                (typeof(MyRecMain_Person), FldID_Main.Person_WebAddress),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_WebAddress)
            ),
            Add(PlaceHolder.A_Country,
                (typeof(MyCont_AddressOrd), ContID.Addr_Country),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Country),
                (typeof(MyRecMain_Address), FldID_Main.Address_Country),
                (typeof(MyRecMain_Person), FldID_Main.Person_Country),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Country)
            ),
            Add(PlaceHolder.A_Abrev,
                (typeof(MyCont_AddressOrd), ContID.Addr_Abreviation),
                (typeof(MyRecAppData_Address), FldID_AppData.Address_Abreviation),
                (typeof(MyRecMain_Address), FldID_Main.Address_Abreviation),
                (typeof(MyRecMain_Person), FldID_Main.Person_Abreviation),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Abreviation)
            ),
            Add(PlaceHolder.A_Deposit,
                (typeof(MyRecMain_Person), FldID_Main.Person_Deposit),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Deposit)
            ),
            Add(PlaceHolder.A_BalRest,
                (typeof(MyRecMain_Person), FldID_Main.Person_BalanceRest),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_BalanceRest)
            ),
            Add(PlaceHolder.A_PhoneH,
                (typeof(MyRecMain_Person), FldID_Main.Person_PhoneHome),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_PhoneHome)
            ),
            Add(PlaceHolder.A_Depart,
                (typeof(MyRecMain_Person), FldID_Main.Person_Department),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Department)
            ),
            Add(PlaceHolder.A_Func,
                (typeof(MyRecMain_Person), FldID_Main.Person_Function),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Function)
            ),
            Add(PlaceHolder.A_StaffNo,
                (typeof(MyRecMain_Person), FldID_Main.Person_StaffNumber),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_StaffNumber)
            ),
            Add(PlaceHolder.A_UDef1,
                (typeof(MyRecMain_Person), FldID_Main.Person_UserDef1),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_UserDef1)
            ),
            Add(PlaceHolder.A_UDef2,
                (typeof(MyRecMain_Person), FldID_Main.Person_UserDef2),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_UserDef2)
            ),
            Add(PlaceHolder.A_UDef3,
                (typeof(MyRecMain_Person), FldID_Main.Person_UserDef3),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_UserDef3)
            ),
            Add(PlaceHolder.A_UDef4,
                (typeof(MyRecMain_Person), FldID_Main.Person_UserDef4),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_UserDef4)
            ),
            Add(PlaceHolder.A_UDef5,
                (typeof(MyRecMain_Person), FldID_Main.Person_UserDef5),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_UserDef5)
            ),
            Add(PlaceHolder.A_RDate,
                (typeof(MyRecMain_Person), FldID_Main.Person_ReminderDate)
            ),
            Add(PlaceHolder.A_Bal,
                (typeof(MyRecMain_Person), FldID_Main.Person_Balance),
                (typeof(MyRecMain_JourKey), FldID_Main.JourKey_Person_Balance)
            ),
            Add(PlaceHolder.A_KQty,
                (typeof(MyRecMain_Person), FldID_Main.Person_KeyQuantity)
            )
        })
        {
            // Registers every table built above under the address class. The tables are built
            // first, inside the array, and only then added to dict.
            Add(PlaceHolderClass.AddressFld, x);
        }

        // Each row pairs a field placeholder (FL_) with its name counterpart (FNL_) and the
        // lock-system field both of them read. Some IDs end in _Virt; they are stored like any
        // other field ID.
        foreach ((PlaceHolder ph1, PlaceHolder ph2, FldID_Main id) in new (PlaceHolder, PlaceHolder, FldID_Main)[]
                {
                   (PlaceHolder.FL_Numb, PlaceHolder.FNL_Numb,FldID_Main.LockSys_Number),
                   (PlaceHolder.FL_SysType, PlaceHolder.FNL_SysType, FldID_Main.LockSys_Info_SysType_Virt),
                    (PlaceHolder.FL_PlanningType, PlaceHolder.FNL_PlanningType, FldID_Main.LockSys_Info_PlanningType_Virt),
                    (PlaceHolder.FL_Location, PlaceHolder.FNL_Location, FldID_Main.LockSys_Info_Location_Virt),

                    (PlaceHolder.FL_ObjectCategory, PlaceHolder.FNL_ObjectCategory, FldID_Main.LockSys_ObjectCategory),
                    (PlaceHolder.FL_SysDesc, PlaceHolder.FNL_SysDesc , FldID_Main.LockSys_SystemDesc),
                    (PlaceHolder.FL_Style,  PlaceHolder.FNL_Style , FldID_Main.LockSys_Style),
                    (PlaceHolder.FL_Code, PlaceHolder.FNL_Code , FldID_Main.LockSys_SystemCode),
                    (PlaceHolder.FL_ODate, PlaceHolder.FNL_ODate , FldID_Main.LockSys_FirstOrderDate),
                    (PlaceHolder.FL_ONumber, PlaceHolder.FNL_ONumber , FldID_Main.LockSys_ObjNumber),
                    (PlaceHolder.FL_OName1, PlaceHolder.FNL_OName1 , FldID_Main.LockSys_ObjName1),
                    (PlaceHolder.FL_OName2, PlaceHolder.FNL_OName2 , FldID_Main.LockSys_ObjName2),
                    (PlaceHolder.FL_OAddr1, PlaceHolder.FNL_OAddr1 , FldID_Main.LockSys_ObjAddr1),
                    (PlaceHolder.FL_OAddr2, PlaceHolder.FNL_OAddr2 , FldID_Main.LockSys_ObjAddr2),
                    (PlaceHolder.FL_OZIP, PlaceHolder.FNL_OZIP , FldID_Main.LockSys_ObjPostCode),
                    (PlaceHolder.FL_OPlace, PlaceHolder.FNL_OPlace , FldID_Main.LockSys_ObjPlace),
                    (PlaceHolder.FL_OCountry, PlaceHolder.FNL_OCountry , FldID_Main.LockSys_ObjCountry),

                    (PlaceHolder.FL_Code1, PlaceHolder.FNL_Code1, FldID_Main.LockSys_Code1),
                    (PlaceHolder.FL_Code2, PlaceHolder.FNL_Code2, FldID_Main.LockSys_Code2),
                    (PlaceHolder.FL_Code3, PlaceHolder.FNL_Code3, FldID_Main.LockSys_Code3),
                    (PlaceHolder.FL_Code4, PlaceHolder.FNL_Code4, FldID_Main.LockSys_Code4),
                    (PlaceHolder.FL_Code5, PlaceHolder.FNL_Code5, FldID_Main.LockSys_Code5),
                    (PlaceHolder.FL_SecCard, PlaceHolder.FNL_SecCard, FldID_Main.LockSys_SecurityCard),

                    (PlaceHolder.FL_UDef1,  PlaceHolder.FNL_UDef1, FldID_Main.LockSys_UserDef1),
                    (PlaceHolder.FL_UDef2,  PlaceHolder.FNL_UDef2, FldID_Main.LockSys_UserDef2),
                    (PlaceHolder.FL_UDef3,  PlaceHolder.FNL_UDef3, FldID_Main.LockSys_UserDef3),
                    (PlaceHolder.FL_UDef4,  PlaceHolder.FNL_UDef4, FldID_Main.LockSys_UserDef4),
                    (PlaceHolder.FL_UDef5,  PlaceHolder.FNL_UDef5, FldID_Main.LockSys_UserDef5)
                }
        )
        {
            // The target-typed new() creates a type-to-ID table whose only key is
            // MyRecMain_LockSys. FL_ placeholders go to Fld_L and FNL_ placeholders go to
            // Fld_L_Name.
            Add(PlaceHolderClass.Fld_L, PlaceHolderClass.Fld_L_Name, (ph1, ph2, new() { { typeof(MyRecMain_LockSys), id } }));
        }

    }

    /// <summary>
    /// Resolves a placeholder to a main-record field. The class picks the record type: address
    /// placeholders read the person record, and both lock classes read the lock-system record.
    /// General and TblTitle placeholders, unregistered placeholders and those without an entry for
    /// that type give null. For example, A_Phone resolves to Person_PhoneOffice; its control and
    /// app-data IDs are ignored here.
    /// </summary>
    public static MyFldMain TryGetFldMain(PlaceHolder ph)
    {
        if (dict.TryGetValue(ph, out var ids))
        {
            Type tp = null;
            switch (ids.Item1)
            {
                case PlaceHolderClass.AddressFld:
                    tp = typeof(MyRecMain_Person);
                    break;
                case PlaceHolderClass.Fld_L:
                case PlaceHolderClass.Fld_L_Name:
                    tp = typeof(MyRecMain_LockSys);
                    break;
            }

            // The cast to FldID_Main holds because the constructor stores only FldID_Main values
            // under MyRecMain_Person and MyRecMain_LockSys.
            if (tp != null && ids.Item2.TryGetValue(tp, out var i))
                return MyFldMain.Get((FldID_Main)i);
        }

        return null;
    }

    /// <summary>
    /// Produces the display text of a placeholder. General and table-title placeholders give a
    /// localized label for the culture. Field placeholders give the text of the main field they
    /// resolve to, passing useTmp through and false as the last argument. Anything that cannot be
    /// resolved gives "?".
    /// </summary>
    public static string GetText(PlaceHolder ph, MyCult cult, bool useTmp)
    {
        if (dict.TryGetValue(ph, out var ids))
        {
            switch (ids.Item1)
            {
                case PlaceHolderClass.General:
                case PlaceHolderClass.TblTitle:
                    // Picks the localized string ID per placeholder; a General or TblTitle
                    // placeholder without a case here leaves e null and falls through to "?".
                    Enum e = null;
                    switch (ph)
                    {
                        case PlaceHolder.Page:
                            e = StrID.PlaceHolder_Page;
                            break;
                        case PlaceHolder.PageTot:
                            e = StrID.PlaceHolder_PageTot;
                            break;
                        case PlaceHolder.Date:
                            e = StrID.PlaceHolder_CurrentDate;
                            break;
                        case PlaceHolder.Time:
                            e = StrID.PlaceHolder_CurrentTime;
                            break;
                        case PlaceHolder.T_TotCnt:
                            e = StrID.PlaceHolder_TotCount;
                            break;
                    }
                    if (e != null)
                        return MyCult.GetStr_Obj(e, cult);
                    break;
                case PlaceHolderClass.AddressFld:
                case PlaceHolderClass.Fld_L:
                case PlaceHolderClass.Fld_L_Name:
                    // Picks the record type in the same way as TryGetFldMain. Example: FNL_Code is
                    // in Fld_L_Name, which maps to MyRecMain_LockSys, which gives
                    // LockSys_SystemCode; FL_Code gives the same field.
                    Type tp = null;
                    switch (ids.Item1)
                    {
                        case PlaceHolderClass.AddressFld:
                            tp = typeof(MyRecMain_Person);
                            break;
                        case PlaceHolderClass.Fld_L:
                        case PlaceHolderClass.Fld_L_Name:
                            tp = typeof(MyRecMain_LockSys);
                            break;

                    }

                    if (tp != null && ids.Item2.TryGetValue(tp, out var i))
                        return MyFldMain.Get((FldID_Main)i).GetText(cult, useTmp,false);
                    break;
            }
        }

        return "?";
    }

    /// <summary>
    /// Wraps the enum name in guillemets, so PlaceHolder.Page becomes "«Page»".
    /// </summary>
    public static string PlaceHolder2Str(PlaceHolder ph) => "«" + ph.ToString() + "»";

    /// <summary>
    /// Builds the same guillemet markers as PlaceHolder2Str, written with RTF hex escapes so the
    /// text can be placed directly in RTF content.
    /// </summary>
    public static string PlaceHolder2RtfStr(PlaceHolder ph) => @"\'ab" + ph.ToString() + @"\'bb";

    /// <summary>
    /// Returns Unknown for a placeholder that the constructor did not register. GetGridRowList
    /// relies on this to drop such placeholders.
    /// </summary>
    public static PlaceHolderClass GetClass(PlaceHolder ph)
    {
        if (dict.TryGetValue(ph,out var x))
            return x.Item1;

        return PlaceHolderClass.Unknown;
    }

    /// <summary>
    /// Maps each registered class to its localized caption in the current culture. For Unknown no
    /// case matches and e stays null.
    /// </summary>
    public static string GetClassText(PlaceHolderClass phc)
    {
        Enum e = null;
        switch (phc)
        {
            case PlaceHolderClass.General:
                e = StrID.General;
                break;
            case PlaceHolderClass.TblTitle:
                e = StrID.PlaceHolderClass_TblTitle;
                break;
            case PlaceHolderClass.AddressFld:
                e = StrID.PlaceHolderClass_AddressFld;
                break;
            case PlaceHolderClass.Fld_L_Name:
                e = StrID.PlaceHolderClass_Fld_L_Name;
                break;
            case PlaceHolderClass.Fld_L:
                e = StrID.PlaceHolderClass_Fld_L;
                break;
        }
        return MyCult.GetStr_Obj(e);
    }

    /// <summary>
    /// Looks up the ID that type T1 holds for the placeholder and returns it as T2. The cast goes
    /// through object because a generic type parameter cannot be cast from Enum directly. Example:
    /// TryGetID&lt;MyCont_AddressOrd, ContID&gt;(PlaceHolder.A_Fax, out id) sets id to
    /// ContID.Addr_Fax and returns true. For lock-system placeholders and T1 = MyCont_AddressOrd it
    /// returns false and sets id to default(T2).
    /// </summary>
    public static bool TryGetID<T1,T2>(PlaceHolder ph, out T2 id)
    {
        if (dict.TryGetValue(ph, out var ids) && ids.Item2.TryGetValue(typeof(T1),out var v))
        {
            id = (T2) (object)v;
            return true;
        }
        id = default(T2);
        return false;
    }

    /// <summary>
    /// Lists every placeholder whose table has an entry for type T. With T = MyRecMain_LockSys this
    /// gives both the FL_ and FNL_ members of every pair; with MyCont_AddressOrd it leaves out
    /// deposit, balance and the other person-only fields.
    /// </summary>
    public static MyList<PlaceHolder> GetPlaceHolder<T>()
    {
        Type tp = typeof(T);
        return new (dict.Where(pair => pair.Value.Item2.ContainsKey(tp)).Select(x => x.Key));
    }

    /// <summary>
    /// Chooses which placeholder classes a document object may offer. A table object gets only
    /// TblTitle. Any other object gets General, plus AddressFld if it is an address, plus both lock
    /// classes if the document is MatrixOrStruct. So an address object in a MatrixOrStruct document
    /// gets four classes.
    /// </summary>
    public static MyList<MyGridRowBase> GetGridRowList(DocuClassType docuClass, DocuObjType docuObjType)
    {
        MyHashSet<PlaceHolderClass> hashClass = new ();

        if (docuObjType == DocuObjType.Table)
            hashClass.Add(PlaceHolderClass.TblTitle);
        else
        {
            hashClass.Add(PlaceHolderClass.General);
            if (docuObjType == DocuObjType.Address)
                hashClass.Add(PlaceHolderClass.AddressFld);

            if (docuClass == DocuClassType.MatrixOrStruct)
                hashClass.AddRange(PlaceHolderClass.Fld_L, PlaceHolderClass.Fld_L_Name);
        }

        // Checks each PlaceHolder value from MyTools.GetEnumValues against the chosen classes
        // through GetClass. Unregistered values have the class Unknown, which is never in the set,
        // so they never become rows.
        return new(MyTools.GetEnumValues<PlaceHolder>(PlaceHolder.Unknown).Where(x => hashClass.Contains(GetClass(x))).Select(x => (MyGridRow_PlaceHolder)new MyGridRow_PlaceHolder(x)));
    }

    /// <summary>
    /// If an address object is given and the placeholder is an address field, the text comes from
    /// that object. Otherwise, and also when addr is null, it falls back to GetText with useTmp
    /// false, so an address placeholder then reads the person field.
    /// </summary>
    public static string FormatAddress(PlaceHolder ph, IMyAddress addr, MyCult Cult)
    {
        if (addr != null && GetClass(ph) == PlaceHolderClass.AddressFld)
            return addr.GetPlaceHolderText(ph);
        else
            return GetText(ph, Cult, false);
    }
  

}
