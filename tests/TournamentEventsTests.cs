using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using Xunit;
using static TableTests;
using static TournamentTableTests;

// G13: the tournament and operator events of the server, as the tournament table shows them.
[Collection("client")]
public class TournamentEventsTests
{
	static CommonUiPopup Popup() => Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();

	static tournamentModel Tournament() => Kpoker.kpoker.gView[0].GetComponent<tournamentModel>();

	static long PlayMoney() { lock (ServerHost.State.Sync) return ServerHost.State.FindAccount("alice").PlayMoney; }

	/// Plays until the condition, noting each notice the table shows on the way.
	static HashSet<string> Notices(Func<bool> until, string what, double seconds = 40)
	{
		var seen = new HashSet<string>();
		Play(() => { seen.Add(NoticeText()); return until(); }, what, seconds);
		return seen;
	}

	static readonly JsonObject price = new() { ["buyIn"] = 1000, ["buyInFee"] = 0, ["methods"] = new JsonArray("Cash") };

	// 1: the hand in which a break's time comes, and the add-on break's, tells that it starts after this hand.
	[Fact]
	public void BreakAndAddonToldAhead()
	{
		Start(3002, 1, t =>
		{
			t.Breaks = new JsonArray(new JsonObject { ["interval"] = 5, ["duration"] = 1 });
			t.Details["addonOption"] = new JsonObject { ["allowedCount"] = 1, ["allowedLevel"] = new JsonArray(1, 3), ["chipToCharge"] = 10000, ["buyInMethods"] = price.DeepClone() };
		});
		var seen = Notices(() => NoticeText() == "The add-on break is on.", "the add-on break");
		Assert.Contains("The break starts after this hand.", seen);
		Assert.Contains("The add-on break starts after this hand.", seen);
	}

	// 2: a scheduled game's late registration ends with its last level: the prize pool is frozen and the table told.
	[Fact]
	public void LateRegistrationEnds()
	{
		var table = Start(2001, 1, t => t.Details["lateRegistrableLevel"] = new JsonArray(1, 1));
		Play(() => Popup().isOpened && Popup().bodyText.text == "Late registration has ended.", "the end of late registration");
		Assert.True(Tournament().isFrozenPrizePool);
		lock (ServerHost.State.Sync)
			Assert.Equal("Closed", (string)table.Tour.Game["registrationState"]);
	}
}
