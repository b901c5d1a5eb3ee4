using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using UnityEngine;
using Xunit;
using static TableTests;

[Collection("client")]
public class TournamentTableTests
{
	/// Logs in as alice with an entry in (a copy of) the tournament, which the server then starts (its own players fill it); the
	/// invite opens its table, as when a registered game starts.
	internal static CashTable Start(int gameNumber, int pace, Action<Tournament> setUp = null, long myChips = 0)
	{
		Client.LogIn();
		return Invite(gameNumber, pace, setUp, myChips);
	}

	/// Starts (a copy of) the tournament with an entry of alice's, logged in: the invite opens its table (on channel 0,
	/// or beside the table she is at).
	internal static CashTable Invite(int gameNumber, int pace, Action<Tournament> setUp = null, long myChips = 0, int channel = 0)
	{
		CashTable table;
		lock (ServerHost.State.Sync)
		{
			// A fresh copy of the data's game, so that each test has its own.
			var data = Lobby.FindTournament(ServerHost.State, gameNumber);
			var t = new Tournament { Game = data.Game.DeepClone().AsObject(), Details = data.Details.DeepClone().AsObject(),
				PrizeStructure = data.PrizeStructure.DeepClone().AsObject(), Levels = data.Levels.DeepClone().AsArray() };
			t.Game["gameNumber"] = gameNumber = ServerHost.State.Tournaments.Max(x => x.GameNumber) + 1;
			ServerHost.State.Tournaments.Add(t);
			setUp?.Invoke(t);
			t.Players.Add(new JsonObject { ["account"] = "alice", ["name"] = "Alice", ["entryIndex"] = 0, ["chips"] = myChips > 0 ? myChips : Lobby.Long(t.Details["startChip"]) });
			table = Tables.Start(ServerHost.State, t);
			table.Pace = pace;
		}
		Client.RunUntil(() => Client.InScene("GameScene") && Kpoker.kpoker.gView[channel] != null && Model(channel).gameNumber == gameNumber
			&& Model(channel).mySeat >= 0, "the tournament's table");
		return table;
	}

	/// Runs the table until the condition, folding (as the user taps Fold) whenever it is my turn.
	internal static void Play(Func<bool> until, string what, double seconds = 40)
	{
		var pad = View().padView.GetComponent<padViewController>();
		Client.RunUntil(() =>
		{
			if (pad.gameButtons.gameObject.activeSelf && pad.BTN_ACTION_FOLD.gameObject.activeSelf)
				pad.BTN_ACTION_FOLD.GetComponent<GameButton>().btnFrame.onClick.Invoke();
			return until();
		}, what, seconds);
	}

	static int[] Registered() => ServerHost.State.Tournaments.Where(t => t.Players.Any(p => (string)p["account"] == "alice")).Select(t => t.GameNumber).ToArray();

	static CommonUiSystemWidePopup Notice() => Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiSystemWidePopup>();

	internal static string NoticeText() => ((TextMeshProUGUI)typeof(CommonUiSystemWidePopup).GetField("popupText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Notice())).text;

	// A scheduled game that I register for in its lobby starts at its start time: the invite opens its table, me
	// seated (the Roundup Freeroll: more entries than its table's seats).
	[Fact]
	public void RegisteredScheduledGameStartsOnTime()
	{
		Client.LogIn();
		lock (ServerHost.State.Sync) Lobby.FindTournament(ServerHost.State, 2005).Game["startTime"] = ServerState.Time(DateTime.UtcNow.AddSeconds(4));
		TournamentLobbyTests.Open(2005).OnClickRegisterBtn(); // a freeroll: no payment popup
		Client.RunUntil(() => Client.InScene("GameScene") && Kpoker.kpoker.gView[0] != null && Model().gameNumber == 2005 && Model().mySeat >= 0, "the game's table");
		lock (ServerHost.State.Sync) Assert.Equal("Running", Lobby.FindTournament(ServerHost.State, 2005).State);
	}

	// The blinds rise with the level (the table's level and blinds, the notice), and a break stops the game with its
	// countdown notice.
	[Fact]
	public void LevelUpAndBreak()
	{
		Start(3001, 1, t => t.Breaks = new JsonArray(new JsonObject { ["interval"] = 10, ["duration"] = 5 }));
		Play(() => Model().level == 2, "level 2");
		Assert.Equal(4000, Model().bblindAmount);
		Play(() => Kpoker.kpoker.gView[0].GetComponent<tournamentModel>().isBreakTime, "the break");
		Assert.True(Notice().systemWideMsgPanel.gameObject.activeSelf);
	}

	// Busted out of a heads-up Sit & Go, my rank and prize are shown (and paid), then the offer to play a similar
	// one again; yes registers me for it.
	[Fact]
	public void EliminatedWithRankAndPrizeThenReplay()
	{
		long money;
		int[] mine;
		lock (ServerHost.State.Sync)
		{
			money = ServerHost.State.FindAccount("alice").PlayMoney;
			mine = Registered();
		}
		// One and a half big blinds against a hundred times that: the blinds soon put me all in and out.
		Start(3002, 20, t => t.PrizeStructure = new JsonObject { ["ratesPerEnrollments"] = new JsonObject { ["2 - 2"] = new JsonObject { ["1"] = "70 / 100", ["2"] = "30 / 100" } } }, 3000);
		var replay = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiOpenSimilarPopup>();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		Play(() => popup.isOpened && popup.bodyText.text.Contains("finished"), "my rank", 60);
		Assert.Equal("You finished 2nd and won 6.", popup.bodyText.text); // 30% of two 1000 buy-ins
		lock (ServerHost.State.Sync)
			Assert.Equal(money + 600, ServerHost.State.FindAccount("alice").PlayMoney);
		Client.RunUntil(() => replay.isOpened, "the offer to play again");
		replay.OnClickYesButton();
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return Registered().Except(mine).Any(g => g != Model().gameNumber); }, "registered for a similar game");
		lock (ServerHost.State.Sync)
			Assert.Equal(money + 600 - 1000, ServerHost.State.FindAccount("alice").PlayMoney);
	}

	// Busted within the rebuy levels, the pad offers a rebuy; the tap pays it and brings the chips back.
	[Fact]
	public void Rebuy()
	{
		long dollars;
		lock (ServerHost.State.Sync)
			dollars = ServerHost.State.FindAccount("alice").TournamentDollars;
		var table = Start(3002, 20, t => t.Details["rebuyOption"] = new JsonObject { ["allowedCount"] = 1, ["allowedLevel"] = new JsonArray(1, 6),
			["chipToCharge"] = 5000, ["buyInMethods"] = new JsonObject { ["buyIn"] = 1000, ["buyInFee"] = 0, ["methods"] = new JsonArray("Cash") } }, 3000);
		var pad = View().padView.GetComponent<padViewController>();
		int seat = Model().mySeat;
		Play(() => pad.showButtons.gameObject.activeSelf && pad.showBtns["Rebuy-In"].gameObject.activeSelf, "busted, the rebuy button", 60);
		pad.showBtns["Rebuy-In"].btnFrame.onClick.Invoke();
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return table.Seats[seat]?.Chips == 5000; }, "the rebuy's chips");
		lock (ServerHost.State.Sync)
			Assert.Equal(dollars - 1000, ServerHost.State.FindAccount("alice").TournamentDollars); // the client pays with tournament dollars first
	}

	// When the rebuy levels end, the add-on break's notice and the pad's add-on button; the tap and the confirmation
	// pay the add-on and bring its chips.
	[Fact]
	public void Addon()
	{
		long dollars;
		lock (ServerHost.State.Sync)
			dollars = ServerHost.State.FindAccount("alice").TournamentDollars;
		var table = Start(3002, 1, t =>
		{
			var price = new JsonObject { ["buyIn"] = 1000, ["buyInFee"] = 0, ["methods"] = new JsonArray("Cash") };
			t.Details["rebuyOption"] = new JsonObject { ["allowedCount"] = 1, ["allowedLevel"] = new JsonArray(1, 1), ["chipToCharge"] = 5000, ["buyInMethods"] = price };
			t.Details["addonOption"] = new JsonObject { ["allowedCount"] = 1, ["allowedLevel"] = new JsonArray(1, 1), ["chipToCharge"] = 10000, ["buyInMethods"] = price.DeepClone() };
		});
		var pad = View().padView.GetComponent<padViewController>();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		int seat = Model().mySeat;
		Play(() => pad.showButtons.gameObject.activeSelf && pad.showBtns["AddOn"].gameObject.activeSelf, "the add-on button");
		Assert.Equal("The add-on break is on.", NoticeText());
		long chips;
		lock (ServerHost.State.Sync)
			chips = table.Seats[seat].Chips;
		pad.showBtns["AddOn"].btnFrame.onClick.Invoke();
		Client.RunUntil(() => popup.isOpened && popup.twoButtonPanel.gameObject.activeSelf, "the add-on's confirmation");
		Assert.Equal("Buy an add-on of 100 chips for 10?", popup.bodyText.text);
		popup.OnClickTwoButtonLeft();
		// The chips in play: the stack and what it has put in the hand since.
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return table.Seats[seat].Chips + table.Seats[seat].Committed == chips + 10000; }, "the add-on's chips");
		lock (ServerHost.State.Sync)
			Assert.Equal(dollars - 1000, ServerHost.State.FindAccount("alice").TournamentDollars);
		Client.RunUntil(() => popup.isOpened && popup.bodyText.text.StartsWith("Add-on"), "the add-on's result");
		Assert.Equal("Add-on done: 100 chips for $10.", popup.bodyText.text);
	}

	// At the money bubble, with an entry still at the game's other tables, hand-for-hand play begins (after each
	// hand, the wait for the other tables' hands); my elimination
	// bursts the bubble and ends it. (At the normal pace: the notices show between hands, until the next hand's first
	// action.)
	[Fact]
	public void HandForHand()
	{
		var table = Start(3002, 100, t => t.PrizeStructure = new JsonObject { ["ratesPerEnrollments"] = new JsonObject { ["2 - 99"] = new JsonObject { ["1"] = "70 / 100", ["2"] = "30 / 100" } } }, 10000);
		lock (ServerHost.State.Sync)
			table.Tour.Players.Add(new JsonObject { ["name"] = "Mia", ["chips"] = 150000 }); // three entries, two places paid
		Play(() => NoticeText() == "Hand-for-hand play begins.", "hand-for-hand");
		// Its hands over, the table waits for the other tables' hands, told so until it goes on. (My stack outlasts that
		// hand's blind: a bust in it would burst the bubble.)
		Play(() => NoticeText() == "Hand-for-hand play is in progress.", "the wait for the other tables");
		Play(() => NoticeText() == "", "going on");
		lock (ServerHost.State.Sync) // between hands: short, as lost hands leave me, all in from the next hand on
			table.Seats.First(x => x?.AccountId == "alice").Chips = 100;
		Play(() => NoticeText() == "Hand-for-hand play is over.", "the bubble burst", 120);
		JsonNode Rank() { lock (ServerHost.State.Sync) return table.Tour.Players.First(p => (string)p["account"] == "alice")["rank"]; }
		Client.RunUntil(() => Rank() != null, "my rank");
		Assert.Equal(3, (int)Rank());
	}
}
