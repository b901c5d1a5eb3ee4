// Stand-in for the game's REST endpoints (the real server is not here): skin/version, status, attributes, login
// config, login with one-time code, authorize, profile, preference, balance, terms, logout, play restrictions,
// client messages and client reports, the web pages' addresses (wpnPage), each answered from ServerState and the request.
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public static class RestApi
{
	static IResult J(JsonNode body, int status = 200) =>
		Results.Text(body?.ToJsonString(ServerState.Out) ?? "null", "application/json", Encoding.UTF8, status);

	static IResult Error(int status, string message) => J(new JsonObject { ["code"] = status, ["message"] = message }, status);

	static async Task<JsonObject> Body(HttpRequest req)
	{
		using var reader = new StreamReader(req.Body, Encoding.UTF8);
		var text = await reader.ReadToEndAsync();
		return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
	}

	static string Bearer(HttpRequest req)
	{
		string h = req.Headers.Authorization;
		return h != null && h.StartsWith("Bearer ") ? h.Substring(7).Trim() : null;
	}

	/// <summary>Basic credential "id:secret" (base64) as the page's getHashingAuth builds it.</summary>
	static (string Id, string Secret) Basic(HttpRequest req)
	{
		string h = req.Headers.Authorization;
		if (h == null || !h.StartsWith("Basic ")) return (null, null);
		try
		{
			var text = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim()));
			int i = text.IndexOf(':');
			return i < 0 ? (null, null) : (text.Substring(0, i), text.Substring(i + 1));
		}
		catch (FormatException) { return (null, null); }
	}

	static JsonObject Agent(ServerState s, string key, string number = null) =>
		s.Agents.Select(a => a.AsObject()).FirstOrDefault(a => key != null ? (string)a["key"] == key : a["number"].ToString() == number);

	/// <summary>The account behind the request's Bearer internal token, or null.</summary>
	static Account User(ServerState s, HttpRequest req) => s.ByInternalToken(Bearer(req));

	static string BaseUrl(HttpRequest req) => req.Scheme + "://" + req.Host;

	/// <summary>Checks the secret: the SHA-256 hex of the password when hashed, else the password itself.</summary>
	static Account CheckCredentials(ServerState s, HttpRequest req, out IResult failure)
	{
		failure = null;
		var (id, secret) = Basic(req);
		var acc = s.FindAccount(id);
		bool hashed = req.Query["hashed_secret"] != "false";
		if (acc == null || secret == null || !string.Equals(secret, hashed ? ServerState.Sha256Hex(acc.Password) : acc.Password, hashed ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
			failure = Error(401, "Incorrect username or password");
		else if (acc.Disabled)
			failure = Error(423, "Account suspended");
		return failure == null ? acc : null;
	}

	public static void Map(WebApplication app, ServerState s)
	{
		app.MapGet("/updapp/mobile-skin.json", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var skin = s.Skin.DeepClone().AsObject();
				string host = BaseUrl(req);
				skin["host"] = host;
				skin["env"] = (req.Scheme == "https" ? "wss://" : "ws://") + req.Host + "/ws";
				skin["packages"] = new JsonObject { ["android"] = new JsonObject { ["url"] = host + "/installer/" + (string)skin["name"] + ".apk" } };
				return J(skin);
			}
		});

		app.MapGet("/status-config/status-config.json", () => { lock (s.Sync) return J(new JsonObject { ["isDownTime"] = s.IsDownTime }); });

		app.MapGet("/frontend/attributes/{agentNumber}", (string agentNumber) =>
		{
			lock (s.Sync)
			{
				var agent = Agent(s, null, agentNumber);
				return agent == null ? Error(404, "Unknown agent") : J(agent["attributes"]?.DeepClone() ?? new JsonObject());
			}
		});

		app.MapGet("/config/login-config.json", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var conf = s.LoginConfig.DeepClone().AsObject();
				conf["latestVersion"] = s.Skin["version"]?.DeepClone();
				string version = req.Query["version"];
				conf["isLatest"] = version == null || version == (string)s.Skin["version"];
				conf["id"] = (string)req.Query["id"];
				conf["platform"] = (string)req.Query["platform"];
				return J(conf);
			}
		});

		app.MapPost("/agent/{agentKey}/account/login", (string agentKey, HttpRequest req) =>
		{
			lock (s.Sync)
			{
				if (Agent(s, agentKey) == null) return Error(404, "Unknown agent");
				if (s.IsDownTime) return Error(503, "Down time");
				var acc = CheckCredentials(s, req, out var failure);
				if (acc == null) return failure;
				string device = req.Query["new_device"];
				if (acc.Otp != null && (device == null || !acc.Devices.Contains(device)))
				{
					int resends = s.OtpResends.GetValueOrDefault(acc.Id);
					if (resends >= 3) return Error(464, "Too many one-time code requests");
					s.OtpResends[acc.Id] = resends + 1;
					string challenge = ServerState.NewToken(), iv = ServerState.NewToken();
					s.OtpChallenges[challenge] = (acc.Id, iv, 0);
					return J(new JsonObject { ["id"] = challenge, ["iv"] = iv }, 202);
				}
				string token = ServerState.NewToken();
				s.SessionTokens[token] = acc.Id;
				return J(new JsonObject { ["sessionToken"] = token });
			}
		});

		app.MapPost("/agent/{agentKey}/account/verify-otp", async (string agentKey, HttpRequest req) =>
		{
			var body = await Body(req);
			lock (s.Sync)
			{
				if (Agent(s, agentKey) == null) return Error(404, "Unknown agent");
				var acc = CheckCredentials(s, req, out var failure);
				if (acc == null) return failure;
				string challenge = (string)body["id"];
				if (challenge == null || !s.OtpChallenges.TryGetValue(challenge, out var ch) || ch.AccountId != acc.Id || ch.Iv != (string)body["iv"])
					return Error(400, "Unknown one-time code request");
				if ((string)body["otp"] != acc.Otp)
				{
					if (ch.Tries + 1 >= 3)
					{
						s.OtpChallenges.Remove(challenge);
						return Error(465, "Too many wrong one-time codes");
					}
					s.OtpChallenges[challenge] = (ch.AccountId, ch.Iv, ch.Tries + 1);
					return J(new JsonObject { ["isValid"] = false });
				}
				s.OtpChallenges.Remove(challenge);
				s.OtpResends.Remove(acc.Id);
				string device = ServerState.NewToken(), token = ServerState.NewToken();
				acc.Devices.Add(device);
				s.SessionTokens[token] = acc.Id;
				return J(new JsonObject { ["isValid"] = true, ["sessionToken"] = token, ["newDeviceId"] = device });
			}
		});

		app.MapGet("/agent/{agentKey}/authorize", (string agentKey, HttpRequest req) =>
		{
			lock (s.Sync)
			{
				if (Agent(s, agentKey) == null) return Error(404, "Unknown agent");
				string session = Bearer(req);
				var acc = session != null && s.SessionTokens.TryGetValue(session, out var id) ? s.FindAccount(id) : null;
				if (acc == null) return Error(401, "Invalid session token");
				if (acc.Disabled) return Error(423, "Account suspended");
				string token = ServerState.NewToken();
				s.InternalTokens[token] = acc.Id;
				return J(new JsonObject { ["internalToken"] = token, ["profile"] = acc.Profile(), ["preference"] = acc.Preference?.DeepClone() });
			}
		});

		app.MapGet("/frontend/preference", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				return acc == null ? Error(401, "Unauthorized") : J(acc.Preference?.DeepClone() ?? new JsonObject());
			}
		});

		app.MapPut("/frontend/preference", async (HttpRequest req) =>
		{
			var body = await Body(req);
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				acc.Preference = body;
				return J(body.DeepClone());
			}
		});

		app.MapGet("/frontend/profile", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				return acc == null ? Error(401, "Unauthorized") : J(acc.Profile());
			}
		});

		app.MapPut("/frontend/profile", async (HttpRequest req) =>
		{
			var body = await Body(req);
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				if (body["language"] != null) acc.Language = (string)body["language"];
				if (body["avatar"] != null)
				{
					acc.Avatar = body["avatar"].ToString();
					TableExtras.AvatarChanged(s, acc);
				}
				if (body["nickname"] != null) acc.Nickname = (string)body["nickname"];
				return J(acc.Profile());
			}
		});

		app.MapGet("/frontend/balance", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				return J(new JsonObject
				{
					["real"] = new JsonObject { ["value"] = acc.Cash, ["clazz"] = "Real" },
					["tournamentDollars"] = new JsonObject { ["value"] = acc.TournamentDollars, ["clazz"] = "TournamentDollars" },
					["play"] = new JsonObject { ["value"] = acc.PlayMoney, ["clazz"] = "Play" }
				});
			}
		});

		app.MapPost("/frontend/terms-and-conditions/{token}/confirm", (string token, HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				if (acc.TermsAndConditions == null || (string)acc.TermsAndConditions["token"] != token) return Error(404, "No such terms");
				acc.TermsAndConditions = null;
				return J(new JsonObject { ["confirmed"] = token });
			}
		});

		app.MapPost("/frontend/logout", async (HttpRequest req) =>
		{
			Account acc;
			lock (s.Sync)
			{
				acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				s.EndSessions(acc.Id);
			}
			// The sockets stay open: the Unjoin packets the client sends just before logging out still arrive.
			await s.Push(acc.Id, "Unjoined", new JsonObject());
			return J(new JsonObject());
		});

		app.MapGet("/frontend/play-restriction", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				return acc == null ? Error(401, "Unauthorized") : J(PlayRestrictionView(acc));
			}
		});

		app.MapPut("/frontend/play-restriction", async (HttpRequest req) =>
		{
			var body = await Body(req);
			Account acc;
			lock (s.Sync)
			{
				acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				// A ban cannot be lifted: the body's games are added to those held (the limits' PUT sends none).
				// A new ban starts now; a ban already held keeps its start time. Limits are replaced as sent.
				var held = acc.PlayRestriction["games"] as JsonObject ?? new JsonObject();
				if (body["games"] is JsonObject games)
					foreach (var (game, ban) in games.ToList())
						if (ban is JsonObject b)
						{
							b["dateTime"] ??= (string)held[game]?["dateTime"] ?? DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
							held[game] = b.DeepClone();
						}
				body["games"] = held.DeepClone();
				acc.PlayRestriction = body;
			}
			await s.Push(acc.Id, "PlayerRestrictions", new JsonObject { ["enabled"] = SocketHub.EnabledRestrictions(acc) });
			lock (s.Sync) return J(PlayRestrictionView(acc));
		});

		app.MapDelete("/frontend/play-restriction/account", async (HttpRequest req) =>
		{
			var body = await Body(req);
			Account acc;
			lock (s.Sync)
			{
				acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				acc.Disabled = true;
				acc.PlayRestriction["accountClosure"] = new JsonObject { ["reason"] = (string)body["reason"] ?? "", ["dateTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") };
				s.EndSessions(acc.Id);
			}
			await s.CloseSockets(acc.Id, "KickOut", new JsonObject { ["reason"] = "AccountDisabled" });
			lock (s.Sync) return J(acc.PlayRestriction.DeepClone());
		});

		app.MapGet("/frontend/client-message", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				int.TryParse(req.Query["last_message_number"], out int last);
				return J(Messages(s, acc, last));
			}
		});

		app.MapPut("/frontend/client-message", (HttpRequest req) =>
		{
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				foreach (var n in ((string)req.Query["read_numbers"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
					if (int.TryParse(n, out int number) && !acc.ReadMessages.Contains(number))
						acc.ReadMessages.Add(number);
				return J(Messages(s, acc, 0));
			}
		});

		// website-config.js's wpnPage: the web page of a section (Cashier, Profile, ...) for the session that asks.
		app.MapPost("/site/wpn", async (HttpRequest req) =>
		{
			var body = await Body(req);
			string token = (string)body["SessionToken"], section = (string)body["SectionAcronym"];
			lock (s.Sync)
			{
				if (token == null || !s.SessionTokens.ContainsKey(token)) return Error(401, "Unauthorized");
				return J(new JsonObject { ["url"] = BaseUrl(req) + "/site/" + (string)body["SkinAcronym"] + "/" + section?.ToLower() + "?session=" + token });
			}
		});

		app.MapPost("/frontend/client-report", async (HttpRequest req) =>
		{
			var body = await Body(req);
			lock (s.Sync)
			{
				var acc = User(s, req);
				if (acc == null) return Error(401, "Unauthorized");
				body["accountId"] = acc.Id;
				s.ClientReports.Add(body);
				return J(new JsonObject { ["received"] = s.ClientReports.Count });
			}
		});
	}

	/// <summary>The stored restrictions plus, for each debit limit (P1D, P7D, P30D), the amount still available in the
	/// current day, week (from Monday) or month, and the time left until it resets.</summary>
	static JsonObject PlayRestrictionView(Account acc)
	{
		var view = acc.PlayRestriction.DeepClone().AsObject();
		var now = DateTime.UtcNow;
		if (view["debits"] is JsonObject debits)
			foreach (var (period, limit) in debits)
			{
				if (limit is not JsonObject l || l["max"] is not JsonObject max) continue;
				var start = period == "P30D" ? new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc)
					: period == "P7D" ? now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)) : now.Date;
				var end = period == "P30D" ? start.AddMonths(1) : period == "P7D" ? start.AddDays(7) : start.AddDays(1);
				long spent = acc.Debits.Where(d => d.Time >= start).Sum(d => d.Amount);
				l["available"] = new JsonObject { ["clazz"] = "Real", ["value"] = Math.Max(0, (long)max["value"] - spent) };
				var left = end - now;
				l["remainDate"] = $"P{left.Days}DT{left.Hours}H{left.Minutes}M";
			}
		return view;
	}

	/// <summary>The account's messages numbered above <paramref name="last"/>, newest first, with read flags.</summary>
	static JsonObject Messages(ServerState s, Account acc, int last)
	{
		var list = new JsonArray();
		int unread = 0;
		foreach (var m in s.ClientMessages.Select(n => n.AsObject()).OrderByDescending(m => (int)m["number"]))
		{
			if (m["to"] is JsonArray to && !to.Any(t => string.Equals((string)t, acc.Id, StringComparison.OrdinalIgnoreCase))) continue;
			int number = (int)m["number"];
			bool read = acc.ReadMessages.Contains(number);
			if (!read) unread++;
			if (number <= last) continue;
			var item = m.DeepClone().AsObject();
			item.Remove("to");
			item["isRead"] = read;
			list.Add(item);
		}
		return new JsonObject { ["messages"] = list, ["unreadCount"] = unread };
	}
}
