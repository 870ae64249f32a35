// Stand-in of the game's HTTP server: listens on a loopback prefix with HttpListener, checks the
// api_key, finds the user by session_key, routes each path to its handler (Users.cs, Clans.cs,
// Events.cs) and writes {"code":0,"message":"OK","data":{..}} or an error status.
//
// HTTP status codes used (the body is {"code":<status>,"message":<text>} as well):
//   400  bad request: a parameter (session_key too) is missing, empty or malformed, empty chat
//        text, unknown type
//   401  wrong api_key
//   402  not enough: the clan's total_rubies do not cover the price (level up, colour, siege)
//   403  not allowed: unknown session_key, not the clan owner, not in a clan, clan closed,
//        no VK account tied, wrong siege/event phase, no siege attacks left, max clan level
//   404  not found: user, clan, gift, event, siege, building, application, reward, progress
//   409  conflict: already in a clan / applied / invited / joined, name taken, gift already
//        used, transaction already recorded, colour already owned, clan full
//   410  the VK (social) token has expired
//   411  this VK account is already tied to another user
//   425  the siege is over
//   500  a fault in this server itself (a bug; not a reply the game expects)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>Server configuration; all plain values, read when the Server is built.</summary>
    public sealed class ServerSettings
    {
        public string Prefix = "http://127.0.0.1:5080/";
        /// <summary>Requests with another api_key get 401; null or empty accepts any.</summary>
        public string ApiKey;
        public string MinAppVersion = "1.0.0";
        public string News = "";
        /// <summary>The file the state is kept in between runs: read at the start, written at
        /// the end; null keeps it in memory only.</summary>
        public string StateFile;

        /// <summary>Social token -> the VK account it signs in (id, name). A token not listed here
        /// gets an account of its own, numbered from 100000, named "VK user &lt;id&gt;".</summary>
        public Dictionary<string, (long id, string name)> SocialAccounts = new Dictionary<string, (long id, string name)>();
        /// <summary>Social token -> that VK account's friends (id, name); friends empty unless set.</summary>
        public Dictionary<string, List<(long id, string name)>> SocialFriends = new Dictionary<string, List<(long id, string name)>>();
        /// <summary>Gift (type InviteFriend = 1) to each inviter when an invited VK account is first
        /// tied to a user: currency (E_GiftCurrency, 1 = Crystals) and value.</summary>
        public int InviteGiftCurrency = 1;
        public int InviteGiftValue = 50;

        /// <summary>Newest messages per chat channel sent in one messages/getList reply.</summary>
        public int ChatMessagesMax = 50;

        /// <summary>Event schedule; more can be added with Server.AddEvent.</summary>
        public List<EventSchedule> Events = new List<EventSchedule>();
        /// <summary>Top members in events/getRanks (the caller is added when below them).</summary>
        public int EventRanksCount = 100;

        /// <summary>Clan levels: cost to go from level L to L+1 is L * ClanLevelUpCost rubies;
        /// place_max is ClanPlaceMax + (L - 1) * ClanPlacesPerLevel; no level-up past ClanMaxLevel.</summary>
        public int ClanMaxLevel = 10;
        public int ClanLevelUpCost = 1000;
        public int ClanPlaceMax = 10;
        public int ClanPlacesPerLevel = 5;
        /// <summary>clan_gift_type granted to every member when the owner levels the clan up.</summary>
        public int ClanLevelUpGiftType = 1;
        /// <summary>Colour ids are 0..ClanColorCount-1; a new clan owns colour 0.</summary>
        public int ClanColorCount = 8;
        public int ClanColorPrice = 500;

        /// <summary>Buildings with ids 1..N: the damage shown as the minimum (hp) and the join cost.</summary>
        public List<(double hp, int cost)> Buildings = new List<(double hp, int cost)>
        {
            (10, 100), (20, 200), (30, 300), (40, 400), (50, 500)
        };
        /// <summary>Siege schedule; more can be added with Server.AddSiege.</summary>
        public List<SiegeSchedule> Sieges = new List<SiegeSchedule>();
    }

    /// <summary>An event: Type is E_EventType (0 Stage, 1 Likes, 2 LevelSupporters); times UTC.
    /// Id 0 is given the next free id.</summary>
    public sealed class EventSchedule
    {
        public int Id;
        public int Type;
        public DateTime StartTime;
        public DateTime EndTime;
    }

    /// <summary>A siege, times UTC: PREPARE (owners join a building) from PrepareTime to WaitTime
    /// (WaitTime unset = StartTime), Wait until StartTime, Start until EndTime, then End. Id 0 is
    /// given the next free id.</summary>
    public sealed class SiegeSchedule
    {
        public int Id;
        public DateTime PrepareTime;
        public DateTime WaitTime;
        public DateTime StartTime;
        public DateTime EndTime;
        public int AttacksPerMember = 3;
    }

    /// <summary>A refused request: HTTP status and message.</summary>
    sealed class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>One request's parameters (query and form merged) and its user, if any.</summary>
    sealed class Req
    {
        public Dictionary<string, string> P = new Dictionary<string, string>();
        public Func<UserRec> UserOf;
        UserRec user;

        /// <summary>The user named by session_key; 400 without one, 403 for an unknown one.</summary>
        public UserRec User { get { return user ?? (user = UserOf()); } }

        public string Str(string name)
        {
            string v;
            if (!P.TryGetValue(name, out v))
                throw new ApiError(400, "missing " + name);
            return v;
        }

        public string Opt(string name)
        {
            string v;
            return P.TryGetValue(name, out v) ? v : null;
        }

        public long Long(string name)
        {
            long v;
            if (!long.TryParse(Str(name).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                throw new ApiError(400, "bad " + name);
            return v;
        }

        public int Int(string name)
        {
            long v = Long(name);
            if (v < int.MinValue || v > int.MaxValue)
                throw new ApiError(400, "bad " + name);
            return (int)v;
        }

        /// <summary>A double written with the invariant culture ('.' as the decimal point).</summary>
        public double Double(string name)
        {
            double v;
            string s = Str(name).Trim();
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) || double.IsNaN(v) || double.IsInfinity(v))
                throw new ApiError(400, "bad " + name);
            return v;
        }
    }

    public sealed partial class Server : IDisposable
    {
        public ServerSettings Settings { get; }
        /// <summary>Server time (UTC); tests may move it.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        readonly object gate = new object();
        readonly Dictionary<string, Func<Req, object>> routes = new Dictionary<string, Func<Req, object>>();
        HttpListener listener;
        Task loop;

        public Server(ServerSettings settings)
        {
            Settings = settings ?? new ServerSettings();
            InitState();
            if (Settings.StateFile != null && File.Exists(Settings.StateFile))
                LoadState(Settings.StateFile);
            AddUserRoutes();
            AddClanRoutes();
            AddEventRoutes();
        }

        public void Start()
        {
            if (listener != null)
                return;
            listener = new HttpListener();
            listener.Prefixes.Add(Settings.Prefix);
            listener.Start();
            var l = listener;
            loop = Task.Run(() => Loop(l));
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Close();
            listener = null;
            try { loop.Wait(2000); } catch (AggregateException) { }
            loop = null;
        }

        public void Dispose()
        {
            Stop();
            if (Settings.StateFile != null)
                lock (gate)
                    SaveState(Settings.StateFile);
        }

        void Loop(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                Task.Run(() => Handle(ctx));
            }
        }

        // ---- admin calls: what the real server's operators do ----

        /// <summary>Gives a user an unused gift (giftType: E_GiftType, currency: E_GiftCurrency).</summary>
        public int AddGift(int userId, int giftType, int currency, int value)
        {
            lock (gate)
            {
                if (!users.ContainsKey(userId))
                    throw new ArgumentException("no user " + userId);
                return GiveGift(userId, giftType, currency, value);
            }
        }

        /// <summary>Calls that carry this social token (or use it as the user's stored one) answer 410.</summary>
        public void ExpireSocialToken(string token)
        {
            lock (gate)
                expiredTokens.Add(token);
        }

        /// <summary>Grants clan_gift_type to every current member of the clan.</summary>
        public void AddClanGift(int clanId, int clanGiftType)
        {
            lock (gate)
            {
                ClanRec clan;
                if (!clans.TryGetValue(clanId, out clan))
                    throw new ArgumentException("no clan " + clanId);
                foreach (int id in clan.Members)
                    users[id].ClanGifts.Add(clanGiftType);
            }
        }

        /// <summary>Marks (or clears) a user as a cheater; users/getCheat reports it.</summary>
        public void SetCheat(int userId, bool isCheat)
        {
            lock (gate)
            {
                if (!users.ContainsKey(userId))
                    throw new ArgumentException("no user " + userId);
                users[userId].CheatMarked = isCheat;
            }
        }

        /// <summary>Adds an event to the schedule; returns its id.</summary>
        public int AddEvent(EventSchedule schedule)
        {
            lock (gate)
                return AddEventRec(schedule);
        }

        /// <summary>Adds a siege to the schedule; returns its id.</summary>
        public int AddSiege(SiegeSchedule schedule)
        {
            lock (gate)
                return AddSiegeRec(schedule);
        }

        // ---- HTTP ----

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string message = "OK";
            object data = null;
            try
            {
                string path = RelativePath(ctx.Request.Url.AbsolutePath);
                if (path.StartsWith("avatars/") && path.EndsWith(".png"))
                {
                    long id;
                    if (!long.TryParse(path.Substring(8, path.Length - 12), out id))
                        throw new ApiError(404, "not found");
                    Write(ctx, 200, "image/png", Avatar(id));
                    return;
                }

                var req = new Req();
                ParsePairs(ctx.Request.Url.Query.TrimStart('?'), req.P);
                if (ctx.Request.HasEntityBody && !(ctx.Request.ContentType ?? "").StartsWith("multipart/"))
                {
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        ParsePairs(reader.ReadToEnd(), req.P);
                }

                if (!string.IsNullOrEmpty(Settings.ApiKey) && req.Opt("api_key") != Settings.ApiKey)
                    throw new ApiError(401, "wrong api_key");

                Func<Req, object> handler;
                if (!routes.TryGetValue(path, out handler))
                    throw new ApiError(404, "no endpoint " + path);

                lock (gate)
                {
                    req.UserOf = () => SessionUser(req.Opt("session_key"));
                    SettleSieges();
                    data = handler(req);
                }
            }
            catch (ApiError e)
            {
                status = e.Status;
                message = e.Message;
            }
            catch (Exception e)
            {
                status = 500;
                message = e.Message;
            }

            var body = new Dictionary<string, object> { { "code", status == 200 ? 0 : status }, { "message", message } };
            if (data != null && status == 200)
                body["data"] = data;
            try
            {
                Write(ctx, status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        string RelativePath(string absolutePath)
        {
            string prefixPath = "/";
            int scheme = Settings.Prefix.IndexOf("://", StringComparison.Ordinal);
            int slash = scheme < 0 ? -1 : Settings.Prefix.IndexOf('/', scheme + 3);
            if (slash >= 0)
                prefixPath = Settings.Prefix.Substring(slash);
            string path = absolutePath.StartsWith(prefixPath) ? absolutePath.Substring(prefixPath.Length) : absolutePath;
            return path.Trim('/');
        }

        static void ParsePairs(string text, Dictionary<string, string> into)
        {
            if (string.IsNullOrEmpty(text))
                return;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                into[key] = value;
            }
        }

        static void Write(HttpListenerContext ctx, int status, string contentType, byte[] bytes)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
        }

        // ---- time ----

        DateTime Now()
        {
            return Utc(Clock());
        }

        static DateTime Utc(DateTime t)
        {
            return t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : DateTime.SpecifyKind(t, DateTimeKind.Utc);
        }

        static int Unix(DateTime t)
        {
            return (int)new DateTimeOffset(Utc(t)).ToUnixTimeSeconds();
        }

        /// <summary>UTC without a zone mark: DateTime.Parse and TryParseExact("yyyy-MM-ddTHH:mm:ss")
        /// in the game read it as the same wall time they compare with DateTime.UtcNow.</summary>
        static string TimeText(DateTime t)
        {
            return Utc(t).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
