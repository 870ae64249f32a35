/*
 * Exercises the main game scene: what is loaded and shown on entry, tap and swipe damage with
 * critical hits, boss weak points, drops and their collection, stage and location advancement, the
 * boss timer and pause button, supporters and the turret, the robot bonus, and reviving a
 * supporter. Tests set GameConfig values or DataCenter state directly to force a case, act through
 * the host's taps, swipes and waits, and read the results from Statistics, the enemy's Hp and the
 * Screen text dump.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using Start;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game scene: entering it, and the combat.</summary>
    public class GameSceneTests : GameTest
    {
        [Fact]
        public void EnteringTheGameCreditsTheCacheAndShowsCurrenciesDpsAndStage()
        {
            EnterGame();
            Assert.Contains("InterfaceController/goldText: 0", Screen());
            Assert.Contains("InterfaceController/stageInfoView/stageText: " + string.Format(Localization.Instance.Get("info_stage"), 1), Screen());
            Assert.Contains("InterfaceController/totalDPSText: 0", Screen());
            Assert.Equal(SingletonScriptableObject<GameConfig>.Instance.supporterCount, ObjectManager.Instance.Supporters.Length);
            Assert.NotNull(ObjectManager.Instance.Hero);
            Assert.NotNull(ObjectManager.Instance.Robot);
            Assert.False(ObjectManager.Instance.Turret.gameObject.activeSelf);
            // The loaded enemies must be exactly the location's enemies, its bosses and the chest
            // id; both sides are sorted so their order does not matter.
            Assert.Equal(DataCenter.Instance.StageManager.CurrentLocation.enemyIds.Concat(DataCenter.Instance.StageManager.CurrentLocation.bossEnemyIds)
                .Append(SingletonScriptableObject<GameConfig>.Instance.chestId).OrderBy(i => i), ObjectManager.Instance.Enemies.Keys.OrderBy(i => i));
            Assert.True(PurchaseHandler.Instance.IsInitialized());
            Assert.True(Appodeal.isLoaded(Appodeal.INTERSTITIAL));
            // A non-zero LastReceivedTime shows the chat was polled once on entry.
            Assert.NotEqual(0, ChatController.LastReceivedTime);

            // Cached crystals and fragments are credited on the next load, so after the reload the
            // totals and labels read 7 and 3.
            DataCenter.Instance.CachedCrystals = 7;
            DataCenter.Instance.CachedFragments = 3;
            ReloadGame();
            host.Wait(1.5f);
            Assert.Equal(7, DataCenter.Instance.Crystals);
            Assert.Contains("InterfaceController/crystalsText: 7", Screen());
            Assert.Contains("InterfaceController/fragmentsText: 3", Screen());
        }

        [Fact]
        public void TapsAndSwipesHitTheEnemyAndCountTapsAndCriticalHits()
        {
            EnterGame();
            var config = SingletonScriptableObject<GameConfig>.Instance;
            var hp = (double)Enemy.Hp;
            // A tap at (0, 1.5) hits the enemy for exactly the hero's damage, counts one tap,
            // moves achievement 8 and shows the damage as a flying digit.
            host.Tap(0f, 1.5f);
            Assert.Equal(hp - DataCenter.Instance.HeroData.Damage, (double)Enemy.Hp);
            Assert.Equal(1, Statistics.TapAllTimes);
            Assert.Equal(1, DataCenter.Instance.AchievementManager.Achievements[8].Progress);
            Assert.Contains("DigitFly(Clone)/text: " + ((double)DataCenter.Instance.HeroData.Damage).ToDecimalDisplay(), Screen());

            // The critical chances are forced to 1 for the swipe and restored in finally, even if
            // the swipe throws, since the same config instance is read by later code.
            float chance = config.baseCriticalChance, max = config.maxCriticalChance;
            config.baseCriticalChance = 1f;
            config.maxCriticalChance = 1f;
            try
            {
                host.Swipe(-2f, 1f, 2f, 1f);
            }
            finally
            {
                config.baseCriticalChance = chance;
                config.maxCriticalChance = max;
            }
            // The swipe makes several hits, all critical, while the first tap was not, so
            // criticals are taps minus one: 5 taps give 4 criticals, which achievement 13 also
            // counts.
            Assert.True(Statistics.TapAllTimes > 2);
            Assert.Equal(Statistics.TapAllTimes - 1, Statistics.CriticalHit);
            Assert.Equal(Statistics.CriticalHit, DataCenter.Instance.AchievementManager.Achievements[13].Progress);
        }
    
        [Fact]
        public void ABossMakesWeakPointsAndATapOnOneHitsIt()
        {
            EnterGame();
            SingletonScriptableObject<GameConfig>.Instance.baseWeakPointProbability = 1f;
            // Setting the enemy number past the stage's count makes the next kill bring the boss.
            DataCenter.Instance.StageManager.CurrentEnemyNumber = DataCenter.Instance.StageManager.EnemyCountInStage + 1;
            TapUntilDead();
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            // Drops on the ground would be the first thing a tap hits.
            WaitUntil(() => !Host.Objects("Drop").Any(d => d.gameObject.activeInHierarchy), 10f);
            var weakPoint = GameController.Instance.WeakPointGenerator.GetWeakPoint();
            WaitUntil(() => weakPoint.IsShow, 15f);
            var hp = (double)Enemy.Hp;
            var at = weakPoint.transform.position;
            host.Tap(at.x, at.y);
            // A tap on the weak point's position counts one weak-point hit and damages the boss.
            Assert.Equal(1, Statistics.WeakPointHit);
            Assert.True(Enemy.Hp < hp);

            // Each roll takes the chance of the moment: none of its own, then the weak-point skill's.
            SingletonScriptableObject<GameConfig>.Instance.baseWeakPointProbability = 0f;
            // With the probability at 0 the point must disappear and stay hidden for two seconds,
            // until unlocking and using skill 2 shows it again within 1.1 s.
            WaitUntil(() => !weakPoint.IsShow, 10f);
            host.Wait(2f);
            Assert.False(weakPoint.IsShow);
            Unlock(2);
            Do("UiActiveSkillView[2].OnClickButton");
            WaitUntil(() => weakPoint.IsShow, 1.1f);
        }

        [Fact]
        public void DropsAreCollectedByTapOrByThemselvesAndTheCounterFollows()
        {
            EnterGame();
            HeroLevel(500);
            // A level-500 hero at stage 40 kills quickly and drops gold; eight seconds later every
            // drop is collected and CachedGold is back to 0.
            DataCenter.Instance.StageManager.CurrentStage = 40;
            TapUntilDead();
            host.Wait(8f);
            Assert.Equal(0, DataCenter.Instance.CachedGold);
            double before = DataCenter.Instance.Gold;
            WaitUntil(() => Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            TapUntilDead();
            HeroLevel(1);
            var drops = Host.Objects("Drop").Cast<Drop>().Where(d => d.gameObject.activeInHierarchy).ToList();
            Assert.NotEmpty(drops);
            double total = drops.Sum(d => d.Value);
            // Dropped gold waits in CachedGold until collected, so the cache equals the sum of the
            // active drops' values.
            Assert.Equal(total, DataCenter.Instance.CachedGold);
            // A drop is picked up by hand once it lies on the ground, and by itself a second later.
            var body = drops[0].GetComponent<Rigidbody2D>();
            WaitUntil(() => body.velocity.y == 0f, 2f);
            var first = drops[0].transform.position;
            host.Tap(first.x, first.y);
            host.Wait(1f);
            // The tapped drop adds between 1 and the whole total; six seconds later all drops are
            // in Gold, the cache is empty, and after a redraw the gold label shows the sum.
            Assert.InRange(DataCenter.Instance.Gold - before, 1, total);
            host.Wait(6f);
            Assert.Equal(before + total, DataCenter.Instance.Gold);
            Assert.Equal(0, DataCenter.Instance.CachedGold);
            host.Wait(1.1f);
            Assert.Contains("InterfaceController/goldText: " + (before + total).ToDecimalDisplay(), Screen());
        }

        [Fact]
        public void NothingToDropDropsNothing()
        {
            EnterGame();
            int drops = Host.Objects("Drop").Count;
            // Drops of zero crystals, fragments or likes must create no Drop objects.
            GameController.Instance.DropCrystals(0);
            GameController.Instance.DropFragments(0);
            GameController.Instance.DropLike(0);
            Assert.Equal(drops, Host.Objects("Drop").Count);
        }

        [Fact]
        public void KillingEnemiesAndBossesAdvancesStagesAndLocations()
        {
            EnterGame();
            HeroLevel(300);
            var stageManager = DataCenter.Instance.StageManager;
            // Each boss kill advances a stage; with stageInLocation 10 the loop ends at stage 11
            // in location 1 with 10 bosses killed and more than 10 times the stage's count of
            // kills in all.
            int stages = SingletonScriptableObject<GameConfig>.Instance.stageInLocation;
            while (stageManager.CurrentStage <= stages)
            {
                TapUntilDead();
                WaitUntil(() => Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            }
            Assert.Equal(stages + 1, stageManager.CurrentStage);
            Assert.Equal(1, stageManager.CurrentLocationId);
            Assert.Equal(stages, Statistics.KilledBoss);
            Assert.True(Statistics.KilledEnemy > stages * stageManager.EnemyCountInStage);
            Assert.Contains(stageManager.CurrentLocation.enemyIds[0], ObjectManager.Instance.Enemies.Keys);
            // The first location's enemies are unloaded and the background switches to index 1.
            Assert.DoesNotContain(DataCenter.Instance.LocationManager.Locations[0].enemyIds[0], ObjectManager.Instance.Enemies.Keys);
            Assert.Equal(1, Host.Objects("Background").Cast<Background>().Single().Index);
            Assert.Contains(string.Format(Localization.Instance.Get("info_stage"), stages + 1), Screen());
        }

        [Fact]
        public void ABossNotKilledInTimeGoesBackAndTheBossButtonPausesAndResumes()
        {
            EnterGame();
            DataCenter.Instance.StageManager.CurrentEnemyNumber = DataCenter.Instance.StageManager.EnemyCountInStage + 1;
            TapUntilDead();
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            // After BossTime plus a second the boss fight pauses, a regular enemy returns, and the
            // boss button offers to resume.
            host.Wait(DataCenter.Instance.BossTime + 1f);
            Assert.True(DataCenter.Instance.IsPauseBoss);
            Assert.NotEqual(E_EnemyType.Boss, Enemy.EnemyType);
            Assert.Contains("stageInfoView/bossButton/bossButtonText: " + Localization.Instance.Get("resume_boss"), Screen());

            // The boss button toggles: one click brings the boss back and clears the pause, the
            // next returns to regular enemies and sets it again.
            Do("UiStageInfoView.OnClickBossButton");
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            Assert.False(DataCenter.Instance.IsPauseBoss);
            Do("UiStageInfoView.OnClickBossButton");
            WaitUntil(() => Enemy.EnemyType != E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            Assert.True(DataCenter.Instance.IsPauseBoss);
        }

        [Fact]
        public void SupportersAndTheTurretAttackOnTheirOwn()
        {
            EnterGame();
            DataCenter.Instance.Gold = 1000;
            // A thousand gold buys supporter 0 its first level; 1.2 s later the enemy has lost
            // exactly one supporter hit, to six decimals.
            Assert.True(GameController.Instance.UpgradeSupporterLevel(0, 1));
            var hp = (double)Enemy.Hp;
            host.Wait(1.2f);
            // One attack a second, of the supporter's damage.
            Assert.Equal(hp - DataCenter.Instance.SupporterManager.SupporterData[0].Damage, (double)Enemy.Hp, 6);

            // Activating skill 0, updating its effects and using it starts the turret, whose hits
            // show as flying text on the left side without counting as taps.
            DataCenter.Instance.ActiveSkillManager.ActiveSkills[0].Activate();
            DataCenter.Instance.UpdateData(E_EffectType.ActiveSkill, 0);
            GameController.Instance.UseActiveSkill(0);
            Assert.True(ObjectManager.Instance.Turret.IsAttak);
            var taps = Statistics.TapAllTimes;
            hp = (double)Enemy.Hp;
            host.Frames(3);
            Assert.Contains(Host.Objects("TextFly").Cast<TextFly>(), t => t.gameObject.activeInHierarchy && t.transform.position.x < 0.5f);
            Assert.Equal(taps, Statistics.TapAllTimes);
        }

        [Fact]
        public void TheRobotShowsAndATapOnItGivesItsBonus()
        {
            EnterGame();
            var robot = ObjectManager.Instance.Robot;
            // The robot must appear within RobotFrequency plus 5 s; a tap on it collects one bonus
            // and it hides within 3 s.
            WaitUntil(() => robot.gameObject.activeSelf && robot.Interactable, DataCenter.Instance.RobotFrequency + 5f);
            var at = robot.GetPosition();
            host.Tap(at.x, at.y);
            Assert.Equal(1, Statistics.CollectedRobotBonus);
            WaitUntil(() => !robot.gameObject.activeSelf, 3f);
        }

        [Fact]
        public void ABossWoundsASupporterWhoIsRevivedForCrystals()
        {
            EnterGame();
            DataCenter.Instance.Gold = 1000;
            GameController.Instance.UpgradeSupporterLevel(0, 1);
            // Supporter 0 is the one levelled; killing it opens the recovery window with a
            // positive price derived from its dead time and the discount.
            GameController.Instance.KillRandomSupporter(0f);
            var supporter = DataCenter.Instance.SupporterManager.SupporterData[0];
            Assert.False(supporter.IsAlive);
            Assert.True(WindowManager.Instance.GetWindow<SupporterRecoverWindow>().IsShow());
            long price = SingletonScriptableObject<GameConfig>.Instance.GetRecoverPrice(supporter.DeadTime, SingletonScriptableObject<GameConfig>.Instance.recoverDiscount);
            Assert.True(price > 0);

            // Without crystals the OK button refuses and the supporter stays dead; given exactly
            // the price and the reopened window, it revives, leaving 0 crystals and one recovery
            // counted.
            Assert.Contains("can't be clicked", Do("SupporterRecoverWindow.OnClickOkButton"));
            Assert.False(supporter.IsAlive);
            DataCenter.Instance.Crystals = price;
            InterfaceController.Instance.ShowSupporterRecoverWindow(0);
            Do("SupporterRecoverWindow.OnClickOkButton");
            Assert.True(supporter.IsAlive);
            Assert.Equal(0, DataCenter.Instance.Crystals);
            Assert.Equal(1, Statistics.RecoveredSupporters);
        }
    }
}
