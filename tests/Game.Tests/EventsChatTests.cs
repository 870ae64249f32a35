/*
 * Tests the event window, joining and scoring events, and the chat, against a test server whose
 * endpoints are called with Send, optionally under another user's session key. RunningEvent
 * schedules an event on the server around the present, OtherUser creates a second account, and
 * ReloadGame makes the client load server-side changes. Chat tests open the clan scene through
 * OpenChat and wait past chatUpdateTime so the client's polling picks up new messages. FieldAccess
 * adds a Get extension on components that reads a named field through Builder.Get.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Events (the window, joining, the scores) and the chat.</summary>
    public class EventsChatTests : GameTest
    {
        static DataCenter Data { get { return DataCenter.Instance; } }

        /// <summary>
        /// Returns the server's id for an event that began startedHoursAgo hours ago and ends one
        /// hour from now; the default of 1 gives a two-hour event with one hour left, which the
        /// timer assertion expects.
        /// </summary>
        int RunningEvent(E_EventType type, int startedHoursAgo = 1)
        {
            var now = DateTime.UtcNow;
            return Server.AddEvent(new GameServer.EventSchedule { Type = (int)type, StartTime = now.AddHours(-startedHoursAgo), EndTime = now.AddHours(1) });
        }

        string OtherUser()
        {
            // Drops the first four characters of the users/create reply before parsing it as JSON,
            // and returns data.session_key, which Send takes as its third argument to act as that
            // user.
            return (string)JObject.Parse(Send("users/create", "").Substring(4))["data"]["session_key"];
        }

        [Fact]
        public void TheEventWindowShowsRewardsCountdownAndTheRanksWithThePlayer()
        {
            EnterGame();
            LoginVk("vk-token-1");
            int id = RunningEvent(E_EventType.Stage);
            string other = OtherUser();
            // The other user joins and scores 9, then the player joins; the reload makes the
            // client fetch the event with both entries.
            Send("events/join", "event_id=" + id, other);
            Send("events/setScore", "event_id=" + id + "&score=9", other);
            Send("events/join", "event_id=" + id);
            ReloadGame();
            host.Wait(1f);
            Do("InterfaceController.OnClickEventButton");
            host.Wait(1f);
            // One reward cell must be active for each reward of the event.
            Assert.Equal(Data.EventManager.EventRewards.Length, Host.Objects("UiEventRewardCell").Count(c => c.gameObject.activeInHierarchy));
            var screen = Screen();
            // The timer reads 1:00:00 or 59:ss, depending on whether a second has passed since the
            // event was scheduled to end an hour from now.
            Assert.Matches("EventWindow/timerText: (59:\\d\\d|1:00:00)", screen);
            // The rank list shows the other user's row with its score of 9.
            Assert.Contains("/nameText: Player 2", screen);
            Assert.Contains("/scoreText: 9", screen);
            // Spaces are removed so the match does not depend on how the JSON is formatted; the
            // player's own id appears because the player joined.
            var ranks = Send("events/getRanks?event_id=" + id, null).Replace(" ", "");
            Assert.Contains("\"id\":" + User.Id, ranks);
        }

        [Fact]
        public void JoiningAnEventNeedsVkThenTimeTravelsIntoIt()
        {
            EnterGame();
            RunningEvent(E_EventType.Stage);
            ReloadGame();
            host.Wait(1f);
            // Until the player joins, the button pulses in real time, whatever the frame rate.
            var scale = Builder.Get<Scale>(InterfaceController.Instance.EventButton, "scale");
            Assert.True(scale.enabled);
            // A linear curve from 0 to 1 with speed 1 and factor 0 makes the scale follow elapsed
            // time, so after 0.5 s it is expected at 0.5 to one decimal.
            Builder.Set(scale, "scaleCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            Builder.Set(scale, "speed", 1f);
            Builder.Set(scale, "factor", 0f);
            host.Wait(0.5f);
            Assert.Equal(0.5f, scale.transform.localScale.x, 1);
            Do("InterfaceController.OnClickEventButton");
            Do("EventWindow.OnClickButton");
            // Without a social login, joining shows the need-social message instead.
            Assert.Contains(Localization.Instance.Get("msg_event_need_social"), Screen());
            Do("MessageWindow.OnClickCancelButton");

            LoginVk("vk-token-1");
            Do("InterfaceController.OnClickEventButton");
            Do("EventWindow.OnClickButton");
            // Once logged in, joining goes through the time travel window.
            Assert.True(Shown<TimeTravelWindow>());
            Do("TimeTravelWindow.OnClickOkButton");
            // The test first waits for the preloader to appear, then for it to go away with a
            // GameController present; waiting only for its absence could pass before the reload
            // has started.
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && GameController.Instance != null, 10f);
            host.Wait(1f);
            Assert.True(Data.EventManager.CurrentEvent.IsMemeber);
            Assert.Equal(1, Statistics.TimeTravelCount);
        }

        [Fact]
        public void StageSupporterAndLikeScoresAreEarnedAndSent()
        {
            EnterGame();
            LoginVk("vk-token-1");
            int stage = RunningEvent(E_EventType.Stage);
            Send("events/join", "event_id=" + stage);
            ReloadGame();
            host.Wait(1f);
            // Setting the enemy number past the stage's count makes the next kill bring the boss.
            Data.StageManager.CurrentEnemyNumber = Data.StageManager.EnemyCountInStage + 1;
            HeroLevel(100);
            TapUntilDead();
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            TapUntilDead();
            WaitUntil(() => Data.StageManager.CurrentStage == 2, 5f);
            // Killing the boss moves to stage 2, and the Stage event's score follows to 2.
            Assert.Equal(2, Data.EventManager.CurrentEvent.Score);
            // Waiting one networkUpdateTime plus a second lets the periodic sync send the score,
            // after which the server's ranks hold 2.
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.networkUpdateTime + 1f);
            Assert.True(Data.EventManager.CurrentEvent.IsSyncScore);
            Assert.Contains("\"score\":2", Send("events/getRanks?event_id=" + stage, null).Replace(" ", ""));
        }

        [Fact]
        public void SupporterLevelsAndCollectedLikesCountForTheirEvents()
        {
            EnterGame();
            LoginVk("vk-token-1");
            Send("events/join", "event_id=" + RunningEvent(E_EventType.LevelSupporters));
            ReloadGame();
            host.Wait(1f);
            // A million gold pays for the three supporter levels; the LevelSupporters event counts
            // each level bought, so the score is 3.
            Data.Gold = 1e6;
            GameController.Instance.UpgradeSupporterLevel(0, 3);
            Assert.Equal(3, Data.EventManager.CurrentEvent.Score);

            // The current event is cleared before the Likes event is joined and the game reloads.
            Data.EventManager.SetEvent(null);
            Send("events/join", "event_id=" + RunningEvent(E_EventType.Likes, 2));
            ReloadGame();
            WaitUntil(() => Data.EventManager.CurrentEvent != null && Data.EventManager.CurrentEvent.EventType == E_EventType.Likes, 3f);
            HeroLevel(100);
            var config = SingletonScriptableObject<GameConfig>.Instance;
            // Like timeouts of 0.1 to 0.2 s make the timer fire within the 0.5 s wait, so the next
            // kill drops a like that lands in CachedLikes.
            config.likeTimeOutMin = 0.1f;
            config.likeTimeOutMax = 0.2f;
            Data.EventManager.StartLikeTimer();
            host.Wait(0.5f);
            TapUntilDead();
            Assert.Equal(1, Data.CachedLikes);
            host.Wait(8f);
            // The supporter goes on killing, so more likes may fall; each one collected counts.
            Assert.True(Data.EventManager.CurrentEvent.Score >= 1);
        }

        /// <summary>
        /// Waits out any preloader, opens the clan scene from the clans button, and gives it a
        /// second to load the chat.
        /// </summary>
        void OpenChat()
        {
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive(), 3f);
            Do("InterfaceController.OnClickClansButton");
            WaitUntil(() => ActiveScene == "Scenes/ClanScene", 3f);
            host.Wait(1f);
        }

        [Fact]
        public void MessagesArriveInTheirTabsAndMarkTheChat()
        {
            EnterGame();
            LoginVk("vk-token-1");
            string other = OtherUser();
            // Type 2 is a private message to the player; after one chat poll the chat notice icon,
            // indexed by E_NoticeType.Chat, is lit.
            Send("messages/send", "type=2&to_user_id=" + User.Id + "&text=just for you", other);
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.chatUpdateTime + 1f);
            Assert.True(Builder.Get<GameObject[]>(NoticeController.Instance, "noticIcons")[(int)E_NoticeType.Chat].activeSelf);

            OpenChat();
            // Tab 2 holds the private message.
            Do("UiChatTabs.OnClickTabButton 2");
            Assert.Contains("just for you", Screen());
            // A type 0 world message arriving while another tab is open lights the world notice,
            // and opening tab 0 turns it off again.
            Send("messages/send", "type=0&to_user_id=0&text=hello world", other);
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.chatUpdateTime + 1f);
            Assert.True(Builder.Get<GameObject>(Live<UiChatTabs>(), "worldNoticeGO").activeSelf);
            Do("UiChatTabs.OnClickTabButton 0");
            Assert.Contains("hello world", Screen());
            Assert.False(Builder.Get<GameObject>(Live<UiChatTabs>(), "worldNoticeGO").activeSelf);
        }

        [Fact]
        public void AWorldMessageCostsCrystalsAndAPrivateOneGoesToItsUser()
        {
            EnterGame();
            LoginVk("vk-token-1");
            OpenChat();
            // Ending an edit with nothing typed must send nothing, so no loading window appears.
            Do("UiChatTabs.OnEndEditInputField x");
            Assert.False(Shown<LoadingWindow>());
            Do("UiChatTabs.inputField.set_text hello all");
            Do("UiChatTabs.OnEndEditInputField x");
            // With no crystals the world message is refused with the few-crystals message.
            Assert.Contains(Localization.Instance.Get("msg_few_cristals"), Screen());
            Do("MessageWindow.OnClickOkButton");

            Data.Crystals = 10;
            // A world message then costs GetWorldMessagePrice, taken from the 10 crystals, and
            // reaches the server's message list.
            long price = ChatController.Instance.GetWorldMessagePrice();
            Do("UiChatTabs.inputField.set_text hello all");
            Do("UiChatTabs.OnEndEditInputField x");
            host.Frames(2);
            Assert.Equal(10 - price, Data.Crystals);
            Assert.Contains("hello all", Send("messages/getList?last_update_time=0", null));

            string other = OtherUser();
            // The test relies on sequential ids: a further new user's id minus one is taken as the
            // id of other.
            int otherId = (int)JObject.Parse(Send("users/create", "").Substring(4))["data"]["user_id"] - 1;
            // A "#id text" message goes privately to that user and switches the chat to the
            // private tab; it shows in that user's message list.
            Do("UiChatTabs.inputField.set_text #" + otherId + " just us");
            Do("UiChatTabs.OnEndEditInputField x");
            host.Frames(2);
            Assert.Equal((int)E_ChatType.Private, Live<UiChatTabs>().ActiveTabIndex);
            Assert.Contains("just us", Send("messages/getList?last_update_time=0", null, other));
        }

        [Fact]
        public void AReplyPrefillsThePrivateAddress()
        {
            EnterGame();
            LoginVk("vk-token-1");
            OpenChat();
            string other = OtherUser();
            Send("messages/send", "type=0&to_user_id=0&text=anyone", other);
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.chatUpdateTime + 1f);
            // Clicking the first active chat cell fills the input with "#", the sender's id and a
            // space, ready for a private reply.
            Do(Nth<UiChatCell>(c => c.gameObject.activeInHierarchy) + ".OnClickButton");
            Assert.Matches("^#\\d+ $", Live<UiChatTabs>().Get<UnityEngine.UI.InputField>("inputField").text);
        }

        [Fact]
        public void TheClanChatTabOpensOnlyForClanMembers()
        {
            EnterGame();
            LoginVk("vk-token-1");
            OpenChat();
            // Without a clan the clan tab refuses the click and the world tab stays active.
            Assert.Contains("can't be clicked", Do("UiChatTabs.OnClickTabButton 1"));
            Assert.Equal((int)E_ChatType.World, Live<UiChatTabs>().ActiveTabIndex);
            // The clan is created on the server; going home and reopening the chat lets the client
            // load it, after which tab 1 opens.
            Send("clans/create", "name=Wolves&description=d");
            Do("ClanController.OnClickHomeButton");
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && GameController.Instance != null, 5f);
            OpenChat();
            Assert.Equal("", Do("UiChatTabs.OnClickTabButton 1"));
            Assert.Equal((int)E_ChatType.Clan, Live<UiChatTabs>().ActiveTabIndex);
        }
    }

    /// <summary>
    /// Extension that reads a component's field by name through Builder.Get, as used on UiChatTabs
    /// for its input field.
    /// </summary>
    static class FieldAccess
    {
        public static T Get<T>(this Component component, string field)
        {
            return Builder.Get<T>(component, field);
        }
    }
}
