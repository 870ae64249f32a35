/*
 * Opens the store window through Do and its tabs, 0 for crystal items, 1 for real money and 2 for
 * skins, and presses cells found by the StoreCell and SkinCell helpers, checking DataCenter values
 * after each. Real-money buying runs through PurchaseHandler against FakeStore: a buy fails until
 * ApproveNextPurchase is called, and the prices shown come from FakeStore.Prices. Event handlers
 * added to PurchaseHandler are removed in finally blocks, so none stays attached after its test.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store: its pages, crystals, videos, real money, the catalogue, restoring,
    /// skins and the invite row.</summary>
    public class StoreTests : GameTest
    {
        static DataCenter Data { get { return DataCenter.Instance; } }

        /// <summary>
        /// Page 0 is the tab shown on opening, so a tab is clicked only for the other pages.
        /// </summary>
        void OpenStore(int page = 0)
        {
            Do("InterfaceController.OnClickStoreButton");
            if (page != 0)
                Do("StoreWindow.uiTabs.OnClickTabButton " + page);
        }

        [Fact]
        public void TheStoreOpensWithItsVirtualRealMoneyAndSkinPages()
        {
            EnterGame();
            OpenStore();
            Assert.True(Shown<StoreWindow>());
            // Reads the window's uiTabs field; one active cell is expected for each store item in
            // group 0.
            var tabs = Builder.Get<UiTabs>(WindowManager.Instance.GetWindow<StoreWindow>(), "uiTabs");
            Assert.IsType<UiStoreVirtualTabContent>(tabs.ActiveTabContent);
            Assert.Equal(Data.StoreItemManager.StoreItems.Count(i => i.groupIndex == 0), Host.Objects("UiStoreCell").Count(c => c.gameObject.activeInHierarchy));
            Assert.Contains("/buyButtonText: " + Localization.Instance.Get("store_watch"), Screen());
            Do("StoreWindow.uiTabs.OnClickTabButton 2");
            // The skins page shows one active cell for each head skin.
            Assert.Equal(Data.SkinManager.GetSkins(E_SkinType.Head).Length, Host.Objects("UiSkinCell").Count(c => c.gameObject.activeInHierarchy));
        }

        [Fact]
        public void CrystalItemsGiveWhatTheySellAndNeedTheCrystals()
        {
            EnterGame();
            OpenStore();
            // With no crystals, the first cell refuses the click.
            Assert.Contains("can't be clicked", Do(StoreCell(0) + ".OnClickBuyButton"));

            GiveCrystals(10000);
            long crystals = Data.Crystals;
            Do(StoreCell(0) + ".OnClickBuyButton");
            // The first cell costs 50 crystals and puts gold into CachedGold, shown in a gift
            // window.
            Assert.Equal(crystals - 50, Data.Crystals);
            Assert.True(Data.CachedGold > 0);
            Assert.True(Shown<GotGiftWindow>());

            // Cell 5 takes one enemy off the stage count, and cell 6 adds 0.5 to the store damage
            // modifier, checked to three places.
            int enemies = Data.StageManager.EnemyCountInStage;
            Do(StoreCell(5) + ".OnClickBuyButton");
            Assert.Equal(enemies - 1, Data.StageManager.EnemyCountInStage);
            float damage = Data.StoreDamageModifier;
            Do(StoreCell(6) + ".OnClickBuyButton");
            Assert.Equal(damage + 0.5f, Data.StoreDamageModifier, 3);
            // Cell 7 turns the shield on; two frames later it refuses a second buy while the
            // shield is up.
            Do(StoreCell(7) + ".OnClickBuyButton");
            Assert.True(Data.IsGuardianShield);
            host.Frames(2);
            Assert.Contains("can't be clicked", Do(StoreCell(7) + ".OnClickBuyButton"));
            // Cell 4 gives the time-travel fragments, computed before buying, into
            // CachedFragments.
            long fragments = Data.GetTimeTravelBonus(false);
            Do(StoreCell(4) + ".OnClickBuyButton");
            Assert.Equal(fragments, Data.CachedFragments);

            // Cell 9 kills the current enemy.
            Do(StoreCell(9) + ".OnClickBuyButton");
            Assert.Equal(E_EnemyStatus.Dead, Enemy.EnemyStatus);

            // The fourth skill is activated and used; one second past its duration it is rolling
            // back, and item 8 makes it available again.
            Data.ActiveSkillManager.ActiveSkills[3].Activate();
            Data.UpdateData(E_EffectType.ActiveSkill, 3);
            GameController.Instance.UseActiveSkill(3);
            host.Wait(Data.ActiveSkillManager.ActiveSkills[3].Duration + 1f);
            Assert.Equal(E_ActiveSkillStatus.Rollback, Data.ActiveSkillManager.ActiveSkills[3].Status);
            GameController.Instance.BuyStoreItem(8);
            Assert.Equal(E_ActiveSkillStatus.Available, Data.ActiveSkillManager.ActiveSkills[3].Status);
        }

        [Fact]
        public void AVideoItemIsGivenAfterTheVideoUpToThirtyAnHour()
        {
            EnterGame();
            OpenStore();
            // The video cell gives its value in crystals after three frames and counts one ad.
            Do(StoreCell(1) + ".OnClickBuyButton");
            host.Frames(3);
            Assert.Equal((long)Data.StoreItemManager.StoreItems[1].value, Data.CachedCrystals);
            Assert.Equal(1, AdsController.AdsLimitCount);

            // Setting the count to the cap of 30, then switching tabs away and back so the cells
            // redraw, makes the video cell refuse the click.
            AdsController.AdsLimitCount = 30;
            Do("StoreWindow.uiTabs.OnClickTabButton 1");
            Do("StoreWindow.uiTabs.OnClickTabButton 0");
            host.Frames(2);
            Assert.Contains("can't be clicked", Do(StoreCell(1) + ".OnClickBuyButton"));
        }

        [Fact]
        public void RealMoneyPaysOnlyWhenTheStorePaysAndThenRecordsTheTransaction()
        {
            EnterGame();
            OpenStore(1);
            // The price text comes from FakeStore's catalogue.
            Assert.Contains("0.99 USD", Screen());
            string cell = StoreCell(14);
            int failed = 0;
            // Counts failures; without an approval the buy fails once, no loading window is left
            // open and no crystals are given.
            System.Action<Product, PurchaseFailureReason> onFailed = (product, reason) => failed++;
            PurchaseHandler.onPurchaseFailed += onFailed;
            try
            {
                Do(cell + ".OnClickBuyButton");
            }
            finally
            {
                PurchaseHandler.onPurchaseFailed -= onFailed;
            }
            Assert.Equal(1, failed);
            Assert.False(Shown<LoadingWindow>());
            Assert.Equal(0, Data.CachedCrystals);
            // No typed line reaches what only the store's payment calls.
            Assert.StartsWith("! ", Do("GameController.CollectStoreItem 14"));
            Assert.Equal(0, Data.CachedCrystals);

            // Approved, the buy gives 100 crystals and records transaction T1, so sending it again
            // answers 409.
            FakeStore.ApproveNextPurchase();
            Do(cell + ".OnClickBuyButton");
            WaitUntil(() => Shown<MessageWindow>(), 2f);
            Assert.Equal(100, Data.CachedCrystals);
            Assert.Contains("409", Send("transactions/set", "store_type=0&transaction_id=T1&product_id=crystals100&price=99&recipe="));
        }

        [Fact]
        public void WithoutItsCatalogueTheRealMoneyPageOffersARefresh()
        {
            // Prices are copied and cleared so PurchaseHandler cannot start; they are put back
            // before the refresh and again in finally in case the test fails first.
            var prices = FakeStore.Prices.ToList();
            FakeStore.Prices.Clear();
            try
            {
                EnterGame();
                Assert.False(PurchaseHandler.Instance.IsInitialized());
                OpenStore(1);
                foreach (var price in prices)
                    FakeStore.Prices[price.Key] = price.Value;
                Do("UiStoreRealTabContent.OnClickRefreshButton");
                host.Frames(2);
                Assert.True(PurchaseHandler.Instance.IsInitialized());
                Assert.Contains("4.99 USD", Screen());
            }
            finally
            {
                foreach (var price in prices)
                    FakeStore.Prices[price.Key] = price.Value;
            }
        }

        [Fact]
        public void RestoringIsOfferedWhereThePlatformNeedsItAndEndsTheWait()
        {
            EnterGame();
            OpenStore(1);
            // On the default platform the restore button refuses the click.
            Assert.Contains("can't be clicked", Do("UiStoreRealTabContent.OnClickRestoreButton"));
            // As an iPhone, with the tabs switched to redraw, the button works, the handler hears
            // true, and no loading window is left open.
            Application.platform = RuntimePlatform.IPhonePlayer;
            Do("StoreWindow.uiTabs.OnClickTabButton 0");
            Do("StoreWindow.uiTabs.OnClickTabButton 1");
            bool restored = false;
            System.Action<bool> onRestored = value => restored = value;
            PurchaseHandler.onTransactionsRestored += onRestored;
            try
            {
                Assert.Equal("", Do("UiStoreRealTabContent.OnClickRestoreButton"));
            }
            finally
            {
                PurchaseHandler.onTransactionsRestored -= onRestored;
            }
            Assert.True(restored);
            Assert.False(Shown<LoadingWindow>());
        }

        [Fact]
        public void SkinsArePreviewedBoughtForCrystalsOrEventPointsAndDressed()
        {
            EnterGame();
            OpenStore(2);
            var model = Builder.Get<Hero>(WindowManager.Instance.GetWindow<StoreWindow>(), "hero");
            var head = Builder.Get<GameObject[]>(model, "headGOs")[0];
            // Selecting only previews: the head moves to the skin's first item position while the
            // worn head skin stays 0.
            Do(SkinCell(3) + ".OnClickSelectButton");
            Assert.Equal(Data.SkinManager.Skins[3].skinItems[0].position, head.transform.localPosition);
            Assert.Equal(0, Data.HeroData.HeadSkinId);

            // Damage is taken after levelling; buying skin 3 with its exact price dresses it,
            // leaves 0 crystals and raises damage.
            HeroLevel(100);
            double damage = Data.HeroData.Damage;
            GiveCrystals(Data.SkinManager.Skins[3].price);
            Assert.Equal("", Do(SkinCell(3) + ".OnClickButton"));
            Assert.True(Data.SkinManager.Skins[3].IsOpen);
            Assert.Equal(3, Data.HeroData.HeadSkinId);
            Assert.Equal(0, Data.Crystals);
            Assert.True(Data.HeroData.Damage > damage);

            // Tab 1 of the skins page is the body; the first click, with no event points, leaves
            // skin 4 closed.
            Do("StoreWindow.skinsUiTabs.OnClickTabButton 1");
            string body = SkinCell(4);
            Do(body + ".OnClickButton");
            Assert.False(Data.SkinManager.Skins[4].IsOpen);
            // Exactly its price in event points, then two frames to refresh, so the second click
            // buys and dresses it and leaves 0 points.
            GameController.Instance.ChangeEventPoint(Data.SkinManager.Skins[4].price);
            host.Frames(2);
            Do(body + ".OnClickButton");
            Assert.True(Data.SkinManager.Skins[4].IsOpen);
            Assert.Equal(4, Data.HeroData.BodySkinId);
            Assert.Equal(0, Data.EventPoint);
        }

        [Fact]
        public void TheInviteRowAsksForTheVkLoginFirst()
        {
            EnterGame();
            OpenStore();
            // Without a social token the invite row asks for the login; once a token is set it
            // opens the invite window.
            Do("UiStoreAddFriendsCell.OnClickBuyButton");
            Assert.Contains(Localization.Instance.Get("msg_friend_need_social"), Screen());
            Do("MessageWindow.OnClickCancelButton");
            User.SocialToken = "token";
            Do("UiStoreAddFriendsCell.OnClickBuyButton");
            Assert.True(Shown<InviteFriendsWindow>());
        }
    }
}
