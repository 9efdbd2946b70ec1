/*
 * Reads a file's access control list, adds an allow rule granting full control to the well-known
 * Everyone (World) SID, and writes the list back.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CommonClasses
{
    public static class MyFile
    {
        public static void SetFullControlToEveryBody(string FileName)
        {
            FileSecurity Security = File.GetAccessControl(FileName);
            Security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
            File.SetAccessControl(FileName, Security);
        }
    }
}
