/*
 * Builds a clan on the test server through Send, schedules sieges with Server.AddSiege relative to
 * now, and polls the server until a siege changes status. It then checks the clan scene's map and
 * building window, the siege window and the siege scene, and the buffs an owned building gives.
 * Server replies begin with a status code such as "200" or "409", and the JSON is read from the
 * fifth character on with JObject. The helpers build on each other: ClanWithRubies logs in and
 * creates the clan that TakeBuilding and InRunningSiege need.
 */
using System;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sieges and clan buildings: the map, a building's details, joining, the siege
    /// window, the attack scene, and the buffs of an owned building.</summary>
    public class SiegeTests : GameTest
    {
        static DataCenter Data { get { return DataCenter.Instance; } }

        /// <summary>
        /// Localised text for a key, used to build the strings the screen is expected to show.
        /// </summary>
        static string Text(string key)
        {
            return Localization.Instance.Get(key);
        }

        /// <summary>
        /// Enters the game, logs in, creates the clan and puts the given rubies in its total; each
        /// step must answer 200.
        /// </summary>
        void ClanWithRubies(long rubies)
        {
            EnterGame();
            LoginVk("vk-token-1");
            Assert.StartsWith("200", Send("clans/create", "name=Wolves&description=d"));
            Assert.StartsWith("200", Send("clans/members/addRubies", "count=" + rubies));
        }

        /// <summary>A siege open for joining; it starts and ends the given seconds from now.</summary>
        int Siege(double startIn, double endIn)
        {
            // Preparation began a minute ago, so joining is open at once; for example Siege(0.5,
            // 1.5) starts half a second from now and lasts one second.
            var now = DateTime.UtcNow;
            return Server.AddSiege(new GameServer.SiegeSchedule { PrepareTime = now.AddMinutes(-1), StartTime = now.AddSeconds(startIn), EndTime = now.AddSeconds(endIn) });
        }

        static void SleepUntilStatus(Func<string> reply, string status)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, until the reply holds "status":
            // followed by the given text; on timeout it returns quietly, so the caller's next
            // check is what fails.
            for (int i = 0; i < 100 && !reply().Contains("\"status\":" + status); i++)
                System.Threading.Thread.Sleep(100);
        }

        /// <summary>The player's clan takes the building in a short siege.</summary>
        void TakeBuilding(int buildingId)
        {
            // Waits for status 1 before the attack is sent, then for status 0 followed by a zero
            // start_time, the reply once the siege is over.
            int siege = Siege(0.5, 1.5);
            Assert.StartsWith("200", Send("clans/owner/siege/join", "siege_id=" + siege + "&building_id=" + buildingId));
            SleepUntilStatus(() => Send("clans/members/siege/getCurrent", null), "1");
            Assert.StartsWith("200", Send("clans/members/siege/attack", "siege_id=" + siege + "&damage=5"));
            SleepUntilStatus(() => Send("clans/members/siege/getCurrent", null), "0,\"start_time\":0");
        }

        /// <summary>The player's clan joined the watchtower's siege, which has started; the
        /// game shows its button.</summary>
        int InRunningSiege(double endIn)
        {
            // Joins the siege on building 1; ReloadGame makes the game read the running siege at
            // start, which shows the siege button.
            ClanWithRubies(100);
            int siege = Siege(0.5, endIn);
            Assert.StartsWith("200", Send("clans/owner/siege/join", "siege_id=" + siege + "&building_id=1"));
            SleepUntilStatus(() => Send("clans/members/siege/getCurrent", null), "1");
            ReloadGame();
            WaitUntil(() => InterfaceController.Instance.SiegeButton.gameObject.activeSelf, 3f);
            return siege;
        }

        void EnterClans()
        {
            Do("InterfaceController.OnClickClansButton");
            WaitUntil(() => ActiveScene == "Scenes/ClanScene" && !SceneController.Instance.Preloader.IsActive()
                && !Shown<LoadingWindow>() && ClanController.Instance.PageUiTabs.IsInit, 5f);
        }

        void OpenMap()
        {
            // Tab 2 of the clan page is the map.
            Do("ClanController.pageUiTabs.OnClickTabButton 2");
            WaitUntil(() => !Shown<LoadingWindow>(), 3f);
        }

        [Fact]
        public void TheMapColoursEachBuildingByItsOwner()
        {
            // Buys and sets colour 3 before taking building 2, so the map has an owner colour to
            // show.
            ClanWithRubies(1000);
            Assert.StartsWith("200", Send("clans/owner/buyColor", "color_id=3"));
            Assert.StartsWith("200", Send("clans/owner/setColor", "color_id=3"));
            TakeBuilding(2);
            EnterClans();
            OpenMap();
            // Map items are zero-based against building ids: item 1 is building 2, which shows a
            // flag in clanColors[3], while item 0, building 1, has no owner and no flag.
            Assert.StartsWith("=> True", Do("UiMapItem[1].flagImage.gameObject.get_activeSelf"));
            Assert.StartsWith("=> " + SingletonScriptableObject<GameConfig>.Instance.clanColors[3], Do("UiMapItem[1].flagImage.get_color"));
            Assert.StartsWith("=> False", Do("UiMapItem[0].flagImage.gameObject.get_activeSelf"));
        }

        [Fact]
        public void TheOwnerJoinsASiegeAtABuildingOnceTheClanHasTheRubies()
        {
            ClanWithRubies(100);
            int siege = Siege(60, 120);
            EnterClans();
            OpenMap();
            // Item 2 is building 3, which has no owner and names its effect with a value of 10.
            Do("UiMapItem[2].OnClickButton");
            WaitUntil(() => Shown<BuildingInfoWindow>(), 3f);
            var screen = Screen();
            Assert.Contains(Text("building_name_3"), screen);
            Assert.Contains(Text("building_owner_no"), screen);
            Assert.Contains(string.Format(Text("building_effect_SupportersDamage"), 10).Trim(), screen);

            // The clan's 100 rubies are too few for the barracks.
            Do("BuildingInfoWindow.OnClickJoinButton");
            // The barracks cost 300 rubies and the clan has 100, so joining only shows the price
            // message.
            Assert.Contains(string.Format(Text("msg_siege_high_price"), 300), Screen());
            Do("MessageWindow.OnClickOkButton");
            Do("BuildingInfoWindow.OnClickCloseButton");

            // Raises the total to 300 and reloads the clan scene, so the window reads the new
            // total.
            Assert.StartsWith("200", Send("clans/members/addRubies", "count=200"));
            SceneController.Instance.LoadScene("Scenes/ClanScene");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && ClanController.Instance.PageUiTabs.IsInit && !Shown<LoadingWindow>(), 5f);
            OpenMap();
            Do("UiMapItem[2].OnClickButton");
            WaitUntil(() => Shown<BuildingInfoWindow>(), 3f);
            Do("BuildingInfoWindow.OnClickJoinButton");
            Assert.Contains(string.Format(Text("msg_siege_join_q"), 300), Screen());
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => Screen().Contains(Text("msg_siege_join")), 3f);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);

            // After joining, the server reports the siege as joined at building 3, and the clan's
            // 300 rubies are spent down to 0.
            var current = JObject.Parse(Send("clans/members/siege/getCurrent", null).Substring(4))["data"]["siege"];
            Assert.Equal(siege, (int)current["id"]);
            Assert.True((bool)current["is_join"]);
            Assert.Equal(3, (int)current["building"]["id"]);
            Assert.Contains("\"total_rubies\":0", Send("clans/members/getClan", null));
        }

        [Fact]
        public void AnAttackAddsItsScoreToTheLeaderboardAndWaitsItsCooldown()
        {
            // A siege running for 120 seconds, long enough for a full attack and the return to the
            // game.
            int siege = InRunningSiege(120);

            Do("InterfaceController.OnClickSiegeButton");
            WaitUntil(() => Screen().Contains("(Clone)/text: 1. VK user"), 3f);
            // The attack text is filled with 0 and 3; once the siege scene is entered, 2 attacks
            // remain.
            Assert.Contains(string.Format(Text("siege_attack"), 0, 3), Screen());
            Do("SiegeInfoWindow.OnClickAttackButton");
            WaitUntil(() => ActiveScene == "Scenes/SiegeScene" && Enemy != null && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            Assert.Equal(2, (int)Data.SiegeManager.Siege.RemainsAttack);

            var position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
            // Five taps on the enemy and a wait of just over a second give a score above zero.
            for (int i = 0; i < 5; i++)
                host.Tap(position.x, position.y);
            host.Wait(1.1f);
            // A device with a decimal comma sends the score all the same.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting writes decimals with a comma; the culture is put back in finally
            // so later tests keep their own.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Do("SiegeController.OnClickAbortButton");
                Do("MessageWindow.OnClickOkButton");
                WaitUntil(() => Screen().Contains("Score"), 3f);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            // The leaderboard for this siege and building shows a damage above zero for the first
            // member.
            var members = JObject.Parse(Send("clans/members/siege/getLeaderboard", "siege_id=" + siege + "&building_id=1").Substring(4))["data"]["members"];
            Assert.True((double)members[0]["damage"] > 0);

            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && GameController.Instance != null && !SceneController.Instance.Preloader.IsActive(), 5f);
            host.Wait(1f);
            Do("InterfaceController.OnClickSiegeButton");
            // Back in the game, the attack button cannot be clicked while the attack waits its
            // cooldown.
            Assert.Contains("can't be clicked", Do("SiegeInfoWindow.OnClickAttackButton"));
        }

        [Fact]
        public void AnAttackPastTheSiegesEndGoesBackToTheGame()
        {
            // The siege ends two seconds from its creation; AttackSiege is called directly instead
            // of through the window.
            InRunningSiege(2);
            GameController.Instance.AttackSiege();
            WaitUntil(() => ActiveScene == "Scenes/SiegeScene" && Enemy != null, 5f);
            // Waiting for the ended status first makes sure the score is sent after the siege is
            // over.
            SleepUntilStatus(() => Send("clans/members/siege/getCurrent", null), "0,\"start_time\":0");

            // The attack's time runs out; the server answers that the siege is over.
            host.Wait(SingletonScriptableObject<GameConfig>.Instance.siegeAttakTime);
            WaitUntil(() => Screen().Contains(Text("error_425")), 3f);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && GameController.Instance != null, 5f);
        }

        [Fact]
        public void AnOwnedBuildingBuffsTheClansMembers()
        {
            ClanWithRubies(100);
            // Taken before the building is owned; for example 2.0 becomes 2.1 after the 5 percent
            // buff.
            float damage = Data.AllDamageModifier;
            TakeBuilding(1);
            // The reload lets the game load the owned building and apply its buffs.
            ReloadGame();
            WaitUntil(() => Data.BuildingManager.OwnedBuilding != null, 3f);
            Assert.Equal(1, Data.BuildingManager.OwnedBuilding.id);
            Assert.Equal(damage * 1.05f, Data.AllDamageModifier, 4);
            Assert.Equal(0.05f, (float)Data.BuildingManager.GoldModifier);
        }
    }
}
