/*
 * Declares the contracts that document objects, their culture handling, address references, fonts
 * and tables implement. Only members are declared here, so all behaviour lives in the implementing
 * classes.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    /// <summary>
    /// A document object adds four things to IMyContainer: a fixed type and class, a settable
    /// position and bounding rectangle, and CloneIt, which returns another IMyDocuObj.
    /// </summary>
    public interface IMyDocuObj : IMyContainer
    {
        DocuObjType p_Type
        { get; }
        DocuObjClass p_Class
        { get; }

        DocuObjPos p_Pos
        { get; set; }
        Rectangle p_Rect
        { get; set; }

        IMyDocuObj CloneIt();
    }

    public interface IMyDocuObjCult
    {
        void EnsureCulture(DocuType docuType);
    }

    public interface IMyDocuObjAddrRef
    {
        DocuObjAddrType p_AddrType
        {
            get;
            set;
        }

        Guid p_AddrObj_Guid
        {
            get;
            set;
        }

        /// <summary>
        /// The referenced address is exposed both as p_AddrObj_Guid and as this IMyAddress object,
        /// and each has its own setter.
        /// </summary>
        IMyAddress p_AddrObj
        {
            get;
            set;
        }
    }

    public interface IMyDocuFont
    {
        string p_Font
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Declares its own p_Type of type DocuObjTblType. A class that also implements IMyDocuObj must
    /// implement one of the two p_Type members explicitly, because their types differ.
    /// </summary>
    public interface IMyDocuTbl : IMyDocuFont
    {
        bool p_Active
        {
            get;
            set;
        }

        MyDictionary<MyCult, string> p_Dict_Title
        {
            get;
        }

        DocuObjTblType p_Type
        {
            get;
        }

        int p_LinesPerRow
        {
            get;
            set;
        }

        MyList<MyFldMain> p_List_Fld
        {
            get;
        }

        ArtInfoStrFormat p_ArtForm
        {
            get;
            set;
        }
    }
}
