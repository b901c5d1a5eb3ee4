// Stand-in for the game server's socket (the real server is not here): the WebSocket /ws?token=internalToken&type=mc|gc
// that webview.html opens, carrying {header:{type[,channel]}, payload} packets both ways. Sends Welcome and Joined on
// a valid token; answers LiveConnectivity from the tables; hands the lobby packets to Lobby.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public static class SocketHub
{
	public static void Map(WebApplication app, ServerState s)
	{
		app.Map("/ws", async (HttpContext ctx) =>
		{
			if (!ctx.WebSockets.IsWebSocketRequest)
			{
				ctx.Response.StatusCode = 400;
				return;
			}
			var conn = new Connection { Socket = await ctx.WebSockets.AcceptWebSocketAsync(), Type = ctx.Request.Query["type"] };
			await Run(s, conn, ctx.Request.Query["token"]);
		});
	}

	/// <summary>The restriction names the client checks: the account's own plus each game under a ban.</summary>
	public static JsonArray EnabledRestrictions(Account acc)
	{
		var names = new List<string>(acc.Restrictions);
		if (acc.PlayRestriction["games"] is JsonObject games)
			names.AddRange(games.Select(g => g.Key).Where(k => !names.Contains(k)));
		return new JsonArray(names.Select(n => (JsonNode)n).ToArray());
	}

	static async Task Run(ServerState s, Connection conn, string token)
	{
		Account acc;
		string refusal = null, refusalType = "Error";
		lock (s.Sync)
		{
			acc = s.ByInternalToken(token);
			if (s.IsDownTime)
			{
				refusalType = "Redirection";
				refusal = "Down time";
			}
			else if (acc == null) refusal = "202 Invalid internal token";
			else if (s.Connections.Count(c => c.AccountId == acc.Id) >= s.MaxConnections) refusal = "200 Connection limit reached";
			else
			{
				conn.AccountId = acc.Id;
				s.Connections.Add(conn);
			}
		}
		if (refusal != null)
		{
			await Close(conn, refusalType, new JsonObject { ["reason"] = refusal });
			return;
		}
		JsonObject joined;
		lock (s.Sync)
		{
			joined = new JsonObject { ["accountId"] = acc.Id, ["restrictions"] = EnabledRestrictions(acc) };
			if (acc.TermsAndConditions != null) joined["termsAndConditions"] = acc.TermsAndConditions.DeepClone();
		}
		await conn.SendAsync(ServerState.Packet("Welcome", new JsonObject { ["accountId"] = acc.Id, ["type"] = conn.Type, ["serverTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") }));
		await conn.SendAsync(ServerState.Packet("Joined", joined));
		if (conn.Type == "gc")
		{
			JsonNode registered;
			lock (s.Sync) registered = Lobby.RegisteredGames(s, acc);
			await conn.SendAsync(ServerState.Packet("RegisteredGames", registered));
		}
		try
		{
			var buffer = new byte[64 * 1024];
			var text = new StringBuilder();
			while (conn.Socket.State == WebSocketState.Open)
			{
				var r = await conn.Socket.ReceiveAsync(buffer, CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) break;
				text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
				if (!r.EndOfMessage) continue;
				JsonObject packet = null;
				try { packet = JsonNode.Parse(text.ToString()) as JsonObject; }
				catch (System.Text.Json.JsonException) { }
				text.Clear();
				if (packet != null) await Handle(s, conn, packet);
			}
		}
		catch (WebSocketException) { }
		finally
		{
			lock (s.Sync)
			{
				s.Connections.Remove(conn);
				Tables.Drop(s, conn);
			}
			if (conn.Socket.State == WebSocketState.CloseReceived)
				await conn.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
		}
	}

	/// <summary>Sends the given packet (if any), then Unjoined, then closes: the page takes this close as expected.</summary>
	public static async Task Close(Connection conn, string type, JsonNode payload)
	{
		if (type != null) await conn.SendAsync(ServerState.Packet(type, payload));
		await conn.SendAsync(ServerState.Packet("Unjoined", new JsonObject()));
		try
		{
			if (conn.Socket.State == WebSocketState.Open)
				await conn.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
		}
		catch (WebSocketException) { }
	}

	static async Task Handle(ServerState s, Connection conn, JsonObject packet)
	{
		string type = (string)packet["header"]?["type"];
		int? channel = (int?)packet["header"]?["channel"];
		var payload = packet["payload"] as JsonObject ?? new JsonObject();
		var replies = new List<(string Type, JsonNode Payload)>();
		lock (s.Sync)
		{
			s.Received.Add((conn.AccountId, packet));
			var acc = s.FindAccount(conn.AccountId);
			switch (type)
			{
				case "LiveConnectivity":
					replies.Add((type, new JsonObject { ["datum"] = LiveConnectivity(s) }));
					break;
				case "UpdatePreference":
					acc.GamePreference = payload["preference"]?.DeepClone() as JsonObject;
					break;
				default:
					if (!Tables.Handle(s, conn, acc, type, channel, payload, replies))
						Lobby.Handle(s, conn, acc, type, payload, replies);
					break;
			}
		}
		foreach (var (t, p) in replies)
			await conn.SendAsync(ServerState.Packet(t, p, channel));
	}

	static JsonObject Node(string classification, int players, params JsonObject[] details)
	{
		var n = new JsonObject { ["classification"] = classification, ["livePlayers"] = players };
		if (details.Length > 0) n["details"] = new JsonArray(details);
		return n;
	}

	/// <summary>Live player counts: seated players of the cash tables by game and limit, Blitz pool players, and
	/// the entries of scheduled and Sit &amp; Go tournaments.</summary>
	static JsonObject LiveConnectivity(ServerState s)
	{
		var cash = s.Tables.Where(t => t["tableNumber"] != null).ToList();
		int Seated(string game, string limit = null) => cash
			.Where(t => (string)t["gameType"] == game && (limit == null || (string)t["betLimitType"] == limit))
			.Sum(t => (int?)t["sitters"] ?? 0);
		int blitz = s.Tables.Where(t => t["tableNumber"] == null).Sum(t => Lobby.ZonePlayers(s, t));
		int Entries(string playType) => s.Tournaments.Where(g => (string)g.Game["playType"] == playType && g.State != "Finished")
			.Sum(g => g.Players.Count(p => p["rank"] == null));
		var holdem = Node("Holdem", Seated("Holdem"),
			Node("No Limit", Seated("Holdem", "No Limit")), Node("Pot Limit", Seated("Holdem", "Pot Limit")), Node("Fixed Limit", Seated("Holdem", "Fixed Limit")));
		var games = new[] { "Omaha", "Omaha H/L", "5Card Omaha", "5Card Omaha H/L", "7Stud", "7Stud H/L" };
		var ring = Node("Ring", cash.Sum(t => (int?)t["sitters"] ?? 0), new[] { holdem }.Concat(games.Select(g => Node(g, Seated(g)))).ToArray());
		int scheduled = Entries("Scheduled"), sng = Entries("SitGo");
		return Node("All", ring["livePlayers"].GetValue<int>() + blitz + scheduled + sng,
			Node("Cash", ring["livePlayers"].GetValue<int>() + blitz, ring, Node("Blitz", blitz)),
			Node("Tournament", scheduled, Node("Scheduled", scheduled)),
			Node("Sit & Go", sng, Node("Sit & Go", sng)));
	}
}
