// Stand-in for the ZenreNia licence server, which cannot be had: a small HTTP server on 127.0.0.1 that answers
// every activation ({"code":"invalid_key"}) and every renewal ({"code":"activation_revoked"}) with a refusal in
// LicenseClient's format. It signs nothing and never activates.
// Start: mcs stubs/LicenseServer.cs -out:LicenseServer.exe && mono LicenseServer.exe [port, 47900]
// and point the program at it: ZENRENIA_LICENSE_URL=http://127.0.0.1:47900/
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    public static class LicenseServer
    {
        public static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "47900") + "/";
            Start(prefix);
            Console.WriteLine("Licence server stand-in (refuses everything) on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string code = context.Request.Url.AbsolutePath.EndsWith("/renew") ? "activation_revoked" : "invalid_key";
                byte[] body = Encoding.UTF8.GetBytes("{\"code\":\"" + code + "\"}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
