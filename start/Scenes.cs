// The builders of the game's scenes: each creates the root objects the code expects in that scene,
// and by hand only what a blank can't be (array lengths the code indexes, prefabs that must carry a
// component, animation events, speeds).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public static class Scenes
    {
        /// <summary>
        /// Static, so it lasts for the whole process. Register checks it and then sets it before
        /// registering anything, so the clips, array lengths, companions and scene builders are
        /// registered on the first call only, and any later call returns at once.
        /// </summary>
        static bool registered;

        public static void Register()
        {
            if (registered)
                return;
            registered = true;

            Builder.Clips("Window", () => new[]
            {
                Builder.Clip("ShowAnimation", 0.2f, "OnEndShowAnimation"),
                Builder.Clip("HideAnimation", 0.2f, "OnEndHideAnimation"),
            });
            // Each key names a component type and one of its array fields, and the number is how
            // many entries that field gets. For example, ComicsController.slides gets three; an
            // index past the count would throw IndexOutOfRangeException.
            Builder.Length("ComicsController.slides", 3);
            // A slide has a single 0.5-second show clip and no hide clip, unlike Window.
            Builder.Clips("Slide", () => new[] { Builder.Clip("ShowAnimation", 0.5f, "OnEndShowAnimation") });

            Builder.Clips("UiLocationTransit", () => new[]
            {
                Builder.Clip("InAnimation", 0.3f, "OnEndInAnimation"),
                Builder.Clip("OutAnimation", 0.3f, "OnEndOutAnimation"),
            });
            // Both chest clips list OnStartParticle and OnEndOpenAnimation, so the drop clip
            // raises the same closing events as the open clip, besides its own OnEndDropAnimation.
            Builder.Clips("UiChest", () => new[]
            {
                Builder.Clip("DropAnimation", 1f, "OnEndDropAnimation@0.4", "OnStartParticle@0.5", "OnEndOpenAnimation"),
                Builder.Clip("OpenAnimation", 0.5f, "OnStartParticle@0.1", "OnEndOpenAnimation"),
            });
            Builder.Clips("TutorialController", () => new[]
            {
                Builder.Clip("ShowAnimation", 0.3f, "OnEndShowAnimation"),
                Builder.Clip("HideAnimation", 0.3f, "OnEndHideAnimation"),
            });
            Builder.Length("InterfaceController.activeSkillViews", 8);
            Builder.Length("NoticeController.noticIcons", 6);
            Builder.Length("DropController.currencyIconSprites", 4);
            // Related fields carry equal counts: two buy buttons with two buy texts here, and
            // eight passive skill icons with eight name, description and level texts below. An
            // index valid for one of them is valid for the others.
            Builder.Length("UiMultiButton.buyButtons", 2);
            Builder.Length("UiMultiButton.buyButtonTexts", 2);
            Builder.Length("UiSupporterCell.passiveSkillImages", 7);
            Builder.Length("SupporterWindow.passiveSkillIcons", 8);
            Builder.Length("SupporterWindow.passiveSkillNameTexts", 8);
            Builder.Length("SupporterWindow.passiveSkillDescTexts", 8);
            Builder.Length("SupporterWindow.passiveSkillLevelTexts", 8);
            Builder.Length("GachaWindow.uiChests", 3);
            Builder.Length("RateAppWindow.starImages", 5);
            Builder.Length("UiAchievementCell.starImages", 5);
            Builder.Length("UiDailyRewardTabContent.uiDailyRewardViews", 28);
            Builder.Length("UiActivityBonusTabContent.uiActivityBonusViews", 4);
            Builder.Length("UiDungeonTabContent.dungeonButtons", 3);
            Builder.Length("UiMapTabContent.uiMapItems", 5);
            Builder.Length("ClanColorsWindow.uiClanColorButtons", 8);
            Builder.Length("BuildingInfoWindow.starGOs", 3);
            Builder.Length("SiegeInfoWindow.starGOs", 3);
            Builder.Length("EventRewardWindow.uiGiftViews", 2);
            // Pairs a component with one that must sit on the same GameObject: a UiScrollTable
            // comes with a ScrollRect, a LocalizedText with a Text, and a LocalizedImage with an
            // Image.
            Builder.Companions("UiScrollTable", typeof(ScrollRect));
            Builder.Companions("LocalizedText", typeof(Text));
            Builder.Companions("LocalizedImage", typeof(Image));

            // Only lambdas are stored here. The scene methods below run when SceneManager calls
            // them, so none of their objects exist at registration, and each key must match the
            // path the game loads.
            SceneManager.RegisterBuilder("Scenes/MainScene", () => Builder.Scene(MainScene));
            SceneManager.RegisterBuilder("Scenes/GameScene", () => Builder.Scene(GameScene));
            SceneManager.RegisterBuilder("Scenes/ClanScene", () => Builder.Scene(ClanScene));
            SceneManager.RegisterBuilder("Scenes/DungeonScene", () => Builder.Scene(DungeonScene));
            SceneManager.RegisterBuilder("Scenes/SiegeScene", () => Builder.Scene(SiegeScene));
            SceneManager.RegisterBuilder("Scenes/LoadingScene", () => Builder.Scene(LoadingScene));
            SceneManager.RegisterBuilder("Scenes/ComicsScene", () => Builder.Scene(ComicsScene));
        }

        static Camera MainCamera()
        {
            var camera = Builder.Root<Camera>("Main Camera");
            // The MainCamera tag is what Camera.main looks up in Unity. z = -10 puts the camera
            // behind the z = 0 plane, so 2D objects on that plane lie in front of it.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        /// <summary>The camera with its CameraController, the event system and the ground (layer
        /// 10) that drops land on, below the enemy.</summary>
        static void Stage()
        {
            var camera = MainCamera();
            var cameraController = Builder.Add<CameraController>(camera.gameObject);
            // The controller is pointed at the camera it sits on; a blank component would leave
            // currCamera null.
            cameraController.currCamera = camera;
            Builder.Root<EventSystem>();
            var ground = Builder.Root<BoxCollider2D>("Ground");
            ground.gameObject.layer = 10;
            ground.size = new Vector2(20f, 1f);
            // The box is 20 wide and 1 tall, centred 1 unit below enemyPosition, so its top edge
            // lies 0.5 below the enemy. For an enemy at y = 2, the ground spans y = 0.5 to 1.5.
            // GameConfig's instance must be loadable by the time Stage runs.
            ground.transform.position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition + new Vector3(0f, -1f, 0f);
        }

        /// <summary>A tab group of the given pages; the pages read their scroll view with
        /// GetComponent.</summary>
        static UiTabs Tabs<TButton>(Component parent, string name, int defaultIndex, params Type[] pages) where TButton : UiTabButton
        {
            var tabs = Builder.Child<UiTabs>(parent, name);
            // Button i and page i come from the same loop pass, so both arrays hold one entry per
            // page type, in the order given.
            var buttons = new UiTabButton[pages.Length];
            var contents = new UiTabContent[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                buttons[i] = Builder.Child<TButton>(tabs, typeof(TButton).Name + "_" + i);
                var go = new GameObject(pages[i].Name);
                go.transform.SetParent(tabs.transform, false);
                // The page type is known only at run time, so Builder.Add<T> is closed over it by
                // reflection. This needs exactly one public static Builder method named Add,
                // because an overload makes GetMethod throw AmbiguousMatchException. The cast
                // throws InvalidCastException for a type that is not a UiTabContent.
                contents[i] = (UiTabContent)typeof(Builder).GetMethod("Add").MakeGenericMethod(pages[i]).Invoke(null, new object[] { go });
                // A ScrollRect is added only when the page lacks one, so no page ends up with two.
                if (go.GetComponent<ScrollRect>() == null)
                    Builder.Fill(go.AddComponent<ScrollRect>(), 0);
            }
            Builder.Set(tabs, "uiTabButtons", buttons);
            Builder.Set(tabs, "uiTabContents", contents);
            // The index picks the page open at start. MenuTabs in GameScene passes 1, which is
            // UiHeroTabContent, the second of its three pages.
            Builder.Set(tabs, "defaultActiveTabIndex", defaultIndex);
            return tabs;
        }

        /// <summary>An inscription: shown once, then back to the pool by its animation event.</summary>
        static GameObject Inscription(string name)
        {
            var prefab = Builder.Prefab(name, typeof(Animator), typeof(AnimationHelper));
            var animator = prefab.GetComponent<Animator>();
            // The prefab's clip list is replaced by this single 1.5-second clip, and the default
            // state is set to it, so each instance plays ShowAnimation by itself, with ToTrash as
            // its only event.
            animator.clips = new[] { Builder.Clip("ShowAnimation", 1.5f, "ToTrash") };
            animator.defaultState = "ShowAnimation";
            return prefab;
        }

        static GameObject TextFlyPrefab(string name)
        {
            // DigitFly and TextFly both come from this call with only TextFly requested, so here
            // they differ in name alone.
            return Builder.Prefab(name, typeof(TextFly));
        }

        /// <summary>The scene's WindowManager with one window of each type.</summary>
        static WindowManager Windows(params Type[] windowTypes)
        {
            var manager = Builder.Root<WindowManager>();
            foreach (var type in windowTypes)
                typeof(Builder).GetMethod("Child").MakeGenericMethod(type).Invoke(null, new object[] { manager, type.Name, false, true });
            return manager;
        }

        static void MainScene()
        {
            // No Stage here: the camera gets no CameraController, and the scene has no event
            // system or ground.
            MainCamera();
            Builder.Root<MainController>();
            var sceneController = Builder.Root<SceneController>();
            // The preloader sits on a child of the SceneController's object and is also assigned
            // to the controller's field once its speed and colours are set, so the controller
            // holds it without a lookup.
            var preloader = Builder.Child<UiPreloader>(sceneController, "Preloader");
            Builder.Set(preloader, "speed", 2f);
            Builder.Set(preloader, "inColor", Color.black);
            Builder.Set(preloader, "outColor", Color.clear);
            Builder.Set(sceneController, "preloader", preloader);
        }

        static Type[] AllWindows()
        {
            // Every class deriving from Window, directly or not, in the assembly that declares
            // Window. Sorting by name fixes the creation order, which GetTypes does not promise.
            return typeof(Window).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Window))).OrderBy(t => t.Name).ToArray();
        }

        static void GameScene()
        {
            // Fight comes first, so the camera, event system, ground and input objects exist
            // before the game controller and the interface are created.
            Fight();

            var game = Builder.Root<GameController>();
            Builder.Set(game, "bulletPrefab", Builder.Prefab("Bullet", typeof(Bullet)));
            Builder.Set(game, "bossInscriptionPrefab", Inscription("BossInscription"));
            Builder.Set(game, "victoryInscriptionPrefab", Inscription("VictoryInscription"));
            Builder.Set(game, "fallInscriptionPrefab", Inscription("FallInscription"));

            var ui = Builder.Root<InterfaceController>();
            // Page order matters: 0 is supporters, 1 is hero and 2 is artifacts. Page 1 opens by
            // default, and the loop below touches pages 0 and 1.
            var menuTabs = Tabs<UiMenuTabButton>(ui, "MenuTabs", 1, typeof(UiSupportersTabContent), typeof(UiHeroTabContent), typeof(UiArtifactsTabContent));
            Builder.Set(ui, "menuTabs", menuTabs);
            // The row after the last shown supporter or skill is refreshed with the shown ones, so
            // it appears as soon as it can be hired or unlocked.
            for (int i = 0; i < 2; i++)
            {
                // Only the supporters and hero pages get a scroll table here; the artifacts page
                // gets none.
                var table = Builder.Child<UiScrollTable>(menuTabs.TabContents[i], "uiScrollTable");
                table.isNeedNextCellUpdate = true;
                Builder.Set(menuTabs.TabContents[i], "uiScrollTable", table);
            }
            // The offline gold drops from its button, high on the left of the screen.
            var offlineBonusButton = Builder.Child<Button>(ui, "offlineBonusButton");
            offlineBonusButton.transform.position = new Vector3(-7f, 4f, 0f);
            Builder.Set(ui, "offlineBonusButton", offlineBonusButton);
            Builder.Set(ui, "digitFlyPrefab", TextFlyPrefab("DigitFly"));
            Builder.Set(ui, "textFlyPrefab", TextFlyPrefab("TextFly"));

            Builder.Root<NoticeController>();
            var drops = Builder.Root<DropController>();
            // The collider and rigidbody let a drop fall under physics and land on the ground
            // collider built in Stage. Its radius and mass are set by hand, since a blank has
            // defaults.
            var drop = Builder.Prefab("Drop", typeof(Drop), typeof(CircleCollider2D), typeof(Rigidbody2D));
            // Drop.TAG is the constant the game compares against, so the prefab's tag and the
            // code's checks agree.
            drop.tag = Drop.TAG;
            drop.GetComponent<CircleCollider2D>().radius = 0.3f;
            drop.GetComponent<Rigidbody2D>().mass = 0.02f;
            Builder.Set(drops, "dropPrefab", drop);

            Builder.Root<TutorialController>();
            Builder.Root<NotificationController>();
            Builder.Root<FpsCounter>();
            // Of below needs exactly one StoreWindow and one DailyWindow among these windows.
            var windows = AllWindowsOf();

            // The store's pages: crystals and videos, real money, and the skins by part.
            var store = Of<StoreWindow>(windows);
            var storeTabs = Tabs<UiTabButton>(store, "uiTabs", 0, typeof(UiStoreVirtualTabContent), typeof(UiStoreRealTabContent), typeof(UiTabContent));
            // Store page 2 is a bare UiTabContent holding a second tab group. Its three pages
            // share the type UiSkinsTabContent and are told apart only by skinType.
            var skinsTabs = Tabs<UiTabButton>(storeTabs.TabContents[2], "skinsUiTabs", 0, typeof(UiSkinsTabContent), typeof(UiSkinsTabContent), typeof(UiSkinsTabContent));
            for (int i = 0; i < 3; i++)
                Builder.Set(skinsTabs.TabContents[i], "skinType", (E_SkinType)i);
            Builder.Set(storeTabs.TabContents[2], "subUiTabs", skinsTabs);
            Builder.Set(store, "uiTabs", storeTabs);
            // The hero the skins are tried on, one sprite a part.
            var model = Builder.Child<Hero>(store, "hero");
            foreach (var part in new[] { "headGOs", "bodyGOs", "weaponGOs" })
            {
                // Each part array gets one GameObject with a SpriteRenderer, named with the suffix
                // _0 and parented to the hero model.
                var go = new GameObject(part + "_0", typeof(SpriteRenderer));
                go.transform.SetParent(model.transform, false);
                Builder.Set(model, part, new[] { go });
            }
            Builder.Set(store, "hero", model);
            Builder.Set(store, "skinsUiTabs", skinsTabs);

            // The daily window's pages: the activity bonus, then the daily rewards.
            var daily = Of<DailyWindow>(windows);
            // The activity bonus page is index 0 and the default; daily rewards is index 1.
            Builder.Set(daily, "uiTabs", Tabs<UiTabButton>(daily, "uiTabs", 0, typeof(UiActivityBonusTabContent), typeof(UiDailyRewardTabContent)));
        }

        /// <summary>The chat: world, clan and private pages, each with its message row prefab.</summary>
        static UiChatTabs ChatTabs(Component parent)
        {
            var tabs = Builder.Child<UiChatTabs>(parent, "uiChatTabs");
            // Three pages, one per E_ChatType value from 0 to 2. The enum's name for each value
            // names the page object; a value the enum lacks would be named by its number.
            var buttons = new UiTabButton[3];
            var contents = new UiTabContent[3];
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = Builder.Child<UiTabButton>(tabs, "UiTabButton_" + i);
                var page = Builder.Child<UiChatTabContent>(tabs, ((E_ChatType)i).ToString());
                Builder.Set(page, "chatType", (E_ChatType)i);
                // Each page builds a message row prefab of its own in this pass, rather than
                // sharing one.
                Builder.Set(page, "uiChatCellPrefab", Builder.Prefab("UiChatCell", typeof(UiChatCell)));
                contents[i] = page;
            }
            Builder.Set(tabs, "uiTabButtons", buttons);
            Builder.Set(tabs, "uiTabContents", contents);
            return tabs;
        }

        /// <summary>A scene with fighting: the stage, the input, and the prefabs the fight spawns.</summary>
        static void Fight()
        {
            Stage();
            // GameScene, DungeonScene and SiegeScene all start here, adding input and the
            // weak-point generator on top of the stage.
            Builder.Root<InputController>();
            Builder.Root<InputTrail>();
            Builder.Root<WeakPointGenerator>();
        }

        static void ClanScene()
        {
            MainCamera();
            // ClanScene skips Stage, so the EventSystem the UI needs is added by hand.
            Builder.Root<EventSystem>();
            var clan = Builder.Root<ClanController>();
            var pages = Tabs<UiTabButton>(clan, "pageUiTabs", 0, typeof(UiClanTabContent), typeof(UiTopClanTabContent), typeof(UiMapTabContent), typeof(UiDungeonTabContent), typeof(UiNewsTabContent));
            Builder.Set(clan, "pageUiTabs", pages);
            // Page 1 is the top-clans page. It gets ten clan cells and a UiPageNumbers child
            // capped at five numbers.
            Builder.Set(pages.TabContents[1], "uiClanCellMax", 10);
            var pageNumbers = Builder.Child<UiPageNumbers>(pages.TabContents[1], "uiPageNumbers");
            Builder.Set(pageNumbers, "uiPageNumberMax", 5);
            Builder.Set(pages.TabContents[1], "uiPageNumbers", pageNumbers);
            Builder.Set(clan, "chatUiTabs", ChatTabs(clan));
            // The returned manager is not kept; the windows live as its children.
            AllWindowsOf();
        }

        static void DungeonScene()
        {
            Fight();
            // The dungeon controller gets its own inscriptions, built again with the same names as
            // in GameScene, plus its own digit fly prefab.
            var dungeon = Builder.Root<DungeonController>();
            Builder.Set(dungeon, "uiChatTabs", ChatTabs(dungeon));
            Builder.Set(dungeon, "bossInscriptionPrefab", Inscription("BossInscription"));
            Builder.Set(dungeon, "victoryInscriptionPrefab", Inscription("VictoryInscription"));
            Builder.Set(dungeon, "fallInscriptionPrefab", Inscription("FallInscription"));
            Builder.Set(dungeon, "digitFlyPrefab", TextFlyPrefab("DigitFly"));
            AllWindowsOf();
        }

        static void SiegeScene()
        {
            Fight();
            var siege = Builder.Root<SiegeController>();
            Builder.Set(siege, "uiChatTabs", ChatTabs(siege));
            Builder.Set(siege, "digitFlyPrefab", TextFlyPrefab("DigitFly"));
            AllWindowsOf();
        }

        /// <summary>The windows of a scene; the contribution slider calls its window when moved; the
        /// building and siege windows list clans (and members) on two tabs.</summary>
        static WindowManager AllWindowsOf()
        {
            var windows = Windows(AllWindows());
            var contribution = Of<ContributionClanWindow>(windows);
            var slider = Builder.Child<Slider>(contribution, "slider");
            // A blank Slider has no listeners. With this one, each move calls the window's
            // OnSliderValueChanged with the slider's new value.
            slider.onValueChanged.AddListener(contribution.OnSliderValueChanged);
            Builder.Set(contribution, "slider", slider);
            // Both info windows exist by now, since Windows ran first. Each gets two text-table
            // pages, with page 0 open at start.
            foreach (Window window in new Window[] { Of<BuildingInfoWindow>(windows), Of<SiegeInfoWindow>(windows) })
                Builder.Set(window, "rightUiTabs", Tabs<UiTabButton>(window, "rightUiTabs", 0, typeof(UiTextTableTabContnent), typeof(UiTextTableTabContnent)));
            return windows;
        }

        static T Of<T>(WindowManager windows) where T : Window
        {
            // Passing true includes inactive objects, so a hidden window is found too. Single
            // throws unless exactly one component matches, and GetComponentsInChildren<T> also
            // returns subclasses of T. A window type deriving from another window type would
            // therefore make the lookup of the base type throw.
            return windows.GetComponentsInChildren<T>(true).Single();
        }

        static void LoadingScene()
        {
            MainCamera();
            // The loading and comics scenes get only the message and loading windows, not the full
            // set from AllWindows.
            Builder.Root<LoadingControlller>();
            Windows(typeof(MessageWindow), typeof(LoadingWindow));
        }

        static void ComicsScene()
        {
            MainCamera();
            // ComicsController's slides array is sized to three by Register, before this builder
            // can run.
            Builder.Root<ComicsController>();
            Windows(typeof(MessageWindow), typeof(LoadingWindow));
        }
    }
}
