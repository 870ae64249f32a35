/*
 * Drives the whole game through its test host to check services around the battle: the tutorial,
 * reminders and ads, server news, music, file storage, the frame counter, the camera and the touch
 * trail. Each test enters the game with GameTest helpers, issues typed commands with Do, polls
 * with WaitUntil and reads the printed Screen. It then checks the game's singletons and the
 * recorders (NotificationManager.Scheduled, Appodeal.Shown, AudioSource.Played,
 * Application.OpenedUrls) that keep what the game asked of the platform.
 */
using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using AppodealAds.Unity.Api;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tutorial, notifications, news, sound, files, and the frame
    /// counter, camera and input trail.</summary>
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Reads DataCenter.Instance on every access rather than caching it, so it always gives
        /// whatever instance is current.
        /// </summary>
        static DataCenter Data { get { return DataCenter.Instance; } }

        static bool Pointing
        {
            // True while any UiPoint object is active in the hierarchy, which is how the tests
            // tell that the tutorial is pointing at something to tap.
            get { return Host.Objects("UiPoint").Any(p => p.gameObject.activeInHierarchy); }
        }

        /// <summary>Taps the highlight once the tutorial points at it.</summary>
        void Click()
        {
            // Waits up to ten seconds for a pointer, then expects Do to return an empty string,
            // which is its answer when the click went through; the three frames let the tutorial
            // move to its next step before the caller checks it.
            WaitUntil(() => Pointing, 10f);
            Assert.Equal("", Do("TutorialController.OnClickButton"));
            host.Frames(3);
        }

        [Fact]
        public void TheTutorialLeadsThroughItsStepsInTurn()
        {
            EnterGame(tutorialDone: false);
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("tutorial_0")), 3f);
            // Kills enemies until the gold covers the hero's first upgrade, with a cap of 20
            // rounds so a slow stage cannot loop forever; the two-second wait gives the game time
            // between kills.
            for (int i = 0; i < 20 && Data.Gold < Data.HeroData.BaseUpgradePrice; i++)
            {
                TapUntilDead();
                host.Wait(2f);
            }
            // Steps 1 and 2 each take one tap, and the hero upgrade they lead to is why the level
            // reads 2 once step 3 is reached.
            WaitUntil(() => TutorialController.Step == 1, 3f);
            Click();
            Click();
            WaitUntil(() => TutorialController.Step == 3, 3f);
            Assert.Equal(2, Data.HeroData.Level);

            // The weak point is shown on a normal enemy and hit through the highlight.
            WaitUntil(() => Pointing, 10f);
            // Taken before the tap, so IsShow is checked while the tutorial still shows the weak
            // point.
            var weakPoint = GameController.Instance.WeakPointGenerator.GetWeakPoint();
            Assert.Equal(E_EnemyType.Normal, Enemy.EnemyType);
            Assert.True(weakPoint.IsShow);
            Click();
            WaitUntil(() => TutorialController.Step == 4, 3f);
            Assert.Equal(1, Statistics.WeakPointHit);

            // Gives exactly the first supporter's price, so the two taps that follow can buy it
            // and reach step 6 with level 1.
            GiveGold(Data.SupporterManager.SupporterData[0].BaseUpgradePrice);
            Click();
            Click();
            WaitUntil(() => TutorialController.Step == 6, 3f);
            Assert.Equal(1, Data.SupporterManager.SupporterData[0].Level);

            Click();
            WaitUntil(() => TutorialController.Step == 7, 3f);
            // Exactly the first skill's price; three taps carry the tutorial from step 7 to step
            // 10, and the skill is left executing.
            GiveGold(Data.ActiveSkillManager.ActiveSkills[0].Price);
            Click();
            Click();
            Click();
            WaitUntil(() => TutorialController.Step == 10, 3f);
            Assert.Equal(E_ActiveSkillStatus.Executing, Data.ActiveSkillManager.ActiveSkills[0].Status);

            // Fragments for the first artifact; after the last two taps the gacha window stays
            // open and the tutorial controller is gone.
            GiveFragments(SingletonScriptableObject<GameConfig>.Instance.GetNextArtifactPrice(0));
            Click();
            Click();
            WaitUntil(() => TutorialController.IsComplete, 5f);
            Assert.True(Shown<GachaWindow>());
            Assert.Null(Live<TutorialController>());
        }

        [Fact]
        public void PausingSchedulesTheRemindersAndResumingShowsAnInterstitial()
        {
            EnterGame();
            // The first start's bonus is collected, so the gold reminders are due again.
            Do("InterfaceController.OnClickOfflineBonusButton");
            Do("OfflineBonusWindow.OnClickOkButton");
            GiveGold(100);
            // Buys the first supporter on tab 0 and kills it for 600 seconds, so pausing has a
            // recovery reminder naming that supporter to schedule.
            Do("InterfaceController.menuTabs.OnClickTabButton 0");
            Do("UiSupporterCell[0].uiMultiButton.OnClickFirstButton");
            ObjectManager.Instance.Supporters[0].Die(600f);
            var config = SingletonScriptableObject<GameConfig>.Instance;

            Do("pause");
            var messages = NotificationManager.Scheduled.Select(n => n.Message).ToList();
            // The collect-gold text is a format string, so only the part before its first '{' is
            // compared; one reminder is expected for each entry of notificationOfflineBonusTimes.
            Assert.Equal(config.notificationOfflineBonusTimes.Length, messages.Count(m => m.StartsWith(Localization.Instance.Get("notification_collect_gold").Split('{')[0])));
            Assert.Contains(string.Format(Localization.Instance.Get("notification_recovered"), Localization.Instance.Get("supporter_name_0")), messages);
            Assert.Contains(Localization.Instance.Get("notification_come_back_0"), messages);

            Do("resume");
            // Resuming clears every reminder that the pause scheduled.
            Assert.Empty(NotificationManager.Scheduled);
            // Three pause and resume cycles in all; the check comes only after the third, so it
            // holds whichever resume showed the interstitial.
            Do("pause");
            Do("resume");
            Do("pause");
            Do("resume");
            Assert.Contains(Appodeal.Shown, shown => shown == Appodeal.INTERSTITIAL);
        }

        [Fact]
        public void TheNewsTabShowsTheServersNews()
        {
            EnterGame();
            // Set on the server before login, so the news is there when the clan scene asks for
            // it.
            Server.Settings.News = "The castle opens on Friday";
            LoginVk("vk-token-1");
            Do("InterfaceController.OnClickClansButton");
            // Waits for the scene, a hidden preloader, no loading window and initialised tabs, so
            // the click on tab 4 lands on a ready page.
            WaitUntil(() => ActiveScene == "Scenes/ClanScene" && !SceneController.Instance.Preloader.IsActive() && !Shown<LoadingWindow>() && ClanController.Instance.PageUiTabs.IsInit, 5f);
            Do("ClanController.pageUiTabs.OnClickTabButton 4");
            WaitUntil(() => Screen().Contains("contentText: The castle opens on Friday"), 3f);
        }

        [Fact]
        public void TheMusicFollowsTheSceneAndSoundsPlay()
        {
            // Starts from boot as a first start, which runs the comic before the game scene.
            host.Start();
            WaitUntil(() => ActiveScene == "Scenes/ComicsScene", 20f);
            WaitUntil(() => AudioSource.Played.Contains("Comics"), 3f);
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && Enemy != null, 30f);
            host.Wait(1f);
            // The AudioSource components are indexed by the E_AudioChanel value cast to int, so
            // their order on the object matches the enum.
            var music = AudioManager.Instance.GetComponents<AudioSource>()[(int)AudioManager.E_AudioChanel.Music];
            Assert.True(AudioManager.Instance.IsPlayMusic("Main"));
            Assert.True(music.loop);
            var position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
            // Cleared first, so NotEmpty proves that this one tap played a sound.
            AudioSource.Played.Clear();
            host.Tap(position.x, position.y);
            Assert.NotEmpty(AudioSource.Played);
        }

        [Fact]
        public void FilesAreSavedLoadedSerializedAndDeleted()
        {
            // The folder comes from the base class; the same path is reused for raw bytes and for
            // serialised objects.
            var path = Path.Combine(folder, "file.bin");
            FileManager.Save(path, new byte[] { 1, 2, 3 });
            Assert.True(FileManager.Exists(path));
            Assert.Equal(new byte[] { 1, 2, 3 }, FileManager.Load(path));

            var progress = new Progress { gold = 12.5, crystals = 7 };
            // Read back once by path and once from the file's bytes, so both Deserialize overloads
            // are checked.
            FileManager.Serialize(progress, path);
            Assert.Equal(12.5, FileManager.Deserialize<Progress>(path).gold);
            Assert.Equal(7, FileManager.Deserialize<Progress>(File.ReadAllBytes(path)).crystals);
            FileManager.Delete(path);
            Assert.False(FileManager.Exists(path));
        }

        [Fact]
        public void TheFrameRateIsShownTheCameraFitsAndTheTrailFollowsTheTouch()
        {
            EnterGame();
            host.Wait(1f);
            // The counter shows 1 / FrameTime with two decimals; for example a FrameTime of 0.016
            // prints "GUI: 62.50".
            Assert.Contains("GUI: " + (1f / Host.FrameTime).ToString("f2"), Screen());
            // Compared to three decimal places.
            Assert.Equal(5.4f, Camera.main.orthographicSize, 3);

            var trail = Live<InputTrail>();
            // Holds the mouse at screen point (800, 300); two frames later the trail's x must
            // equal that point in world space, with its particles and trail on.
            Input.SetMouse(new Vector3(800f, 300f, 0f), true);
            host.Frames(2);
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(800f, 300f, 0f)).x, trail.transform.localPosition.x, 3);
            Assert.True(trail.GetComponent<ParticleSystem>().isPlaying);
            Assert.True(trail.GetComponent<TrailRenderer>().enabled);
            // Releasing the button at the same point stops the particles within two frames.
            Input.SetMouse(new Vector3(800f, 300f, 0f), false);
            host.Frames(2);
            Assert.False(trail.GetComponent<ParticleSystem>().isPlaying);
        }
    }
}
