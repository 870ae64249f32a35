/*
 * Drives the clan scene as a player signed in through VK. Other players exist only on the server:
 * Player makes them, and they act through Send with their session key, while a Send with no key
 * acts as the signed-in player. Replies carry a status prefix, so their JSON is parsed after the
 * first four characters. Setup helpers stack: EnterClans opens the ready scene, MyClan founds the
 * player's own clan and reloads, and ClanWithMember adds one accepted member. Every action that
 * reloads the scene is followed by waiting for the preloader and then WaitClans.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Clans: the clan scene, creating, browsing, applying, the owner's work, rubies,
    /// leaving and the owner's edits. Other players are driven through the server.</summary>
    public class ClanTests : GameTest
    {
        /// <summary>
        /// Read through DataCenter.Instance on each use, so data checked after a scene reload comes
        /// from the current instance.
        /// </summary>
        static DataCenter Data { get { return DataCenter.Instance; } }

        /// <summary>
        /// The clan scene asks for a VK account, so the player signs in before the clans button is
        /// pressed.
        /// </summary>
        void EnterClans()
        {
            EnterGame();
            LoginVk("vk-token-1");
            Do("InterfaceController.OnClickClansButton");
            WaitClans();
        }

        /// <summary>
        /// Ready means the clan scene is active, the preloader and loading window are gone, and the
        /// page tabs are initialised. Three more frames then pass before callers read the cells.
        /// </summary>
        void WaitClans()
        {
            WaitUntil(() => ActiveScene == "Scenes/ClanScene" && !SceneController.Instance.Preloader.IsActive()
                && !Shown<LoadingWindow>() && ClanController.Instance.PageUiTabs.IsInit, 5f);
            host.Frames(3);
        }

        void ReloadClans()
        {
            // The preloader must be seen first. Otherwise WaitClans could pass at once on the clan
            // scene that is still loaded, before the reload replaces it.
            SceneController.Instance.LoadScene("Scenes/ClanScene");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitClans();
        }

        /// <summary>Another player with a VK account: returns the session key.</summary>
        string Player(string name)
        {
            // users/create makes a new account, and its session key lets later Send calls act as
            // that player.
            string key = (string)JObject.Parse(Send("users/create", "").Substring(4))["data"]["session_key"];
            // The social id is 900000 + hash % 1000 + 1000. A string hash can be negative, so hash
            // % 1000 runs from -999 to 999 and the id from 900001 to 901999; for example, a
            // remainder of -250 gives 900750.
            Server.Settings.SocialAccounts["vk-" + name] = (900000 + name.GetHashCode() % 1000 + 1000, name);
            // Ties the VK token vk-<name> to the new account. The third argument makes the request
            // as that player.
            Assert.StartsWith("200", Send("users/addSocial", "social_type=0&social_token=vk-" + name, key));
            return key;
        }

        static int Id(string reply)
        {
            return (int)JObject.Parse(reply.Substring(4))["data"]["clan"]["id"];
        }

        /// <summary>
        /// The signed-in player founds the clan straight on the server, without the create window.
        /// The scene is reloaded to show the clan, and its id is read back as that player.
        /// </summary>
        int MyClan(string name)
        {
            Assert.StartsWith("200", Send("clans/create", "name=" + name + "&description=d"));
            ReloadClans();
            return Id(Send("clans/members/getClan", null));
        }

        [Fact]
        public void TheClanSceneNeedsVkShowsTheClanlessPageAndGoesHome()
        {
            EnterGame();
            Do("InterfaceController.OnClickClansButton");
            // Without VK the button only shows msg_clans_need_social, and Cancel dismisses the
            // message.
            Assert.Contains(Localization.Instance.Get("msg_clans_need_social"), Screen());
            Do("MessageWindow.OnClickCancelButton");
            LoginVk("vk-token-1");
            Do("InterfaceController.OnClickClansButton");
            WaitClans();
            Assert.True(Live<UiWithoutClanContent>().gameObject.activeInHierarchy);
            Assert.Null(ClanManager.Instance.ClanMember);
            Do("ClanController.OnClickHomeButton");
            WaitUntil(() => ActiveScene == "Scenes/GameScene" && GameController.Instance != null, 5f);
        }

        [Fact]
        public void CreatingAClanTakesItsCrystals()
        {
            EnterClans();
            Do("UiWithoutClanContent.OnClickCreateClanButton");
            Assert.True(Shown<CreateClanWindow>());
            // Do returns text about the click. Before any crystals are given, the create button
            // reports that it can't be clicked.
            Assert.Contains("can't be clicked", Do("CreateClanWindow.OnClickCreateButton"));
            Do("CreateClanWindow.OnClickCloseButton");
            host.Wait(0.5f);

            int price = SingletonScriptableObject<GameConfig>.Instance.clanCreatePrice;
            Data.Crystals = price;
            Do("UiWithoutClanContent.OnClickCreateClanButton");
            // A handler string can also call a setter: the text after the space is the value.
            Do("CreateClanWindow.inputField.set_text Wolves");
            Do("CreateClanWindow.OnClickCreateButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitClans();
            Assert.Equal(0, Data.Crystals);
            Assert.Equal("Wolves", ClanManager.Instance.ClanMember.name);
            Assert.True(ClanManager.Instance.IsOwner);
            Assert.True(Live<UiClanContent>().gameObject.activeInHierarchy);
        }

        [Fact]
        public void ClansAreBrowsedPageByPageAndShowTheirInfo()
        {
            EnterClans();
            // Twelve other players each found a clan. The first page shows 10 cells, so the second
            // page, UiPageNumber[1], holds the other 2.
            for (int i = 0; i < 12; i++)
                Send("clans/create", "name=Clan" + i + "&description=about " + i, Player("p" + i));
            Do("ClanController.pageUiTabs.OnClickTabButton 1");
            host.Frames(3);
            Assert.Equal(10, Host.Objects("UiClanCell").Count(c => c.gameObject.activeInHierarchy));
            Do("UiPageNumber[1].OnClickButton");
            host.Frames(3);
            Assert.Equal(2, Host.Objects("UiClanCell").Count(c => c.gameObject.activeInHierarchy));

            Do(Nth<UiClanCell>(c => c.gameObject.activeInHierarchy) + ".OnClickInfoButton");
            Assert.True(Shown<ClanInfoWindow>());
            // Every description begins with "about ", so the info window of any clan shows it.
            Assert.Contains("about ", Screen());
        }

        [Fact]
        public void APlayerAppliesToAClanAndWithdraws()
        {
            EnterClans();
            Send("clans/create", "name=Bears&description=d", Player("owner"));
            Do("ClanController.pageUiTabs.OnClickTabButton 1");
            host.Frames(3);
            // Applying sends the request at once. The server's pretender list names Bears before
            // the result message is closed, and OK then reloads the scene.
            Do(Nth<UiClanCell>(c => c.gameObject.activeInHierarchy) + ".OnClickCreatePretenderButton");
            host.Frames(3);
            Assert.Contains("Bears", Send("clans/pretenders/get", null));
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitClans();
            Do("ClanController.pageUiTabs.OnClickTabButton 1");
            host.Frames(3);
            Assert.Equal("", Do(Nth<UiClanCell>(c => c.gameObject.activeInHierarchy) + ".OnClickCancelPretenderButton"));
            host.Frames(3);
            // An "id":0 in the reply means the player has no application left.
            Assert.Contains("\"id\":0", Send("clans/pretenders/get", null));
        }

        [Fact]
        public void TheOwnerSeesMembersAndApplicantsAndAcceptsOrRejects()
        {
            EnterClans();
            int clan = MyClan("Wolves");
            string ann = Player("Ann"), bob = Player("Bob");
            // Both applicants are sent straight to the server, so the scene is reloaded to list
            // them.
            Send("clans/pretenders/create", "clan_id=" + clan, ann);
            Send("clans/pretenders/create", "clan_id=" + clan, bob);
            ReloadClans();
            Assert.Contains("Ann", Screen());
            Assert.Contains("Bob", Screen());

            // Clicking an applicant's cell and confirming accepts them. The server's member list
            // is checked before the result message is closed.
            Do(Nth<UiClanMemberCell>(c => c.gameObject.activeInHierarchy && Screen().Contains("Ann")) + ".OnClickButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Assert.Contains("Ann", Send("clans/members/getList", null));
            Do("MessageWindow.OnClickOkButton");
            ReloadClans();
            // Cells are matched by the name in their clanMember field, read with Builder.Get,
            // rather than by screen text.
            var bobCell = Nth<UiClanMemberCell>(c => c.gameObject.activeInHierarchy && Builder.Get<Response.ClanMember>(c, "clanMember").name == "Bob");
            Do(bobCell + ".OnClickCancelButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Assert.DoesNotContain("Bob", Send("clans/owner/pretenders/getList", null));
            Assert.DoesNotContain("Bob", Send("clans/members/getList", null));
        }

        string Cell(string name)
        {
            return Nth<UiClanMemberCell>(c => c.gameObject.activeInHierarchy && Builder.Get<Response.ClanMember>(c, "clanMember") != null
                && Builder.Get<Response.ClanMember>(c, "clanMember").name == name);
        }

        /// <summary>
        /// The owner accepts the only applicant, taking their user id from data.pretenders[0].id in
        /// the owner's list. The scene is then reloaded so the member shows.
        /// </summary>
        int ClanWithMember(string member, out string memberKey)
        {
            int clan = MyClan("Wolves");
            memberKey = Player(member);
            Send("clans/pretenders/create", "clan_id=" + clan, memberKey);
            Send("clans/owner/pretenders/accept", "user_id=" + (int)JObject.Parse(Send("clans/owner/pretenders/getList", null).Substring(4))["data"]["pretenders"][0]["id"]);
            ReloadClans();
            return clan;
        }

        [Fact]
        public void TheOwnerRemovesAMember()
        {
            EnterClans();
            string ann;
            ClanWithMember("Ann", out ann);
            Do("UiClanPanel.OnClickControlButton");
            Do(Cell("Ann") + ".OnClickCancelButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Assert.DoesNotContain("Ann", Send("clans/members/getList", null));
        }

        [Fact]
        public void TheOwnerHandsTheClanOver()
        {
            EnterClans();
            string ann;
            ClanWithMember("Ann", out ann);
            Do("UiClanPanel.OnClickControlButton");
            Do("UiClanControlPanel.OnClickChangeOwnerButton");
            // Picking Ann and confirming hands her the clan. The result message then closes and
            // the scene reloads.
            Do(Cell("Ann") + ".OnClickButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitClans();
            Assert.False(ClanManager.Instance.IsOwner);
            Assert.Contains("\"is_owner\":true", Send("clans/members/getClan", null, ann));
        }

        [Fact]
        public void CrystalsGivenBecomeRubiesThatLevelTheClanUp()
        {
            EnterClans();
            MyClan("Wolves");
            Data.Crystals = 2000;
            Do("UiClanPanel.OnClickContributionButton");
            // Ten presses bring the contribution to all 2000 crystals, which come back as 2000
            // rubies, one ruby per crystal.
            for (int i = 0; i < 10; i++)
                Do("ContributionClanWindow.OnClickPlusButton");
            Do("ContributionClanWindow.OnClickContributeButton");
            host.Frames(3);
            Assert.Equal(0, Data.Crystals);
            Assert.Equal(2000, ClanManager.Instance.ClanMember.total_rubies);
            Do("MessageWindow.OnClickOkButton");
            host.Wait(0.5f);

            // Levelling up asks for confirmation, shows a result and reloads. Afterwards the clan
            // is at level 2 and part of the rubies has been spent.
            Do("UiClanPanel.OnClickLevelUpButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitClans();
            Assert.Equal(2, ClanManager.Instance.ClanMember.level);
            Assert.True(ClanManager.Instance.ClanMember.total_rubies < 2000);
        }

        [Fact]
        public void AMemberLeavesTheClan()
        {
            EnterClans();
            string owner = Player("Owner");
            Send("clans/create", "name=Bears&description=d", owner);
            // Another player owns Bears. The signed-in player applies with no key, and the owner
            // accepts them by User.Id, so the reload finds them a member.
            int clan = Id(Send("clans/members/getClan", null, owner));
            Send("clans/pretenders/create", "clan_id=" + clan);
            Send("clans/owner/pretenders/accept", "user_id=" + User.Id, owner);
            ReloadClans();
            Assert.Equal("Bears", ClanManager.Instance.ClanMember.name);
            Do("UiClanPanel.OnClickExitButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            Do("MessageWindow.OnClickOkButton");
            WaitUntil(() => SceneController.Instance.Preloader.IsActive(), 2f);
            WaitClans();
            Assert.Null(ClanManager.Instance.ClanMember);
        }

        [Fact]
        public void TheOwnerEditsTheClanAndDisbandsIt()
        {
            EnterClans();
            MyClan("Wolves");
            Do("UiClanPanel.OnClickControlButton");
            Do("UiClanControlPanel.OnClickEditDescriptionButton");
            // Each edit writes the input field, confirms, waits three frames for the server and
            // then closes the result message.
            Do("InputWindow.inputField.set_text We hunt at night");
            Do("InputWindow.OnClickOkButton");
            host.Frames(3);
            Do("MessageWindow.OnClickOkButton");
            Do("UiClanControlPanel.OnClickEditClanMessageButton");
            Do("InputWindow.inputField.set_text Gather at dawn");
            Do("InputWindow.OnClickOkButton");
            host.Frames(3);
            Do("MessageWindow.OnClickOkButton");
            Do("UiClanControlPanel.OnClickCloseButton");
            host.Frames(3);
            var clan = JObject.Parse(Send("clans/members/getClan", null).Substring(4))["data"]["clan"];
            Assert.Equal("We hunt at night", (string)clan["description"]);
            Assert.Equal("Gather at dawn", (string)clan["message"]);
            Assert.False((bool)clan["is_open"]);

            // Rubies are added straight on the server so the colour can be bought, and the reload
            // picks them up.
            Send("clans/members/addRubies", "count=1000");
            ReloadClans();
            Do("UiClanPanel.OnClickControlButton");
            Do("UiClanControlPanel.OnClickEditClanColorButton");
            host.Frames(3);
            // Colour button 3 is bought as colour id 3, which then shows in the owner's colour
            // list, and is afterwards selected as the clan's color_id.
            Do("UiClanColorButton[3].OnClickButton");
            Do("ClanColorsWindow.OnClickBuyButton");
            host.Frames(3);
            Assert.Contains("3", (string)JObject.Parse(Send("clans/owner/getColorList", null).Substring(4))["data"]["color_ids"].ToString());
            Do("ClanColorsWindow.OnClickSelectButton");
            host.Frames(3);
            Assert.Equal(3, (int)JObject.Parse(Send("clans/members/getClan", null).Substring(4))["data"]["clan"]["color_id"]);

            Do("ClanColorsWindow.OnClickCloseButton");
            host.Wait(0.5f);
            while (Shown<MessageWindow>())
                Do("MessageWindow.OnClickOkButton");
            Do("UiClanControlPanel.OnClickDismissClanButton");
            Do("MessageWindow.OnClickOkButton");
            host.Frames(3);
            // After disbanding, getClan gives "id":0, meaning the player has no clan.
            Assert.Contains("\"id\":0", Send("clans/members/getClan", null));
        }
    }
}
