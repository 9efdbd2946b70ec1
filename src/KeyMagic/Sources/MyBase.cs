/*
 * Holds fixed text constants: category names and property display names that other code can refer
 * to instead of repeating the literal strings.
 */
namespace KeyMagic.Sources
{
    public static class MyBase
    {
        #region Categories

        /// <summary>
        /// These are compile-time constants, so changing one requires rebuilding every assembly
        /// that uses it.
        /// </summary>
        public const string Cat_Main = "Main";
        public const string Cat_Used = "Used";
        public const string Cat_SoftwareInternal = "Software internal";

        #endregion

        #region Property names

        public const string PName_TempName = "Template name";
        public const string PName_Desc = "Description";
        public const string PName_Printer = "Printer";
        public const string PName_Culture = "Language";
        public const string PName_Copies = "Copies";
        public const string PName_Landscape = "Landscape";
        public const string PName_Margins = "Margins";
        public const string PName_DocObjs = "Document objects";

        #endregion
    }
}
