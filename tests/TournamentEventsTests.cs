using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using Xunit;
using static TableTests;
using static TournamentTableTests;

// The tournament and operator events of the server, as the tournament table shows them.
[Collection("client")]
public class TournamentEventsTests
{
	static CommonUiPopup Popup() => Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();

	static tournamentModel Tournament() => Kpoker.kpoker.gView[0].GetComponent<tournamentModel>();

	static long PlayMoney() { lock (ServerHost.State.Sync) return ServerHost.State.FindAccount("alice").PlayMoney; }

	/// Plays until the condition, noting each notice the table shows on the way.
	static HashSet<string> Notices(Func<bool> until, string what, double seconds = 40)
	{
		var seen = new HashSet<string>();
		Play(() => { seen.Add(NoticeText()); return until(); }, what, seconds);
		return seen;
	}

	static readonly JsonObject price = new() { ["buyIn"] = 1000, ["buyInFee"] = 0, ["methods"] = new JsonArray("Cash") };

	// 1: the hand in which a break's time comes, and the add-on break's, tells that it starts after this hand. (My stack
	// outlasts the folds of three levels at this pace: some 150000 chips go in blinds and antes.)
	[Fact]
	public void BreakAndAddonToldAhead()
	{
		// The server at a fifth of its pauses: a notice ahead shows until the next action, which at a hundredth could come
		// in the frame that shows it. The levels are shortened to keep the time.
		Start(3002, 20, t =>
		{
			foreach (var level in t.Levels) level["interval"] = 1;
			t.Breaks = new JsonArray(new JsonObject { ["interval"] = 1, ["duration"] = 1 });
			t.Details["addonOption"] = new JsonObject { ["allowedCount"] = 1, ["allowedLevel"] = new JsonArray(1, 2), ["chipToCharge"] = 10000, ["buyInMethods"] = price.DeepClone() };
		}, 1000000);
		var seen = Notices(() => NoticeText() == "The add-on break is on.", "the add-on break");
		Assert.Contains("The break starts after this hand.", seen);
		Assert.Contains("The add-on break starts after this hand.", seen);
	}

	// 2: a scheduled game's late registration ends with its last level: the prize pool is frozen and the table told.
	[Fact]
	public void LateRegistrationEnds()
	{
		var table = Start(2001, 1, t => t.Details["lateRegistrableLevel"] = new JsonArray(1, 1));
		Play(() => Popup().isOpened && Popup().bodyText.text == "Late registration has ended.", "the end of late registration");
		Assert.True(Tournament().isFrozenPrizePool);
		lock (ServerHost.State.Sync)
			Assert.Equal("Closed", (string)table.Tour.Game["registrationState"]);
	}

	// 3 (in TournamentTableTests.HandForHand): the wait for the other tables' hands.

	// 4: a time-based game is told ahead of its end, then ends with the places paid by chip counts.
	[Fact]
	public void TimeBasedGameEnds()
	{
		long money = PlayMoney();
		var table = Start(3002, 1, t =>
		{
			t.Game["displayGroup"] = new JsonArray("TimeBased");
			t.Details["playMinutes"] = 10;
			t.PrizeStructure = new JsonObject { ["ratesPerEnrollments"] = new JsonObject { ["2 - 2"] = new JsonObject { ["1"] = "70 / 100", ["2"] = "30 / 100" } } };
		});
		Assert.True(Tournament().isTimeBasedPlayOption);
		var seen = Notices(() => Model().tableStateType == "Completed", "the game's end");
		Assert.Contains("The tournament ends after this hand.", seen);
		Assert.Equal("", NoticeText());
		lock (ServerHost.State.Sync)
		{
			var players = table.Tour.Players.OrderByDescending(p => Lobby.Long(p["chips"])).ToList();
			Assert.Equal(new[] { 1, 2 }, players.Select(p => (int)p["rank"]));
			Assert.Equal(money + ((string)players[0]["account"] == "alice" ? 1400 : 600), ServerHost.State.FindAccount("alice").PlayMoney);
		}
	}

	// 5: a multi-day game stops for the day and resumes; an event break stops it with its countdown.
	// (Countdowns of 4 s or more: the client's time runs 10 times the server's, and a shorter one may open and close in one
	// slow frame.)
	[Fact]
	public void MultiDayAndEventBreaks()
	{
		Start(3002, 1, t =>
		{
			t.Game["displayGroup"] = new JsonArray("MultiDay");
			t.Breaks = new JsonArray(new JsonObject { ["interval"] = 5, ["duration"] = 5, ["isMultiDay"] = true }, new JsonObject { ["interval"] = 5, ["duration"] = 7, ["eventType"] = "Cigar" });
		});
		bool stopped = false;
		var seen = Notices(() => (stopped |= Tournament().isMultiDaySuspendGame) && !Tournament().isMultiDaySuspendGame, "the day's stop and the resumption");
		Assert.DoesNotContain("The break starts after this hand.", seen); // a multi-day stop is not told as a break
		seen = Notices(() => NoticeText().StartsWith("Break. Play resumes in"), "the event break");
		Assert.Contains("The break starts after this hand.", seen);
		Play(() => NoticeText() == "", "the event break's end");
	}

	// 6: an advance-payout game pays those still in, when a place is decided, the prize of the lowest place left.
	[Fact]
	public void AdvancedPayout()
	{
		long money = PlayMoney();
		var table = Start(3002, 20, t =>
		{
			t.Game["displayGroup"] = new JsonArray("AdvancePayout");
			t.Game["seats"] = 3;
			t.Game["maxRegistrationPlayers"] = 3;
			t.PrizeStructure = new JsonObject { ["ratesPerEnrollments"] = new JsonObject { ["2 - 99"] = new JsonObject { ["1"] = "70 / 100", ["2"] = "30 / 100" } } };
		});
		lock (ServerHost.State.Sync)
			foreach (var x in table.Seats.Where(x => x != null && x.Bot)) x.Chips = 1000; // all in at their blinds: one of them soon out, third
		Play(() => Popup().isOpened && Popup().bodyText.text.StartsWith("Your prize"), "the advanced payout", 60);
		Assert.Equal("Your prize is added to your balance. 9", Popup().bodyText.text);
		Assert.Equal(money + 900, PlayMoney()); // the second place's 30% of three 1000 buy-ins
	}

	// 9: a Roundup game's table, its round over while the game's other table still plays its own, waits for it (told,
	// then the notice gone) before the next round's first hand. (Its first round is its first level here.)
	[Fact]
	public void RoundupWaitsForTheOtherTables()
	{
		var table = Start(2005, 20, t =>
		{
			for (int i = 0; i < t.Levels.Count; i++) (t.Levels[i]["interval"], t.Levels[i]["matchRound"]) = (1, i == 0 ? 1 : 2);
		});
		lock (ServerHost.State.Sync) table.Tour.Players.Add(new JsonObject { ["name"] = "Walt", ["chips"] = 150000 }); // at another table
		bool waited = false;
		Play(() => (waited |= NoticeText() == "Please wait for the current hand to finish.") && NoticeText() == "", "the round's wait and its end", 60);
		lock (ServerHost.State.Sync) Assert.Equal(1, table.Level);
	}

	// 8: the operator's notice to every table, the game suspended (told when the hand has ended, the notice kept) and
	// resumed, then cancelled: the entry refunded, the popup's OK opens the game's lobby.
	[Fact]
	public void OperatorNoticeSuspensionAndCancellation()
	{
		var table = Start(3002, 20);
		long money;
		lock (ServerHost.State.Sync)
		{
			table.Tour.Players.First(p => (string)p["account"] == "alice")["currency"] = new JsonObject { ["type"] = "Cash", ["value"] = 1000 };
			money = ServerHost.State.FindAccount("alice").PlayMoney;
		}
		var bubble = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBubblePopup>();
		var bubbleText = (TextMeshProUGUI)typeof(CommonUiBubblePopup).GetField("popupText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bubble);
		Operate("notice", new JsonObject { ["text"] = "Servers restart at 3 am.", ["duration"] = 30 });
		Client.RunUntil(() => bubbleText.text == "Servers restart at 3 am.", "the notice");
		var pad = View().padView.GetComponent<padViewController>();
		Client.RunUntil(() => Shown(pad.gameButtons, pad.BTN_ACTION_FOLD), "my turn");
		Operate("suspension", new JsonObject { ["gameNumber"] = Model().gameNumber }); // during the hand
		Play(() => NoticeText() == "The tournament has been paused.", "the suspension");
		var paused = DateTime.UtcNow.AddSeconds(3);
		Play(() => DateTime.UtcNow > paused, "the pause");
		Assert.Equal("The tournament has been paused.", NoticeText());
		Assert.True(Tournament().isManagementSuspendGame);
		Operate("resumption", new JsonObject { ["gameNumber"] = Model().gameNumber, ["remainedTime"] = 4 });
		Play(() => !Tournament().isManagementSuspendGame && NoticeText() == "Break. Play resumes soon.", "the resumption");
		Operate("game-cancellation", new JsonObject { ["gameNumber"] = Model().gameNumber });
		Client.RunUntil(() => Popup().isOpened && Popup().bodyText.text.StartsWith("The game server stopped"), "the cancellation");
		Assert.Equal(money + 1000, PlayMoney());
		int game = Model().gameNumber;
		Popup().OnClickOneButton();
		Client.RunUntil(() => Client.InScene("IntroScene") && Client.Lobby.bigLobbyView.gameObject.activeInHierarchy, "the game's lobby");
		var lobby = Client.Lobby.bigLobbyView.GetComponent<LobbyperController>();
		Client.RunUntil(() => lobby.gameNumberValueTransform.GetComponent<TMP_Text>().text == game.ToString(), "the game's data in the lobby");
		Assert.Empty(UnityEngine.Engine.Errors); // the lobby stops at a cancelled game's state
	}

	static void Operate(string action, JsonObject body)
	{
		using var http = new HttpClient();
		string url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5180") + "/operator/" + action;
		var answer = System.Threading.Tasks.Task.Run(() => http.PostAsync(url, new StringContent(body.ToJsonString()))).GetAwaiter().GetResult();
		Assert.True(answer.IsSuccessStatusCode, action);
	}
}
