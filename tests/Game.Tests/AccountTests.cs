/*
 * Plays the game through its UI handlers by name with Do, and waits on conditions with WaitUntil
 * under a limit in seconds. It then checks the screen text, the DataCenter and User state, and
 * direct server requests through Send, whose replies begin with a status code such as 200, 404 or
 * 409. VK sign-in goes through the stub plug-in, so each test picks the outcome through
 * VkApi.Token or the token it gives LoginVk. After any reload or restart, a test waits for the
 * preloader and GameController before reading data again.
 */
using System.Collections.Generic;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The account: VK login, switching to the account tied to VK, renewing the token,
    /// saving and loading progress, logging out, inviting friends, and what the device keeps.</summary>
    public class AccountTests : GameTest
    {
        /// <summary>
        /// Read through DataCenter.Instance on every use, so after a restart, reload or logout the
        /// assertions see the instance that is current at that moment.
        /// </summary>
        static DataCenter Data { get { return DataCenter.Instance; } }

        [Fact]
        public void LoggingInWithVkTiesTheAccountAndSavesTheProgress()
        {
            EnterGame();
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickSocialLoginButton");
            // The test relies on no VK token being set yet, so the stub refuses the sign-in with
            // code 5 and the game answers with a message window.
            WaitUntil(() => Shown<MessageWindow>(), 2f);
            // A refused sign-in says so in words.
            Assert.Contains("MessageWindow/messageText: " + Localization.Instance.Get("error_5"), Screen());
            Assert.DoesNotContain("error_5", Screen());
            Assert.Equal("", User.SocialToken);
            Do("MessageWindow.OnClickOkButton");

            LoginVk("vk-token-1");
            Assert.Equal("vk", User.SocialType);
            Assert.StartsWith("200", Send("users/getProgress", null));
        }

        [Fact]
        public void AVkAccountTiedToAnotherUserOffersToSwitchToIt()
        {
            EnterGame();
            LoginVk("vk-token-1");
            HeroLevel(42);
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickSaveProgressButton");
            WaitUntil(() => Shown<MessageWindow>(), 2f);
            int first = User.Id;

            // Another device: a new account, then the same VK login.
            Restart(System.IO.Path.Combine(folder, "OtherDevice.json"));
            // The second device starts a fresh account, so the test waits for the whole start-up
            // within 20 seconds: preloader gone, GameController present and an enemy alive.
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && GameController.Instance != null && Enemy != null && Enemy.EnemyStatus == E_EnemyStatus.Alive, 20f);
            Assert.NotEqual(first, User.Id);
            Assert.Equal(1, Data.HeroData.Level);
            // The same VK token is now offered from a different account. The server's answer
            // brings up the error_411 message, and OK on it switches this device to the first
            // account.
            VkApi.Token = "vk-token-1";
            GameController.Instance.LoginVk();
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("error_411")), 2f);
            Do("MessageWindow.OnClickOkButton");
            // The switch reloads the game, so the test waits first for the preloader to appear and
            // then for it to go away. Waiting only for it to be gone could pass before the reload
            // has begun.
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && GameController.Instance != null, 10f);
            Assert.Equal(first, User.Id);
            Assert.Equal(42, Data.HeroData.Level);
        }

        [Fact]
        public void AnExpiredVkTokenIsRenewed()
        {
            EnterGame();
            LoginVk("vk-token-1");
            // The server now rejects vk-token-1, and the next sign-in hands out vk-token-2, so
            // only a renewed login can satisfy the final friends request.
            Server.ExpireSocialToken("vk-token-1");
            VkApi.Token = "vk-token-2";
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickInviteFriendsButton");
            // Inviting friends uses the social token. Its rejection shows
            // msg_incorrect_social_token, and OK on that message leads to the new token being
            // stored.
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("msg_incorrect_social_token")), 2f);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => User.SocialToken == "vk-token-2", 2f);
            Assert.StartsWith("200", Send("users/getSocialFriends", null));
        }

        [Fact]
        public void SavedProgressComesBackWithLoad()
        {
            EnterGame();
            LoginVk("vk-token-1");
            HeroLevel(20);
            Data.StageManager.CurrentStage = 7;
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickSaveProgressButton");
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("msg_save_progress")), 2f);
            Assert.Contains("\"currentStage\":7", Send("users/getProgress", null));
            Do("MessageWindow.OnClickOkButton");

            // Level and stage are put back to 1 locally, so only a real load from the server can
            // bring back 20 and 7.
            HeroLevel(1);
            Data.StageManager.CurrentStage = 1;
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickLoadProgressButton");
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitUntil(() => !SceneController.Instance.Preloader.IsActive() && GameController.Instance != null, 10f);
            Assert.Equal(20, Data.HeroData.Level);
            Assert.Equal(7, Data.StageManager.CurrentStage);
        }

        [Fact]
        public void LoadingWithNothingSavedShowsTheError()
        {
            EnterGame();
            // LoadProgress is called with no VK login and nothing saved, so the server answers 404
            // and its localized error is shown.
            GameController.Instance.LoadProgress();
            WaitUntil(() => Shown<MessageWindow>(), 2f);
            Assert.Contains(Localization.Instance.Get("error_404"), Screen());
        }

        [Fact]
        public void LoggingOutWipesTheDataAndMakesANewAccount()
        {
            EnterGame();
            LoginVk("vk-token-1");
            int id = User.Id;
            HeroLevel(30);
            // A skill cooling down is wiped with the rest and stays locked.
            var skill = Data.ActiveSkillManager.ActiveSkills[3];
            Unlock(3);
            Do("UiActiveSkillView[3].OnClickButton");
            host.Wait(skill.Duration + 1f);
            Assert.Equal(E_ActiveSkillStatus.Rollback, skill.Status);
            Do("InterfaceController.OnClickSettingsButton");
            // With VK signed in, the same social button logs out after a confirmation, which takes
            // the game to the loading scene.
            Do("SettingsWindow.OnClickSocialLoginButton");
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => ActiveScene == "Scenes/LoadingScene", 3f);
            host.Wait(1f);
            Assert.Equal(E_ActiveSkillStatus.Unavailable, skill.Status);
            // The chat's poll comes before the new account: the request without a session is not
            // valid, and OK goes on.
            ChatController.Instance.QueryMessage();
            // Both conditions are needed before pressing OK: the error_400 message must be up and
            // the preloader gone.
            WaitUntil(() => Screen().Contains(Localization.Instance.Get("error_400")) && !SceneController.Instance.Preloader.IsActive(), 3f);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => User.Id != 0 && User.Id != id, 10f);
            Assert.Equal("", User.SocialToken);
            Assert.Equal(1, Data.HeroData.Level);
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && GameController.Instance != null, 30f);
        }

        [Fact]
        public void FriendsAreListedWithAvatarsAndAnInvitedOneIsHidden()
        {
            EnterGame();
            Server.Settings.SocialFriends["vk-token-1"] = new List<(long id, string name)> { (501, "Ann"), (502, "Bob") };
            LoginVk("vk-token-1");
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickInviteFriendsButton");
            WaitUntil(() => Screen().Contains("Bob"), 3f);
            WaitUntil(() => System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.persistentDataPath, "cache")).Length == 2, 3f);
            var ann = Nth<UiInviteFriendCell>(c => c.gameObject.activeInHierarchy && Screen().Contains("Ann"));
            Do(ann + ".OnClickInviteButton");
            // The invitation goes out as a VK request carrying user_id=501, which the stub records
            // in VkApi.Requests.
            WaitUntil(() => VkApi.Requests.Any(r => r.Contains("user_id=501")), 2f);
            host.Frames(3);
            // A few frames later the server already holds friend 501, so adding that friend again
            // is refused with 409.
            Assert.Contains("409", Send("users/addInviteFriend", "friend_id=501&social_type=0"));
            Assert.Single(Host.Objects("UiInviteFriendCell"), c => c.gameObject.activeInHierarchy);

            // Next time the avatar is read from its cache file.
            ReloadGame();
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickInviteFriendsButton");
            WaitUntil(() => Host.Objects("UiInviteFriendCell").Any(c => c.gameObject.activeInHierarchy), 3f);
            var bob = Host.Objects("UiInviteFriendCell").First(c => c.gameObject.activeInHierarchy);
            // GetFiles runs once here, so cached holds the names present before the reopened
            // window loads anything. The wait passes when the cell's texture is named after one of
            // those files.
            var cached = System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.persistentDataPath, "cache")).Select(System.IO.Path.GetFileName);
            WaitUntil(() => cached.Contains(Builder.Get<UnityEngine.UI.RawImage>(bob, "iconRawImage").texture?.name), 3f);
        }

        [Fact]
        public void TheDeviceKeepsTheProgressAndTheUserForTheNextStart()
        {
            EnterGame();
            int id = User.Id;
            HeroLevel(15);
            GiveGold(123);
            // Unlike the restart with OtherDevice.json, this one keeps the same device, so the
            // same user id, level 15 and 123 gold must come back.
            Restart();
            WaitUntil(() => GameController.Instance != null && Enemy != null && Enemy.EnemyStatus == E_EnemyStatus.Alive, 20f);
            Assert.Equal(id, User.Id);
            Assert.Equal(15, Data.HeroData.Level);
            Assert.Equal(123, Data.Gold);
        }
    }
}
