// Stand-in for the game server's cash tables (the real server is not here): one CashTable per tables/cash element,
// with seats for the accounts and for the server's own simple players (seated from the element's "sitters"), real
// hands (shuffled deck, blinds, four betting rounds, side pots, showdown with HandEvaluator) and the packets of the
// table channel that the client's GamesApi* handlers read. Each Enter or Watch opens a new server channel (100 and up).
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
	public long Chips, Bet, Committed, PendingTopUp;
	public bool SitIn, Reserved, InHand, Folded, AllIn, Acted, SitOutNext;
	public int TimeBank = 30;
	public List<string> Hole = new();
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

public class CashTable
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
	readonly Channel<(Connection, string)> outbox = Channel.CreateUnbounded<(Connection, string)>();
	List<TableSeat> hand = new();
	List<string> deck = new(), board = new();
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

	public int GameNumber => (int)Data["gameNumber"];
	public int TableNumber => (int)Data["tableNumber"];
	long SmallBlind => (long)Data["smallBlind"];
	long BigBlind => (long)Data["bigBlind"];
	long Min => (long)Data["buyInMethods"]["min"];
	long Max => (long)Data["buyInMethods"]["max"];
	long Default => (long)Data["buyInMethods"]["default"];
	bool Real => (string)Data["buyInToPayout"] == "RealToReal";
	string Limit => (string)Data["betLimitType"];
	bool Omaha => ((string)Data["gameType"]).Contains("Omaha");
	int HoleCount => (string)Data["gameType"] == "5Card Omaha" ? 5 : Omaha ? 4 : 2;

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

	List<TableSeat> Active() => Seats.Where(x => x != null && x.SitIn && !x.Reserved && x.Chips > 0).ToList();

	JsonObject SeatView(TableSeat x) => new()
	{
		["seat"] = x.No, ["id"] = x.Id, ["name"] = x.Name, ["avatar"] = x.Avatar, ["chip"] = x.Reserved ? 0 : x.Chips,
		["sitIn"] = x.SitIn, ["reserved"] = x.Reserved
	};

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
		var level = new JsonObject { ["smallBlind"] = SmallBlind, ["bigBlind"] = BigBlind, ["ante"] = 0 };
		if (Data["minStakes"] != null) level["minStakes"] = Data["minStakes"].DeepClone();
		if (Data["maxStakes"] != null) level["maxStakes"] = Data["maxStakes"].DeepClone();
		var t = new JsonObject
		{
			["gameNumber"] = GameNumber, ["tableNumber"] = TableNumber, ["maxSeatCount"] = Seats.Length, ["handNumber"] = HandNumber,
			["isParticipant"] = mine != null && hand.Contains(mine) && !mine.Folded,
			["play"] = play,
			["sitters"] = new JsonArray(Seats.Where(x => x != null).Select(x => (JsonNode)SeatView(x)).ToArray()),
			["features"] = new JsonObject(), ["states"] = new JsonObject(), ["level"] = level, ["timestamp"] = Stamp()
		};
		if (mine != null) t["mySeat"] = mine.No;
		return t;
	}

	static JsonArray Cards(IEnumerable<string> cards) => new(cards.Select(c => (JsonNode)c).ToArray());

	JsonObject HoleView(TableSeat x, TableSeat viewer) => new() { ["seat"] = x.No, ["cards"] = Cards(x == viewer ? x.Hole : x.Hole.Select(_ => "-")) };

	void AddStrength(JsonObject payload, TableSeat mine)
	{
		if (mine == null || !hand.Contains(mine) || mine.Folded || (Omaha && board.Count < 3)) return;
		var v = HandEvaluator.Best(mine.Hole, board, Omaha);
		payload["highHandStrength"] = new JsonArray(v.Name, Cards(v.Cards));
	}

	// ---- Packets from the table's channel ----

	public void Handle(TableWatcher w, Account acc, string type, JsonObject payload)
	{
		var mine = SeatOf(acc.Id);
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
				break;
			case "Selection":
				if (mine != null && turn == mine.No && pending != null) pending.TrySetResult(payload);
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
				if (mine != null) Leave(mine);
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

	void Result(TableSeat x, string flag, long chip)
	{
		latestActions[x.No.ToString()] = flag;
		var action = new JsonObject { ["flag"] = flag };
		if (chip > 0) action["chip"] = chip;
		All("SelectionResult", new JsonObject { ["seat"] = x.No, ["action"] = action, ["playerChip"] = x.Chips, ["timestamp"] = Stamp() });
	}

	// ---- The hand ----

	async Task Run()
	{
		while (true)
		{
			bool ready;
			lock (s.Sync)
			{
				foreach (var x in Seats.Where(x => x != null && x.Reserved && x.ReservedUntil < DateTime.UtcNow).ToList()) Empty(x);
				ready = Watchers.Count > 0 && Active().Count >= 2;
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
			}
			finally
			{
				lock (s.Sync) EndHand();
			}
			await BetweenHands();
		}
	}

	Task Pause(int ms) => Task.Delay(ms * Pace / 100);

	async Task PlayHand()
	{
		lock (s.Sync)
		{
			hand = Active();
			HandNumber++;
			latestActions.Clear();
			board.Clear();
			pots.Clear();
			var order = Enumerable.Range(1, Seats.Length).Select(i => (dealer + i + Seats.Length) % Seats.Length).ToList();
			dealer = order.First(i => hand.Any(x => x.No == i));
			deck = Deck();
			foreach (var x in hand)
			{
				x.InHand = true;
				x.Folded = x.AllIn = x.Acted = false;
				x.Bet = x.Committed = 0;
				x.Hole.Clear();
			}
			All("DealerSeat", new JsonObject { ["dealerSeat"] = dealer });
			All("HandStart", w => new JsonObject
			{
				["handNumber"] = HandNumber, ["dealerSeat"] = dealer, ["isParticipant"] = hand.Any(x => x.AccountId == w.AccountId && w.AccountId != null), ["timestamp"] = Stamp()
			});
			round = "ForcedBet";
			All("Round", new JsonObject { ["currentRound"] = round });
			var sb = hand.Count == 2 ? hand.First(x => x.No == dealer) : Next(dealer);
			var bb = Next(sb.No);
			Post(sb, "SmallBlind", SmallBlind);
			Post(bb, "BigBlind", BigBlind);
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
			round = "FirstBet";
			All("Round", new JsonObject { ["currentRound"] = round });
		}
		await Pause(1500);
		string[] rounds = { "FirstBet", "SecondBet", "ThirdBet", "FourthBet" };
		for (int r = 0; r < rounds.Length; r++)
		{
			if (r > 0)
			{
				lock (s.Sync)
				{
					if (Live().Count < 2) break;
					round = rounds[r];
					All("Round", new JsonObject { ["currentRound"] = round });
					var cards = Enumerable.Range(0, r == 1 ? 3 : 1).Select(_ => Draw()).ToList();
					board.AddRange(cards);
					All("BoardCards", w =>
					{
						var p = new JsonObject { ["cards"] = Cards(cards) };
						AddStrength(p, w.AccountId == null ? null : SeatOf(w.AccountId));
						return p;
					});
					currentBet = raiseCount = 0;
					minRaise = BigBlind;
					foreach (var x in hand) x.Acted = false;
				}
				await Pause(1200);
			}
			int first;
			lock (s.Sync) first = r == 0 ? Next(Next(hand.Count == 2 ? dealer : Next(dealer).No).No).No : Next(dealer).No;
			await Betting(first);
			lock (s.Sync) Gather();
			await Pause(600);
		}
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
		long a = Math.Min(amount, x.Chips);
		Put(x, a);
		Result(x, flag, a);
	}

	void Put(TableSeat x, long amount)
	{
		x.Chips -= amount;
		x.Bet += amount;
		x.Committed += amount;
		if (x.Chips == 0) x.AllIn = true;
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
		long toCall = Math.Min(currentBet - x.Bet, x.Chips), all = x.Bet + x.Chips;
		var list = new List<JsonObject> { new() { ["flag"] = "Fold" } };
		list.Add(toCall == 0 ? new JsonObject { ["flag"] = "Check" } : new JsonObject { ["flag"] = "Call", ["chip"] = toCall });
		bool othersCanAct = Live().Any(p => p != x && !p.AllIn);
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
		return list;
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
		long toCall = Math.Min(currentBet - x.Bet, x.Chips), all = x.Bet + x.Chips;
		if (flag.StartsWith("AllIn")) chip = all;
		switch (flag)
		{
			case "Fold":
				Fold(x);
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
			top.AllIn = top.Chips == 0;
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
		while (shown && board.Count < 5) board.Add(Draw());
		var potResults = new JsonArray();
		var won = new Dictionary<TableSeat, long>();
		foreach (var (amount, eligible) in Pots())
		{
			var best = eligible.Select(x => (Seat: x, Value: HandEvaluator.Best(x.Hole, board, Omaha).Score)).ToList();
			long top = best.Max(b => b.Value);
			var winners = Rotation(dealer).Where(x => best.Any(b => b.Seat == x && b.Value == top)).ToList();
			for (int i = 0; i < winners.Count; i++)
			{
				long share = amount / winners.Count + (i < amount % winners.Count ? 1 : 0);
				winners[i].Chips += share;
				won[winners[i]] = won.GetValueOrDefault(winners[i]) + share;
			}
			potResults.Add(new JsonObject { ["winners"] = new JsonArray(winners.Select(x => (JsonNode)new JsonObject { ["seat"] = x.No, ["winChip"] = amount / winners.Count + (winners.IndexOf(x) < amount % winners.Count ? 1 : 0) }).ToArray()) });
		}
		foreach (var pot in potResults)
			foreach (var w in pot["winners"].AsArray())
				w["playerChip"] = hand.First(x => x.No == (int)w["seat"]).Chips;
		var result = new JsonObject { ["potResults"] = potResults };
		if (shown)
		{
			result["winnerHands"] = new JsonArray(live.Where(won.ContainsKey).Select(x => (JsonNode)new JsonObject { ["seat"] = x.No, ["holeCards"] = Cards(x.Hole) }).ToArray());
			result["loserHands"] = new JsonArray(live.Where(x => !won.ContainsKey(x)).Select(x => (JsonNode)new JsonObject { ["seat"] = x.No, ["holeCards"] = Cards(x.Hole) }).ToArray());
			result["boardCards"] = Cards(board);
		}
		var lastChips = new JsonObject();
		foreach (var x in hand.Where(x => Seats[x.No] == x)) lastChips[x.No.ToString()] = x.Chips;
		result["lastChips"] = lastChips;
		round = "Showdown";
		awaitingReady = hand.Where(x => !x.Bot && Seats[x.No] == x).Select(x => x.AccountId).ToHashSet();
		result["timestamp"] = Stamp();
		All("HandResult", result);
		foreach (var x in hand) x.Committed = 0;
		pots.Clear();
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
		}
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
	public static bool Handle(ServerState s, Connection conn, Account acc, string type, int? channel, JsonObject payload, List<(string Type, JsonNode Payload)> replies)
	{
		if (type == "Enter" || type == "Watch")
		{
			var table = Find(s, Lobby.Number(payload["gameNumber"]), Lobby.Number(payload["tableNumber"]));
			if (table == null)
			{
				if (Lobby.FindTournament(s, Lobby.Number(payload["gameNumber"])) != null) return false;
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
			if (type == "DataSet" || type == "FetchRailTableTickets" || type == "UpdatePreference") return false;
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
