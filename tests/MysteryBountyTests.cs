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
	// G9: a mystery bounty table opens with its intro, which holds the table's packets until the bounty title's clip has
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
}
