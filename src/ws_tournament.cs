/*
 * Builds JSON payloads for joining and leaving tournament games and for ticket queries, and sends
 * each through SocketController.socketManager.sendCorePacket. Join requests use the "TryJoin"
 * event and leaves use "Unjoin"; "OwnedTickets" and "TicketUsableGames" handle tickets. Other code
 * reaches the component through the static wtournament, which is assigned in Awake. No method here
 * reads a reply.
 */
using UnityEngine;

public class ws_tournament : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs. A later instance's Awake overwrites it.
    /// </summary>
    public static ws_tournament wtournament;

    void Awake()
    {
        wtournament = this;
    }

    public void unJoin(int gameNumber)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        joinData.AddField("gameNumber", gameNumber);
        SocketController.socketManager.sendCorePacket("Unjoin", joinData);
    }

    public void unJoinForMultiEntries(int gameNumber, int entryCnt)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject temp = new JSONObject(JSONObject.Type.OBJECT);
        // Sends {"gameNumber":n,"request":{"entriesToBeUnjoin":k}}, while unJoin sends only
        // gameNumber.
        temp.AddField("entriesToBeUnjoin", entryCnt);
        joinData.AddField("gameNumber", gameNumber);
        joinData.AddField("request", temp);
        SocketController.socketManager.sendCorePacket("Unjoin", joinData);
    }

    public void tryJoin(int gameNumber, JSONObject currency = null)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject nocurrType = new JSONObject(JSONObject.Type.OBJECT);

        // Casting to object forces a reference null check, bypassing any == operator JSONObject
        // may overload.
        if ((object)currency == null)
        {
            // With no currency given, the request becomes {"currency":{"type":"Cash","value":0}}.
            nocurrType.AddField("type", "Cash");
            nocurrType.AddField("value", 0);
            requestData.AddField("currency", nocurrType);
        }
        else
        {
            requestData.AddField("currency", currency);
        }

        joinData.AddField("gameNumber", gameNumber);
        joinData.AddField("request", requestData);

        SocketController.socketManager.sendCorePacket("TryJoin", joinData);
    }

    public void tryJoinForMultiEntries(int gameNumber, JSONObject currency = null, int entryCnt = 0)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject nocurrType = new JSONObject(JSONObject.Type.OBJECT);

        if ((object)currency == null)
        {
            nocurrType.AddField("type", "Cash");
            nocurrType.AddField("value", 0);
        }
        else
        {
            // The caller's currency object itself is attached, so any entriesToBeJoin-level edits
            // stay off it, but later changes by the caller to it before sending would show.
            nocurrType = currency;
        }

        requestData.AddField("currency", nocurrType);
        // Sent as given, so the default entryCnt of 0 is sent as zero entries.
        requestData.AddField("entriesToBeJoin", entryCnt);

        joinData.AddField("gameNumber", gameNumber);
        joinData.AddField("request", requestData);

        SocketController.socketManager.sendCorePacket("TryJoin", joinData);
    }

    public void tryJoinForFreeRoll(int gameNumber)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);

        // Here currency is the plain string "Free", not an object with type and value.
        requestData.AddField("currency", "Free");

        joinData.AddField("gameNumber", gameNumber);
        joinData.AddField("request", requestData);

        SocketController.socketManager.sendCorePacket("TryJoin", joinData);
    }

    public void tryJoinProtected(int gameNumber, JSONObject currency, string pwd = null)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);

        requestData.AddField("currency", currency);
        // The password is lowercased, and a null pwd becomes an empty string, so the field is
        // always present.
        requestData.AddField("password", (pwd != null) ? pwd.ToLower() : "");

        joinData.AddField("gameNumber", gameNumber);
        joinData.AddField("request", requestData);

        SocketController.socketManager.sendCorePacket("TryJoin", joinData);
    }

    /// <summary>
    /// Same payload as the overload above, but currency is sent as a string value.
    /// </summary>
    public void tryJoinProtected(int gameNumber, string currency, string pwd = null)
    {
        JSONObject joinData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);

        requestData.AddField("currency", currency);
        requestData.AddField("password", (pwd != null) ? pwd.ToLower() : "");

        joinData.AddField("gameNumber", gameNumber);
        joinData.AddField("request", requestData);

        SocketController.socketManager.sendCorePacket("TryJoin", joinData);
    }

    /// <summary>
    /// Get owned tickets by the user
    /// </summary>
    public void getOwnedTickets()
    {
        // The request carries no fields, only an empty JSON object.
        JSONObject emptyJOSN = new JSONObject(JSONObject.Type.OBJECT);
        SocketController.socketManager.sendCorePacket("OwnedTickets", emptyJOSN);
    }

    public void getTicketUsableGames(JSONObject tickets)
    {
        JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);
        // The tickets object is nested unchanged under ticketSerialNumbers.
        jsonData.AddField("ticketSerialNumbers", tickets);
        SocketController.socketManager.sendCorePacket("TicketUsableGames", jsonData);
    }
}
