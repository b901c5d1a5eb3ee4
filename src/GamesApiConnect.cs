/*
 * Keeps up to four game channels open at once. Each channel is a JSON record in
 * Kpoker.kpoker.channelList, paired with a view in Kpoker.kpoker.gView indexed by the same local
 * channel number. On start it clears the list, requests login and opens a channel for Global's
 * game and table. Further games go into the Kpoker.kpoker.registeredGames queue, either rush entry
 * indexes or games the server reports as registered, and enterRegisteredGames turns the front one
 * into a new channel on each call. A record's connectChannel links the local number to the
 * server's channel: getChannel fills it in from the first TableState, and outgoing sends look it
 * up through getConnectChannel. The remaining methods build Enter, Watch, TryJoin, Unjoin, Leave,
 * Alive and ZoneUnregister packets and handle their replies with popups or by passing failures to
 * GamesApi.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene component reached by other code through the static gamesApiConnect field rather than by
/// reference.
/// </summary>
public class GamesApiConnect : MonoBehaviour
{
    
    //싱글톤
    public static GamesApiConnect gamesApiConnect;

    //오브젝트 생성시 가장 먼저 호출
    void Awake () {
        // Each Awake overwrites the static, so if several instances exist the last one created is
        // the one callers reach.
        gamesApiConnect = this;
    }//func end Awake

    // Start is called before the first frame update
    //[시작 이벤트]
    private void Start()
    {
        //초기 채널 세팅
        setupInitChannels();
    }

    // 윈도우폰 등록된 게임 (posted: 2019.01.20)
    // 점보트론 등록된 게임 (posted: 2020.04.30)
    public void receiveMessage_RegisteredGames(int channel, JSONObject payload)
    {
        //한번만 받음.
        if (PokerModel.kpokerModel.isGetFirstRegisteredGames == true)
        {
            // Only the first RegisteredGames message is processed; every later one is dropped,
            // even if the first held no usable elements.
            return;
        }
        // The flag is set before the loop, so an exception while parsing still blocks later
        // messages.
        PokerModel.kpokerModel.isGetFirstRegisteredGames = true;


        //저장
        JSONObject rgsObj = (payload)["elements"];
        // Each element goes through an if/else chain and lands in at most one branch, the first
        // whose test matches, so the order of the branches decides how an element is classified.
        for (int i = 0; i < rgsObj.Count; i++)
        {
            JSONObject infoObj = rgsObj[i];            
            // Cash games that carry a tableNumber and no waitingRank are queued as plain table
            // entries.
            if (Format.ToString(infoObj["playType"]) == "Cash"
                && infoObj.HasField("tableNumber")
                && !infoObj.HasField("waitingRank"))
			{
                // Only the exact game and table already open is skipped. With Global game 10 and
                // table 2, an element for game 10 table 3 is queued, while game 10 table 2 is not.
                if (Global.global.gameNumber != Format.ToInt(infoObj["gameNumber"]) 
                    || Global.global.tableNumber != Format.ToInt(infoObj["tableNumber"]))
                {
                    // Every queued entry has the same five fields; unused ones hold "" and
                    // enterRegisteredGames turns them into -1.
                    JSONObject elementObj = new JSONObject();
                    elementObj.AddField("gameNumber", Format.ToInt(infoObj["gameNumber"]));
                    elementObj.AddField("tableNumber", Format.ToInt(infoObj["tableNumber"]));
                    elementObj.AddField("entranceFrom", "");
                    elementObj.AddField("entryIndex", "");
					elementObj.AddField("specificPlayType", "Cash");
                    Kpoker.kpoker.registeredGames.Add(elementObj);
                }
            }
            else if (Global.global.gameNumber != Format.ToInt(infoObj["gameNumber"])
                && infoObj.HasField("gameState")
                && Format.ToString(infoObj["gameState"]) == "Running"
                && infoObj.HasField("displayGroup")
                && (Format.indexOf(infoObj["displayGroup"], "Lottery") >= 0
                || Format.indexOf(infoObj["displayGroup"], "Jackpot") >= 0)
                && infoObj["entryIndexes"].Count > 0)
			{
                // Running games whose displayGroup contains Lottery or Jackpot, with at least one
                // entry index and not the current game, are queued as Jackpot together with their
                // entranceFrom.
                JSONObject elementObj = new JSONObject();
                elementObj.AddField("gameNumber", Format.ToInt(infoObj["gameNumber"]));
                elementObj.AddField("tableNumber", "");
                elementObj.AddField("entranceFrom", Format.ToInt(infoObj["entranceFrom"]));
                elementObj.AddField("entryIndex", "");
                elementObj.AddField("specificPlayType", "Jackpot");
                Kpoker.kpoker.registeredGames.Add(elementObj);
			}
            else if (Format.ToString(infoObj["playType"]) == "Cash"
                    && infoObj.HasField("entryIndexes")
                    && infoObj["entryIndexes"].Count > 0           
                    && !infoObj.HasField("tableNumber"))
            {
				// Cash games with entry indexes but no table get one queue entry per entry index,
				// tagged Blitz.
				for (int j = 0; j < infoObj["entryIndexes"].Count; j++)
                {
                    // An index is skipped only when both the game is the current one and the index
                    // is the one already requested. For game 5 with indexes [0,1], where the
                    // current game is 5 and reqEntryIndex is 0, only index 1 is queued.
                    if (Global.global.gameNumber != Format.ToInt(infoObj["gameNumber"])
                        || PokerModel.kpokerModel.reqEntryIndex != Format.ToInt(infoObj["entryIndexes"][j]))
                    {
						bool isNew = true;
						// Linear scan of the queue so the same gameNumber and entryIndex pair is
						// never queued twice.
						for (int loop = 0; loop < Kpoker.kpoker.registeredGames.Count; loop++)
						{
                            if (Format.ToInt(Kpoker.kpoker.registeredGames[loop]["gameNumber"]) 
                                == Format.ToInt(infoObj["gameNumber"])
                               && Format.ToInt(Kpoker.kpoker.registeredGames[loop]["entryIndex"])
                               == Format.ToInt(infoObj["entryIndexes"][j]))
							{
								isNew = false;
								break;
							}
						}
                        if (isNew == true)
						{
							JSONObject elementObj = new JSONObject();
							elementObj.AddField("gameNumber", Format.ToInt(infoObj["gameNumber"]));
							elementObj.AddField("tableNumber", "");
							elementObj.AddField("entranceFrom", "");
							elementObj.AddField("entryIndex", Format.ToInt(infoObj["entryIndexes"][j]));
							elementObj.AddField("specificPlayType", "Blitz");
							Kpoker.kpoker.registeredGames.Add(elementObj);
						}                      
                    }
                }
            }
            else if (Format.ToString(infoObj["playType"]) == "SitGo"
                    && Format.indexOf(infoObj["displayGroup"], "Zone") >= 0
                    && infoObj.HasField("entryIndexes")
                    && infoObj["entryIndexes"].Count > 0)
            {
                // Zone SitGo games are queued, per index and tagged Cyclone, only when
                // isNextPahseAccount is true; otherwise the element is dropped, because the
                // else-if chain stops here.
                if (Global.global.isNextPahseAccount() == true)
                {
                    for (int j = 0; j < infoObj["entryIndexes"].Count; j++)
                    {
                        if (Global.global.gameNumber != Format.ToInt(infoObj["gameNumber"])
                            || PokerModel.kpokerModel.reqEntryIndex != Format.ToInt(infoObj["entryIndexes"][j]))
                        {
                            bool isNew = true;
                            for (int loop = 0; loop < Kpoker.kpoker.registeredGames.Count; loop++)
                            {
                                if (Format.ToInt(Kpoker.kpoker.registeredGames[loop]["gameNumber"])
                                    == Format.ToInt(infoObj["gameNumber"])
                                   && Format.ToInt(Kpoker.kpoker.registeredGames[loop]["entryIndex"])
                                   == Format.ToInt(infoObj["entryIndexes"][j]))
                                {
                                    isNew = false;
                                    break;
                                }
                            }
                            if (isNew == true)
                            {
                                JSONObject elementObj = new JSONObject();
                                elementObj.AddField("gameNumber", Format.ToInt(infoObj["gameNumber"]));
                                elementObj.AddField("tableNumber", "");
                                elementObj.AddField("entranceFrom", "");
                                elementObj.AddField("entryIndex", Format.ToInt(infoObj["entryIndexes"][j]));
                                elementObj.AddField("specificPlayType", "Cyclone");
                                Kpoker.kpoker.registeredGames.Add(elementObj);
                            }
                        }
                    }
                }
            }
            else if (Format.ToString(infoObj["playType"]) == "SitGo" || Format.ToString(infoObj["playType"]) == "Scheduled")
			{
                // Any other SitGo or Scheduled game is queued only while it is Running and is not
                // the current game, and its playType is kept as the specificPlayType.
                if (infoObj.HasField("gameState")
                    && Format.ToString(infoObj["gameState"]) == "Running"
                    && Global.global.gameNumber != Format.ToInt(infoObj["gameNumber"]))
				{
                    JSONObject elementObj = new JSONObject();
                    elementObj.AddField("gameNumber", Format.ToInt(infoObj["gameNumber"]));
                    elementObj.AddField("tableNumber", "");
                    elementObj.AddField("entranceFrom", "");
                    elementObj.AddField("entryIndex", "");
                    elementObj.AddField("specificPlayType", Format.ToString(infoObj["playType"]));
                    Kpoker.kpoker.registeredGames.Add(elementObj);
                }
            }
        }
    }

    /////////시작시 초기채널 배정/////////
    public void setupInitChannels()
    {
        //초기화
        removeChannelAll();

        // Read once so the first channel and every queued rush entry use the same game, table and
        // entranceFrom.
        int gameNumber = Global.global.gameNumber;
        int tableNumber = Global.global.tableNumber;
        int entranceFrom = Global.global.entranceFrom;

        //나의 정보
        Login.login.requestLogin();

        // Rush play: the first entry index opens the live channel and each further index is queued
        // for enterRegisteredGames.
        if (Global.global.isRush == true)
        {
            // Throws if entryIndexes is empty, since index 0 is read before the loop.
            PokerModel.kpokerModel.reqEntryIndex = Format.ToInt(Global.global.entryIndexes[0]);
            for (int i = 0; i < Global.global.entryIndexes.Count; i++)
            {
                if (i == 0)
                {
                    // The first channel is opened with isConnection true, so no view is created
                    // and no data-set request is sent from addNewChannel.
                    PokerModel.kpokerModel.reqEntryIndex = Format.ToInt(Global.global.entryIndexes[0]);
                    addNewChannel(gameNumber, tableNumber, entranceFrom, true, 
                        PokerModel.kpokerModel.reqEntryIndex, "");
                }
                else
                {
                    // Queued rush entries are tagged Cyclone when isBSatellite is true and Blitz
                    // otherwise; the tag is passed as specificPlayType when the entry is opened.
                    string specificPlayType = (Global.global.isBSatellite == true) ? "Cyclone" : "Blitz";
                    JSONObject elementObj = new JSONObject();
                    elementObj.AddField("gameNumber", gameNumber);
                    elementObj.AddField("tableNumber", tableNumber);
                    elementObj.AddField("entranceFrom", entranceFrom);
                    elementObj.AddField("entryIndex", Format.ToInt(Global.global.entryIndexes[i]));
                    elementObj.AddField("specificPlayType", specificPlayType);
                    Kpoker.kpoker.registeredGames.Add(elementObj);
                }
            }
        }
        else
        {

            // Non-rush start opens a single channel with entryIndex -1, so Enter later omits the
            // entryIndex field.
            addNewChannel(gameNumber, tableNumber, entranceFrom, true, -1, "");
        }
    }


    /// <summary>
    /// Registers a channel record on the lowest free number from 0 to 3, sets up its view, and
    /// returns that number or -1.
    /// </summary>
    public int addNewChannel(int gameNumber, int tableNumber, int entranceFrom, bool isConnection, int entryIndex, string specificPlayType)
    {
        //기존 채널 리스트에 체크해 가장 낮은 빈 채널 번호를 부여받음
        if (Kpoker.kpoker.channelList.Count > 3)
        {
            // Four records already exist, so there is no free number.
            return -1;
        }

        //이제 비어있는 채널 리스트를 구하면 거기서 짜름
        List<int> emptyChannelList = new List<int>();
        // Starts from all four numbers and removes each one a record already uses. With records on
        // 0 and 2, the list becomes [1,3].
        emptyChannelList.Add(0);
        emptyChannelList.Add(1);
        emptyChannelList.Add(2);
        emptyChannelList.Add(3);
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject obj = Kpoker.kpoker.channelList[i];
            int pIndex = emptyChannelList.IndexOf(Format.ToInt(obj["channel"]));
            if (pIndex >= 0)
            {
                emptyChannelList.RemoveAt(pIndex);
            }
        }

        // 1000 is larger than any candidate, so the first candidate always replaces it. With at
        // most three records at least one candidate remains, so the result is between 0 and 3.
        int minChannelNumber = 1000;
        for (int i = 0; i < emptyChannelList.Count; i++)
        {
            if (emptyChannelList[i] < minChannelNumber)
            {
                minChannelNumber = emptyChannelList[i];
            }
        }


        //채널 JSON을 만들어서 추가한 후 끝냄
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        // connectChannel stays -1 until getChannel binds it; entered and isConnected start false
        // for the guards in enterGame and enterRegisteredGames.
        packet.AddField("channel", minChannelNumber);
        packet.AddField("gameNumber", gameNumber);
        packet.AddField("tableNumber", tableNumber);
        packet.AddField("entranceFrom", entranceFrom);
        packet.AddField("connectChannel", -1);
        packet.AddField("entryIndex", entryIndex);
        packet.AddField("specificPlayType", specificPlayType);
        packet.AddField("entered", false);
        packet.AddField("isConnected", false);
        Kpoker.kpoker.channelList.Add(packet);

        //화면 오브젝트 채움
        if (isConnection != true)
        {
            // Only a new (non-connection) channel creates its view; with isConnection true, gView
            // at this number must already exist, because the lines below read it.
            Kpoker.kpoker.addGameView(minChannelNumber);
        }
        // Each (re)opened channel gets a fresh packet queue and its game identifiers, so data from
        // a previous occupant of the number is not reused.
        Kpoker.kpoker.gView[minChannelNumber].GetComponent<GameView>().delayQueue = new DelayPacketQueue();
        Kpoker.kpoker.gView[minChannelNumber].GetComponent<gameModel>().gameNumber = gameNumber;
        Kpoker.kpoker.gView[minChannelNumber].GetComponent<gameModel>().tableNumber = tableNumber;
        Kpoker.kpoker.gView[minChannelNumber].GetComponent<gameModel>().entranceFrom = entranceFrom;
		
        if (isConnection != true)
        {
            // Also updates the shared reqEntryIndex and requests the game's data set; any negative
            // entryIndex is sent as -1.
            if(entryIndex >= 0)
            {
				PokerModel.kpokerModel.reqEntryIndex = entryIndex;
				//dataSet
				GamesApiDataSet.gamesApiDataSet.sendMessage_DataSetForGames(gameNumber, tableNumber, entryIndex, specificPlayType);
            } else
            {
				PokerModel.kpokerModel.reqEntryIndex = -1;
				//dataSet
				GamesApiDataSet.gamesApiDataSet.sendMessage_DataSetForGames(gameNumber, tableNumber, -1, specificPlayType);
            }
        }

        // Returned so callers such as enterRegisteredGames can report which number was used.
        return minChannelNumber;
    }

    /// <summary>
    /// Maps a local channel to its server channel with a linear search; returns -1 if the channel
    /// has no record or is not bound yet.
    /// </summary>
    public int getConnectChannel(int channel)
    {
        int connectChannel = -1;
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject obj = Kpoker.kpoker.channelList[i];
            if (channel == Format.ToInt(obj["channel"]))
            {
                connectChannel = Format.ToInt(obj["connectChannel"]);
                break;
            }
        }

        return connectChannel;
    }

    //서버로부터 메시지가 날아 옷 때 한번 호출되는데, 이때 연결채널(connectChannel)이 아직 없을 수 있으니 확인해서 연결채널을 셋팅해준다
    public int getChannel(int channel, JSONObject packet)
    {
        // First pass treats the incoming number as a server channel and translates it to the local
        // one.
        bool isFind = false;
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject obj = Kpoker.kpoker.channelList[i];
            if (channel == Format.ToInt(obj["connectChannel"]))
            {
                channel = Format.ToInt(obj["channel"]);
                isFind = true;
                break;
            }
        }

        if (isFind == false)
        {
            // Unbound records can only be bound by a TableState packet; any other packet type with
            // an unknown channel is returned unchanged.
            if (Format.ToString(packet["header"]["type"]) == "TableState")
            {
                for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
                {
                    JSONObject obj = Kpoker.kpoker.channelList[i];
                    // Every unbound record for the packet's gameNumber is bound to the header
                    // channel, and the number returned is that of the last record matched.
                    if (Format.ToInt(packet["payload"]["gameNumber"]) == Format.ToInt(obj["gameNumber"])
                        && Format.ToInt(obj["connectChannel"]) < 0)
                    {
                        obj.SetField("connectChannel", Format.ToInt(packet["header"]["channel"]));
                        Kpoker.kpoker.channelList[i] = obj;

                        channel = Format.ToInt(obj["channel"]);
                    }
                }
            }
        }

        return channel;
    }

    /// <summary>
    /// Sends Enter or Watch once per channel, guarded by the record's entered flag.
    /// </summary>
    public void enterGame(int channel, int entryIndex)
    {
        //두 번 들어가지 않도록 막음
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject obj = Kpoker.kpoker.channelList[i];
            // The first call flips entered to true and goes on; any later call for the same
            // channel finds it true and returns without sending. With no record for the channel,
            // the send still happens.
            if (Format.ToInt(obj["channel"]) == channel
                && Format.ToBool(obj["entered"]) == false)
            {
                obj.SetField("entered", true);
                Kpoker.kpoker.channelList[i] = obj;
            }
            else if (Format.ToInt(obj["channel"]) == channel
                && Format.ToBool(obj["entered"]) == true)
            {
                return;
            }
        }

        // Observed views send Watch with Global's tableNumber; others send Enter with the view's
        // own game and table plus the profile's externalId and token.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved)
            sendMessage_Watch(channel,
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber,
                Global.global.tableNumber);
        else
            sendMessage_Enter(channel,
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber,
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber,
                Format.ToString(Global.global.profile["externalId"]),
                Global.global.internalToken,
                entryIndex);
    }

    /// <summary>
    /// Called as server connections come up; marks the matching record connected and opens the next
    /// queued game, returning its channel or -1.
    /// </summary>
    public int enterRegisteredGames(int connectChannel)
    {
        //enterRegisteredGames을 두 번이상 방어
        bool isEnterd = false;
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject obj = Kpoker.kpoker.channelList[i];
            // Only the first record with this connectChannel is checked. A second call for the
            // same connection finds isConnected true and returns -1, so it does not pull another
            // queued game.
            if (Format.ToInt(obj["connectChannel"]) == connectChannel) {
                if (Format.ToBool(obj["isConnected"]) == true)
                {
                    isEnterd = true;
                    break;
                }

                obj.SetField("isConnected", true);
                Kpoker.kpoker.channelList[i] = obj;
                break;
            }
        }

        if (isEnterd == true)
        {
            return -1;
        }

        int tempChannel = -1;
        // Only the front queued game is taken per call; each later connection pulls the next one,
        // so the queue drains one table at a time. The entry is taken only while fewer than four
        // channels are open, so addNewChannel, which caps at four, has a free slot for it.
        if (Kpoker.kpoker.registeredGames.Count > 0 && Kpoker.kpoker.channelList.Count < 4)
        {
            // The front entry is copied and then removed, so it is opened at most once even if
            // addNewChannel fails.
            JSONObject infoObj = Kpoker.kpoker.registeredGames[0].Copy();
            Kpoker.kpoker.registeredGames.RemoveAt(0);
            int gameNumber = Format.ToInt(infoObj["gameNumber"]);
            // Fields stored as "" mean absent and become -1, which makes sendMessage_Enter leave
            // tableNumber and entryIndex out of the packet.
            int tableNumber = infoObj.HasField("tableNumber") && Format.ToString(infoObj["tableNumber"]) != "" ? Format.ToInt(infoObj["tableNumber"]) : -1;
            int entranceFrom = infoObj.HasField("entranceFrom") && Format.ToString(infoObj["entranceFrom"]) != "" ? Format.ToInt(infoObj["entranceFrom"]) : -1;
            int entryIndex = infoObj.HasField("entryIndex") && Format.ToString(infoObj["entryIndex"]) != "" ? Format.ToInt(infoObj["entryIndex"]) : -1;
            // isConnection false, so a view is created and a data-set request is sent for the new
            // channel.
            tempChannel = addNewChannel(gameNumber, tableNumber, entranceFrom, false, entryIndex, Format.ToString(infoObj["specificPlayType"]));
        }

        return tempChannel;
    }

    public void removeChannelAll()
    {
        // Clears only the channel records; registeredGames and the views are left as they are.
        Kpoker.kpoker.channelList.RemoveRange(0, Kpoker.kpoker.channelList.Count);
    }


    public void sendMessage_Watch(int channel, int gameNumber, int tableNumber)
    {

        // Sent without a channel, so the channel argument does not affect where the packet goes.
        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);
        packetData.AddField("gameNumber", gameNumber);
        packetData.AddField("tableNumber", tableNumber);
        SocketController.socketManager.sendCorePacket("Watch", packetData);
    }

    public void sendMessage_Leave(int channel)
    {

        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);
        // A negative channel sends Leave without a channel; otherwise it goes to the channel's
        // bound server channel.
        if (channel >= 0)
        {
            SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "Leave", packetData);
        } else
        {
            SocketController.socketManager.sendCorePacket("Leave", packetData);
        }

        // Resets the first-TableState flags so the next table joined is treated as a fresh first
        // state.
        PokerModel.kpokerModel.isGetFirstTableState = false;
        PokerModel.kpokerModel.isGetStartFirstTableState = false;
    }

    public void sendMessage_Enter(int channel, int gameNumber, int tableNumber, string externalId, string internalToken, int entryIndex)
    {

        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);
        packetData.AddField("gameNumber", gameNumber);
        packetData.AddField("externalId", externalId);
        packetData.AddField("internalToken", internalToken);
        // Negative tableNumber or entryIndex means none, and the field is left out of the packet.
        if(tableNumber >= 0)
        {
            packetData.AddField("tableNumber", tableNumber);
        }
        if(entryIndex >= 0)
        {
            packetData.AddField("entryIndex", entryIndex);
        }
        // Flags are cleared before sending, so the reply's TableState is handled as the first one.
        PokerModel.kpokerModel.isGetFirstTableState = false;
        PokerModel.kpokerModel.isGetStartFirstTableState = false;
        SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "Enter", packetData);
    }

    public void receiveMessage_JoinResult(int channel, JSONObject payload)
    {
        // Replies to jackpot TryJoin arrive without the sending channel; the channel is recovered
        // by gameNumber from tryJoinWithJackpotChannel, and the last match wins. Entries are not
        // removed here.
        for(int i = 0; i < Kpoker.kpoker.tryJoinWithJackpotChannel.Count; i++)
        {
            if (Format.ToInt(payload["gameNumber"]) == Format.ToInt(Kpoker.kpoker.tryJoinWithJackpotChannel[i]["gameNumber"]))
            {
                channel = Format.ToInt(Kpoker.kpoker.tryJoinWithJackpotChannel[i]["channel"]);
            }
        }

        // The failure branch checks a series of failure codes in the failure text, in order.
        if (payload["failure"])
        {
            // A private table whose failure text contains 614 only gets the invalid-private popup.
            if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPrivate
                &&Format.ToString(payload["failure"]).Contains("614"))
            {
                CommonUiPopup.popup.invalidPrivatePopup(true);
				return; 
            }
            // Failure text containing 627 skips the whole failure handling below, so nothing is
            // shown or cleared for it.
            if (Format.ToString(payload["failure"]).Contains("627") == false)
            {
                // Failure text containing 753 shows the localized game-restricted message on this
                // channel's popup and stops there.
                if(Format.ToString(payload["failure"]).Contains("753"))
                {
                    string strPopUpMsg = Format.ToString(Global.global.langCommonMessage["WL-game-restricted-error"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(strPopUpMsg, 0, () => {});
                    return;
                }
                // Outside tournaments the reserved seat is read, reset to -1 and then cleared in
                // both the UI controller and the play view.
                if (lib_pokerrule.pokerrule.isTournament(channel) == false)
                {
                    int seatNo = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat;
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat = -1;
                    CtrUI.ctrUI.OnEmptySeat(channel);
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearSeat(seatNo);
                }
                GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
                return;
            }
		}
		else
		{
            // A successful join whose gameNumber equals this view's entranceFrom on a jackpot view
            // shows the rematch popup.
            if (payload.HasField("gameNumber")
                && Format.ToInt(payload["gameNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().entranceFrom 
				&& Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot == true)
			{
                string strPopUpMsg = Format.ToString(Global.global.langCommonMessage["GT-rematch"]);
				Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(strPopUpMsg, 1, () => {});
			}

			// If the reply matches this view's game and table and reports waitingTurn true, the
			// channel is marked as on the schedule wait list.
			if (payload.HasField("gameNumber")
				&& Format.ToInt(payload["gameNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber
				&& payload.HasField("result")
			    && Format.ToInt(payload["result"]["tableNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber
				&& payload["result"].HasField("waitingTurn")
				&& Format.ToBool(payload["result"]["waitingTurn"]) == true)
			{
                GamesApiDataSet.gamesApiDataSet.setScheduleWaitList(channel, true);
            }
		}
    }
    /// <summary>
    /// Reloads waitlist data only when the reply's game and table match this channel's view.
    /// </summary>
    public void sendMessage_UnjoinResult(int channel, JSONObject payload)
    {
        //스케줄게임의 테이블이 잘못 출력되는 버그 수정
        if (payload.HasField("gameNumber")
            && Format.ToInt(payload["gameNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber
            && Format.ToInt(payload["tableNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber)
        {
            GamesApiDataSet.gamesApiDataSet.sendMessage_DataSetForWaitlist(channel);
        }
    }

    public void sendMessage_TryJoin(int channel, int seat)
    {

        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);
        // A seat of 0 or more requests that seat; otherwise tableSeat is sent as an empty string.
        if (seat >= 0)
        {
            requestData.AddField("tableSeat", seat);
        } else
        {
            requestData.AddField("tableSeat", "");
        }
        packetData.AddField("request", requestData);
        // A negative channel sends without a channel; otherwise the packet goes to the bound
        // server channel.
        if (channel >= 0)
        {
            SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "TryJoin", packetData);
        }
        else
        {
            SocketController.socketManager.sendCorePacket("TryJoin", packetData);
        }
    }

    public void sendMessage_TryJoinWithJackpot(int channel)
    {
        // With no currency from GamesApiTournament nothing is sent and rebuyType is left
        // unchanged.
        JSONObject packetData = GamesApiTournament.gamesApiTournament.getCurrency(channel, false, false);
        if(packetData == null)
        {
            return;
        }

        JSONObject packet = new JSONObject();
        // The join targets the view's entranceFrom game, not its current gameNumber.
        packet.AddField("gameNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().entranceFrom);

        JSONObject request = new JSONObject();
        request.AddField("currency", packetData);
        request.AddField("entriesToBeJoin", 1);
        packet.AddField("request", request);

        JSONObject tryJoin = new JSONObject();
        tryJoin.AddField("gameNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().entranceFrom);
        tryJoin.AddField("channel", channel);

        // Records which local channel asked, so receiveMessage_JoinResult can route the reply; the
        // packet itself is sent without a channel.
        Kpoker.kpoker.tryJoinWithJackpotChannel.Add(tryJoin);
        SocketController.socketManager.sendCorePacket("TryJoin", packet);

        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType = null;
    }

    public void sendMessage_tryJoinForProtected(int channel, int seat, string passwd)
    {

        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject requestData = new JSONObject(JSONObject.Type.OBJECT);
        if (seat >= 0)
        {
            requestData.AddField("tableSeat", seat);
            requestData.AddField("password", passwd);
        } else
        {
            requestData.AddField("tableSeat", "");
        }
        packetData.AddField("request", requestData);
        if (channel >= 0)
        {
            SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "TryJoin", packetData);
        }
        else
        {
            SocketController.socketManager.sendCorePacket("TryJoin", packetData);
        }
    }

    //토너먼트 리조인
    public void sendMessage_ReJoin(int channel)
    {

        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);

        // Rejoin carries an empty body and is routed to the channel's bound server channel.
        SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "Rejoin", packetData);
    }

    public void receiveMessage_RequestAlive(int channel, JSONObject payload)
    {

        JSONObject packetData = new JSONObject(JSONObject.Type.OBJECT);
        // Replies Alive on the channel's server channel, echoing the server's timestamp as a
        // string.
        packetData.AddField("timestamp", Format.ToString(payload["timestamp"]));
        SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "Alive", packetData);
    }

    public void receiveMessage_JoiningRestriction(int channel, JSONObject payload)
    {
        // Only the OpenToOnlyWaitingPlayers state forces seats reserved for waiting players; any
        // other state, or no state field, reverts them.
        if (payload.HasField("state") ){
            if (Format.ToString(payload["state"]) == "OpenToOnlyWaitingPlayers")
			{
				Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().forcedReservedForWaitPlayers();
                return;
            } 
        }
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().revertReservedForWaitPlayers();
	}

    public void sendMessage_Unjoin(int channel)
    {
        JSONObject packet = new JSONObject();

        JSONObject requestData = new JSONObject();
        // Unjoin names the view's current game and table.
        requestData.AddField("tableNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber);

        packet.AddField("gameNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber);
        packet.AddField("request", requestData);
        SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "Unjoin", packet);
    }

    public void sendMessage_TryJoinWithWaitlist(int channel)
    {
        JSONObject packet = new JSONObject();

        JSONObject requestData = new JSONObject();
        // The request asks to wait for a turn instead of naming a seat.
        requestData.AddField("wantToWaitTurn", true);

        packet.AddField("request", requestData);

        SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "TryJoin", packet);
    }

    public void receiveMessage_EnterFailure(int channel, JSONObject payload)
    {
        // The incoming channel is replaced by a lookup on the payload's gameNumber, which may give
        // -1.
        channel = CtrUI.ctrUI.getChannelwithGameNumber(Format.ToInt(payload["gameNumber"]));
        // Failure text containing 503 on a known channel: the channel is left, then
        // enterRegisteredGames is called with -100, which reaches the queue unless a record has
        // that connectChannel. The popup is shown only when the failed channel was 0.
        if(channel >= 0 
            && Format.ToString(payload["failure"]).Contains("503"))
        {
            CtrUI.ctrUI.leaveChannel(channel, true);
            enterRegisteredGames(-100);
            if(channel == 0)
            {
                string strPopUpMsg = Format.ToString(Global.global.langCommonMessage["WL-connection-interrupted"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(strPopUpMsg, 1, () => {});
            }
            return;
        }
        if (channel >= 0
            && Kpoker.kpoker.gView[channel] != null
            && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot == true
            && Format.ToString(payload["failure"]).Contains("503"))
        {
            string strPopUpMsg = Format.ToString(Global.global.langCommonMessage["GT-jackpot-myseat-error"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(strPopUpMsg, 1, () => {});
        }
        // Every failure that does not return above goes to the shared failure handler, which
        // receives the looked-up channel.
        GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
    }
	
    public void receiveMessage_WatchFailure(int channel, JSONObject payload)
    {
        // Watch failures go straight to the shared failure handler.
        GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
    }

    public void sendMessage_TryJoinWithInvite(int channel)
    {
        JSONObject packet = new JSONObject();

        JSONObject requestData = new JSONObject();
        // Invite joins name the view's current game and table, like Unjoin.
        requestData.AddField("tableNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber);

        packet.AddField("gameNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber);
        packet.AddField("request", requestData);

        SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "TryJoin", packet);
    }

    public void receiveMessage_TryJoinWithInvite(int channel, int timeout)
    {
        // Switches the display to the invited channel before showing the waitlist popup.
        Kpoker.kpoker.swipeAndTouchUpForChannelMove(channel);

		(string tableName, string tableNumber) = CtrUI.ctrUI.getTableTitle(channel);
		string tableTitle = tableName;
		// The table name replaces %1 in the localized message; both button callbacks are empty and
		// the timeout is passed to the popup.
		string strPopUpMsg = Format.ToString(Global.global.langCommonMessage["GC-waitlist"]).Replace("%1", tableTitle); 
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(strPopUpMsg, 7,() => 
        {}, () => {}, timeout);
    }


	public void sendMessage_ZoneUnregister(int channel)
	{
		JSONObject packet = new JSONObject();
		// ZoneUnregister carries an empty body on the bound server channel.
		SocketController.socketManager.sendCorePacketWithChannel(getConnectChannel(channel), "ZoneUnregister", packet);
	}

	public void receiveMessage_ZoneUnregisterResult(int channel, JSONObject payload)
	{
        // A failure field sends the result to the shared failure handler and shows no success
        // popup.
        if (payload.HasField("failure"))
		{
			GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
		}
		else
		{
			// Default refund text is buyIn plus buyInFee from the tournament model, formatted as
			// cents.
			string entryFee = Format.CentLongFlexFormatWithCent(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFee, true, -1);
			if (payload.HasField("currency"))
			{
                // A currency in the reply replaces the default: a Ticket shows its name text when
                // every nested field is present, Tournament Dollars use their own formatter, and
                // any other type is formatted as cents.
                string currencyType = Format.ToString(payload["currency"]["type"]);
				if (currencyType == "Ticket" 
					&& payload["currency"].HasField("value")
					&& payload["currency"]["value"].HasField("name")
					&& payload["currency"]["value"]["name"].HasField("text"))
				{
					entryFee = Format.ToString(payload["currency"]["value"]["name"]["text"]);
				}
				else if (currencyType == "Tournament Dollars")
				{
					entryFee = Format.CentToTournamentDollorCurrencyFlexed(Format.ToLong(payload["currency"]["value"]), -1);
				}
				else
				{
					entryFee = Format.CentLongFlexFormatWithCent(Format.ToLong(payload["currency"]["value"]), true, -1);
				}
			}
			// The chosen fee text replaces %1 in the localized success message.
			string strPopUpMsg = Format.ToString(Global.global.langCommonMessage["GC-unregister-success"]).Replace("%1", entryFee);
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(strPopUpMsg, 1, () => {});

			// nextDelayPacketTurn is called for the channel only on success, after the popup is
			// opened.
			MessageController.messageManager.nextDelayPacketTurn(channel);
		}
	}

}
