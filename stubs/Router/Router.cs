// Stand-in for the game's router server (not part of this project): on 127.0.0.1 and the port given
// (8090 when none), it answers client_api/GetAgentConfig.php with the agent config that the client
// applies, and prints every other request, the client's step reports, with its decoded query.
using System;
using System.Net;
using System.Text;

static class Router
{
    static void Main(string[] args)
    {
        string root = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8090") + "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        Console.WriteLine("router stand-in on " + root);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Uri url = context.Request.Url;
            string answer = "{\"code\":0}";
            if (url.AbsolutePath.EndsWith("/client_api/GetAgentConfig.php"))
            {
                answer = "{\"auditing\":0,\"gmUrl\":\"\",\"resStaticAddr\":\"" + root + "res\"}";
                Console.WriteLine("agent config asked");
            }
            else
            {
                Console.WriteLine("report " + url.AbsolutePath + " " + WebUtility.UrlDecode(url.Query));
            }
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
