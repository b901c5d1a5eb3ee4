// Stand-in for the game's server state (the real server is not here): accounts, sessions, tables, tournaments,
// jackpots, messages and skin info, loaded from server-data.json; every answer of the REST endpoints and the
// socket is computed from this object. Tests read and set it directly (ServerHost.State).
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>A tournament ticket. Serials are numbers (the client sends them as ints). A "Bounded" ticket is good for
/// its listed games; a "Generic" one for every game that takes "Generic Ticket" at its value (buy-in + fee).</summary>
public class Ticket
{
	public string Serial { get; set; }
	public string Name { get; set; }
	public string Constraint { get; set; } = "Generic";
	public long Value { get; set; }
	public string GrantedTime { get; set; } = "2024-01-01T00:00:00Z";
	public string ExpirationTime { get; set; } = "2099-12-31T23:59:59Z";
	public List<int> Games { get; set; } = new();
	public bool Used { get; set; }
}

/// <summary>A scheduled, Sit &amp; Go or jackpot game. Game holds the fields of its "games" DataSet element;
/// Players its entries: {name, chips[, account, entryIndex, currency, rank, reEnterCount]} (a rank = busted).</summary>
public class Tournament
{
	public JsonObject Game { get; set; }
	public JsonObject Details { get; set; } = new();
	public JsonObject PrizeStructure { get; set; } = new();
	public JsonArray Levels { get; set; } = new();
	public JsonArray Breaks { get; set; } = new();
	public string Password { get; set; }
	public long Guarantee { get; set; }
	/// <summary>The satellites whose winners get a seat here (the details' lowerTournaments).</summary>
	public List<int> Qualifiers { get; set; } = new();
	public List<JsonObject> Players { get; set; } = new();
	public int GameNumber => (int)Game["gameNumber"];
	public string State => (string)Game["state"];
}

public class Account
{
	public string Id { get; set; }
	public string Password { get; set; }
	public string ExternalId { get; set; }
	public string Name { get; set; }
	public string Nickname { get; set; }
	public string Language { get; set; } = "eng";
	public string Avatar { get; set; } = "1";
	public long Cash { get; set; }
	public long TournamentDollars { get; set; }
	public long PlayMoney { get; set; }
	public List<Ticket> Tickets { get; set; } = new();
	public JsonArray RailTableTickets { get; set; } = new();
	public JsonNode Preference { get; set; }
	public string Otp { get; set; }
	public JsonObject TermsAndConditions { get; set; }
	public bool Disabled { get; set; }
	public List<string> Restrictions { get; set; } = new();
	public JsonObject PlayRestriction { get; set; } = new();
	public List<string> Devices { get; set; } = new();
	public List<int> ReadMessages { get; set; } = new();
	public JsonObject GamePreference { get; set; }
	/// <summary>The account's notes on other players: externalId -> {text, styles}.</summary>
	public JsonObject PlayerNotes { get; set; } = new();
	/// <summary>Real-money buy-ins (for the debit limits of the play restrictions).</summary>
	public List<(DateTime Time, long Amount)> Debits = new();

	public JsonObject Profile() => new()
	{
		["id"] = Id, ["externalId"] = ExternalId, ["externalName"] = Name, ["name"] = Name,
		["nickname"] = Nickname, ["language"] = Language, ["avatar"] = Avatar
	};
}

/// <summary>One open socket of an account (the page's WebSocket).</summary>
public class Connection
{
	public WebSocket Socket;
	public string AccountId;
	public string Type;
	/// <summary>Tables watched from this socket ("game-table").</summary>
	public HashSet<string> Watching = new();
	readonly SemaphoreSlim sendLock = new(1, 1);

	// The awaits leave the caller's context: a test that pushes a packet from the client's frame-loop thread and waits
	// would otherwise wait for itself.
	public async Task SendAsync(string text)
	{
		await sendLock.WaitAsync().ConfigureAwait(false);
		try
		{
			if (Socket.State == WebSocketState.Open)
				await Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
		}
		catch (WebSocketException) { }
		finally { sendLock.Release(); }
	}
}

public class ServerState
{
	static readonly JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web);
	/// <summary>Output without escaping of &amp;, &lt;, ' and non-ASCII text.</summary>
	public static readonly JsonSerializerOptions Out = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	/// <summary>All reads and writes of the state hold this lock.</summary>
	public readonly object Sync = new();
	public JsonObject Skin { get; set; }
	public bool IsDownTime { get; set; }
	public int MaxConnections { get; set; } = 8;
	public JsonArray Agents { get; set; }
	public JsonObject LoginConfig { get; set; }
	public Dictionary<string, Account> Accounts { get; } = new(StringComparer.OrdinalIgnoreCase);
	/// <summary>Cash tables (with a tableNumber: tables/cash) and Blitz pools ("Zone" in displayGroup: games/zone-cash),
	/// as DataSet elements.</summary>
	public List<JsonObject> Tables { get; set; } = new();
	/// <summary>Scheduled and Sit &amp; Go tournaments and jackpots (games/tournament/...).</summary>
	public List<Tournament> Tournaments { get; set; } = new();
	public JsonArray ClientMessages { get; set; } = new();
	public List<JsonObject> ClientReports { get; } = new();
	/// <summary>Every packet the sockets received, with the sender's account id.</summary>
	public List<(string AccountId, JsonObject Packet)> Received { get; } = new();
	/// <summary>Blitz entries: pool game number → entries {account, entryIndex, amount}.</summary>
	public Dictionary<int, List<JsonObject>> ZoneEntries { get; } = new();
	public Dictionary<string, string> SessionTokens { get; } = new();
	public Dictionary<string, string> InternalTokens { get; } = new();
	/// <summary>One-time-code challenges: challenge id → (account id, iv, wrong tries).</summary>
	public Dictionary<string, (string AccountId, string Iv, int Tries)> OtpChallenges { get; } = new();
	public Dictionary<string, int> OtpResends { get; } = new();
	public List<Connection> Connections { get; } = new();
	/// <summary>The cash tables being played ("gameNumber-tableNumber"), made on the first Enter or Watch.</summary>
	public Dictionary<string, CashTable> CashTables { get; } = new();
	/// <summary>The next server channel of a table (0-3 are the client's own channel numbers).</summary>
	public int NextChannel = 100;

	public static ServerState Load(string path)
	{
		var root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
		var s = new ServerState
		{
			Skin = root["skin"].AsObject(),
			IsDownTime = (bool?)root["isDownTime"] ?? false,
			Agents = root["agents"].AsArray(),
			LoginConfig = root["loginConfig"]?.AsObject() ?? new JsonObject(),
			ClientMessages = root["clientMessages"]?.AsArray() ?? new JsonArray(),
		};
		foreach (var a in root["accounts"].AsArray())
		{
			var acc = a.Deserialize<Account>(jsonOptions);
			s.Accounts[acc.Id] = acc;
		}
		foreach (var t in root["tables"]?.AsArray() ?? new JsonArray())
			s.Tables.Add(t.AsObject());
		// Times in the data file are relative to the start: startInMinutes, startedMinutesAgo.
		var now = DateTime.UtcNow;
		foreach (var t in root["tournaments"]?.AsArray() ?? new JsonArray())
		{
			var tour = t.Deserialize<Tournament>(jsonOptions);
			if (tour.Game["startInMinutes"] != null) tour.Game["startTime"] = Time(now.AddMinutes((double)tour.Game["startInMinutes"]));
			if (tour.Game["startedMinutesAgo"] != null) tour.Game["startedTime"] = Time(now.AddMinutes(-(double)tour.Game["startedMinutesAgo"]));
			tour.Game.Remove("startInMinutes");
			tour.Game.Remove("startedMinutesAgo");
			tour.Game["passwordProtected"] = tour.Password != null;
			s.Tournaments.Add(tour);
		}
		return s;
	}

	public static string Time(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ssZ");

	public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

	public static string Sha256Hex(string text) =>
		Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

	public Account FindAccount(string id) => id != null && Accounts.TryGetValue(id, out var a) ? a : null;

	public Account ByInternalToken(string token) =>
		token != null && InternalTokens.TryGetValue(token, out var id) ? FindAccount(id) : null;

	/// <summary>Drops the account's tokens (log out, kick-out).</summary>
	public void EndSessions(string accountId)
	{
		foreach (var k in SessionTokens.Where(p => p.Value == accountId).Select(p => p.Key).ToList()) SessionTokens.Remove(k);
		foreach (var k in InternalTokens.Where(p => p.Value == accountId).Select(p => p.Key).ToList()) InternalTokens.Remove(k);
	}

	public static string Packet(string type, JsonNode payload, int? channel = null)
	{
		var header = new JsonObject { ["type"] = type };
		if (channel != null) header["channel"] = channel;
		return new JsonObject { ["header"] = header, ["payload"] = payload ?? new JsonObject() }.ToJsonString(Out);
	}

	/// <summary>Test hook and server use: sends a packet to every open socket of the account.</summary>
	public Task Push(string accountId, string type, JsonNode payload, int? channel = null)
	{
		List<Connection> targets;
		lock (Sync) targets = Connections.Where(c => string.Equals(c.AccountId, accountId, StringComparison.OrdinalIgnoreCase)).ToList();
		var text = Packet(type, payload, channel);
		return Task.WhenAll(targets.Select(c => c.SendAsync(text)));
	}

	/// <summary>Ends the account's sockets: the given packet (if any), then Unjoined, then the close.</summary>
	public async Task CloseSockets(string accountId, string type, JsonNode payload)
	{
		List<Connection> targets;
		lock (Sync) targets = Connections.Where(c => string.Equals(c.AccountId, accountId, StringComparison.OrdinalIgnoreCase)).ToList();
		foreach (var c in targets)
			await SocketHub.Close(c, type, payload).ConfigureAwait(false);
	}
}
