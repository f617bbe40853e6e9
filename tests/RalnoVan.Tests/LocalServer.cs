using System;
using System.Net;
using System.Text;
using System.Threading;

namespace RalnoVan.Tests
{
    /// <summary>
    /// Answers every request on a free local port with one document.
    /// </summary>
    static class LocalServer
    {
        public static IDisposable Start(string document, out string url)
        {
            var listener = new HttpListener();
            int port = new Random().Next(20000, 40000);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(document);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            // Any path under the prefix gets the same answer, so "/document" is only a path for
            // callers to use.
            url = "http://127.0.0.1:" + port + "/document";
            return listener;
        }
    }
}
