/*
 * Holds an editable copy of an address's description, logo and placeholder texts, taken when the
 * object is built. Apply writes that copy back to the address. Which placeholders are copied
 * depends on the concrete address type.
 */
using System.Drawing;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrlSetAddrData
    {
        public MyCtrlSetAddrData(IMyAddress Address, bool ReadOnly)
        {
            this.Address    = Address;
            p_ReadOnly      = ReadOnly;
            p_Desc          = Address.AddrDesc;
            p_Logo          = Address.AddrLogo;
            p_Texts         = new MyDictionary<PlaceHolder, string>();
            foreach (PlaceHolder Ph in p_PlaceHolders)
                p_Texts[Ph] = Address.GetPlaceHolderText(Ph);
        }

        public IMyAddress Address { get; private set; }
        public bool p_ReadOnly { get; private set; }
        /// <summary>
        /// Apply writes nothing unless this is true, and nothing in this class sets it, so an
        /// editor must set it after changing the copy.
        /// </summary>
        public bool p_Modified { get; set; }
        public string p_Desc { get; set; }
        public Image p_Logo { get; set; }
        public MyDictionary<PlaceHolder, string> p_Texts { get; private set; }

        public MyList<PlaceHolder> p_PlaceHolders
        {
            // Worked out again on every access. A MyRecMain_Address uses its own placeholder set,
            // and any other address uses the MyRecAppData_Address set.
            get { return Address is MyRecMain_Address ? MyPlaceHolderInfo.GetPlaceHolder<MyRecMain_Address>() : MyPlaceHolderInfo.GetPlaceHolder<MyRecAppData_Address>(); }
        }

        public void Apply()
        {
            if (p_ReadOnly || !p_Modified) return;

            foreach (var Pair in p_Texts)
                Address.SetPlaceHolderText(Pair.Key, Pair.Value);
            Address.AddrDesc = p_Desc;
            Address.AddrLogo = p_Logo;
        }
    }
}
