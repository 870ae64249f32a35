// Stand-in of the game's server: services/* (version, time, news), users/* (accounts, sessions,
// VK ties, friends, invites, high stage, cheat marks, saved progress), gifts/*, transactions/set,
// messages/* (world, clan and private chat) and the avatar pictures of VK friends.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        void AddUserRoutes()
        {
            routes["services/getAppVersion"] = r => new { version = Settings.MinAppVersion };
            routes["services/getTime"] = r => new { time = TimeText(Now()) };
            routes["services/getNews"] = r => new { news = Settings.News ?? "" };

            routes["users/create"] = r =>
            {
                var user = NewUser();
                return new { session_key = NewSession(user), user_id = user.Id };
            };
            routes["users/addSocial"] = AddSocial;
            routes["users/getBySocial"] = GetBySocial;
            routes["users/setSocialToken"] = SetSocialToken;
            routes["users/setHighStage"] = r =>
            {
                r.User.StageHigh = Math.Max(r.User.StageHigh, r.Int("stage"));
                return null;
            };
            routes["users/setCheat"] = r =>
            {
                r.User.CheatObscured = r.Int("cheat_obscured");
                r.User.CheatInjection = r.Int("cheat_injection");
                r.User.CheatSpeed = r.Int("cheat_speed");
                return null;
            };
            routes["users/getCheat"] = r =>
            {
                var u = r.User;
                return new { is_cheat = u.CheatMarked || u.CheatObscured > 0 || u.CheatInjection > 0 || u.CheatSpeed > 0 };
            };
            routes["users/setProgress"] = r =>
            {
                JToken progress;
                try { progress = JToken.Parse(r.Str("progress")); }
                catch (JsonException) { throw new ApiError(400, "progress is not JSON"); }
                if (progress.Type != JTokenType.Object)
                    throw new ApiError(400, "progress is not a JSON object");
                r.User.Progress = progress;
                return null;
            };
            routes["users/getProgress"] = r =>
            {
                if (r.User.Progress == null)
                    throw new ApiError(404, "no progress saved");
                return new { progress = r.User.Progress };
            };
            routes["users/getSocialFriends"] = GetSocialFriends;
            routes["users/addInviteFriend"] = r =>
            {
                var user = r.User;
                SocialType(r);
                if (user.SocialId == 0)
                    throw new ApiError(403, "no VK account tied");
                long friend = r.Long("friend_id");
                if (!user.Invited.Add(friend))
                    throw new ApiError(409, "already invited");
                return null;
            };

            routes["gifts/get"] = r =>
            {
                int id = r.User.Id;
                return new
                {
                    gifts = gifts.Where(g => g.UserId == id && !g.Used)
                        .Select(g => new { id = g.Id, gift_type = g.GiftType, currency = g.Currency, value = g.Value }).ToArray()
                };
            };
            routes["gifts/use"] = r =>
            {
                int id = r.Int("gift_id");
                var gift = gifts.Find(g => g.Id == id && g.UserId == r.User.Id);
                if (gift == null)
                    throw new ApiError(404, "no gift " + id);
                if (gift.Used)
                    throw new ApiError(409, "gift already used");
                gift.Used = true;
                return null;
            };

            routes["transactions/set"] = r =>
            {
                var user = r.User;
                string id = r.Str("transaction_id");
                r.Int("store_type");
                r.Str("product_id");
                r.Int("price");
                if (id.Length == 0)
                    throw new ApiError(400, "empty transaction_id");
                if (transactions.ContainsKey(id))
                    throw new ApiError(409, "transaction already recorded");
                transactions[id] = user.Id;
                return null;
            };

            routes["messages/getList"] = GetMessages;
            routes["messages/send"] = SendMessage;
        }

        static void SocialType(Req r)
        {
            if (r.Int("social_type") != 0)
                throw new ApiError(400, "unknown social_type");
        }

        static string SocialToken(Req r)
        {
            string token = r.Str("social_token");
            if (token.Length == 0)
                throw new ApiError(400, "empty social_token");
            return token;
        }

        /// <summary>Ties the account of the token to the user: name, token; a first tie of an
        /// invited account rewards its inviters.</summary>
        void Tie(UserRec user, string token, (long id, string name) account)
        {
            var other = UserBySocial(account.id);
            if (other != null && other != user)
                throw new ApiError(411, "VK account tied to another user");
            user.SocialId = account.id;
            user.SocialToken = token;
            user.Name = account.name;
            if (invitesRewarded.Add(account.id))
            {
                foreach (var inviter in users.Values)
                    if (inviter != user && inviter.Invited.Contains(account.id))
                        GiveGift(inviter.Id, 1, Settings.InviteGiftCurrency, Settings.InviteGiftValue);
            }
        }

        object AddSocial(Req r)
        {
            var user = r.User;
            SocialType(r);
            string token = SocialToken(r);
            Tie(user, token, Account(token));
            return null;
        }

        object GetBySocial(Req r)
        {
            SocialType(r);
            var account = Account(SocialToken(r));
            var user = UserBySocial(account.id);
            if (user == null)
                throw new ApiError(404, "no user tied to this VK account");
            return new { session_key = NewSession(user), user_id = user.Id };
        }

        object SetSocialToken(Req r)
        {
            var user = r.User;
            SocialType(r);
            string token = SocialToken(r);
            if (user.SocialId == 0)
                throw new ApiError(403, "no VK account tied");
            Tie(user, token, Account(token));
            return null;
        }

        object GetSocialFriends(Req r)
        {
            var user = r.User;
            if (user.SocialId == 0)
                throw new ApiError(403, "no VK account tied");
            Account(user.SocialToken);
            List<(long id, string name)> friends;
            if (!Settings.SocialFriends.TryGetValue(user.SocialToken, out friends))
            {
                // another token of the same account
                friends = Settings.SocialFriends
                    .Where(p => !expiredTokens.Contains(p.Key) && Account(p.Key).id == user.SocialId)
                    .Select(p => p.Value).FirstOrDefault() ?? new List<(long id, string name)>();
            }
            string prefix = Settings.Prefix.EndsWith("/") ? Settings.Prefix : Settings.Prefix + "/";
            return new
            {
                friends = friends.Where(f => !user.Invited.Contains(f.id))
                    .Select(f => new { id = f.id, name = f.name, avatar = prefix + "avatars/" + f.id + ".png" }).ToArray()
            };
        }

        // ---- chat ----

        object GetMessages(Req r)
        {
            var user = r.User;
            string lastText = r.Opt("last_update_time");
            int last = string.IsNullOrEmpty(lastText) ? 0 : r.Int("last_update_time");
            int now = Unix(Now());

            // Messages of the second named by last_update_time that this user was already sent
            // are left out, so none is lost or sent twice however often the game asks.
            bool skipSeen = last > 0 && last == user.ChatSecond;
            var visible = messages.Where(m => Visible(user, m)).ToList();
            var fresh = visible.Where(m => m.Time >= last && !(skipSeen && user.ChatSeen.Contains(m.Id))).ToList();

            user.ChatSecond = now;
            user.ChatSeen = new HashSet<long>(visible.Where(m => m.Time == now).Select(m => m.Id));

            return new
            {
                code = 0,
                message = "OK",
                all_chat = Channel(fresh, 0),
                clan_chat = Channel(fresh, 1),
                private_chat = Channel(fresh, 2),
                last_update_time = now
            };
        }

        static bool Visible(UserRec user, MessageRec m)
        {
            switch (m.Type)
            {
                case 0: return true;
                case 1: return user.ClanId != 0 && m.ClanId == user.ClanId;
                default: return m.FromId == user.Id || m.ToId == user.Id;
            }
        }

        object[] Channel(List<MessageRec> fresh, int type)
        {
            var list = fresh.Where(m => m.Type == type).ToList();
            if (list.Count > Settings.ChatMessagesMax)
                list = list.Skip(list.Count - Settings.ChatMessagesMax).ToList();
            return list.Select(m => (object)new
            {
                text = m.Text,
                from_user_id = m.FromId,
                from_user_name = m.FromName,
                to_user_id = m.ToId,
                to_user_name = m.ToName,
                color_id = m.ColorId,
                time = m.Time
            }).ToArray();
        }

        object SendMessage(Req r)
        {
            var user = r.User;
            int type = r.Int("type");
            string text = r.Opt("text") ?? "";
            if (text.Trim().Length == 0)
                throw new ApiError(400, "empty text");
            var m = new MessageRec
            {
                Id = nextMessageId++,
                Type = type,
                FromId = user.Id,
                FromName = user.Name,
                ColorId = user.ClanId != 0 ? clans[user.ClanId].ColorId : 0,
                Time = Unix(Now()),
                Text = text
            };
            if (type == 1)
            {
                m.ClanId = MyClan(user).Id;
            }
            else if (type == 2)
            {
                var to = FindUser(r.Int("to_user_id"));
                if (to == user)
                    throw new ApiError(400, "message to oneself");
                m.ToId = to.Id;
                m.ToName = to.Name;
            }
            else if (type != 0)
            {
                throw new ApiError(400, "unknown type");
            }
            messages.Add(m);
            return null;
        }

        // ---- avatars: a small one-colour PNG per VK id ----

        static byte[] Avatar(long id)
        {
            const int size = 16;
            byte red = (byte)(64 + (id * 37) % 192), green = (byte)(64 + (id * 71) % 192), blue = (byte)(64 + (id * 113) % 192);
            var raw = new byte[size * (1 + size * 3)];
            for (int y = 0; y < size; y++)
            {
                int row = y * (1 + size * 3);
                raw[row] = 0; // filter: none
                for (int x = 0; x < size; x++)
                {
                    raw[row + 1 + x * 3] = red;
                    raw[row + 2 + x * 3] = green;
                    raw[row + 3 + x * 3] = blue;
                }
            }
            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                    z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                BigEndian(header, 0, size);
                BigEndian(header, 4, size);
                header[8] = 8;   // bit depth
                header[9] = 2;   // colour type: RGB
                Chunk(png, "IHDR", header);
                Chunk(png, "IDAT", compressed);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[4];
            BigEndian(head, 0, (uint)data.Length);
            s.Write(head, 0, 4);
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            var crc = new byte[4];
            BigEndian(crc, 0, Crc32(body));
            s.Write(crc, 0, 4);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            BigEndian(b, at, (uint)v);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
