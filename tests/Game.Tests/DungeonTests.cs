/*
 * Drives the dungeon feature end to end through a running game host. Each test reaches the dungeon
 * list in the clan scene through EnterDungeon, then checks state held by DungeonManager,
 * DataCenter and Statistics. Clicks go through Do with "Type.method args" strings, and WaitUntil
 * polls a condition up to a time limit between steps, so each click depends on the previous scene
 * having finished loading. The tests cover the cooldown after leaving, the stage-by-stage fight
 * with a boss timeout, and the crystal reward paid on exit.
 */
using System;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Dungeons: choosing and starting one, the fight, and its reward.</summary>
    public class DungeonTests : GameTest
    {
        /// <summary>
        /// Shorthand for the DataCenter singleton, read through the getter on every access so it
        /// follows whichever instance is current after a scene load.
        /// </summary>
        static DataCenter Data { get { return DataCenter.Instance; } }

        /// <summary>
        /// Walks the UI from a fresh game into dungeon id: clans button, wait for the clan scene,
        /// dungeon tab 3, pick the dungeon, attack, then wait until the dungeon scene has a live
        /// enemy.
        /// </summary>
        void EnterDungeon(int id)
        {
            EnterGame();
            LoginVk("vk-token-1");
            Do("InterfaceController.OnClickClansButton");
            // The clan scene counts as ready only when the preloader and the loading window are
            // gone and the tab pages report IsInit, which the tab click on the next line needs.
            WaitUntil(() => ActiveScene == "Scenes/ClanScene" && !SceneController.Instance.Preloader.IsActive() && !Shown<LoadingWindow>() && ClanController.Instance.PageUiTabs.IsInit, 5f);
            Do("ClanController.pageUiTabs.OnClickTabButton 3");
            Do("UiDungeonTabContent.OnClickDungeonButton " + id);
            Do("UiDungeonTabContent.OnClickAttackDungeonButton");
            WaitUntil(() => ActiveScene == "Scenes/DungeonScene" && Enemy != null && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
        }

        [Fact]
        public void ADungeonStartsAndWaitsItsCooldown()
        {
            EnterDungeon(1);
            Assert.Equal(1, DungeonManager.CurrentDungeonId);
            Assert.Equal(E_GameMode.Dungeon, Data.GameMode);
            Assert.Equal(1, Statistics.DungeonCount);
            // Starting a dungeon sets its cooldown deadline, in UTC ticks, to a moment still in
            // the future.
            Assert.True(DungeonManager.RollbackDateTime > DateTime.UtcNow.Ticks);
            // The first enemy id of the dungeon's own location must be among the loaded enemies,
            // so the fight uses that location's enemies.
            Assert.Contains(Data.LocationManager.Locations[Data.DungeonManager.CurrentDungeon.locationId].enemyIds[0], ObjectManager.Instance.Enemies.Keys);

            Do("DungeonController.OnClickExitButton");
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => ActiveScene == "Scenes/ClanScene" && !SceneController.Instance.Preloader.IsActive() && !Shown<LoadingWindow>() && ClanController.Instance.PageUiTabs.IsInit, 5f);
            Do("ClanController.pageUiTabs.OnClickTabButton 3");
            // The waits of just over a second let the tab redraw before Screen is read; while the
            // cooldown runs the Enter label is absent.
            host.Wait(1.1f);
            Assert.DoesNotContain("Enter", Screen());
            long rollback = DungeonManager.RollbackDateTime;
            // A blocked click answers "can't be clicked" and must leave both the deadline and the
            // scene unchanged.
            Assert.Contains("! attackButton can't be clicked", Do("UiDungeonTabContent.OnClickAttackDungeonButton"));
            host.Wait(0.5f);
            Assert.Equal(rollback, DungeonManager.RollbackDateTime);
            Assert.Equal("Scenes/ClanScene", ActiveScene);
            // Moving the deadline to now ends the cooldown, and after the next redraw the Enter
            // label returns.
            DungeonManager.RollbackDateTime = DateTime.UtcNow.Ticks;
            host.Wait(1.1f);
            Assert.Contains("Enter", Screen());
        }

        [Fact]
        public void TheDungeonIsFoughtStageByStageWithWeakPointsAndAVideoRetry()
        {
            EnterDungeon(0);
            var config = SingletonScriptableObject<GameConfig>.Instance;
            // A probability of 1 makes every weak-point roll succeed, so the boss is sure to show
            // one.
            config.baseWeakPointProbability = 1f;
            var position = config.enemyPosition;
            // Regular enemies are killed until CurrentEnemyNumber passes EnemyCountInStage; with a
            // count of 10 the loop runs for numbers 1 to 10 and stops at 11, which the next assert
            // expects to be the boss.
            while (Data.StageManager.CurrentEnemyNumber <= Data.StageManager.EnemyCountInStage)
            {
                TapUntilDead(2000);
                WaitUntil(() => Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            }
            Assert.Equal(E_EnemyType.Boss, Enemy.EnemyType);
            var weakPoint = Live<WeakPointGenerator>().GetWeakPoint();
            WaitUntil(() => weakPoint.IsShow, 5f);
            double hp = Enemy.Hp;
            host.Tap(weakPoint.transform.position.x, weakPoint.transform.position.y);
            Assert.True(Enemy.Hp < hp);

            // The boss runs out its timer: a video buys another try.
            host.Wait(Data.BossTime);
            WaitUntil(() => Shown<MessageWindow>(), 3f);
            host.Wait(0.5f);
            // The timeout window pauses the game by setting timeScale to 0; accepting it restores
            // 1 within three frames, counts one ad and keeps the boss alive.
            Assert.Equal(0f, Time.timeScale);
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, DungeonManager.AdsUsedCount);
            Assert.Equal(E_EnemyStatus.Alive, Enemy.EnemyStatus);
            // An empty reply from Do means the boss button click was accepted.
            Assert.Equal("", Do("UiStageInfoView.OnClickBossButton"));
        }

        [Fact]
        public void ClearedStagesPayCrystalsAndTheRewardLeadsBackToTheClans()
        {
            EnterDungeon(0);
            // A level-500 hero kills fast enough for the 2000-tap limit; the loop is also capped
            // at 100 kills so a stuck stage cannot loop forever.
            HeroLevel(500);
            for (int i = 0; i < 100 && Data.StageManager.CurrentStage < 3; i++)
            {
                TapUntilDead(2000);
                WaitUntil(() => Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            }
            Do("DungeonController.OnClickExitButton");
            Do("MessageWindow.OnClickOkButton");
            var dungeon = Data.DungeonManager.CurrentDungeon;
            // Reaching stage 3 means stages 1 and 2 are cleared, each paying reward divided by
            // dungeonStageCount with integer division first: a reward of 300 over 10 stages pays
            // 30 each, so 60.
            int reward = (int)dungeon.reward / (int)SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount * 2;
            Assert.Equal(reward, Data.Crystals);
            Assert.True(Shown<DungeonRewardWindow>());
            host.Wait(2f);
            Do("DungeonRewardWindow.OnClickGetButton");
            WaitUntil(() => ActiveScene == "Scenes/ClanScene", 5f);
        }
    }
}
