// Stand-in for the game server's tables (the real server is not here): one CashTable per tables/cash element, with
// seats for the accounts and for the server's own simple players (seated from the element's "sitters"), real hands
// (shuffled deck, blinds, four betting rounds, side pots, showdown with HandEvaluator, run it twice and play it safe at
// an all-in) and the packets of the table channel that the client's GamesApi* handlers read. Each Enter or Watch opens a
// new server channel (100 and up).
// A Sit & Go, jackpot or scheduled tournament runs on the same table with its entries' chips: levels, antes, breaks,
// eliminations with their ranks and prizes, the offer to play a similar game again, and the end of the game.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace GameServer;

public class TableSeat
{
	public int No;
	/// <summary>The seated account, or null for one of the server's own players.</summary>
	public string AccountId;
	public string Id, Name, Avatar = "1";
	public long Chips, Bet, Committed, PendingTopUp, StartChips;
	/// <summary>A mystery bounty game's prize on the seat, drawn when it is seated (the client shows it at the knock-out).</summary>
	public long Bounty;
	public bool SitIn, Reserved, InHand, Folded, AllIn, Acted, SitOutNext;
	public int TimeBank = 30, Rebuys;
	/// <summary>A busted tournament player offered a rebuy, until the answer or the time-out.</summary>
	public bool OnRebuy;
	/// <summary>A tournament player offered the add-on, until the answer or the time-out.</summary>
	public bool OnAddon;
	/// <summary>The seat's answer to a jackpot deal: null while open.</summary>
	public bool? Deal;
	public List<string> Hole = new();
	/// <summary>The tournament entry the seat plays ({name, chips, account, entryIndex, rank}).</summary>
	public JsonObject Entry;
	public DateTime ReservedUntil;
	public bool Bot => AccountId == null;
}

/// <summary>One channel on which a socket follows a table.</summary>
public class TableWatcher
{
	public Connection Conn;
	public int Channel;
	public string AccountId;
}

public partial class CashTable
{
	static readonly string[] botNames = { "Rex", "Mia", "Ozzy", "Lena", "Kai", "Nora", "Ivo", "Tess", "Ugo", "Vera" };
	public const int TurnTimeout = 15, BuyInTimeout = 30;

	readonly ServerState s;
	public readonly JsonObject Data;
	public readonly TableSeat[] Seats;
	public readonly List<TableWatcher> Watchers = new();
	/// <summary>Accounts waiting for a seat, first come first served.</summary>
	public readonly List<string> WaitList = new();
	/// <summary>The table's pauses (dealing, the server's players thinking, between hands) in percent of the normal.</summary>
	public int Pace = 100;
	public int HandNumber;
	/// <summary>The tournament played at this table, or null for a cash table.</summary>
	public readonly Tournament Tour;
	public int Level;
	DateTime levelStart, started, entranceUntil;
	int breaksTaken;
	bool finished, dealOpen;
	/// <summary>Hand-for-hand play at the money bubble, from HandForHandReady until the bubble bursts.</summary>
	bool handForHand;
	DateTime dealUntil;
	readonly Channel<(Connection, string)> outbox = Channel.CreateUnbounded<(Connection, string)>();
	List<TableSeat> hand = new();
	List<string> deck = new(), board = new();
	/// <summary>The board's second run when the hand runs it twice, else null.</summary>
	List<string> board2;
	/// <summary>The players who took the play-it-safe offer: paid at once, their showdown shares go to the house.</summary>
	readonly HashSet<TableSeat> safe = new();
	/// <summary>The questions of an all-in (run it twice, play it safe) to the players, with their answers (null while open).</summary>
	readonly Dictionary<TableSeat, JsonObject> asked = new();
	List<long> pots = new();
	int dealer = -1, turn = -1, raiseCount;
	long currentBet, minRaise;
	string round = "NoRound";
	long stamp;
	string requestStamp;
	TaskCompletionSource<JsonObject> pending;
	HashSet<string> awaitingReady = new();
	string invited;
	readonly JsonObject latestActions = new();
	/// <summary>Players offered to show the cards of the hand just ended (not shown at a showdown).</summary>
	readonly HashSet<TableSeat> showOffers = new();

	public int GameNumber => (int)Data["gameNumber"];
	public int TableNumber => (int)Data["tableNumber"];
	long SmallBlind => (long)Data["smallBlind"];
	long BigBlind => (long)Data["bigBlind"];
	long Min => (long)Data["buyInMethods"]["min"];
	long Max => (long)Data["buyInMethods"]["max"];
	long Default => (long)Data["buyInMethods"]["default"];
	bool Real => (string)Data["buyInToPayout"] == "RealToReal";
	long Ante => Tour == null ? BombPotAnte + Lobby.Long(Data["ante"]) : Lobby.Long(Tour.Levels[Level]["ante"]);
	bool RandomBounty => Tour?.Game["displayGroup"] is JsonArray g && g.Any(x => (string)x == "RandomBounty");
	string Limit => (string)Data["betLimitType"];
	bool Omaha => ((string)Data["gameType"]).Contains("Omaha");
	int HoleCount => ((string)Data["gameType"]).StartsWith("5Card") ? 5 : Omaha ? 4 : Stud ? 3 : 2;

	public CashTable(ServerState s, JsonObject data)
	{
		this.s = s;
		Data = data;
		Seats = new TableSeat[(int)data["seats"]];
		int bots = Math.Min((int?)data["sitters"] ?? 0, Seats.Length);
		var free = Enumerable.Range(0, Seats.Length).OrderBy(_ => RandomNumberGenerator.GetInt32(1000)).Take(bots).OrderBy(i => i).ToList();
		for (int i = 0; i < free.Count; i++)
		{
			string name = botNames[(i + TableNumber + GameNumber) % botNames.Length];
			Seats[free[i]] = new TableSeat { No = free[i], Id = "bot-" + name.ToLowerInvariant(), Name = name, Avatar = ((i % 9) + 1).ToString(), Chips = Default, SitIn = true };
		}
		_ = Pump();
		_ = Run();
	}

	/// <summary>A tournament's table: its entries still in (the account's own among them), seated in order.</summary>
	public CashTable(ServerState s, Tournament t, string accountId)
	{
		this.s = s;
		Tour = t;
		Data = new JsonObject
		{
			["gameNumber"] = t.GameNumber, ["tableNumber"] = 1, ["seats"] = (int?)t.Game["seats"] ?? 9, ["gameType"] = t.Game["gameType"]?.DeepClone(),
			["betLimitType"] = t.Game["betLimitType"]?.DeepClone(), ["buyInToPayout"] = t.Game["buyInToPayout"]?.DeepClone(),
			["buyInMethods"] = new JsonObject { ["min"] = 0, ["max"] = 0, ["default"] = 0 }
		};
		Seats = new TableSeat[(int)Data["seats"]];
		var live = t.Players.Where(p => p["rank"] == null).ToList();
		var mine = live.FirstOrDefault(p => accountId != null && (string)p["account"] == accountId);
		var at = live.Where(p => p != mine).Take(Seats.Length - (mine == null ? 0 : 1)).Append(mine).Where(p => p != null).ToList();
		at = live.Where(at.Contains).ToList();
		for (int i = 0; i < at.Count; i++) Seat(i, at[i]);
		started = levelStart = DateTime.UtcNow;
		// A mystery bounty game opens with its intro: no hand for fifteen seconds (EntranceWaiting; the client plays the full
		// intro at 11 to 20 seconds, the short one below).
		entranceUntil = RandomBounty ? started.AddSeconds(15.0 * Pace / 100) : started;
		SetLevel(0);
		_ = Pump();
		_ = Run();
	}

	/// <summary>A mystery bounty game's prize for a seat, drawn from the details' randomBountyDistribution (0 in other games).</summary>
	long DrawBounty()
	{
		if (!RandomBounty || !(Tour.Details["randomBountyDistribution"] is JsonArray draw) || draw.Count == 0) return 0;
		var tickets = draw.SelectMany(d => Enumerable.Repeat(Lobby.Long(d["bounty"]), Math.Max(1, (int?)d["count"] ?? 1))).ToList();
		return tickets[RandomNumberGenerator.GetInt32(tickets.Count)];
	}

	/// <summary>Seats a tournament entry.</summary>
	TableSeat Seat(int no, JsonObject entry)
	{
		var acc = s.FindAccount((string)entry["account"]);
		string name = (string)entry["name"];
		return Seats[no] = new TableSeat
		{
			No = no, AccountId = acc?.Id, Id = acc?.ExternalId ?? "bot-" + name.ToLowerInvariant(), Name = acc?.Nickname ?? name, Avatar = acc?.Avatar ?? ((no % 9) + 1).ToString(),
			Chips = Lobby.Long(entry["chips"]), SitIn = true, Entry = entry, Bounty = DrawBounty()
		};
	}

	JsonObject LevelView(int i) => new()
	{
		["level"] = Tour.Levels[i]["ordinal"]?.DeepClone() ?? i + 1, ["smallBlind"] = Lobby.Long(Tour.Levels[i]["smallBlind"]), ["bigBlind"] = Lobby.Long(Tour.Levels[i]["bigBlind"]),
		["ante"] = Lobby.Long(Tour.Levels[i]["ante"])
	};

	void SetLevel(int i)
	{
		Level = i;
		levelStart = DateTime.UtcNow;
		Data["smallBlind"] = Lobby.Long(Tour.Levels[i]["smallBlind"]);
		Data["bigBlind"] = Lobby.Long(Tour.Levels[i]["bigBlind"]);
	}

	/// <summary>Seconds of a tournament's minutes at the table's pace.</summary>
	double Minutes(JsonNode minutes) => Lobby.Long(minutes) * 60 * Pace / 100.0;

	int LevelLeft() => (int)Math.Max(0, Minutes(Tour.Levels[Level]["interval"]) - (DateTime.UtcNow - levelStart).TotalSeconds);

	JsonObject NextLevel()
	{
		if (Level + 1 >= Tour.Levels.Count) return null;
		var n = LevelView(Level + 1);
		n["remainedTime"] = LevelLeft();
		n["nextLevel"] = n["level"].DeepClone();
		return n;
	}

	async Task Pump()
	{
		await foreach (var (conn, text) in outbox.Reader.ReadAllAsync())
			await conn.SendAsync(text);
	}

	long Stamp() => stamp = Math.Max(stamp + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());

	public void Send(TableWatcher w, string type, JsonNode payload) => outbox.Writer.TryWrite((w.Conn, ServerState.Packet(type, payload, w.Channel)));

	void All(string type, Func<TableWatcher, JsonNode> payload)
	{
		foreach (var w in Watchers) Send(w, type, payload(w));
	}

	void All(string type, JsonObject payload) => All(type, _ => payload.DeepClone());

	TableSeat SeatOf(string accountId) => Seats.FirstOrDefault(x => x != null && x.AccountId == accountId);

	Account AccountOf(TableSeat seat) => s.FindAccount(seat.AccountId);

	void Credit(TableSeat seat, long amount)
	{
		var acc = AccountOf(seat);
		if (Real) acc.Cash += amount;
		else acc.PlayMoney += amount;
	}

	List<TableSeat> Active() => Seats.Where(x => x != null && (x.SitIn || Tour != null) && !x.Reserved && x.Chips > 0).ToList();

	JsonObject SeatView(TableSeat x)
	{
		var v = new JsonObject
		{
			["seat"] = x.No, ["id"] = x.Id, ["name"] = x.Name, ["avatar"] = x.Avatar, ["chip"] = x.Reserved ? 0 : x.Chips,
			["sitIn"] = x.SitIn, ["reserved"] = x.Reserved
		};
		if (RandomBounty) v["bounty"] = x.Bounty;
		return v;
	}

	void SendSeat(TableSeat x)
	{
		Data["sitters"] = Seats.Count(y => y != null);
		All("Seat", SeatView(x));
	}

	void Empty(TableSeat x, string reason = null)
	{
		Seats[x.No] = null;
		Data["sitters"] = Seats.Count(y => y != null);
		var p = new JsonObject { ["seat"] = x.No };
		if (reason != null) p["reason"] = reason;
		All("EmptySeat", p);
	}

	// ---- Channels ----

	/// <summary>Enter or Watch: a new channel for the socket, answered with TableState.</summary>
	public void Open(Connection conn, string accountId, int channel)
	{
		Watchers.RemoveAll(w => w.Conn == conn);
		var w = new TableWatcher { Conn = conn, Channel = channel, AccountId = accountId };
		Watchers.Add(w);
		Send(w, "TableState", TableState(w));
		if (dealOpen && accountId != null && SeatOf(accountId)?.Deal == null)
			Send(w, "RequestDealMakingConfirmation", new JsonObject { ["timeout"] = DealLeft(), ["timestamp"] = Stamp() });
	}

	JsonObject TableState(TableWatcher w)
	{
		var mine = w.AccountId == null ? null : SeatOf(w.AccountId);
		var play = new JsonObject
		{
			["round"] = round, ["dealerSeat"] = dealer, ["elapsedTimeOnTurn"] = 0,
			["pots"] = new JsonArray(pots.Select(p => (JsonNode)p).ToArray()),
			["boardCards"] = Cards(board),
			["betChips"] = new JsonArray(Seats.Select(x => (JsonNode)(x?.InHand == true ? x.Bet : 0)).ToArray()),
			["latestActions"] = latestActions.DeepClone()
		};
		if (hand.Count > 0)
			play["holeCards"] = new JsonArray(hand.Where(x => !x.Folded && x.Hole.Count > 0).Select(x => (JsonNode)HoleView(x, mine)).ToArray());
		if (turn >= 0) play["turnSeat"] = new JsonObject { ["seats"] = new JsonArray(turn), ["timeout"] = TurnTimeout };
		var level = Tour != null ? LevelView(Level) : new JsonObject { ["smallBlind"] = SmallBlind, ["bigBlind"] = BigBlind, ["ante"] = Ante };
		if (Data["minStakes"] != null) level["minStakes"] = Data["minStakes"].DeepClone();
		if (Data["maxStakes"] != null) level["maxStakes"] = Data["maxStakes"].DeepClone();
		var t = new JsonObject
		{
			["gameNumber"] = GameNumber, ["tableNumber"] = TableNumber, ["maxSeatCount"] = Seats.Length, ["handNumber"] = HandNumber,
			["isParticipant"] = mine != null && hand.Contains(mine) && !mine.Folded,
			["play"] = play,
			["sitters"] = new JsonArray(Seats.Where(x => x != null).Select(x => (JsonNode)SeatView(x)).ToArray()),
			["features"] = Features(), ["states"] = new JsonObject(), ["level"] = level, ["timestamp"] = Stamp()
		};
		if (mine != null) t["mySeat"] = mine.No;
		if (Tour != null && NextLevel() is JsonObject next)
		{
			t["nextLevel"] = next;
			t["states"]["LevelUpReady"] = LevelLeft();
		}
		// The final table: every entry still in sits here.
		if (Tour != null && Seats.Count(x => x != null) == Tour.Players.Count(p => p["rank"] == null)) t["features"]["finalTable"] = true;
		SatelliteFeatures(t);
		if (dealOpen) t["states"]["DealMakingWaiting"] = DealLeft();
		if (DateTime.UtcNow < entranceUntil) t["states"]["EntranceWaiting"] = Math.Max(1, (int)(entranceUntil - DateTime.UtcNow).TotalSeconds);
		return t;
	}

	static JsonArray Cards(IEnumerable<string> cards) => new(cards.Select(c => (JsonNode)c).ToArray());

	JsonObject HoleView(TableSeat x, TableSeat viewer) => new() { ["seat"] = x.No, ["cards"] = Cards(x == viewer ? x.Hole : x.Hole.Select((c, i) => UpCard(i) ? c : "-")) };

	void AddStrength(JsonObject payload, TableSeat mine)
	{
		if (mine == null || !hand.Contains(mine) || mine.Folded || (Omaha && board.Count < 3)) return;
		var v = HandEvaluator.Best(mine.Hole, board, Omaha);
		payload["highHandStrength"] = new JsonArray(v.Name, Cards(v.Cards));
		if (HiLo && LowOf(mine, board) is HandValue low) payload["lowHandStrength"] = new JsonArray(low.Name, Cards(low.Cards));
	}

	// ---- Packets from the table's channel ----

	public void Handle(TableWatcher w, Account acc, string type, JsonObject payload)
	{
		var mine = SeatOf(acc.Id);
		if (HandleEvent(w, mine, type, payload)) return;
		switch (type)
		{
			case "TryJoin":
				TryJoin(w, acc, payload);
				break;
			case "Unjoin":
				WaitList.Remove(acc.Id);
				Send(w, "UnjoinResult", new JsonObject { ["gameNumber"] = GameNumber, ["tableNumber"] = TableNumber, ["result"] = new JsonObject() });
				break;
			case "BuyChip":
				if (mine != null && mine.Reserved) BuyIn(w, acc, mine, payload);
				else if (mine != null && mine.OnRebuy) Rebuy(w, acc, mine, payload);
				else if (mine != null && mine.OnAddon) Addon(w, acc, mine, payload);
				break;
			case "Selection":
				if (mine != null && turn == mine.No && pending != null) pending.TrySetResult(payload);
				else if (mine != null && asked.TryGetValue(mine, out var answer) && answer == null) asked[mine] = payload["action"] as JsonObject ?? new JsonObject();
				else if (mine != null && showOffers.Remove(mine))
				{
					// The answer to the show-cards offer (the client brings its all-in-or-fold buttons back on either).
					if (Lobby.Text(payload["action"]?["flag"]) == "ShowCards") ShowCards(mine, payload["action"]["cards"] as JsonArray);
					else if (Lobby.Text(payload["action"]?["flag"]) == "NoShowCards") Result(mine, "NoShowCards", 0);
				}
				break;
			case "SelectionTimeout":
				if (mine != null && turn == mine.No && pending != null) pending.TrySetResult(new JsonObject { ["timeout"] = true, ["useTimeBank"] = (bool?)payload["useTimeBank"] ?? false });
				break;
			case "ReadyForNextHand":
				awaitingReady.Remove(acc.Id);
				if (mine != null && (bool?)payload["sitOutNextHand"] == true) mine.SitOutNext = true;
				break;
			case "TrySitOut":
				if (mine == null) break;
				mine.SitOutNext = true;
				if (!hand.Contains(mine) || mine.Folded) SitOut(mine);
				break;
			case "Rejoin":
				if (mine == null || mine.Reserved) break;
				mine.SitOutNext = false;
				if (!mine.SitIn && mine.Chips > 0)
				{
					mine.SitIn = true;
					SendSeat(mine);
				}
				break;
			case "Leave":
				Watchers.Remove(w);
				WaitList.Remove(acc.Id);
				if (mine != null && Tour == null) Leave(mine);
				else if (mine != null) SitOut(mine);
				break;
			case "DealMakingConfirmation":
				if (mine != null && mine.Deal == null && dealOpen)
				{
					mine.Deal = (bool?)payload["accepted"] ?? false;
					All("DealMakingConfirmationResult", new JsonObject { ["remained"] = Seats.Count(x => x != null && x.Deal == null) });
				}
				break;
			case "ReplayConfirmation":
				if (payload["currency"] is JsonObject currency) Replay(w, acc, currency);
				break;
			case "OneTimeTopUp":
				TopUp(w, mine, Lobby.Long(payload["currency"]?["value"]));
				break;
			case "CashOut":
				CashOut(w, mine, payload);
				break;
		}
	}

	void TryJoin(TableWatcher w, Account acc, JsonObject payload)
	{
		if (Tour != null) return;
		var request = payload["request"] as JsonObject ?? new JsonObject();
		JsonObject Result(JsonObject result) => new() { ["gameNumber"] = GameNumber, ["result"] = result };
		void Fail(string failure) => Send(w, "JoinResult", new JsonObject { ["gameNumber"] = GameNumber, ["failure"] = failure });
		if (SeatOf(acc.Id) != null)
		{
			Fail("608 Already seated");
			return;
		}
		if ((bool?)request["wantToWaitTurn"] == true)
		{
			if (!WaitList.Contains(acc.Id)) WaitList.Add(acc.Id);
			Send(w, "JoinResult", Result(new JsonObject { ["tableNumber"] = TableNumber, ["waitingTurn"] = true }));
			return;
		}
		if ((bool?)Data["passwordProtected"] == true && !string.Equals(Lobby.Text(request["password"]), (string)Data["password"]))
		{
			Fail("614 Wrong password");
			return;
		}
		if ((Real ? acc.Cash : acc.PlayMoney) < Min)
		{
			Fail("751 Not enough money");
			return;
		}
		int? wanted = Lobby.Number(request["tableSeat"]);
		int seat = wanted is int n && n >= 0 && n < Seats.Length && Seats[n] == null ? n : Array.FindIndex(Seats, x => x == null);
		if (wanted is int taken && taken >= 0 && seat != taken) seat = -1;
		if (seat < 0)
		{
			Fail("606 The seat is taken");
			return;
		}
		WaitList.Remove(acc.Id);
		var x = Seats[seat] = new TableSeat
		{
			No = seat, AccountId = acc.Id, Id = acc.ExternalId, Name = acc.Nickname ?? acc.Name, Avatar = acc.Avatar, SitIn = true, Reserved = true,
			ReservedUntil = DateTime.UtcNow.AddSeconds(BuyInTimeout)
		};
		Send(w, "JoinResult", Result(new JsonObject { ["tableNumber"] = TableNumber, ["tableSeat"] = seat }));
		SendSeat(x);
		Send(w, "RequestBuyChip", new JsonObject
		{
			["buyInMethods"] = new JsonObject
			{
				["specification"] = "Buy-In", ["type"] = "CashBuyInMethods", ["methods"] = new JsonArray("Cash"),
				["min"] = Min, ["max"] = Max, ["default"] = Default
			},
			["timeout"] = BuyInTimeout, ["timestamp"] = Stamp()
		});
		_ = ExpireReservation(x);
	}

	async Task ExpireReservation(TableSeat x)
	{
		await Task.Delay(BuyInTimeout * 1000);
		lock (s.Sync)
			if (x.Reserved && Seats[x.No] == x) Empty(x);
	}

	void BuyIn(TableWatcher w, Account acc, TableSeat x, JsonObject payload)
	{
		long amount = Lobby.Long(payload["currency"]?["value"]);
		if (amount <= 0)
		{
			Send(w, "BuyChipResult", new JsonObject());
			Empty(x);
			return;
		}
		string failure = amount < Min || amount > Max ? "605 Buy-in out of range" : (Real ? acc.Cash : acc.PlayMoney) < amount ? "901 Not enough money" : null;
		if (failure != null)
		{
			Send(w, "BuyChipResult", new JsonObject { ["failure"] = failure });
			Empty(x);
			return;
		}
		if (Real)
		{
			acc.Cash -= amount;
			acc.Debits.Add((DateTime.UtcNow, amount));
		}
		else acc.PlayMoney -= amount;
		x.Chips = amount;
		x.Reserved = false;
		Bought(x, amount);
		Send(w, "BuyChipResult", new JsonObject { ["amount"] = amount });
		SendSeat(x);
	}

	void TopUp(TableWatcher w, TableSeat x, long amount)
	{
		var acc = x == null ? null : AccountOf(x);
		string failure = x == null || x.Reserved ? "605 Not seated" : amount <= 0 || x.Chips + x.PendingTopUp + amount > Max ? "605 Top-up out of range"
			: (Real ? acc.Cash : acc.PlayMoney) < amount ? "901 Not enough money" : null;
		if (failure != null)
		{
			Send(w, "OneTimeTopUpResult", new JsonObject { ["failure"] = failure });
			return;
		}
		if (Real) acc.Cash -= amount;
		else acc.PlayMoney -= amount;
		x.PendingTopUp += amount;
		Bought(x, amount);
		Send(w, "OneTimeTopUpResult", new JsonObject { ["amount"] = amount });
		if (!hand.Contains(x)) ApplyTopUp(x);
	}

	void ApplyTopUp(TableSeat x)
	{
		if (x.PendingTopUp == 0) return;
		x.Chips += x.PendingTopUp;
		x.PendingTopUp = 0;
		SendSeat(x);
	}

	/// <summary>Leaves chipToCarry at the table (all when absent) and pays the rest back to the account.</summary>
	void CashOut(TableWatcher w, TableSeat x, JsonObject payload)
	{
		if (x == null || x.Reserved || hand.Contains(x))
		{
			Send(w, "CashOutResult", new JsonObject { ["failure"] = "605 Not now" });
			return;
		}
		long keep = payload["chipToCarry"] != null ? Math.Min(x.Chips, Lobby.Long(payload["chipToCarry"])) : x.Chips;
		Credit(x, x.Chips - keep);
		x.Chips = keep;
		Send(w, "CashOutResult", new JsonObject { ["amount"] = keep });
		SendSeat(x);
	}

	void SitOut(TableSeat x)
	{
		x.SitOutNext = false;
		if (!x.SitIn) return;
		x.SitIn = false;
		SendSeat(x);
		SitOutTimer(x);
	}

	/// <summary>The player stands up: folds a live hand, gets the stack back, the seat empties.</summary>
	void Leave(TableSeat x)
	{
		if (hand.Contains(x) && !x.Folded)
		{
			if (turn == x.No && pending != null) pending.TrySetResult(new JsonObject { ["action"] = new JsonObject { ["flag"] = "Fold" } });
			else Fold(x);
		}
		if (!x.Reserved) Credit(x, x.Chips + x.PendingTopUp);
		x.Chips = x.PendingTopUp = 0;
		Empty(x);
	}

	void Fold(TableSeat x)
	{
		x.Folded = true;
		Result(x, "Fold", 0);
	}

	/// <summary>Shows the chosen cards of the last hand (card indexes; all when none are given) to the table.</summary>
	void ShowCards(TableSeat x, JsonArray indexes)
	{
		var shown = x.Hole.Select((c, i) => indexes == null || indexes.Count == 0 || indexes.Any(n => (int?)n == i) ? c : "-");
		Result(x, "ShowCards", 0);
		All("CardHand", new JsonObject { ["seat"] = x.No, ["holeCards"] = Cards(shown), ["isDrawByeShowCards"] = true });
	}

	void Result(TableSeat x, string flag, long chip)
	{
		latestActions[x.No.ToString()] = flag;
		var action = new JsonObject { ["flag"] = flag };
		if (chip > 0) action["chip"] = chip;
		All("SelectionResult", WithCapChip(x, new JsonObject { ["seat"] = x.No, ["action"] = action, ["playerChip"] = x.Chips, ["timestamp"] = Stamp() }));
	}

	// ---- The hand ----

	async Task Run()
	{
		if (Tour != null) await DealMaking();
		while (!finished)
		{
			bool ready;
			lock (s.Sync)
			{
				foreach (var x in Seats.Where(x => x != null && x.Reserved && x.ReservedUntil < DateTime.UtcNow).ToList()) Empty(x);
				SitOutLapse();
				ready = Watchers.Count > 0 && Active().Count >= 2 && DateTime.UtcNow >= entranceUntil && !suspended;
			}
			if (!ready)
			{
				await Task.Delay(500);
				continue;
			}
			try
			{
				await PlayHand();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				Recover();
			}
			finally
			{
				lock (s.Sync)
				{
					EndHand();
					SuspensionTold();
				}
			}
			await BetweenHands();
		}
	}

	Task Pause(int ms) => Task.Delay(ms * Pace / 100);

	/// <summary>2.5 s at any pace, between two packets that the client must show one after the other: at a test's pace it
	/// could still be showing the hand's end and take both in one frame.</summary>
	static Task ClientPause() => Task.Delay(2500);

	async Task PlayHand()
	{
		lock (s.Sync)
		{
			showOffers.Clear();
			hand = Active();
			HandNumber++;
			latestActions.Clear();
			board.Clear();
			board2 = null;
			safe.Clear();
			pots.Clear();
			var order = Enumerable.Range(1, Seats.Length).Select(i => (dealer + i + Seats.Length) % Seats.Length).ToList();
			dealer = order.First(i => hand.Any(x => x.No == i));
			deck = Deck();
			foreach (var x in hand)
			{
				x.InHand = true;
				x.Folded = x.AllIn = x.Acted = false;
				x.Bet = x.Committed = 0;
				x.StartChips = x.Chips;
				x.Hole.Clear();
			}
			All("DealerSeat", new JsonObject { ["dealerSeat"] = dealer });
			All("HandStart", w =>
			{
				var p = new JsonObject
				{
					["handNumber"] = HandNumber, ["dealerSeat"] = dealer, ["isParticipant"] = hand.Any(x => x.AccountId == w.AccountId && w.AccountId != null), ["timestamp"] = Stamp()
				};
				if (lessThanFull) p["lessThanFullStarted"] = true; // a Blitz table still short
				return p;
			});
			BombPotHand();
			round = "ForcedBet";
			All("Round", new JsonObject { ["currentRound"] = round });
			currentBet = 0;
			if (Ante > 0)
			{
				foreach (var x in Rotation(dealer)) Post(x, "PostAnte", Ante);
				Gather();
			}
			var sb = hand.Count == 2 ? hand.First(x => x.No == dealer) : Next(dealer);
			var bb = Next(sb.No);
			if (!bombPot && !Stud) Post(sb, "SmallBlind", SmallBlind);
			if (!bombPot && !Stud) Post(bb, "BigBlind", BigBlind);
			currentBet = BigBlind;
			minRaise = BigBlind;
			raiseCount = 0;
			for (int i = 0; i < HoleCount; i++)
				foreach (var x in Rotation(sb.No)) x.Hole.Add(Draw());
			All("HoleCards", w =>
			{
				var mine = w.AccountId == null ? null : SeatOf(w.AccountId);
				var p = new JsonObject { ["holeCards"] = new JsonArray(hand.Select(x => (JsonNode)HoleView(x, mine)).ToArray()) };
				AddStrength(p, mine);
				return p;
			});
			if (Stud) BringIn();
			round = "FirstBet";
			All("Round", new JsonObject { ["currentRound"] = round });
		}
		await Pause(1500);
		string[] rounds = { "FirstBet", "SecondBet", "ThirdBet", "FourthBet", "FifthBet" };
		bool allIn = false;
		for (int r = bombPot ? 1 : 0; r < rounds.Length - (Stud ? 0 : 1); r++)
		{
			if (r > 0)
			{
				lock (s.Sync)
				{
					if (Live().Count < 2) break;
					round = rounds[r];
					All("Round", new JsonObject { ["currentRound"] = round });
					var cards = Enumerable.Range(0, Stud ? 0 : r == 1 ? 3 : 1).Select(_ => Draw()).ToList();
					board.AddRange(cards);
					var cards2 = board2 == null ? null : cards.Select(_ => Draw()).ToList();
					board2?.AddRange(cards2);
					if (Stud) Street();
					else All("BoardCards", w =>
					{
						var p = new JsonObject { ["cards"] = Cards(cards) };
						if (cards2 != null) p["cardsInRunItMore"] = new JsonArray(Cards(cards2));
						AddStrength(p, w.AccountId == null ? null : SeatOf(w.AccountId));
						return p;
					});
					Dealt();
					currentBet = raiseCount = 0;
					minRaise = BigBlind;
					foreach (var x in hand) x.Acted = false;
				}
				await Pause(1200);
			}
			int first;
			lock (s.Sync) first = Stud ? StudFirst(r) : r == 0 ? Next(Next(hand.Count == 2 ? dealer : Next(dealer).No).No).No : Next(dealer).No;
			await Betting(first);
			lock (s.Sync)
				if (r == 0 && Abort()) return;
			lock (s.Sync) Gather();
			await Pause(600);
			if (!allIn && r < 3) allIn = await AllInOffers();
		}
		// A hand won uncontested: its show-cards offers (the winner's, the folders') are answered before the result, which
		// clears the seats' cards: the answers or the offer's time-out (at the table's pace).
		bool alone;
		lock (s.Sync)
		{
			alone = Live().Count == 1;
			if (alone && !Live()[0].Bot) OfferShow(Live()[0]);
		}
		for (var until = DateTime.UtcNow.AddMilliseconds(6000 * Pace / 100); alone && DateTime.UtcNow < until; await Pause(200))
			lock (s.Sync)
				if (showOffers.Count == 0) break;
		lock (s.Sync) Showdown();
	}

	/// <summary>The next seat after no that is in the hand.</summary>
	TableSeat Next(int no) => Rotation(no).First();

	IEnumerable<TableSeat> Rotation(int after) =>
		Enumerable.Range(1, Seats.Length).Select(i => (after + i) % Seats.Length).Select(i => hand.FirstOrDefault(x => x.No == i)).Where(x => x != null);

	List<TableSeat> Live() => hand.Where(x => !x.Folded).ToList();

	static List<string> Deck()
	{
		var d = "23456789TJQKA".SelectMany(r => "cdhs".Select(suit => $"{r}{suit}")).ToList();
		for (int i = d.Count - 1; i > 0; i--)
		{
			int j = RandomNumberGenerator.GetInt32(i + 1);
			(d[i], d[j]) = (d[j], d[i]);
		}
		return d;
	}

	string Draw()
	{
		var c = deck[0];
		deck.RemoveAt(0);
		return c;
	}

	void Post(TableSeat x, string flag, long amount)
	{
		long a = Math.Min(amount, Stack(x));
		Put(x, a);
		Result(x, flag, a);
	}

	void Put(TableSeat x, long amount)
	{
		x.Chips -= amount;
		x.Bet += amount;
		x.Committed += amount;
		if (Stack(x) == 0) x.AllIn = true;
	}

	/// <summary>One betting round from the seat first: each player who can act does until all bets are matched.</summary>
	async Task Betting(int first)
	{
		int at = first;
		while (true)
		{
			TableSeat x;
			lock (s.Sync)
			{
				var live = Live();
				if (live.Count < 2) return;
				var canAct = live.Where(p => !p.AllIn).ToList();
				var need = canAct.Where(p => !p.Acted || p.Bet < currentBet).ToList();
				if (need.Count == 0 || (canAct.Count == 1 && canAct[0].Bet >= currentBet)) return;
				x = hand.FirstOrDefault(p => p.No == at);
				if (x == null || !need.Contains(x)) x = Rotation(at).First(need.Contains);
				at = x.No;
				turn = x.No;
				All("TurnSeat", new JsonObject { ["seats"] = new JsonArray(x.No), ["timeout"] = TurnTimeout });
			}
			var (flag, chip) = x.Bot ? await BotAct(x) : await HumanAct(x);
			lock (s.Sync)
			{
				turn = -1;
				if (!x.Folded) Apply(x, flag, chip);
				foreach (var w in Watchers)
				{
					var mine = w.AccountId == null ? null : SeatOf(w.AccountId);
					if (mine == null || mine == x || !hand.Contains(mine) || mine.Folded || mine.AllIn) continue;
					long toCall = currentBet - mine.Bet;
					var groups = toCall == 0
						? new JsonArray(new JsonArray(new JsonObject { ["flag"] = "Fold" }, new JsonObject { ["flag"] = "Check" }), new JsonArray(new JsonObject { ["flag"] = "Check" }))
						: new JsonArray(new JsonArray(new JsonObject { ["flag"] = "Fold" }));
					Send(w, "PreActions", new JsonObject { ["preActions"] = groups });
				}
				at = Rotation(x.No).FirstOrDefault()?.No ?? x.No;
			}
		}
	}

	/// <summary>The actions offered to a player: fold, check or call, and a bet or raise between min and max.</summary>
	List<JsonObject> Offer(TableSeat x)
	{
		long toCall = Math.Min(currentBet - x.Bet, Stack(x)), all = x.Bet + Stack(x);
		var list = new List<JsonObject> { new() { ["flag"] = "Fold" } };
		list.Add(toCall == 0 ? new JsonObject { ["flag"] = "Check" } : new JsonObject { ["flag"] = "Call", ["chip"] = toCall });
		bool othersCanAct = Live().Any(p => p != x && !p.AllIn);
		if (Limit == "All-in or Fold Limit")
		{
			// Fold or all in: a call only when it takes the whole stack.
			list.RemoveAll(a => (string)a["flag"] == "Call" && (long)a["chip"] < x.Chips || (string)a["flag"] == "Check" && x.Bet < currentBet);
			if (all > currentBet) list.Add(new JsonObject { ["flag"] = currentBet == 0 ? "Bet" : "RaiseTo", ["chip"] = all, ["min"] = all, ["max"] = all });
			return list;
		}
		if (all > currentBet && (othersCanAct || x.Bet + toCall < currentBet) && !(Limit == "Fixed Limit" && raiseCount >= 4))
		{
			long min, max;
			if (Limit == "Fixed Limit")
			{
				long stake = round == "ThirdBet" || round == "FourthBet" ? (long?)Data["maxStakes"] ?? BigBlind * 2 : (long?)Data["minStakes"] ?? BigBlind;
				min = max = Math.Min(currentBet + stake, all);
			}
			else
			{
				min = Math.Min(currentBet + minRaise, all);
				max = Limit == "Pot Limit" ? Math.Min(currentBet + PotAfterCall(x), all) : all;
			}
			list.Add(new JsonObject { ["flag"] = currentBet == 0 ? "Bet" : "RaiseTo", ["chip"] = min, ["min"] = min, ["max"] = max });
		}
		return WithBringIn(x, list);
	}

	long PotAfterCall(TableSeat x) => hand.Sum(p => p.Committed) + (currentBet - x.Bet);

	async Task<(string, long)> BotAct(TableSeat x)
	{
		await Pause(800);
		lock (s.Sync)
		{
			if (x.Folded) return ("Fold", 0);
			long toCall = currentBet - x.Bet, pot = hand.Sum(p => p.Committed);
			var strength = HandEvaluator.Best(x.Hole, board, Omaha);
			bool strong = board.Count > 0 ? strength.Score >= HandEvaluator.BestOf(new List<string> { "2c", "2d", "3h", "3s", "4c" }).Score : strength.Name == "OnePair";
			if (toCall <= 0) return ("Check", 0);
			if (Limit == "All-in or Fold Limit") return strong ? ("AllIn", 0) : ("Fold", 0);
			return toCall <= BigBlind * 3 || toCall * 2 <= pot || strong ? ("Call", 0) : ("Fold", 0);
		}
	}

	async Task<(string, long)> HumanAct(TableSeat x)
	{
		int timeout = TurnTimeout;
		bool bank = false;
		while (true)
		{
			TaskCompletionSource<JsonObject> tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
			lock (s.Sync)
			{
				if (x.Folded || Seats[x.No] != x) return ("Fold", 0);
				// A tournament player who sat out or left is dealt in and folds (checks when free) at once.
				if (Tour != null && (!x.SitIn || !Watchers.Any(w => w.AccountId == x.AccountId))) return (currentBet > x.Bet ? "Fold" : "Check", 0);
				pending = tcs;
				requestStamp = Stamp().ToString();
				var offer = Offer(x);
				long toCall = currentBet - x.Bet, potAfter = PotAfterCall(x);
				long Part(long num, long den) => toCall + potAfter * num / den;
				var request = new JsonObject
				{
					["actions"] = new JsonArray(offer.Select(a => (JsonNode)a).ToArray()),
					["attributes"] = new JsonObject
					{
						["PotBet"] = Part(1, 1), ["HalfPotBet"] = Part(1, 2), ["ThreeQuartersPotBet"] = Part(3, 4), ["OneQuartersPotBet"] = Part(1, 4), ["BetChips"] = x.Bet
					},
					["timeout"] = timeout, ["timeBank"] = bank ? 0 : x.TimeBank, ["raiseCount"] = raiseCount, ["timestamp"] = long.Parse(requestStamp)
				};
				if (bank) request["useTimeBank"] = true;
				foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId)) Send(w, "RequestSelection", request.DeepClone());
			}
			var done = await Task.WhenAny(tcs.Task, Task.Delay((timeout + 3) * 1000));
			lock (s.Sync)
			{
				pending = null;
				var sel = done == tcs.Task ? tcs.Task.Result : null;
				if (sel != null && (bool?)sel["timeout"] == true && (bool?)sel["useTimeBank"] == true && !bank && x.TimeBank > 0)
				{
					timeout = x.TimeBank;
					x.TimeBank = 0;
					bank = true;
					// The table sees the turn go on in the bank (the seat's timer in the time-bank colour).
					All("TurnSeat", new JsonObject { ["seats"] = new JsonArray(x.No), ["timeout"] = timeout, ["status"] = "TimeBank" });
					continue;
				}
				string flag = Lobby.Text(sel?["action"]?["flag"]);
				if (sel == null || flag == null || !Offer(x).Any(a => (string)a["flag"] == flag || flag.StartsWith("AllIn")))
				{
					// No answer in time: check when free, else fold, and the player sits out.
					x.SitOutNext = true;
					return (currentBet > x.Bet ? "Fold" : "Check", 0);
				}
				return (flag, Lobby.Long(sel["action"]["chip"]));
			}
		}
	}

	/// <summary>Applies an action; Bet and RaiseTo carry the new round total (an all-in when it reaches the stack).</summary>
	void Apply(TableSeat x, string flag, long chip)
	{
		x.Acted = true;
		if (BroughtIn(x, flag)) return;
		long toCall = Math.Min(currentBet - x.Bet, Stack(x)), all = x.Bet + Stack(x);
		if (flag.StartsWith("AllIn")) chip = all;
		switch (flag)
		{
			case "Fold":
				Fold(x);
				// A player who folds may show the cards at once (the fold-and-show of the show-card buttons).
				if (!x.Bot) OfferShow(x);
				return;
			case "Check":
			case "Call":
				Put(x, toCall);
				Result(x, toCall == 0 ? "Check" : "Call", toCall);
				return;
		}
		var offer = Offer(x).FirstOrDefault(a => (string)a["flag"] == "Bet" || (string)a["flag"] == "RaiseTo");
		if (offer == null)
		{
			Put(x, toCall);
			Result(x, "Call", toCall);
			return;
		}
		long total = Math.Clamp(chip, (long)offer["min"], (long)offer["max"]);
		if (total - currentBet >= minRaise) minRaise = total - currentBet;
		if (total > currentBet)
		{
			currentBet = total;
			raiseCount++;
			foreach (var p in hand.Where(p => p != x)) p.Acted = false;
		}
		Put(x, total - x.Bet);
		Result(x, (string)offer["flag"], total);
	}

	/// <summary>End of a betting round: the uncalled part of the top bet goes back, the bets join the pots.</summary>
	void Gather()
	{
		if (hand.All(x => x.Bet == 0)) return;
		var payload = new JsonObject();
		var top = hand.OrderByDescending(x => x.Bet).First();
		long second = hand.Where(x => x != top).Select(x => x.Bet).DefaultIfEmpty(0).Max();
		if (top.Bet > second)
		{
			long back = top.Bet - second;
			top.Bet -= back;
			top.Committed -= back;
			top.Chips += back;
			top.AllIn = Stack(top) == 0;
			payload["uncalledChip"] = new JsonObject { ["seat"] = top.No, ["betChip"] = top.Bet, ["playerChip"] = top.Chips };
		}
		foreach (var x in hand) x.Bet = 0;
		pots = Pots().Select(p => p.Amount).ToList();
		payload["potChips"] = new JsonArray(pots.Select(p => (JsonNode)p).ToArray());
		All("PotGather", payload);
	}

	/// <summary>Main and side pots from what each player put in: a level for each all-in amount below the top.</summary>
	List<(long Amount, List<TableSeat> Eligible)> Pots()
	{
		var list = new List<(long Amount, List<TableSeat> Eligible)>();
		var levels = hand.Where(x => !x.Folded && x.AllIn).Select(x => x.Committed).Append(hand.Max(x => x.Committed)).Distinct().OrderBy(l => l);
		long prev = 0;
		foreach (var level in levels)
		{
			long amount = hand.Sum(x => Math.Min(x.Committed, level) - Math.Min(x.Committed, prev));
			var eligible = hand.Where(x => !x.Folded && x.Committed >= level).ToList();
			if (amount > 0 && list.Count > 0 && (eligible.Count == 0 || list[^1].Eligible.SequenceEqual(eligible)))
				list[^1] = (list[^1].Amount + amount, list[^1].Eligible);
			else if (amount > 0) list.Add((amount, eligible));
			prev = level;
		}
		return list;
	}

	/// <summary>Deals out the board when all but one are all-in, awards each pot to its best hands, sends HandResult.</summary>
	void Showdown()
	{
		var live = Live();
		bool shown = live.Count > 1;
		while (shown && !Stud && board.Count < 5) board.Add(Draw());
		while (shown && board2?.Count < 5) board2.Add(Draw());
		var potResults = new JsonArray();
		var won = new Dictionary<TableSeat, long>();
		var entries = new List<JsonObject>();
		// Each run's winners of its share of the pot (a player who played it safe has been paid: the share is the house's).
		JsonArray Award(long amount, List<TableSeat> eligible, List<string> cards, JsonArray list = null, string field = "winChip")
		{
			list ??= new JsonArray();
			// Hi/Lo: half of the pot to the best qualifying low when there is one (the odd chip to the high hand).
			if (field == "winChip" && HiLo && eligible.Where(x => LowOf(x, cards) != null).ToList() is { Count: > 0 } lows)
			{
				Award(amount - amount / 2, eligible, cards, list, "highWinChip");
				return Award(amount / 2, lows, cards, list, "lowWinChip");
			}
			var best = eligible.Select(x => (Seat: x, Value: field == "lowWinChip" ? -LowOf(x, cards).Score : HandEvaluator.Best(x.Hole, cards, Omaha).Score)).ToList();
			long top = best.Max(b => b.Value);
			var winners = Rotation(dealer).Where(x => best.Any(b => b.Seat == x && b.Value == top)).ToList();
			for (int i = 0; i < winners.Count; i++)
			{
				long share = amount / winners.Count + (i < amount % winners.Count ? 1 : 0);
				if (!safe.Contains(winners[i])) winners[i].Chips += share;
				won[winners[i]] = won.GetValueOrDefault(winners[i]) + share;
				var entry = new JsonObject { ["seat"] = winners[i].No, [field] = share };
				entries.Add(entry);
				list.Add(entry);
			}
			return list;
		}
		foreach (var (amount, eligible) in Pots())
		{
			// Run twice: the first run's half (with the odd chip) and the second's.
			var pot = new JsonObject { ["winners"] = Award(board2 == null ? amount : amount - amount / 2, eligible, board) };
			if (board2 != null) pot["winnersInRunItMore"] = new JsonArray(Award(amount / 2, eligible, board2));
			potResults.Add(pot);
		}
		foreach (var w in entries) w["playerChip"] = hand.First(x => x.No == (int)w["seat"]).Chips;
		var result = new JsonObject { ["potResults"] = potResults };
		if (shown)
		{
			result["winnerHands"] = new JsonArray(live.Where(won.ContainsKey).Select(x => (JsonNode)new JsonObject { ["seat"] = x.No, ["holeCards"] = Cards(x.Hole) }).ToArray());
			result["loserHands"] = new JsonArray(live.Where(x => !won.ContainsKey(x)).Select(x => (JsonNode)new JsonObject { ["seat"] = x.No, ["holeCards"] = Cards(x.Hole) }).ToArray());
			result["boardCards"] = Cards(board);
		}
		if ((bool?)Tour?.Game["bountyEnable"] == true) Bounties();
		var lastChips = new JsonObject();
		foreach (var x in hand.Where(x => Seats[x.No] == x)) lastChips[x.No.ToString()] = x.Chips;
		result["lastChips"] = lastChips;
		if (Tour == null) result["bonusPoints"] = BonusPoints();
		round = "Showdown";
		awaitingReady = hand.Where(x => !x.Bot && Seats[x.No] == x).Select(x => x.AccountId).ToHashSet();
		result["timestamp"] = Stamp();
		All("HandResult", result);
		if (Tour != null) HandForHand();
		else Statistics(won);
		SatelliteHand();
		foreach (var x in hand) x.Committed = 0;
		pots.Clear();
	}

	void OfferShow(TableSeat x)
	{
		if (!Watchers.Any(w => w.AccountId == x.AccountId)) return;
		showOffers.Add(x);
		var offer = new JsonObject
		{
			["actions"] = new JsonArray(new JsonObject { ["flag"] = "ShowCards", ["cards"] = Cards(x.Hole) }, new JsonObject { ["flag"] = "NoShowCards" }),
			["attributes"] = new JsonObject { ["DrawByeShowCard"] = true }, ["timeout"] = 5, ["timestamp"] = Stamp()
		};
		foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId)) Send(w, "RequestSelection", offer.DeepClone());
	}

	/// <summary>A cash table's all-in before the river, no one left to bet: the players still in are asked whether to run it
	/// twice (not at all-in-or-fold and fixed-limit tables; the server's players accept), then each offered to play it safe
	/// for the hand's share of the pots by its chance to win (TurnSeat PlayItSafeConfirmation to the table); taken, it is
	/// paid at once in place of the showdown's result. False when this is no such all-in.</summary>
	async Task<bool> AllInOffers()
	{
		List<TableSeat> live, asking;
		Dictionary<TableSeat, JsonObject> answers = new();
		lock (s.Sync)
		{
			live = Live();
			if (Tour != null || Stud || live.Count < 2 || live.Count(x => !x.AllIn) > 1) return false;
			Dealt();
			asking = live.Where(x => !x.Bot && Watchers.Any(w => w.AccountId == x.AccountId)).ToList();
		}
		if (Limit != "All-in or Fold Limit" && Limit != "Fixed Limit")
		{
			answers = await Ask(asking.ToDictionary(x => x, _ => new JsonArray(new JsonObject { ["flag"] = "RunItTwice" }, new JsonObject { ["flag"] = "RunItOnce" })));
			lock (s.Sync)
				if (live.All(x => x.Bot || Lobby.Text(answers.GetValueOrDefault(x)?["flag"]) == "RunItTwice")) board2 = board.ToList();
		}
		List<(long Amount, List<TableSeat> Eligible)> pots;
		List<string> known;
		lock (s.Sync) (pots, known) = (Pots(), board.ToList());
		var shares = pots.Select(p => HandEvaluator.Equities(p.Eligible.Select(x => x.Hole).ToList(), known, Omaha)).ToList();
		var offers = asking.ToDictionary(x => x, x => pots.Select((p, i) => p.Eligible.Contains(x) ? (long)(p.Amount * shares[i][p.Eligible.IndexOf(x)]) : 0).Sum());
		foreach (var x in offers.Where(o => o.Value <= 0).Select(o => o.Key).ToList()) offers.Remove(x);
		if (offers.Count == 0) return true;
		lock (s.Sync) All("TurnSeat", new JsonObject { ["seats"] = new JsonArray(offers.Keys.Select(x => (JsonNode)x.No).ToArray()), ["timeout"] = 5, ["status"] = "PlayItSafeConfirmation" });
		answers = await Ask(offers.ToDictionary(o => o.Key, o => new JsonArray(new JsonObject { ["flag"] = "PlayItSafe", ["chip"] = o.Value }, new JsonObject { ["flag"] = "NoPlayItSafe" })));
		lock (s.Sync)
			foreach (var (x, action) in answers)
				if (Lobby.Text(action["flag"]) == "PlayItSafe" && !x.Folded && Seats[x.No] == x)
				{
					x.Chips += offers[x];
					safe.Add(x);
					Result(x, "PlayItSafe", offers[x]);
				}
		return true;
	}

	/// <summary>Asks each seat's account the question (RequestSelection with the seat's actions) and waits for the answers
	/// (AwaitOffers): the actions answered, by seat.</summary>
	async Task<Dictionary<TableSeat, JsonObject>> Ask(Dictionary<TableSeat, JsonArray> questions)
	{
		lock (s.Sync)
			foreach (var (x, actions) in questions)
			{
				asked[x] = null;
				foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId))
					Send(w, "RequestSelection", new JsonObject { ["actions"] = actions.DeepClone(), ["timeout"] = 5, ["timestamp"] = Stamp() });
			}
		await AwaitOffers(x => asked.TryGetValue(x, out var a) && a == null, x => asked.Remove(x));
		lock (s.Sync)
		{
			var answers = new Dictionary<TableSeat, JsonObject>(asked);
			asked.Clear();
			return answers;
		}
	}

	/// <summary>A bounty game: each player knocked out gives a bounty (the game's, or a mystery one drawn from the
	/// details' randomBountyDistribution) to the winner of the last pot the player was in (Bounties, before HandResult).</summary>
	void Bounties()
	{
		var pots = Pots();
		var won = new Dictionary<TableSeat, (List<int> From, long Value)>();
		foreach (var x in hand.Where(x => x.Chips == 0 && Seats[x.No] == x))
		{
			var pot = pots.Last(p => p.Eligible.Contains(x) || p == pots[0]);
			var best = pot.Eligible.Max(p => HandEvaluator.Best(p.Hole, board, Omaha).Score);
			var knocker = Rotation(dealer).First(p => pot.Eligible.Contains(p) && HandEvaluator.Best(p.Hole, board, Omaha).Score == best);
			if (knocker.Chips == 0) continue;
			long bounty = RandomBounty ? x.Bounty : Lobby.Long(Tour.Game["bounty"]);
			var (from, value) = won.GetValueOrDefault(knocker, (new List<int>(), 0));
			from.Add(x.No);
			won[knocker] = (from, value + bounty);
		}
		if (won.Count == 0) return;
		foreach (var (k, (_, value)) in won)
			if (!k.Bot) Credit(k, value);
		All("Bounties", new JsonObject
		{
			["seat"] = won.Keys.First().No,
			["bounties"] = new JsonArray(won.Select(kv => (JsonNode)new JsonObject
			{
				["seat"] = kv.Key.No, ["acquiredFrom"] = new JsonArray(kv.Value.From.Select(n => (JsonNode)n).ToArray()),
				["prize"] = new JsonObject { ["type"] = "Cash", ["value"] = kv.Value.Value }
			}).ToArray())
		});
	}

	void EndHand()
	{
		turn = -1;
		foreach (var x in hand)
		{
			x.InHand = false;
			x.Bet = 0;
		}
		hand = new List<TableSeat>();
		round = "NoRound";
	}

	async Task BetweenHands()
	{
		var until = DateTime.UtcNow.AddSeconds(10);
		await Pause(2500);
		while (DateTime.UtcNow < until)
		{
			lock (s.Sync)
				if (awaitingReady.Count == 0 || Watchers.Count == 0) break;
			await Pause(200);
		}
		if (Tour != null)
		{
			await TournamentStep();
			return;
		}
		lock (s.Sync)
		{
			foreach (var x in Seats.Where(x => x != null && !x.Reserved).ToList())
			{
				ApplyTopUp(x);
				if (x.Bot && x.Chips == 0)
				{
					x.Chips = Default;
					SendSeat(x);
				}
				if (!x.Bot && (x.SitOutNext || x.Chips == 0)) SitOut(x);
			}
			// A full table with a wait list: one of the server's players makes room and the first waiter is invited.
			if (WaitList.Count > 0 && Seats.All(x => x != null) && Seats.FirstOrDefault(x => x.Bot) is TableSeat leaving) Empty(leaving);
			if (WaitList.Count > 0 && Seats.Any(x => x == null) && invited != WaitList[0])
				_ = s.Push(invited = WaitList[0], "Invite", new JsonObject { ["playType"] = "Cash", ["gameNumber"] = GameNumber, ["tableNumber"] = TableNumber, ["timeout"] = 10, ["timestamp"] = Stamp() });
			AfterHand();
		}
	}

	/// <summary>After a tournament hand: the busted entries get their rank and prize (Rankings), the last one wins and
	/// the game completes; the level rises when its time is up (LevelUp, LevelUpReady); a break when one is due.</summary>
	async Task TournamentStep()
	{
		int breakSeconds = 0, level = Level;
		await HandForHandWait();
		await RebuyTime();
		await AddonTime();
		lock (s.Sync)
		{
			foreach (var x in Seats.Where(x => x != null)) x.Entry["chips"] = x.Chips;
			var prizes = Lobby.Prizes(Tour);
			int left = Tour.Players.Count(p => p["rank"] == null);
			var ranks = new JsonArray();
			// Of those busted in one hand, the one who started it with more chips finishes higher.
			var busted = Seats.Where(x => x != null && x.Chips == 0).OrderBy(x => x.StartChips).ToList();
			foreach (var x in busted) ranks.Add(Rank(x, left--, prizes));
			var rest = Seats.Where(x => x != null && x.Chips > 0).ToList();
			if (rest.Count == 1 && left == 1)
			{
				ranks.Add(Rank(rest[0], 1, prizes));
				finished = true;
				Tour.Game["state"] = "Finished";
				Tour.Game["registrationState"] = "Completed";
			}
			if (ranks.Count > 0) All("Rankings", new JsonObject { ["ranks"] = ranks });
			if (!finished && busted.Count > 0) AdvancePayouts(prizes, left);
			foreach (var x in busted)
			{
				Empty(x);
				if (!x.Bot && (string)Tour.Game["playType"] == "SitGo")
					foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId))
						Send(w, "RequestReplayConfirmation", new JsonObject
						{
							["buyInMethods"] = Tour.Game["buyInMethods"]?.DeepClone(), ["timeout"] = 20, ["timestamp"] = Stamp()
						});
			}
			// The entries of the game's other tables move in as seats free up, down to the final table.
			foreach (var entry in EntriesElsewhere().ToList())
				if (Array.IndexOf(Seats, null) is int free && free >= 0) SendSeat(Seat(free, entry));
			if (!finished && LevelLeft() == 0 && Level + 1 < Tour.Levels.Count && !AddonHeld)
			{
				SetLevel(Level + 1);
				All("LevelUp", LevelView(Level));
				if (NextLevel() is JsonObject next) All("LevelUpReady", next);
			}
			if (!finished && breaksTaken < Tour.Breaks.Count && (DateTime.UtcNow - started).TotalSeconds >= Minutes(Tour.Breaks[breaksTaken]["interval"]) * (breaksTaken + 1) && BreakReady())
			{
				breakSeconds = (int)Minutes(Tour.Breaks[breaksTaken]["duration"]);
				breaksTaken++;
				TakeBreak(Tour.Breaks[breaksTaken - 1], breakSeconds);
			}
			Events();
		}
		await RoundupWait(level);
		if (finished)
		{
			await Pause(3000);
			lock (s.Sync) All("GameCompletion", new JsonObject { ["gameNumber"] = GameNumber });
		}
		else if (breakSeconds > 0) await Break(breakSeconds);
		else if (ToldAhead()) await ClientPause();
	}

	/// <summary>The details' rebuyOption {allowedCount, allowedLevel [from, to], chipToCharge, buyInMethods {buyIn,
	/// buyInFee}}: a busted account within the levels and count is offered a rebuy (Rebuy to the table, RequestBuyChip
	/// to the player) and the next hand waits up to 15 s for its BuyChip.</summary>
	async Task RebuyTime()
	{
		lock (s.Sync)
		{
			if (Tour.Details["rebuyOption"] is not JsonObject option) return;
			int allowed = (int?)option["allowedCount"] ?? 0, lastLevel = (int?)option["allowedLevel"]?[1] ?? 0;
			var busted = Seats.Where(x => x != null && !x.Bot && x.Chips == 0 && x.Rebuys < allowed && Level + 1 <= lastLevel && Watchers.Any(w => w.AccountId == x.AccountId)).ToList();
			if (busted.Count == 0) return;
			All("Rebuy", new JsonObject { ["remainedTime"] = 15, ["seatsOnRebuy"] = new JsonArray(busted.Select(x => (JsonNode)x.No).ToArray()) });
			foreach (var x in busted)
			{
				x.OnRebuy = true;
				OfferChips(x, OfferMethods(option, "Rebuy"), allowed - x.Rebuys);
			}
		}
		await AwaitOffers(x => x.OnRebuy, x => x.OnRebuy = false);
	}

	/// <summary>The buy-in methods of a rebuy's or add-on's offer: the option's price, the game's methods.</summary>
	JsonObject OfferMethods(JsonObject option, string specification)
	{
		var methods = option["buyInMethods"]?.DeepClone().AsObject() ?? new JsonObject();
		methods["specification"] = specification;
		methods["type"] = "TournamentBuyInMethods";
		methods["methods"] = Tour.Game["buyInMethods"]?["methods"]?.DeepClone() ?? new JsonArray("Cash");
		return methods;
	}

	/// <summary>A rebuy's or add-on's offer to the seat's account (RequestBuyChip).</summary>
	void OfferChips(TableSeat x, JsonObject methods, int remained)
	{
		foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId))
			Send(w, "RequestBuyChip", new JsonObject { ["buyInMethods"] = methods.DeepClone(), ["remainedRebuyOrAddonCount"] = remained, ["timeout"] = 15, ["timestamp"] = Stamp() });
	}

	/// <summary>The next hand waits up to 15 s for the offers' answers; those left unanswered lapse.</summary>
	async Task AwaitOffers(Func<TableSeat, bool> open, Action<TableSeat> lapse)
	{
		for (var until = DateTime.UtcNow.AddSeconds(15); DateTime.UtcNow < until; await Task.Delay(200))
			lock (s.Sync)
				if (!Seats.Any(x => x != null && open(x))) break;
		lock (s.Sync)
			foreach (var x in Seats.Where(x => x != null && open(x))) lapse(x);
	}

	/// <summary>The details' addonOption {allowedCount, allowedLevel [from, to], chipToCharge, buyInMethods {buyIn,
	/// buyInFee}}: when its last level is up, each account still in with a channel open is offered the add-on (Addon
	/// to the table, RequestBuyChip to the player) and the next hand waits up to 15 s for the answers.</summary>
	async Task AddonTime()
	{
		lock (s.Sync)
		{
			if (Tour.Details["addonOption"] is not JsonObject option || LevelLeft() > 0 || Level + 1 != ((int?)option["allowedLevel"]?[1] ?? 0) || !AddonReady()) return;
			int allowed = (int?)option["allowedCount"] ?? 0;
			var players = Seats.Where(x => x != null && !x.Bot && x.Chips > 0 && Watchers.Any(w => w.AccountId == x.AccountId)).ToList();
			if (allowed <= 0 || players.Count == 0) return;
			All("Addon", new JsonObject { ["remainedTime"] = 15 });
			var methods = OfferMethods(option, "Addon");
			foreach (var x in players)
			{
				x.OnAddon = true;
				OfferChips(x, methods, allowed);
			}
		}
		await AwaitOffers(x => x.OnAddon, x => x.OnAddon = false);
	}

	/// <summary>The add-on paid in cash (or tournament dollars) for its chips; no currency declines.</summary>
	void Addon(TableWatcher w, Account acc, TableSeat x, JsonObject payload)
	{
		x.OnAddon = false;
		BuyTournamentChips(w, acc, x, payload, Tour.Details["addonOption"], 1);
	}

	/// <summary>Hand-for-hand at the money bubble, told with the hand's result: when the hand leaves one entry more than
	/// the places paid, too many for one table, HandForHandReady; when a hand bursts the bubble, HandForHand
	/// {remainedTime: 0}. (The wait for the game's other tables' hands: HandForHandWait.)</summary>
	void HandForHand()
	{
		int live = Tour.Players.Count(p => p["rank"] == null && Seats.FirstOrDefault(x => x?.Entry == p)?.Chips != 0);
		int paid = Lobby.Prizes(Tour).Select(p => int.Parse(((string)p["places"]).Split(" - ")[^1])).DefaultIfEmpty(0).Max();
		if (!handForHand && live == paid + 1 && live > Seats.Length)
		{
			handForHand = true;
			All("HandForHandReady", new JsonObject());
		}
		else if (handForHand && live <= paid)
		{
			handForHand = false;
			All("HandForHand", new JsonObject { ["remainedTime"] = 0 });
		}
	}

	/// <summary>A jackpot whose details' lotteries hold a secondaryPrizeOption opens with a deal on its rates, before
	/// the first hand, for 30 s: the TableState's states.DealMakingWaiting and RequestDealMakingConfirmation (the
	/// client's popup follows its jackpot roll); the server's players accept. All accepting pays the places by the
	/// deal's (secondary) rates, else by the primary ones; the game is then played out.</summary>
	async Task DealMaking()
	{
		JsonNode lottery;
		lock (s.Sync)
		{
			lottery = (Tour.Details["lotteries"] as JsonArray)?.FirstOrDefault(l => l?["secondaryPrizeOption"]?["rates"] is JsonObject);
			var seated = Seats.Where(x => x != null && x.Chips > 0).ToList();
			if (lottery == null || seated.Count < 2) return;
			dealOpen = true;
			dealUntil = DateTime.UtcNow.AddSeconds(30);
			foreach (var x in seated) x.Deal = x.Bot ? true : null;
			All("TurnSeat", new JsonObject { ["seats"] = new JsonArray(seated.Select(x => (JsonNode)x.No).ToArray()), ["timeout"] = DealLeft(), ["status"] = "DealMaking" });
			All("RequestDealMakingConfirmation", new JsonObject { ["timeout"] = DealLeft(), ["timestamp"] = Stamp() });
		}
		for (; DateTime.UtcNow < dealUntil; await Task.Delay(200))
			lock (s.Sync)
				if (Seats.All(x => x == null || x.Deal != null)) break;
		lock (s.Sync)
		{
			dealOpen = false;
			bool accomplished = Seats.All(x => x == null || x.Deal == true);
			All("DealMakingConfirmationResult", new JsonObject { ["accomplished"] = accomplished });
			int n = Tour.Players.Count;
			Tour.PrizeStructure["ratesPerEnrollments"] = new JsonObject { [n + " - " + n] = lottery[accomplished ? "secondaryPrizeOption" : "primaryPrizeOption"]["rates"].DeepClone() };
		}
	}

	int DealLeft() => Math.Max(1, (int)(dealUntil - DateTime.UtcNow).TotalSeconds);

	/// <summary>A rebuy paid in cash (or tournament dollars) for one or two rebuys' chips; no currency declines.</summary>
	void Rebuy(TableWatcher w, Account acc, TableSeat x, JsonObject payload)
	{
		x.OnRebuy = false;
		x.Rebuys += BuyTournamentChips(w, acc, x, payload, Tour.Details["rebuyOption"], 2);
	}

	/// <summary>A rebuy's or add-on's chips (up to maxCount of them, as the amount paid covers), paid in the currency
	/// chosen; no currency declines. Returns how many were bought.</summary>
	int BuyTournamentChips(TableWatcher w, Account acc, TableSeat x, JsonObject payload, JsonNode option, int maxCount)
	{
		long price = Lobby.Long(option["buyInMethods"]?["buyIn"]) + Lobby.Long(option["buyInMethods"]?["buyInFee"]), paid = Lobby.Long(payload["currency"]?["value"]);
		if (paid <= 0 || price <= 0)
		{
			Send(w, "BuyChipResult", new JsonObject());
			return 0;
		}
		int count = (int)Math.Clamp(paid / price, 1, maxCount);
		bool dollars = Lobby.Text(payload["currency"]?["type"]) == "Tournament Dollars";
		if ((dollars ? acc.TournamentDollars : Real ? acc.Cash : acc.PlayMoney) < price * count)
		{
			Send(w, "BuyChipResult", new JsonObject { ["failure"] = "901 Not enough money" });
			return 0;
		}
		if (dollars) acc.TournamentDollars -= price * count;
		else if (Real) acc.Cash -= price * count;
		else acc.PlayMoney -= price * count;
		long chips = Lobby.Long(option["chipToCharge"]) * count;
		x.Chips += chips;
		x.Entry["chips"] = x.Chips;
		Send(w, "BuyChipResult", new JsonObject { ["amount"] = chips });
		SendSeat(x);
		return count;
	}

	/// <summary>An entry's finishing place: its rank and the place's prize, paid to the account.</summary>
	JsonObject Rank(TableSeat x, int rank, List<JsonObject> prizes)
	{
		x.Entry["rank"] = rank;
		x.Entry["chips"] = x.Chips;
		var r = new JsonObject { ["seat"] = x.No, ["rank"] = rank, ["name"] = x.Name };
		long prize = Lobby.PrizeFor(prizes, rank);
		if (prize > 0)
		{
			r["prizes"] = new JsonArray(new JsonObject { ["type"] = "Cash", ["value"] = prize });
			if (!x.Bot) Credit(x, prize - Advanced(x));
		}
		return r;
	}

	/// <summary>Play a similar game again: an open Sit &amp; Go at the same price (a new one like this when none is open),
	/// paid in the chosen currency.</summary>
	void Replay(TableWatcher w, Account acc, JsonObject currency)
	{
		var similar = s.Tournaments.FirstOrDefault(t => t != Tour && t.State == "Announced" && (string)t.Game["playType"] == (string)Tour.Game["playType"]
			&& t.Game["displayGroup"]?.ToJsonString() == Tour.Game["displayGroup"]?.ToJsonString()
			&& Lobby.BuyIn(t) + Lobby.Fee(t) == Lobby.BuyIn(Tour) + Lobby.Fee(Tour) && t.Players.All(p => (string)p["account"] != acc.Id));
		if (similar == null)
		{
			similar = new Tournament
			{
				Game = Tour.Game.DeepClone().AsObject(), Details = Tour.Details.DeepClone().AsObject(), PrizeStructure = Tour.PrizeStructure.DeepClone().AsObject(),
				Levels = Tour.Levels.DeepClone().AsArray(), Breaks = Tour.Breaks.DeepClone().AsArray(), Password = Tour.Password, Guarantee = Tour.Guarantee
			};
			similar.Game["gameNumber"] = s.Tournaments.Max(t => t.GameNumber) + 1;
			similar.Game["state"] = "Announced";
			similar.Game["registrationState"] = "Registering";
			s.Tournaments.Add(similar);
		}
		var joined = Lobby.TryJoin(s, acc, new JsonObject { ["gameNumber"] = similar.GameNumber, ["request"] = new JsonObject { ["currency"] = currency.DeepClone() } });
		Send(w, "ReplayConfirmationResult", joined["failure"] != null ? new JsonObject { ["failure"] = joined["failure"].DeepClone() }
			: new JsonObject { ["registration"] = new JsonObject { ["gameNumber"] = similar.GameNumber } });
		if (joined["failure"] == null) _ = Tables.StartSoon(s, similar.GameNumber);
	}

	/// <summary>The accounts on the wait list, as the waiting-list DataSet gives them.</summary>
	public JsonObject WaitingElements()
	{
		var e = new JsonObject();
		for (int i = 0; i < WaitList.Count; i++)
		{
			var acc = s.FindAccount(WaitList[i]);
			e[i.ToString()] = new JsonObject { ["id"] = acc?.ExternalId, ["name"] = acc?.Nickname };
		}
		return e;
	}
}

/// <summary>The running cash tables and the table channels of the sockets.</summary>
public static class Tables
{
	public static CashTable Find(ServerState s, int? gameNumber, int? tableNumber)
	{
		string key = $"{gameNumber}-{tableNumber}";
		if (s.CashTables.TryGetValue(key, out var t)) return t;
		var data = s.Tables.FirstOrDefault(d => d["tableNumber"] != null && (int)d["gameNumber"] == gameNumber && (int)d["tableNumber"] == tableNumber);
		return data == null ? null : s.CashTables[key] = new CashTable(s, data);
	}

	/// <summary>Handles the table packets: Enter and Watch open a channel; others on a table channel go to its table.
	/// False when the packet is not a table's.</summary>
	/// <summary>A running tournament's table (made with the account's entry among its seats).</summary>
	public static CashTable FindTournament(ServerState s, Tournament t, string accountId)
	{
		string key = t.GameNumber.ToString();
		if (s.CashTables.TryGetValue(key, out var table)) return table;
		return t.State == "Running" ? s.CashTables[key] = new CashTable(s, t, accountId) : null;
	}

	/// <summary>Starts a Sit &amp; Go: the server's own players fill the free places, the game runs, every account with
	/// an entry gets an Invite to its table (but at a Blitz satellite).</summary>
	public static CashTable Start(ServerState s, Tournament t)
	{
		string[] names = { "Rex", "Mia", "Ozzy", "Lena", "Kai", "Nora", "Ivo", "Tess", "Ugo", "Vera", "Walt", "Xena" };
		int max = (int?)t.Game["maxRegistrationPlayers"] ?? t.Players.Count;
		for (int i = 0; t.Players.Count < Math.Min(max, (int?)t.Game["seats"] ?? 9) && i < names.Length; i++)
			if (t.Players.All(p => (string)p["name"] != names[i])) t.Players.Add(new JsonObject { ["name"] = names[i], ["chips"] = Lobby.Long(t.Details["startChip"]) });
		t.Game["state"] = "Running";
		// A scheduled game with late registration keeps registering while it runs (until the level closes it).
		t.Game["registrationState"] = (string)t.Game["playType"] == "Scheduled" && t.Details["lateRegistrableLevel"] != null ? "Registering" : "Closed";
		t.Game["startedTime"] = ServerState.Time(DateTime.UtcNow);
		var table = FindTournament(s, t, (string)t.Players.FirstOrDefault(p => p["account"] != null)?["account"]); // the invited entry seated
		// A zone Sit&Go (Blitz satellite) sends none: the client opens its entries from the registered games (Cyclone).
		foreach (var p in t.Players.Where(p => p["account"] != null && !table.Satellite))
		{
			var invite = new JsonObject
			{
				["playType"] = t.Game["playType"]?.DeepClone(), ["gameNumber"] = t.GameNumber, ["entryIndex"] = p["entryIndex"]?.DeepClone(), ["timeout"] = 10,
				["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
			};
			// A jackpot's game names the lobby jackpot it came from (the client's play-again registers there).
			if (t.Game["entranceFrom"] != null) invite["entranceFrom"] = t.Game["entranceFrom"].DeepClone();
			_ = s.Push((string)p["account"], "Invite", invite);
		}
		return table;
	}

	/// <summary>A lobby jackpot (displayGroup Pooled) stays open: the first entry of each of its first players up to
	/// maxRegistrationPlayers make a new game of it (the next game number, entranceFrom the jackpot's).</summary>
	static Tournament NewJackpotGame(ServerState s, Tournament pool)
	{
		var game = new Tournament
		{
			Game = pool.Game.DeepClone().AsObject(), Details = pool.Details.DeepClone().AsObject(), PrizeStructure = pool.PrizeStructure.DeepClone().AsObject(),
			Levels = pool.Levels.DeepClone().AsArray(), Breaks = pool.Breaks.DeepClone().AsArray()
		};
		game.Game["gameNumber"] = s.Tournaments.Max(t => t.GameNumber) + 1;
		game.Game["entranceFrom"] = pool.GameNumber;
		game.Players = pool.Players.GroupBy(p => (string)p["account"] ?? (string)p["name"]).Select(g => g.First()).Take((int)pool.Game["maxRegistrationPlayers"]).ToList();
		pool.Players.RemoveAll(game.Players.Contains);
		s.Tournaments.Add(game);
		return game;
	}

	/// <summary>A Sit &amp; Go starts two seconds after the registration that fills it (as many different players,
	/// accounts or the server's own, as maxRegistrationPlayers).</summary>
	public static async Task StartSoon(ServerState s, int? gameNumber)
	{
		await Task.Delay(2000);
		lock (s.Sync)
			if (Lobby.FindTournament(s, gameNumber) is Tournament t && (string)t.Game["playType"] == "SitGo" && t.State == "Announced" && t.Players.Any(p => p["account"] != null)
				&& t.Players.Select(p => (string)p["account"] ?? (string)p["name"]).Distinct().Count() >= ((int?)t.Game["maxRegistrationPlayers"] ?? int.MaxValue))
				Start(s, t.Game["displayGroup"] is JsonArray g && g.Any(x => (string)x == "Pooled") ? NewJackpotGame(s, t) : t);
	}

	public static bool Handle(ServerState s, Connection conn, Account acc, string type, int? channel, JsonObject payload, List<(string Type, JsonNode Payload)> replies)
	{
		if (Blitz.Handle(s, conn, acc, type, channel, payload, replies)) return true;
		if (type == "TryJoin" && payload["gameNumber"] != null) _ = StartSoon(s, Lobby.Number(payload["gameNumber"]));
		if (type == "Enter" || type == "Watch")
		{
			int? g = Lobby.Number(payload["gameNumber"]);
			var table = Find(s, g, Lobby.Number(payload["tableNumber"]))
				?? (Lobby.FindTournament(s, g) is Tournament t ? FindTournament(s, t, acc.Id) : null);
			if (table == null)
			{
				replies.Add((type + "Failure", new JsonObject { ["gameNumber"] = payload["gameNumber"]?.DeepClone(), ["failure"] = "605 Unknown table" }));
				return true;
			}
			table.Open(conn, type == "Enter" ? acc.Id : null, s.NextChannel++);
			TableExtras.Entered(table, table.Watchers.Last(), acc);
			return true;
		}
		if (channel == null) return false;
		foreach (var table in s.CashTables.Values)
		{
			var w = table.Watchers.FirstOrDefault(x => x.Conn == conn && x.Channel == channel);
			if (w == null) continue;
			if (type == "DataSet" || type == "FetchRailTableTickets" || type == "UseRailTableTicket" || type == "UpdatePreference") return false;
			if (type == "Unwatch") table.Watchers.Remove(w);
			else if (!TableExtras.Handle(table, w, acc, type, payload)) table.Handle(w, acc, type, payload);
			return true;
		}
		return false;
	}

	/// <summary>A closed socket follows no table any more.</summary>
	public static void Drop(ServerState s, Connection conn)
	{
		foreach (var table in s.CashTables.Values) table.Watchers.RemoveAll(w => w.Conn == conn);
	}
}
