using UnityEngine;

public class GamesApiPlayerNote : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake most recently, so the handlers can be reached statically.
    /// </summary>
    public static GamesApiPlayerNote gamesApiPlayerNote;
    
    void Awake()
    {
        gamesApiPlayerNote = this;
    }
    
    public void receiveMessage_PlayerNotes(int channel, JSONObject payload)
    {
        
        // Each key under notes is passed to setNoteInfo along with that note's text and styles,
        // both converted to strings.
        foreach(string key in payload["notes"].keys)
        {
            string style = Format.ToString(payload["notes"][key]["styles"]);
            string text = Format.ToString(payload["notes"][key]["text"]);
            
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setNoteInfo(key, text, style, true);   
        }
        
        
        // Only a full update calls removeNoteInfo. A full update is one where isPartialUpdate is
        // missing or false; when it is true, this step is skipped.
        if (!payload.HasField("isPartialUpdate") || !(bool)payload["isPartialUpdate"])
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().removeNoteInfo(payload["notes"]);
        }
        
        // Clears the pending flag that the add and remove senders set.
        PokerModel.kpokerModel.isReqNoteChanege = false;
        
        // Runs after the notes are applied, so the next delayed packet for this channel is
        // processed only once this one is finished.
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }
    
    
    /// <summary>
    /// 패킷 방식은 AddPlayerNote 이며, 서버에 지정된 외부 ID와 관련된 게시글을 추가합니다.
    /// </summary>
    public void sendMessage_AddPlayerNote(int channel, string externalId, string note, string color)
    {
        // A null color becomes an empty string, so styles is always sent as a string field.
        string c = color == null ? "" : color;
        
        JSONObject packet = new JSONObject();
        JSONObject packet1 = new JSONObject();
        
        packet1.AddField("text", note);
        packet1.AddField("styles", c);

        
        packet.AddField("externalId", externalId);
        packet.AddField("note", packet1);
       
        // Set before sending; receiveMessage_PlayerNotes resets it.
        PokerModel.kpokerModel.isReqNoteChanege = true;
        
        // The caller's channel is mapped through getConnectChannel before sending.
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "AddPlayerNote", packet);
    }
    
    
    /// <summary>
    /// 패킷 방식은 RemovePlayerNote 이며, 서버에 지정된 외부 ID와 관련된 메모를 제거합니다.
    /// </summary>
    public void sendMessage_RemovePlayerNote(int channel, string externalId)
    {
        JSONObject packet = new JSONObject();
        
        packet.AddField("externalId", externalId);
        
        PokerModel.kpokerModel.isReqNoteChanege = true;
        
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "RemovePlayerNote", packet);
    }
    
    
    /// <summary>
    /// FetchPlayerNotes 패킷으로 서버에 저장된 노트를 요청합니다.
    /// </summary>
    public void sendMessage_FetchPlayerNotes(string externalId)
    {
        JSONObject packet = new JSONObject();
        
        packet.AddField("externalId", externalId);
        
        // Unlike add and remove, this uses no channel and leaves isReqNoteChanege unchanged.
        SocketController.socketManager.sendCorePacket("FetchPlayerNotes", packet);
    }
}
