using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using UnityEngine;
using Xunit;

// The lobby of IntroScene after a login, against the server stand-in.
[Collection("client")]
public class LobbyTests
{
	static GameObject Canvas => Client.Canvas;
	static LobbyController Lobby => Client.Lobby;
	static HeaderController Header => Lobby.headerView.GetComponent<HeaderController>();
	static CashGamesController Cash => Lobby.cashGamesView.GetComponent<CashGamesController>();
	static CashFilterController Filter => Canvas.transform.Find("CashFilter").GetComponent<CashFilterController>();
	static ServerState State => ServerHost.State;

	static string Title => Header.headerTitle.gameObject.activeSelf ? Header.headerTitle.GetComponent<TextMeshProUGUI>().text : null;

	// The titles of the rows the list shows, top down.
	static string[] Rows() => Cash.contents.GetComponentsInChildren<BodyRowController>().Select(r => r.title.text.Split(" - ")[0]).ToArray();

	/// Opens the No Limit Hold'em list, as the home view's Hold'em and No Limit buttons do, with one stakes chip tapped.
	static void OpenHoldem(string stakes, params string[] expected)
	{
		Lobby.OnClickCashGames();
		Lobby.OnClickLimitType("No Limit");
		Cash.transform.Find("stakes" + stakes + "Btn").GetComponent<CategoryButtonController>().OnClickButton();
		WaitRows(expected);
	}

	static void WaitRows(params string[] expected)
	{
		Engine.RunUntil(() => Rows().SequenceEqual(expected), 20);
		Assert.Equal(expected, Rows());
		Engine.Frame(); // new rows start listening to their taps
	}

	static T Row<T>(string title) where T : Component =>
		Cash.contents.GetComponentsInChildren<BodyRowController>().Single(r => r.title.text.StartsWith(title + " ")).GetComponent<T>();

	// The side menu's Hold'em entry, a limit, back twice, the footer's inbox and home: each shows its view and title.
	[Fact]
	public void SideMenuHeaderAndFooterSwitchViews()
	{
		var alice = State.Accounts["alice"];
		long cash = alice.Cash;
		lock (State.Sync) alice.Cash = 123456;
		try
		{
			Client.LogIn();
			Client.RunUntil(() => Header.avatarBalanceText.text == "$1.2K", "the balance");
		}
		finally
		{
			lock (State.Sync) alice.Cash = cash;
		}
		Assert.Null(Title);
		Header.OnClickSideNavigationButton();
		var side = Canvas.transform.Find("SideNavigation").GetComponent<SideNaviController>();
		Client.RunUntil(() => side.contents.childCount > 0, "the side menu");
		Engine.Frame(); // its rows start listening to their taps
		side.contents.GetComponentsInChildren<SideNaviMainMenuController>().Single(r => r.menuType == "Poker Games").menuPanel.onClick.Invoke();
		side.contents.GetComponentsInChildren<SideNaviSubMenuController>().Single(r => r.menuType == "Holdem").menuPanel.onClick.Invoke();
		var intro = Lobby.introView.GetComponent<IntroViewController>();
		Assert.Equal(LobbyMenu.CashGamesIntro, Global.global.currentIntroView);
		Assert.True(intro.cashGamesIntroGroup.gameObject.activeInHierarchy);
		Assert.Equal("Hold'em", Title);
		Assert.True(Header.backButton.gameObject.activeSelf);
		Client.RunUntil(() => !side.gameObject.activeSelf, "the side menu closed");
		Lobby.OnClickLimitType("No Limit");
		Assert.True(Lobby.cashGamesView.gameObject.activeInHierarchy);
		Assert.False(Lobby.introView.gameObject.activeInHierarchy);
		Assert.Equal("Hold'em", Title);
		Header.OnClickBackButton();
		Assert.Equal(LobbyMenu.CashGamesIntro, Global.global.currentIntroView);
		Assert.True(intro.cashGamesIntroGroup.gameObject.activeInHierarchy);
		Header.OnClickBackButton();
		Assert.Equal(LobbyMenu.Intro, Global.global.currentIntroView);
		Assert.False(intro.cashGamesIntroGroup.gameObject.activeInHierarchy);
		Assert.Null(Title);
		Assert.True(Header.sideNaviButton.gameObject.activeSelf);
		var footer = Lobby.footerView.GetComponent<FooterController>();
		footer.inbox.GetComponent<FooterButtonController>().OnClickInbox();
		Assert.True(Lobby.messageCenterView.gameObject.activeInHierarchy);
		Assert.Equal("Message Center", Title);
		Assert.True(footer.inbox.GetComponent<FooterButtonController>().iconOn.gameObject.activeSelf);
		footer.home.GetComponent<FooterButtonController>().onClickHome();
		Assert.True(Lobby.introView.gameObject.activeInHierarchy);
		Assert.True(footer.home.GetComponent<FooterButtonController>().iconOn.gameObject.activeSelf);
		Assert.False(footer.inbox.GetComponent<FooterButtonController>().iconOn.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// The footer's Cashier tab opens the cashier's page that the website config's wpnPage gives for the session.
	[Fact]
	public void CashierTabOpensTheCashierPage()
	{
		Client.LogIn();
		Lobby.footerView.GetComponent<FooterController>().cashier.GetComponent<FooterButtonController>().OnClickCashier();
		string url = "http://127.0.0.1:" + (System.Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5180") + "/site/ACR/cashier?session=" + Global.global.sessionToken;
		Client.RunUntil(() => Application.openedURL == url, "the cashier's page");
		Assert.False(CommonUiLoading.loading.loadingPanel.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// The home view's balance, the live player counts of the server's tables, and the games the preference disables hidden.
	[Fact]
	public void HomeShowsBalanceLiveCountsAndHidesDisabledGames()
	{
		var alice = State.Accounts["alice"];
		long cash = alice.Cash;
		lock (State.Sync)
		{
			alice.Cash = 1234567891;
			alice.Preference = new JsonObject { ["general"] = new JsonObject(), ["disableGames"] = new JsonObject { ["blitz"] = true, ["casino"] = true } };
		}
		string Seated(System.Func<JsonNode, bool> which)
		{
			lock (State.Sync)
				return State.Tables.Where(t => t["tableNumber"] != null && which(t)).Sum(t => (int)t["sitters"]).ToString();
		}
		try
		{
			Client.LogIn();
			var intro = Lobby.introView.GetComponent<IntroViewController>();
			Client.RunUntil(() => intro.holdemPlayers.text != "" && intro.balanceAvailableAmountText.text == "$12,345,678.91", "the live counts and the balance");
			Assert.Equal(Seated(t => (string)t["gameType"] == "Holdem"), intro.holdemPlayers.text);
			Assert.Equal(Seated(t => (string)t["gameType"] == "Holdem" && (string)t["betLimitType"] == "No Limit"),
				intro.noLimitPlayers.GetComponentInChildren<TextMeshProUGUI>().text);
			Assert.Equal(Seated(t => ((string)t["gameType"]).Contains("Omaha") || ((string)t["gameType"]).StartsWith("7Stud")), intro.omahaStudPlayers.text);
			lock (State.Sync)
				Assert.Equal(State.Tables.Where(t => t["tableNumber"] == null).Sum(t => GameServer.Lobby.ZonePlayers(State, t)).ToString(), intro.blitzPlayers.text);
			var shown = intro.categoryItemTransformDic.Where(c => c.Value.gameObject.activeSelf).Select(c => c.Key);
			Assert.Equal(new[] { "Holdem", "OmahaStud", "Tourney", "SitGo", "Jackpots", "Sports" }, shown.OrderBy(k => System.Array.IndexOf(
				new[] { "Holdem", "OmahaStud", "Blitz", "Tourney", "SitGo", "Jackpots", "Casino", "Sports" }, k)));
		}
		finally
		{
			lock (State.Sync) { alice.Preference = null; alice.Cash = cash; }
		}
	}

	// The restrictions that come with the login (erin's Poker and Casino bans) hide their categories.
	[Fact]
	public void RestrictedAccountsHomeHidesPokerAndCasino()
	{
		Client.LogIn("erin", "secret5");
		var intro = Lobby.introView.GetComponent<IntroViewController>();
		Client.RunUntil(() => !intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf, "poker hidden");
		Assert.Equal(new[] { "Sports" }, intro.categoryItemTransformDic.Where(c => c.Value.gameObject.activeSelf).Select(c => c.Key));
	}

	// The No Limit Hold'em list: the high-stakes row with its texts; the micro chip shows the micro tables, busiest first;
	// a player seated on the server shows at the next poll.
	[Fact]
	public void CashListRowsNarrowedByStakesChipAndPolled()
	{
		Client.LogIn();
		OpenHoldem("High", "Dragon");
		var dragon = Row<BodyRowController>("Dragon");
		Assert.Equal(new[] { "NO LIMIT", "$5/$10", "3/6", "30%", "61", "$310" },
			new[] { dragon.limitType, dragon.stakes, dragon.players, dragon.plfl, dragon.hr, dragon.avgPot }.Select(t => t.text));
		Cash.stakesMicroBtn.GetComponent<CategoryButtonController>().OnClickButton();
		WaitRows("Boa", "Anaconda", "Finch", "Eagle");
		Assert.True(Cash.stakesMicroBtn.GetComponent<CategoryButtonController>().checkedIcon.gameObject.activeSelf);
		Assert.False(Cash.stakesHighBtn.GetComponent<CategoryButtonController>().checkedIcon.gameObject.activeSelf);
		Assert.True(Format.ToBool(new JSONObject(PlayerPrefs.GetString("pokerCashBasicFilter5"))["stakesTypeV2"]["holdem"]["micro"]));
		var eagle = State.Tables.First(t => (int)t["gameNumber"] == 1004);
		lock (State.Sync) eagle["sitters"] = 1;
		try
		{
			Client.RunUntil(() => Row<BodyRowController>("Eagle").players.text == "1/9", "the next poll");
		}
		finally
		{
			lock (State.Sync) eagle["sitters"] = 0;
		}
		Assert.Empty(Engine.Errors);
	}

	// Back to the lobby from a table: the table's list, each row once, and no error (the restrictions reach the home view,
	// which the scene starts before the lobby hides it).
	[Fact]
	public void BackFromATableListsEachRowOnce()
	{
		TableTests.OpenTable(1001, 2);
		Client.RunUntil(() => TableTests.Model().category == "cash", "the table");
		Engine.Errors.Clear(); // only the way back is checked here
		TableInfoViewController.tableInfoViewController.goLobby();
		Client.RunUntil(() => Client.InScene("IntroScene") && Lobby.cashGamesView.gameObject.activeSelf && Rows().Length > 0, "the list");
		Cash.stakesMicroBtn.GetComponent<CategoryButtonController>().OnClickButton();
		WaitRows("Boa", "Anaconda", "Finch", "Eagle");
		Engine.RunFor(1);
		Assert.Equal(new[] { "Boa", "Anaconda", "Finch", "Eagle" }, Rows());
		Assert.Empty(Engine.Errors);
	}

	// A short-buy-in table (its buy-in 20 to 50 big blinds) is titled with "(Short)" after its name.
	[Fact]
	public void ShortBuyInTableTitled()
	{
		lock (State.Sync) State.Tables.First(t => (int)t["gameNumber"] == 1003)["buyInMethods"]["max"] = 50000L;
		Client.LogIn();
		OpenHoldem("High", "Dragon (Short)");
	}

	// The filter panel, applied, keeps the tables of its buy-in types (game 1001's 40-200 BB buy-in is none of them); its
	// "hide full tables" then hides the full table, and is kept for the next visit; Reset shows it again.
	[Fact]
	public void FilterPanelHidesFullTables()
	{
		Client.LogIn();
		OpenHoldem("Micro", "Boa", "Anaconda", "Finch", "Eagle");
		Filter.openCashFilter();
		Engine.Frame();
		Filter.OnClickFilterButton();
		WaitRows("Finch", "Eagle");
		Filter.openCashFilter();
		Engine.Frame();
		Filter.searchHideTables_FullTables.isOn = true;
		Filter.OnClickFilterButton();
		WaitRows("Eagle");
		Assert.True(Format.ToBool(new JSONObject(PlayerPrefs.GetString("pokerCashFilter5"))["hideTables"]["FullTable"]));
		Lobby.setActiveView(LobbyMenu.Intro);
		OpenHoldem("Micro", "Eagle");
		Filter.openCashFilter();
		Engine.Frame();
		Filter.OnClickResetButton();
		Filter.OnClickFilterButton();
		WaitRows("Finch", "Eagle");
	}

	// The filter panel shows a saved minimum stake that its list no longer holds as the list's first entry, and applies that.
	[Fact]
	public void CashFilterUnknownSavedStakeFallsBackToTheShownEntry()
	{
		Client.LogIn();
		PlayerPrefs.SetString("pokerCashFilter5", "{\"title\":\"\",\"maxPlayers\":{\"HeadsUp\":true,\"3Players\":true,\"4Players\":true,\"6Players\":true,"
			+ "\"8Players\":true,\"9Players\":true},\"hideTables\":{\"FullTable\":false,\"EmptyTable\":false},\"buyinType\":{\"7Day\":true,\"Short\":true,"
			+ "\"Standard\":true,\"Cap\":true,\"BombPot\":true,\"AllInOrFold\":true},\"stakes\":{\"Min\":true,\"Max\":false,\"MinValue\":300,\"MaxValue\":200},"
			+ "\"seatedPlayer\":{\"Min\":false,\"Max\":false,\"MinValue\":2,\"MaxValue\":9}}");
		OpenHoldem("Micro");
		Filter.openCashFilter();
		Engine.Frame();
		Assert.Equal("$0.01/$0.02", Filter.searchStakes_Min.options[Filter.searchStakes_Min.value].text);
		Filter.OnClickFilterButton();
		WaitRows("Finch", "Eagle");
	}

	// A tap on a cash row opens GameScene with that game and table.
	[Fact]
	public void RowTapOpensTheTable()
	{
		Client.LogIn();
		OpenHoldem("Micro", "Boa", "Anaconda", "Finch", "Eagle");
		Row<BodyRowController>("Anaconda").btnFrame.onClick.Invoke();
		Client.RunUntil(() => Client.InScene("GameScene"), "GameScene");
		Assert.Equal((1001, 1, "Cash", false), (Global.global.gameNumber, Global.global.tableNumber, Global.global.playType, Global.global.isRush));
		Assert.Equal("Anaconda", Format.ToString(Global.global.selectedItem["title"]["text"]));
	}

	/// Opens the micro-stakes Blitz list and taps the pool's row: its buy-in popup.
	internal static CommonUiBuyInPopup OpenBlitzBuyIn()
	{
		Lobby.OnClickBlitzGames();
		Cash.stakesMicroBtn.GetComponent<CategoryButtonController>().OnClickButton();
		WaitRows("Blitz Poker");
		Row<BodyRowController>("Blitz").btnFrame.onClick.Invoke();
		var popup = CommonUiBuyInPopup.buyInPopup;
		Client.RunUntil(() => popup.isCompletelyOpened, "the buy-in popup");
		return popup;
	}

	// With less than the pool's default in the account, the buy-in starts at the whole balance and buys in.
	[Fact]
	public void BlitzBuyInWithLessThanTheDefault()
	{
		var alice = State.Accounts["alice"];
		long cash = alice.Cash;
		lock (State.Sync) alice.Cash = 1500;
		try
		{
			Client.LogIn();
			var popup = OpenBlitzBuyIn();
			Assert.Equal(("$15", true), (popup.buyInAmountValueInput.text, popup.buyInBtn.interactable));
			popup.OnClickedBuyInBtn();
			Client.RunUntil(() => Client.InScene("GameScene"), "GameScene");
			lock (State.Sync) Assert.Equal(0, alice.Cash);
		}
		finally
		{
			lock (State.Sync) { State.ZoneEntries.Remove(5001); alice.Cash = cash; }
		}
	}

	// A Blitz pool's row opens the buy-in popup; two tables at the default $25 join the pool and open GameScene.
	[Fact]
	public void BlitzJoinsTwoTables()
	{
		Client.LogIn();
		var alice = State.Accounts["alice"];
		long cash = alice.Cash;
		try
		{
			var popup = OpenBlitzBuyIn();
			Assert.Equal("Blitz Poker", Title);
			Assert.Equal("37", Row<BodyRowController>("Blitz").players.text);
			Assert.Equal(("$25", "$10", "$50", "1"), (popup.buyInAmountValueInput.text, popup.minValueText.text, popup.maxValueText.text, popup.tableEntryValueText.text));
			popup.OnClickedTableNumberBtn("plus");
			popup.OnClickedBuyInBtn();
			Client.RunUntil(() => Client.InScene("GameScene"), "GameScene");
			Assert.Equal((5001, true, "[0,1]"), (Global.global.gameNumber, Global.global.isRush, Global.global.entryIndexes.ToString()));
			lock (State.Sync)
			{
				Assert.Equal(cash - 5000, alice.Cash);
				Assert.Equal(2, State.ZoneEntries[5001].Count(e => (string)e["account"] == "alice"));
			}
		}
		finally
		{
			lock (State.Sync) { State.ZoneEntries.Remove(5001); alice.Cash = cash; }
		}
	}
}
