/*
 * Picks tournament tickets from a list of serials by looking up each serial's details in a
 * dictionary and ranking the matches by constraint type and bounded-type fields. getPriorityTicket
 * returns the single best serial with its tier name. getPriorityTicketArray returns every eligible
 * serial in tier order. Both skip serials missing from the dictionary and any ticket whose state
 * is not "Active". Within a tier, order follows ticketList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentTableService : MonoBehaviour
{
    public static TournamentTableService tourneyTableService;

    void Awake()
    {
        tourneyTableService = this;
    }

    void Start()
    {

    }

    /// <summary>
    /// Tiers are tried in order: Bounded with boundedGame, Bounded with boundedOption, Bounded with
    /// boundedSatellite, Bounded with none of those three, then Generic. For example, if A is
    /// Generic and B is Bounded with boundedOption, both Active, the result is serial B with
    /// ticketType "boundedOption" even though A comes first in the list.
    /// </summary>
    public JSONObject getPriorityTicket(JSONObject ticketList, Dictionary<string, JSONObject> ticketDetailList)
    {
        string serial = null;
        string ticketType = "";

        for (int i = 0; i < ticketList.Count; i++)
        {
            string key = Format.ToString(ticketList[i]);
            // ContainsKey is checked first so a serial with no details is skipped instead of the
            // dictionary indexer throwing.
            if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && ticketDetailList[key].HasField("boundedGame"))
            {
                serial = Format.ToString(ticketList[i]);
                ticketType = "boundedGame";
                break;
            }
        }

        if (serial == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                string key = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && ticketDetailList[key].HasField("boundedOption"))
                {
                    serial = Format.ToString(ticketList[i]);
                    ticketType = "boundedOption";
                    break;
                }
            }
        }

        if (serial == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                string key = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && ticketDetailList[key].HasField("boundedSatellite"))
                {
                    serial = Format.ToString(ticketList[i]);
                    ticketType = "boundedSatellite";
                    break;
                }
            }
        }

        if (serial == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                string key = Format.ToString(ticketList[i]);
                // Bounded tickets with none of the three bounded fields are reported with an empty
                // ticketType.
                if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && !ticketDetailList[key].HasField("boundedGame") && !ticketDetailList[key].HasField("boundedOption") && !ticketDetailList[key].HasField("boundedSatellite"))
                {
                    serial = Format.ToString(ticketList[i]);
                    ticketType = "";
                    break;
                }
            }
        }

        if (serial == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                string key = Format.ToString(ticketList[i]);
                // Generic is the last tier; any other constraint value, such as "Structure", is
                // never returned by this method.
                if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Generic" && Format.ToString(ticketDetailList[key]["state"]) == "Active")
                {
                    serial = Format.ToString(ticketList[i]);
                    ticketType = "generic";
                    break;
                }
            }
        }

        // Returns null when no tier matches, which includes an empty ticketList.
        JSONObject serialInfo = (serial != null) ? new JSONObject() : null;
        if (serialInfo != null)
        {
            serialInfo.AddField("serial", serial);
            serialInfo.AddField("ticketType", ticketType);
        }
        return serialInfo;
    }

    /// <summary>
    /// Collects serials in five passes: Bounded with boundedGame, Bounded with boundedOption, other
    /// Bounded, Structure, then Generic. A ticket that matches more than one pass, for example one
    /// with both boundedGame and boundedOption, is added once per pass it matches. A serial
    /// repeated in ticketList is repeated in the result.
    /// </summary>
    public List<string> getPriorityTicketArray(JSONObject ticketList, Dictionary<string, JSONObject> ticketDetailList)
    {
        List<string> serialArray = new List<string>();
        for (int i = 0; i < ticketList.Count; i++)
        {
            string key = Format.ToString(ticketList[i]);
            if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && ticketDetailList[key].HasField("boundedGame"))
            {
                serialArray.Add(Format.ToString(ticketList[i]));
            }
        }

        for (int i = 0; i < ticketList.Count; i++)
        {
            string key = Format.ToString(ticketList[i]);
            if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && ticketDetailList[key].HasField("boundedOption"))
            {
                serialArray.Add(Format.ToString(ticketList[i]));
            }
        }

        for (int i = 0; i < ticketList.Count; i++)
        {
            string key = Format.ToString(ticketList[i]);
            // This pass excludes only boundedGame and boundedOption, so Bounded tickets that carry
            // boundedSatellite land here with the plain Bounded ones.
            if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Bounded" && Format.ToString(ticketDetailList[key]["state"]) == "Active" && !ticketDetailList[key].HasField("boundedGame") && !ticketDetailList[key].HasField("boundedOption"))
            {
                serialArray.Add(Format.ToString(ticketList[i]));
            }
        }

        for (int i = 0; i < ticketList.Count; i++)
        {
            string key = Format.ToString(ticketList[i]);
            // Structure tickets are ranked here, between Bounded and Generic, although the
            // single-ticket method never returns them.
            if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Structure" && Format.ToString(ticketDetailList[key]["state"]) == "Active")
            {
                serialArray.Add(Format.ToString(ticketList[i]));
            }
        }

        for (int i = 0; i < ticketList.Count; i++)
        {
            string key = Format.ToString(ticketList[i]);
            if (ticketDetailList.ContainsKey(key) && Format.ToString(ticketDetailList[key]["constraint"]) == "Generic" && Format.ToString(ticketDetailList[key]["state"]) == "Active")
            {
                serialArray.Add(Format.ToString(ticketList[i]));
           }
        }

        return serialArray;
    }
}
