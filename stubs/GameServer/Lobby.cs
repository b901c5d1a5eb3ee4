// Stand-in for the game server's lobby packets (the real server is not here): DataSet/DataSets over the cash tables,
// Blitz pools and tournaments; RegisteredGames; TryJoin/Unjoin moving balances and tickets; OwnedTickets,
// TicketUsableGames, ReentranceState, FetchRailTableTickets, UseRailTableTicket, Watch/Unwatch; the scheduled games'
// start. All answers come from ServerState.
using System.Text.Json.Nodes;

namespace GameServer;

public static class Lobby
{
	public static void Handle(ServerState s, Connection conn, Account acc, string type, JsonObject payload, List<(string Type, JsonNode Payload)> replies)
	{
		switch (type)
		{
			case "DataSet":
				replies.Add(("DataSetResult", DataSet(s, payload)));
				break;
			case "DataSets":
				replies.Add(("DataSetsResult", new JsonObject { ["results"] = new JsonArray((payload["requests"]?.AsArray() ?? new JsonArray()).Select(r => (JsonNode)DataSet(s, r.AsObject())).ToArray()) }));
				break;
			case "RegisteredGames":
				replies.Add((type, RegisteredGames(s, acc)));
				break;
			case "TryJoin":
				replies.Add(("JoinResult", TryJoin(s, acc, payload)));
				break;
			case "Unjoin":
				replies.Add(("UnjoinResult", Unjoin(s, acc, payload)));
				break;
			case "ReentranceState":
				replies.Add(("ReentranceStateResult", Reentrance(s, acc, payload)));
				break;
			case "OwnedTickets":
				replies.Add(("OwnedTicketsResult", new JsonObject { ["tickets"] = new JsonArray(acc.Tickets.Select(t => (JsonNode)TicketView(t)).ToArray()) }));
				break;
			case "TicketUsableGames":
				var ticketGames = new JsonObject();
				foreach (var serial in payload["ticketSerialNumbers"]?.AsArray() ?? new JsonArray())
				{
					var ticket = acc.Tickets.FirstOrDefault(t => t.Serial == Text(serial));
					if (ticket != null) ticketGames[ticket.Serial] = new JsonArray(UsableGames(s, ticket).Select(g => (JsonNode)g).ToArray());
				}
				replies.Add(("TicketUsableGamesResult", new JsonObject { ["ticketGames"] = ticketGames }));
				break;
			case "FetchRailTableTickets":
				replies.Add(("FetchRailTableTicketsResult", new JsonObject { ["tickets"] = acc.RailTableTickets.DeepClone() }));
				break;
			case "UseRailTableTicket":
				// The ticket is spent on the table: watched from now (usedTime), on that game and table.
				var rail = acc.RailTableTickets.FirstOrDefault(t => Text(t["serial"]) == Text(payload["serial"]) && t["usedTime"] == null);
				if (rail != null)
				{
					rail["usedTime"] = ServerState.Time(DateTime.UtcNow);
					rail["usedGameNumber"] = Number(payload["gameNumber"]);
					rail["usedTableNumber"] = Number(payload["tableNumber"]);
				}
				replies.Add(("UseRailTableTicketResult", rail == null ? new JsonObject { ["failure"] = "605 No such ticket" } : new JsonObject()));
				break;
			case "Watch":
				conn.Watching.Add($"{payload["gameNumber"]}-{payload["tableNumber"]}");
				break;
			case "Unwatch":
				conn.Watching.Remove($"{payload["gameNumber"]}-{payload["tableNumber"]}");
				break;
		}
	}

	/// <summary>Once a second, starts each scheduled game whose startTime has come, still Announced and with an account's
	/// entry, as a Sit &amp; Go starts (Tables.Start: the server's players fill its table, each account gets its Invite).</summary>
	public static async Task StartScheduled(ServerState s, CancellationToken stop)
	{
		while (!stop.IsCancellationRequested)
		{
			lock (s.Sync)
				foreach (var t in s.Tournaments.Where(t => (string)t.Game["playType"] == "Scheduled" && t.State == "Announced" && t.Players.Any(p => p["account"] != null)
					&& DateTime.TryParse((string)t.Game["startTime"], null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var at) && at <= DateTime.UtcNow).ToList())
					Tables.Start(s, t);
			try { await Task.Delay(1000, stop); }
			catch (TaskCanceledException) { }
		}
	}

	public static string Text(JsonNode n) => n is JsonValue v && v.TryGetValue<string>(out var str) ? str : n?.ToJsonString();

	public static int? Number(JsonNode n) => int.TryParse(Text(n), out int i) ? i : null;

	public static long Long(JsonNode n) => long.TryParse(Text(n), out long l) ? l : 0;

	static JsonArray Array(IEnumerable<JsonNode> items) => new(items.ToArray());

	static bool Has(JsonNode list, string item) => list is JsonArray a && a.Any(x => Text(x) == item);

	public static Tournament FindTournament(ServerState s, int? gameNumber) => s.Tournaments.FirstOrDefault(t => t.GameNumber == gameNumber);

	static JsonObject FindZone(ServerState s, int? gameNumber) =>
		s.Tables.FirstOrDefault(t => t["tableNumber"] == null && (int)t["gameNumber"] == gameNumber);

	/// <summary>Blitz pool players: the pool's own count plus the accounts' entries.</summary>
	public static int ZonePlayers(ServerState s, JsonObject pool) =>
		((int?)pool["players"] ?? 0) + (s.ZoneEntries.TryGetValue((int)pool["gameNumber"], out var e) ? e.Count : 0);

	public static long BuyIn(Tournament t) => Long(t.Game["buyInMethods"]?["buyIn"]);

	public static long Fee(Tournament t) => Long(t.Game["buyInMethods"]?["buyInFee"]);

	static bool Real(JsonObject game) => (string)game["buyInToPayout"] == "RealToReal";

	static long PrizePool(Tournament t) => Math.Max(t.Guarantee, t.Players.Count * BuyIn(t));

	/// <summary>A bounty game's part of the pool: each entry's bounty.</summary>
	static long BountyPool(Tournament t) => (bool?)t.Game["bountyEnable"] == true ? t.Players.Count * Long(t.Game["bounty"]) : 0;

	static List<JsonObject> Live(Tournament t) => t.Players.Where(p => p["rank"] == null).ToList();

	// ---- DataSet ----

	/// <summary>One DataSet answer: {classes, elements, totalSize}; the game is picked by viewport.where
	/// ["gameNumber", n] or by the number in the classes.</summary>
	static JsonObject DataSet(ServerState s, JsonObject request)
	{
		var classes = (request["classes"]?.AsArray() ?? new JsonArray()).Select(Text).ToList();
		string C(int i) => i < classes.Count ? classes[i] : null;
		var where = request["viewport"]?["where"] as JsonArray;
		int? game = where != null && where.Count > 1 && Text(where[0]) == "gameNumber" ? Number(where[1]) : null;
		var elements = new JsonObject();
		void Add(string key, JsonNode value) => elements[key] = value;

		if (C(0) == "tables" && C(1) == "cash")
		{
			int? g = Number(C(2)), table = Number(C(3));
			foreach (var t in s.Tables.Where(t => t["tableNumber"] != null && (g == null || (int)t["gameNumber"] == g) && (table == null || (int)t["tableNumber"] == table)))
				Add($"{t["gameNumber"]}-{t["tableNumber"]}", t.DeepClone());
		}
		else if (C(0) == "games" && C(1) == "zone-cash")
		{
			foreach (var t in s.Tables.Where(t => t["tableNumber"] == null && (game == null || (int)t["gameNumber"] == game)))
			{
				var e = t.DeepClone().AsObject();
				e["players"] = ZonePlayers(s, t);
				Add(t["gameNumber"].ToString(), e);
			}
		}
		else if (C(0) == "games" && (C(1) == "tournament" || C(1) == "zone-sit-and-go"))
		{
			string playType = C(2) == "scheduled" ? "Scheduled" : "SitGo";
			bool zone = C(1) == "zone-sit-and-go";
			game ??= Number(C(3));
			// A zone Sit&Go (a Blitz satellite) is listed with the zone games only; asked for by its number (its lobby, its
			// table), it is found as a Sit&Go too.
			foreach (var t in s.Tournaments.Where(t => (string)t.Game["playType"] == playType && (Has(t.Game["displayGroup"], "Zone") == zone || game != null) && (game == null || t.GameNumber == game)))
				Add(t.GameNumber.ToString(), GameElement(t));
		}
		else if (C(0) == "waiting-list" && Tables.Find(s, Number(C(2)), Number(C(3))) is CashTable cash)
			elements = cash.WaitingElements();
		else if (FindTournament(s, game ?? Number(C(3))) is Tournament t)
		{
			switch (C(0))
			{
				case "game-details":
					Add(t.GameNumber.ToString(), Details(s, t));
					break;
				case "prize-structure":
					Add(t.GameNumber.ToString(), new JsonObject { ["gameNumber"] = t.GameNumber, ["prizeStructure"] = t.PrizeStructure.DeepClone() });
					break;
				case "levels":
					for (int i = 0; i < t.Levels.Count; i++) Add(i.ToString(), t.Levels[i].DeepClone());
					break;
				case "breaks":
					for (int i = 0; i < t.Breaks.Count; i++) Add(i.ToString(), t.Breaks[i].DeepClone());
					break;
				case "prizes":
					foreach (var p in Prizes(t)) Add((string)p["places"], p);
					break;
				case "ranks":
					var ranks = Ranks(t);
					for (int i = 0; i < ranks.Count; i++) Add(i.ToString(), ranks[i]);
					break;
				case "tables":
					foreach (var table in TournamentTables(t)) Add(table["tableNumber"].ToString(), table);
					break;
			}
		}
		return new JsonObject { ["classes"] = Array(classes.Select(c => (JsonNode)c)), ["elements"] = elements, ["totalSize"] = elements.Count };
	}

	static JsonObject GameElement(Tournament t)
	{
		var e = t.Game.DeepClone().AsObject();
		e["registeredPlayers"] = t.Players.Count;
		e["passwordProtected"] = t.Password != null;
		return e;
	}

	static JsonObject Details(ServerState s, Tournament t)
	{
		var d = t.Details.DeepClone().AsObject();
		d["gameNumber"] = t.GameNumber;
		d["prizePool"] = new JsonObject { ["clazz"] = Real(t.Game) ? "Real" : "Play", ["value"] = PrizePool(t) };
		if (BountyPool(t) > 0) d["bountyPool"] = BountyPool(t);
		var lower = t.Qualifiers.Select(q => FindTournament(s, q)).Where(q => q != null).Select(q => (JsonNode)GameElement(q)).ToArray();
		if (lower.Length > 0) d["lowerTournaments"] = new JsonArray(lower);
		var live = Live(t);
		if (t.State == "Running" && live.Count > 0)
		{
			d["largestStack"] = live.Max(p => Long(p["chips"]));
			d["smallestStack"] = live.Min(p => Long(p["chips"]));
			d["averageStack"] = live.Sum(p => Long(p["chips"])) / live.Count;
		}
		return d;
	}

	/// <summary>The payouts of the enrolment band that holds the current entry count: "2 - 6": {"1": "65 / 100", ...}.
	/// The places share the pool less the bounties; the client works out each place's rate from the prize and the pool.</summary>
	public static List<JsonObject> Prizes(Tournament t)
	{
		var list = new List<JsonObject>();
		if (t.PrizeStructure["ratesPerEnrollments"] is not JsonObject bands || bands.Count == 0) return list;
		int n = t.Players.Count;
		var band = bands.FirstOrDefault(b => { var p = b.Key.Split(" - "); return n >= int.Parse(p[0]) && n <= int.Parse(p[1]); });
		if (band.Value == null) band = bands.First();
		long pool = PrizePool(t) - BountyPool(t);
		foreach (var (places, rate) in band.Value.AsObject())
		{
			var r = Text(rate).Split(" / ");
			long numerator = long.Parse(r[0]), denominator = long.Parse(r[1]);
			list.Add(new JsonObject
			{
				["places"] = places.Contains(" - ") ? places : places + " - " + places, // a single place as the range "3 - 3"
				["prizes"] = new JsonArray(new JsonObject { ["type"] = "Cash", ["value"] = pool * numerator / denominator })
			});
		}
		return list;
	}

	/// <summary>Cash prize of a finishing place, from the prizes list ("4 - 6" covers places 4 to 6).</summary>
	public static long PrizeFor(List<JsonObject> prizes, int rank)
	{
		foreach (var p in prizes)
		{
			var range = ((string)p["places"]).Split(" - ");
			if (rank >= int.Parse(range[0]) && rank <= int.Parse(range[^1])) return Long(p["prizes"][0]["value"]);
		}
		return 0;
	}

	/// <summary>Entries still in by chips (with their table while running), then the busted ones by finishing place
	/// (with their prize).</summary>
	static List<JsonObject> Ranks(Tournament t)
	{
		var prizes = Prizes(t);
		var live = Live(t);
		int seats = (int?)t.Game["seats"] ?? 9;
		var list = new List<JsonObject>();
		foreach (var p in t.Players.OrderBy(p => p["rank"] == null ? 0 : 1).ThenByDescending(p => Long(p["chips"])).ThenBy(p => (int?)p["rank"] ?? 0))
		{
			var r = new JsonObject { ["name"] = (string)p["name"], ["chip"] = Long(p["chips"]) };
			if ((int?)p["reEnterCount"] > 0) r["reEnterCount"] = (int)p["reEnterCount"]; // a re-entry shows as "name * 2"
			if (p["rank"] == null && t.State == "Running") r["tableNumber"] = live.IndexOf(p) / seats + 1; // seated as TournamentTables seats them
			if (p["rank"] != null)
			{
				int rank = (int)p["rank"];
				r["rank"] = rank;
				long prize = PrizeFor(prizes, rank);
				if (prize > 0) r["prizes"] = new JsonArray(new JsonObject { ["type"] = "Cash", ["value"] = prize });
			}
			list.Add(r);
		}
		return list;
	}

	/// <summary>A running tournament's tables: its players still in, seated in order, seats (default 9) to a table.</summary>
	static List<JsonObject> TournamentTables(Tournament t)
	{
		var list = new List<JsonObject>();
		if (t.State != "Running") return list;
		int seats = (int?)t.Game["seats"] ?? 9;
		var live = Live(t);
		for (int i = 0; i * seats < live.Count; i++)
		{
			var at = live.Skip(i * seats).Take(seats).ToList();
			list.Add(new JsonObject
			{
				["gameNumber"] = t.GameNumber, ["tableNumber"] = i + 1, ["sitters"] = at.Count,
				["largestStack"] = at.Max(p => Long(p["chips"])), ["smallestStack"] = at.Min(p => Long(p["chips"]))
			});
		}
		return list;
	}

	// ---- Registrations ----

	/// <summary>The account's live entries: its cash seats first, then its tournament entries not all busted, then Blitz.</summary>
	public static JsonObject RegisteredGames(ServerState s, Account acc)
	{
		var elements = new JsonArray();
		foreach (var t in s.CashTables.Values.Where(t => t.Tour == null && t.Pool == null && t.Seats.Any(x => x?.AccountId == acc.Id)))
			elements.Add(new JsonObject { ["gameNumber"] = t.GameNumber, ["tableNumber"] = t.TableNumber, ["playType"] = "Cash", ["gameState"] = "Running" });
		foreach (var t in s.Tournaments.Where(t => t.State == "Announced" || t.State == "Running"))
		{
			var mine = t.Players.Where(p => (string)p["account"] == acc.Id).ToList();
			if (mine.All(p => p["rank"] != null)) continue;
			var e = new JsonObject
			{
				["gameNumber"] = t.GameNumber, ["playType"] = t.Game["playType"]?.DeepClone(), ["gameState"] = t.State, ["state"] = t.State,
				["unjoiningAllowed"] = t.State == "Announced",
				["entryIndexes"] = Array(mine.Where(p => p["rank"] == null).Select(p => p["entryIndex"].DeepClone())),
				["displayGroup"] = t.Game["displayGroup"]?.DeepClone() ?? new JsonArray(), ["title"] = t.Game["title"]?.DeepClone(), ["entranceFrom"] = 0
			};
			if (t.Game["startTime"] != null) e["startTime"] = t.Game["startTime"].DeepClone();
			elements.Add(e);
		}
		foreach (var (gameNumber, entries) in s.ZoneEntries)
		{
			var mine = entries.Where(e => (string)e["account"] == acc.Id).ToList();
			var pool = FindZone(s, gameNumber);
			if (mine.Count == 0 || pool == null) continue;
			elements.Add(new JsonObject
			{
				["gameNumber"] = gameNumber, ["playType"] = "Cash", ["gameState"] = "Running",
				["entryIndexes"] = Array(mine.Select(e => e["entryIndex"].DeepClone())),
				["displayGroup"] = pool["displayGroup"]?.DeepClone(), ["title"] = pool["title"]?.DeepClone()
			});
		}
		return new JsonObject { ["elements"] = elements, ["totalSize"] = elements.Count };
	}

	/// <summary>True while the account has an active Poker ban (permanent, or its duration not yet over).</summary>
	static bool PokerBanned(Account acc)
	{
		if (acc.PlayRestriction["games"]?["Poker"] is not JsonObject ban) return false;
		string duration = (string)ban["duration"];
		if (duration == "Inf") return true;
		var m = System.Text.RegularExpressions.Regex.Match(duration ?? "", @"^P(?:(\d+)D)?(?:T(?:(\d+)H)?(?:(\d+)M)?)?$");
		if (!m.Success || !DateTime.TryParse((string)ban["dateTime"], null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var start)) return false;
		var length = new TimeSpan(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0, m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0, 0);
		return start + length > DateTime.UtcNow;
	}

	/// <summary>The responsible-gaming limits on a real-money buy-in: the stakes limit of the play type (Scheduled,
	/// SitGo: buyIn; Cash: maxStake) and what is left of each debit limit that covers it.</summary>
	static bool OverLimits(Account acc, string playType, long amount, long stake)
	{
		var pr = acc.PlayRestriction;
		if (pr["stakes"]?[playType] is JsonObject limit)
		{
			long max = Long((limit["buyIn"] ?? limit["maxStake"])?["value"]);
			if (stake > max) return true;
		}
		if (pr["debits"] is JsonObject debits)
		{
			var now = DateTime.UtcNow;
			foreach (var (period, l) in debits)
			{
				if (l is not JsonObject d || !Has(d["playTypes"], playType)) continue;
				var start = period == "P30D" ? new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc)
					: period == "P7D" ? now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)) : now.Date;
				if (acc.Debits.Where(x => x.Time >= start).Sum(x => x.Amount) + amount > Long(d["max"]?["value"])) return true;
			}
		}
		return false;
	}

	static JsonObject Failure(int? gameNumber, string failure) => new() { ["gameNumber"] = gameNumber, ["failure"] = failure };

	public static JsonObject TryJoin(ServerState s, Account acc, JsonObject payload)
	{
		int? g = Number(payload["gameNumber"]);
		var request = payload["request"] as JsonObject ?? new JsonObject();
		int count = Math.Max(1, Number(request["entriesToBeJoin"]) ?? 1);
		if (PokerBanned(acc)) return Failure(g, "753 Poker is restricted for this account");
		if (FindZone(s, g) is JsonObject pool) return JoinZone(s, acc, pool, request, count);
		var t = FindTournament(s, g);
		if (t == null) return Failure(g, "605 Unknown game");
		if (t.Password != null && !string.Equals(Text(request["password"]), t.Password, StringComparison.OrdinalIgnoreCase))
			return Failure(g, "614 Wrong password");
		if ((string)t.Game["registrationState"] != "Registering" || (t.State != "Announced" && t.State != "Running"))
			return Failure(g, "609 Registration is closed");
		var mine = t.Players.Where(p => (string)p["account"] == acc.Id).ToList();
		bool multi = request["entriesToBeJoin"] != null;
		if (!multi && mine.Any(p => p["rank"] == null)) return Failure(g, "608 Already registered");
		int reEnterCount = mine.Count == 0 ? 0 : mine.Max(p => (int?)p["reEnterCount"] ?? 0) + 1;
		if (!multi && mine.Count > 0 && reEnterCount > ((int?)t.Details["maxReEntryCount"] ?? 0))
			return Failure(g, "609 No re-entry left");
		// A pooled game (a jackpot) seats its entries at tables of its own as they fill: it is never full.
		if (!Has(t.Game["displayGroup"], "Pooled") && t.Players.Count + count > ((int?)t.Game["maxRegistrationPlayers"] ?? int.MaxValue)) return Failure(g, "609 The game is full");

		// Payment: the game's buy-in + fee per entry, in the chosen currency.
		var methods = t.Game["buyInMethods"]?["methods"] as JsonArray ?? new JsonArray();
		long price = BuyIn(t) + Fee(t), total = price * count;
		var currency = request["currency"];
		string kind = currency is JsonObject c ? Text(c["type"]) : Text(currency);
		JsonObject paid = null;
		if (methods.Count == 0 || kind == "Free")
		{
			if (methods.Count > 0) return Failure(g, "605 The game is not free");
		}
		else if (kind == "Ticket Serial Number")
		{
			string serial = Text(currency["value"]);
			var ticket = acc.Tickets.FirstOrDefault(x => x.Serial == serial && !x.Used);
			if (ticket == null || count > 1 || !UsableGames(s, ticket).Contains(t.GameNumber)) return Failure(g, "605 The ticket cannot be used");
			ticket.Used = true;
			paid = new JsonObject { ["type"] = "Ticket", ["value"] = new JsonObject { ["serial"] = serial } };
		}
		else if (kind == "Tournament Dollars" && Has(methods, kind) && Real(t.Game))
		{
			if (acc.TournamentDollars < total) return Failure(g, "751 Not enough tournament dollars");
			acc.TournamentDollars -= total;
			paid = new JsonObject { ["type"] = kind, ["value"] = price };
		}
		else if (kind == "Cash" && Has(methods, "Cash"))
		{
			bool real = Real(t.Game);
			if ((real ? acc.Cash : acc.PlayMoney) < total) return Failure(g, "751 Not enough money");
			if (real && OverLimits(acc, (string)t.Game["playType"], total, price)) return Failure(g, "753 Over the play limits");
			if (real)
			{
				acc.Cash -= total;
				acc.Debits.Add((DateTime.UtcNow, total));
			}
			else acc.PlayMoney -= total;
			paid = new JsonObject { ["type"] = "Cash", ["value"] = price };
		}
		else return Failure(g, "605 The game does not take " + kind);

		int next = mine.Count == 0 ? 0 : mine.Max(p => (int)p["entryIndex"]) + 1;
		var indexes = new JsonArray();
		for (int i = 0; i < count; i++)
		{
			var entry = new JsonObject { ["account"] = acc.Id, ["name"] = acc.Name, ["entryIndex"] = next + i, ["chips"] = Long(t.Details["startChip"]), ["reEnterCount"] = multi ? 0 : reEnterCount };
			if (paid != null) entry["currency"] = paid.DeepClone();
			t.Players.Add(entry);
			indexes.Add(next + i);
		}
		var result = new JsonObject { ["entryIndexes"] = indexes };
		if (paid != null) result["currency"] = paid.DeepClone();
		return new JsonObject { ["gameNumber"] = t.GameNumber, ["result"] = result };
	}

	/// <summary>Blitz: entriesToBeJoin seats of the chosen buy-in (within the pool's min and max), paid in cash or play money.</summary>
	static JsonObject JoinZone(ServerState s, Account acc, JsonObject pool, JsonObject request, int count)
	{
		int g = (int)pool["gameNumber"];
		long amount = Long(request["currency"]?["value"]);
		if (amount < Long(pool["buyInMethods"]?["min"]) || amount > Long(pool["buyInMethods"]?["max"])) return Failure(g, "605 Buy-in out of range");
		bool real = Real(pool);
		long total = amount * count;
		if ((real ? acc.Cash : acc.PlayMoney) < total) return Failure(g, "751 Not enough money");
		if (real && OverLimits(acc, "Cash", total, Long(pool["bigBlind"]))) return Failure(g, "753 Over the play limits");
		if (real)
		{
			acc.Cash -= total;
			acc.Debits.Add((DateTime.UtcNow, total));
		}
		else acc.PlayMoney -= total;
		if (!s.ZoneEntries.TryGetValue(g, out var entries)) s.ZoneEntries[g] = entries = new List<JsonObject>();
		var mine = entries.Where(e => (string)e["account"] == acc.Id).ToList();
		int next = mine.Count == 0 ? 0 : mine.Max(e => (int)e["entryIndex"]) + 1;
		var indexes = new JsonArray();
		for (int i = 0; i < count; i++)
		{
			entries.Add(new JsonObject { ["account"] = acc.Id, ["entryIndex"] = next + i, ["amount"] = amount });
			indexes.Add(next + i);
		}
		return new JsonObject { ["gameNumber"] = g, ["result"] = new JsonObject { ["entryIndexes"] = indexes, ["currency"] = new JsonObject { ["type"] = "Cash", ["value"] = amount } } };
	}

	/// <summary>Gives back what each removed entry paid: cash or tournament dollars, or the ticket.</summary>
	internal static JsonObject Refund(Account acc, bool real, List<JsonObject> removed)
	{
		JsonObject currency = null;
		foreach (var e in removed)
		{
			if (e["currency"] is not JsonObject paid) continue;
			string kind = (string)paid["type"];
			if (kind == "Ticket")
			{
				var ticket = acc.Tickets.FirstOrDefault(t => t.Serial == (string)paid["value"]["serial"]);
				if (ticket != null) ticket.Used = false;
				currency ??= paid.DeepClone().AsObject();
				continue;
			}
			long value = Long(paid["value"]);
			if (kind == "Tournament Dollars") acc.TournamentDollars += value;
			else if (real)
			{
				acc.Cash += value;
				acc.Debits.Add((DateTime.UtcNow, -value));
			}
			else acc.PlayMoney += value;
			if (currency == null) currency = new JsonObject { ["type"] = kind, ["value"] = value };
			else if ((string)currency["type"] == kind) currency["value"] = Long(currency["value"]) + value;
		}
		return currency;
	}

	static JsonObject Unjoin(ServerState s, Account acc, JsonObject payload)
	{
		int? g = Number(payload["gameNumber"]);
		var request = payload["request"] as JsonObject ?? new JsonObject();
		int? count = Number(request["entriesToBeUnjoin"]);
		var result = new JsonObject();
		if (FindZone(s, g) is JsonObject pool)
		{
			var entries = s.ZoneEntries.GetValueOrDefault(g.Value) ?? new List<JsonObject>();
			var mine = entries.Where(e => (string)e["account"] == acc.Id).Reverse().Take(count ?? int.MaxValue).ToList();
			if (mine.Count == 0) return Failure(g, "605 Not registered");
			long back = mine.Sum(e => Long(e["amount"]));
			if (Real(pool))
			{
				acc.Cash += back;
				acc.Debits.Add((DateTime.UtcNow, -back));
			}
			else acc.PlayMoney += back;
			entries.RemoveAll(mine.Contains);
			result["currency"] = new JsonObject { ["type"] = "Cash", ["value"] = back };
			return new JsonObject { ["gameNumber"] = g, ["result"] = result };
		}
		var t = FindTournament(s, g);
		if (t == null) return Failure(g, "605 Unknown game");
		var live = t.Players.Where(p => (string)p["account"] == acc.Id && p["rank"] == null).Reverse().Take(count ?? int.MaxValue).ToList();
		if (live.Count == 0) return Failure(g, "605 Not registered");
		if (t.State != "Announced") return Failure(g, "610 Unregistration is over");
		t.Players.RemoveAll(live.Contains);
		var currency = Refund(acc, Real(t.Game), live);
		if (currency != null) result["currency"] = currency;
		result["entriesUnjoined"] = live.Count;
		return new JsonObject { ["gameNumber"] = t.GameNumber, ["result"] = result };
	}

	/// <summary>A busted player of a running tournament still in late registration may re-enter while re-entries are left.</summary>
	static JsonObject Reentrance(ServerState s, Account acc, JsonObject payload)
	{
		int? g = Number(payload["gameNumber"]);
		var t = FindTournament(s, g);
		var mine = t?.Players.Where(p => (string)p["account"] == acc.Id).ToList() ?? new List<JsonObject>();
		if (t == null || mine.Count == 0 || mine.Any(p => p["rank"] == null) || t.State != "Running" || (string)t.Game["registrationState"] != "Registering")
			return Failure(g, "609 Re-entry is not possible");
		var last = mine.OrderByDescending(p => (int?)p["reEnterCount"] ?? 0).First();
		return new JsonObject
		{
			["gameNumber"] = t.GameNumber,
			["result"] = new JsonObject
			{
				["maxCount"] = (int?)t.Details["maxReEntryCount"] ?? 0, ["reenteredCount"] = (int?)last["reEnterCount"] ?? 0, ["rank"] = (int)last["rank"],
				["currency"] = new JsonObject { ["type"] = "Cash", ["value"] = BuyIn(t) + Fee(t) }
			}
		};
	}

	// ---- Tickets ----

	static JsonObject TicketView(Ticket t)
	{
		bool expired = DateTime.TryParse(t.ExpirationTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var end) && end < DateTime.UtcNow;
		var v = new JsonObject
		{
			["serial"] = t.Serial, ["name"] = new JsonObject { ["text"] = t.Name }, ["constraint"] = t.Constraint,
			["state"] = t.Used ? "Used" : expired ? "Expired" : "Active", ["grantedTime"] = t.GrantedTime, ["expirationTime"] = t.ExpirationTime
		};
		if (t.Constraint == "Bounded" && t.Games.Count > 0) v["boundedGame"] = t.Games[0];
		return v;
	}

	/// <summary>A bounded ticket's games; a generic ticket's: the open games taking "Generic Ticket" at its value.</summary>
	static List<int> UsableGames(ServerState s, Ticket ticket)
	{
		if (ticket.Constraint == "Bounded") return ticket.Games.ToList();
		return s.Tournaments.Where(t => Has(t.Game["buyInMethods"]?["methods"], "Generic Ticket") && BuyIn(t) + Fee(t) == ticket.Value
			&& (string)t.Game["registrationState"] == "Registering").Select(t => t.GameNumber).ToList();
	}
}
