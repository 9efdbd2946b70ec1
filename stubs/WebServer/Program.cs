// Stand-in for the vendor's download, licence and upload server (the HTTPS host that MyPath names Host_Https):
// serves a folder of this machine on the loopback address. GET returns a file, PUT and POST store the request body
// as a file (licence orders). The folder stands for the server's /htdocs; the program is pointed at it by the line
// HOSTHTTPS=http://127.0.0.1:<port> in Config.txt beside the program.
// Usage: mono WebServer.exe [folder] [port]     (defaults: ./data, 8090)
using System;
using System.IO;
using System.Net;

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
