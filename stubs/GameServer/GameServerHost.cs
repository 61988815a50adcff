// Stand-in for the game's server: the HTTP side (System.Net.HttpListener on 127.0.0.1).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Answers POST /&lt;Service&gt;/&lt;method&gt; with {"status":"success","data":{...}} or
    /// {"status":"fail","message":"..."}. Usable in-process: new GameServerHost(port).Start() ... Stop().
    /// </summary>
    public class GameServerHost
    {
        public readonly int Port;
        public readonly PlayerState State = new PlayerState();
        readonly Routes routes;
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        Thread thread;

        public GameServerHost(int port)
        {
            Port = port;
            routes = new Routes(State);
            listener.Prefixes.Add(Url);
        }

        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>A loopback port that is free right now.</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread?.Join(2000);
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Serve(ctx); }
                catch (Exception e) { Console.Error.WriteLine("GameServer: " + e.Message); }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string route = ctx.Request.Url.AbsolutePath.Trim('/');
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            string reply = Answer(ctx.Request.HttpMethod, route, body);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>The reply text for one call (also callable without HTTP).</summary>
        public string Answer(string method, string route, string body)
        {
            object result;
            lock (gate)
            {
                try
                {
                    if (method != "POST") throw new GameFail("use POST");
                    if (!routes.Table.TryGetValue(route, out Func<JsonData, object> handler)) throw new GameFail("unknown route " + route);
                    JsonData param = string.IsNullOrWhiteSpace(body) ? null : JsonMapper.ToObject(body);
                    State.Refresh();
                    result = Json.D("status", "success", "data", handler(param));
                }
                catch (GameFail e) { result = Json.D("status", "fail", "message", e.Message); }
                catch (Exception e) { result = Json.D("status", "fail", "message", "bad request: " + e.Message); }
            }
            return JsonMapper.ToJson(result);
        }
    }
}
