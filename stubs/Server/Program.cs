// Stand-in for the game's server: answers the clock (api/main/timestamp), the version
// (api/main/getVersion) and the gold packs on sale (api/main/getGoldPacks) in the form the game
// parses, and takes the statistics events (api/main/statistic). Listens on 127.0.0.1, port
// GAME_SERVER_PORT (default 5080); the version is GAME_SERVER_VERSION (default 0, so never newer
// than the game's VersionCode).
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        HttpListener listener = new HttpListener();
        int version;
        int statistics;

        // The packs' ids are the store's products; price and currency are the server's own list price.
        const string GoldPacks = "{\"packs\":["
            + "{\"id\":\"gold100\",\"price\":\"0.99\",\"currency\":\"USD\",\"gold\":\"100\",\"bonus\":\"0\"},"
            + "{\"id\":\"gold500\",\"price\":\"3.99\",\"currency\":\"USD\",\"gold\":\"500\",\"bonus\":\"50\"},"
            + "{\"id\":\"gold1200\",\"price\":\"7.99\",\"currency\":\"USD\",\"gold\":\"1200\",\"bonus\":\"200\"}]}";

        public int StatisticsCount { get { return statistics; } }

        public Server(int port, int version)
        {
            this.version = version;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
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
                string answer = Answer(context.Request);
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        string Answer(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath)
            {
                case "/api/main/timestamp":
                    return "{\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}";
                case "/api/main/getVersion":
                    return "{\"version\":" + version + "}";
                case "/api/main/getGoldPacks":
                    return GoldPacks;
                case "/api/main/statistic":
                    int count = Interlocked.Increment(ref statistics);
                    Console.WriteLine("statistic #" + count + ": type=" + request.QueryString["type"] + " value=" + request.QueryString["value"] + " value2=" + request.QueryString["value2"]);
                    return "ok";
            }
            return null;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080");
            int version = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_VERSION") ?? "0");
            new Server(port, version).Start();
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
