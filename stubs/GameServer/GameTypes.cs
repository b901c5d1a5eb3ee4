// Stand-in for the game server's other game types and betting rules at a cash table (the real server is not here): the
// hand's bonus points (HandResult's bonusPoints); the cap table (the data's capMultiple: each player's total bet in a
// hand is capped at that many big blinds, TableState's features.capMultiple, SelectionResult's capChip); the Hi/Lo games
// (Omaha H/L, 5Card Omaha H/L: each pot split between the best high hand and the best low of eight or better, the low's
// strength in HoleCards and BoardCards, lowWinChip in HandResult); 7-card Stud and Stud H/L (antes, two cards down and
// one up, the bring-in by the lowest up card, an up card on 4th to 6th street and the 7th down, each street bet first by
// the best hand showing, no board).
using System.Text.Json.Nodes;

namespace GameServer;

public partial class CashTable
{
	/// <summary>HandResult's bonusPoints, by seat: one point per big blind the seat put in the pot, in hundredths (the
	/// client shows them as it shows cents: 150 is "+1.50 Pts").</summary>
	JsonObject BonusPoints()
	{
		var points = new JsonObject();
		foreach (var x in hand.Where(x => x.Committed * 100 / BigBlind > 0)) points[x.No.ToString()] = x.Committed * 100 / BigBlind;
		return points;
	}

	long CapMultiple => Lobby.Long(Data["capMultiple"]);

	/// <summary>The chips the seat can still put in the hand: its stack, at a cap table no more than the cap less what it
	/// has put in (a seat at the cap plays on as all in).</summary>
	long Stack(TableSeat x) => CapMultiple > 0 ? Math.Clamp(CapMultiple * BigBlind - x.Committed, 0, x.Chips) : x.Chips;

	JsonObject Features() => CapMultiple > 0 ? new JsonObject { ["capMultiple"] = CapMultiple } : new JsonObject();

	/// <summary>A SelectionResult at a cap table carries the seat's capChip: what the cap leaves it to bet.</summary>
	JsonObject WithCapChip(TableSeat x, JsonObject result)
	{
		if (CapMultiple > 0 && x.InHand) result["capChip"] = Math.Max(0, CapMultiple * BigBlind - x.Committed);
		return result;
	}

	bool HiLo => ((string)Data["gameType"]).EndsWith("H/L");

	/// <summary>The seat's best qualifying low on the cards, or null.</summary>
	HandValue LowOf(TableSeat x, List<string> cards) => HandEvaluator.Low(x.Hole, cards, Omaha);

	bool Stud => ((string)Data["gameType"]).StartsWith("7Stud");

	/// <summary>The seat that brought in the Stud hand.</summary>
	TableSeat bringIn;

	/// <summary>A Stud hand's cards dealt up: the third to the sixth (the seventh is dealt down).</summary>
	bool UpCard(int i) => Stud && i >= 2 && i <= 5;

	/// <summary>Third street's forced bet: the lowest up card (aces high; on a tie of ranks by suit, clubs lowest, then
	/// diamonds, hearts, spades) acts first and brings it in for the small blind's amount or completes it to the big
	/// blind's.</summary>
	void BringIn()
	{
		bringIn = hand.OrderBy(x => HandEvaluator.Rank(x.Hole[2])).ThenBy(x => "cdhs".IndexOf(x.Hole[2][1])).First();
		currentBet = 0;
		minRaise = BigBlind;
	}

	bool BringInDue(TableSeat x) => Stud && x == bringIn && round == "FirstBet" && currentBet == 0;

	/// <summary>The bring-in seat's offer: the bring-in (BringIn) or a bet that completes it, no fold or check.</summary>
	List<JsonObject> WithBringIn(TableSeat x, List<JsonObject> offer)
	{
		if (!BringInDue(x)) return offer;
		offer.RemoveAll(a => (string)a["flag"] is "Fold" or "Check");
		offer.Insert(0, new JsonObject { ["flag"] = "BringIn", ["chip"] = Math.Min(SmallBlind, Stack(x)) });
		return offer;
	}

	/// <summary>The bring-in seat's act: any but a bet (the server's players check, a turn run out) posts the bring-in.
	/// False when it is no such act.</summary>
	bool BroughtIn(TableSeat x, string flag)
	{
		if (!BringInDue(x) || flag == "Bet" || flag.StartsWith("AllIn")) return false;
		Post(x, "BringIn", SmallBlind);
		currentBet = x.Bet;
		return true;
	}

	/// <summary>A Stud street (4th to 7th): a card to each player still in, up but the seventh (HoleCards with the one
	/// card, hidden from the others when down).</summary>
	void Street()
	{
		var live = Rotation(dealer).Where(x => !x.Folded).ToList();
		foreach (var x in live) x.Hole.Add(Draw());
		All("HoleCards", w =>
		{
			var mine = w.AccountId == null ? null : SeatOf(w.AccountId);
			var p = new JsonObject { ["holeCards"] = new JsonArray(live.Select(x => (JsonNode)new JsonObject
			{
				["seat"] = x.No, ["cards"] = Cards(new[] { x == mine || UpCard(x.Hole.Count - 1) ? x.Hole[^1] : "-" })
			}).ToArray()) };
			AddStrength(p, mine);
			return p;
		});
	}

	/// <summary>The seat that bets first on a Stud street: the bring-in on third street, then the best hand showing (on a
	/// tie the first from the dealer's left).</summary>
	int StudFirst(int r) => r == 0 ? bringIn.No
		: Rotation(dealer).Where(x => !x.Folded).OrderByDescending(x => HandEvaluator.BestOf(x.Hole.Where((_, i) => UpCard(i)).ToList()).Score).First().No;
}
