// Stand-in of the game's server: the in-memory state (users and sessions, gifts, transactions,
// chat, clans, buildings, sieges, events), kept in a file between runs when set, and the lookups
// the endpoint files share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed class UserRec
    {
        public int Id;
        public string Name;
        public long SocialId;          // 0 = no VK account tied
        public string SocialToken;
        public int StageHigh;
        public int CheatObscured, CheatInjection, CheatSpeed;
        public bool CheatMarked;
        public JToken Progress;
        public int OnlineLastTime;     // unix seconds of the last request
        public int ClanId;             // 0 = none
        public int PretenderClanId;    // clan applied to, 0 = none
        public long Contributed;       // rubies given to the current clan
        public List<int> ClanGifts = new List<int>();   // pending clan_gift_type values
        public HashSet<long> Invited = new HashSet<long>();
        public int ChatSecond;                           // last_update_time of the last chat reply
        public HashSet<long> ChatSeen = new HashSet<long>(); // messages of that second already sent
    }

    sealed class GiftRec
    {
        public int Id, UserId, GiftType, Currency, Value;
        public bool Used;
    }

    sealed class MessageRec
    {
        public long Id;
        public int Type;               // E_ChatType: 0 World, 1 Clan, 2 Private
        public int FromId, ToId, ClanId, ColorId, Time;
        public string FromName, ToName, Text;
    }

    sealed class ClanRec
    {
        public int Id;
        public string Name, Description = "", Message = "";
        public int ColorId, Level = 1, OwnerId, BuildingId;
        public bool IsOpen = true;
        public long TotalRubies;
        public List<int> Members = new List<int>();
        public List<int> Pretenders = new List<int>();
        public HashSet<int> Colors = new HashSet<int> { 0 };
    }

    sealed class ClanSnapshot
    {
        public int Id, ColorId;
        public string Name;
    }

    sealed class BuildingRec
    {
        public int Id, Cost, OwnerClanId;
        public double Hp;
        public List<ClanSnapshot> History = new List<ClanSnapshot>();  // past owners, newest first
    }

    sealed class SiegeRec
    {
        public SiegeSchedule S;
        public List<int> JoinOrder = new List<int>();                     // clan ids
        public Dictionary<int, int> Joins = new Dictionary<int, int>();   // clan -> building
        public Dictionary<int, Dictionary<int, double>> Damage = new Dictionary<int, Dictionary<int, double>>(); // clan -> user -> damage
        public Dictionary<int, int> AttacksUsed = new Dictionary<int, int>(); // user -> attacks
        public bool Settled;
    }

    sealed class SiegeResultRec
    {
        public int UserId, SiegeId, BuildingId, RewardType;   // E_SiegeRewardType: 0 Winner, 1 Participant
        public bool Got;
    }

    sealed class EventRec
    {
        public EventSchedule S;
        public Dictionary<int, int> Scores = new Dictionary<int, int>();      // member -> score
        public Dictionary<int, long> ScoreOrder = new Dictionary<int, long>(); // when the score was reached
        public HashSet<int> Rewarded = new HashSet<int>();
    }

    public sealed partial class Server
    {
        readonly Dictionary<int, UserRec> users = new Dictionary<int, UserRec>();
        readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
        readonly Dictionary<string, long> tokenAccounts = new Dictionary<string, long>(); // unlisted tokens
        readonly HashSet<string> expiredTokens = new HashSet<string>();
        readonly HashSet<long> invitesRewarded = new HashSet<long>();
        readonly List<GiftRec> gifts = new List<GiftRec>();
        readonly Dictionary<string, int> transactions = new Dictionary<string, int>();
        readonly List<MessageRec> messages = new List<MessageRec>();
        readonly Dictionary<int, ClanRec> clans = new Dictionary<int, ClanRec>();
        readonly List<BuildingRec> buildings = new List<BuildingRec>();
        readonly List<SiegeRec> sieges = new List<SiegeRec>();
        readonly List<SiegeResultRec> siegeResults = new List<SiegeResultRec>();
        readonly List<EventRec> events = new List<EventRec>();
        int nextUserId = 1, nextGiftId = 1, nextClanId = 1;
        long nextMessageId = 1, nextAccountId = 100000, scoreCounter;

        /// <summary>The fields that make up the state kept between runs.</summary>
        static readonly string[] kept =
        {
            nameof(users), nameof(sessions), nameof(tokenAccounts), nameof(expiredTokens), nameof(invitesRewarded),
            nameof(gifts), nameof(transactions), nameof(messages), nameof(clans), nameof(buildings), nameof(sieges),
            nameof(siegeResults), nameof(events), nameof(nextUserId), nameof(nextGiftId), nameof(nextClanId),
            nameof(nextMessageId), nameof(nextAccountId), nameof(scoreCounter)
        };

        static System.Reflection.FieldInfo Field(string name)
        {
            return typeof(Server).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        void SaveState(string path)
        {
            var state = new JObject();
            foreach (var name in kept)
                state[name] = JToken.FromObject(Field(name).GetValue(this));
            System.IO.File.WriteAllText(path, state.ToString());
        }

        void LoadState(string path)
        {
            var state = JObject.Parse(System.IO.File.ReadAllText(path));
            foreach (var name in kept)
                Field(name).SetValue(this, state[name].ToObject(Field(name).FieldType));
        }

        void InitState()
        {
            for (int i = 0; i < Settings.Buildings.Count; i++)
                buildings.Add(new BuildingRec { Id = i + 1, Hp = Settings.Buildings[i].hp, Cost = Settings.Buildings[i].cost });
            foreach (var e in Settings.Events)
                AddEventRec(e);
            foreach (var s in Settings.Sieges)
                AddSiegeRec(s);
        }

        int AddEventRec(EventSchedule schedule)
        {
            schedule.Id = FreeId(schedule.Id, events.Select(e => e.S.Id), "event");
            events.Add(new EventRec { S = schedule });
            return schedule.Id;
        }

        int AddSiegeRec(SiegeSchedule schedule)
        {
            schedule.Id = FreeId(schedule.Id, sieges.Select(s => s.S.Id), "siege");
            sieges.Add(new SiegeRec { S = schedule });
            return schedule.Id;
        }

        /// <summary>The id asked for, or the next one after those taken when it is 0 or less;
        /// an id already taken throws.</summary>
        static int FreeId(int id, IEnumerable<int> taken, string what)
        {
            var ids = taken.ToList();
            if (id <= 0)
                id = ids.DefaultIfEmpty(0).Max() + 1;
            if (ids.Contains(id))
                throw new ArgumentException(what + " id " + id + " is taken");
            return id;
        }

        UserRec NewUser()
        {
            var user = new UserRec { Id = nextUserId++ };
            user.Name = "Player " + user.Id;
            users[user.Id] = user;
            return user;
        }

        string NewSession(UserRec user)
        {
            string key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            sessions[key] = user.Id;
            return key;
        }

        UserRec SessionUser(string key)
        {
            int id;
            if (string.IsNullOrEmpty(key))
                throw new ApiError(400, "missing session_key");
            if (!sessions.TryGetValue(key, out id))
                throw new ApiError(403, "no session");
            var user = users[id];
            user.OnlineLastTime = Unix(Now());
            return user;
        }

        UserRec FindUser(int id)
        {
            UserRec user;
            if (!users.TryGetValue(id, out user))
                throw new ApiError(404, "no user " + id);
            return user;
        }

        int GiveGift(int userId, int giftType, int currency, int value)
        {
            var gift = new GiftRec { Id = nextGiftId++, UserId = userId, GiftType = giftType, Currency = currency, Value = value };
            gifts.Add(gift);
            return gift.Id;
        }

        /// <summary>The VK account a token signs in; 410 when the token has expired.</summary>
        (long id, string name) Account(string token)
        {
            if (expiredTokens.Contains(token))
                throw new ApiError(410, "social token expired");
            (long id, string name) account;
            if (Settings.SocialAccounts.TryGetValue(token, out account))
                return account;
            long id;
            if (!tokenAccounts.TryGetValue(token, out id))
                tokenAccounts[token] = id = nextAccountId++;
            return (id, "VK user " + id);
        }

        UserRec UserBySocial(long socialId)
        {
            foreach (var user in users.Values)
                if (user.SocialId == socialId)
                    return user;
            return null;
        }

        ClanRec FindClan(int id)
        {
            ClanRec clan;
            if (!clans.TryGetValue(id, out clan))
                throw new ApiError(404, "no clan " + id);
            return clan;
        }

        /// <summary>The caller's clan; 403 when the caller is in none.</summary>
        ClanRec MyClan(UserRec user)
        {
            if (user.ClanId == 0)
                throw new ApiError(403, "not in a clan");
            return clans[user.ClanId];
        }

        /// <summary>The caller's clan when the caller owns it; 403 otherwise.</summary>
        ClanRec OwnedClan(UserRec user)
        {
            var clan = MyClan(user);
            if (clan.OwnerId != user.Id)
                throw new ApiError(403, "not the clan owner");
            return clan;
        }

        BuildingRec FindBuilding(int id)
        {
            if (id < 1 || id > buildings.Count)
                throw new ApiError(404, "no building " + id);
            return buildings[id - 1];
        }
    }
}
