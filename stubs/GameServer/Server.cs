// Stands in for the game's server: an HTTP server on 127.0.0.1 that answers every URL of the client's Param classes from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Monsum.GameServer
{
    public sealed partial class GameServer
    {
        /// <summary>An answer other than 200: its status and the message the client shows.</summary>
        sealed class ApiException : Exception
        {
            public readonly int Status;
            public readonly string Code;

            public ApiException(int status, string code, string message) : base(message)
            {
                this.Status = status;
                this.Code = code;
            }
        }

        sealed class Request
        {
            public string Method, Path, Host;
            public JObject Body;
            public UserState User;
            public Match Match;
        }

        // A 1x1 transparent PNG, the answer to every image URL of the seed.
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        readonly HttpListener listener = new HttpListener();
        readonly PhotonRelay relay = new PhotonRelay();
        readonly object gate = new object();
        readonly List<KeyValuePair<Regex, Func<Request, JObject>>> routes = new List<KeyValuePair<Regex, Func<Request, JObject>>>();
        readonly Dictionary<int, JObject> preparations = new Dictionary<int, JObject>();
        Thread thread;
        int nextPreparationId = 1;

        /// <summary>The seed the answers are built from.</summary>
        public Seed Seed { get; private set; }

        public int Port { get; private set; }

        /// <summary>Every registered user.</summary>
        public List<UserState> Users { get; private set; }

        /// <summary>The user of the last request that named one (by X-Uid, registration or login).</summary>
        public UserState User { get; private set; }

        /// <summary>Each request answered, as "METHOD /path status".</summary>
        public List<string> Requests { get; private set; }

        GameServer(int port, Seed seed)
        {
            this.Port = port;
            this.Seed = seed;
            this.Users = new List<UserState>();
            this.Requests = new List<string>();
            this.MapRoutes();
        }

        /// <summary>
        /// Loads the seed (default: seed.json beside the program, else stubs/GameServer/seed.json from the working folder or src/)
        /// and starts listening on 127.0.0.1:<paramref name="port"/> (0: a free port, see <see cref="Port"/>).
        /// </summary>
        public static GameServer Start(int port, string seedPath = null)
        {
            var assembly = Assembly.GetExecutingAssembly();
            seedPath = seedPath ?? new[]
            {
                Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath), Path.GetDirectoryName(assembly.Location),
                AppDomain.CurrentDomain.BaseDirectory, "stubs/GameServer", "../stubs/GameServer",
            }.Select(x => Path.Combine(x, "seed.json")).FirstOrDefault(File.Exists);
            if (seedPath == null)
            {
                throw new FileNotFoundException("No seed.json found; pass its path.");
            }
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new GameServer(port, Seed.Load(seedPath));
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Prefixes.Add("http://localhost:" + port + "/");
            server.listener.Start();
            server.thread = new Thread(server.Serve) { IsBackground = true, Name = "GameServer" };
            server.thread.Start();
            return server;
        }

        public void Stop()
        {
            if (this.listener.IsListening)
            {
                this.listener.Stop();
                this.listener.Close();
            }
            this.thread.Join(2000);
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                if (context.Request.Url.AbsolutePath.StartsWith("/photon/"))
                {
                    new Thread(() => this.relay.Answer(context)) { IsBackground = true }.Start(); // a poll waits for events
                    continue;
                }
                try
                {
                    this.Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }

        void Map(string method, string path, Func<Request, JObject> handler)
        {
            var pattern = "^" + method + " " + Regex.Replace(Regex.Escape(path), @"\\\{(\w+)}", "(?<$1>[^/]+)") + "$";
            this.routes.Add(new KeyValuePair<Regex, Func<Request, JObject>>(new Regex(pattern), handler));
        }

        void Answer(HttpListenerContext context)
        {
            var http = context.Request;
            var method = (http.Headers["X-HTTP-Method-Override"] ?? http.HttpMethod).ToUpperInvariant();
            var path = http.Url.AbsolutePath;
            var response = context.Response;
            int status = 200;
            byte[] bytes;
            lock (this.gate)
            {
                if (method == "GET" && path.StartsWith("/images/"))
                {
                    response.ContentType = "image/png";
                    bytes = Png;
                }
                else if (method == "GET" && this.IsBundle(path))
                {
                    response.ContentType = "application/octet-stream";
                    bytes = new byte[0]; // a blank bundle
                }
                else
                {
                    JObject body;
                    try
                    {
                        string text;
                        using (var reader = new StreamReader(http.InputStream, Encoding.UTF8))
                        {
                            text = reader.ReadToEnd();
                        }
                        var request = new Request
                        {
                            Method = method,
                            Path = path,
                            Host = http.Headers["Host"] ?? ("127.0.0.1:" + this.Port),
                            Body = string.IsNullOrEmpty(text.Trim()) ? new JObject() : JObject.Parse(text),
                        };
                        var uid = http.Headers["X-Uid"];
                        request.User = string.IsNullOrEmpty(uid) ? null : this.Users.FirstOrDefault(x => x.uid == uid);
                        if (request.User != null)
                        {
                            this.User = request.User;
                        }
                        body = this.Route(request);
                        body = body.Replace("{server}", "http://" + request.Host);
                    }
                    catch (ApiException e)
                    {
                        status = e.Status;
                        body = Error(e.Code, e.Message);
                    }
                    catch (JsonException e)
                    {
                        status = 400;
                        body = Error("bad_request", "The request body is not JSON: " + e.Message);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        status = 500;
                        body = Error("server_error", e.Message);
                    }
                    response.ContentType = "application/json; charset=utf-8";
                    response.Headers["X-STATICDATA-HASH"] = this.Seed.static_data_hash;
                    response.Headers["X-NEEDS-APP-UPDATE"] = "false";
                    response.Headers["X-NEEDS-RESOURCE-UPDATE"] = "false";
                    response.Headers["X-GOODBYE-FLAG"] = "false";
                    if (this.User != null)
                    {
                        response.Headers["X-MISSION-REWARD-RECEIVABLE-COUNT"] = this.User.missions.Count(x => x.achieve_flag && !x.collected_flag).ToString();
                    }
                    bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                }
                this.Requests.Add(method + " " + path + " " + status);
            }
            response.StatusCode = status;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        JObject Route(Request request)
        {
            var key = request.Method + " " + request.Path;
            foreach (var route in this.routes)
            {
                request.Match = route.Key.Match(key);
                if (request.Match.Success)
                {
                    return WithBase(route.Value(request));
                }
            }
            throw new ApiException(404, "not_found", "No API at " + key + ".");
        }

        // ResponseBase's own fields: JsonUtility never leaves a nested object null.
        static JObject WithBase(JObject body)
        {
            if (body["goodbye_info"] == null)
            {
                body["goodbye_info"] = Obj("nickname", "", "search_number", 0, "charge_stone", 0);
            }
            if (body["error"] == null)
            {
                body["error"] = Obj("message", "", "code", "");
            }
            return body;
        }

        static JObject Error(string code, string message)
        {
            return WithBase(Obj("error", Obj("message", message, "code", code)));
        }

        // ---- JSON helpers ----

        /// <summary>An object from name/value pairs.</summary>
        static JObject Obj(params object[] pairs)
        {
            var o = new JObject();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                o[(string)pairs[i]] = J(pairs[i + 1]);
            }
            return o;
        }

        static JToken J(object value)
        {
            var token = value as JToken;
            if (token != null)
            {
                return token.DeepClone();
            }
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        /// <summary>A copy of <paramref name="source"/> with only the fields <paramref name="names"/>.</summary>
        static JObject Pick(JObject source, params string[] names)
        {
            var o = new JObject();
            foreach (var name in names)
            {
                o[name] = J(source[name]);
            }
            return o;
        }

        /// <summary>A copy of <paramref name="source"/> without the fields <paramref name="names"/>.</summary>
        static JObject Without(JObject source, params string[] names)
        {
            var o = (JObject)source.DeepClone();
            foreach (var name in names)
            {
                o.Remove(name);
            }
            return o;
        }

        static ApiException BadRequest(string message)
        {
            return new ApiException(400, "bad_request", message);
        }

        static ApiException NotFound(string message)
        {
            return new ApiException(404, "not_found", message);
        }
    }

    static class JsonText
    {
        /// <summary>Replaces <paramref name="from"/> in every string of the tree.</summary>
        public static JObject Replace(this JObject body, string from, string to)
        {
            foreach (var value in body.Descendants().OfType<JValue>().Where(x => x.Type == JTokenType.String).ToList())
            {
                var text = (string)value.Value;
                if (text.Contains(from))
                {
                    value.Value = text.Replace(from, to);
                }
            }
            return body;
        }
    }
}
