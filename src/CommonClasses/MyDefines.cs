/*
 * Holds program-wide constants and switches: symbol characters for display, the two program names
 * and the active variant that picks between them, some feature flags, and a parser for
 * license-order file names made of a timestamp, an underscore and a GUID, with a text extension.
 */
using System;
using System.Globalization;
using System.IO;

namespace CommonClasses
{
    public static class MyDefines
    {
        public const int INVALID_REC_ID = 0;
        public const char Char_Bullet = '•';
        public const char Char_TriangularBullet = '‣';
        public const char Char_Dot = '╸';
        public const char Char_Hourglass = '⧗';
        public const char Char_OK = '✔';
        public const char Char_ExclamationMark = '!';
        public const char Char_Cancel = '✘';
        public const char Char_Newline = '\n';
        public const char Char_Average = 'Ø';
        public const char Char_Infinit = '∞';
        public const char Char_Delta = 'Δ';
        public const string ProgNameKeyMag = "KeyMagic pro";
        public const string ProgNameKeyNav = "Key Navigator";

        /// <summary>
        /// A mutable static that ProgVarOff and ProgName read on every access, so changing it at
        /// run time changes both results at once.
        /// </summary>
        public static ProgVariant m_ProgVariant = ProgVariant.KeyMag;
        public static int ProgVarOff => (int) m_ProgVariant;
        public static string ProgName => Name_Prog(m_ProgVariant);
        public static string Name_Prog(ProgVariant ProgVar)
        {
            switch (ProgVar)
            {
                case ProgVariant.KeyNav:
                    return ProgNameKeyNav;
                case ProgVariant.KeyMag:
                    return ProgNameKeyMag;
            }
            return "?";
        }
        /// <summary>
        /// Returns the name of the other variant: KeyNav gives the KeyMag name and KeyMag gives the
        /// KeyNav name. Any other value gives "?".
        /// </summary>
        public static string Name_ProgOther(ProgVariant ProgVar)
        {
            switch (ProgVar)
            {
                case ProgVariant.KeyNav:
                    return ProgNameKeyMag;
                case ProgVariant.KeyMag:
                    return ProgNameKeyNav;
            }
            return "?";
        }

        public static string SymelorWebPortal = "https://partner-portal.example/login";
        public static bool IsNewLook = true;
        public static bool AddNewSysK40_K41_K42 = false;

        /// <summary>
        /// The extension must equal one of the two MyPath text extensions (ordinal ==). The name
        /// must split into exactly two underscore parts, a timestamp in invariant culture and then
        /// a GUID. If only the GUID part fails, dt keeps the parsed time.
        /// </summary>
        public static bool TryParseLicenseOrderFileName(string fileName, out DateTime dt, out Guid g)
        {
            dt = DateTime.MinValue;
            g = Guid.Empty;

            var ext = Path.GetExtension(fileName);
            if (ext == null || (ext != MyPath.DotExtTxt && ext != MyPath.DotExtTxtdone)) return false;

            var parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            if (parts.Length != 2) return false;

            if (!DateTime.TryParseExact(parts[0], "yyyy.MM.dd-HH.mm.ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return false;
            if (!Guid.TryParse(parts[1], out g)) return false;

            return true;
        }
    }
}
