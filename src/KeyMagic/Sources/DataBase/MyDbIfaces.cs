/*
 * Defines IMyContainer, which flattens itself into a tree under a parent ID, loads items by ID and
 * clones itself, and IMyAddress, an address with a GUID, description, logo and placeholder texts.
 */
using System;
using System.Drawing;
using System.Text;


namespace KeyMagic.Sources.DataBase {
  public interface IMyContainer {

    void ToFlatTree(StringBuilder FlatTree, int ParentID);

    void Item_Load(int ID, string s);

    T2 Container_Clone<T2>();
  }

  public interface IMyAddress {

    Guid AddrGuid { get; }
    string AddrDesc { get; set; }
    Image AddrLogo { get; set; }

    string GetPlaceHolderText(PlaceHolder ph);
    void SetPlaceHolderText(PlaceHolder ph, string s);

    void CpyFrom(IMyAddress addrFrom);
  }
}
