/*
 * Creates an SSH.NET SftpClient from host, user name and password; construction does not connect.
 */
using Renci.SshNet;

namespace KeyMagic.Sources
{
    public partial class MyClient_SFTP
    {
        private SftpClient client;

        public MyClient_SFTP(string Host, string UserName, string Password)
        {
            client = new SftpClient(Host, UserName, Password);
        }
    }
}
