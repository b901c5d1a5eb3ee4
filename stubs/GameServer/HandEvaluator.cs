// Stand-in for the game server's hand evaluator (the real server is not here): the best five-card poker hand of a
// Hold'em player (any five of hole and board cards) or an Omaha player (two hole cards and three board cards). Cards
// are "As", "Td", "7c", "2h". The hand's name and its cards come in the order the client's hand-strength text reads.
// The low hand of a Hi/Lo game: eight or better, aces low.

namespace GameServer;

public record HandValue(string Name, long Score, List<string> Cards);

public static class HandEvaluator
{
	static readonly string[] names = { "HighCard", "OnePair", "TwoPair", "ThreeOfAKind", "Straight", "Flush", "FullHouse", "FourOfAKind", "StraightFlush" };

	public static int Rank(string card) => "23456789TJQKA".IndexOf(card[0]) + 2;

	/// <summary>The best hand of the cards; Omaha takes exactly two of the hole cards and three of the board.</summary>
	public static HandValue Best(IList<string> hole, IList<string> board, bool omaha = false)
	{
		if (!omaha || board.Count < 3) return BestOf(hole.Concat(omaha ? Array.Empty<string>() : board).ToList());
		HandValue best = null;
		foreach (var h in Choose(hole.ToList(), 2))
			foreach (var b in Choose(board.ToList(), 3))
			{
				var v = Five(h.Concat(b).ToList());
				if (best == null || v.Score > best.Score) best = v;
			}
		return best;
	}

	/// <summary>The best five of the cards; with fewer than five, the pairs and high cards they hold.</summary>
	public static HandValue BestOf(List<string> cards)
	{
		if (cards.Count < 5) return Five(cards);
		HandValue best = null;
		foreach (var c in Choose(cards, 5))
		{
			var v = Five(c);
			if (best == null || v.Score > best.Score) best = v;
		}
		return best;
	}

	/// <summary>The best qualifying low (eight or better: five cards of different ranks, none above an eight, aces low), or
	/// null; Omaha takes two of the hole cards and three of the board. The lower the Score, the better; the cards come
	/// highest first.</summary>
	public static HandValue Low(IList<string> hole, IList<string> board, bool omaha = false)
	{
		var hands = omaha ? Choose(hole.ToList(), 2).SelectMany(h => Choose(board.ToList(), 3).Select(b => h.Concat(b).ToList())) : Choose(hole.Concat(board).ToList(), 5);
		HandValue best = null;
		foreach (var five in hands)
		{
			var ordered = five.OrderByDescending(LowRank).ToList();
			if (ordered.Select(LowRank).Distinct().Count() < 5 || LowRank(ordered[0]) > 8) continue;
			long score = ordered.Aggregate(0L, (v, c) => v * 16 + LowRank(c));
			if (best == null || score < best.Score) best = new HandValue("LowCard", score, ordered);
		}
		return best;
	}

	static int LowRank(string card) => card[0] == 'A' ? 1 : Rank(card);

	/// <summary>Each hand's chance to win with the rest of the board still to come (a tie shares it): over every way the rest
	/// can fall when it is two cards or fewer, else over 1,000 random draws of it.</summary>
	public static double[] Equities(IList<List<string>> hands, IList<string> board, bool omaha = false)
	{
		var unseen = "23456789TJQKA".SelectMany(r => "cdhs".Select(suit => $"{r}{suit}")).Except(hands.SelectMany(h => h)).Except(board).ToList();
		int need = 5 - board.Count;
		var rests = need <= 2 ? Choose(unseen, need) : Enumerable.Range(0, 1000).Select(_ => unseen.OrderBy(_ => Random.Shared.Next()).Take(need).ToList());
		var wins = new double[hands.Count];
		int n = 0;
		foreach (var rest in rests)
		{
			var full = board.Concat(rest).ToList();
			var scores = hands.Select(h => Best(h, full, omaha).Score).ToList();
			long top = scores.Max();
			int ties = scores.Count(v => v == top);
			for (int i = 0; i < hands.Count; i++)
				if (scores[i] == top) wins[i] += 1.0 / ties;
			n++;
		}
		return wins.Select(w => w / n).ToArray();
	}

	static IEnumerable<List<string>> Choose(List<string> cards, int k, int from = 0)
	{
		if (k == 0)
		{
			yield return new List<string>();
			yield break;
		}
		for (int i = from; i <= cards.Count - k; i++)
			foreach (var rest in Choose(cards, k - 1, i + 1))
			{
				rest.Insert(0, cards[i]);
				yield return rest;
			}
	}

	/// <summary>Values one hand of up to five cards: the category, then the ranks by group size and rank.</summary>
	static HandValue Five(List<string> cards)
	{
		var ordered = cards.GroupBy(Rank).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).SelectMany(g => g).ToList();
		var counts = cards.GroupBy(Rank).Select(g => g.Count()).OrderByDescending(n => n).ToList();
		bool flush = cards.Count == 5 && cards.All(c => c[1] == cards[0][1]);
		var ranks = ordered.Select(Rank).ToList();
		bool straight = cards.Count == 5 && counts[0] == 1 && (ranks[0] - ranks[4] == 4 || ranks.SequenceEqual(new[] { 14, 5, 4, 3, 2 }));
		if (straight && ranks[0] == 14 && ranks[1] == 5)
		{
			ordered.Add(ordered[0]);
			ordered.RemoveAt(0);
			ranks = ordered.Select(Rank).ToList();
			ranks[4] = 1;
		}
		int category = straight && flush ? 8 : counts[0] == 4 ? 7 : counts[0] == 3 && counts.Count > 1 && counts[1] == 2 ? 6 : flush ? 5 : straight ? 4
			: counts[0] == 3 ? 3 : counts[0] == 2 && counts.Count > 1 && counts[1] == 2 ? 2 : counts[0] == 2 ? 1 : 0;
		long score = category;
		for (int i = 0; i < 5; i++) score = score * 16 + (i < ranks.Count ? ranks[i] : 0);
		string name = category == 8 && ranks[0] == 14 ? "RoyalFlush" : names[category];
		return new HandValue(name, score, ordered);
	}
}
