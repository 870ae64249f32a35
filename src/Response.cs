/*
 * Declares the serializable shapes of server replies. Nesting them inside Response keeps
 * Response.Building and Response.Siege separate from the game-side Building and Siege classes.
 * Most replies follow one pattern: a class ending in Body extends Body, inheriting the numeric
 * code and message, and adds a data field whose class carries the payload. Payloads nest, e.g. a
 * siege holds a Building, and that Building holds its owner as a ClanShort. Several payload
 * classes override ToString to print all their fields for logging, with array fields reduced to
 * their length or "null".
 */
using System;


public class Response
{

    //
    //  Основыные респонсы ============================
    //
    [Serializable]
    public class Body
    {
        public int code;
        public string message;
    }

    [Serializable]
    public class UserBody: Body
    {
        public User data;
    }

    /// <summary>
    /// Returned for the signed-in user inside UserBody.
    /// </summary>
    [Serializable]
    public class User
    {
        public string session_key;
        public int    user_id;
    }

    [Serializable]
    public class FriendsBody: Body
    {
        public SocialFriendsData data;
    }

    [Serializable]
    public class SocialFriendsData
    {
        public Friend[] friends;
    }

    [Serializable]
    public class Friend
    {
        public long   id; //сказано считать = int но регистрируется как long
        public string name;
        public string avatar;
    }

    [Serializable]
    public class EventsBody : Body
    {
        public EventsData data;
    }

    [Serializable]
    public class EventsData
    {
        public Event[] events;
    }

    [Serializable]
    public class EventBody : Body
    {
        public Event data;
    }

    [Serializable]
    public class Event
    {
        public int       event_id;
        public E_EventType event_type;
        public bool      is_member;
        public E_EventStatus   status;
        /// <summary>
        /// Event times arrive as strings, unlike Siege, whose start and end times are integers
        /// converted by SystemExtensions.UnixTimeToDateTime.
        /// </summary>
        public string    start_time;
        public string    end_time;

    }

    [Serializable]
    public class RanksBody : Body
    {
        public RanksData data;
    }

    [Serializable]
    public class RanksData
    {
        public Member[] members;
    }

    [Serializable]
    public class Member
    {
        public int id;
        public string name;
        public int score;
        public int rank;
    }

    [Serializable]
    public class RewardsBody : Body
    {
        public RewardsData data;
    }

    [Serializable]
    public class RewardsData
    {
        public Reward[] rewards;
    }

    [Serializable]
    public class Reward
    {
        public int event_id;
        public int rank;
    }

    [Serializable]
    public class GiftsBody : Body
    {
        public GiftsData data;
    }

    [Serializable]
    public class GiftsData
    {
        public Gift[] gifts;
    }

    [Serializable]
    public class Gift
    {
        public int id;
        public E_GiftType gift_type;
        public E_GiftCurrency currency;
        public int value;
    }

    //
    //  Доп. респонсы ============================
    //
    [Serializable]
    public class VersionBody: Body
    {
        public Version data;
    }

    /// <summary>
    /// Version, Time and News payloads each wrap a single string field.
    /// </summary>
    [Serializable]
    public class Version
    {
        public string version;
    }

    [Serializable]
    public class TimeBody: Body
    {
        public Time data;
    }

    [Serializable]
    public class Time
    {
        public string time;
    }

    [Serializable]
    public class NewsBody: Body
    {
        public News data;
    }

    [Serializable]
    public class News
    {
        public string news;
    }

    [Serializable]
    public class CheatBody: Body
    {
        public CheatData data;
    }

    [Serializable]
    public class CheatData
    {
        public bool is_cheat;
    }

    [Serializable]
    public class ProgressBody : Body
    {
        public ProgressProgress data;
    }

    [Serializable]
    public class ProgressProgress
    {
        public Progress progress;
    }

    [Serializable]
    public class MessagesBody : Body
    {
        public MessagesData data;
    }

    /// <summary>
    /// This payload also extends Body, so it carries its own code and message beside the three chat
    /// lists.
    /// </summary>
    [Serializable]
    public class MessagesData : Body
    {
        public Message[] all_chat;
        public Message[] clan_chat;
        public Message[] private_chat;
        public int last_update_time;
    }

    [Serializable]
    public class Message
    {
        public string text;       //текст
        public int    from_user_id;     //id отправителя из DB
        public string from_user_name;   //имя отправителя для отображения
        public int    to_user_id;       //id получателя из DB
        public string to_user_name;     //имя получателя для отображения. Если команда = M_ALL, = null
        public int    color_id;         //цвет клана отправителя
        public int    time;             //время отправки сообщения в timestamp (UTC)

        /// <summary>
        /// Prints every field, including the recipient name, for logging.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[Message] from_user_id: {0}, from_user_name: {1}, to_user_id: {2}, to_name: {3}, color_id: {4}, time: {5} text: {6}",
            from_user_id, from_user_name, to_user_id, to_user_name, color_id, time, text);
        }
    }


    [Serializable]
    public class ClansBody : Body
    {
        public Clan data;
    }
    [Serializable]
    public class ClansListBody : Body
    {
        public ClansListData data;
    }
    [Serializable]
    public class ClansListData
    {
        public Clan[] clans;
        public int    total_count;
    }
    /// <summary>
    /// Full clan record; ClanShort is the compact form used where only the name, colour and damage
    /// are needed.
    /// </summary>
    [Serializable]
    public class Clan
    {
        public int id;
        public string name;
        public string description;
        public string message;
        public int color_id;
        public int level;
        public int level_up_cost;
        public int rating;
        public int members_count;
        public int place_max;
        public string owner;
        public bool is_open;
        public long total_rubies;
        public int building_id;
        public double damage;


        /// <summary>
        /// Prints all fifteen fields on one line for logging.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[Clan] id: {0}, name: {1}, description: {2}, message: {3}, color_id: {4}, level: {5}, level_up_cost: {6}, rating: {7}, members_count: {8}, " + 
                                 "place_max: {9}, owner: {10}, is_open: {11}, total_rubies: {12}, building_id: {13}, damage: {14}",
                id, name, description, message, color_id,
                level, level_up_cost, rating, members_count, place_max, owner,
                is_open, total_rubies, building_id, damage);
        }
    }
    /// <summary>
    /// Compact clan form used for building owners, join and history lists, and siege leaderboards;
    /// the building window reads its name and color_id.
    /// </summary>
    [Serializable]
    public class ClanShort
    {
        public int id;
        public string name;
        public int color_id;
        public double damage;


        public override string ToString()
        {
            return string.Format("[Clan] id: {0}, name: {1}, color_id: {2}, damage: {3}", id, name, color_id, damage);
        }
    }

    [Serializable]
    public class ClansColorListBody : Body
    {
        public ClansColorListData data;
    }
    [Serializable]
    public class ClansColorListData
    {
        public int[] color_ids;
        public int   cost;
    }

    [Serializable]
    public class ClansMembersGetClanBody : Body
    {
        public ClansMembersGetClanData data;
    }
    /// <summary>
    /// Pairs the clan with whether the requesting user owns it.
    /// </summary>
    [Serializable]
    public class ClansMembersGetClanData
    {
        public Response.Clan clan;
        public bool          is_owner;
    }

    [Serializable]
    public class ClanMemberListBody : Body
    {
        public ClanMemberListData data;
    }
    [Serializable]
    public class ClanMemberListData
    {
        public ClanMember[] members;
    }
    /// <summary>
    /// Full member record; ClanMemberShort carries only id, name and damage for leaderboards.
    /// </summary>
    [Serializable]
    public class ClanMember
    {
        public int id;
        public string name;
        public long total_rubies;
        public int online_last_time;
        public int stage_high;

        public override string ToString()
        {
            return string.Format("[ClanMember] id: {0}, name: {1}, total_rubies: {2}, online_last_time: {3}, stage_high: {4}",
                id, name, total_rubies, online_last_time, stage_high);
        }
    }
    [Serializable]
    public class ClanMemberShort
    {
        public int id;
        public string name;
        public double damage;

        public override string ToString()
        {
            return string.Format("[ClanMemberShort] id: {0}, name: {1}, damage: {2}", id, name, damage);
        }
    }
    [Serializable]
    public class ClansMembersGetClanGiftBody : Body
    {
        public ClansMembersGetClanGiftData data;
    }
    [Serializable]
    public class ClansMembersGetClanGiftData
    {
        public int clan_gift_type;
    }

    [Serializable]
    public class ClansPretendersListBody : Body
    {
        public ClansPretendersListData data;
    }
    /// <summary>
    /// Pretenders reuse the ClanMember shape.
    /// </summary>
    [Serializable]
    public class ClansPretendersListData
    {
        public ClanMember[] pretenders;
    }

    [Serializable]
    public class ClansBuildingsListBody : Body
    {
        public ClansBuildingsListData data;
    }
    [Serializable]
    public class ClansBuildingsListData
    {
        /// <summary>
        /// Inside Response this Building resolves to Response.Building below, not the game's asset
        /// class.
        /// </summary>
        public Building[] buildings;
    }
    /// <summary>
    /// Server state of one building; BuildingInfoWindow passes its id to
    /// BuildingManager.GetBuilding, so it uses the same 1-based ids.
    /// </summary>
    [Serializable]
    public class Building
    {
        public int id;
        public double hp;
        public int cost;
        /// <summary>
        /// The window treats an owner with an empty name as unowned, so this object needs to be
        /// present even for unowned buildings.
        /// </summary>
        public ClanShort owner_clan;

        public override string ToString()
        {
            // owner_clan is printed through ClanShort.ToString.
            return string.Format("[Building] id: {0}, hp: {1}, cost: {2}, owner_clan: {3}", id, hp, cost, owner_clan);
        }
    }

    [Serializable]
    public class ClansBuildingsBody : Body
    {
        public ClansBuildingsData data;
    }
    /// <summary>
    /// Its three fields match the three data arguments of BuildingInfoWindow.Show: the building,
    /// the joined clans and the history clans.
    /// </summary>
    [Serializable]
    public class ClansBuildingsData
    {
        public Building building;
        public ClanShort[] join_clans;
        public ClanShort[] history_clans;
        public override string ToString()
        {
            // Arrays print as their length, or as "null" when absent.
            return string.Format("[ClansBuildingData] building: {0}, join_clans: {1}, history_clans: {2}", building, join_clans != null ? join_clans.Length.ToString() : "null", history_clans != null ? history_clans.Length.ToString() : "null");
        }
    }

    [Serializable]
    public class SiegeBody : Body
    {
        public SiegeData data;
    }
    [Serializable]
    public class SiegeData
    {
        public  Siege siege;
    }
    /// <summary>
    /// Raw siege record; the game-side Siege class converts its integer times to DateTime and turns
    /// a building with id 0 or below into null.
    /// </summary>
    [Serializable]
    public class Siege
    {
        public int id;
        /// <summary>
        /// A building with id 0 or below is treated by the Siege constructor as no target chosen.
        /// </summary>
        public Response.Building building;
        public int remains_attack;
        public bool is_join;
        public E_SiegeStatus status;
        public int start_time;
        public int end_time;

        public override string ToString()
        {
            return string.Format("[Siege] id: {0}, building: {1}, remains_attack: {2}, is_join: {3}, status: {4}, start_time: {5}, end_time: {6}", id, building, remains_attack, is_join, status, start_time, end_time);
        }   
    }

    [Serializable]
    public class SiegeLeaderboardBody : Body
    {
        public SiegeLeaderboardData data;
    }
    /// <summary>
    /// Per-member and per-clan siege standings, both with damage totals.
    /// </summary>
    [Serializable]
    public class SiegeLeaderboardData
    {
        public ClanMemberShort[] members;
        public ClanShort[]       clans;

        public override string ToString()
        {
            // Arrays print as their length, or as "null" when absent.
            return string.Format("[SiegeLeaderboardData] members: {0}, clans: {1}", members != null ? members.Length.ToString() : "null", clans != null ? clans.Length.ToString() : "null");
        }
    }

    [Serializable]
    public class SiegeResultBody : Body
    {
        public SiegeResultData data;
    }
    /// <summary>
    /// Identifies a finished siege by its id and building id, together with the reward type.
    /// </summary>
    [Serializable]
    public class SiegeResultData
    {
        public int siege_id;
        public int building_id;
        public E_SiegeRewardType reward_type;

        public override string ToString()
        {
            return string.Format("[SiegeResultData] siege_id: {0}, building_id: {1}, reward_type: {2}", siege_id, building_id, reward_type);
        }
    }
}
