// Stand-in for the game server's other game types and betting rules at a cash table (the real server is not here): the
// hand's bonus points (HandResult's bonusPoints).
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
}
