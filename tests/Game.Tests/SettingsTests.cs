/*
 * Opens the settings window from the game and presses its buttons through Do, then checks the
 * static GameSettings flags and what each one changed: the saved volume in PlayerPrefs, the
 * AudioSource volumes, scheduled reminders, Application.targetFrameRate, the localisation
 * language, opened URLs and the quit request.
 */
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings window: sound, notifications, power mode, language, links, and the
    /// back key.</summary>
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Asserts the window right away, so a test fails at the opening step rather than at a
        /// later button.
        /// </summary>
        void OpenSettings()
        {
            Do("InterfaceController.OnClickSettingsButton");
            Assert.True(Shown<SettingsWindow>());
        }

        [Fact]
        public void MusicSoundAndVoiceSwitchOffAndOnAndAreKept()
        {
            EnterGame();
            OpenSettings();
            // All three switches go off; the saved music volume is read with a default of 1, so a
            // missing key would fail the check for 0.
            Do("SettingsWindow.OnClickMusicButton");
            Do("SettingsWindow.OnClickSoundButton");
            Do("SettingsWindow.OnClickVoiceButton");
            Assert.False(GameSettings.Music);
            Assert.Equal(0f, PlayerPrefs.GetFloat("audio_control_volume_Music", 1f));
            Assert.All(AudioManager.Instance.GetComponents<AudioSource>(), source => Assert.Equal(0f, source.volume));

            // Music alone comes back, at volume 0.5 rather than 1, and sound stays off, so each
            // switch is kept apart.
            Do("SettingsWindow.OnClickMusicButton");
            Assert.True(GameSettings.Music);
            Assert.Equal(0.5f, AudioManager.Instance.GetComponents<AudioSource>()[(int)AudioManager.E_AudioChanel.Music].volume);
            Assert.False(GameSettings.Sound);
        }

        [Fact]
        public void NotificationsSwitchOffAndOn()
        {
            EnterGame();
            OpenSettings();
            Do("SettingsWindow.OnClickNotificationButton");
            Assert.False(GameSettings.Notification);
            // With reminders switched off, a pause schedules nothing at all.
            Do("pause");
            Assert.Empty(NotificationManager.Scheduled);
            Do("resume");
            Do("SettingsWindow.OnClickNotificationButton");
            Assert.True(GameSettings.Notification);
        }

        [Fact]
        public void PowerModeRunsAtThirtyFramesAndBackAtSixty()
        {
            EnterGame();
            OpenSettings();
            // One press turns power mode on at 30 frames a second; a second press turns it off and
            // sets 60.
            Do("SettingsWindow.OnClickEfficientButton");
            Assert.True(GameSettings.PowerMode);
            Assert.Equal(30, Application.targetFrameRate);
            Do("SettingsWindow.OnClickEfficientButton");
            Assert.Equal(60, Application.targetFrameRate);
        }

        [Fact]
        public void TheLanguageChangesAndTheSceneComesBackInIt()
        {
            EnterGame();
            // The hero's name reads "Hero" before the switch.
            Assert.Contains("uiHeroCell/nameText: Hero", Screen());
            OpenSettings();
            Do("SettingsWindow.OnClickLanguageButton");
            // Waiting for the preloader makes sure the second click is made while the cover is up.
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 1f);
            // The cover takes a second click: the scene loads once.
            Assert.Contains("preloader", Do("SettingsWindow.OnClickLanguageButton"));
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && GameController.Instance != null, 5f);
            host.Frames(2);
            // One accepted click lands on Korean, and the reloaded scene shows the hero name in
            // it.
            Assert.Equal(SystemLanguage.Korean, Localization.Instance.Language);
            Assert.Contains("uiHeroCell/nameText: " + Localization.Instance.Get("hero_name"), Screen());
            Assert.DoesNotContain("uiHeroCell/nameText: Hero", Screen());
        }

        [Fact]
        public void TheLinksOpenTheirPages()
        {
            EnterGame();
            OpenSettings();
            // Each name builds a button method, as in OnClickYoutubeButton; five distinct URLs
            // mean each button opened its own page.
            foreach (var link in new[] { "PrivacyPolicy", "Youtube", "MoreGames", "SocialGroup", "SocialGames" })
                Do("SettingsWindow.OnClick" + link + "Button");
            Assert.Equal(5, Application.OpenedUrls.Distinct().Count());
        }

        [Fact]
        public void TheBackKeyClosesTheTopWindowAndOtherwiseAsksToQuit()
        {
            EnterGame();
            OpenSettings();
            // The first Escape closes the settings window; the half-second wait comes before that
            // is checked.
            Do("key Escape");
            host.Wait(0.5f);
            Assert.False(Shown<SettingsWindow>());

            // With no window left, Escape asks the close question, and OK asks the application to
            // quit.
            Do("key Escape");
            Assert.Contains(Localization.Instance.Get("msg_close_app"), Screen());
            Do("MessageWindow.OnClickOkButton");
            Assert.True(Application.IsQuitRequested);
        }
    }
}
