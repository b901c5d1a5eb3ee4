/*
 * Answers poker rule and display questions for the table code. String checks classify game types,
 * and channel checks read the gameModel or tournamentModel on Kpoker.kpoker.gView[channel]. Card
 * helpers convert between strings like "Kc" and indices 0-51, where index = suit offset (c
 * "clover" 0, d 13, h 26, s 39) + rank - 1, so rank is index mod 13 with Ace at 0. winningString
 * turns a hand's indices and result name into text through getCardKind and getCardPriority.
 * sortingHoleCards orders card strings by rank times ten plus a suit weight, and can store that
 * order on the channel's gameModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Kpoker;
using UnityEngine;

public class lib_pokerrule : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other code reaches these helpers through lib_pokerrule.pokerrule; a later
    /// Awake of another instance replaces it.
    /// </summary>
    public static lib_pokerrule pokerrule;

    private void Awake()
    {
        pokerrule = this;
    }

    /// <summary>
    /// Every gameType check below compares exact, case-sensitive strings, so "Holdem" or a trailing
    /// space gives false.
    /// </summary>
    public bool isHoldem(string gameType)
    {
        if (gameType == "holdem")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for plain Omaha or either Omaha hi/lo spelling; the 5-card strings are different and do
    /// not match.
    /// </summary>
    public bool isOmaha(string gameType)
    {
        if ((isOmahaHi(gameType) == true) || (isOmahaHiLo(gameType) == true))
        {
            return true;
        } return false;
    }

    public bool isOmahaHi(string gameType)
    {
        if (gameType == "omaha")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Accepts both the space and the "+" spelling, e.g. "omaha+h/l".
    /// </summary>
    public bool isOmahaHiLo(string gameType)
    {
        if ((gameType == "omaha h/l") || (gameType == "omaha+h/l"))
        {
            return true;
        }
        return false;
    }

    public bool is5CardOmaha(string gameType)
    {
        if ((is5CardOmahaHi(gameType) == true) || (is5CardOmahaHiLo(gameType) == true))
        {
            return true;
        } return false;
    }

    public bool is5CardOmahaHi(string gameType)
    {
        if (gameType == "5card omaha")
        {
            return true;
        }
        return false;
    }

    public bool is5CardOmahaHiLo(string gameType)
    {

        if ((gameType == "5card omaha h/l") || (gameType == "5card+omaha+h/l"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Covers the hi form and both hi/lo spellings of seven-card stud.
    /// </summary>
    public bool is7Card(string gameType)
    {
        if ((gameType == "7stud") || (gameType == "7stud h/l") || (gameType == "7stud+h/l"))
        {
            return true;
        } 
        return false;
    }

    public bool is7CardHi(string gameType)
    {
        if (gameType == "7stud")
        {
            return true;
        }
        return false;
    }

    public bool is7CardHiLo(string gameType)
    {
        if ((gameType == "7stud h/l") || (gameType == "7stud+h/l"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The channel checks index gView directly and read the component without a null check, so
    /// channel must be a valid index whose object carries a gameModel.
    /// </summary>
    public bool isRushPoker(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            return true;
        } return false;
    }

    public bool isFixed(int channel)
    {
        return (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "fixed");
    }

    public bool isAllinOrFold(int channel)
    {
        return (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "all-in or fold");
    }

    /// <summary>
    /// Lists all six hi/lo spellings across Omaha, 5-card Omaha and stud, matching isOmahaHiLo,
    /// is5CardOmahaHiLo and is7CardHiLo together.
    /// </summary>
    public bool isHighLow(string gameType)
    {
        if ((gameType == "omaha h/l") || (gameType == "5card omaha h/l") || (gameType == "7stud h/l") ||
            (gameType == "omaha+h/l") || (gameType == "7stud+h/l") || (gameType == "5card+omaha+h/l"))
        {
            return true;
        } return false;
    }

    public ArrayList getStringConvertedCardArray(JSONObject stringArray)
    // case like ["4d","6h","5d","3s","Kc"];
    {
        ArrayList ret = new ArrayList();

        foreach (JSONObject o in stringArray.list)
        {
            // For example "Kc" becomes 12 and "4d" becomes 13 + 4 - 1 = 16.
            int convertedNumber = cardConverter((string) Format.ToString(o));
            ret.Add(convertedNumber);
        }

        return ret;
    }



    /// <summary>
    /// Adds the suit offset to rank minus one: "5h" is heart and 5, giving 26 + 5 - 1 = 30. An
    /// unrecognized suit letter makes kind "" and the result -1.
    /// </summary>
    public int cardConverter(string cardStr)
    {
        int ret;

        string kind = getCardKindFromString(cardStr);
        int number = getCardNumberFromString(cardStr);

        switch (kind)
        {
            case "clover":
                ret = number - 1;
                break;
            case "diamond":
                ret = 13 + number - 1;
                break;
            case "heart":
                ret = 26 + number - 1;
                break;
            case "spade":
                ret = 39 + number - 1;
                break;
            default:
                ret = -1;
                break;
        }

        return ret;
    }


    public string getCardKindFromString(string cardStr)
    {
        string tmp = "";

        // The suit is read from the second character only.
        switch (cardStr.Substring(1,1))
        {
            case "c":
                tmp = "clover";
                break;
            case "d":
                tmp = "diamond";
                break;
            case "h":
                tmp = "heart";
                break;
            case "s":
                tmp = "spade";
                break;
            default:
                tmp = "";
                break;
        }

        return tmp;
    }

    /// <summary>
    /// Drops the last (suit) character, e.g. "Ts" gives "T".
    /// </summary>
    public string GetCardFromString(string cardStr)
    {
        return cardStr.Substring(0, cardStr.Length - 1);
    }

    public int getCardNumberFromString(string cardStr)
    {
        int number = -1;

        // A, T, J, Q, K map to 1, 10, 11, 12, 13; anything else is parsed from all but the last
        // character, so "9s" gives 9, and a non-numeric rank makes Int32.Parse throw
        // FormatException.
        switch (cardStr.Substring(0, 1))
        {
            case "A":
                number = 1;
                break;
            case "T":
                number = 10;
                break;
            case "J":
                number = 11;
                break;
            case "Q":
                number = 12;
                break;
            case "K":
                number = 13;
                break;
            case "":
                number = 0;
                break;
            default:
                number = Int32.Parse(cardStr.Substring(0, cardStr.Length - 1));
                break;
        }

        return number;
    }

    /// <summary>
    /// Card index를 문자열로
    /// stringType : 0 == "Ace", 1 == "Aces", 2 == "A"
    /// </summary>
    public string getCardKind(int cardIndex, int stringType)
    {
        // Each case groups the four indices 13 apart that share a rank, e.g. 38 gives "Kings",
        // "King" or "K"; any stringType other than 0 or 1 returns the short form.
        switch (cardIndex)
        {
            case 0:
            case 13:
            case 26:
            case 39:

                if (stringType == 1) return "Aces";
                else if (stringType == 0) return "Ace";
                else return "A";

            case 1:
            case 14:
            case 27:
            case 40:

                if (stringType == 1) return "Twos";
                else if (stringType == 0) return "Two";
                else return "2";

            case 2:
            case 15:
            case 28:
            case 41:

                if (stringType == 1) return "Threes";
                else if (stringType == 0) return "Three";
                else return "3";

            case 3:
            case 16:
            case 29:
            case 42:
                
                if (stringType == 1) return "Fours";
                else if (stringType == 0) return "Four";
                else return "4";

            case 4:
            case 17:
            case 30:
            case 43:

                if (stringType == 1) return "Fives";
                else if (stringType == 0) return "Five";
                else return "5";

            case 5:
            case 18:
            case 31:
            case 44:

                if (stringType == 1) return "Sixes";
                else if (stringType == 0) return "Six";
                else return "6";

            case 6:
            case 19:
            case 32:
            case 45:

                if (stringType == 1) return "Sevens";
                else if (stringType == 0) return "Seven";
                else return "7";

            case 7:
            case 20:
            case 33:
            case 46:

                if (stringType == 1) return "Eights";
                else if (stringType == 0) return "Eight";
                else return "8";

            case 8:
            case 21:
            case 34:
            case 47:

                if (stringType == 1) return "Nines";
                else if (stringType == 0) return "Nine";
                else return "9";

            case 9:
            case 22:
            case 35:
            case 48:

                if (stringType == 1) return "Tens";
                else if (stringType == 0) return "Ten";
                else return "10";

            case 10:
            case 23:
            case 36:
            case 49:

                if (stringType == 1) return "Jacks";
                else if (stringType == 0) return "Jack";
                else return "J";

            case 11:
            case 24:
            case 37:
            case 50:

                if (stringType == 1) return "Queens";
                else if (stringType == 0) return "Queen";
                else return "Q";

            case 12:
            case 25:
            case 38:
            case 51:

                if (stringType == 1) return "Kings";
                else if (stringType == 0) return "King";
                else return "K";
        }

        // Reached for indices outside 0-51, including the -1 that cardConverter returns.
        return "";
    }

    /// <summary>
    /// Inverse of getCardKind's forms 0 and 1, Ace 1 up to King 13; short forms and unknown text
    /// give 0. Callers that need Ace high promote 1 to 14 themselves.
    /// </summary>
    public int getCardPriority(string kind)
    {
        if ((kind == "Aces") || (kind == "Ace"))
        {
            return 1;
        }
        if ((kind == "Twos") || (kind == "Two"))
        {
            return 2;
        }
        if ((kind == "Threes") || (kind == "Three"))
        {
            return 3;
        }
        if ((kind == "Fours") || (kind == "Four"))
        {
            return 4;
        }
        if ((kind == "Fives") || (kind == "Five"))
        {
            return 5;
        }
        if ((kind == "Sixes") || (kind == "Six"))
        {
            return 6;
        }
        if ((kind == "Sevens") || (kind == "Seven"))
        {
            return 7;
        }
        if ((kind == "Eights") || (kind == "Eight"))
        {
            return 8;
        }
        if ((kind == "Nines") || (kind == "Nine"))
        {
            return 9;
        }
        if ((kind == "Tens") || (kind == "Ten"))
        {
            return 10;
        }
        if ((kind == "Jacks") || (kind == "Jack"))
        {
            return 11;
        }
        if ((kind == "Queens") || (kind == "Queen"))
        {
            return 12;
        }
        if ((kind == "Kings") || (kind == "King"))
        {
            return 13;
        }

        return 0;
    }

    /// <summary>
    /// Three game types are renamed to the keys used in the language table; every other value is
    /// looked up unchanged.
    /// </summary>
    public string getTypeByGameType(string gameType)
    {
        if (gameType == "omaha h/l")
        {
            gameType = "omahahi";
        }
        else if (gameType == "5card omaha")
        {
            gameType = "5omaha";
        }
        else if (gameType == "5card omaha h/l")
        {
            gameType = "5omahahi";
        }


        JSONObject data = Global.global.langGameView["common"];
        // Any exception from the lookup or its conversion yields "".
        try
        {
            return Format.ToString(data[gameType]);
        }
        catch (Exception)
        {
            return "";
        }
    }


    /// <summary>
    /// True when a Jack, a Queen and a King each appear, in any suit; winningStringForStraight uses
    /// it to decide whether an Ace counts high.
    /// </summary>
    public bool isStraightWithJQK(ArrayList card)
    {
        bool isJ = false;
        bool isQ = false;
        bool isK = false;

        for (int i = 0; i < card.Count; i++)
        {
            if (getCardKind((int) card[i], 0) == "Jack")
            {
                    isJ = true;
            }
            if (getCardKind((int)card[i], 0) == "Queen")
            {
                    isQ = true;
            }
            if (getCardKind((int)card[i], 0) == "King")
            {
                    isK = true;
            }
        }

        if (isJ && isQ && isK) return true;

        return false;

    }

    /// <summary>
    /// Dispatches on the exact result name; Straight and StraightFlush share one text, and an
    /// unknown name returns "".
    /// </summary>
    public string winningString(ArrayList card, string winResult)
    {
        string str = "";
        if (winResult == "OnePair")
        {
            str = winningStringForOnePair(card);
        }
        else if (winResult == "TwoPair")
        {
            str = winningStringForTwoPair(card);
        }
        else if (winResult == "ThreeOfAKind")
        {
            str = winningStringForThreeCard(card);
        }
        else if ((winResult == "Straight") || (winResult == "StraightFlush"))
        {
            str = winningStringForStraight(card);
        }
        else if (winResult == "Flush")
        {
            str = winningStringForFlush(card);
        }
        else if (winResult == "FullHouse")
        {
            str = winningStringForFullHouse(card);
        }
        else if (winResult == "FourOfAKind")
        {
            str = winningStringForFourCard(card);
        }
        else if (winResult == "LowCard")
        {
            str = winningStringForLowCard(card);
        }
        else if (winResult == "HighCard")
        {
            str = winningStringForHighCard(card);
        }
        return str;
    }

    /// <summary>
    /// Relies on card[0] being of the paired rank: [0, 13, ...] gives "Aces".
    /// </summary>
    public string winningStringForOnePair(ArrayList card)
    {
        return getCardKind((int)card[0], 1);
    }

    /// <summary>
    /// kind1 is the first card's plural rank and kind2 the first different one; later ranks are
    /// ignored. The higher pair is named first, so [12, 25, 0, 13, 5] gives p1 13, p2 14 and "Aces
    /// and Kings".
    /// </summary>
    public string winningStringForTwoPair(ArrayList card)
    {
        ArrayList temp = new ArrayList();
        string kind1 = "";
        string kind2 = "";

        for (int i = 0; i < card.Count; i++)
        {
            temp.Add((string)getCardKind((int)card[i], 1));
            if (kind1 == "" && kind2 == "")
            {
                kind1 = (string)temp[i];
            }
            else if (kind1 != (string)temp[i] && kind2 == "")
            {
                kind2 = (string)temp[i];
            }
        }
        int p1 = getCardPriority(kind1);
        int p2 = getCardPriority(kind2);

        // Without this promotion a pair of Aces would rank below every other pair.
        if (p1 == 1) p1 = 14;
        if (p2 == 1) p2 = 14;


        string str = "%1 and %2";
        if (p1 > p2)
        {
            str = str.Replace("%1", (string)kind1);
            str = str.Replace("%2", (string)kind2);
        }
        else
        {
            str = str.Replace("%1", (string)kind2);
            str = str.Replace("%2", (string)kind1);
        }

        return str;
    }

    /// <summary>
    /// Same precondition as one pair: card[0] must be of the tripled rank.
    /// </summary>
    public string winningStringForThreeCard(ArrayList card)
    {
        return getCardKind((int)card[0], 1);
    }

    /// <summary>
    /// Names the highest rank; Ace counts 1 unless J, Q and K are all present. So the wheel [0, 1,
    /// 2, 3, 4] reads "Five high", while [0, 9, 10, 11, 12] promotes the Ace to 14 and reads "Ace
    /// high".
    /// </summary>
    public string winningStringForStraight(ArrayList card)
    {
        ArrayList temp = new ArrayList();
        string cardStr = "";
        int priorityLow = 100;
        int priorityHigh = 0;
        bool isJQK = isStraightWithJQK(card);

        for (int i = 0; i < card.Count; i++)
        {
            temp.Add(getCardKind((int)card[i], 0));

            int priority = getCardPriority((string)temp[i]);

            if ((isJQK == true) && (priority == 1)) priority = 14;

            if (priorityLow > priority)
            {
                priorityLow = priority;

                string cardStr2 = (string) temp[i];
            }
            if (priorityHigh < priority)
            {
                priorityHigh = priority;

                cardStr = (string)temp[i];

            }
        }

        string str = "%1 high";
        str = str.Replace("%1", (string)cardStr);

        return str;
    }

    /// <summary>
    /// Stops at the first Ace, since nothing ranks above it; otherwise keeps the highest of 2 to
    /// King. [3, 11, 7] has priorities 4, 12, 8 and gives "Queen high".
    /// </summary>
    public string winningStringForFlush(ArrayList card)
    {
        ArrayList temp = new ArrayList();
        string cardStr = "";
        int priorityHigh = 0;

        for (int i = 0; i < card.Count; i++)
        {
            temp.Add(getCardKind((int)card[i], 0));

            int priority = getCardPriority((string)temp[i]);

            if ((string)temp[i] == "Ace")
            {
                cardStr = (string)temp[i];
                break;
            }
            if (priorityHigh < priority)
            {
                priorityHigh = priority;

                cardStr = (string)temp[i];
            }

        }

        string str = "%1 high";
        str = str.Replace("%1", (string)cardStr);

        return str;
    }

    /// <summary>
    /// High-card text is built the same way as a flush.
    /// </summary>
    public string winningStringForHighCard(ArrayList card)
    {
        return winningStringForFlush(card);
    }

    /// <summary>
    /// Counts the first two distinct ranks and names the more frequent one first, in singular form:
    /// [12, 3, 25, 16, 38] counts King 3 and Four 2, giving "King full of Four".
    /// </summary>
    public string winningStringForFullHouse(ArrayList card)
    {
        ArrayList temp = new ArrayList();
        string first = "";
        string second = "";
        int count1 = 0;
        int count2 = 0;

        for (int i = 0; i < card.Count; i++)
        {
            temp.Add(getCardKind((int)card[i], 0));

            if (first == "" && second == "")
            {
                first = (string)temp[i];
                count1++;
            }
            else if (first != (string)temp[i] && second == "")
            {
                second = (string)temp[i];
                count2++;
            }
            else if (first == (string)temp[i])
            {
                count1++;
            }
            else if (second == (string)temp[i])
            {
                count2++;
            }
        }

        string str = "%1 full of %2";

        // On equal counts the second rank seen is named first.
        if (count1 > count2)
        {
            str = str.Replace("%1", (string)first);
            str = str.Replace("%2", (string)second);
        }
        else
        {
            str = str.Replace("%1", (string)second);
            str = str.Replace("%2", (string)first);
        }

        return str;
    }

    /// <summary>
    /// Same precondition as one pair: card[0] must be of the quad rank.
    /// </summary>
    public string winningStringForFourCard(ArrayList card)
    {
        return getCardKind((int)card[0], 1);
    }

    /// <summary>
    /// Skips -1 entries and joins short names with commas in input order: [4, -1, 2, 0] gives
    /// "5,3,A".
    /// </summary>
    public string winningStringForLowCard(ArrayList card)
    {
        string winningString = "";
        for (int i = 0; i < card.Count; i++)
        {
            if ((int)card[i] != -1)
            {
                if (winningString != "")
                {
                    winningString += ",";
                }

                winningString += getCardKind((int)card[i], 2);
            }
        }

        return winningString;
    }

    /// <summary>
    /// A positive capMultiple marks a cap game; zero or negative gives false.
    /// </summary>
    public bool isCapGame(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().capMultiple > 0)
        {
            return true;
        } return false;
    }

    /// <summary>
    /// Sit-and-go and scheduled are tournaments; rush, cash and any unknown category give false.
    /// </summary>
    public bool isTournament(int channel)
    {
        var result = false;
        var category = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category;

        switch (category)
        {
            case "rush":
            case "cash":
                result = false;
                break;
            case "sit-and-go":
            case "scheduled":
                result = true;
                break;
            default:
                break;
        }
        return result;
    }
    /// <summary>
    /// An unknown category gives false here too, so a category outside the four is neither cash nor
    /// tournament by these two checks.
    /// </summary>
    public bool isCashGame(int channel)
    {
        var result = false;
        var category = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category;

        if (category == "rush" || category == "cash")
            result = true;

        return result;
    }
    /// <summary>
    /// Unlike isCashGame, an unrecognized category counts as cash here.
    /// </summary>
    public bool isCashCategory(string category)
    {
        switch (category)
        {
            case "cash":
            case "rush":
                return true;
            case "sit-and-go":
            case "scheduled":
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Returns the tournamentModel's isMultiDay flag, read without a null check.
    /// </summary>
    public bool isVenom(int channel)
    {
        var tournamentModel = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>();
        return tournamentModel.isMultiDay;
    }

    public bool isCageAndAllowedDigit(int channel)
    {
        var tournamentModel = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>();

        return tournamentModel.isTimeBasedPlayOption && tournamentModel.isChipsInDecimals;
    }

    /// <summary>
    /// Checks for the component first, so a channel without a tournamentModel gives false instead
    /// of throwing.
    /// </summary>
    public bool isBlitzSatellite(int channel)
    {
        return Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>() != null && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite;
    }

    public JSONObject sortingHoleCards(int channel, JSONObject cards, bool isMySeat)
    {
        //현재 카드네임 스트링을 가지고 모두 오더링 최고카드 순으로 모두 정렬 후 JSONObject 리턴

        var pairlist = new List<JSONObject>();
        // Output array, filled from the pairs after sorting.
        var jsonObject = new JSONObject(JSONObject.Type.ARRAY);


        for (int i = 0; i < cards.list.Count; i++)
        {
            JSONObject pair = new JSONObject();
            // A "-" entry gets order 0, so it sorts after every real card, whose lowest order is
            // 21 for "2d".
            if (Format.ToString(cards[i]) != "-")
            {
                pair.AddField(
                    "order",
                    getOrderValueFromString(Format.ToString(cards[i]))
                );
            }
            else
            {
                pair.AddField("order", 0);
            }
            pair.AddField("cards", cards[i]);
            // Records the card's position in the input, which survives the sort in the stored
            // list.
            pair.AddField("cardIndex", i);


            pairlist.Add(pair);
        }

        // 내림차순으로 정렬
        if (pairlist.Count > 0)
        {
            // Compares pair2 against pair1 so higher orders come first; List.Sort is not stable,
            // so entries with equal order, such as several "-", may change places.
            pairlist.Sort(delegate (JSONObject pair1, JSONObject pair2)
            {
                int s = Format.ToInt(pair1["order"]);
                return Format.ToInt(pair2["order"]).CompareTo(s);
            });
        }


        if (isMySeat == true)
        {
            // Only the local seat's hand is stored, as the sorted pair objects with order and
            // cardIndex, not just the card strings.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().myHoleCards = pairlist;
        }

        foreach (JSONObject pair in pairlist)
        {
            jsonObject.Add(pair["cards"]);
        }
        return jsonObject;
        
    }

    /// <summary>
    /// Order is rank times ten plus suit weight, with Ace as 14: "As" is 144, "Kd" 131, "2c" 22, so
    /// rank always outweighs suit.
    /// </summary>
    int getOrderValueFromString(string cardStr)
    {
        int tmpOrder = getCardNumberFromString(cardStr);
        int tmpOrder1 = 0; //숫자에다가 10을 곱해 10,20,30...
        int tmpOrder2 = 0; //무늬에다가 - d=1,c=2,h=3,s=4
        //오더 : 숫자 * 10 + 무늬

        if (tmpOrder == 1)
        {
            tmpOrder1 = 14 * 10;//에이스는 14
        }else
        {
            tmpOrder1 = tmpOrder * 10;
        }
        tmpOrder2 = getCardPriorityFromString(cardStr);
 
        return tmpOrder1 + tmpOrder2;

    }

    /// <summary>
    /// Any second character outside c, d, h, s falls to 4, the same weight as spades.
    /// </summary>
    int getCardPriorityFromString(string cardStr)
    {
        int retPriority = 0;

        switch (cardStr.Substring(1, 1))
        {
            case "c":
                retPriority = 2;
                break;
            case "d":
                retPriority = 1;
                break;
            case "h":
                retPriority = 3;
                break;
            case "s":
                retPriority = 4;
                break;
            default:
                retPriority = 4;
                break;
        }

        return retPriority;
    }

}
