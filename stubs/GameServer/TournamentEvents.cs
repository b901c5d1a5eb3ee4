// Stand-in for the game server's tournament and operator events (the real server is not here): the notices ahead of a
// break, an add-on break, a time-based game's end (sent after the hand in which their time comes; the event follows
// the next hand), the end of late registration (FrozenPrizePool), the waits of hand-for-hand play and of a Roundup
// game's round (RoundupWaiting), the kinds of breaks (a multi-day stop, an event break), advanced payouts, and the
// operator's actions: a notice to every table, a table deleted, a game cancelled (its entries refunded), a game
// suspended and resumed (POST /operator/...).
using System.Text.Json.Nodes;

namespace GameServer;

public partial class CashTable
{
	/// <summary>The break whose notice was sent (the index of Tour.Breaks), or -1.</summary>
	int breakAhead = -1;
	/// <summary>The add-on break: 0 not told, 1 told ahead, 2 taken.</summary>
	int addonAhead;
	bool endAhead, suspended;
	/// <summary>The suspension asked during a hand: told (ManagementSuspendGame) when the hand has ended.</summary>
	bool suspensionAhead;
	/// <summary>A notice ahead was sent after this hand: the next hand waits a ClientPause (its first action closes the
	/// notice).</summary>
	bool toldAhead;
	/// <summary>Whether the hand just played was dealt hand-for-hand.</summary>
	bool handForHandHand;

	/// <summary>The tournament's breaks: {interval, duration[, isMultiDay][, eventType]}; a multi-day break stops for the
	/// day, an event break (eventType "Cigar") for the event.</summary>
	JsonNode NextBreak => breaksTaken < Tour.Breaks.Count ? Tour.Breaks[breaksTaken] : null;

	bool BreakDue => NextBreak is JsonNode b && (DateTime.UtcNow - started).TotalSeconds >= Minutes(b["interval"]) * (breaksTaken + 1);

	bool AddonDue => Tour.Details["addonOption"] is JsonObject o && LevelLeft() == 0 && Level + 1 == ((int?)o["allowedLevel"]?[1] ?? 0);

	/// <summary>A time-based game (displayGroup TimeBased) ends when the details' playMinutes are up.</summary>
	bool EndDue => Has(Tour.Game["displayGroup"], "TimeBased") && (DateTime.UtcNow - started).TotalSeconds >= Minutes(Tour.Details["playMinutes"]);

	static bool Has(JsonNode group, string name) => group is JsonArray g && g.Any(x => (string)x == name);

	/// <summary>The break is taken after the hand that follows its notice; told now when it was not.</summary>
	bool BreakReady()
	{
		if (breakAhead == breaksTaken) return true;
		breakAhead = breaksTaken;
		var b = NextBreak;
		if (b["eventType"] != null) All("EventBreakTimeReady", new JsonObject { ["eventType"] = b["eventType"].DeepClone() });
		else All("BreakTimeReady", new JsonObject { ["isMultiDay"] = (bool?)b["isMultiDay"] ?? false });
		toldAhead = true;
		return false;
	}

	/// <summary>The add-on break follows the hand after its notice (AddonTimeReady), with AddonBreakTime.</summary>
	bool AddonReady()
	{
		if (addonAhead == 1)
		{
			addonAhead = 2;
			All("AddonBreakTime", new JsonObject { ["remainedTime"] = 15 });
			return true;
		}
		if (addonAhead == 0)
		{
			addonAhead = 1;
			toldAhead = true;
			All("AddonTimeReady", new JsonObject());
		}
		return false;
	}

	/// <summary>The level waits while the add-on break is told and not yet taken.</summary>
	bool AddonHeld => addonAhead == 1;

	bool ToldAhead()
	{
		bool told = toldAhead;
		toldAhead = false;
		return told;
	}

	void EndReady()
	{
		if (endAhead) return;
		endAhead = toldAhead = true;
		All("TimeBasedFinishReady", new JsonObject());
	}

	/// <summary>The break's notice by its kind: BreakTime (isMultiDay for a multi-day stop) or EventBreakTime.</summary>
	void TakeBreak(JsonNode b, int seconds)
	{
		if (b["eventType"] != null) All("EventBreakTime", new JsonObject { ["eventType"] = b["eventType"].DeepClone(), ["remainedTime"] = seconds });
		else All("BreakTime", new JsonObject { ["remainedTime"] = seconds, ["isMultiDay"] = (bool?)b["isMultiDay"] ?? false });
	}

	/// <summary>The break's time; a multi-day stop tells its last minute ahead (ResumeGameReady) and ends with BreakTime
	/// {remainedTime: 0}, an event break with EventBreakTime {remainedTime: 0}.</summary>
	async Task Break(int seconds)
	{
		var b = Tour.Breaks[breaksTaken - 1];
		int last = (bool?)b["isMultiDay"] == true ? Math.Min(seconds, Math.Max(1, (int)Minutes(1))) : 0;
		await Task.Delay((seconds - last) * 1000);
		if (last > 0)
		{
			lock (s.Sync) All("ResumeGameReady", new JsonObject { ["remainedTime"] = last });
			await Task.Delay(last * 1000);
		}
		lock (s.Sync)
		{
			if (b["eventType"] != null) All("EventBreakTime", new JsonObject { ["eventType"] = b["eventType"].DeepClone(), ["remainedTime"] = 0 });
			else if (last > 0) All("BreakTime", new JsonObject { ["remainedTime"] = 0, ["isMultiDay"] = false });
		}
	}

	/// <summary>After a tournament hand: late registration ends past the details' lateRegistrableLevel (the prize pool
	/// is frozen); a time-based game told of its end ranks those still in by their chips and pays the places.</summary>
	void Events()
	{
		if ((string)Tour.Game["registrationState"] == "Registering" && Tour.Details["lateRegistrableLevel"]?[1] is JsonNode last && Level + 1 > (int)last)
		{
			Tour.Game["registrationState"] = "Closed";
			All("FrozenPrizePool", new JsonObject { ["registrationClosed"] = true });
		}
		if (finished || !EndDue) return;
		if (!endAhead)
		{
			EndReady();
			return;
		}
		var prizes = Lobby.Prizes(Tour);
		var ranks = new JsonArray();
		var rest = Seats.Where(x => x != null && x.Chips > 0).OrderByDescending(x => x.Chips).ToList();
		for (int i = 0; i < rest.Count; i++) ranks.Add(Rank(rest[i], i + 1, prizes));
		// Entries still at the game's other tables (none deal here) place below, by their chips too.
		int place = rest.Count;
		foreach (var p in Tour.Players.Where(p => p["rank"] == null).OrderByDescending(p => Lobby.Long(p["chips"])))
		{
			p["rank"] = ++place;
			if (s.FindAccount((string)p["account"]) is Account acc && (string)Tour.Game["buyInToPayout"] == "RealToReal") acc.Cash += Lobby.PrizeFor(prizes, place);
			else if (s.FindAccount((string)p["account"]) is Account play) play.PlayMoney += Lobby.PrizeFor(prizes, place);
		}
		finished = true;
		Tour.Game["state"] = "Finished";
		Tour.Game["registrationState"] = "Completed";
		All("Rankings", new JsonObject { ["ranks"] = ranks });
		All("TimeBasedFinish", new JsonObject());
	}

	/// <summary>The game's entries still in that are not seated here (at its other tables).</summary>
	IEnumerable<JsonObject> EntriesElsewhere() => Tour.Players.Where(p => p["rank"] == null && Seats.All(x => x?.Entry != p));

	/// <summary>Hand-for-hand: a hand over while the game's other tables (the entries not seated here) still play theirs.
	/// They deal no hands here: they finish theirs in a pause between hands, while this table waits, told by
	/// HandForHandWaiting ("Inf", then 0).</summary>
	async Task HandForHandWait()
	{
		lock (s.Sync)
		{
			bool played = handForHandHand;
			handForHandHand = handForHand;
			if (!played || !handForHand || !EntriesElsewhere().Any()) return;
			All("HandForHandWaiting", new JsonObject { ["remainedTime"] = "Inf" });
		}
		await Pause(2500);
		lock (s.Sync) All("HandForHandWaiting", new JsonObject { ["remainedTime"] = 0 });
	}

	/// <summary>A Roundup game (matchType Roundup, levels with matchRound): when the level rises into the next round while
	/// the game's other entries (not seated here) still play theirs, the table waits for them before the next round's
	/// first hand, told by RoundupWaiting {remainedTime}, then {remainedTime: 0}.</summary>
	async Task RoundupWait(int from)
	{
		lock (s.Sync)
		{
			if (finished || (string)Tour.Game["matchType"] != "Roundup" || ((int?)Tour.Levels[Level]["matchRound"] ?? 0) <= ((int?)Tour.Levels[from]["matchRound"] ?? 0)
				|| !EntriesElsewhere().Any()) return;
			All("RoundupWaiting", new JsonObject { ["remainedTime"] = 2 });
		}
		await ClientPause();
		lock (s.Sync) All("RoundupWaiting", new JsonObject { ["remainedTime"] = 0 });
	}

	/// <summary>An advance-payout game (displayGroup AdvancePayout): those still in are paid, ahead, the prize of the
	/// lowest place left (less what they were paid ahead before), told by AdvancedPayout; their final prize is paid less
	/// the advance.</summary>
	void AdvancePayouts(List<JsonObject> prizes, int left)
	{
		if (!Has(Tour.Game["displayGroup"], "AdvancePayout")) return;
		long due = Lobby.PrizeFor(prizes, left);
		foreach (var x in Seats.Where(x => x != null && !x.Bot && x.Chips > 0 && Lobby.Long(x.Entry["advanced"]) < due))
		{
			long advance = due - Lobby.Long(x.Entry["advanced"]);
			x.Entry["advanced"] = due;
			Credit(x, advance);
			foreach (var w in Watchers.Where(w => w.AccountId == x.AccountId))
				Send(w, "AdvancedPayout", new JsonObject { ["payout"] = new JsonObject { ["PrizePayout"] = new JsonObject { ["type"] = "Cash", ["value"] = advance } } });
		}
	}

	long Advanced(TableSeat x) => Lobby.Long(x.Entry?["advanced"]);

	// ---- The operator's actions ----

	/// <summary>A notice to everyone following the table.</summary>
	public void Notify(string text, int duration) =>
		All("Notification", new JsonObject { ["content"] = new JsonObject { ["text"] = text }, ["duration"] = duration });

	/// <summary>The table closes: its seated accounts get their stacks back (a cash table), its followers are told why.</summary>
	public void Delete(string reason)
	{
		finished = true;
		if (pending != null) pending.TrySetResult(new JsonObject { ["action"] = new JsonObject { ["flag"] = "Fold" } });
		if (Tour == null)
			foreach (var x in Seats.Where(x => x != null && !x.Bot && !x.Reserved))
			{
				Credit(x, x.Chips + x.Committed + x.PendingTopUp);
				x.Chips = x.Committed = x.PendingTopUp = 0;
			}
		All("TableDeletion", new JsonObject { ["reason"] = reason });
	}

	/// <summary>The game is cancelled: its table deleted (TableDeletion {reason: GameCancellation}), GameCancellation.</summary>
	public void Cancel()
	{
		Delete("GameCancellation");
		All("GameCancellation", new JsonObject { ["gameNumber"] = GameNumber });
	}

	/// <summary>Management suspends the game (ManagementSuspendGame): no hand is dealt until it resumes. Asked during a
	/// hand, it is told when the hand has ended (the next action would close its notice), as a break is taken.</summary>
	public void Suspend()
	{
		suspended = suspensionAhead = true;
		if (hand.Count == 0) SuspensionTold();
	}

	void SuspensionTold()
	{
		if (!suspensionAhead) return;
		suspensionAhead = false;
		All("ManagementSuspendGame", new JsonObject());
	}

	/// <summary>The game resumes in the given seconds (ResumeGameReady).</summary>
	public async Task Resume(int seconds)
	{
		lock (s.Sync)
		{
			SuspensionTold();
			All("ResumeGameReady", new JsonObject { ["remainedTime"] = seconds });
		}
		await Task.Delay(seconds * 1000);
		lock (s.Sync) suspended = false;
	}
}

/// <summary>The operator's entry: POST /operator/notice {text, duration}, /operator/table-deletion {gameNumber,
/// tableNumber, reason}, /operator/game-cancellation {gameNumber}, /operator/suspension {gameNumber} and
/// /operator/resumption {gameNumber, remainedTime}.</summary>
public static class Operator
{
	public static void Map(WebApplication app, ServerState s)
	{
		app.MapPost("/operator/notice", async (HttpRequest req) =>
		{
			var body = await JsonNode.ParseAsync(req.Body) as JsonObject;
			lock (s.Sync)
				foreach (var table in s.CashTables.Values) table.Notify(Lobby.Text(body["text"]), Lobby.Number(body["duration"]) ?? 10);
			return Results.Ok();
		});
		app.MapPost("/operator/table-deletion", async (HttpRequest req) =>
		{
			var body = await JsonNode.ParseAsync(req.Body) as JsonObject;
			lock (s.Sync)
			{
				string key = $"{Lobby.Number(body["gameNumber"])}-{Lobby.Number(body["tableNumber"])}";
				if (!s.CashTables.Remove(key, out var table)) return Results.NotFound();
				s.Tables.RemoveAll(d => d["tableNumber"] != null && $"{d["gameNumber"]}-{d["tableNumber"]}" == key);
				table.Delete(Lobby.Text(body["reason"]) ?? "Management");
				return Results.Ok();
			}
		});
		app.MapPost("/operator/game-cancellation", async (HttpRequest req) =>
		{
			var body = await JsonNode.ParseAsync(req.Body) as JsonObject;
			lock (s.Sync)
			{
				var t = Lobby.FindTournament(s, Lobby.Number(body["gameNumber"]));
				if (t == null || t.State == "Finished" || t.State == "Cancelled") return Results.NotFound();
				// Each entry's buy-in back in the currency it was paid in (a ticket back unused).
				foreach (var p in t.Players.Where(p => p["account"] != null && p["currency"] != null))
				{
					var acc = s.FindAccount((string)p["account"]);
					string type = Lobby.Text(p["currency"]["type"]);
					if (type == "Ticket") acc.Tickets.First(x => x.Serial == Lobby.Text(p["currency"]["value"]["serial"])).Used = false;
					else if (type == "Tournament Dollars") acc.TournamentDollars += Lobby.Long(p["currency"]["value"]);
					else if ((string)t.Game["buyInToPayout"] == "RealToReal") acc.Cash += Lobby.Long(p["currency"]["value"]);
					else acc.PlayMoney += Lobby.Long(p["currency"]["value"]);
				}
				t.Game["state"] = "Cancelled";
				t.Game["registrationState"] = "Registering"; // as the client takes a cancelled game (its lobby stops at the state)
				if (s.CashTables.Remove(t.GameNumber.ToString(), out var table)) table.Cancel();
				return Results.Ok();
			}
		});
		app.MapPost("/operator/suspension", async (HttpRequest req) =>
		{
			var body = await JsonNode.ParseAsync(req.Body) as JsonObject;
			lock (s.Sync)
			{
				if (!s.CashTables.TryGetValue(Lobby.Text(body["gameNumber"]), out var table)) return Results.NotFound();
				table.Suspend();
				return Results.Ok();
			}
		});
		app.MapPost("/operator/resumption", async (HttpRequest req) =>
		{
			var body = await JsonNode.ParseAsync(req.Body) as JsonObject;
			CashTable table;
			lock (s.Sync)
				if (!s.CashTables.TryGetValue(Lobby.Text(body["gameNumber"]), out table)) return Results.NotFound();
			_ = table.Resume(Lobby.Number(body["remainedTime"]) ?? 10);
			return Results.Ok();
		});
	}
}
