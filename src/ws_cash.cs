/*
 * Builds JSON command packets for cash games and tournament rail tables and sends them through
 * SocketController.socketManager.sendCorePacket. The command names are "TryJoin", "Unjoin",
 * "Watch", "Unwatch", "SubscribeTopic", "UnsubscribeTopic" and "FetchRailTableTickets". The watch
 * and subscribe methods return without sending when a game or table number is zero or negative.
 * unJoin and tryJoinForRush have no such guard.
 */
using UnityEngine;
using UnityEngine.UI;


public class ws_cash : MonoBehaviour
{
    public static ws_cash wcash;
    void Awake()
    {
        wcash = this;
    }

    // Use this for initialization
    void Start()
    {
    }

    public void tryJoinForRush(int gameNumber, JSONObject currency, int entryCnt)
    {
        //{"request":{"currency":{"Real":100.0},"entriesToBeJoin":1},"gameNumber":1}
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);

        JSONObject request = new JSONObject(JSONObject.Type.OBJECT);
        request.AddField("currency", currency);
        request.AddField("entriesToBeJoin", entryCnt);

        data.AddField("gameNumber", gameNumber);
        data.AddField("request", request);

        // The packet nests currency and entriesToBeJoin under "request", next to gameNumber,
        // matching the sample shape in the comment above.
        SocketController.socketManager.sendCorePacket("TryJoin", data);
    }

    public void unJoin(int gameNumber, int tableNumber)
    {
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);

        JSONObject request = new JSONObject(JSONObject.Type.OBJECT);
        request.AddField("tableNumber", tableNumber);

        data.AddField("gameNumber", gameNumber);
        data.AddField("request", request);

        SocketController.socketManager.sendCorePacket("Unjoin", data);
    }

    /// <summary>
    /// Sends a plain "Watch" for the table, without the preceding "Unwatch" that watchCashGame
    /// sends.
    /// </summary>
    public void tableNumber(int gameNumber, int tableNumber)
    {
        if (gameNumber <= 0 || tableNumber <= 0)
        {
            return;
        }

        JSONObject data2 = new JSONObject(JSONObject.Type.OBJECT);
        data2.AddField("gameNumber", gameNumber);
        data2.AddField("tableNumber", tableNumber);
        SocketController.socketManager.sendCorePacket("Watch", data2);
    }

    public void watchCashGame(int gameNumber, int tableNumber)
    {
        if(gameNumber <= 0 || tableNumber <= 0)
        {
            return;
        }
        // "Unwatch" is sent for the same table before "Watch", so the server receives both packets
        // in that order every time.
        unWatchCashGame(gameNumber, tableNumber);

        JSONObject data2 = new JSONObject(JSONObject.Type.OBJECT);
        data2.AddField("gameNumber", gameNumber);
        data2.AddField("tableNumber", tableNumber);
        SocketController.socketManager.sendCorePacket("Watch", data2);
    }

    public void unWatchCashGame(int gameNumber, int tableNumber)
    {
        if (gameNumber <= 0 || tableNumber <= 0)
        {
            return;
        }
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("gameNumber", gameNumber);
        data.AddField("tableNumber", tableNumber);
        SocketController.socketManager.sendCorePacket("Unwatch", data);
    }

    public void subscribeTopic(int gameNumber)
    {
        if (gameNumber <= 0)
        {
            return;
        }

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("gameNumber", gameNumber);

        SocketController.socketManager.sendCorePacket("SubscribeTopic", data);
    }

    public void unSubscribeTopic(int gameNumber)
    {
        if (gameNumber <= 0)
        {
            return;
        }

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("gameNumber", gameNumber);

        SocketController.socketManager.sendCorePacket("UnsubscribeTopic", data);
    }

    // tournament rail table
    public void sendMessage_FetchRailTableTickets()
    {
        // The packet body is an empty JSON object, with no game or table number.
        JSONObject data = new JSONObject();
        SocketController.socketManager.sendCorePacket("FetchRailTableTickets", data);
    }
}
