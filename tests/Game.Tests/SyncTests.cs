/*
 * Integration tests that run the game against a test server and check the background sync, what it
 * hands out, and the cheat checks. A typical test enters the game, sometimes logs in with a VK
 * token, and seeds the server with gifts, clan gifts, sieges, events or a shifted clock. It then
 * reloads the game, waits for the window or state that should follow, clicks through it and asks
 * the server over Send whether the change was recorded. Server schedules run on the real UTC
 * clock, so SleepUntil blocks the thread, while host.Wait and host.Frame advance game time. The
 * cheat tests tamper with the saved prefs file or the server clock.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The background sync with the server (GameController.NetworkProcess) and what it
    /// hands out, and the cheat checks.</summary>
    public class SyncTests : GameTest
    {
        /// <summary>
        /// Re-reads DataCenter.Instance on every access instead of caching it in a field.
        /// </summary>
        static DataCenter Data { get { return DataCenter.Instance; } }

        /// <summary>
        /// Creates a clan for the logged-in user and returns its server id, which the clan gift
        /// test passes to Server.AddClanGift.
        /// </summary>
        int CreateClan(string name)
        {
            Assert.StartsWith("200", Send("clans/create", "name=" + name + "&description=d"));
            // The reply starts with a status code, so the first four characters are cut before
            // parsing. For example, "200 {...}" becomes "{...}", and data.clan.id is then read
            // from that JSON.
            return (int)JObject.Parse(Send("clans/members/getClan", null).Substring(4))["data"]["clan"]["id"];
        }

        [Fact]
        public void TheLoopTakesTheServerTimeChecksCheatsAndSendsTheHighestStage()
        {
            EnterGame();
            Assert.NotEqual(0, ChatController.LastReceivedTime);
            Assert.Contains("\"is_cheat\":false", Send("users/getCheat", null));
            // Setting the enemy number one past the stage's enemy count makes the next kill lead
            // to the boss.
            Data.StageManager.CurrentEnemyNumber = Data.StageManager.EnemyCountInStage + 1;
            // At level 100 the hero's taps kill quickly enough for the short waits below.
            HeroLevel(100);
            TapUntilDead();
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            TapUntilDead();
            WaitUntil(() => Data.StageManager.CurrentStage == 2, 5f);
            // Reaching stage 2 does not sync the highest stage at once. It is sent only when the
            // network loop next runs, one networkUpdateTime later.
            Assert.False(Statistics.IsSyncHighestStage);
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.networkUpdateTime + 1f);
            Assert.True(Statistics.IsSyncHighestStage);

            // Going one crystal over the configured crystalsAmount is what the check after the
            // reload flags. The server must then report is_cheat true.
            Data.Crystals = SingletonScriptableObject<GameConfig>.Instance.crystalsAmount + 1;
            ReloadGame();
            host.Wait(1f);
            Assert.True(CheatController.IsCheat);
            Assert.Contains("\"is_cheat\":true", Send("users/getCheat", null));
        }

        [Fact]
        public void ATimeLimitedRewardIsGivenOnce()
        {
            EnterGame(limitedGift: true);
            WaitUntil(() => Shown<GiftWindow>(), 3f);
            var reward = Data.LimitedRewardManager.LimitedRewards[0];
            Do("GiftWindow.OnClickGetButton");
            Assert.True(reward.IsCollected);
            // The reward may be paid in cached crystals or time travel potions, so only their sum
            // is checked.
            Assert.True(Data.CachedCrystals + Data.TimeTravelPotion > 0);
            ReloadGame();
            host.Wait(2f);
            // After a reload the collected reward must not open the gift window again.
            Assert.False(Shown<GiftWindow>());
        }

        [Fact]
        public void AServerGiftIsShownAndUsed()
        {
            EnterGame();
            LoginVk("vk-token-1");
            Server.AddGift(User.Id, 0, (int)E_GiftCurrency.Crystals, 10);
            ReloadGame();
            WaitUntil(() => Shown<GiftWindow>(), 3f);
            Do("GiftWindow.OnClickGetButton");
            WaitUntil(() => !Shown<GiftWindow>(), 2f);
            // The server gift was 10 crystals, so exactly 10 must land in the cached crystals.
            Assert.Equal(10, Data.CachedCrystals);
            Assert.Contains("\"gifts\":[]", Send("gifts/get", null));
        }

        [Fact]
        public void TheClanLeadersGiftIsShownAndTaken()
        {
            EnterGame();
            LoginVk("vk-token-1");
            int clan = CreateClan("Wolves");
            Server.AddClanGift(clan, 1);
            // The gift's expected value is read from the local clan gift table, entry 1, first
            // gift. The test requires that gift to be paid in crystals.
            var gift = Data.ClanGiftManager.GetClanGift(1).gifts[0];
            Assert.Equal(E_GiftCurrency.Crystals, gift.currency);
            ReloadGame();
            WaitUntil(() => Shown<GiftWindow>(), 3f);
            Do("GiftWindow.OnClickGetButton");
            WaitUntil(() => !Shown<GiftWindow>(), 2f);
            Assert.Equal((long)gift.value, Data.CachedCrystals);
            // After the gift is taken, the server's clan_gift_type drops back to 0.
            Assert.Contains("\"clan_gift_type\":0", Send("clans/members/getClanGift", null));
        }

        [Fact]
        public void TheWinnerOfASiegeSeesTheVictoryThenTakesTheChest()
        {
            EnterGame();
            LoginVk("vk-token-1");
            CreateClan("Wolves");
            Send("clans/members/addRubies", "count=1000");
            var now = DateTime.UtcNow;
            var siegeStart = now.AddSeconds(1);
            var siegeEnd = now.AddSeconds(2);
            // Preparation began a minute ago, the siege starts in 1 s and ends in 2 s. The join
            // below therefore falls in the prepare phase.
            int siege = Server.AddSiege(new GameServer.SiegeSchedule { PrepareTime = now.AddMinutes(-1), StartTime = siegeStart, EndTime = siegeEnd });
            Assert.StartsWith("200", Send("clans/owner/siege/join", "siege_id=" + siege + "&building_id=1"));
            // The 0.1 s margin after the start keeps the attack from being rejected as too early.
            SleepUntil(siegeStart.AddSeconds(0.1));
            Assert.StartsWith("200", Send("clans/members/siege/attack", "siege_id=" + siege + "&damage=500"));
            // Sleeping past the end means the reload below finds a finished siege with a result
            // waiting.
            SleepUntil(siegeEnd.AddSeconds(0.1));

            ReloadGame();
            WaitUntil(() => Shown<SiegeVictoryWindow>(), 3f);
            Do("SiegeVictoryWindow.OnClickOkButton");
            WaitUntil(() => Shown<GiftChestWindow>(), 2f);
            host.Wait(2f);
            Do("GiftChestWindow.OnClickGetButton");
            WaitUntil(() => !Shown<GiftChestWindow>(), 2f);
            // Once the chest is taken, the server's siege result no longer names a siege.
            Assert.Contains("\"siege_id\":0", Send("clans/members/siege/getResult", null));
        }

        [Fact]
        public void AnEventRankIsRewardedOnce()
        {
            EnterGame();
            LoginVk("vk-token-1");
            var now = DateTime.UtcNow;
            // The event started an hour ago and ends 1 s from now.
            int id = Server.AddEvent(new GameServer.EventSchedule { Type = 0, StartTime = now.AddHours(-1), EndTime = now.AddSeconds(1) });
            Assert.StartsWith("200", Send("events/join", "event_id=" + id));
            Assert.StartsWith("200", Send("events/setScore", "event_id=" + id + "&score=5"));
            // This is 0.2 s after the event's end, so the reload sees it as finished.
            SleepUntil(now.AddSeconds(1.2));
            ReloadGame();
            WaitUntil(() => Shown<EventRewardWindow>(), 3f);
            // Every gift in the rank-1 reward must show on screen as a valueText line, in its
            // currency's localized format.
            foreach (var gift in Data.EventManager.GetEventReward(1).gifts)
                Assert.Contains("/valueText: " + string.Format(Localization.Instance.Get("gift_currency_" + (int)gift.currency), gift.GetValueDisplay()), Screen());
            Do("EventRewardWindow.OnClickGetButton");
            WaitUntil(() => !Shown<EventRewardWindow>(), 2f);
            Assert.Contains("\"rewards\":[]", Send("events/getRewards", null));
        }

        [Fact]
        public void GainPointsAreSpreadOverTheSupporters()
        {
            EnterGame();
            LoginVk("vk-token-1");
            Data.CachedGainPoint = 3;
            ReloadGame();
            WaitUntil(() => Shown<GainPointWindow>(), 3f);
            // A cached 3 points must be spread across the supporters, summing to 3, and the cache
            // must be emptied.
            Assert.Equal(3, Data.SupporterManager.SupporterData.Sum(s => s.GainPoint));
            Assert.Equal(0, Data.CachedGainPoint);
        }

        static void SleepUntil(DateTime time)
        {
            // If the target time has already passed the wait is negative. The guard skips
            // Thread.Sleep, which throws on a negative span.
            var wait = time - DateTime.UtcNow;
            if (wait > TimeSpan.Zero)
                System.Threading.Thread.Sleep(wait);
        }

        [Fact]
        public void TheEventButtonFollowsTheEventFromWaitToStartToEnd()
        {
            EnterGame();
            // The event starts 3 s from now and lasts 2 s, so one game second after the reload it
            // is still waiting.
            var start = DateTime.UtcNow.AddSeconds(3);
            var end = start.AddSeconds(2);
            Server.AddEvent(new GameServer.EventSchedule { Type = 1, StartTime = start, EndTime = end });
            var seen = new System.Collections.Generic.List<E_EventStatus>();
            ReloadGame();
            host.Wait(1f);
            Assert.True(InterfaceController.Instance.EventButton.gameObject.activeSelf);
            Assert.Equal(E_EventStatus.Wait, Data.EventManager.CurrentEvent.EventStatus);
            SleepUntil(end.AddSeconds(0.2));
            // Frames are stepped one at a time and each non-Wait status is recorded the first time
            // it is seen. A null current event counts as Wait. Although real time is already past
            // the end, the game must still pass through Start before End.
            for (int i = 0; i < 63; i++)
            {
                host.Frame();
                var status = Data.EventManager.CurrentEvent != null ? Data.EventManager.CurrentEvent.EventStatus : E_EventStatus.Wait;
                if (status != E_EventStatus.Wait && !seen.Contains(status))
                    seen.Add(status);
            }
            Assert.Equal(new[] { E_EventStatus.Start, E_EventStatus.End }, seen);
            // At its end the event is polled until the server has no current event.
            Assert.Null(Data.EventManager.CurrentEvent);
            Assert.False(InterfaceController.Instance.EventButton.gameObject.activeSelf);
        }

        [Fact]
        public void TheSiegeButtonFollowsAJoinedSiegeFromItsJoinPhaseToItsEnd()
        {
            EnterGame();
            LoginVk("vk-token-1");
            CreateClan("Wolves");
            Send("clans/members/addRubies", "count=1000");
            var now = DateTime.UtcNow;
            var start = now.AddSeconds(3);
            // The siege starts 3 s from now and ends 5 s from now, so the reload one game second
            // later sees the prepare phase.
            var end = now.AddSeconds(5);
            int siege = Server.AddSiege(new GameServer.SiegeSchedule { PrepareTime = now.AddMinutes(-1), StartTime = start, EndTime = end });
            Assert.StartsWith("200", Send("clans/owner/siege/join", "siege_id=" + siege + "&building_id=1"));
            ReloadGame();
            host.Wait(1f);
            Assert.Equal(siege, Data.SiegeManager.Siege.Id);
            Assert.Equal(E_SiegeStatus.PREPARE, Data.SiegeManager.Siege.Status);
            Assert.True(InterfaceController.Instance.SiegeButton.gameObject.activeSelf);

            // In the join phase the window counts down to the start, and the attack is off.
            Do("InterfaceController.OnClickSiegeButton");
            Assert.Contains(string.Format(Localization.Instance.Get("siege_timer_to_start"), "0:0"), Screen());
            Assert.Contains(string.Format(Localization.Instance.Get("siege_attack"), 0, 3), Screen());
            // Do reports a button that is not interactable instead of clicking it.
            Assert.Contains("can't be clicked", Do("SiegeInfoWindow.OnClickAttackButton"));

            SleepUntil(start.AddSeconds(0.2));
            // Just over a game second lets the sync notice that the start time has passed.
            host.Wait(1.1f);
            Assert.Equal(E_SiegeStatus.Start, Data.SiegeManager.Siege.Status);
            Assert.Contains(string.Format(Localization.Instance.Get("siege_timer_to_end"), "0:"), Screen());
            // After the start the window's attackButton must have become interactable.
            Assert.True(Builder.Get<UnityEngine.UI.Button>(WindowManager.Instance.GetWindow<SiegeInfoWindow>(), "attackButton").interactable);
            Do("SiegeInfoWindow.OnClickCloseButton");

            // At its end the siege is polled until the server has no current siege, and the
            // result comes without a reload.
            SleepUntil(end.AddSeconds(0.2));
            // After the end the siege is polled again until the server reports none. The 2.1 s
            // allows for that polling.
            host.Wait(2.1f);
            Assert.Null(Data.SiegeManager.Siege);
            Assert.False(InterfaceController.Instance.SiegeButton.gameObject.activeSelf);
            WaitUntil(() => Shown<GiftChestWindow>(), 3f);
        }

        [Fact]
        public void AValueAlteredOutsideTheGameMarksTheUserAsACheater()
        {
            EnterGame();
            PlayerPrefs.Save();
            // The prefs file is compared before and after the gold change. The first key whose
            // stored value differs is taken as the gold entry.
            var before = JObject.Parse(File.ReadAllText(PlayerPrefs.FilePath));
            Data.Gold = 12345;
            PlayerPrefs.Save();
            var after = JObject.Parse(File.ReadAllText(PlayerPrefs.FilePath));
            var gold = after.Properties().First(p => !JToken.DeepEquals(p.Value, before[p.Name])).Name;
            // Only the first four characters of the stored value are replaced, so the value stays
            // the same length but no longer matches.
            after[gold] = "AAAA" + ((string)after[gold]).Substring(4);
            File.WriteAllText(PlayerPrefs.FilePath, after.ToString());
            // Reassigning the same path to PlayerPrefs.FilePath comes before the reads below,
            // which see the tampered value.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;

            // The altered gold reads as 0. The cheat flag is set and the obscured-cheat count is
            // exactly 1.
            Assert.Equal(0, Data.Gold);
            Assert.True(CheatController.IsCheat);
            Assert.Equal(1, CheatController.ObscuredCheatCount);
            // The cheat reaches the server only with the next network update.
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.networkUpdateTime + 1f);
            Assert.Contains("\"is_cheat\":true", Send("users/getCheat", null));
        }

        [Fact]
        public void AGameRunningAheadOfTheServerIsCaughtAsASpeedHack()
        {
            EnterGame();
            // Each server time arrives 61 s behind the one before, while the game clock stands.
            int step = 1;
            // The lambda reads step on every call, so each increment pushes the server time
            // another 61 s back. Step 1 gives 61 s behind, and step 2 gives 122 s.
            Server.Clock = () => DateTime.UtcNow.AddSeconds(-61 * step);
            // The time error must appear within one chat update interval plus a second.
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("error_time")), SingletonScriptableObject<GameConfig>.Instance.chatUpdateTime + 1f);
            // Each OK click dismisses the error and moves the server further back. The loop stops
            // as soon as a speed hack is counted, or after maxSpeedHackDetected + 1 steps.
            for (; step <= SingletonScriptableObject<GameConfig>.Instance.maxSpeedHackDetected + 1 && CheatController.SpeedHackCount == 0; step++)
                Do("MessageWindow.OnClickOkButton");
            // The speed hack must be counted exactly once and must set the cheat flag.
            Assert.Equal(1, CheatController.SpeedHackCount);
            Assert.True(CheatController.IsCheat);
        }
    }
}
