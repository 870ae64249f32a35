/*
 * Drives the reward paths through the command host. Clock-based rewards are set up by writing tick
 * stamps or play time into DataCenter, then waiting about 1.1 s or more for the game's periodic
 * check to react. Notice badges and other private UI state are read through Builder.Get by field
 * name. Paid amounts are checked against the game's formulas, first in the cached balance and
 * then, after a wait, in the spendable balance.
 */
using System;
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rewards: the offline bonus, daily reward, activity bonus, achievements, rating
    /// and the notice badges.</summary>
    public class RewardsTests : GameTest
    {
        static DataCenter Data { get { return DataCenter.Instance; } }

        [Fact]
        public void TimeAwayShowsTheOfflineBonusAndItsWindowPaysIt()
        {
            EnterGame();
            // The first entry's bonus (no time stamped yet) is put aside: two hours away count.
            DataCenter.OfflineBonusGold = 0;
            // OfflineTime is backdated between pause and resume, so resuming measures two hours
            // away.
            Do("pause");
            Data.OfflineTime = DateTime.UtcNow.AddHours(-2).Ticks;
            Do("resume");
            host.Wait(1.1f);
            Assert.True(DataCenter.OfflineBonusGold > 0);
            double bonus = DataCenter.OfflineBonusGold;
            // The hero's hits count as critical by the critical chance, at the critical modifier.
            var config = SingletonScriptableObject<GameConfig>.Instance;
            double hp = config.GetEnemyHp(Data.StageManager.CurrentStage);
            // Expected hit value: with a chance of 0.1 and a modifier of 10, hero damage counts
            // 0.1 × 10 + 1 − 0.1 = 1.9 times, plus supporter damage.
            double damage = Data.CurrentSupportsDamage + Data.CurrentHeroDamage * (Data.CriticalChance * Data.CriticalDamageModifier + 1 - Data.CriticalChance);
            // Expected bonus is gold per kill × gold modifier × 7200 s ÷ (hp / damage + 0.5); the
            // ratio to the real bonus must be 1 to three decimals.
            Assert.Equal(1, bonus / (config.GetEnemyGold(Data.StageManager.CurrentStage, hp) * Data.GoldModifier * 7200 / (hp / damage + 0.5)), 3);
            Assert.True(Get<UnityEngine.UI.Button>(InterfaceController.Instance, "offlineBonusButton").gameObject.activeSelf);

            Do("InterfaceController.OnClickOfflineBonusButton");
            Assert.True(Shown<OfflineBonusWindow>());
            Assert.Contains("OfflineBonusWindow/rewardText: " + bonus.ToDecimalDisplay(), Screen());
            // Empty output means the ads button was clickable; watching doubles the bonus and
            // rounds it up into cached gold, so 10.3 becomes 21.
            Assert.Equal("", Do("OfflineBonusWindow.OnClickAdsButton"));
            host.Frames(3);
            Assert.Equal(Math.Ceiling(bonus * 2), Data.CachedGold);
            Assert.True(Shown<GotGiftWindow>());
            Assert.Equal(0, DataCenter.OfflineBonusGold);
            // After eight seconds the cached gold has moved into Gold.
            host.Wait(8f);
            Assert.Equal(Math.Ceiling(bonus * 2), Data.Gold);
        }

        [Fact]
        public void QuittingStampsTheTimeSoAShortAbsenceBringsNoOfflineBonus()
        {
            EnterGame();
            // Collecting the bonus from the first entry clears it first, so only the restart
            // decides the next one.
            Do("InterfaceController.OnClickOfflineBonusButton");
            Do("OfflineBonusWindow.OnClickOkButton");
            // Played for two hours since the bonus was taken, then quit.
            Data.OfflineTime = DateTime.UtcNow.AddHours(-2).Ticks;
            // Restart quits the program, which stamps the time, so the two-hour-old stamp is
            // replaced and the absence counts under a minute.
            Restart();
            WaitUntil(() => GameController.Instance != null && Enemy != null && Enemy.EnemyStatus == E_EnemyStatus.Alive, 20f);
            host.Wait(1.1f);
            Assert.True(Data.GetOfflineTimeSeconds() < 60);
            Assert.Equal(0, DataCenter.OfflineBonusGold);
        }

        [Fact]
        public void TheDailyRewardIsPaidOnceADay()
        {
            EnterGame();
            Do("InterfaceController.OnClickDailyButton");
            Assert.True(Shown<DailyWindow>());
            // The window opens on tab 1, the daily reward.
            Assert.Equal(1, WindowManager.Instance.GetWindow<DailyWindow>().UiTabs.ActiveTabIndex);
            // The first day pays the gold of the current stage's monsters.
            double gold = Data.CachedGold;
            Do("UiDailyRewardTabContent.OnClickDailyRewardButton 0");
            WaitUntil(() => Shown<GotGiftWindow>(), 3f);
            Assert.Equal(1, Data.CollectDailyRewardCount);
            // The stamp, read from ticks, must fall on today's UTC date.
            Assert.Equal(DateTime.UtcNow.Date, ((long)Data.LastDailyRewardTime).ToDateTime().Date);
            Assert.Equal(gold + Math.Ceiling(Data.TotalStageMonsterGold(Data.StageManager.CurrentStage)), Data.CachedGold);

            Do("GotGiftWindow.OnClickCloseButton");
            // A second press on the same day is refused: the count stays 1 and no reward is due.
            Do("UiDailyRewardTabContent.OnClickDailyRewardButton 1");
            host.Wait(1f);
            Assert.Equal(1, Data.CollectDailyRewardCount);
            Assert.False(GameController.Instance.CheckDailyReward());
        }

        [Fact]
        public void TheActivityBonusIsCollectedOncePlayTimeReachesIt()
        {
            EnterGame();
            var first = Data.ActivityBonusManager.ActivityBonuses[0];
            // Play time is two seconds short, so the button is refused until the 2.5 s wait passes
            // the condition.
            Data.InGameTodayTime = first.condition - 2;
            Do("InterfaceController.OnClickDailyButton");
            Do("DailyWindow.uiTabs.OnClickTabButton 0");
            Assert.Contains("can't be clicked", Do("UiActivityBonusTabContent.OnClickGetButton"));
            host.Wait(2.5f);
            Do("UiActivityBonusTabContent.OnClickGetButton");
            Assert.Equal(1, Data.CollectActiveBonusCount);
            Assert.True(Shown<GotGiftWindow>());
        }

        [Fact]
        public void AReachedAchievementPaysItsCrystalsOnce()
        {
            EnterGame();
            // One tap takes the total from 99 to 100, which is enough for the first level of
            // achievement 8.
            Statistics.TapAllTimes = 99;
            host.Tap(0f, 1.5f);
            var achievement = Data.AchievementManager.Achievements[8];
            Assert.Equal(1, achievement.Level);
            Assert.True(NoticeIcon(E_NoticeType.Achievement));

            Do("InterfaceController.OnClickAchievementsButton");
            Do("UiAchievementCell[8].OnClickButton");
            Assert.Equal(1, achievement.RewardLevel);
            // The first level pays the first entry of achievementRewards.
            long reward = SingletonScriptableObject<GameConfig>.Instance.achievementRewards[0];
            Assert.Equal(reward, Data.CachedCrystals);
            Assert.True(Shown<GotGiftWindow>());
            Assert.False(NoticeIcon(E_NoticeType.Achievement));
            Assert.Contains("can't be clicked", Do("UiAchievementCell[8].OnClickButton"));
        }

        [Fact]
        public void RatingAfterManyKillsStoresTheStarsAndHighRatingsOpenTheStore()
        {
            EnterGame();
            // One kill after 150 brings up the rating window.
            Statistics.KilledEnemy = 150;
            TapUntilDead();
            Assert.True(Shown<RateAppWindow>());
            // OK is refused until a star is chosen.
            Assert.Contains("can't be clicked", Do("RateAppWindow.OnClickOkButton"));
            Do("RateAppWindow.OnClickStarButton 4");
            Do("RateAppWindow.OnClickOkButton");
            Assert.Equal(4, User.RateApp);
            Assert.StartsWith("market://", Application.OpenedUrls.Single());
        }

        bool NoticeIcon(E_NoticeType type)
        {
            // The badge for a notice type is the entry at the enum's index in NoticeController's
            // noticIcons array.
            return Get<GameObject[]>(NoticeController.Instance, "noticIcons")[(int)type].activeSelf;
        }

        static T Get<T>(object target, string field)
        {
            return Builder.Get<T>(target, field);
        }

        [Fact]
        public void NoticeBadgesFollowTheData()
        {
            EnterGame();
            // After the first check, the daily and clan badges are on and the supporter badge is
            // off.
            host.Wait(1.1f);
            Assert.True(NoticeIcon(E_NoticeType.Daily));
            Assert.True(NoticeIcon(E_NoticeType.Clan));
            Assert.False(NoticeIcon(E_NoticeType.Supporter));

            // The badge appears once the gold reaches supporter 0's base price and goes after the
            // hire.
            GiveGold(Data.SupporterManager.SupporterData[0].BaseUpgradePrice);
            host.Wait(1.1f);
            Assert.True(NoticeIcon(E_NoticeType.Supporter));
            GameController.Instance.UpgradeSupporterLevel(0, 1);
            host.Wait(1.1f);
            Assert.False(NoticeIcon(E_NoticeType.Supporter));

            // Marking both the daily reward and the activity bonus as taken now clears the daily
            // badge.
            Data.CollectDailyRewardCount = 1;
            Data.LastDailyRewardTime = DateTime.UtcNow.Ticks;
            Data.LastActivityBonusTime = DateTime.UtcNow.Ticks;
            host.Wait(1.1f);
            Assert.False(NoticeIcon(E_NoticeType.Daily));
            // A dungeon cooldown an hour ahead clears the clan badge.
            DungeonManager.RollbackDateTime = DateTime.UtcNow.AddHours(1).Ticks;
            host.Wait(1.1f);
            Assert.False(NoticeIcon(E_NoticeType.Clan));
        }
    }
}
