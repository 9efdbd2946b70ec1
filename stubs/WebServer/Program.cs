// Stand-in for the vendor's download, licence and upload server (the HTTPS host that MyPath names Host_Https):
// serves a folder of this machine on the loopback address. GET returns a file, PUT and POST store the request body
// as a file (licence orders). The folder stands for the server's /htdocs; the program is pointed at it by the line
// HOSTHTTPS=http://127.0.0.1:<port> in Config.txt beside the program.
// Given a loopback address, it also stands for the vendor's mail server (the SMTP host that MyPath names Host_Smtp):
// SMTP with STARTTLS on port 587, as MyMail sends; each message is stored as a file in the folder's mail/. Its
// certificate (smtp.pfx, self-signed for localhost and 127.0.0.1; smtp.crt is its public part) is no real one: the
// sender has to trust it. The program is pointed at it by the line HOSTSMTP=<address> in Config.txt.
// Usage: mono WebServer.exe [folder] [port] [mail address]     (defaults: ./data, 8090, no mail)
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace WebServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
            int port = args.Length > 1 ? int.Parse(args[1]) : 8090;
            if (!Directory.Exists(root))
            {
                Console.Error.WriteLine("folder missing: " + root);
                return 1;
            }

            if (args.Length > 2)
            {
                TcpListener mail = new TcpListener(IPAddress.Parse(args[2]), 587);
                mail.Start();
                new Thread(() => ServeMail(root, mail)) { IsBackground = true }.Start();
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"serving {root} at http://127.0.0.1:{port}/");

            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(root, context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch
                    {
                    }
                }
            }
            return 0;
        }

        private static void Handle(string root, HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath}");

            if (!file.StartsWith(root + Path.DirectorySeparatorChar))
            {
                response.StatusCode = 403;
            }
            else if (request.HttpMethod == "GET" || request.HttpMethod == "HEAD")
            {
                if (File.Exists(file))
                {
                    byte[] data = File.ReadAllBytes(file);
                    response.ContentType = ContentType(file);
                    response.ContentLength64 = data.Length;
                    if (request.HttpMethod == "GET")
                    {
                        response.OutputStream.Write(data, 0, data.Length);
                    }
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            else if (request.HttpMethod == "PUT" || request.HttpMethod == "POST")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (FileStream fs = new FileStream(file, FileMode.Create))
                {
                    request.InputStream.CopyTo(fs);
                }
                response.StatusCode = 201;
            }
            else
            {
                response.StatusCode = 405;
            }
            response.Close();
        }

        private static void ServeMail(string root, TcpListener listener)
        {
            X509Certificate2 certificate;
            using (Stream s = typeof(Program).Assembly.GetManifestResourceStream("WebServer.smtp.pfx"))
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                certificate = new X509Certificate2(ms.ToArray(), string.Empty);
            }
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    try
                    {
                        using (client)
                        {
                            Mail(root, client.GetStream(), certificate);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex.Message);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        private static void Mail(string root, Stream stream, X509Certificate2 certificate)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            bool secure = false;
            writer.WriteLine("220 localhost ESMTP stand-in");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                switch (words[0].ToUpperInvariant())
                {
                    case "EHLO":
                        writer.WriteLine("250-localhost");
                        writer.WriteLine(secure ? "250 AUTH LOGIN PLAIN" : "250 STARTTLS");
                        break;
                    case "STARTTLS":
                        writer.WriteLine("220 ready");
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                        reader = new StreamReader(ssl, Encoding.ASCII);
                        writer = new StreamWriter(ssl, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        secure = true;
                        break;
                    case "AUTH":
                        // Any user and password pass. LOGIN asks for two lines and PLAIN for one,
                        // less the words given after the mechanism name. For example, "AUTH PLAIN
                        // token" has three words, so 1 - (3 - 2) = 0 prompts. The answers are read
                        // and dropped, and 235 follows, where a real mail server checks them.
                        int prompts = (words[1].ToUpperInvariant() == "LOGIN" ? 2 : 1) - (words.Length - 2);
                        for (int i = 0; i < prompts; i++)
                        {
                            writer.WriteLine("334 ");
                            reader.ReadLine();
                        }
                        writer.WriteLine("235 accepted");
                        break;
                    case "DATA":
                        writer.WriteLine("354 end with .");
                        StringBuilder message = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            message.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                        }
                        string file = Path.Combine(root, "mail", DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff") + ".eml");
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllText(file, message.ToString());
                        Console.WriteLine("MAIL " + file);
                        writer.WriteLine("250 stored");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 bye");
                        return;
                    default:
                        // Every other command gets 250 without any check, including MAIL FROM and
                        // RCPT TO and also commands that SMTP does not define, where a standard
                        // server answers an unknown command with 500.
                        writer.WriteLine("250 ok");
                        break;
                }
            }
        }

        private static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt":
                    return "text/plain; charset=utf-8";
                case ".zip":
                    return "application/zip";
                case ".pdf":
                    return "application/pdf";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
