using System;
using System.Linq;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tournament lobby of a game from the lobby canvas, logged in as alice against the server stand-in.
[Collection("client")]
public class TournamentLobbyTests
{
	static GameObject Canvas => Client.Canvas;
	static LobbyController Lobby => Client.Lobby;
	static LobbyperController Page => Lobby.bigLobbyView.GetComponent<LobbyperController>();
	static ServerState State => ServerHost.State;
	static CommonUiPopup Popup => CommonUiPopup.popup;
	static CommonUiTonyRegisterPopup Register => CommonUiTonyRegisterPopup.tonyRegisterPopup;

	static string Lang(string section, string key) => Format.ToString(Global.global.langDesktopWebsiteView2[section][key]);

	/// The tournaments and alice's money and tickets as the server's data file has them, for the tests that change them.
	internal static void ResetServer()
	{
		var fresh = ServerState.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "server-data.json"));
		lock (State.Sync)
		{
			State.Tournaments.Clear();
			State.Tournaments.AddRange(fresh.Tournaments);
			var (alice, start) = (State.Accounts["alice"], fresh.Accounts["alice"]);
			(alice.Cash, alice.TournamentDollars, alice.Tickets) = (start.Cash, start.TournamentDollars, start.Tickets);
			alice.Debits.Clear();
		}
	}

	// A row of the lobby (a tournament's number and type set, as a list row does before it opens the lobby).
	internal static LobbyperController Open(int game, string playType = "Scheduled")
	{
		Global.global.selectedBigLobbyGameNumber = game;
		Global.global.selectedBigLobbyTournamentType = playType;
		Lobby.OnClickBigLobby();
		return Loaded(game);
	}

	// The tournament lobby once it shows the game and its data has come.
	internal static LobbyperController Loaded(int game)
	{
		Client.RunUntil(() => Text(Page.gameNumberValueTransform) == game.ToString() && !CommonUiLoading.loading.loadingPanel.gameObject.activeSelf, "the lobby of " + game);
		return Page;
	}

	static string Text(Component c) => c.GetComponent<TMP_Text>().text;

	// A panel's rows once the frame has ended (the rows it replaced are destroyed then).
	static string[] Rows<T>(Component panel, Func<T, string> row) where T : Component
	{
		Engine.Frame();
		return panel.GetComponentsInChildren<T>().Where(r => r.name.EndsWith("(Clone)")).Select(row).ToArray();
	}

	static string Shown(Func<string, bool> what)
	{
		Client.RunUntil(() => Popup.popupPanel.gameObject.activeSelf && what(Popup.bodyText.text), "the popup");
		return Popup.bodyText.text;
	}

	// alice's cash, tournament dollars, whether her $11 ticket is used, and her entries still in the game, on the server.
	static (long, long, bool, int) Alice(int game)
	{
		lock (State.Sync)
		{
			var a = State.Accounts["alice"];
			return (a.Cash, a.TournamentDollars, a.Tickets.First(t => t.Serial == "1000002").Used,
				State.Tournaments.First(t => t.GameNumber == game).Players.Count(p => (string)p["account"] == "alice" && p["rank"] == null));
		}
	}

	// Taps Register, then the register popup's button once it shows what the entry costs.
	internal static void TapRegister(LobbyperController page)
	{
		page.OnClickRegisterBtn();
		Client.RunUntil(() => Register.tonyRegisterPopupPanel.gameObject.activeSelf, "the register popup");
		Register.onClickRegisterBtn();
	}

	static string Registered(string entry) => Lang("tournament", "successfully-registered").Replace("%1", entry);

	// Taps Unregister, confirms, and closes the notice (ticking "don't show" if asked); gives the notice, or null if none showed.
	static string TapUnregister(LobbyperController page, bool dontShowAgain = false)
	{
		page.OnClickUnRegisterBtn();
		Assert.Equal(Lang("tournament", "confirm-unregister"), Shown(text => text != ""));
		Popup.OnClickTwoButtonRight();
		Client.RunUntil(() => page.registerBtnTransform.gameObject.activeSelf, "the register button back");
		Engine.RunFor(0.3);
		if (!Popup.popupPanel.gameObject.activeSelf)
			return null;
		string notice = Popup.bodyText.text;
		Popup.checkBox.isOn = dontShowAgain;
		Popup.OnClickOneButton();
		return notice;
	}

	// The lobby of a running tournament and its panels, as the server holds it.
	[Fact]
	public void TournamentLobbyShowsTheGameAndItsPanels()
	{
		Client.LogIn();
		var page = Open(2003);
		Client.RunUntil(() => Text(page.levelValueTransform) != "" && Text(page.remainingValueTransform) != "", "the level and the ranks");
		Client.RunUntil(() => { lock (State.Sync) return State.Received.Any(r => r.Packet["payload"]?.ToJsonString().Contains("prize-structure") == true); }, "the prize structure asked for");
		Engine.RunFor(0.5);
		Assert.Equal("Late Night Deepstack", page.titleTransform.text);
		Assert.Equal(("13", "12", "$5+$0.50", "2"), (Text(page.entrantsValueTransform), Text(page.remainingValueTransform), Text(page.buyInValueTransform), Text(page.reEntriesValueTransform)));
		Assert.Equal("LEVEL 3: 40/80 (Ante 8)", Text(page.levelValueTransform));
		Assert.Equal(("300", "4,200"), (Text(page.smallestStackValueTransform), Text(page.largestStackValueTransform)));
		Assert.Equal("$65", page.prizePoolAmount.text);

		page.OnClickStructureBtn();
		var structure = page.structurePanelTransform.GetComponent<TournamentStructurePanelController>();
		var rows = Rows<TournamentStructureDataSetController>(structure, r => r.name.StartsWith("blind") ? r.blindStructureBlinds.text : r.prizeStructurePlace.text + " " + r.prizeStructureAward.text);
		Assert.Equal(new[] { "10/20", "20/40", "40/80" }, rows.Take(3));
		Assert.Equal(new[] { "20,480/40,960", "1 50%", "2 30%", "3 20%" }, rows.Skip(11));

		page.OnClickPrizePoolBtn();
		var prizes = page.prizePoolPanelTransform.GetComponent<TournamentPrizePoolPanelController>();
		Assert.Equal(new[] { "1 $32.50", "2 $19.50", "3 $13" }, Rows<TournamentPrizePoolDataController>(prizes, r => r.place.text + " " + r.award.text));

		page.OnClickTablesAndPlayersBtn();
		var tables = page.tablesAndPlayersPanelTransform.GetComponent<TournamentTablesAndPlayersPanelController>();
		string[] Tables() => Rows<TournamentTableController>(tables, r => r.tableNumberText.text + ": " + r.players.text + " " + r.mostChips.text + "-" + r.leastChips.text);
		Assert.Equal(new[] { "1: 9 4,200-1,200", "2: 3 900-300" }, Tables());

		page.OnClickRankingBtn();
		var ranks = Rows<TournamentRankController>(page.rankingTransform, r => r.rank.text + " " + r.player.text + " " + r.chips.text);
		Assert.Equal(13, ranks.Length);
		Assert.Equal(("1 Rex 4,200", "13 Alice " + Lang("tournament", "Finished")), (ranks[0], ranks[12]));

		Assert.StartsWith("1,500", page.moreInfoPanelTransform.GetComponent<TournamentMoreInfoPanelController>().text.text);
		Assert.EndsWith("Late Night Deepstack: good luck at the tables.", page.moreInfoPanelTransform.GetComponent<TournamentMoreInfoPanelController>().text.text);

		// Back to the list with the structure panel open on the second payout band (13 entrants): it closes.
		page.OnClickStructureBtn();
		Lobby.headerView.GetComponent<HeaderController>().OnClickBackButton();
		Assert.False(structure.structurePanel.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// Registering takes the best way to pay (a usable ticket, else tournament dollars); unregistering gives it back.
	[Fact]
	public void RegisterPaysAndUnregisterRefunds()
	{
		ResetServer();
		try
		{
			Client.LogIn();
			var page = Open(2002);
			Assert.True(page.registerBtnTransform.gameObject.activeSelf);
			TapRegister(page);
			string ticket = Lang("tournament", "TournamentTicket") + " - $11 tournament ticket";
			Assert.Equal(Registered(ticket), Shown(text => text != ""));
			Popup.OnClickOneButton();
			Client.RunUntil(() => page.unRegisterBtnTransform.gameObject.activeSelf, "the unregister button");
			Assert.False(page.registerBtnTransform.gameObject.activeSelf);
			Assert.Equal((100000L, 5000L, true, 1), Alice(2002));

			Assert.Equal(Lang("tournament", "successfully-unregistered").Replace("%1", " - " + ticket), TapUnregister(page));
			Assert.Equal((100000L, 5000L, false, 0), Alice(2002));

			lock (State.Sync) State.Accounts["alice"].Tickets.First(t => t.Serial == "1000002").Used = true;
			TapRegister(page);
			Assert.Equal(Registered("11TB"), Shown(text => text != ""));
			Popup.OnClickOneButton();
			Assert.Equal((100000L, 3900L, true, 1), Alice(2002));
			Client.RunUntil(() => page.unRegisterBtnTransform.gameObject.activeSelf, "the unregister button");
			Assert.Equal(Lang("tournament", "successfully-unregistered").Replace("%1", "11TB"), TapUnregister(page));
			Assert.Equal((100000L, 5000L, true, 0), Alice(2002));
			Assert.Empty(Engine.Errors);
		}
		finally { ResetServer(); }
	}

	// Password: a private game asks for its password after the payment popup; a wrong one is refused, the right one pays cash.
	[Fact]
	public void PrivateGameTakesTheRightPassword()
	{
		ResetServer();
		try
		{
			Client.LogIn();
			var page = Open(2004);
			TapRegister(page);
			Client.RunUntil(() => Popup.privatePopup.gameObject.activeSelf, "the password prompt");
			Popup.privatePassword.text = "nope";
			Popup.OnClickPrivateContinueBtn();
			Client.RunUntil(() => Popup.incorrectPasswordText.gameObject.activeSelf, "the wrong-password notice");
			Assert.True(Popup.privatePopup.gameObject.activeSelf);
			Assert.Equal((100000L, 5000L, false, 0), Alice(2004));

			Popup.privatePassword.text = "Club";
			Popup.OnClickPrivateContinueBtn();
			Assert.Equal(Registered("$2.20"), Shown(text => text != ""));
			Assert.False(Popup.privatePopup.gameObject.activeSelf);
			Assert.Equal((99780L, 5000L, false, 1), Alice(2004));
		}
		finally { ResetServer(); }
	}

	// Re-enter: a busted player of a running game in late registration re-enters from the re-entry popup.
	[Fact]
	public void BustedPlayerReEnters()
	{
		ResetServer();
		try
		{
			Client.LogIn();
			var page = Open(2003);
			Client.RunUntil(() => page.reEnterBtnTransform.gameObject.activeSelf, "the re-enter button");
			Assert.False(page.registerBtnTransform.gameObject.activeSelf);
			page.OnClickReEnterBtn();
			Client.RunUntil(() => Register.reEnterPopupPanel.gameObject.activeSelf, "the re-entry popup");
			Assert.Equal(("You finished 13th.", "You can re-enter for 5.50TB.", "Re-entries left: 2"), (Register.reEnterDisplayPlaceText.text, Register.reEnterDisplayReBuyInText.text, Register.reEnterRemainingText.text));
			Register.OnClickReEnterBtn();
			Client.RunUntil(() => Alice(2003).Item4 == 1, "the new entry");
			Assert.Equal((100000L, 4450L, false, 1), Alice(2003));
			Client.RunUntil(() => page.takeMySeatBtnTransform.gameObject.activeSelf, "take my seat");
			Assert.False(page.reEnterBtnTransform.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
		finally { ResetServer(); }
	}

	// Free: a freeroll registers without the payment popup; "don't show again" on the unregister notice is kept.
	[Fact]
	public void FreerollUnregisterNoticeCanBeTurnedOff()
	{
		ResetServer();
		try
		{
			Client.LogIn();
			var page = Open(2001);
			void Join()
			{
				page.OnClickRegisterBtn();
				Assert.Equal(Lang("tournament", "successfully-registered-nonecashinfo"), Shown(text => text != ""));
				Popup.checkBox.isOn = false; // the register notice's own box left unticked
				Popup.OnClickOneButton();
				Client.RunUntil(() => page.unRegisterBtnTransform.gameObject.activeSelf, "the unregister button");
			}
			Join();
			Assert.False(Register.tonyRegisterPopupPanel.gameObject.activeSelf);
			Assert.Equal((100000L, 5000L, false, 1), Alice(2001));
			Assert.Equal(Lang("tournament", "successfully-unregistered-nonecashinfo"), TapUnregister(page, dontShowAgain: true));
			Join();
			Assert.Null(TapUnregister(page));
			Assert.Equal((100000L, 5000L, false, 0), Alice(2001));
		}
		finally { ResetServer(); }
	}

	// Free after paid: the freeroll's notice names no price (not the paid game's entry registered before it).
	[Fact]
	public void FreerollAfterAPaidGameShowsNoPrice()
	{
		ResetServer();
		try
		{
			Client.LogIn();
			TapRegister(Open(2004));
			Client.RunUntil(() => Popup.privatePopup.gameObject.activeSelf, "the password prompt");
			Popup.privatePassword.text = "Club";
			Popup.OnClickPrivateContinueBtn();
			Assert.Equal(Registered("$2.20"), Shown(text => text != ""));
			Popup.OnClickOneButton();
			Open(2001).OnClickRegisterBtn();
			Client.RunUntil(() => Alice(2001).Item4 == 1, "the registration");
			Assert.Equal(Lang("tournament", "successfully-registered-nonecashinfo"), Shown(text => text != ""));
		}
		finally { ResetServer(); }
	}

	// My tournaments lists the games alice is in and opens their lobby; a fifth game is refused with the limit's notice.
	[Fact]
	public void MyTournamentsAndTheFourGameLimit()
	{
		ResetServer();
		try
		{
			lock (State.Sync)
				foreach (var t in State.Tournaments.Where(t => new[] { 2001, 2002, 2004, 3001 }.Contains(t.GameNumber)))
					t.Players.Add(new System.Text.Json.Nodes.JsonObject { ["account"] = "alice", ["name"] = "Alice", ["entryIndex"] = 0, ["chips"] = 150000 });
			Client.LogIn();
			Lobby.OnClickMyTournaments();
			var view = Lobby.myTournamentsView;
			Client.RunUntil(() => view.GetComponentsInChildren<MyTournamentsRow>().Length == 4, "the rows");
			var rows = view.GetComponentsInChildren<MyTournamentsRow>();
			Assert.Equal(new[] { "$5 Sit & Go 6-Max Registering", "Sunday Freeroll Registering", "$10 Bounty Hunter Registering", "Private Club Cup Registering" },
				rows.Select(r => Text(r.tournamentName) + " " + Text(r.state)));

			rows[2].OnClickRow();
			Client.RunUntil(() => Global.global.currentIntroView == LobbyMenu.BigLobby && Text(Page.gameNumberValueTransform) == "2002", "the lobby of the row");
			Client.RunUntil(() => Page.unRegisterBtnTransform.gameObject.activeSelf, "the unregister button");

			var page = Open(3002, "SitGo");
			page.OnClickRegisterBtn();
			Assert.Equal("You can play at most 4 games at once.", Shown(text => text != ""));
			Assert.False(Register.tonyRegisterPopupPanel.gameObject.activeSelf);
			Assert.Equal(0, Alice(3002).Item4);
		}
		finally { ResetServer(); }
	}

	// The lobby asks again every 10 seconds; the tables panel then still lists each table once.
	[Fact]
	public void TablesStayOnceAfterThePoll()
	{
		Client.LogIn();
		var page = Open(2003);
		int polls() { lock (State.Sync) return State.Received.Count(r => r.Packet["payload"]?.ToJsonString().Contains("\"tables\"") == true); }
		int before = polls();
		Client.RunUntil(() => polls() > before, "the next poll");
		Engine.RunFor(0.5);
		page.OnClickTablesAndPlayersBtn();
		Assert.Equal(new[] { "1", "2" }, Rows<TournamentTableController>(page.tablesAndPlayersPanelTransform, r => r.tableNumberText.text));
	}
}
