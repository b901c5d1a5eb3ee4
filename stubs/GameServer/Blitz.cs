// Stand-in for the game server's Blitz pools (the real server is not here): each entry of a pool (games/zone-cash,
// Lobby.JoinZone) plays at a table of the pool: a CashTable of its own with the pool's blinds and bounds, the server's
// players in the other seats and the entry's stack, on the channel of its Enter. GiveUpPlayNow (the fast fold) takes
// the entry out of its hand at once and seats it at a new table of the pool on the same channel (a new TableState);
// Leave pays its stack back to the account and ends the entry. A pool with fewer players than a table's seats deals
// short-handed (features.lessThanFullStarted, LessThanFullStarted, each HandStart's lessThanFullStarted) until it
// fills: LessThanFullEnd, then a full table.
// A Blitz satellite (a Sit&Go of the Zone display group, registered and started as the other Sit&Gos) names its prize in
// its details (zonePrizeChip, zonePrizeItem: a ticket): an entry that ends a hand with the prize's chips wins it
// (ZonePrize); BuyPrize pays the rest in cash at the ticket's price per chip and takes it (BuyPrizeResult); before
// the first hand (features.unregistrationAllowed) ZoneUnregister refunds the entry (ZoneUnregisterResult). Each ends
// the entry, whose seat empties.
using System.Text.Json.Nodes;

namespace GameServer;

public partial class CashTable
{
	/// <summary>The Blitz pool (its tables element) that this table belongs to, or null.</summary>
	public JsonObject Pool;
	/// <summary>Dealt with fewer players than seats: the pool had too few when the table was made.</summary>
	bool lessThanFull;

	/// <summary>A new table of the pool (the next table number) with the entry seated on its stack; the server's players
	/// fill the other seats as far as the pool has players.</summary>
	internal static CashTable SeatAtNewTable(ServerState s, JsonObject pool, Account acc, JsonObject entry, long chips)
	{
		int g = (int)pool["gameNumber"], seats = (int)pool["seats"];
		int players = Math.Min(seats, Lobby.ZonePlayers(s, pool));
		var data = pool.DeepClone().AsObject();
		data.Remove("players");
		data["tableNumber"] = s.CashTables.Values.Where(t => t.Pool == pool).Select(t => t.TableNumber).DefaultIfEmpty(0).Max() + 1;
		data["sitters"] = players - 1;
		var table = new CashTable(s, data) { Pool = pool, lessThanFull = players < seats };
		s.CashTables[$"{g}-{table.TableNumber}"] = table;
		int no = Array.FindIndex(table.Seats, x => x == null);
		table.Seats[no] = new TableSeat
		{
			No = no, AccountId = acc.Id, Id = acc.ExternalId, Name = acc.Nickname ?? acc.Name, Avatar = acc.Avatar, Chips = chips, SitIn = true, Entry = entry
		};
		table.Data["sitters"] = table.Seats.Count(y => y != null);
		if (table.lessThanFull) _ = table.AwaitFullPool(table.Seats[no]);
		return table;
	}

	/// <summary>Follows the table on the channel: the notice of the move (if any), its TableState (short-handed: with
	/// lessThanFullStarted, then LessThanFullStarted), in this order through the table's outbox.</summary>
	internal void OpenBlitz(Connection conn, string accountId, int channel, string notice = null)
	{
		var w = new TableWatcher { Conn = conn, Channel = channel, AccountId = accountId };
		Watchers.Add(w);
		if (notice != null) Send(w, notice, new JsonObject());
		var state = TableState(w);
		if (lessThanFull) state["features"]["lessThanFullStarted"] = true;
		Send(w, "TableState", state);
		if (lessThanFull) Send(w, "LessThanFullStarted", new JsonObject());
	}

	/// <summary>The entry leaves this table: out of its hand (folded) at once, its seat emptied, the table closed.</summary>
	void TakeOut(TableWatcher w, TableSeat x)
	{
		Watchers.Remove(w);
		FoldOut(x);
		Empty(x);
		finished = true;
	}

	/// <summary>Out of its hand (folded) at once.</summary>
	void FoldOut(TableSeat x)
	{
		if (hand.Contains(x) && !x.Folded)
		{
			if (turn == x.No && pending != null) pending.TrySetResult(new JsonObject { ["action"] = new JsonObject { ["flag"] = "Fold" } });
			else Fold(x);
		}
	}

	/// <summary>The fast fold: the entry moves, with its stack, to a new table of the pool on the same channel.</summary>
	void MoveToNewTable(TableWatcher w, TableSeat x, string notice = null)
	{
		TakeOut(w, x);
		var acc = s.FindAccount(x.AccountId);
		SeatAtNewTable(s, Pool, acc, x.Entry, x.Chips).OpenBlitz(w.Conn, acc.Id, w.Channel, notice);
	}

	/// <summary>A short-handed table: once the pool has a table's players, LessThanFullEnd (the client looks for its
	/// next table), and the entry moves to a full table when out of a hand.</summary>
	async Task AwaitFullPool(TableSeat x)
	{
		while (true)
		{
			await Task.Delay(500);
			lock (s.Sync)
			{
				if (finished || Seats[x.No] != x) return;
				var w = Watchers.FirstOrDefault(v => v.AccountId == x.AccountId);
				if (w == null || Lobby.ZonePlayers(s, Pool) < Seats.Length || (hand.Contains(x) && !x.Folded)) continue;
				MoveToNewTable(w, x, "LessThanFullEnd");
				return;
			}
		}
	}
}

/// <summary>The Blitz packets: Enter for a pool's entry; GiveUpPlayNow and Leave on a pool table's channel.</summary>
public static class Blitz
{
	/// <summary>False when the packet is not a Blitz one (the tables or the lobby handle it).</summary>
	public static bool Handle(ServerState s, Connection conn, Account acc, string type, int? channel, JsonObject payload, List<(string Type, JsonNode Payload)> replies)
	{
		if (type == "Enter" && FindPool(s, Lobby.Number(payload["gameNumber"])) is JsonObject pool)
		{
			Enter(s, conn, acc, pool, Lobby.Number(payload["entryIndex"]), replies);
			return true;
		}
		if (channel != null && (type == "BuyPrize" || type == "ZoneUnregister")
			&& s.CashTables.Values.FirstOrDefault(t => t.Satellite && t.Watchers.Any(x => x.Conn == conn && x.Channel == channel)) is CashTable satellite)
		{
			satellite.SatellitePacket(satellite.Watchers.First(x => x.Conn == conn && x.Channel == channel), acc, type);
			return true;
		}
		if (channel == null || (type != "GiveUpPlayNow" && type != "Leave")) return false;
		foreach (var table in s.CashTables.Values.Where(t => t.Pool != null))
		{
			var w = table.Watchers.FirstOrDefault(x => x.Conn == conn && x.Channel == channel);
			if (w == null) continue;
			table.BlitzPacket(w, acc, type, payload);
			return true;
		}
		return false;
	}

	static JsonObject FindPool(ServerState s, int? gameNumber) =>
		s.Tables.FirstOrDefault(t => t["tableNumber"] == null && (int)t["gameNumber"] == gameNumber);

	/// <summary>The entry's table (a new one on its buy-in the first time), followed on a new channel.</summary>
	static void Enter(ServerState s, Connection conn, Account acc, JsonObject pool, int? entryIndex, List<(string Type, JsonNode Payload)> replies)
	{
		var entry = s.ZoneEntries.GetValueOrDefault((int)pool["gameNumber"])?.FirstOrDefault(e => (string)e["account"] == acc.Id && (int)e["entryIndex"] == entryIndex);
		if (entry == null)
		{
			replies.Add(("EnterFailure", new JsonObject { ["gameNumber"] = pool["gameNumber"].DeepClone(), ["failure"] = "605 No such entry" }));
			return;
		}
		var table = s.CashTables.Values.FirstOrDefault(t => t.Pool == pool && t.Seats.Any(x => x?.Entry == entry)) ?? CashTable.SeatAtNewTable(s, pool, acc, entry, Lobby.Long(entry["amount"]));
		table.OpenBlitz(conn, acc.Id, s.NextChannel++);
		TableExtras.Entered(table, table.Watchers.Last(), acc);
	}
}

public partial class CashTable
{
	/// <summary>GiveUpPlayNow: the fast fold to a new table; Leave: the stack back to the balance, the entry ended.</summary>
	public void BlitzPacket(TableWatcher w, Account acc, string type, JsonObject payload)
	{
		var x = SeatOf(acc.Id);
		if (x == null) return;
		if (type == "GiveUpPlayNow")
		{
			MoveToNewTable(w, x);
			return;
		}
		TakeOut(w, x);
		Credit(x, x.Chips);
		s.ZoneEntries[GameNumber].Remove(x.Entry);
	}
}

public partial class CashTable
{
	/// <summary>A Blitz satellite's table: a Sit&amp;Go of the Zone display group.</summary>
	internal bool Satellite => (string)Tour?.Game["playType"] == "SitGo" && Tour.Game["displayGroup"] is JsonArray g && g.Any(x => (string)x == "Zone");

	long PrizeChips => Lobby.Long(Tour.Details["zonePrizeChip"]);

	/// <summary>TableState: a satellite's entries may unregister before its first hand.</summary>
	void SatelliteFeatures(JsonObject state)
	{
		if (Satellite && HandNumber == 0) state["features"]["unregistrationAllowed"] = true;
	}

	/// <summary>After a satellite's hand: an entry with the prize's chips wins it (ZonePrize); one that asked to sit
	/// out (as a reserved buy of the prize asks) sits out.</summary>
	void SatelliteHand()
	{
		if (!Satellite) return;
		foreach (var x in Seats.Where(x => x != null && !x.Bot).ToList())
		{
			if (x.Chips >= PrizeChips)
			{
				var prizes = new JsonArray(Tour.Details["zonePrizeItem"].DeepClone());
				foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId)) Send(w, "ZonePrize", new JsonObject { ["prizes"] = prizes.DeepClone() });
				TakePrize(x);
			}
			else if (x.SitOutNext) SitOut(x);
		}
	}

	/// <summary>The prize's ticket to the entry's account; the entry ends.</summary>
	void TakePrize(TableSeat x)
	{
		var item = Tour.Details["zonePrizeItem"]["value"];
		var ticket = new Ticket
		{
			Serial = (s.Accounts.Values.SelectMany(a => a.Tickets).Select(t => long.Parse(t.Serial)).DefaultIfEmpty(1000000).Max() + 1).ToString(),
			Name = (string)item["name"]["text"], Value = Lobby.Long(item["buyIn"]) + Lobby.Long(item["buyInFee"]), GrantedTime = ServerState.Time(DateTime.UtcNow)
		};
		if (item["gameNumber"] != null) (ticket.Constraint, ticket.Games) = ("Bounded", new List<int> { (int)item["gameNumber"] });
		AccountOf(x).Tickets.Add(ticket);
		EndEntry(x);
	}

	void EndEntry(TableSeat x)
	{
		FoldOut(x);
		Empty(x);
		Tour.Players.Remove(x.Entry);
	}

	/// <summary>The cash for the chips the entry lacks, at the ticket's price per prize chip: at least 10, rounded up
	/// to 5 (as the client shows it).</summary>
	long PrizePrice(long chips)
	{
		var item = Tour.Details["zonePrizeItem"]["value"];
		long price = Math.Max(10, (long)Math.Floor((PrizeChips - chips) * (double)(Lobby.Long(item["buyIn"]) + Lobby.Long(item["buyInFee"])) / PrizeChips));
		return price % 5 == 0 ? price : price + 5 - price % 5;
	}

	/// <summary>BuyPrize: the price paid in cash, the prize taken; ZoneUnregister (before the first hand): the entry's
	/// payment back.</summary>
	internal void SatellitePacket(TableWatcher w, Account acc, string type)
	{
		var x = SeatOf(acc.Id);
		if (x == null) return;
		if (type == "ZoneUnregister")
		{
			if (HandNumber > 0)
			{
				Send(w, "ZoneUnregisterResult", new JsonObject { ["failure"] = "610 Unregistration is over" });
				return;
			}
			EndEntry(x);
			var result = new JsonObject();
			if (Lobby.Refund(acc, Real, new List<JsonObject> { x.Entry }) is JsonObject currency) result["currency"] = currency;
			Send(w, "ZoneUnregisterResult", result);
			return;
		}
		long price = PrizePrice(x.Chips);
		if (acc.Cash < price)
		{
			Send(w, "BuyPrizeResult", new JsonObject { ["failure"] = "602 Not enough cash" });
			return;
		}
		acc.Cash -= price;
		acc.Debits.Add((DateTime.UtcNow, price));
		TakePrize(x);
		Send(w, "BuyPrizeResult", new JsonObject());
	}
}
