using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CodeStage.AntiCheat.ObscuredTypes;
using com.playGenesis.VkUnityPlugin;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh player for each test: its own prefs file and data folder, the server
    /// stand-in on a free port, and the start program's host.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly Host host;
        protected readonly string folder;

        protected GameTest()
        {
            Engine.Reset();
            ObscuredPrefs.CryptoKey = defaultCryptoKey;
            VkApi.Token = "";
            VkApi.VkApiInstance.ClearEvents();
            folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Application.persistentDataPath = folder;
            PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
            Application.OpenedUrls.Clear();
            Application.platform = RuntimePlatform.Android;
            DataCenter.IsRateAppShowed = false;
            DataCenter.IsCheckOfflineBonus = false;
            DataCenter.OfflineBonusGold = 0;
            ChatController.LastReceivedTime = 0;
            typeof(SiegeManager).GetField("siege", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Application.IsQuitRequested = false;
            apiUrl = "http://127.0.0.1:" + FreePort() + "/";
            SingletonScriptableObject<GameConfig>.Instance.apiUrl = apiUrl;
            host = new Host();
        }

        readonly string apiUrl;
        static readonly string defaultCryptoKey = ObscuredPrefs.CryptoKey;

        /// <summary>A new start of the program (the server stays; the prefs file too, unless
        /// another device's is given): the player and the plug-ins begin again.</summary>
        protected void Restart(string prefsFile = null)
        {
            host.Quit();
            Assert.Empty(Engine.Exceptions);
            Engine.Reset();
            ObscuredPrefs.CryptoKey = defaultCryptoKey;
            PlayerPrefs.FilePath = prefsFile ?? PlayerPrefs.FilePath;
            DataCenter.IsCheckOfflineBonus = false;
            DataCenter.OfflineBonusGold = 0;
            SingletonScriptableObject<GameConfig>.Instance.apiUrl = apiUrl;
            host.Boot();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected GameServer.Server Server { get { return host.Server; } }

        /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
        protected void WaitUntil(Func<bool> condition, float seconds = 30f)
        {
            for (float t = 0; t < seconds && !condition(); t += Host.FrameTime)
                host.Frame();
            Assert.True(condition(), "condition not met in " + seconds + " s");
        }

        protected static string ActiveScene
        {
            get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().path; }
        }

        /// <summary>Starts the game and plays on to the game scene, with the comic seen and, unless
        /// asked, the tutorial done; returns when the first enemy stands.</summary>
        protected void EnterGame(bool tutorialDone = true, bool limitedGift = false)
        {
            ComicsController.IsComplete = true;
            if (tutorialDone)
                TutorialController.IsComplete = true;
            host.Start();
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && GameController.Instance != null
                && DataCenter.Instance.CurrentEnemy != null && DataCenter.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Alive, 20f);
            if (tutorialDone && !limitedGift)
            {
                // The sync loop shows the time-limited gift of the data first; it is put off, and
                // marked as collected so that it does not come back.
                WaitUntil(() => Shown<GiftWindow>(), 3f);
                Do("GiftWindow.OnClickCloseButton");
                foreach (var reward in DataCenter.Instance.LimitedRewardManager.LimitedRewards)
                    reward.IsCollected = true;
                host.Wait(0.3f);
            }
        }

        /// <summary>Reloads the game scene under the preloader, as the game does.</summary>
        protected void ReloadGame()
        {
            SceneController.Instance.LoadScene("Scenes/GameScene");
            WaitUntil(() => SceneController.Instance.CurrScenePath == "Scenes/GameScene" && !SceneController.Instance.Preloader.IsActive()
                && DataCenter.Instance.CurrentEnemy != null && DataCenter.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Alive, 10f);
        }

        /// <summary>Sets the hero's level (test set-up) and updates the damage.</summary>
        protected static void HeroLevel(int level)
        {
            DataCenter.Instance.HeroData.Level = level;
            DataCenter.Instance.UpdateData(E_EffectType.TapDamage);
        }

        /// <summary>Gold as the game credits it, shown on the buttons after the next report.</summary>
        protected void GiveGold(double gold)
        {
            GameController.Instance.ChangeGold(gold);
            host.Wait(1.1f);
        }

        /// <summary>Unlocks an active skill with just its price in gold.</summary>
        protected static void Unlock(int id)
        {
            DataCenter.Instance.Gold = DataCenter.Instance.ActiveSkillManager.ActiveSkills[id].Price;
            Assert.True(GameController.Instance.UpgradeActiveSkill(id));
        }

        protected void GiveFragments(long fragments)
        {
            DataCenter.Instance.CachedFragments += fragments;
            GameController.Instance.ChangeFragments(fragments);
            host.Wait(1.1f);
        }

        protected void GiveCrystals(long crystals)
        {
            DataCenter.Instance.CachedCrystals += crystals;
            GameController.Instance.ChangeCrystals(crystals);
            host.Wait(1.1f);
        }

        /// <summary>The command name of the live object of a class that matches, e.g.
        /// "UiStoreCell[3]".</summary>
        protected static string Nth<T>(System.Func<T, bool> pick) where T : Component
        {
            var all = Host.Objects(typeof(T).Name);
            int index = all.FindIndex(c => pick((T)c));
            Assert.True(index >= 0, "no such " + typeof(T).Name);
            return typeof(T).Name + "[" + index + "]";
        }

        protected static string StoreCell(int itemId)
        {
            return Nth<UiStoreCell>(c => c.gameObject.activeInHierarchy && Builder.Get<StoreItem>(c, "storeItem").id == itemId);
        }

        protected static string SkinCell(int skinId)
        {
            return Nth<UiSkinCell>(c => c.gameObject.activeInHierarchy && Builder.Get<Skin>(c, "skin").id == skinId);
        }

        /// <summary>Logs in with VK from the settings, as a player does, with the VK account of
        /// the token.</summary>
        protected void LoginVk(string token)
        {
            VkApi.Token = token;
            Do("InterfaceController.OnClickSettingsButton");
            Do("SettingsWindow.OnClickSocialLoginButton");
            WaitUntil(() => User.SocialToken == token && Shown<MessageWindow>(), 3f);
            Do("MessageWindow.OnClickOkButton");
            host.Wait(0.5f);
        }

        /// <summary>A request to the server as the player, e.g. for what a second user does.</summary>
        protected string Send(string endpoint, string form, string sessionKey = null)
        {
            var client = new System.Net.Http.HttpClient();
            var config = SingletonScriptableObject<GameConfig>.Instance;
            var url = config.apiUrl + endpoint + (endpoint.Contains("?") ? "&" : "?") + "api_key=" + config.apiKey;
            System.Net.Http.HttpResponseMessage reply;
            if (form == null)
                reply = client.GetAsync(url + "&session_key=" + (sessionKey ?? User.SessionKey)).Result;
            else
                reply = client.PostAsync(url, new System.Net.Http.StringContent(form + "&session_key=" + (sessionKey ?? User.SessionKey),
                    System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
            return (int)reply.StatusCode + " " + reply.Content.ReadAsStringAsync().Result;
        }

        protected static bool Shown<T>() where T : Window
        {
            return WindowManager.Instance.GetWindow<T>().IsShow();
        }

        protected static Enemy Enemy
        {
            get { return DataCenter.Instance.CurrentEnemy; }
        }

        /// <summary>Taps the enemy until it dies (at most the given taps).</summary>
        protected void TapUntilDead(int taps = 200)
        {
            var enemy = Enemy;
            var position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
            for (int i = 0; i < taps && enemy.EnemyStatus == E_EnemyStatus.Alive; i++)
                host.Tap(position.x, position.y);
        }

        protected string Do(string line)
        {
            var output = new StringWriter();
            host.Execute(line, output);
            return output.ToString();
        }

        protected static T Live<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static string Screen()
        {
            return Host.Screen();
        }

        /// <summary>A test also fails when the game's code threw during it.</summary>
        public void Dispose()
        {
            var thrown = Engine.Exceptions.ToList();
            host.Dispose();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
            Assert.Empty(thrown);
        }
    }
}
