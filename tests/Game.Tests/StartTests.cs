/*
 * Starts the game from boot with host.Start and follows its scenes, loading, then the comic on a
 * first start, then the game. Checks cover creating an account once and reusing it, the server's
 * minimum app version, a network error and its retry, the comic's slides and voice, and the
 * preloader's in-animation event, which fires while the cover hides the old scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boot, the loading screen, the comic and the scene change (the first start of the
    /// game).</summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void BootLoadsTheLoadingSceneThroughTheSceneController()
        {
            host.Start();
            WaitUntil(() => ActiveScene == "Scenes/LoadingScene", 2f);
            Assert.NotNull(Live<LoadingControlller>());
            // CurrScenePath is polled on its own as well as the active scene, so the scene
            // controller has recorded the loading scene too.
            WaitUntil(() => SceneController.Instance.CurrScenePath == "Scenes/LoadingScene", 2f);
        }

        [Fact]
        public void LoadingCreatesTheAccountOnceAndGoesToTheComicThenToTheGame()
        {
            host.Start();
            WaitUntil(() => ActiveScene == "Scenes/ComicsScene", 15f);
            // Id and session key are kept to show that the restart below reuses the same account.
            int id = User.Id;
            string key = User.SessionKey;
            Assert.NotEqual(0, id);
            Assert.False(string.IsNullOrEmpty(key));
            // Fails unless a ComicsController is live in the comic scene.
            Assert.Equal(1f, Live<ComicsController>() == null ? 0f : 1f);

            // On the second start the comic is skipped and the game scene is reached with the same
            // id and key.
            Restart();
            WaitUntil(() => ActiveScene == "Scenes/GameScene", 15f);
            Assert.Equal(id, User.Id);
            Assert.Equal(key, User.SessionKey);
        }

        [Fact]
        public void AnAppOlderThanTheServersMinimumStopsAtTheStoreMessage()
        {
            // Set before start and put back to "1.0.0" in finally, so later tests see the usual
            // version.
            Application.version = "1.2";
            try
            {
                host.Start();
                // Set right after start, in time for the loading scene's check against the server.
                Server.Settings.MinAppVersion = "1.2.1";
                WaitUntil(() => Screen().Contains("Windows: MessageWindow"), 5f);
                Assert.Contains("1.2.1", Screen());
                Do("MessageWindow.OnClickOkButton");
                // Single means the OK button opened exactly one URL, the store page.
                Assert.StartsWith("market://", Application.OpenedUrls.Single());
                host.Wait(5f);
                // Five seconds later the game is still in the loading scene and no account was
                // created, so the id is 0.
                Assert.Equal("Scenes/LoadingScene", ActiveScene);
                Assert.Equal(0, User.Id);

                // The same version written without its last part meets the minimum.
                Server.Settings.MinAppVersion = "1.2.0";
                // On the restart "1.2" counts as meeting "1.2.0", and the account is created.
                Restart();
                WaitUntil(() => User.Id != 0, 5f);
            }
            finally
            {
                Application.version = "1.0.0";
            }
        }

        [Fact]
        public void ANetworkErrorShowsItsCodeAndOkTriesAgain()
        {
            host.Start();
            // Stopped right after start, so the first request fails and the message shows error
            // 0's text.
            Server.Stop();
            WaitUntil(() => Screen().Contains("Windows: MessageWindow"), 5f);
            Assert.Contains(Localization.Instance.Get("error_0"), Screen());
            // Started again before OK, so the retry that OK makes succeeds and creates the
            // account.
            Server.Start();
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => User.Id != 0, 5f);
        }

        [Fact]
        public void TheComicShowsEachSlideMarksItselfDoneAndLoadsTheGame()
        {
            host.Start();
            WaitUntil(() => ActiveScene == "Scenes/ComicsScene", 15f);
            // The comic is not complete when its scene is first active, and one frame later it is,
            // well before its slides end.
            Assert.False(ComicsController.IsComplete);
            host.Frame();
            Assert.True(ComicsController.IsComplete);
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("comics_0")), 5f);
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("comics_2")), 20f);
            // The last part of the clip's path, "Comics_1", is the name the audio recorder keeps.
            Assert.Contains("Voice/Comics/Comics_1".Split('/').Last(), AudioSource.Played);
            WaitUntil(() => ActiveScene == "Scenes/GameScene", 20f);
        }

        [Fact]
        public void WorkSubscribedToTheInAnimationRunsUnderTheCoverBeforeTheNextScene()
        {
            host.Start();
            WaitUntil(() => SceneController.Instance.CurrScenePath == "Scenes/LoadingScene", 2f);
            string sceneAtCover = null;
            bool coverActive = false;
            // The handler records the active scene and the cover state when the in-animation ends;
            // the loading scene still being active proves the new scene loads only after the cover
            // is up.
            SceneController.Instance.Preloader.onEndInAnimation += () =>
            {
                sceneAtCover = ActiveScene;
                coverActive = SceneController.Instance.Preloader.IsActive();
            };
            SceneController.Instance.LoadScene("Scenes/ComicsScene");
            WaitUntil(() => sceneAtCover != null, 3f);
            Assert.Equal("Scenes/LoadingScene", sceneAtCover);
            Assert.True(coverActive);
            WaitUntil(() => SceneController.Instance.CurrScenePath == "Scenes/ComicsScene", 3f);
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive(), 3f);
        }
    }
}
