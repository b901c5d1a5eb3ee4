using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using Xunit;
using static TableTests;
using static TournamentTableTests;

[Collection("client")]
public class MysteryBountyTests
{
	// A mystery bounty table opens with its intro, which holds the table's packets until the bounty title's clip has
	// run (its events reach AnimationReceiver); then the game goes on, the bounty box shows the pool and its tap opens
	// the prize table with the distribution.
	[Fact]
	public void IntroReleasesTableThenPrizeTable()
	{
		Start(2002, 1, t =>
		{
			t.Game["displayGroup"] = new JsonArray("RandomBounty");
			t.Details["randomBountyDistribution"] = new JsonArray(new JsonObject { ["bounty"] = 1000, ["entries"] = 9, ["remainedEntries"] = 9 },
				new JsonObject { ["bounty"] = 50000, ["entries"] = 1, ["remainedEntries"] = 1 });
		});
		var tour = Kpoker.kpoker.gView[0].GetComponent<tournamentModel>();
		Client.RunUntil(() => tour.packetLock, "the intro");
		Assert.NotNull(View().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponentInChildren<MysteryBountyAniIntroCoinController>().introCoinObject); // the full intro
		Client.RunUntil(() => !tour.packetLock, "the intro's end", 30);
		Play(() => Model().handNumber > 0, "a hand after the intro");
		var pad = View().padView.GetComponent<padViewController>();
		Assert.Equal(Format.CentFixFormat(tour.bountyPool, false), pad.mysteryBountyBoxBtn.GetComponentInChildren<TextMeshProUGUI>().text);
		pad.OnClickMysteryBountyBoxBtn();
		var boxes = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().GetComponentsInChildren<MysteryBountyTableInfoBoxController>();
		Assert.Equal(new[] { "$500", "$10" }, boxes.Select(b => b.prizeLabel.text));
	}

	// A knock-out reveals the mystery bounty drawn for the knocked-out seat, on the first hand: three players of one
	// big blind each go all in. (MessageController keeps a Bounties' losers when it arrives, and the HandStart of its
	// hand clears them when the client deals it: a server that runs a hand ahead of the client's queue loses the
	// reveal. The first hand has nothing queued before it, and the server plays at half the client's speed.)
	[Fact]
	public void KnockOutRevealsPrize()
	{
		Start(2002, 20, t =>
		{
			t.Game["displayGroup"] = new JsonArray("RandomBounty");
			t.Game["seats"] = 3;
			t.Details["randomBountyDistribution"] = new JsonArray(new JsonObject { ["bounty"] = 1000, ["entries"] = 1, ["remainedEntries"] = 1 });
			t.Players.Add(new JsonObject { ["name"] = "Rex", ["chips"] = 2000 });
			t.Players.Add(new JsonObject { ["name"] = "Mia", ["chips"] = 2000 });
		}, 2000);
		var mystery = View().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>();
		Play(() => mystery.GetComponentsInChildren<MysteryBountyKoVillainPrizeBoxController>(true).Any(), "a knock-out's prize box");
		Assert.All(mystery.GetComponentsInChildren<MysteryBountyKoVillainPrizeBoxController>(true), box => Assert.Equal("$10", box.prize.GetComponent<TextMeshPro>().text));
	}
}
