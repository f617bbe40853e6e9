// Stand-in for the web servers RalnoVan talks to over plain HTTP (news page, version document;
// the registration form's address is HTTPS and is not served): a tiny HTTP/1.1 server bound to 127.0.0.1. It serves the files of its root folder
// (default: the www folder beside Server.csproj), answers a missing file with 404, and logs every
// POST body on one line to standard output and to posts.log in the root folder, answering "OK".
// It also acts as an HTTP proxy target: a request line carrying an absolute URL
// (http_proxy=http://127.0.0.1:8765) is served the same way from the URL's path. Mono's
// HttpListener rejects such requests ("Invalid host"), hence the raw TcpListener.
// Start:  mono stubs/server/bin/Debug/net48/StubServer.exe 8765 [--root DIR]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StubServer
{
    public static class Program
    {
        private static readonly object LogLock = new object();
        private static string _root;

        public static int Main(string[] args)
        {
            int port = 8765;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--root" && i + 1 < args.Length)
                {
                    _root = Path.GetFullPath(args[++i]);
                }
                else if (!int.TryParse(args[i], NumberStyles.None, CultureInfo.InvariantCulture, out port))
                {
                    Console.Error.WriteLine("usage: StubServer.exe [port] [--root DIR]");
                    return 2;
                }
            }
            _root = _root ?? FindDefaultRoot();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("StubServer listening on http://127.0.0.1:{0}/ serving {1}", port, _root);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Handle(client));
            }
        }

        private static string FindDefaultRoot()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
                {
                    return Path.Combine(dir.FullName, "www");
                }
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www");
        }

        private static void Handle(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    client.ReceiveTimeout = 10000;
                    string[] requestLine = ReadLine(stream).Split(' ');
                    if (requestLine.Length != 3)
                    {
                        Respond(stream, 400, "Bad Request", "text/plain", Encoding.ASCII.GetBytes("Bad Request"), true);
                        return;
                    }
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                        {
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        }
                    }
                    string method = requestLine[0].ToUpperInvariant();
                    string target = requestLine[1];
                    // A proxied request carries the absolute URL; only its path and query matter.
                    if (Uri.TryCreate(target, UriKind.Absolute, out Uri absolute) && absolute.Scheme.StartsWith("http"))
                    {
                        target = absolute.PathAndQuery;
                    }
                    if (method == "POST")
                    {
                        HandlePost(stream, target, headers);
                    }
                    else if (method == "GET" || method == "HEAD")
                    {
                        ServeFile(stream, target, method == "GET");
                    }
                    else
                    {
                        Respond(stream, 405, "Method Not Allowed", "text/plain", Encoding.ASCII.GetBytes("Method Not Allowed"), true);
                    }
                }
            }
            catch (Exception ex)
            {
                // A client that went away, timed out or sent garbage must not stop the server.
                Console.Error.WriteLine("StubServer: " + ex.Message);
            }
        }

        private static void HandlePost(NetworkStream stream, string target, Dictionary<string, string> headers)
        {
            if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
            }
            byte[] body;
            if (headers.TryGetValue("Transfer-Encoding", out string te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var all = new MemoryStream();
                while (true)
                {
                    int size = int.Parse(ReadLine(stream).Split(';')[0].Trim(), NumberStyles.HexNumber);
                    if (size == 0)
                    {
                        break;
                    }
                    byte[] chunk = ReadExactly(stream, size);
                    all.Write(chunk, 0, chunk.Length);
                    ReadLine(stream);
                }
                while (ReadLine(stream).Length > 0)
                {
                    // Trailer lines, if any.
                }
                body = all.ToArray();
            }
            else
            {
                headers.TryGetValue("Content-Length", out string length);
                body = ReadExactly(stream, length == null ? 0 : int.Parse(length, CultureInfo.InvariantCulture));
            }
            string text = Encoding.UTF8.GetString(body).Replace("\r", "\\r").Replace("\n", "\\n");
            string entry = "POST " + target + " " + text;
            lock (LogLock)
            {
                Console.WriteLine(entry);
                File.AppendAllText(Path.Combine(_root, "posts.log"), entry + "\n");
            }
            Respond(stream, 200, "OK", "text/plain", Encoding.ASCII.GetBytes("OK"), true);
        }

        private static void ServeFile(NetworkStream stream, string target, bool withBody)
        {
            int q = target.IndexOfAny(new[] { '?', '#' });
            string relative = Uri.UnescapeDataString(q >= 0 ? target.Substring(0, q) : target).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(_root, relative));
            bool inside = path.StartsWith(_root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (relative.Length == 0 || !inside || !File.Exists(path))
            {
                Respond(stream, 404, "Not Found", "text/plain", Encoding.ASCII.GetBytes("Not Found"), withBody);
                return;
            }
            string type;
            // Only .html, .htm and .txt get a text type; every other file is sent as
            // application/octet-stream.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".html":
                case ".htm":
                    type = "text/html; charset=utf-8";
                    break;
                case ".txt":
                    type = "text/plain; charset=utf-8";
                    break;
                default:
                    type = "application/octet-stream";
                    break;
            }
            Respond(stream, 200, "OK", type, File.ReadAllBytes(path), withBody);
        }

        private static void Respond(Stream stream, int code, string reason, string type, byte[] body, bool withBody)
        {
            // Every answer carries Connection: close, so each connection serves exactly one
            // request. HTTP/1.1 would otherwise keep the connection open for more.
            string head = string.Format(CultureInfo.InvariantCulture,
                "HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                code, reason, type, body.Length);
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            if (withBody)
            {
                stream.Write(body, 0, body.Length);
            }
            stream.Flush();
        }

        // Reads one line up to LF (CR dropped); request lines and headers are ASCII.
        private static string ReadLine(Stream stream)
        {
            var sb = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                {
                    throw new IOException("connection closed");
                }
                if (b != '\r')
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("connection closed");
                }
            }
            return buffer;
        }
    }
}
