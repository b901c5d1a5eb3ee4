// Stand-in for the game server's other game types and betting rules at a cash table (the real server is not here): the
// hand's bonus points (HandResult's bonusPoints); the cap table (the data's capMultiple: each player's total bet in a
// hand is capped at that many big blinds, TableState's features.capMultiple, SelectionResult's capChip); the Hi/Lo games
// (Omaha H/L, 5Card Omaha H/L: each pot split between the best high hand and the best low of eight or better, the low's
// strength in HoleCards and BoardCards, lowWinChip in HandResult).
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
}
