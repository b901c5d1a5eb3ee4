using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using TMPro;
using UnityEngine;
using Xunit;

[Collection("client")]
public class TableTests
{
	/// Logs in as alice and opens the cash table as the lobby row's tap does (BodyRowController.OnClickRow ->
	/// gameTable.gameStart with the row's data set).
	internal static void OpenTable(int gameNumber, int tableNumber)
	{
		FreeSeats();
		Client.LogIn();
		TapRow(gameNumber, tableNumber);
	}

	static void TapRow(int gameNumber, int tableNumber)
	{
		JSONObject row;
		lock (ServerHost.State.Sync)
			row = new JSONObject(ServerHost.State.Tables.First(t => (int?)t["gameNumber"] == gameNumber && (int?)t["tableNumber"] == tableNumber).ToJsonString());
		Global.global.selectedItem = row;
		gameTable.gtable.gameStart(row, null);
		Client.RunUntil(() => Client.InScene("GameScene"), "GameScene");
	}

	/// Opens the table and takes its first empty seat with a buy-in of so many dollars, as the user taps the seat and the
	/// popup's button. (The server keeps a seat when the socket goes: each test sits at a table of its own.)
	internal static CashTable SitDown(int gameNumber, int tableNumber, out int seat, int dollars = 50)
	{
		var table = TapEmptySeat(gameNumber, tableNumber, out seat, out long cash);
		BuyIn(seat, dollars, cash);
		return table;
	}

	/// Opens the table and taps its first empty seat; gives alice's cash before the buy-in.
	static CashTable TapEmptySeat(int gameNumber, int tableNumber, out int seat, out long cash)
	{
		OpenTable(gameNumber, tableNumber);
		var table = ServerTable(gameNumber, tableNumber);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats");
		lock (ServerHost.State.Sync)
		{
			seat = Array.FindIndex(table.Seats, x => x == null);
			cash = ServerHost.State.FindAccount("alice").Cash;
		}
		Input.Tap(Box(seat).transform.position);
		return table;
	}

	/// Types the amount into the buy-in popup and taps its button: seated with that stack, the balance less the amount.
	internal static void BuyIn(int seat, int dollars, long cash)
	{
		var buyIn = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBuyInPopup>();
		Client.RunUntil(() => buyIn.isCompletelyOpened, "the buy-in popup");
		buyIn.buyInAmountValueInput.text = dollars.ToString();
		buyIn.OnClickedBuyInBtn();
		Client.RunUntil(() => Model().mySeat == seat && Text(Box(seat).infoText) == "$" + dollars && !buyIn.isCompletelyOpened, "seated with the buy-in");
		lock (ServerHost.State.Sync)
			Assert.Equal(cash - dollars * 100, ServerHost.State.FindAccount("alice").Cash);
	}

	/// The server keeps a seat when the socket goes: each test starts with alice seated nowhere, her seats given up.
	static void FreeSeats()
	{
		lock (ServerHost.State.Sync)
			foreach (var table in ServerHost.State.CashTables.Values.Where(t => t.Seats.Any(x => x?.AccountId == "alice")))
				table.Handle(new TableWatcher(), ServerHost.State.FindAccount("alice"), "Leave", new System.Text.Json.Nodes.JsonObject());
	}

	internal static CashTable ServerTable(int gameNumber, int tableNumber)
	{
		lock (ServerHost.State.Sync)
			return Tables.Find(ServerHost.State, gameNumber, tableNumber);
	}

	internal static GameView View(int channel = 0) => Kpoker.kpoker.gView[channel].GetComponent<GameView>();
	internal static gameModel Model(int channel = 0) => Kpoker.kpoker.gView[channel].GetComponent<gameModel>();
	internal static PlayView Seats(int channel = 0) => View(channel).playerView.GetComponent<PlayView>();
	internal static PlayerBox Box(int seat, int channel = 0) => Seats(channel).player[seat].GetComponent<PlayerArea>().playerBox.GetComponent<PlayerBox>();
	/// A button of a group that the code shows and hides as a whole.
	internal static bool Shown(Transform group, Transform button) => group.gameObject.activeSelf && button.gameObject.activeSelf;
	internal static string Text(Transform t) => t.GetComponent<TextMeshPro>().text;
	internal static string Dollars(long cents) => cents % 100 == 0 ? "$" + cents / 100 : "$" + (cents / 100m).ToString("0.00");

	/// Each seat as the server holds it: empty, or the player's id with the stack.
	internal static bool SeatsShowServer(CashTable table, int channel = 0)
	{
		lock (ServerHost.State.Sync)
			return Seats(channel).player.Length == table.Seats.Length && table.Seats.Select((x, i) => x == null
				? Box(i, channel).emptyBox.gameObject.activeSelf
				: Seats(channel).player[i].GetComponent<PlayerArea>().externalId == x.Id && Text(Box(i, channel).infoText) == Dollars(x.Chips)).All(ok => ok);
	}

	// The table opens from the lobby row: the title, the blinds, the seats with their players and stacks as the
	// server holds them, and the dealer button once a hand starts.
	[Fact]
	public void OpenTableShowsTitleSeatsStacksAndBlinds()
	{
		OpenTable(1002, 1);
		var table = ServerTable(1002, 1);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats and stacks");
		var title = View().tableView.GetComponent<tableView>();
		Assert.Equal("Cobra - No Limit", Text(title.tableNameFirst));
		Assert.StartsWith("$0.50 / $1 Hold'em", Text(title.tableNameSecond));
		Client.RunUntil(() => Model().dealerSeat >= 0 && Seats().dealerChip.GetComponent<SpriteRenderer>().enabled, "the dealer button");
		lock (ServerHost.State.Sync)
			Assert.NotNull(table.Seats[Model().dealerSeat]);
	}

	// A tap on an empty seat reserves it, the buy-in popup sends the typed amount; sit out next hand,
	// I'm back, and leave through the close-table confirmation, the stack returned.
	[Fact]
	public void SeatBuyInSitOutBackAndLeave()
	{
		var table = SitDown(1002, 1, out int seat);
		long cash;
		lock (ServerHost.State.Sync)
			cash = ServerHost.State.FindAccount("alice").Cash + 5000;
		var pad = View().padView.GetComponent<padViewController>();
		var sitOut = pad.bookView.GetComponent<BookView>().sitOutNextHand.GetComponent<PreCheckButton>();
		sitOut.btnFrame.onClick.Invoke();
		// Sitting out takes effect at the end of the hand the player is in (folded on the turn) or waits for.
		Client.RunUntil(() => TapWhenShown(pad, pad.BTN_ACTION_FOLD) || Shown(pad.showButtons, pad.showBtns["ImBack"].transform), "my turn or the end of the hand", 40);
		Client.RunUntil(() => Shown(pad.showButtons, pad.showBtns["ImBack"].transform), "I'm back", 40);
		Assert.Equal(2, Model().sitState);
		pad.showBtns["ImBack"].btnFrame.onClick.Invoke();
		Client.RunUntil(() => !pad.showBtns["ImBack"].gameObject.activeSelf && Model().sitState == 1, "back in");
		lock (ServerHost.State.Sync)
			Assert.True(table.Seats[seat].SitIn);
		Kpoker.kpoker.closeTable();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		Assert.True(popup.isOpened);
		popup.OnClickTwoButtonRight();
		Client.RunUntil(() => Client.InScene("IntroScene") || Kpoker.kpoker.gView[0] == null, "the table closed");
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return table.Seats[seat] == null; }, "the seat freed");
		lock (ServerHost.State.Sync)
			Assert.True(ServerHost.State.FindAccount("alice").Cash > cash - 5000, "the stack back in the balance");
	}

	// The server's hand names and the language keys the table shows them with (inc_serverdefine.PKHAND_STRING; a high
	// card has no name).
	static readonly Dictionary<string, string> PokerruleKeys = new Dictionary<string, string> {
		["OnePair"] = "ch-onepair", ["TwoPair"] = "ch-twopair", ["ThreeOfAKind"] = "ch-threecard",
		["Straight"] = "ch-straight", ["Flush"] = "ch-flush", ["FullHouse"] = "ch-fullhouse", ["FourOfAKind"] = "ch-fourcard",
		["StraightFlush"] = "ch-straightflush", ["RoyalFlush"] = "ch-royalflush" };

	internal static string[] Board() => View().boardCardLayer.GetComponentsInChildren<Card>(true).Select(c => c.myCard).Where(c => !string.IsNullOrEmpty(c)).ToArray();

	/// Taps the pad's button when the turn shows it (true), else runs a frame.
	internal static bool TapWhenShown(padViewController pad, RectTransform button)
	{
		if (!Shown(pad.gameButtons, button))
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(2);
			return false;
		}
		button.GetComponent<GameButton>().btnFrame.onClick.Invoke();
		Engine.Frame();
		return true;
	}

	internal static bool Sent(string flag, long chip = -1, string cards = null)
	{
		lock (ServerHost.State.Sync)
			return ServerHost.State.Received.Any(r => (string)r.Packet["header"]["type"] == "Selection" && (string)r.Packet["payload"]["action"]["flag"] == flag
				&& (chip < 0 || (long?)r.Packet["payload"]["action"]["chip"] == chip) && (cards == null || r.Packet["payload"]["action"]["cards"]?.ToJsonString() == cards));
	}

	// A hand played through the pad: the pot preset's amount and the slider set at it, a raise to the keypad's amount,
	// then check or call to the end: the player's cards, the board, the hand strength, the pot, and after the result every
	// stack as the server holds it; a fold in the next hand.
	[Fact]
	public void PlayAHand()
	{
		var table = SitDown(1001, 1, out int seat);
		lock (ServerHost.State.Sync)
			table.Pace = 12; // set back below: the other tests' tables play at the normal pace
		var pad = View().padView.GetComponent<padViewController>();
		Client.RunUntil(() => Shown(pad.gameButtons, pad.BTN_ACTION_RAISE), "my turn", 40);
		int hand = Model().handNumber;
		var raise = pad.BTN_ACTION_RAISE.GetComponent<GameButton>();
		raise.btnFrame.onClick.Invoke();
		Client.RunUntil(() => pad.sliderLayer.gameObject.activeSelf, "the bet slider");
		Engine.Frame();
		long potRaise; // the pot preset: a raise to the bet plus the pot after calling it
		lock (ServerHost.State.Sync)
		{
			long bet = table.Seats.Max(x => x?.Bet ?? 0);
			potRaise = bet + table.Seats.Sum(x => x?.Committed ?? 0) + bet - table.Seats[seat].Bet;
		}
		var slider = pad.sliderLayer.GetComponent<sliderController>();
		slider.slider_pot.GetComponent<PotButton>().btnFrame.onClick.Invoke();
		Assert.Equal(potRaise, raise.betAmount);
		Assert.Equal((double)(potRaise - slider.minValue) / (slider.maxValue - slider.minValue), slider.scrollRect.verticalNormalizedPosition, 5);
		slider.keyPadBtn.onClick.Invoke();
		var keypad = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiKeyPad>();
		keypad.OnKeyPadBtnClicked("1");
		keypad.OnOKBtnClicked();
		Assert.Equal(100, raise.betAmount);
		raise.btnFrame.onClick.Invoke();
		Client.RunUntil(() => Sent("RaiseTo", 100), "the raise");
		string strength = null;
		string[] river = null, mine = null;
		List<string> hole;
		lock (ServerHost.State.Sync)
			hole = table.Seats[seat].Hole.ToList();
		while (Model().handNumber == hand)
		{
			if (Board().Length == 5 && Shown(pad.gameButtons, pad.BTN_ACTION_CHECK))
			{
				(strength, river, mine) = (pad.handStrength.text, Board(), Seats().player[seat].GetComponent<PlayerArea>().GetPlayerCard());
			}
			if (!TapWhenShown(pad, pad.BTN_ACTION_CHECK))
				TapWhenShown(pad, pad.BTN_ACTION_CALL);
		}
		Assert.Equal(hole.OrderBy(c => c), mine.OrderBy(c => c));
		Assert.Equal(5, river.Distinct().Count());
		string name = HandEvaluator.Best(hole, river).Name;
		Assert.StartsWith(name == "HighCard" ? " " : Format.ToString(Global.global.langGameView["pokerrule"][PokerruleKeys[name]]), strength);
		Client.RunUntil(() => SeatsShowServer(table), "the stacks after the hand");
		Client.RunUntil(() => TapWhenShown(pad, pad.BTN_ACTION_FOLD), "my turn in the next hand", 40);
		Client.RunUntil(() => Sent("Fold"), "the fold");
		lock (ServerHost.State.Sync)
			table.Pace = 100;
	}

	// A turn let run out asks for the time bank (SelectionTimeout useTimeBank); the server gives the turn the bank
	// (RequestSelection useTimeBank, timeBank 0), the seat's timer runs again in the time-bank colour, and a tap in that
	// time plays the turn on.
	[Fact]
	public void TimeBankAfterTheTurnRunsOut()
	{
		var table = SitDown(1021, 2, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		var timer = Seats().player[seat].GetComponent<PlayerArea>().progressBar;
		Client.RunUntil(() => Model().lastReqTimeBank, "the time bank", 60);
		Assert.Equal(30, Model().timeBankTime);
		lock (ServerHost.State.Sync)
		{
			Assert.Contains(ServerHost.State.Received, r => (string)r.Packet["header"]["type"] == "SelectionTimeout" && (bool)r.Packet["payload"]["useTimeBank"]);
			Assert.Equal(0, table.Seats[seat].TimeBank);
		}
		Color bank = Format.ParseColor32(Format.ToString(Global.global.colorConfig["playerArea"]["progressTimeBank"]));
		Client.RunUntil(() => timer.gameObject.activeSelf && timer.GetComponent<SpriteRenderer>().color.Equals(bank), "the seat's timer in the time-bank colour");
		Client.RunUntil(() => TapWhenShown(pad, pad.BTN_ACTION_CHECK) || TapWhenShown(pad, pad.BTN_ACTION_CALL), "a tap in the time bank");
		Client.RunUntil(() => Sent("Check") || Sent("Call"), "the action sent");
		lock (ServerHost.State.Sync)
			Assert.False(table.Seats[seat].Folded || table.Seats[seat].SitOutNext, "played on, not timed out");
	}

	// A pre-action ticked while others act (fold, or check/fold) is sent by itself when the turn comes.
	[Fact]
	public void PreActionIsSentWhenTheTurnComes()
	{
		var table = SitDown(1006, 1, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		RectTransform ticked = null;
		Client.RunUntil(() =>
		{
			TapWhenShown(pad, pad.BTN_ACTION_CALL); // first to act in the hand: called, the others act before me on the flop
			return (ticked = new[] { pad.PREACTION_CHECKFOLD, pad.PREACTION_FOLD }.FirstOrDefault(b => Shown(pad.preActionButtons, b))) != null;
		}, "a pre-action while another player acts", 40);
		var button = ticked.GetComponent<PreCheckButton>();
		button.btnFrame.onClick.Invoke();
		Assert.True(button.isChecked);
		Client.RunUntil(() => Sent("Fold") || Sent("Check"), "the pre-action sent on my turn", 40);
		Client.RunUntil(() => !button.isChecked, "the pre-action done");
	}

	// A player who folds may show the cards: the pad's show-card buttons; a tap on the first card's sends ShowCards
	// with its index, and the seat shows that card (out in front, the other card left in place).
	[Fact]
	public void ShowCardsAfterAFold()
	{
		var table = SitDown(1021, 1, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		Client.RunUntil(() => TapWhenShown(pad, pad.BTN_ACTION_FOLD), "my turn", 40);
		string card;
		lock (ServerHost.State.Sync)
			card = table.Seats[seat].Hole[0];
		var first = pad.showCardBtns["2"];
		Client.RunUntil(() => pad.showCardButtons.gameObject.activeSelf && first.gameObject.activeSelf, "the show-card buttons");
		var cards = Seats().player[seat].GetComponent<PlayerArea>().GetPlayerCards();
		var (at0, at1) = (cards[0].position, cards[1].position);
		first.ActionForBtn();
		Client.RunUntil(() => Sent("ShowCards", cards: "[0]"), "ShowCards [0] sent");
		Client.RunUntil(() => !cards[0].position.Equals(at0), "the shown card out in front");
		Assert.Equal(card, cards[0].GetComponent<Card>().myCard);
		Assert.Equal(at1, cards[1].position);
	}

	// On an all-in-or-fold table the turn shows the fold and all-in buttons: a tap on fold sends the fold, in the next
	// hand a tap on all-in sends the whole stack, and the seat shows it all in.
	[Fact]
	public void AllInOrFoldButtons()
	{
		var table = SitDown(1020, 1, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		AOFLButton fold = pad.AOFLBtns[(int)AOFLButton.BTN_MODE.FOLD], allIn = pad.AOFLBtns[(int)AOFLButton.BTN_MODE.ALL_IN];
		bool MyTurn() => pad.AOFLButtons.gameObject.activeSelf && allIn.gameObject.activeSelf && allIn.ActionMode == AOFLButton.ACTION_MODE.ACTION;
		// The buttons take taps from the frame after they show (their Start).
		Client.RunUntil(MyTurn, "my turn", 40);
		Assert.False(pad.gameButtons.gameObject.activeSelf, "no other action buttons");
		Engine.Frame();
		fold.btnFrame.onClick.Invoke();
		Client.RunUntil(() => Sent("Fold"), "the fold");
		int hand = Model().handNumber;
		Client.RunUntil(() => Model().handNumber > hand && MyTurn(), "my turn in the next hand", 40);
		long stack;
		lock (ServerHost.State.Sync)
			stack = table.Seats[seat].Chips + table.Seats[seat].Bet;
		Engine.Frame();
		allIn.btnFrame.onClick.Invoke();
		Client.RunUntil(() => Sent("Bet", stack) || Sent("RaiseTo", stack), "the all-in");
		Client.RunUntil(() => Text(Box(seat).infoText) == "$0", "the seat all in");
	}

	// On an all-in-or-fold table, all-in ticked while another player acts is sent when the turn comes.
	[Fact]
	public void AllInTickedAheadIsSentOnTheTurn()
	{
		SitDown(1020, 1, out _);
		var pad = View().padView.GetComponent<padViewController>();
		AOFLButton fold = pad.AOFLBtns[(int)AOFLButton.BTN_MODE.FOLD], allIn = pad.AOFLBtns[(int)AOFLButton.BTN_MODE.ALL_IN];
		bool Showing(AOFLButton.ACTION_MODE mode) => pad.AOFLButtons.gameObject.activeSelf && allIn.gameObject.activeSelf && allIn.ActionMode == mode;
		Engine.Frame();
		Client.RunUntil(() =>
		{
			if (Showing(AOFLButton.ACTION_MODE.ACTION))
				fold.btnFrame.onClick.Invoke(); // the turn came before the tick: folded, and a later hand is waited for
			else if (Showing(AOFLButton.ACTION_MODE.PRE_ACTION) && !pad.WasPerformedAOFL && !allIn.getChecked())
				allIn.btnFrame.onClick.Invoke(); // ticked again in a later hand when the others folded to me
			return Sent("Bet") || Sent("RaiseTo") || Sent("Call");
		}, "all-in ticked ahead and sent on my turn", 60);
	}

	// The hand names of the hand-strength text (lib_pokerrule): a straight by its top card (an ace low in A-5), a full
	// house by its trips and pair, a flush by its top card, two pair by the pairs (a six read "Sixe"); the order
	// of a seat's cards.
	[Fact]
	public void HandNamesNameTheRightCards()
	{
		var rule = new lib_pokerrule();
		string Name(string kind, params string[] cards) =>
			rule.winningString(rule.getStringConvertedCardArray(new JSONObject("[\"" + string.Join("\",\"", cards) + "\"]")), kind);
		Assert.Equal("Six high", Name("Straight", "6c", "5s", "4h", "3d", "2c"));
		Assert.Equal("Five high", Name("Straight", "5s", "4h", "3d", "2c", "Ac"));
		Assert.Equal("Ace high", Name("Straight", "Ac", "Kd", "Qh", "Js", "Tc"));
		Assert.Equal("Six full of Four", Name("FullHouse", "6c", "6s", "6h", "4d", "4c"));
		Assert.Equal("King high", Name("Flush", "Kc", "9c", "6c", "4c", "2c"));
		Assert.Equal("Sevens and Fives", Name("TwoPair", "7c", "7h", "5d", "5h", "Jc"));
		// The seat's cards in order: the highest first, an ace above a king, by suit within a rank, a hidden card last.
		var sorted = rule.sortingHoleCards(0, new JSONObject("[\"Kd\",\"-\",\"Ah\",\"2c\",\"As\"]"), false);
		Assert.Equal(new[] { "As", "Ah", "Kd", "2c", "-" }, sorted.list.Select(c => Format.ToString(c)));
	}

	// With a seat kept at one table (back to the lobby), a second table opened from the lobby reopens the first
	// beside it (RegisteredGames after Joined); a tap on the bar's slot moves the focus there; closing that table gives
	// up its seat and leaves the other.
	[Fact]
	public void SecondTableReopensTheKeptSeatSwitchAndClose()
	{
		var kept = SitDown(1008, 1, out int seat);
		Kpoker.kpoker.tableInfoView.GetComponent<TableInfoViewController>().goLobby();
		Client.RunUntil(() => Client.InScene("IntroScene"), "the lobby");
		Engine.RunFor(0.5);
		TapRow(1005, 1);
		Client.RunUntil(() => Kpoker.kpoker.gView[1] != null && Model(1).gameNumber == 1008 && Model(1).mySeat == seat, "the kept table beside");
		Assert.Equal(1005, Model(0).gameNumber);
		Assert.Equal(0, Kpoker.kpoker.gameChannel);
		var bar = Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>();
		bar.table[1].GetComponent<MultiTable>().OnClickTable();
		Client.RunUntil(() => Kpoker.kpoker.gameChannel == 1 && !Kpoker.kpoker.isChannelChanging, "the focus on the kept table");
		Kpoker.kpoker.closeTable();
		Kpoker.kpoker.gView[1].GetComponentInChildren<CommonUiPopup>().OnClickTwoButtonRight();
		Client.RunUntil(() => Kpoker.kpoker.gView[1] == null && Kpoker.kpoker.gameChannel == 0, "the kept table closed");
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return kept.Seats[seat] == null; }, "its seat given up");
		Assert.Equal(1005, Model(0).gameNumber);
	}

	// Seated at a cash table, a Sit & Go of mine starts: its invite opens the table beside, in the bar's second slot,
	// seated and dealt, while the cash seat stays.
	[Fact]
	public void InviteOpensTheTournamentBeside()
	{
		SitDown(1002, 1, out int seat);
		TournamentTableTests.Invite(3001, 100, channel: 1);
		Client.RunUntil(() => Model(1).handNumber > 0, "its first hand");
		Assert.Equal((1002, seat), (Model(0).gameNumber, Model(0).mySeat));
		Assert.Equal(2, Kpoker.kpoker.channelList.Count);
	}

	/// A cash table of the test's own: a copy of 1001/from as 1001/tableNumber, changed.
	internal static void AddTable(int from, int tableNumber, Action<System.Text.Json.Nodes.JsonObject> change)
	{
		lock (ServerHost.State.Sync)
		{
			var t = ServerHost.State.Tables.First(x => (int?)x["gameNumber"] == 1001 && (int?)x["tableNumber"] == from).DeepClone().AsObject();
			t["tableNumber"] = tableNumber;
			change(t);
			ServerHost.State.Tables.Add(t);
		}
	}

	/// A heads-up table of the test's own whose big blind is my whole stack: all in at the blinds (as the small blind, a
	/// tap on all-in for the rest), called by the server's player.
	internal static CashTable AllInTable(int tableNumber, out int seat)
	{
		AddTable(1, tableNumber, t => { t["sitters"] = 1; t["smallBlind"] = 50L; t["bigBlind"] = 100L; t["buyInMethods"]["min"] = 100L; });
		return SitDown(1001, tableNumber, out seat, 1);
	}

	/// The board's cards (boardcards) or the second run's (boardCardForRunItTwice) as shown, null where none is.
	static string[] BoardShown(string boardField) => ((Transform[])typeof(BoardCardLayer).GetField(boardField, BindingFlags.NonPublic | BindingFlags.Instance)
		.GetValue(View().boardCardLayer.GetComponent<BoardCardLayer>())).Select(c => c != null && c.gameObject.activeSelf ? c.GetComponent<Card>().myCard : null).ToArray();

	// Run it twice: the book's run-it-twice ticked, the client answers the server's question at the all-in with
	// RunItTwice; the board is dealt twice and both are shown; each half of the pot goes to its run's winner (the
	// evaluator on the hole cards and the boards shown), my stack as the server's.
	[Fact]
	public void AllInRunItTwice()
	{
		var table = AllInTable(11, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		var twice = pad.bookView.GetComponent<BookView>().runItTwice.GetComponent<PreCheckButton>();
		twice.btnFrame.onClick.Invoke();
		Assert.True(twice.isChecked);
		Client.RunUntil(() => { TapWhenShown(pad, pad.BTN_ACTION_ALLIN); return Sent("RunItTwice"); }, "the answer to run it twice", 40);
		List<string> mine, theirs;
		lock (ServerHost.State.Sync)
			(mine, theirs) = (table.Seats[seat].Hole.ToList(), table.Seats.First(x => x != null && x.Bot).Hole.ToList());
		string[] first = null, second = null;
		Client.RunUntil(() => (first = BoardShown("boardcards")).All(c => c != null) & (second = BoardShown("boardCardForRunItTwice")).All(c => c != null), "both boards", 40);
		Assert.Equal(10, first.Concat(second).Distinct().Count());
		// Half the pot of 200 to each run's winner (a tie splits it).
		long Run(string[] board) => Math.Sign(HandEvaluator.Best(mine, board).Score.CompareTo(HandEvaluator.Best(theirs, board).Score)) * 50 + 50;
		long stack = Run(first) + Run(second);
		int bot;
		lock (ServerHost.State.Sync)
			bot = table.Seats.First(x => x != null && x.Bot).No;
		Client.RunUntil(() => Model().runItMoreWinner.Count > 0, "the second run's winners");
		Assert.Equal(new[] { (seat, Run(second) >= 50), (bot, Run(second) <= 50) }.Where(w => w.Item2).Select(w => w.Item1).OrderBy(n => n), Model().runItMoreWinner.OrderBy(n => n));
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return !table.Seats[seat].InHand; }, "the hand's end", 40);
		lock (ServerHost.State.Sync)
			Assert.Equal(stack, table.Seats[seat].Chips);
		Client.RunUntil(() => Text(Box(seat).infoText) == Dollars(stack), "my stack as the server's");
	}

	// Play it safe: at the all-in the pad offers to play it safe for the server's amount; a tap on it sends
	// PlayItSafe with the amount, the seat shows it, and after the hand my stack is that amount, as the server's.
	[Fact]
	public void AllInPlayItSafe()
	{
		var table = AllInTable(12, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		var safe = pad.playItSafeLayer.GetComponent<PlayItSafeView>();
		Client.RunUntil(() => { TapWhenShown(pad, pad.BTN_ACTION_ALLIN); return safe.isOpened && safe.playerPanel.gameObject.activeSelf; }, "the offer to play it safe", 40);
		long amount = safe.playItSafeAmount;
		Assert.True(amount > 0 && amount <= 200, "a share of the pot");
		safe.OnClickRunButton();
		Client.RunUntil(() => Sent("PlayItSafe", amount), "PlayItSafe sent");
		Client.RunUntil(() => Text(Box(seat).infoText) == "+ " + Dollars(amount), "the seat playing it safe");
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return !table.Seats[seat].InHand; }, "the hand's end", 40);
		lock (ServerHost.State.Sync)
			Assert.Equal(amount, table.Seats[seat].Chips);
		Client.RunUntil(() => Text(Box(seat).infoText) == Dollars(amount), "my stack as the server's");
	}

	// Bonus points: after a hand the seats show the points HandResult gives them, one per big blind each put in
	// the pot: all in for my stack of one big blind, called, my seat and the caller's show "+1 Pts".
	[Fact]
	public void BonusPointsShownAfterAHand()
	{
		var table = AllInTable(13, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		int bot;
		lock (ServerHost.State.Sync)
			bot = table.Seats.First(x => x != null && x.Bot).No;
		string Points(int n) => Seats().player[n].GetComponent<PlayerArea>().beastPointGroup is var g && g.gameObject.activeSelf ? Text(g.GetComponent<BeastPoints>().pointAmountText) : null;
		Client.RunUntil(() => { TapWhenShown(pad, pad.BTN_ACTION_ALLIN); return !string.IsNullOrEmpty(Points(seat)); }, "the points on my seat", 60);
		Assert.Equal("+1 Pts", Points(seat));
		Assert.Equal("+1 Pts", Points(bot));
	}

	// Cap table: the data's capMultiple (ten big blinds here): the slider offers the cap in place of all-in, and a
	// raise for my whole stack is stopped at the cap: the server takes the cap, my seat shows "Cap", the table the
	// cap left ($0).
	[Fact]
	public void CapTableAllInStoppedAtTheCap()
	{
		AddTable(1, 14, t => { t["sitters"] = 1; t["smallBlind"] = 50L; t["bigBlind"] = 100L; t["capMultiple"] = 10; t["capAmount"] = 1000L; });
		var table = SitDown(1001, 14, out int seat);
		var pad = View().padView.GetComponent<padViewController>();
		var raise = pad.BTN_ACTION_RAISE.GetComponent<GameButton>();
		Client.RunUntil(() => TapWhenShown(pad, pad.BTN_ACTION_RAISE), "my turn", 40);
		Client.RunUntil(() => pad.sliderLayer.gameObject.activeSelf, "the bet slider");
		Engine.Frame();
		var slider = pad.sliderLayer.GetComponent<sliderController>();
		Assert.True(slider.slider_cap.gameObject.activeSelf && !slider.slider_allin.gameObject.activeSelf, "the cap in place of all-in");
		slider.keyPadBtn.onClick.Invoke();
		var keypad = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiKeyPad>();
		keypad.OnKeyPadBtnClicked("5");
		keypad.OnKeyPadBtnClicked("0");
		keypad.OnOKBtnClicked();
		raise.btnFrame.onClick.Invoke();
		Client.RunUntil(() => Sent("RaiseTo"), "the raise");
		Client.RunUntil(() => Text(Box(seat).nickNameText) == Format.ToString(Global.global.langGameView["playerinfo"]["cap"]), "my seat at the cap");
		lock (ServerHost.State.Sync)
			Assert.Equal(1000, table.Seats[seat].Committed);
		Assert.Equal(Format.ToString(Global.global.langGameView["padbutton_new"]["cap_pc"]["text"]) + ": (" + Format.CentFixFormat(0) + ")", Text(View().tableView.GetComponent<tableView>().capChipLabel));
	}

	// Hi/Lo: at a 5-card Omaha Hi/Lo table, checked and called down until I hold a low on the river: the pad shows my
	// low (the evaluator's: two hole cards and three of the board), and the pot goes half to the best high hand, half to
	// the best low (the evaluator's on the hole cards and the board shown): my stack as the server's, both seats shown so.
	[Fact]
	public void HiLoPotSplitHighAndLow()
	{
		AddTable(1, 15, t => { t["gameType"] = "5Card Omaha H/L"; t["betLimitType"] = "Pot Limit"; t["sitters"] = 1; });
		var table = SitDown(1001, 15, out int seat);
		lock (ServerHost.State.Sync)
			table.Pace = 12; // set back below
		var pad = View().padView.GetComponent<padViewController>();
		List<string> mine = null, theirs = null;
		string[] river = null;
		string lowText = null;
		long pot = 0, start = 0;
		bool first = false;
		Client.RunUntil(() =>
		{
			if (river == null && Board().Length == 5 && Shown(pad.gameButtons, pad.BTN_ACTION_CHECK))
				lock (ServerHost.State.Sync)
					if (HandEvaluator.Low(table.Seats[seat].Hole, Board(), true) != null)
					{
						(mine, theirs, river) = (table.Seats[seat].Hole.ToList(), table.Seats.First(x => x != null && x.Bot).Hole.ToList(), Board());
						(pot, start, first, lowText) = (table.Seats.Sum(x => x?.Committed ?? 0), table.Seats[seat].Chips, Model().dealerSeat != seat, pad.lowHandStrength.text);
					}
			if (!TapWhenShown(pad, pad.BTN_ACTION_CHECK))
				TapWhenShown(pad, pad.BTN_ACTION_CALL);
			lock (ServerHost.State.Sync)
				return river != null && !table.Seats[seat].InHand;
		}, "a hand where I hold a low, to its end", 240);
		var rule = new lib_pokerrule();
		var low = HandEvaluator.Low(mine, river, true);
		Assert.Equal(Format.ToString(Global.global.langGameView["pokerrule"]["ch-lowcard"]) + " "
			+ rule.winningString(rule.getStringConvertedCardArray(new JSONObject("[\"" + string.Join("\",\"", low.Cards) + "\"]")), "LowCard"), lowText);
		// My share of a half: all of it when I win it, half (the odd chip to the seat after the dealer) on a tie.
		long Share(long part, long me, long them) => me > them ? part : me < them ? 0 : part / 2 + (first ? part % 2 : 0);
		var theirLow = HandEvaluator.Low(theirs, river, true);
		long high = Share(pot - pot / 2, HandEvaluator.Best(mine, river, true).Score, HandEvaluator.Best(theirs, river, true).Score);
		long lowShare = Share(pot / 2, -low.Score, theirLow == null ? long.MinValue : -theirLow.Score);
		lock (ServerHost.State.Sync)
		{
			Assert.Equal(start + high + lowShare, table.Seats[seat].Chips);
			table.Pace = 100;
		}
		Client.RunUntil(() => SeatsShowServer(table), "both stacks as the server's");
	}

	// 7-card Stud: antes, two cards down and one up, the lowest up card brings it in (mine through the pad's bring-in
	// button); checked and called to the showdown: the seats show the up cards (the other player's down cards hidden),
	// the pot goes to the best hand of seven cards (the evaluator's): my stack as the server's, both seats shown so.
	[Fact]
	public void StudHandToTheShowdown()
	{
		AddTable(1, 16, t => { t["gameType"] = "7Stud"; t["betLimitType"] = "Pot Limit"; t["sitters"] = 1; t["ante"] = 5L; });
		var table = SitDown(1001, 16, out int seat);
		int bot;
		lock (ServerHost.State.Sync)
		{
			table.Pace = 12; // set back below
			bot = table.Seats.First(x => x != null && x.Bot).No;
		}
		var pad = View().padView.GetComponent<padViewController>();
		string[] CardsShown(int n) => Seats().player[n].GetComponent<PlayerArea>().GetPlayerCard();
		int bringIn = -1;
		string[] ups = null, botShown = null;
		List<string> mine = null, theirs = null;
		long pot = 0, start = 0;
		Client.RunUntil(() =>
		{
			foreach (var n in new[] { seat, bot })
				if (bringIn < 0 && Seats().player[n].GetComponent<PlayerArea>().model_action == "BringIn")
					(bringIn, ups) = (n, new[] { CardsShown(seat)[2], CardsShown(bot)[2] });
			if (bringIn >= 0 && mine == null && CardsShown(seat).Length == 7 && Shown(pad.gameButtons, pad.BTN_ACTION_CHECK))
				lock (ServerHost.State.Sync)
					(mine, theirs, botShown, pot, start) = (table.Seats[seat].Hole.ToList(), table.Seats[bot].Hole.ToList(), CardsShown(bot),
						table.Seats.Sum(x => x?.Committed ?? 0), table.Seats[seat].Chips);
			if (!TapWhenShown(pad, pad.BTN_ACTION_CHECK) && !TapWhenShown(pad, pad.BTN_ACTION_CALL))
				TapWhenShown(pad, pad.BTN_ACTION_BRINGIN);
			lock (ServerHost.State.Sync)
				return mine != null && !table.Seats[seat].InHand;
		}, "a Stud hand to its end", 120);
		Assert.Equal(bringIn == seat, Sent("BringIn"));
		// The bring-in: the lower up card (aces high, clubs lowest on a tie of ranks).
		Assert.Equal(new[] { mine[2], theirs[2] }, ups);
		int Low(string card) => HandEvaluator.Rank(card) * 4 + "cdhs".IndexOf(card[1]);
		Assert.Equal(Low(mine[2]) < Low(theirs[2]) ? seat : bot, bringIn);
		Assert.Equal(new[] { "-", "-" }.Concat(theirs.Skip(2).Take(4)).Append("-"), botShown);
		long me = HandEvaluator.Best(mine, new List<string>()).Score, them = HandEvaluator.Best(theirs, new List<string>()).Score;
		lock (ServerHost.State.Sync)
		{
			Assert.Equal(start + (me > them ? pot : me < them ? 0 : pot / 2 + (Model().dealerSeat != seat ? pot % 2 : 0)), table.Seats[seat].Chips);
			table.Pace = 100;
		}
		Client.RunUntil(() => SeatsShowServer(table), "both stacks as the server's");
	}

	static long Cash()
	{
		lock (ServerHost.State.Sync)
			return ServerHost.State.FindAccount("alice").Cash;
	}

	// Wait list: at a full table the pad offers "WaitList"; a tap puts alice on the server's wait list and the pad
	// shows "LeaveWaitList"; when a seat frees she is invited, takes the seat and buys in.
	[Fact]
	public void WaitListAtAFullTableThenSeated()
	{
		AddTable(2, 7, t => { }); // six seats, six of the server's players
		OpenTable(1001, 7);
		var table = ServerTable(1001, 7);
		lock (ServerHost.State.Sync)
			table.Pace = 25;
		var pad = View().padView.GetComponent<padViewController>();
		var wait = pad.showBtns["WaitList"];
		Client.RunUntil(() => Shown(pad.showButtons, wait.transform), "WaitList");
		wait.btnFrame.onClick.Invoke();
		Client.RunUntil(() => Shown(pad.showButtons, pad.showBtns["LeaveWaitList"].transform), "LeaveWaitList", 20);
		lock (ServerHost.State.Sync)
			Assert.Equal(new[] { "alice" }, table.WaitList);
		var invite = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		Client.RunUntil(() => invite.isOpened && invite.bodyText.text.StartsWith("You have joined the waiting list for Boa"), "the invitation", 60);
		long cash = Cash();
		invite.OnClickTwoButtonLeft();
		int seat = -1;
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return (seat = Array.FindIndex(table.Seats, x => x?.AccountId == "alice")) >= 0; }, "the seat");
		BuyIn(seat, 40, cash);
		lock (ServerHost.State.Sync)
			Assert.Empty(table.WaitList);
	}

	// Password table: a tap on a seat asks for the password; a wrong one keeps the prompt with the incorrect-password
	// text (614 Wrong password), the right one goes on to the buy-in popup and seats her.
	[Fact]
	public void PasswordTableAsksForThePassword()
	{
		AddTable(1, 8, t => { t["passwordProtected"] = true; t["password"] = "viper"; });
		OpenTable(1001, 8);
		var table = ServerTable(1001, 8);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats");
		int seat;
		lock (ServerHost.State.Sync)
			seat = Array.FindIndex(table.Seats, x => x == null);
		long cash = Cash();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		Input.Tap(Box(seat).transform.position);
		Client.RunUntil(() => popup.privatePopup.gameObject.activeSelf, "the password prompt");
		popup.privatePassword.text = "cobra";
		popup.OnClickPrivateContinueBtn();
		Client.RunUntil(() => popup.incorrectPasswordText.gameObject.activeSelf, "the incorrect-password text");
		Assert.True(popup.privatePopup.gameObject.activeSelf);
		lock (ServerHost.State.Sync)
			Assert.Null(table.Seats[seat]);
		popup.privatePassword.text = "viper";
		popup.OnClickPrivateContinueBtn();
		BuyIn(seat, 30, cash);
		Assert.False(popup.privatePopup.gameObject.activeSelf);
	}

	// Buy-in below the table's minimum: the message's OK closes only the message (not the table), the amount is
	// back at the minimum, and a right amount then seats her.
	[Fact]
	public void BuyInBelowTheMinimumKeepsTheTable()
	{
		AddTable(1, 11, t => { });
		TapEmptySeat(1001, 11, out int seat, out long cash);
		var buyIn = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBuyInPopup>();
		Client.RunUntil(() => buyIn.isCompletelyOpened, "the buy-in popup");
		buyIn.buyInAmountValueInput.text = "5";
		buyIn.OnClickedBuyInBtn();
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		Assert.Equal("The buy-in must be at least the table minimum.", popup.bodyText.text);
		popup.OnClickOneButton();
		Engine.RunFor(2);
		Assert.True(Client.InScene("GameScene"), "still at the table");
		Assert.Equal((true, "$10"), (buyIn.isCompletelyOpened, buyIn.buyInAmountValueInput.text));
		BuyIn(seat, 30, cash);
	}
}
