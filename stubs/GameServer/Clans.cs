// Stand-in of the game's server: clans/* — clans, members, applications (pretenders), levels,
// colours, clan gifts — and the buildings and sieges clans fight over. Sieges run on the server
// clock; when one has ended, each building goes to the joined clan with the most damage there and
// every member of a joined clan gets a Winner (0) or Participant (1) result to collect.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        void AddClanRoutes()
        {
            routes["clans/create"] = CreateClan;
            routes["clans/get"] = r => ClanJson(FindClan(r.Int("clan_id")));
            routes["clans/getList"] = r =>
            {
                _ = r.User;
                int start = Math.Max(0, r.Int("start")), count = Math.Max(0, r.Int("count"));
                return new { clans = RankedClans().Skip(start).Take(count).Select(ClanJson).ToArray(), total_count = clans.Count };
            };

            routes["clans/pretenders/create"] = r =>
            {
                var user = r.User;
                var clan = FindClan(r.Int("clan_id"));
                if (user.ClanId != 0)
                    throw new ApiError(409, "already in a clan");
                if (user.PretenderClanId != 0)
                    throw new ApiError(409, "already applied to a clan");
                if (!clan.IsOpen)
                    throw new ApiError(403, "the clan is closed");
                if (clan.Members.Count >= PlaceMax(clan))
                    throw new ApiError(409, "the clan is full");
                user.PretenderClanId = clan.Id;
                clan.Pretenders.Add(user.Id);
                return null;
            };
            routes["clans/pretenders/get"] = r =>
            {
                var user = r.User;
                return user.PretenderClanId != 0 ? ClanJson(clans[user.PretenderClanId]) : EmptyClanJson();
            };
            routes["clans/pretenders/cancel"] = r =>
            {
                var user = r.User;
                if (user.PretenderClanId == 0)
                    throw new ApiError(404, "no application");
                DropApplication(user);
                return null;
            };
            routes["clans/owner/pretenders/getList"] = r =>
                new { pretenders = OwnedClan(r.User).Pretenders.Select(id => MemberJson(users[id])).ToArray() };
            routes["clans/owner/pretenders/accept"] = r =>
            {
                var clan = OwnedClan(r.User);
                var pretender = Pretender(clan, r.Int("user_id"));
                if (clan.Members.Count >= PlaceMax(clan))
                    throw new ApiError(409, "the clan is full");
                DropApplication(pretender);
                AddMember(clan, pretender);
                return null;
            };
            routes["clans/owner/pretenders/cancel"] = r =>
            {
                var clan = OwnedClan(r.User);
                DropApplication(Pretender(clan, r.Int("user_id")));
                return null;
            };
            routes["clans/owner/members/kick"] = r =>
            {
                var user = r.User;
                var clan = OwnedClan(user);
                var member = Member(clan, r.Int("user_id"));
                if (member == user)
                    throw new ApiError(403, "the owner cannot kick itself");
                RemoveMember(clan, member);
                return null;
            };
            routes["clans/owner/change"] = r =>
            {
                var user = r.User;
                var clan = OwnedClan(user);
                var member = Member(clan, r.Int("user_id"));
                if (member == user)
                    throw new ApiError(400, "already the owner");
                clan.OwnerId = member.Id;
                return null;
            };
            routes["clans/owner/levelUp"] = r =>
            {
                var clan = OwnedClan(r.User);
                int cost = LevelUpCost(clan);
                if (cost == 0)
                    throw new ApiError(403, "the clan is at its highest level");
                if (clan.TotalRubies < cost)
                    throw new ApiError(402, "not enough rubies");
                clan.TotalRubies -= cost;
                clan.Level++;
                foreach (int id in clan.Members)
                    users[id].ClanGifts.Add(Settings.ClanLevelUpGiftType);
                return null;
            };
            routes["clans/owner/setDescription"] = r =>
            {
                OwnedClan(r.User).Description = r.Opt("description") ?? "";
                return null;
            };
            routes["clans/owner/setMessage"] = r =>
            {
                OwnedClan(r.User).Message = r.Opt("message") ?? "";
                return null;
            };
            routes["clans/owner/setOpen"] = r =>
            {
                var clan = OwnedClan(r.User);
                clan.IsOpen = r.Int("is_open") != 0;
                return null;
            };
            routes["clans/owner/dismiss"] = r =>
            {
                Dismiss(OwnedClan(r.User));
                return null;
            };
            routes["clans/owner/getColorList"] = r =>
            {
                var clan = OwnedClan(r.User);
                return new { color_ids = clan.Colors.OrderBy(c => c).ToArray(), cost = Settings.ClanColorPrice };
            };
            routes["clans/owner/buyColor"] = r =>
            {
                var clan = OwnedClan(r.User);
                int color = r.Int("color_id");
                if (color < 0 || color >= Settings.ClanColorCount)
                    throw new ApiError(400, "no colour " + color);
                if (clan.Colors.Contains(color))
                    throw new ApiError(409, "colour already owned");
                if (clan.TotalRubies < Settings.ClanColorPrice)
                    throw new ApiError(402, "not enough rubies");
                clan.TotalRubies -= Settings.ClanColorPrice;
                clan.Colors.Add(color);
                return null;
            };
            routes["clans/owner/setColor"] = r =>
            {
                var clan = OwnedClan(r.User);
                int color = r.Int("color_id");
                if (!clan.Colors.Contains(color))
                    throw new ApiError(403, "colour not owned");
                clan.ColorId = color;
                return null;
            };

            routes["clans/members/getClan"] = r =>
            {
                var user = r.User;
                if (user.ClanId == 0)
                    return new { clan = EmptyClanJson(), is_owner = false };
                var clan = clans[user.ClanId];
                return new { clan = ClanJson(clan), is_owner = clan.OwnerId == user.Id };
            };
            routes["clans/members/getList"] = r =>
            {
                var clan = MyClan(r.User);
                return new
                {
                    members = clan.Members.Select(id => users[id])
                        .OrderByDescending(u => u.Id == clan.OwnerId).ThenByDescending(u => u.Contributed).ThenBy(u => u.Id)
                        .Select(MemberJson).ToArray()
                };
            };
            routes["clans/members/addRubies"] = r =>
            {
                var user = r.User;
                var clan = MyClan(user);
                long count = r.Long("count");
                if (count <= 0)
                    throw new ApiError(400, "count must be positive");
                clan.TotalRubies += count;
                user.Contributed += count;
                return null;
            };
            routes["clans/members/exit"] = r =>
            {
                var user = r.User;
                var clan = MyClan(user);
                if (clan.OwnerId == user.Id)
                {
                    // The owner hands the clan to the member who gave the most rubies, or
                    // dismisses it when alone.
                    var heir = clan.Members.Where(id => id != user.Id).Select(id => users[id])
                        .OrderByDescending(u => u.Contributed).ThenBy(u => clan.Members.IndexOf(u.Id)).FirstOrDefault();
                    if (heir == null)
                    {
                        Dismiss(clan);
                        return null;
                    }
                    clan.OwnerId = heir.Id;
                }
                RemoveMember(clan, user);
                return null;
            };
            routes["clans/members/getClanGift"] = r =>
            {
                var user = r.User;
                return new { clan_gift_type = user.ClanGifts.Count > 0 ? user.ClanGifts[0] : 0 };
            };
            routes["clans/members/gotClanGift"] = r =>
            {
                var user = r.User;
                if (user.ClanGifts.Count == 0)
                    throw new ApiError(404, "no clan gift");
                user.ClanGifts.RemoveAt(0);
                return null;
            };

            routes["clans/buildings/getList"] = r =>
            {
                _ = r.User;
                return new { buildings = buildings.Select(BuildingJson).ToArray() };
            };
            routes["clans/buildings/get"] = r =>
            {
                _ = r.User;
                var building = FindBuilding(r.Int("building_id"));
                var siege = CurrentSiege();
                var joined = siege == null ? new List<int>() : siege.JoinOrder.Where(id => siege.Joins[id] == building.Id && clans.ContainsKey(id)).ToList();
                return new
                {
                    building = BuildingJson(building),
                    join_clans = joined.Select(id => ClanShort(clans[id], ClanDamage(siege, id))).ToArray(),
                    history_clans = building.History.Select(h => clans.ContainsKey(h.Id) ? ClanShort(clans[h.Id], 0) : new { id = h.Id, name = h.Name, color_id = h.ColorId, damage = 0.0 }).ToArray()
                };
            };
            routes["clans/owner/siege/join"] = JoinSiege;
            routes["clans/members/siege/getCurrent"] = r => new { siege = SiegeJson(r.User, CurrentSiege()) };
            routes["clans/members/siege/getLeaderboard"] = Leaderboard;
            routes["clans/members/siege/attack"] = Attack;
            routes["clans/members/siege/getResult"] = r =>
            {
                var result = siegeResults.Find(x => x.UserId == r.User.Id && !x.Got);
                return result == null
                    ? new { siege_id = 0, building_id = 0, reward_type = 0 }
                    : new { siege_id = result.SiegeId, building_id = result.BuildingId, reward_type = result.RewardType };
            };
            routes["clans/members/siege/gotReward"] = r =>
            {
                int siegeId = r.Int("siege_id");
                var result = siegeResults.Find(x => x.UserId == r.User.Id && x.SiegeId == siegeId && !x.Got);
                if (result == null)
                    throw new ApiError(404, "no siege reward");
                result.Got = true;
                return null;
            };
        }

        // ---- clans ----

        object CreateClan(Req r)
        {
            var user = r.User;
            string name = (r.Opt("name") ?? "").Trim();
            if (name.Length == 0)
                throw new ApiError(400, "empty name");
            if (user.ClanId != 0)
                throw new ApiError(409, "already in a clan");
            if (clans.Values.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw new ApiError(409, "name taken");
            if (user.PretenderClanId != 0)
                DropApplication(user);
            var clan = new ClanRec { Id = nextClanId++, Name = name, Description = r.Opt("description") ?? "", OwnerId = user.Id };
            clans[clan.Id] = clan;
            AddMember(clan, user);
            return null;
        }

        int PlaceMax(ClanRec clan)
        {
            return Settings.ClanPlaceMax + (clan.Level - 1) * Settings.ClanPlacesPerLevel;
        }

        /// <summary>0 at the highest level, which hides the level-up button.</summary>
        int LevelUpCost(ClanRec clan)
        {
            return clan.Level >= Settings.ClanMaxLevel ? 0 : clan.Level * Settings.ClanLevelUpCost;
        }

        /// <summary>Clans by rating: level, then rubies, then age.</summary>
        List<ClanRec> RankedClans()
        {
            return clans.Values.OrderByDescending(c => c.Level).ThenByDescending(c => c.TotalRubies).ThenBy(c => c.Id).ToList();
        }

        UserRec Pretender(ClanRec clan, int userId)
        {
            if (!clan.Pretenders.Contains(userId))
                throw new ApiError(404, "no application from user " + userId);
            return users[userId];
        }

        UserRec Member(ClanRec clan, int userId)
        {
            if (!clan.Members.Contains(userId))
                throw new ApiError(404, "user " + userId + " is not a member");
            return users[userId];
        }

        void DropApplication(UserRec user)
        {
            ClanRec clan;
            if (clans.TryGetValue(user.PretenderClanId, out clan))
                clan.Pretenders.Remove(user.Id);
            user.PretenderClanId = 0;
        }

        void AddMember(ClanRec clan, UserRec user)
        {
            clan.Members.Add(user.Id);
            user.ClanId = clan.Id;
            user.Contributed = 0;
        }

        void RemoveMember(ClanRec clan, UserRec user)
        {
            clan.Members.Remove(user.Id);
            user.ClanId = 0;
            user.Contributed = 0;
        }

        void Dismiss(ClanRec clan)
        {
            foreach (int id in clan.Members.ToList())
                RemoveMember(clan, users[id]);
            foreach (int id in clan.Pretenders.ToList())
                users[id].PretenderClanId = 0;
            foreach (var building in buildings)
                if (building.OwnerClanId == clan.Id)
                    building.OwnerClanId = 0;
            foreach (var siege in sieges)
                if (!siege.Settled && siege.Joins.Remove(clan.Id))
                    siege.JoinOrder.Remove(clan.Id);
            clans.Remove(clan.Id);
        }

        object ClanJson(ClanRec clan)
        {
            var owner = users[clan.OwnerId];
            return new
            {
                id = clan.Id,
                name = clan.Name,
                description = clan.Description,
                message = clan.Message,
                color_id = clan.ColorId,
                level = clan.Level,
                level_up_cost = LevelUpCost(clan),
                rating = RankedClans().IndexOf(clan) + 1,
                members_count = clan.Members.Count,
                place_max = PlaceMax(clan),
                owner = owner.Name,
                is_open = clan.IsOpen,
                total_rubies = clan.TotalRubies,
                building_id = clan.BuildingId,
                damage = ClanDamage(CurrentSiege(), clan.Id)
            };
        }

        static object EmptyClanJson()
        {
            return new
            {
                id = 0, name = "", description = "", message = "", color_id = 0, level = 0, level_up_cost = 0, rating = 0,
                members_count = 0, place_max = 0, owner = "", is_open = false, total_rubies = 0L, building_id = 0, damage = 0.0
            };
        }

        object MemberJson(UserRec user)
        {
            return new { id = user.Id, name = user.Name, total_rubies = user.Contributed, online_last_time = user.OnlineLastTime, stage_high = user.StageHigh };
        }

        static object ClanShort(ClanRec clan, double damage)
        {
            return new { id = clan.Id, name = clan.Name, color_id = clan.ColorId, damage = damage };
        }

        object BuildingJson(BuildingRec building)
        {
            ClanRec owner;
            var ownerClan = clans.TryGetValue(building.OwnerClanId, out owner)
                ? ClanShort(owner, 0)
                : new { id = 0, name = "", color_id = 0, damage = 0.0 };
            return new { id = building.Id, hp = building.Hp, cost = building.Cost, owner_clan = ownerClan };
        }

        // ---- sieges ----

        /// <summary>E_SiegeStatus: 0 Wait, 1 Start, 2 End, 3 PREPARE.</summary>
        int SiegeStatus(SiegeRec siege)
        {
            var now = Now();
            var s = siege.S;
            DateTime wait = Utc(s.WaitTime == default(DateTime) ? s.StartTime : s.WaitTime);
            if (now >= Utc(s.EndTime)) return 2;
            if (now >= Utc(s.StartTime)) return 1;
            if (now >= wait) return 0;
            return 3;
        }

        /// <summary>The siege open now (from its PrepareTime until its EndTime); the earliest if
        /// several overlap; null when none.</summary>
        SiegeRec CurrentSiege()
        {
            var now = Now();
            return sieges.Where(s => Utc(s.S.PrepareTime) <= now && now < Utc(s.S.EndTime))
                .OrderBy(s => Utc(s.S.StartTime)).ThenBy(s => s.S.Id).FirstOrDefault();
        }

        SiegeRec FindSiege(int id)
        {
            var siege = sieges.Find(s => s.S.Id == id);
            if (siege == null)
                throw new ApiError(404, "no siege " + id);
            return siege;
        }

        static double ClanDamage(SiegeRec siege, int clanId)
        {
            Dictionary<int, double> byUser;
            return siege != null && siege.Damage.TryGetValue(clanId, out byUser) ? byUser.Values.Sum() : 0;
        }

        object SiegeJson(UserRec user, SiegeRec siege)
        {
            if (siege == null)
                return new { id = 0, building = BuildingJson(new BuildingRec()), remains_attack = 0, is_join = false, status = 0, start_time = 0, end_time = 0 };
            int buildingId;
            bool joined = user.ClanId != 0 && siege.Joins.TryGetValue(user.ClanId, out buildingId);
            int used;
            siege.AttacksUsed.TryGetValue(user.Id, out used);
            return new
            {
                id = siege.S.Id,
                building = BuildingJson(joined ? buildings[siege.Joins[user.ClanId] - 1] : new BuildingRec()),
                remains_attack = Math.Max(0, siege.S.AttacksPerMember - used),
                is_join = joined,
                status = SiegeStatus(siege),
                start_time = Unix(siege.S.StartTime),
                end_time = Unix(siege.S.EndTime)
            };
        }

        object JoinSiege(Req r)
        {
            var clan = OwnedClan(r.User);
            var siege = FindSiege(r.Int("siege_id"));
            var building = FindBuilding(r.Int("building_id"));
            int status = SiegeStatus(siege);
            if (status == 2)
                throw new ApiError(425, "the siege is over");
            if (status != 3 || Now() < Utc(siege.S.PrepareTime))
                throw new ApiError(403, "joining is closed");
            if (siege.Joins.ContainsKey(clan.Id))
                throw new ApiError(409, "already joined");
            if (clan.TotalRubies < building.Cost)
                throw new ApiError(402, "not enough rubies");
            clan.TotalRubies -= building.Cost;
            siege.Joins[clan.Id] = building.Id;
            siege.JoinOrder.Add(clan.Id);
            return null;
        }

        object Leaderboard(Req r)
        {
            var user = r.User;
            var siege = FindSiege(r.Int("siege_id"));
            var building = FindBuilding(r.Int("building_id"));
            var clan = MyClan(user);
            var byUser = new Dictionary<int, double>();
            Dictionary<int, double> recorded;
            if (siege.Damage.TryGetValue(clan.Id, out recorded))
                foreach (var p in recorded)
                    byUser[p.Key] = p.Value;
            foreach (int id in clan.Members)
                if (!byUser.ContainsKey(id))
                    byUser[id] = 0;
            return new
            {
                members = byUser.OrderByDescending(p => p.Value).ThenBy(p => p.Key)
                    .Select(p => new { id = p.Key, name = users[p.Key].Name, damage = p.Value }).ToArray(),
                clans = siege.JoinOrder.Where(id => siege.Joins[id] == building.Id && clans.ContainsKey(id))
                    .Select(id => new { clan = clans[id], damage = ClanDamage(siege, id) })
                    .OrderByDescending(x => x.damage).Select(x => ClanShort(x.clan, x.damage)).ToArray()
            };
        }

        object Attack(Req r)
        {
            var user = r.User;
            var siege = FindSiege(r.Int("siege_id"));
            double damage = r.Double("damage");
            if (damage < 0)
                throw new ApiError(400, "negative damage");
            int status = SiegeStatus(siege);
            if (status == 2 || siege.Settled)
                throw new ApiError(425, "the siege is over");
            var clan = MyClan(user);
            if (!siege.Joins.ContainsKey(clan.Id))
                throw new ApiError(403, "the clan has not joined this siege");
            if (status != 1)
                throw new ApiError(403, "the siege has not started");
            int used;
            siege.AttacksUsed.TryGetValue(user.Id, out used);
            if (used >= siege.S.AttacksPerMember)
                throw new ApiError(403, "no attacks left");
            siege.AttacksUsed[user.Id] = used + 1;
            Dictionary<int, double> byUser;
            if (!siege.Damage.TryGetValue(clan.Id, out byUser))
                siege.Damage[clan.Id] = byUser = new Dictionary<int, double>();
            double before;
            byUser.TryGetValue(user.Id, out before);
            byUser[user.Id] = before + damage;
            return null;
        }

        /// <summary>Settles every siege whose end has passed: buildings change owner, and every
        /// member of each joined clan gets a result to collect.</summary>
        void SettleSieges()
        {
            var now = Now();
            foreach (var siege in sieges)
            {
                if (siege.Settled || now < Utc(siege.S.EndTime))
                    continue;
                siege.Settled = true;
                foreach (var building in buildings)
                {
                    var joined = siege.JoinOrder.Where(id => siege.Joins[id] == building.Id && clans.ContainsKey(id)).ToList();
                    if (joined.Count == 0)
                        continue;
                    // The most damage wins; on a tie the clan that joined first.
                    int winner = joined.OrderByDescending(id => ClanDamage(siege, id)).First();
                    if (ClanDamage(siege, winner) <= 0)
                        winner = 0;
                    if (winner != 0)
                        TakeBuilding(clans[winner], building);
                    foreach (int clanId in joined)
                        foreach (int userId in clans[clanId].Members)
                            siegeResults.Add(new SiegeResultRec { UserId = userId, SiegeId = siege.S.Id, BuildingId = building.Id, RewardType = clanId == winner ? 0 : 1 });
                }
            }
        }

        /// <summary>A clan holds one building: taking a new one lets its old one go.</summary>
        void TakeBuilding(ClanRec clan, BuildingRec building)
        {
            ClanRec previous;
            if (building.OwnerClanId != clan.Id && clans.TryGetValue(building.OwnerClanId, out previous))
                previous.BuildingId = 0;
            if (clan.BuildingId != 0 && clan.BuildingId != building.Id)
                buildings[clan.BuildingId - 1].OwnerClanId = 0;
            building.OwnerClanId = clan.Id;
            clan.BuildingId = building.Id;
            building.History.Insert(0, new ClanSnapshot { Id = clan.Id, Name = clan.Name, ColorId = clan.ColorId });
        }
    }
}
