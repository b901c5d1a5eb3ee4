// Stand-in for the game server's cash-table events (the real server is not here): the all-in equities (HandEquities,
// the players' cards opened), the account's session statistics at the table (CashStatistic), the sit-out time bank
// (KickOutReserved, the seat given up when it runs out), the seats kept for the wait list (JoiningRestriction), a hand
// aborted when every other player has left before the flop (HandAbort), the keep-alive question to an idle seat
// (RequestAlive / Alive), a table restored after a fault in its hand (TableRecovering, then the TableState) and the
// bomb pots of a table of the data with them (BombPotInfo, BombPotPromotionStart, BombPotHandStart).
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>An account's session at a table: what CashStatistic carries.</summary>
public class CashStats
{
	public long Hands, PotsWon, WinLoss, Flops, BuyIn;
}

public partial class CashTable
{
	/// <summary>Seconds a seated player may sit out before the seat is given up (the data's sitOutTime, else five
	/// minutes).</summary>
	int SitOutTime => (int?)Data["sitOutTime"] ?? 300;

	/// <summary>The statistics of each account that sat here, by account.</summary>
	public readonly Dictionary<string, CashStats> Stats = new();
	/// <summary>The keep-alive questions open (their timestamps) and the time of each account's last answer.</summary>
	readonly Dictionary<string, string> aliveAsked = new();
	public readonly Dictionary<string, DateTime> AliveAt = new();
	readonly Dictionary<TableSeat, DateTime> sitOutUntil = new();
	readonly HashSet<int> equitiesSent = new();
	readonly HashSet<TableSeat> sawFlop = new();
	int eventsHand;
	/// <summary>The free seats are kept for the wait list (JoiningRestriction OpenToOnlyWaitingPlayers sent).</summary>
	bool waitersOnly;

	/// <summary>A table of the data with bomb pots: bombPotCountPerHour hands an hour, every seat posting
	/// bombPotMultiplier big blinds.</summary>
	int BombPotMultiplier => (int?)Data["bombPotMultiplier"] ?? 0;
	int BombPotsPerHour => (int?)Data["bombPotCountPerHour"] ?? 0;
	/// <summary>This hand is a bomb pot: the antes are the multiplied big blind, no blinds, the betting starts at the flop.</summary>
	bool bombPot;
	DateTime nextBombPot;
	int promotionHour = -1;
	long BombPotAnte => bombPot ? BigBlind * BombPotMultiplier : 0;

	/// <summary>At a hand's start on a bomb-pot table: the promotion announced at the first hand of each hour
	/// (BombPotPromotionStart, the hour in UTC); the first hand and then one every hour / bombPotCountPerHour (at the table's
	/// pace) is a bomb pot (BombPotHandStart with the dealer's seat).</summary>
	void BombPotHand()
	{
		bombPot = false;
		if (Tour != null || BombPotMultiplier <= 0 || BombPotsPerHour <= 0) return;
		var now = DateTime.UtcNow;
		if (promotionHour != now.Hour)
		{
			promotionHour = now.Hour;
			All("BombPotPromotionStart", new JsonObject { ["promotionHour"] = now.Hour, ["countPerHour"] = BombPotsPerHour, ["multiplier"] = BombPotMultiplier });
		}
		if (now < nextBombPot) return;
		bombPot = true;
		nextBombPot = now.AddSeconds(3600.0 / BombPotsPerHour * Pace / 100);
		All("BombPotHandStart", new JsonObject { ["dealerSeat"] = dealer });
	}

	/// <summary>The events' packets from a table channel (Alive); false for the others.</summary>
	bool HandleEvent(TableWatcher w, TableSeat mine, string type, JsonObject payload)
	{
		if (type == "RequestBombPotInfo")
		{
			Send(w, "BombPotInfo", BombPotMultiplier > 0 ? new JsonObject { ["countPerHour"] = BombPotsPerHour, ["multiplier"] = BombPotMultiplier }
				: new JsonObject { ["failure"] = "605" }); // a code alone: the client's failure handler parses it
			return true;
		}
		if (type != "Alive") return false;
		if (w.AccountId != null && aliveAsked.TryGetValue(w.AccountId, out var asked) && asked == Lobby.Text(payload["timestamp"]))
		{
			aliveAsked.Remove(w.AccountId);
			AliveAt[w.AccountId] = DateTime.UtcNow;
		}
		return true;
	}

	CashStats Stat(TableSeat x) => Stats.TryGetValue(x.AccountId, out var st) ? st : Stats[x.AccountId] = new CashStats();

	/// <summary>A buy-in or top-up at the table counts in the session's total.</summary>
	void Bought(TableSeat x, long amount) => Stat(x).BuyIn += amount;

	/// <summary>Each street dealt (and the all-in before it): the players who see the flop are counted; when every
	/// player left in the hand is all in, the cards are opened (CardHand) and each hand's chance to win with this board
	/// (HandEvaluator.Equities) goes to the table once per board-card count (HandEquities, "wins / draws" by seat).</summary>
	void Dealt()
	{
		if (eventsHand != HandNumber)
		{
			eventsHand = HandNumber;
			equitiesSent.Clear();
			sawFlop.Clear();
		}
		var live = Live();
		if (board.Count >= 3 && sawFlop.Count == 0) sawFlop.UnionWith(live);
		if (Tour != null || live.Count < 2 || live.Count(x => !x.AllIn) > 1 || !equitiesSent.Add(board.Count)) return;
		if (equitiesSent.Count == 1)
			foreach (var x in live) All("CardHand", new JsonObject { ["seat"] = x.No, ["holeCards"] = Cards(x.Hole) });
		var shares = HandEvaluator.Equities(live.Select(x => x.Hole).ToList(), board, Omaha);
		var equities = new JsonObject();
		for (int i = 0; i < live.Count; i++) equities[live[i].No.ToString()] = $"{Math.Round(shares[i] * 1000)} / 1000";
		All("HandEquities", new JsonObject { ["boardCardCount"] = board.Count, ["equities"] = equities });
	}

	/// <summary>After the hand's result: each seated account's statistics at this table (CashStatistic) to its channels.</summary>
	void Statistics(Dictionary<TableSeat, long> won)
	{
		foreach (var x in hand.Where(x => !x.Bot))
		{
			var st = Stat(x);
			st.Hands++;
			if (won.ContainsKey(x)) st.PotsWon++;
			if (sawFlop.Contains(x) && eventsHand == HandNumber) st.Flops++;
			st.WinLoss += x.Chips - x.StartChips;
			foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId))
				Send(w, "CashStatistic", new JsonObject
				{
					["handPlayCount"] = st.Hands, ["potsWonCount"] = st.PotsWon, ["winNloss"] = st.WinLoss, ["sawFlopCount"] = st.Flops, ["totalBuyin"] = st.BuyIn
				});
		}
	}

	/// <summary>Every player's chips in the hand go back (to the stack, or to the account of one who has left): the
	/// seats still here with their stacks, as HandAbort's uncalledChips.</summary>
	JsonArray Refund()
	{
		var back = new JsonArray();
		foreach (var x in hand)
		{
			if (Seats[x.No] == x) x.Chips += x.Committed;
			else if (!x.Bot) Credit(x, x.Committed);
			x.Bet = x.Committed = 0;
			if (Seats[x.No] == x) back.Add(new JsonObject { ["seat"] = x.No, ["betChip"] = 0, ["playerChip"] = x.Chips });
		}
		pots.Clear();
		return back;
	}

	/// <summary>Before the flop, when fewer than two of the hand's players are still seated (the others left), the hand
	/// cannot be finished: it is aborted and the chips put in go back (HandAbort). False when the hand goes on.</summary>
	bool Abort()
	{
		if (Tour != null || hand.Count(x => Seats[x.No] == x) >= 2) return false;
		All("HandAbort", new JsonObject { ["uncalledChips"] = Refund(), ["timestamp"] = Stamp() });
		return true;
	}

	/// <summary>A fault in the hand: the table is restored (the chips put in back, the hand's cards cleared), the table
	/// told it is recovering (TableRecovering) and, a moment later, given its state again (TableState).</summary>
	void Recover()
	{
		lock (s.Sync)
		{
			Refund();
			foreach (var x in hand) x.Hole = new List<string>();
			All("TableRecovering", new JsonObject());
		}
		_ = Task.Run(async () =>
		{
			await Pause(1000);
			lock (s.Sync)
				foreach (var w in Watchers) Send(w, "TableState", TableState(w));
		});
	}

	/// <summary>A seated account sits out: its sit-out time starts running (KickOutReserved with the seat and the
	/// seconds to the table; the player's popup brings the player back).</summary>
	void SitOutTimer(TableSeat x)
	{
		if (Tour != null || x.Bot) return;
		sitOutUntil[x] = DateTime.UtcNow.AddSeconds(SitOutTime);
		All("KickOutReserved", new JsonObject { ["seat"] = x.No, ["timeout"] = SitOutTime });
	}

	/// <summary>A seat whose player is still sitting out when the sit-out time has run gives up the seat.</summary>
	void SitOutLapse()
	{
		foreach (var (x, until) in sitOutUntil.ToList())
		{
			if (Seats[x.No] != x || x.SitIn) sitOutUntil.Remove(x);
			else if (until < DateTime.UtcNow && !hand.Contains(x))
			{
				sitOutUntil.Remove(x);
				Leave(x);
			}
		}
	}

	/// <summary>Between hands: each seated account sitting out is asked whether its client is there (RequestAlive);
	/// while the wait list has players and a seat is free, the watchers not on the list see the free seats kept for
	/// them (JoiningRestriction OpenToOnlyWaitingPlayers after each hand, and its end when that is over).</summary>
	void AfterHand()
	{
		foreach (var x in Seats.Where(x => x != null && !x.Bot && !x.SitIn && !x.Reserved))
		{
			aliveAsked[x.AccountId] = Stamp().ToString();
			foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId))
				Send(w, "RequestAlive", new JsonObject { ["timestamp"] = aliveAsked[x.AccountId] });
		}
		// Told again after each hand while the seats are kept (the client marks only the seats it holds empty by then).
		bool kept = WaitList.Count > 0 && Seats.Any(x => x == null);
		if (!kept && !waitersOnly) return;
		waitersOnly = kept;
		foreach (var w in Watchers.Where(w => w.AccountId == null || !WaitList.Contains(w.AccountId) && SeatOf(w.AccountId) == null))
			Send(w, "JoiningRestriction", kept ? new JsonObject { ["state"] = "OpenToOnlyWaitingPlayers" } : new JsonObject());
	}
}
