using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using static TableTests;

/// The cash-table events the server stand-in sends (stubs/GameServer/CashEvents.cs) and what the client shows of them.
[Collection("client")]
public class CashEventsTests
{
	static PlayerArea Area(int seat) => Seats().player[seat].GetComponent<PlayerArea>();

	// Hand abort: heads-up with bob (an account of the server's state), bob leaves before the flop: the hand is
	// aborted (HandAbort), my blinds come back (the seat shows the buy-in again, as the server's stack), bob's to his
	// account, and the client holds no hand.
	[Fact]
	public void HandAbortedWhenTheOtherPlayerLeaves()
	{
		AddTable(1, 21, t => t["sitters"] = 0);
		var table = ServerTable(1001, 21);
		Account bob;
		long bobCash;
		lock (ServerHost.State.Sync)
		{
			bob = ServerHost.State.FindAccount("bob");
			bobCash = bob.Cash;
			table.Seats[5] = new TableSeat { No = 5, AccountId = bob.Id, Id = bob.ExternalId, Name = bob.Nickname, Chips = 4000, SitIn = true };
		}
		SitDown(1001, 21, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		Client.RunUntil(() => TapWhenShown(pad, pad.BTN_ACTION_CALL) || TapWhenShown(pad, pad.BTN_ACTION_CHECK), "my turn", 40);
		Client.RunUntil(() => Sent("Call") || Sent("Check"), "my call");
		lock (ServerHost.State.Sync)
			table.Handle(new TableWatcher(), bob, "Leave", new System.Text.Json.Nodes.JsonObject());
		Client.RunUntil(() => Model().handNumber == -1, "the hand aborted");
		Client.RunUntil(() => Text(Box(seat).infoText) == "$50", "my blinds back");
		lock (ServerHost.State.Sync)
		{
			Assert.Equal(5000, table.Seats[seat].Chips);
			Assert.Equal(bobCash + 4000, bob.Cash);
		}
	}

	// All-in equities and session statistics: all in at the blinds and called; the cards opened, each seat shows
	// its chance to win with the board shown (the evaluator's over every rest of the board); after the hand the
	// client's statistics of the session are the server's: one hand, its flop, my win or loss, my buy-in.
	[Fact]
	public void AllInEquitiesAndSessionStatistics()
	{
		var table = AllInTable(13, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		int bot;
		lock (ServerHost.State.Sync)
			bot = table.Seats.First(x => x != null && x.Bot).No;
		string Equity(int n) => Area(n).equityAmountGroup.gameObject.activeSelf ? Area(n).equityAmountGroup.GetComponent<ChipAmount>().chipAmountText.GetComponent<TMPro.TextMeshPro>().text : null;
		string[] board = null;
		string[] shown = null, expected = null;
		Client.RunUntil(() =>
		{
			TapWhenShown(pad, pad.BTN_ACTION_ALLIN);
			board = Board();
			if (board.Length < 3 || Equity(seat) == null) return false;
			lock (ServerHost.State.Sync)
			{
				var holes = new[] { table.Seats[seat].Hole.ToList(), table.Seats[bot].Hole.ToList() };
				if (holes.Any(h => h.Count == 0)) return false;
				var e = HandEvaluator.Equities(holes, board);
				expected = e.Select(p => float.Parse(Common.getRationalToPercentage($"{Math.Round(p * 1000)} / 1000")) + "%").ToArray();
			}
			shown = new[] { Equity(seat), Equity(bot) };
			return shown.SequenceEqual(expected);
		}, "the seats' equities with the board shown", 40);
		Client.RunUntil(() => Model().cashStatistics.GetValueOrDefault("handPlayCount") == 1, "the session's statistics", 40);
		var stats = Model().cashStatistics;
		lock (ServerHost.State.Sync)
		{
			Assert.Equal(table.Seats[seat].Chips - 100, stats["winNloss"]);
			Assert.Equal(table.Seats[seat].Chips > 0 ? 1 : 0, stats["potsWonCount"]);
		}
		Assert.Equal(1, stats["sawFlopCount"]);
		Assert.Equal(100, stats["totalBuyin"]);
	}

	// Sit-out time bank and keep-alive: sitting out (sit out next hand, a fold), the table's sit-out time starts:
	// the popup and the seat's timer; the idle seat is asked whether the client is there and the client's answer is
	// taken; the popup's I'm back brings me back in.
	[Fact]
	public void SitOutTimeBankKeepAliveAndImBack()
	{
		AddTable(1, 22, t => t["sitOutTime"] = 60);
		var table = SitDown(1001, 22, out int seat);
		lock (ServerHost.State.Sync)
			table.Pace = 12;
		var pad = View().padView.GetComponent<padViewController>();
		pad.bookView.GetComponent<BookView>().sitOutNextHand.GetComponent<PreCheckButton>().btnFrame.onClick.Invoke();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		string notice = Format.MigrateMsg(Format.ToString(Global.global.langCommonMessage["GC-sitout-timebank-activated"]));
		bool timer = false;
		Client.RunUntil(() =>
		{
			TapWhenShown(pad, pad.BTN_ACTION_FOLD);
			timer |= Area(seat).progressBar.gameObject.activeSelf;
			return popup.isOpened && popup.bodyText.text == notice;
		}, "the sit-out time bank's popup", 40);
		Assert.True(timer || Area(seat).progressBar.gameObject.activeSelf, "the seat's timer");
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return table.AliveAt.ContainsKey("alice"); }, "the answer to the keep-alive", 20);
		popup.OnClickTwoButtonLeft();
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return Model().sitState == 1 && table.Seats[seat].SitIn; }, "back in");
	}

	// Seats kept for the wait list: at a full table with bob waiting, a seat frees: I (watching, not on the list)
	// see it kept for the waiting players (RESERVED).
	[Fact]
	public void SeatsKeptForTheWaitingPlayers()
	{
		AddTable(2, 23, t => { }); // six seats, six of the server's players
		var table = ServerTable(1001, 23);
		lock (ServerHost.State.Sync)
		{
			table.Pace = 25;
			table.WaitList.Add("bob");
		}
		OpenTable(1001, 23);
		string reserved = Format.ToString(Global.global.langGameView["playerinfo"]["reserved"]).ToUpper();
		int free = -1;
		Client.RunUntil(() =>
		{
			lock (ServerHost.State.Sync)
				free = Array.IndexOf(table.Seats, null);
			return free >= 0 && Area(free).model_reservedForWaitPlayer && Text(Area(free).joinTableTxt) == reserved;
		}, "the freed seat kept for the waiting players", 60);
	}

	// Table recovery: a fault in the hand (a server player's cards lost): the client shows the failover notice,
	// then the table's state comes back with my chips in the hand returned.
	[Fact]
	public void TableRecoveredAfterAFault()
	{
		AddTable(1, 24, t => t["sitters"] = 1);
		var table = SitDown(1001, 24, out int seat);
		Client.RunUntil(() =>
		{
			lock (ServerHost.State.Sync)
			{
				var bot = table.Seats.First(x => x != null && x.Bot);
				if (bot.Hole.Count < 2) return false;
				bot.Hole = null;
				return true;
			}
		}, "the cards dealt", 40);
		var pad = View().padView.GetComponent<padViewController>();
		var notice = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiSystemWidePopup>();
		Client.RunUntil(() =>
		{
			if (!TapWhenShown(pad, pad.BTN_ACTION_CHECK)) TapWhenShown(pad, pad.BTN_ACTION_CALL);
			return notice.isOpened() && notice.getKeepMsgUntilTimeWait();
		}, "the failover notice", 40);
		Client.RunUntil(() => Text(Box(seat).infoText) == "$50", "the table's state back, my chips returned");
	}

	// Bomb pots: a tap on a seat of a bomb-pot table asks for its bomb pots (RequestBombPotInfo) and the notice
	// shows the server's count per hour and multiplier before the buy-in; the promotion is announced (the bubble), and
	// the first hand is a bomb pot: the animation plays out, every seat posts two big blinds, and the hand starts at
	// the flop (no one acts before it).
	[Fact]
	public void BombPotTable()
	{
		AddTable(1, 25, t => { t["sitters"] = 1; t["bombPotMultiplier"] = 2; t["bombPotCountPerHour"] = 3; });
		OpenTable(1001, 25);
		var table = ServerTable(1001, 25);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats");
		int seat;
		long cash;
		lock (ServerHost.State.Sync)
		{
			seat = Array.FindIndex(table.Seats, x => x == null);
			cash = ServerHost.State.FindAccount("alice").Cash;
		}
		Input.Tap(Box(seat).transform.position);
		Client.RunUntil(() => CommonUiPopup.popup.isOpened && CommonUiPopup.popup.checkBoxText.gameObject.activeInHierarchy, "the bomb pot notice");
		Assert.Equal(("3", 2), (Model().bombPotCountPerHour, Model().bombPotMultiplier));
		CommonUiPopup.popup.OnClickOneButton();
		Engine.TimeScale = 1; // the bubble's seven seconds as they are, until it is read
		BuyIn(seat, 50, cash);
		string size = "3 bomb pots an hour of 2 " + Format.ToString(Global.global.langGameView["buy"]["big-blinds"]).ToLower();
		var bubble = (TMPro.TextMeshProUGUI)typeof(CommonUiBubblePopup).GetField("popupText", BindingFlags.NonPublic | BindingFlags.Instance)
			.GetValue(Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBubblePopup>());
		Client.RunUntil(() => bubble.text.Contains(size), "the promotion's announcement", 20);
		Engine.TimeScale = 10;
		Client.RunUntil(() => Board().Length == 3, "the bomb pot's flop", 40);
		lock (ServerHost.State.Sync)
		{
			Assert.All(table.Seats.Where(x => x != null && x.InHand), x => Assert.True(x.Committed >= 50));
			Assert.DoesNotContain(ServerHost.State.Received, r => (string)r.Packet["header"]["type"] == "Selection");
		}
	}
}
