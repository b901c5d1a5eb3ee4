// Stand-in for the game server's table extras (the real server is not here): an account's notes on other players
// (AddPlayerNote / RemovePlayerNote on a table channel, PlayerNotes on entering a table and after each change) and the
// avatar that a seated player changes through the profile (ChangedAvatar to the table).
using System.Text.Json.Nodes;

namespace GameServer;

public static class TableExtras
{
	/// <summary>The account's notes, all of them (a full update), on the channel just opened.</summary>
	public static void Entered(CashTable table, TableWatcher w, Account acc)
	{
		table.Send(w, "PlayerNotes", Notes(acc, false));
	}

	/// <summary>Handles the extras' packets of a table channel; false for the others.</summary>
	public static bool Handle(CashTable table, TableWatcher w, Account acc, string type, JsonObject payload)
	{
		string externalId = (string)payload["externalId"];
		switch (type)
		{
			case "AddPlayerNote":
				acc.PlayerNotes[externalId] = new JsonObject { ["text"] = payload["note"]?["text"]?.DeepClone(), ["styles"] = payload["note"]?["styles"]?.DeepClone() };
				table.Send(w, "PlayerNotes", Notes(acc, true));
				return true;
			case "RemovePlayerNote":
				acc.PlayerNotes.Remove(externalId);
				table.Send(w, "PlayerNotes", Notes(acc, false));
				return true;
		}
		return false;
	}

	static JsonObject Notes(Account acc, bool partial) => new() { ["notes"] = acc.PlayerNotes.DeepClone(), ["isPartialUpdate"] = partial };

	/// <summary>The account's new avatar on each table where it sits, to everyone following the table.</summary>
	public static void AvatarChanged(ServerState s, Account acc)
	{
		foreach (var table in s.CashTables.Values)
		{
			var seat = table.Seats.FirstOrDefault(x => x != null && x.AccountId == acc.Id);
			if (seat == null) continue;
			seat.Avatar = acc.Avatar;
			foreach (var w in table.Watchers) table.Send(w, "ChangedAvatar", new JsonObject { ["seat"] = seat.No, ["avatar"] = acc.Avatar });
		}
	}
}
