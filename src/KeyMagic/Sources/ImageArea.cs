/*
 * Declares the kinds of image area and the menu button states; in both, Unknown is 0 and thus the
 * default.
 */
namespace KeyMagic.Sources
{
    public enum ImageAreaType
    {
        Unknown = 0,

        Fix_Node_Left,
        Fix_Node_Top,
        Fix_Item_Right,
        Var_Node,
    }

    public enum ImageMenuBtnState
    {
        Unknown = 0,

        Normal,
        Hover,
    }
}
