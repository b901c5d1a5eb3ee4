using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using Xunit;

// Blitz play, through the lobby's pool row and the table's pad, against the server stand-in.
[Collection("client")]
public class BlitzTests
{
	static ServerState State => ServerHost.State;

	/// The table where the server seats alice's entry, and her seat there.
	static (CashTable Table, TableSeat Seat) Seated(int entryIndex)
	{
		lock (State.Sync)
			return State.CashTables.Values.Where(t => t.Pool != null).SelectMany(t => t.Seats.Where(x => x?.AccountId == "alice" && (int)x.Entry["entryIndex"] == entryIndex).Select(x => (t, x))).Single();
	}

	static padViewController Pad(int channel) => TableTests.View(channel).padView.GetComponent<padViewController>();

	static void WaitMyTurn(int channel) =>
		Client.RunUntil(() => TableTests.Shown(Pad(channel).gameButtons, Pad(channel).BTN_ACTION_FOLD), "my turn at channel " + channel, 40);

	// Two entries join the pool, each is dealt at a table of its own; a fold on the turn moves the entry at once to a new
	// table (another table number) with its stack; closing one table pays its stack back and ends that entry.
	[Fact]
	public void FastFoldMovesToANewTableAndLeavingPaysTheStackBack()
	{
		Client.LogIn();
		var popup = LobbyTests.OpenBlitzBuyIn();
		popup.OnClickedTableNumberBtn("plus");
		popup.OnClickedBuyInBtn();
		Client.RunUntil(() => Client.InScene("GameScene"), "GameScene");
		Client.RunUntil(() => Kpoker.kpoker.channelList.Count == 2 && Kpoker.kpoker.gView[1] != null && TableTests.Model(1).tableNumber > 0, "the second entry's table");
		for (int channel = 0; channel < 2; channel++)
		{
			int entry = TableTests.Model(channel).entryIndex;
			WaitMyTurn(channel);
			var (table, seat) = Seated(entry);
			Assert.Equal(table.TableNumber, TableTests.Model(channel).tableNumber);
			long stack;
			lock (State.Sync) stack = seat.Chips;
			Pad(channel).BTN_ACTION_FOLD.GetComponent<GameButton>().btnFrame.onClick.Invoke();
			Client.RunUntil(() => TableTests.Model(channel).tableNumber != table.TableNumber, "the next table", 10);
			var (next, moved) = Seated(entry);
			Assert.NotEqual(table, next);
			lock (State.Sync) Assert.Equal(stack, moved.Chips + moved.Committed);
			Client.RunUntil(() => TableTests.Model(channel).tableNumber == next.TableNumber && TableTests.SeatsShowServer(next, channel), "the next table's seats and my stack");
		}
		// The table in view (none sliding in) at my turn, the stack waiting on me.
		Client.RunUntil(() => !Kpoker.kpoker.isChannelChanging && TableTests.Shown(Pad(Kpoker.kpoker.gameChannel).gameButtons, Pad(Kpoker.kpoker.gameChannel).BTN_ACTION_FOLD), "my turn at the table in view", 40);
		int leaving = Kpoker.kpoker.gameChannel, left = TableTests.Model(leaving).entryIndex;
		long cash, back;
		lock (State.Sync)
		{
			cash = State.Accounts["alice"].Cash;
			back = Seated(left).Seat.Chips;
		}
		Kpoker.kpoker.closeTable();
		Kpoker.kpoker.gView[leaving].GetComponentInChildren<CommonUiPopup>().OnClickTwoButtonRight();
		Client.RunUntil(() => Kpoker.kpoker.channelList.Count == 1, "one table left");
		Client.RunUntil(() => { lock (State.Sync) return State.ZoneEntries[5001].Count == 1; }, "the entry ended");
		lock (State.Sync)
		{
			Assert.Equal(cash + back, State.Accounts["alice"].Cash);
			Assert.NotEqual(left, (int)State.ZoneEntries[5001][0]["entryIndex"]);
		}
	}

	// Fold now, tapped while another player acts (facing a bet before my turn), gives up the hand at once: the entry moves
	// to a new table. A turn that comes first is folded (to the next table) and the next one waited for.
	[Fact]
	public void FoldNowBeforeMyTurnMovesToANewTable()
	{
		Client.LogIn();
		LobbyTests.OpenBlitzBuyIn().OnClickedBuyInBtn();
		Client.RunUntil(() => Client.InScene("GameScene") && Kpoker.kpoker.gView[0] != null && TableTests.Model(0).tableNumber > 0, "the pool's table");
		Client.RunUntil(() =>
		{
			if (TableTests.Shown(Pad(0).gameButtons, Pad(0).BTN_ACTION_FOLD)) Pad(0).BTN_ACTION_FOLD.GetComponent<GameButton>().btnFrame.onClick.Invoke();
			return TableTests.Shown(Pad(0).preActionButtons, Pad(0).BTN_FOLD_NOW);
		}, "fold now", 60);
		int table = TableTests.Model(0).tableNumber;
		Assert.Equal(table, Seated(0).Table.TableNumber);
		Pad(0).BTN_FOLD_NOW.GetComponent<GameButton>().btnFrame.onClick.Invoke();
		Client.RunUntil(() => TableTests.Model(0).tableNumber != table, "the next table", 10);
		Assert.NotEqual(table, Seated(0).Table.TableNumber);
	}

	// A pool with fewer players than a table's seats deals short-handed (the server's players it has), each hand told so;
	// once it fills
	// (LessThanFullEnd) the entry moves to a full table, the short table's empty seats leaving with the others.
	[Fact]
	public void AShortPoolDealsShortHandedUntilItFills()
	{
		var pool = State.Tables.First(t => (int)t["gameNumber"] == 5001 && t["tableNumber"] == null);
		lock (State.Sync) pool["players"] = 2;
		Client.LogIn();
		LobbyTests.OpenBlitzBuyIn().OnClickedBuyInBtn();
		Client.RunUntil(() => Client.InScene("GameScene") && Kpoker.kpoker.gView[0] != null && TableTests.Model(0).handNumber > 0, "a hand at the short table");
		var (table, _) = Seated(0);
		lock (State.Sync) Assert.Equal(3, table.Seats.Count(x => x != null));
		Assert.Equal(3, TableTests.Seats(0).player.Count(p => p.gameObject.activeSelf)); // the empty seats hidden
		// Short-handed, a fold at my turn is a plain fold: the next hand at the same table.
		WaitMyTurn(0);
		int hand = TableTests.Model(0).handNumber;
		Pad(0).BTN_ACTION_FOLD.GetComponent<GameButton>().btnFrame.onClick.Invoke();
		Client.RunUntil(() => TableTests.Model(0).handNumber > hand || TableTests.Model(0).tableNumber != table.TableNumber, "the next hand", 40);
		Assert.Equal(table.TableNumber, TableTests.Model(0).tableNumber);
		lock (State.Sync) pool["players"] = 37;
		Client.RunUntil(() => TableTests.Model(0).tableNumber != table.TableNumber, "the next table", 40);
		var (next, _) = Seated(0);
		lock (State.Sync) Assert.Equal(6, next.Seats.Count(x => x != null));
		Client.RunUntil(() => TableTests.SeatsShowServer(next), "the full table's seats");
	}

	// The Blitz satellite (a Sit&Go of the Zone display group): its row in the Sit & Go list opens its tournament lobby,
	// where it is registered; started when full, the row opens its table with my entry (one channel, as the satellite).
	static void OpenSatelliteTable()
	{
		Client.LogIn();
		var list = Client.Lobby.tournamentGamesView;
		TournamentBodyRowController Row() => list.GetComponentsInChildren<TournamentBodyRowController>().FirstOrDefault(r => r.title.text == "Blitz Satellite $5");
		var running = typeof(TournamentGamesController).GetField("registeredBlitzSatelliteGames", BindingFlags.NonPublic | BindingFlags.Instance);
		for (int open = 0; open < 2; open++)
		{
			Client.Lobby.OnClickSngGames();
			Client.Lobby.OnClickTournamentCategory("All");
			Client.RunUntil(() => Row() != null && (open == 0 || ((List<JSONObject>)running.GetValue(list.GetComponent<TournamentGamesController>())).Count > 0), "the row");
			Row().OnClickRow();
			if (open > 0) break;
			TournamentLobbyTests.TapRegister(TournamentLobbyTests.Loaded(3003));
			Client.RunUntil(() => { lock (State.Sync) return Lobby.FindTournament(State, 3003).State == "Running"; }, "the satellite started");
		}
		Client.RunUntil(() => Client.InScene("GameScene") && Kpoker.kpoker.gView[0] != null && TableTests.Model(0).mySeat >= 0, "my seat at the satellite's table");
		Assert.True(Kpoker.kpoker.gView[0].GetComponent<tournamentModel>().isBlitzSatellite);
		Assert.Single(Kpoker.kpoker.channelList);
	}

	static CommonUiPopup Popup => Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();

	// A hand ended with the prize's chips wins the prize, which is taken: its ticket shown and on my account, my entry ended.
	[Fact]
	public void SatelliteRegisteredInTheLobbyItsPrizeWonAndTaken()
	{
		try
		{
			OpenSatelliteTable();
			var tour = Lobby.FindTournament(State, 3003);
			lock (State.Sync) // folded (as my turns time out), I end a hand with at least the prize's 6,000 chips
				State.CashTables.Values.Single(t => t.Tour == tour).Seats.Single(x => x?.AccountId == "alice").Chips = 7000;
			Client.RunUntil(() => Popup.isOpened && Popup.bodyText.text == "Congratulations! You won $5 Sit & Go seat.", "the prize won", 40);
			lock (State.Sync)
			{
				var ticket = State.Accounts["alice"].Tickets[^1];
				Assert.Equal(("$5 Sit & Go seat", 500L, false), (ticket.Name, ticket.Value, ticket.Used));
				Assert.Equal(new[] { 3001 }, ticket.Games);
				Assert.DoesNotContain(tour.Players, p => (string)p["account"] == "alice");
			}
			Assert.Single(Kpoker.kpoker.channelList);
			Assert.Empty(UnityEngine.Engine.Errors);
		}
		finally { TournamentLobbyTests.ResetServer(); }
	}

	// The pay button reserves the prize: my entry sits out after the hand; tapped again while sitting out, the price for
	// the chips I lack is asked at once and, confirmed, paid from my cash for the prize.
	[Fact]
	public void SatellitePrizeBoughtForThePriceAsked()
	{
		try
		{
			OpenSatelliteTable();
			var ftw = Pad(0).ftwLayer.GetComponent<FtwView>();
			ftw.OnClickPayButton();
			Client.RunUntil(() => TableTests.Model(0).sitState == 2, "sitting out after the hand", 40);
			ftw.OnClickPayButton();
			ftw.OnClickPayButton();
			Client.RunUntil(() => Popup.isOpened && Popup.mlKey == "GC-confirm-ftw", "the price asked");
			long price = Kpoker.kpoker.gView[0].GetComponent<tournamentModel>().ftwValue, cash;
			lock (State.Sync) cash = State.Accounts["alice"].Cash;
			Popup.OnClickTwoButtonRight();
			Client.RunUntil(() => Popup.isOpened && Popup.bodyText.text == "Congratulations! You won $5 Sit & Go seat.", "the prize bought");
			lock (State.Sync)
				Assert.Equal((cash - price, "$5 Sit & Go seat"), (State.Accounts["alice"].Cash, State.Accounts["alice"].Tickets[^1].Name));
			Assert.InRange(price, 10, 500);
		}
		finally { TournamentLobbyTests.ResetServer(); }
	}
}
