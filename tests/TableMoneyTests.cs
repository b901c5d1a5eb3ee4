using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using static TableTests;

[Collection("client")]
public class TableMoneyTests
{
	static long Cash()
	{
		lock (ServerHost.State.Sync)
			return ServerHost.State.FindAccount("alice").Cash;
	}

	// Top up: busted, the player sits out and the pad offers "Rebuy-In"; its popup sends the typed amount: the stack
	// on the server and in the seat's box, the balance less the amount.
	[Fact]
	public void TopUpAfterABust()
	{
		AddTable(1, 3, t => { });
		var table = SitDown(1001, 3, out int seat, 10);
		lock (ServerHost.State.Sync)
			table.Pace = 25;
		// The stack as a lost all-in leaves it (taken before the player is dealt in): the server sits the player out
		// after the hand.
		Client.RunUntil(() => { lock (ServerHost.State.Sync) { var x = table.Seats[seat]; if (x.InHand) return false; x.Chips = 0; return true; } }, "out of a hand");
		var pad = View().padView.GetComponent<padViewController>();
		var rebuy = pad.showBtns["Rebuy-In"];
		Client.RunUntil(() => Shown(pad.showButtons, rebuy.transform), "Rebuy-In", 40);
		long cash = Cash();
		rebuy.btnFrame.onClick.Invoke();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBuyInPopup>();
		Client.RunUntil(() => popup.isCompletelyOpened, "the top-up popup");
		popup.buyInAmountValueInput.text = "20";
		popup.OnClickedBuyInBtn();
		Client.RunUntil(() => Text(Box(seat).infoText) == "$20", "the topped-up stack");
		Assert.Equal("$20 in chips will be added to your stack.", Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>().bodyText.text);
		lock (ServerHost.State.Sync)
			Assert.Equal((2000L, cash - 2000), (table.Seats[seat].Chips, ServerHost.State.FindAccount("alice").Cash));
	}

	// Cash out (all-in or fold table): after a won hand the stack is above the table's max; the pad's cash-out
	// popup keeps the max at the table and pays the rest back to the balance.
	[Fact]
	public void CashOutKeepsTheMax()
	{
		// Heads-up against one server player with a $1 stack: a lost all-in costs little.
		AddTable(1, 4, t => { t["betLimitType"] = "All-in or Fold Limit"; t["sitters"] = 1; t["buyInMethods"]["min"] = 100L; t["buyInMethods"]["default"] = 100L; });
		var table = SitDown(1001, 4, out int seat, 50);
		var pad = View().padView.GetComponent<padViewController>();
		var allIn = pad.AOFLBtns[2];
		// All in at each turn until a hand ends with the stack above the max.
		Client.RunUntil(() =>
		{
			if (pad.AOFLButtons.gameObject.activeSelf && allIn.gameObject.activeSelf && allIn.ActionMode == AOFLButton.ACTION_MODE.ACTION)
				allIn.btnFrame.onClick.Invoke();
			lock (ServerHost.State.Sync)
				return !table.Seats[seat].InHand && table.Seats[seat].Chips > 5000;
		}, "a won hand", 90);
		long stack, cash = Cash();
		lock (ServerHost.State.Sync)
			stack = table.Seats[seat].Chips;
		Client.RunUntil(() => Text(Box(seat).infoText) == Dollars(stack) && pad.AOFLButtons.gameObject.activeSelf, "the stack shown");
		pad.AOFLBtns[0].btnFrame.onClick.Invoke();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBuyInPopup>();
		Client.RunUntil(() => popup.isCompletelyOpened, "the cash-out popup");
		popup.reduceStackOneTimeAmount.text = "50";
		popup.OnClickedBuyInBtn();
		Client.RunUntil(() => Text(Box(seat).infoText) == "$50", "the stack back to the max");
		lock (ServerHost.State.Sync)
			Assert.Equal((5000L, cash + stack - 5000), (table.Seats[seat].Chips, ServerHost.State.FindAccount("alice").Cash));
	}

	// Rail table: watching a table unseated, the pad offers "View players" with the tickets left; a tap spends one
	// ticket on the table: the notice with the rail time and the wait to sit, the button gone, the empty seats closed.
	[Fact]
	public void RailTicketViewsPlayers()
	{
		AddTable(1, 5, t => { });
		OpenTable(1001, 5);
		var table = ServerTable(1001, 5);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats");
		var rail = View().padView.GetComponent<padViewController>().railTableView.GetComponent<RailTableView>();
		Client.RunUntil(() => rail.railTableBtn.gameObject.activeInHierarchy, "View players");
		Assert.Equal(("View players", "2 tickets left"), (rail.railTableBtnViewPlayersLabel.text, rail.railTableBtnAvailableLabel.text));
		int empty;
		lock (ServerHost.State.Sync)
			empty = Array.FindIndex(table.Seats, x => x == null);
		Assert.True(Box(empty).emptyBox.GetComponent<SpriteRenderer>().enabled, "the empty seat open");
		rail.OnClickRailTableButton();
		Client.RunUntil(() => rail.railTableNotice.gameObject.activeInHierarchy, "the rail notice");
		Assert.Equal(("Rail time: 5 h", "You can sit in 7 h"), (rail.railTableNoticeUp.text, rail.railTableNoticeDown.text));
		Assert.False(rail.railTableBtn.gameObject.activeSelf);
		Assert.False(Box(empty).emptyBox.GetComponent<SpriteRenderer>().enabled, "the empty seat closed");
		lock (ServerHost.State.Sync)
		{
			var used = ServerHost.State.FindAccount("alice").RailTableTickets.Single(t => t["usedTime"] != null);
			Assert.Equal((1001, 5), ((int)used["usedGameNumber"], (int)used["usedTableNumber"]));
		}
	}

	// Rail table: a ticket spent on this table four hours ago: the notice counts down what is left of its five hours
	// of rail time and seven hours of waiting to sit (the elapsed time was added, "5 h" and "7 h").
	[Fact]
	public void RailTicketInUseShowsTheTimeLeft()
	{
		AddTable(1, 6, t => { });
		lock (ServerHost.State.Sync)
		{
			var ticket = ServerHost.State.FindAccount("alice").RailTableTickets[0];
			ticket["usedTime"] = ServerState.Time(DateTime.UtcNow.AddHours(-4));
			(ticket["usedGameNumber"], ticket["usedTableNumber"]) = (1001, 6);
		}
		OpenTable(1001, 6);
		var rail = View().padView.GetComponent<padViewController>().railTableView.GetComponent<RailTableView>();
		Client.RunUntil(() => rail.railTableNotice.gameObject.activeInHierarchy, "the rail notice");
		Assert.Equal(("Rail time: 1 h", "You can sit in 3 h"), (rail.railTableNoticeUp.text, rail.railTableNoticeDown.text));
	}
}
