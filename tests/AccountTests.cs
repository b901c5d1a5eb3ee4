using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

[Collection("client")]
public class AccountTests
{
	readonly ITestOutputHelper output;
	public AccountTests(ITestOutputHelper output) { this.output = output; }

	static GameObject Canvas => GameObject.Find("LobbyCanvas");
	static LobbyController Lobby => Canvas.GetComponent<LobbyController>();
	static ServerState State => ServerHost.State;

	static void StartAtLogin()
	{
		Client.Start();
		Client.RunUntil(() => Client.InScene("IntroScene") && Global.global.currentIntroView == LobbyMenu.Login && SocketController.socketManager.webViewLoaded, "login view");
	}

	/// Logs in through the login view and waits for the home view.
	static void LogIn(string id = "alice", string password = "secret1")
	{
		StartAtLogin();
		var login = Canvas.GetComponent<LoginButton>();
		login.inputId.text = id;
		login.inputPassword.text = password;
		login.OnClickLogIn();
		Client.RunUntil(() => Global.global.currentIntroView == LobbyMenu.Intro && Lobby.introView.gameObject.activeInHierarchy, "home view");
	}

	void Dump()
	{
		foreach (var e in Engine.Errors) output.WriteLine(e.ToString());
	}

	// S8: a version published while the app runs gives the update notice 101; the balance is fetched again.
	[Fact]
	public void S8_SessionKeepsBalanceAndNoticesNewVersion()
	{
		LogIn();
		lock (State.Sync) { State.Accounts["alice"].Cash = 123400; State.Skin["version"] = "1.0.1"; }
		try
		{
			Engine.TimeScale = 1000; // the 5- and 10-minute timers in a second
			Client.RunUntil(() => Global.global.cashAmount == 123400, "balance refresh");
			Client.RunUntil(() => CommonUiPopup.popup.isOpened, "update popup");
			Assert.Contains("v1.0.1", CommonUiPopup.popup.bodyText.text);
		}
		finally
		{
			lock (State.Sync) { State.Skin["version"] = "1.0.0"; State.Accounts["alice"].Cash = 100000; }
		}
		Dump();
	}

	// S10: a ban that the server pushes (PlayerRestrictions) hides the poker categories of the home view and the side menu.
	[Fact]
	public void S10_PushedRestrictionHidesPoker()
	{
		LogIn();
		var intro = Lobby.introView.GetComponent<IntroViewController>();
		Assert.True(intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf);
		Account alice;
		lock (State.Sync)
		{
			alice = State.Accounts["alice"];
			alice.PlayRestriction["games"] = new JsonObject { ["Poker"] = new JsonObject { ["duration"] = "P7D", ["dateTime"] = ServerState.Time(System.DateTime.UtcNow) } };
		}
		try
		{
			State.Push("alice", "PlayerRestrictions", new JsonObject { ["enabled"] = SocketHub.EnabledRestrictions(alice) }).Wait();
			Client.RunUntil(() => !intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf, "Hold'em hidden");
			Assert.False(intro.categoryItemTransformDic["Tourney"].gameObject.activeSelf);
			Assert.True(intro.categoryItemTransformDic["Casino"].gameObject.activeSelf);
			var side = Canvas.transform.Find("SideNavigation").GetComponent<SideNaviController>();
			side.openSideNavigation();
			Engine.RunFor(0.2);
			var rows = side.contents.GetComponentsInChildren<SideNaviMainMenuController>(true);
			Assert.False(rows.Single(r => r.menuType == "Poker Games").gameObject.activeSelf);
			Assert.True(rows.Single(r => r.menuType == "Settings").gameObject.activeSelf);
		}
		finally
		{
			lock (State.Sync) alice.PlayRestriction.Remove("games");
		}
		Dump();
	}

	// L11: the messages come with the login (footer badge), show in the inbox, and a tapped one is read on the server.
	[Fact]
	public void L11_MessagesFetchedOnLoginAndRead()
	{
		LogIn();
		var badge = Lobby.footerView.GetComponent<FooterController>().inbox.GetComponent<FooterButtonController>();
		Client.RunUntil(() => badge.newMessage.gameObject.activeSelf, "unread badge");
		Assert.Equal("3", badge.newMessageCntText.text);
		badge.OnClickInbox();
		var center = Lobby.messageCenterView.GetComponent<MessageCenterController>();
		Client.RunUntil(() => center.contents.childCount == 3, "three rows");
		var first = center.contents.GetChild(0);
		Assert.Equal("Your ticket", first.Find("title").GetComponent<TextMeshProUGUI>().text);
		first.GetComponent<Button>().onClick.Invoke();
		Client.RunUntil(() => badge.newMessageCntText.text == "2", "two unread");
		lock (State.Sync) Assert.Contains(3, State.Accounts["alice"].ReadMessages);
		Assert.False(center.contents.GetChild(0).Find("newIcon").gameObject.activeSelf);
		// A new message: the server's notice makes the client fetch what is newer than the newest it holds.
		lock (State.Sync) State.ClientMessages.Add(new JsonObject { ["number"] = 4, ["title"] = "Bonus", ["content"] = "A bonus.", ["dateTime"] = "2024-01-07T00:00:00Z" });
		try
		{
			State.Push("alice", "NotifyClientMessage", new JsonObject()).Wait();
			Client.RunUntil(() => badge.newMessageCntText.text == "3" && center.contents.childCount == 4, "the new message");
			Assert.Equal("Bonus", center.contents.GetChild(0).Find("title").GetComponent<TextMeshProUGUI>().text);
		}
		finally
		{
			lock (State.Sync) { State.ClientMessages.RemoveAt(3); State.Accounts["alice"].ReadMessages.Clear(); }
		}
		Dump();
	}
}
