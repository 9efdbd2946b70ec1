/*
 * Holds the primary text, secondary text and alignment for a message box. Null texts become empty
 * strings, so GetSecondaryLines can always split.
 */
using System;
using System.Drawing;
using CommonClasses;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_MsgBox
    {
        public MyDlgData_MsgBox(string Primary, string Secondary, ContentAlignment TextAlign)
        {
            p_Primary   = Primary ?? string.Empty;
            p_Secondary = Secondary ?? string.Empty;
            p_TextAlign = TextAlign;
        }

        public string           p_Primary   { get; private set; }
        public string           p_Secondary { get; private set; }
        public ContentAlignment p_TextAlign { get; private set; }

        public MyList<string> GetSecondaryLines()
        {
            MyList<string> Lines = new MyList<string>();
            // CRLF is changed to LF and trailing line breaks are dropped before splitting, so
            // "a\r\nb\r\n" gives "a" and "b". An empty secondary text gives one empty line.
            Lines.AddRange(p_Secondary.Replace("\r\n", "\n").TrimEnd('\n').Split('\n'));
            return Lines;
        }
    }
}
