// Stand-in of the loyalty REST service ("Tallavan"), written for the plug-in's tests and tries.
// An HttpListener on http://127.0.0.1:{port}/ that answers the calls the plug-in makes, from a
// state seeded by a JSON file. Tests start it in process:
//     using (var server = new LoyaltyServer(LoyaltyServer.DefaultSeedPath)) { server.Start(port); ... }
// and read its state through the accessors below (each returns copies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TallavanServer
{
    public sealed class LoyaltyServer : IDisposable
    {
        private readonly LoyaltyRules rules;
        private readonly List<RequestRecord> requests = new List<RequestRecord>();
        private HttpListener listener;
        private Thread acceptThread;
        private volatile bool running;

        private static readonly JsonSerializerSettings BodySettings = new JsonSerializerSettings
        {
            FloatParseHandling = FloatParseHandling.Decimal,
            DateParseHandling = DateParseHandling.DateTimeOffset,
        };

        /// <summary>seed.json beside this assembly (copied to the output of referencing projects).</summary>
        public static string DefaultSeedPath =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");

        /// <summary>Seeds from seed.json beside this assembly.</summary>
        public LoyaltyServer() : this(DefaultSeedPath)
        {
        }

        /// <summary>
        /// seed: the path of a seed file, or the seed JSON itself (text starting with '{').
        /// </summary>
        public LoyaltyServer(string seed)
        {
            if (string.IsNullOrWhiteSpace(seed)) throw new ArgumentNullException(nameof(seed));
            var json = seed.TrimStart().StartsWith("{", StringComparison.Ordinal) ? seed : File.ReadAllText(seed, Encoding.UTF8);
            rules = new LoyaltyRules(JsonConvert.DeserializeObject<SeedData>(json, BodySettings));
        }

        #region Start / Stop

        /// <summary>Port listened on; 0 before Start.</summary>
        public int Port { get; private set; }

        /// <summary>e.g. "http://127.0.0.1:18734/" (what the plug-in's EndPoint setting takes).</summary>
        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        public bool IsRunning => running;

        /// <summary>Written to for every call answered (one line); null: silent.</summary>
        public Action<string> Log { get; set; }

        /// <summary>
        /// Starts listening on 127.0.0.1:port; port 0 picks a free port. Returns the port.
        /// </summary>
        public int Start(int port = 0)
        {
            if (running) throw new InvalidOperationException("The server is already running.");
            if (port == 0) port = FreePort();

            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Port = port;
            running = true;

            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "TallavanServer" };
            acceptThread.Start();
            return port;
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            acceptThread?.Join(TimeSpan.FromSeconds(5));
            acceptThread = null;
        }

        public void Dispose() => Stop();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void AcceptLoop()
        {
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    if (!running || !listener.IsListening) break;
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        #endregion

        #region State for tests (copies)

        private T Read<T>(Func<LoyaltyRules, T> read)
        {
            lock (rules.Sync)
            {
                var value = read(rules);
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
            }
        }

        public string Username => Read(r => r.Data.Username);
        public string Password => Read(r => r.Data.Password);
        public decimal PointsPerCurrencyUnit => Read(r => r.Data.PointsPerCurrencyUnit);

        /// <summary>Lifetime of tokens issued from now on.</summary>
        public TimeSpan TokenLifetime
        {
            get { lock (rules.Sync) return rules.TokenLifetime; }
            set { lock (rules.Sync) rules.TokenLifetime = value; }
        }

        /// <summary>Makes every issued token invalid (the next api call gets 401).</summary>
        public void RevokeTokens()
        {
            lock (rules.Sync) rules.Tokens.Clear();
        }

        public int IssuedTokenCount { get { lock (rules.Sync) return rules.Tokens.Count; } }

        public List<Location> Locations => Read(r => r.Data.Locations);
        public List<Contact> Contacts => Read(r => r.Data.Contacts);
        public Contact GetContact(long ctcId) => Read(r => r.FindContact(ctcId));
        public List<VoucherRecord> Vouchers => Read(r => r.Data.Vouchers);
        public VoucherRecord GetVoucher(string code) => Read(r => r.FindVoucher(code));
        public List<GiftCardRecord> GiftCards => Read(r => r.Data.GiftCards);
        public GiftCardRecord GetGiftCard(string number) => Read(r => r.FindGiftCard(number));
        public List<ProductGroup> ProductGroups => Read(r => r.Data.ProductGroups);
        public List<Product> Products => Read(r => r.Data.Products);
        public List<PointsReservation> Reservations => Read(r => r.Reservations);
        public List<Redemption> Redemptions => Read(r => r.Redemptions);
        public List<GiftCardOperation> GiftCardOperations => Read(r => r.GiftCardOperations);
        public List<RecordedTransaction> Transactions => Read(r => r.Transactions);

        /// <summary>Every call answered, oldest first.</summary>
        public List<RequestRecord> Requests
        {
            get { lock (requests) return JsonConvert.DeserializeObject<List<RequestRecord>>(JsonConvert.SerializeObject(requests)); }
        }

        #endregion

        #region HTTP

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var record = new RequestRecord { Method = request.HttpMethod, Date = DateTimeOffset.UtcNow };
            Reply reply;
            try
            {
                var raw = request.RawUrl ?? "/";
                var q = raw.IndexOf('?');
                record.Path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q)).Trim('/');
                record.Query = q < 0 ? "" : raw.Substring(q + 1);

                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                record.Body = body;

                reply = Route(request, record.Path, ParsePairs(record.Query, false), body, record);
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, Body = new JObject { ["Response"] = false, ["error"] = "Internal error: " + e.Message } };
            }

            var text = reply.Body.ToString(Formatting.None);
            record.StatusCode = reply.Status;
            record.Reply = text;
            lock (requests) requests.Add(record);
            Log?.Invoke($"{record.Method} /{record.Path}{(record.Query.Length > 0 ? "?" + record.Query : "")} -> {reply.Status} {text}");

            try
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = "application/json; charset=utf-8";
                if (reply.Status == 401) response.AddHeader("WWW-Authenticate", "Bearer");
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.OutputStream.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        /// <summary>
        /// Splits "a=1&amp;b=2". Query values arrive unencoded from the plug-in (only what the
        /// HTTP stack escapes, e.g. spaces, is escaped), so '+' is kept as '+' there; in a form
        /// body '+' means a space.
        /// </summary>
        private static Dictionary<string, string> ParsePairs(string text, bool form)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(text)) return result;
            foreach (var pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                var eq = pair.IndexOf('=');
                var key = eq < 0 ? pair : pair.Substring(0, eq);
                var value = eq < 0 ? "" : pair.Substring(eq + 1);
                if (form)
                {
                    key = key.Replace('+', ' ');
                    value = value.Replace('+', ' ');
                }
                result[Unescape(key)] = Unescape(value);
            }
            return result;
        }

        private static string Unescape(string s)
        {
            try
            {
                return Uri.UnescapeDataString(s);
            }
            catch (UriFormatException)
            {
                return s;
            }
        }

        private static string BearerToken(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(header)) return null;
            header = header.Trim();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        private Reply Route(HttpListenerRequest request, string path, Dictionary<string, string> query, string body, RequestRecord record)
        {
            var method = request.HttpMethod.ToUpperInvariant();

            if (string.Equals(path, "token", StringComparison.OrdinalIgnoreCase))
            {
                if (method != "POST") return MethodNotAllowed(method, path);
                // The credentials come as a form, whatever the Content-Type header says.
                var form = ParsePairs(body.Trim(), true);
                if (form.ContainsKey("password"))
                {
                    record.Body = string.Join("&", form.Select(p => p.Key + "=" + (p.Key.Equals("password", StringComparison.OrdinalIgnoreCase) ? "******" : p.Value)));
                }
                lock (rules.Sync) return rules.Token(form);
            }

            var listError = IsListErrorPath(path);
            if (!path.StartsWith("api/", StringComparison.OrdinalIgnoreCase))
            {
                return NotFound(path, listError);
            }

            lock (rules.Sync)
            {
                if (!rules.TokenValid(BearerToken(request)))
                {
                    return new Reply
                    {
                        Status = 401,
                        Body = new JObject
                        {
                            ["Response"] = false,
                            ["error"] = listError ? (JToken)new JArray("Authorization has been denied for this request.") : "Authorization has been denied for this request."
                        }
                    };
                }
            }

            switch (path.ToLowerInvariant())
            {
                case "api/location/get": return Get(method, path, () => rules.LocationGet());
                case "api/contact/getcontactidsbymobilephone": return Get(method, path, () => rules.ContactByMobilePhone(query));
                case "api/contact/getcontactidsbyemail": return Get(method, path, () => rules.ContactByEmail(query));
                case "api/contact/findcontactbymembernumber": return Get(method, path, () => rules.ContactByMemberNumber(query));
                case "api/loyalty/getcustomerdetails": return Get(method, path, () => rules.CustomerDetails(query));
                case "api/loyalty/getbalance": return Get(method, path, () => rules.Balance(query));
                case "api/loyalty/reservepointsbyamount": return Post<ReservePointsIn>(method, path, body, b => rules.ReservePoints(b));
                case "api/loyalty/cancelreservepoints": return Post<CancelReservationIn>(method, path, body, b => rules.CancelReservation(b));
                case "api/giftcard/get": return Get(method, path, () => rules.GiftCardGet(query));
                case "api/giftcard/withdraw": return Post<GiftCardOperationIn>(method, path, body, b => rules.GiftCardWithdraw(b));
                case "api/giftcard/refund": return Post<GiftCardOperationIn>(method, path, body, b => rules.GiftCardRefund(b));
                case "api/voucher/get": return Get(method, path, () => rules.VoucherGet(query), true);
                case "api/basket/redeembenefit": return Post<RedeemBenefitIn>(method, path, body, b => rules.RedeemBenefit(b), true);
                case "api/basket/confirmredeembenefit": return Post<RedemptionIdIn>(method, path, body, b => rules.ConfirmRedeemBenefit(b));
                case "api/basket/revertbenefitredemption": return Post<RedemptionIdIn>(method, path, body, b => rules.RevertBenefitRedemption(b));
                case "api/product/getproductgroups": return Get(method, path, () => rules.GetProductGroups(query));
                case "api/product/postproductgroup": return Post<ProductGroupIn>(method, path, body, b => rules.PostProductGroup(b));
                case "api/product/post": return Post<ProductPostIn>(method, path, body, b => rules.PostProducts(b));
                case "api/transaction/post": return Post<TransactionIn>(method, path, body, b => rules.PostTransaction(b, body));
                default: return NotFound(path, listError);
            }
        }

        private static bool IsListErrorPath(string path) =>
            string.Equals(path, "api/Voucher/Get", StringComparison.OrdinalIgnoreCase)
            || string.Equals(path, "api/Basket/RedeemBenefit", StringComparison.OrdinalIgnoreCase);

        private Reply Get(string method, string path, Func<Reply> handle, bool listError = false)
        {
            if (method != "GET") return MethodNotAllowed(method, path, listError);
            lock (rules.Sync) return handle();
        }

        private Reply Post<T>(string method, string path, string body, Func<T, Reply> handle, bool listError = false) where T : class
        {
            if (method != "POST") return MethodNotAllowed(method, path, listError);
            T parsed;
            try
            {
                parsed = string.IsNullOrWhiteSpace(body) ? null : JsonConvert.DeserializeObject<T>(body, BodySettings);
            }
            catch (JsonException e)
            {
                return LoyaltyRules.BadRequest("The request body is not valid JSON: " + e.Message, listError);
            }
            if (parsed == null) return LoyaltyRules.BadRequest("A JSON request body is required.", listError);
            lock (rules.Sync) return handle(parsed);
        }

        private static Reply MethodNotAllowed(string method, string path, bool listError = false)
        {
            var reply = LoyaltyRules.BadRequest($"{method} is not allowed on {path}.", listError);
            reply.Status = 405;
            return reply;
        }

        private static Reply NotFound(string path, bool listError)
        {
            var reply = LoyaltyRules.BadRequest($"No such call: {path}.", listError);
            reply.Status = 404;
            return reply;
        }

        #endregion
    }
}
