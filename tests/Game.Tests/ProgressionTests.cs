/*
 * Plays each upgrade through the command host by pressing buttons by their command names, then
 * checks DataCenter, Statistics and the screen text against the game's own price and level
 * formulas. Each test starts from EnterGame, which sets up a fresh player. Resources come either
 * through GiveGold and GiveFragments, which credit as the game does and wait for the report, or by
 * writing DataCenter fields directly as set-up. A price or damage is always read before the click
 * that changes it, because the click changes the level the formula depends on.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Upgrades and progression: the hero, active skills, supporters, artifacts and time
    /// travel, each from the button a player presses.</summary>
    public class ProgressionTests : GameTest
    {
        /// <summary>
        /// Reads DataCenter.Instance on every access, so after a scene reload or time travel it
        /// gives the instance current at that moment.
        /// </summary>
        static DataCenter Data { get { return DataCenter.Instance; } }

        [Fact]
        public void TheHeroLevelsUpByOneAndInBulkForGoldAndNotWithoutIt()
        {
            EnterGame();
            var hero = Data.HeroData;
            // With no gold the press must be refused and the hero stays at level 1.
            Data.Gold = 0;
            Do("UiHeroCell.uiMultiButton.OnClickFirstButton");
            Assert.Equal(1, hero.Level);

            GiveGold(100);
            // Price and damage are read before the click, because levelling to 2 changes both.
            double price = hero.BaseUpgradePrice;
            double damage = hero.Damage;
            Do("UiHeroCell.uiMultiButton.OnClickFirstButton");
            Assert.Equal(2, hero.Level);
            Assert.Equal(100 - price, Data.Gold);
            Assert.True(hero.Damage > damage);

            // Tops the balance up to exactly 1e6, whatever the first purchase left.
            GiveGold(1e6 - Data.Gold);
            // The bulk button shows after a first click.
            Assert.Contains("can't be clicked", Do("UiHeroCell.uiMultiButton.OnClickSecondButton"));
            // This click takes the hero from 2 to 3 and reveals the bulk button; the gold left
            // after it is what the bulk count is computed from.
            Do("UiHeroCell.uiMultiButton.OnClickFirstButton");
            double gold = Data.Gold;
            // The expected level is 3 plus the affordable levels: if GetUpgradableLevel returned
            // 25, the hero would end at 28 and the balance would drop by GetPrice(25).
            int levels = hero.GetUpgradableLevel(gold);
            double bulk = hero.GetPrice(levels);
            Do("UiHeroCell.uiMultiButton.OnClickSecondButton");
            Assert.Equal(3 + levels, hero.Level);
            Assert.Equal(gold - bulk, Data.Gold);
            // Two frames let the cell redraw its level text before the screen is read.
            host.Frames(2);
            Assert.Contains("uiHeroCell/levelText: " + string.Format(Localization.Instance.Get("hero_level"), hero.Level), Screen());
        }

        [Fact]
        public void AnActiveSkillIsUnlockedAndLevelledForGold()
        {
            EnterGame();
            var skill = Data.ActiveSkillManager.ActiveSkills[0];
            // Credits exactly the unlock price, so the balance must land on 0.
            GiveGold(skill.Price);
            Do("UiActiveSkillCell[0].OnClickUpgradeButton");
            Assert.Equal(1, skill.Level);
            Assert.Equal(E_ActiveSkillStatus.Available, skill.Status);
            Assert.Equal(0, Data.Gold);
            // Price is read again after the first upgrade, so this credit matches the next level's
            // price.
            GiveGold(skill.Price);
            Do("UiActiveSkillCell[0].OnClickUpgradeButton");
            Assert.Equal(2, skill.Level);

            // The next skill's row appears once the hero reaches its level.
            var next = Data.ActiveSkillManager.ActiveSkills[1];
            // HeroLevel sets the level directly and recomputes tap damage; reaching unlockLevel
            // makes the second row usable.
            HeroLevel(next.unlockLevel);
            GiveGold(next.Price);
            Do("UiActiveSkillCell[1].OnClickUpgradeButton");
            Assert.Equal(1, next.Level);
        }

        [Fact]
        public void EachActiveSkillWorksForItsDurationThenCoolsDown()
        {
            EnterGame();
            var skills = Data.ActiveSkillManager;
            // Unlock sets the gold to each skill's price and asserts that the upgrade succeeded,
            // so skills 0 to 7 all become usable.
            for (int i = 0; i < 8; i++)
                Unlock(i);

            Do("UiActiveSkillView[0].OnClickButton");
            Assert.True(ObjectManager.Instance.Turret.IsAttak);
            // Hp is copied before the press; the skill may kill the enemy outright, so either a
            // lower hp or a non-alive enemy passes.
            var hp = (double)Enemy.Hp;
            Do("UiActiveSkillView[1].OnClickButton");
            Assert.True(Enemy.Hp < hp || Enemy.EnemyStatus != E_EnemyStatus.Alive);
            Do("UiActiveSkillView[3].OnClickButton");
            Assert.True(skills.GoldDropModifier > 0f);
            double damage = Data.HeroData.Damage;
            Do("UiActiveSkillView[4].OnClickButton");
            Assert.True(skills.TapDamageModifier > 0f);
            Assert.True(Data.HeroData.Damage > damage);
            Do("UiActiveSkillView[6].OnClickButton");
            Assert.True(skills.GoldTapModifier > 0f);
            // Skill 6's remaining cooldown is recorded so that pressing skill 5 can be shown to
            // cut it by more than a second.
            float rollback = skills.ActiveSkills[6].GetRollbackTime();
            Do("UiActiveSkillView[5].OnClickButton");
            Assert.True(skills.ActiveSkills[6].GetRollbackTime() < rollback - 1f);
            Do("UiActiveSkillView[7].OnClickButton");
            Assert.True(skills.NextActiveSkillModifier > 0f);

            // The weak-point skill works only on a boss, and takes the next-skill bonus.
            Do("UiActiveSkillView[2].OnClickButton");
            // Off a boss the press is refused: skill 2 stays Available and the next-skill bonus is
            // kept for later.
            Assert.Equal(E_ActiveSkillStatus.Available, skills.ActiveSkills[2].Status);
            // Setting the enemy number past the stage's count makes the next kill bring on the
            // boss.
            Data.StageManager.CurrentEnemyNumber = Data.StageManager.EnemyCountInStage + 1;
            TapUntilDead();
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            Do("UiActiveSkillView[2].OnClickButton");
            Assert.True(skills.WeakPointDamageModifier > 0f);
            // The boss press uses up the next-skill bonus from skill 7, so it falls back to 0.
            Assert.Equal(0f, (float)skills.NextActiveSkillModifier);
            // Eight uses are counted: skills 0, 1, 3, 4, 6, 5 and 7, plus the boss press of skill
            // 2; the refused first press of skill 2 does not count.
            Assert.Equal(8, Statistics.UsedSkills);

            // Waiting one second past the longest duration ends every effect; skills 5 and 7 are
            // left out of the Rollback check.
            host.Wait(skills.ActiveSkills.Max(s => (float)s.Duration) + 1f);
            Assert.All(skills.ActiveSkills.Where(s => s.id != 5 && s.id != 7), s => Assert.Equal(E_ActiveSkillStatus.Rollback, s.Status));
            Assert.False(ObjectManager.Instance.Turret.IsAttak);
            Assert.Equal(0f, (float)skills.GoldDropModifier);
            Assert.Equal(0f, (float)skills.TapDamageModifier);
            Assert.Equal(0f, (float)skills.GoldTapModifier);
            Assert.Equal(0f, (float)skills.WeakPointDamageModifier);
        }

        [Fact]
        public void AVideoEndsASkillsCooldown()
        {
            EnterGame();
            Unlock(3);
            Do("UiActiveSkillView[3].OnClickButton");
            var skill = Data.ActiveSkillManager.ActiveSkills[3];
            // One second past the duration puts the skill into cooldown.
            host.Wait(skill.Duration + 1f);
            Assert.Equal(E_ActiveSkillStatus.Rollback, skill.Status);

            // Pressing a cooling skill offers a video in a message window, and OK plays it as a
            // rewarded video.
            Do("UiActiveSkillView[3].OnClickButton");
            Assert.True(WindowManager.Instance.GetWindow<MessageWindow>().IsShow());
            Do("MessageWindow.OnClickOkButton");
            // Three frames let the video result reset the skill to Available and count one ad
            // toward the limit.
            host.Frames(3);
            Assert.Equal(E_ActiveSkillStatus.Available, skill.Status);
            Assert.Equal(1, AdsController.AdsLimitCount);
            Assert.Contains(Appodeal.REWARDED_VIDEO, Appodeal.Shown);
        }

        [Fact]
        public void ASupporterIsHiredShownAndLevelledAloneAndInBulk()
        {
            EnterGame();
            // Tab 0 opens the supporter list, so its cells exist for the commands that follow.
            Do("UiTabs.OnClickTabButton 0");
            var supporter = Data.SupporterManager.SupporterData[0];
            // Exactly the base price; hiring shows supporter 0 on the field and makes it the
            // highest hired id.
            GiveGold(supporter.BaseUpgradePrice);
            Do("UiSupporterCell[0].uiMultiButton.OnClickFirstButton");
            Assert.Equal(1, supporter.Level);
            Assert.True(ObjectManager.Instance.Supporters[0].gameObject.activeSelf);
            Assert.Equal(0, Data.SupporterManager.HighestSupporterId);
            host.Frames(2);
            // After two frames the next supporter's row becomes active.
            Assert.True(Host.Objects("UiSupporterCell")[1].gameObject.activeSelf);

            GiveGold(1e5);
            Do("UiSupporterCell[0].uiMultiButton.OnClickFirstButton");
            // The count is capped by MaxLevel minus the current level (2 after the second click),
            // so bulk never passes the cap.
            int levels = Mathf.Min(supporter.GetUpgradableLevel(Data.Gold), supporter.MaxLevel - supporter.Level);
            Do("UiSupporterCell[0].uiMultiButton.OnClickSecondButton");
            Assert.Equal(2 + levels, supporter.Level);
            // LevelUpSupporters counts each level gained: 1 from the hire, 1 from the second click
            // and levels from bulk.
            Assert.Equal(2 + levels, Statistics.LevelUpSupporters);
        }

        [Fact]
        public void ASupporterUnlocksPassiveSkillsAndEvolvesAtItsLevelCap()
        {
            EnterGame();
            Do("UiTabs.OnClickTabButton 0");
            var supporter = Data.SupporterManager.SupporterData[0];
            Data.Gold = 1e9;
            // Raises supporter 0 straight to its cap as set-up; 1e9 gold covers that.
            GameController.Instance.UpgradeSupporterLevel(0, supporter.MaxLevel);
            host.Frames(2);
            // At the cap the first button opens passive skills; it is pressed as many times as the
            // config unlocks at this level, with frames after each press so the cell can update.
            int unlocked = SingletonScriptableObject<GameConfig>.Instance.GetPassiveSkillUnlockedCount(supporter.Level);
            for (int i = 0; i < unlocked; i++)
            {
                Do("UiSupporterCell[0].uiMultiButton.OnClickFirstButton");
                host.Frames(2);
            }
            Assert.Equal(unlocked, supporter.OpenPassiveSkillCount);
            Assert.True(Data.PassiveSkillManager.PassiveSkills.Length > 0);

            // With every passive open, the same button evolves the supporter; gold and price are
            // read first.
            double gold = Data.Gold;
            double price = supporter.EvolvePrice;
            Do("UiSupporterCell[0].uiMultiButton.OnClickFirstButton");
            Assert.Equal(1, supporter.EvolveCount);
            Assert.Equal(gold - price, Data.Gold);
            // After one evolution the cap becomes twice the config's evolve level.
            Assert.Equal(2 * SingletonScriptableObject<GameConfig>.Instance.supporterEvolveRequiredLevel, supporter.MaxLevel);
        }

        [Fact]
        public void ABossDamagePassiveCountsAtOnceInTheSupportersDamageOnABoss()
        {
            EnterGame();
            // Stage 500 with the enemy number past the stage count, so the next kill brings on a
            // high-stage boss.
            Data.StageManager.CurrentStage = 500;
            Data.StageManager.CurrentEnemyNumber = Data.StageManager.EnemyCountInStage + 1;
            TapUntilDead();
            WaitUntil(() => Enemy.EnemyType == E_EnemyType.Boss && Enemy.EnemyStatus == E_EnemyStatus.Alive, 5f);
            // 1e30 gold pays for raising supporters 0 to 3 to their caps.
            Data.Gold = 1e30;
            for (int id = 0; id <= 3; id++)
                GameController.Instance.UpgradeSupporterLevel(id, Data.SupporterManager.SupporterData[id].MaxLevel);
            host.Frames(2);
            Do("UiTabs.OnClickTabButton 0");
            host.Frames(2);
            var supporter = Data.SupporterManager.SupporterData[3];
            // Position of passive id 8 in supporter 3's list; the loop presses index plus one
            // times, so every passive up to and including it opens. If the id is absent, the index
            // is -1, the loop does not run and the next assert fails.
            int bossDamagePassive = System.Array.IndexOf(supporter.passiveSkillIds, 8);
            for (int i = 0; i <= bossDamagePassive; i++)
            {
                Do("UiSupporterCell[3].uiMultiButton.OnClickFirstButton");
                host.Frames(2);
            }
            Assert.True(supporter.IsOpenPassiveSkill(bossDamagePassive));
            // On a boss the team damage is the sum of BossDamage over available, living
            // supporters, so the newly opened passive must count without waiting for a later
            // report.
            Assert.Equal(Data.SupporterManager.SupporterData.Where(s => s.IsAvaliable && s.IsAlive).Sum(s => (double)s.BossDamage), Data.CurrentSupportsDamage);
        }

        [Fact]
        public void TheSupporterWindowShowsItsPassiveSkills()
        {
            EnterGame();
            Do("UiTabs.OnClickTabButton 0");
            Do("UiSupporterCell[0].OnClickInfoButton");
            var supporter = Data.SupporterManager.SupporterData[0];
            Assert.True(WindowManager.Instance.GetWindow<SupporterWindow>().IsShow());
            var screen = Screen();
            Assert.Contains("SupporterWindow/nameText: " + Localization.Instance.Get("supporter_name_0"), screen);
            Assert.Contains(Localization.Instance.Get("passive_skill_name_" + supporter.passiveSkillIds[0]), screen);
            Do("SupporterWindow.OnClickCloseButton");
            // Half a second lets the window finish closing before its state is checked.
            host.Wait(0.5f);
            Assert.False(WindowManager.Instance.GetWindow<SupporterWindow>().IsShow());
        }

        [Fact]
        public void AnArtifactIsBoughtFromAChestUpgradedAndSold()
        {
            EnterGame();
            Do("UiTabs.OnClickTabButton 2");
            var config = SingletonScriptableObject<GameConfig>.Instance;
            // Price of the first artifact when none are owned; one fragment short leaves the buy
            // button refused.
            long price = config.GetNextArtifactPrice(0);
            GiveFragments(price - 1);
            Assert.Contains("can't be clicked", Do("UiArtifactTopCell.OnClickBuyButton"));

            GiveFragments(1);
            Do("UiArtifactTopCell.OnClickBuyButton");
            Assert.True(WindowManager.Instance.GetWindow<GachaWindow>().IsShow());
            // Inside the chest window the fragments are set directly; one short opens nothing.
            Data.Fragments = price - 1;
            Do("GachaWindow.uiChests[1].OnClickButton");
            Assert.Equal(0, (int)Data.ArtifactManager.OwnedArtifactCount);
            Data.Fragments = price;
            Do("GachaWindow.uiChests[1].OnClickButton");
            // Exactly one artifact at level 1 after the chest, and its whole price is spent.
            var artifact = Data.ArtifactManager.Artifacts.Single(a => a.Level == 1);
            Assert.Equal(0, Data.Fragments);
            Assert.Equal(1, Statistics.OwnedArtifacts);
            // A second lets the chest reveal put the artifact's name on screen.
            host.Wait(1f);
            Assert.Contains("GachaWindow/artifactName: " + Localization.Instance.Get("artifact_name_" + artifact.id), Screen());
            Do("GachaWindow.OnClickGetButton");
            host.Wait(0.5f);

            // The upgrade price from level 1 uses this artifact's cost coefficients; empty output
            // means the button accepted the press.
            long upgrade = config.GetArtifactUpgradePrice(1, artifact.costCoX, artifact.costCoY);
            GiveFragments(upgrade);
            Assert.Equal("", Do("UiArtifactCell[" + artifact.id + "].OnClickUpgradeButton"));
            Assert.Equal(2, artifact.Level);
            Assert.Equal(0, Data.Fragments);

            // Selling costs the level-1 sell price in crystals, so crystals given exactly equal to
            // it end at 0. The fragments returned come from GetArtifactReturnValue with levels 2
            // and 1, and land on a balance that was 0.
            long sell = config.GetArtifactSellPrice(1);
            long back = config.GetArtifactReturnValue(2, 1, artifact.costCoX, artifact.costCoY);
            Data.Crystals = sell;
            Do("UiArtifactCell[" + artifact.id + "].OnClickInfoButton");
            Do("ArtifactWindow.OnClickSellButton");
            Assert.Equal(0, artifact.Level);
            Assert.Equal(0, Data.Crystals);
            Assert.Equal(back, Data.Fragments);
        }

        [Fact]
        public void TimeTravelOpensOnceUnlockedAndPaysItsBonusAfterTheReload()
        {
            EnterGame();
            Do("UiTimeTravelCell.OnClickButton");
            Assert.True(WindowManager.Instance.GetWindow<TimeTravelWindow>().IsShow());
            // Before the requirement is met, the window opens but OK is refused.
            Assert.Contains("can't be clicked", Do("TimeTravelWindow.OnClickOkButton"));

            Do("TimeTravelWindow.OnClickCloseButton");
            host.Wait(0.5f);
            // Meets the hero-level requirement and sets stage 60 and 500 gold; the bonus is read
            // before travelling, because the reset wipes the stage it is based on.
            HeroLevel(SingletonScriptableObject<GameConfig>.Instance.timeTravelRequirementLevel);
            Data.StageManager.CurrentStage = 60;
            Data.Gold = 500;
            long bonus = Data.GetTimeTravelBonus(true);
            Assert.True(bonus > 0);
            Do("UiTimeTravelCell.OnClickButton");
            Do("TimeTravelWindow.OnClickOkButton");
            // First waits for the preloader to appear, then for it to go with a live enemy, so a
            // check cannot pass before the reload starts.
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 1f);
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && GameController.Instance != null
                && Enemy != null && Enemy.EnemyStatus == E_EnemyStatus.Alive, 10f);
            Assert.Equal(1, Data.StageManager.CurrentStage);
            Assert.Equal(1, Data.HeroData.Level);
            Assert.Equal(0, Data.Gold);
            Assert.False(Data.IsTimeTravelling);
            Assert.Equal(1, Statistics.TimeTravelCount);
            // The bonus first sits partly or wholly in cached fragments; after eight seconds all
            // of it has moved into Fragments.
            Assert.Equal(bonus, Data.CachedFragments + Data.Fragments);
            host.Wait(8f);
            Assert.Equal(bonus, Data.Fragments);
        }
    }
}
