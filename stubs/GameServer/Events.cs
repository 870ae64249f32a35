// Stand-in of the game's server: events/* — the scheduled events, their status on the server clock
// (0 Wait, 1 Start, 2 End), members and scores, ranks, and the rank rewards of ended events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        void AddEventRoutes()
        {
            routes["events/get"] = r =>
            {
                var user = r.User;
                string statusText = r.Opt("status");
                int status = string.IsNullOrEmpty(statusText) ? -1 : r.Int("status");
                return new
                {
                    events = events.Where(e => status < 0 || EventStatus(e) == status)
                        .OrderBy(e => Utc(e.S.StartTime)).Select(e => EventJson(user, e)).ToArray()
                };
            };
            routes["events/getCurrent"] = r =>
            {
                var user = r.User;
                var current = CurrentEvent();
                if (current == null)
                    return new { event_id = 0, event_type = 0, is_member = false, status = 0, start_time = TimeText(DateTime.MinValue), end_time = TimeText(DateTime.MinValue) };
                return EventJson(user, current);
            };
            routes["events/join"] = r =>
            {
                var user = r.User;
                var e = FindEvent(r.Int("event_id"));
                if (EventStatus(e) == 2)
                    throw new ApiError(403, "the event is over");
                if (e.Scores.ContainsKey(user.Id))
                    throw new ApiError(409, "already joined");
                e.Scores[user.Id] = 0;
                e.ScoreOrder[user.Id] = scoreCounter++;
                return null;
            };
            routes["events/setScore"] = r =>
            {
                var user = r.User;
                var e = FindEvent(r.Int("event_id"));
                int score = r.Int("score");
                if (!e.Scores.ContainsKey(user.Id))
                    throw new ApiError(403, "not a member of the event");
                if (EventStatus(e) != 1)
                    throw new ApiError(403, "the event is not running");
                // The game sends its whole event score; a lower one (an old copy) changes nothing.
                if (score > e.Scores[user.Id])
                {
                    e.Scores[user.Id] = score;
                    e.ScoreOrder[user.Id] = scoreCounter++;
                }
                return null;
            };
            routes["events/getRanks"] = r =>
            {
                var user = r.User;
                var e = FindEvent(r.Int("event_id"));
                var ranked = Ranked(e);
                var shown = ranked.Take(Math.Max(0, Settings.EventRanksCount)).ToList();
                int mine = ranked.IndexOf(user.Id);
                if (mine >= shown.Count)
                    shown.Add(user.Id);
                return new
                {
                    members = shown.Select(id => new { id = id, name = users[id].Name, score = e.Scores[id], rank = ranked.IndexOf(id) + 1 }).ToArray()
                };
            };
            routes["events/getRewards"] = r =>
            {
                var user = r.User;
                return new
                {
                    rewards = events.Where(e => EventStatus(e) == 2 && e.Scores.ContainsKey(user.Id) && !e.Rewarded.Contains(user.Id))
                        .OrderBy(e => Utc(e.S.EndTime))
                        .Select(e => new { event_id = e.S.Id, rank = Ranked(e).IndexOf(user.Id) + 1 }).ToArray()
                };
            };
            routes["events/gotReward"] = r =>
            {
                var user = r.User;
                var e = FindEvent(r.Int("event_id"));
                if (EventStatus(e) != 2 || !e.Scores.ContainsKey(user.Id) || e.Rewarded.Contains(user.Id))
                    throw new ApiError(404, "no event reward");
                e.Rewarded.Add(user.Id);
                return null;
            };
        }

        /// <summary>E_EventStatus: 0 Wait, 1 Start, 2 End.</summary>
        int EventStatus(EventRec e)
        {
            var now = Now();
            if (now >= Utc(e.S.EndTime)) return 2;
            if (now >= Utc(e.S.StartTime)) return 1;
            return 0;
        }

        /// <summary>The event not yet ended that starts first (a running one before any waiting).</summary>
        EventRec CurrentEvent()
        {
            return events.Where(e => EventStatus(e) != 2).OrderBy(e => Utc(e.S.StartTime)).ThenBy(e => e.S.Id).FirstOrDefault();
        }

        EventRec FindEvent(int id)
        {
            var e = events.Find(x => x.S.Id == id);
            if (e == null)
                throw new ApiError(404, "no event " + id);
            return e;
        }

        /// <summary>Members by score; equal scores by who reached theirs first.</summary>
        static List<int> Ranked(EventRec e)
        {
            return e.Scores.Keys.OrderByDescending(id => e.Scores[id]).ThenBy(id => e.ScoreOrder[id]).ToList();
        }

        object EventJson(UserRec user, EventRec e)
        {
            return new
            {
                event_id = e.S.Id,
                event_type = e.S.Type,
                is_member = e.Scores.ContainsKey(user.Id),
                status = EventStatus(e),
                start_time = TimeText(e.S.StartTime),
                end_time = TimeText(e.S.EndTime)
            };
        }
    }
}
