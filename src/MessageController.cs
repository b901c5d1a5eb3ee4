/*
 * Routes server packets for the poker client by their header type. callbackMessage handles lobby,
 * system and connection packets at once through singleton API handlers, and pushes every other
 * type onto the delay queue of that channel's game view. nextDelayPacketTurn later pops one packet
 * from that queue and dispatches table, play and tournament messages; a few cases recurse to draw
 * the next packet at once, while the rest stop until another call, for example from
 * nextDelayPacketTurnWithWaiting. Invite packets are acknowledged first and then turned into a
 * reused or new channel by inviteRun. The state that ties these together lives in kpoker.gView per
 * channel, especially the gameModel flags isGetHandResult and bountyPacket, which pair Bounties
 * with HandResult.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

using static Kpoker;

public class MessageController : MonoBehaviour {

	// 통신 메세지 관리
	public static MessageController messageManager;

	/// <summary>
	/// Receives each packet that nextDelayPacketTurn pops, across all channels; it is not kept per
	/// channel.
	/// </summary>
	private JSONObject curPacket;
	private JSONObject prevPacket;
	private string playTimeStamp;


	// Use this for initialization
	void Awake()
	{
		// Other components reach the controller through this static field, so a second instance
		// would replace the first one here.
		messageManager = this;
	}

	void ConnectedServer()
	{

	}

	/// <summary>
	/// Turns an Invite payload into a table channel. The steps run in order: reuse an open Cash
	/// table, drop the invite when four channels are open, ignore a repeat of the current Cash
	/// invite, open a new Cash channel, and otherwise set the general invite state and open a
	/// channel.
	/// </summary>
	private void inviteRun(JSONObject packet)
    {
        // A Cash invite with a table number whose game and table already match an open channel is
        // handed to that channel and returns early.
        if (Format.ToString(packet["payload"]["playType"]) == "Cash" && packet["payload"].HasField("tableNumber"))
        {
            int _channel = CtrUI.ctrUI.getChannelwithGameNumberAndTableNumber(Format.ToInt(packet["payload"]["gameNumber"]), Format.ToInt(packet["payload"]["tableNumber"]));
            // When the payload has no timeout field, a default of 10 is used.
            int _inviteTimeout = (packet["payload"].HasField("timeout")) ? Format.ToInt(packet["payload"]["timeout"]) : 10;
            // A negative result means no open channel matches, so control falls through to the
            // checks below.
            if(_channel >= 0)
            {
                GamesApiConnect.gamesApiConnect.receiveMessage_TryJoinWithInvite( _channel, _inviteTimeout );
                return;
            }
        }

		// At most four channels are open at once; once that count is reached, further invites are
		// dropped without any action.
		if ( kpoker.channelList.Count >= 4) return;

        // When an invite for the same Cash game and table is already active, this invite is
        // ignored.
        if(Global.global.isInvite && packet["payload"].HasField("playType") && Format.ToString(packet["payload"]["playType"]) == "Cash" && Format.ToInt(packet["payload"]["gameNumber"]) == Global.global.gameNumber && Format.ToInt(packet["payload"]["tableNumber"]) == Global.global.tableNumber)
        {
            return;
        }
		int _invite_GameNum = Format.ToInt(packet["payload"]["gameNumber"]);
		// A missing or empty tableNumber becomes -1. For example, tableNumber "" gives -1, while
		// "12" gives 12.
		int _invite_TableNum = (packet["payload"].HasField("tableNumber") && Format.ToString(packet["payload"]["tableNumber"]) != "") ? Format.ToInt(packet["payload"]["tableNumber"]) : -1;
		if ( Format.ToString(packet["payload"]["playType"]) == "Cash" && packet["payload"].HasField("tableNumber"))
		{
			// Opens a Cash channel with entranceFrom and entryIndex set to -1. When this call
			// returns a negative value, control falls through, and the general path below calls
			// addNewChannel again for the same game and table.
			int _channel = GamesApiConnect.gamesApiConnect.addNewChannel( _invite_GameNum , _invite_TableNum , -1 , false , -1 , "Cash");
			if ( _channel >= 0)
			{
				// Only this channel's gameModel is flagged as an invite here.
				// Global.global.isInvite is set only on the general path.
				kpoker.gView[_channel].GetComponent<gameModel>().isInvite = true;
				kpoker.gView[_channel].GetComponent<gameModel>().inviteWaitTimeout = (packet["payload"].HasField("timeout")) ? Format.ToInt(packet["payload"]["timeout"]) : 10;
				return;
			}
		}
		if ( packet["payload"].HasField("entranceExpiryTime"))
		{
			// The expiry time is kept as the raw string from the payload.
			PokerModel.kpokerModel.entranceExpiryTime = Format.ToString(packet["payload"]["entranceExpiryTime"]);
		}
		Global.global.isInvite = true;
		// Like tableNumber, entranceFrom and entryIndex become -1 when they are missing or empty.
		int _entranceFrom = ( packet["payload"].HasField("entranceFrom") && Format.ToString(packet["payload"]["entranceFrom"]) != "") ? Format.ToInt(packet["payload"]["entranceFrom"]) : -1;
		
		int _entryIndex = ( packet["payload"].HasField("entryIndex") && Format.ToString(packet["payload"]["entryIndex"]) != "") ? Format.ToInt(packet["payload"]["entryIndex"]) : -1;

		string _playType = packet["payload"].HasField("playType") ? Format.ToString(packet["payload"]["playType"]) : "";
		GamesApiConnect.gamesApiConnect.addNewChannel( _invite_GameNum , _invite_TableNum , _entranceFrom , false , _entryIndex , _playType);
	}


	/// <summary>
	/// Entry point for every socket packet. A null packet is ignored. The whole body sits in a try
	/// whose catch is empty, so an exception while handling one packet drops that packet silently.
	/// </summary>
	public void callbackMessage( JSONObject packet )
	{
		if (packet == null)
			return;
		try
		{
			string packetName = Format.ToString(packet["header"]["type"]);

			// The header channel goes through getChannel together with the packet, and the result
			// is the index used into kpoker.gView. Without a channel field the value stays -1.
			int channel = packet["header"].HasField("channel") ? Format.ToInt(packet["header"]["channel"]) : -1;
			if ( channel >= 0)
				channel = GamesApiConnect.gamesApiConnect.getChannel( channel , packet );

			switch( packetName )
			{
				// RegisteredGames reaches two consumers: the connection API and the
				// registered-games controller.
				case "RegisteredGames": 
					GamesApiConnect.gamesApiConnect.receiveMessage_RegisteredGames(channel , packet["payload"]);
					RegisteredGamesController.rgames.onSocketMessage( packet );
					break;
				case "FetchRailTableTicketsResult":
					GamesApiDataSet.gamesApiDataSet.receiveMessage_FetchRailTableTicketsResult(channel , packet["payload"]);
					break;
				case "UseRailTableTicketResult":
					GamesApiBuy.gamesApiBuy.receiveMessage_UseRailTableTicketResult(channel , packet["payload"]);
					break;
				case "JoinResult": 
					GamesApiConnect.gamesApiConnect.receiveMessage_JoinResult(channel , packet["payload"]);
					break;
				case "UnjoinResult":
					GamesApiConnect.gamesApiConnect.sendMessage_UnjoinResult(channel , packet["payload"]);
					break;
				case "EnterFailure":
					GamesApiConnect.gamesApiConnect.receiveMessage_EnterFailure(channel , packet["payload"]);
					break;
				case "WatchFailure":
					GamesApiConnect.gamesApiConnect.receiveMessage_WatchFailure(channel , packet["payload"]);
					break;

				case "Invite":
					// The invitation timestamp is echoed back in the acknowledgement, or null when
					// the payload has none.
					string inviteTimestamp = packet["payload"].HasField("timestamp") ? Format.ToString(packet["payload"]["timestamp"]) : null;

					JSONObject _obj = new JSONObject();
					_obj.AddField("timestamp", inviteTimestamp);
					// The acknowledgement is sent before inviteRun, so it goes out even when
					// inviteRun drops or ignores the invite.
					SocketController.socketManager.sendCorePacket("InvitationAcknowledgement", _obj);

					inviteRun(packet);
					break;
				
				case "Error":
					GamesApiSys.gamesApiSys.ReceiveMessage_Error( channel , packet["payload"]);
					break;
				case "Notification":
					GamesApiSys.gamesApiSys.ReceiveMessage_SystemWideMessage( channel , packet["payload"]);
					break;
				case "TableDeletion":
					GamesApiSys.gamesApiSys.ReceiveMessage_TableDeletion( channel , packet["payload"]);
					break;
				case "GameCancellation":
					GamesApiSys.gamesApiSys.receiveMessage_GameCancellation( channel );
					break;
				case "GameCompletion":
					GamesApiSys.gamesApiSys.receiveMessage_GameCompletion( channel );
					break;
				case "KickOut":
					GamesApiSys.gamesApiSys.receiveMessage_KickOut( channel , packet["payload"]);
					break;


				case "DataSetResult":
					GamesApiDataSet.gamesApiDataSet.receiveMessage_DataSetResult( packet["payload"]);
					break;
				case "RequestDealMakingConfirmation":
					GamesApiTournament.gamesApiTournament.receiveMessage_RequestDealMakingConfirmation( channel , packet["payload"]);
					break;
				case "AdvancedPayout":
					GamesApiBuy.gamesApiBuy.receiveMessage_AdvancedPayout( channel , packet["payload"] , false );
					break;
				case "ReentranceStateResult":
					GamesApiTournament.gamesApiTournament.receiveMessage_ReentranceStateResult( channel , packet["payload"]);
					break;
				
				case "ChangedAvatar":
					GamesApiPlay.gamesApiPlay.receiveMessage_ChangedAvatar( channel , packet["payload"]);
					break;
				case "CashStatistic":
					GamesApiPlay.gamesApiPlay.receiveMessage_CashStatistic( channel , packet["payload"]);
					break;				
					
                case "OwnedTicketsResult":
                    GamesApiDataSet.gamesApiDataSet.receiveMessage_OwnedTicketsResult(packet["payload"]);
                    break;
                case "TicketUsableGamesResult":
                    GamesApiDataSet.gamesApiDataSet.receiveMessage_TicketUsableGamesResult(packet["payload"]);
                    break;
                case "BombPotInfo":
                    GamesApiDataSet.gamesApiDataSet.receiveMessage_BombPotInfo(channel, packet["payload"]);
                    break;
                case "BombPotPromotionStart":
                    GamesApiPlay.gamesApiPlay.receiveMessage_BombPotPromotionStart(channel, packet["payload"]);
                    break;
                case "RequestAlive":
                    GamesApiConnect.gamesApiConnect.receiveMessage_RequestAlive(channel, packet["payload"]);
                    break;
				case "JoiningRestriction":
                    GamesApiConnect.gamesApiConnect.receiveMessage_JoiningRestriction(channel, packet["payload"]);
                    break;

				case "TableRecovering":
					GamesApiCo.gamesApiCo.receiveMessage_TableRecovering(channel);
					break;
				case "Redirection":
					CtrLog.ctr.requestErrorLogToServer(channel, -118, "");
					// The error popup opens on the currently shown channel, kpoker.gameChannel,
					// not on the packet's channel. Its callback reloads GameScene.
					kpoker.gView[kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().onErrorPopupRequest("503", (() => {
						SceneManager.LoadScene("GameScene");
					}), false );
					break;

				case "HandEquities":
					GamesApiPlay.gamesApiPlay.receiveMessage_HandEquities(channel, packet["payload"] , false );
					break;

				// These types are consumed with no action, so they never reach the delay queue.
				case "SpinToJoinResult":
				case "Chat":
				case "BuyMore":
				case "FinalTable":
				case "RematchConfirmationResult":
				case "KickOutDisabled":
				case "VerifyHumanPlay":
				case "PlayerBuddies":
					break;

				// Every type not listed above is treated as a per-table packet for this channel.
				// With channel -1, indexing gView fails and the outer catch drops the packet.
				default:
					// Rebuilds the bounty winner and loser seat lists from the payload. For
					// example, bounties [{seat:3, acquiredFrom:[5,7]}] gives winners [3] and
					// losers [5,7].
					if(packetName == "Bounties" ) {
						kpoker.gView[channel].GetComponent<tournamentModel>().bountyLoser.Clear();
						kpoker.gView[channel].GetComponent<tournamentModel>().bountyWinner.Clear();
						foreach(JSONObject _tmpItem in packet["payload"]["bounties"].list)
						{
							kpoker.gView[channel].GetComponent<tournamentModel>().bountyWinner.Add( Format.ToInt( _tmpItem["seat"] ) );
							if(_tmpItem.HasField("acquiredFrom"))
							{
								for(int i = 0 ; i<_tmpItem["acquiredFrom"].Count; i++)
								{
									kpoker.gView[channel].GetComponent<tournamentModel>().bountyLoser.Add( Format.ToInt(_tmpItem["acquiredFrom"][i]) );
								}
							}
						}
					}
					else if(packetName == "HandResult")
					{
						// The flag is set, and beforeQueueMessage_HandResult runs, when the packet
						// arrives, not when it is dequeued. TableState and HandStart clear the
						// flag again when they are processed.
						kpoker.gView[channel].GetComponent<gameModel>().isGetHandResult = true;
						GamesApiPlay.gamesApiPlay.beforeQueueMessage_HandResult( channel , packet);
					}
					// A Bounties packet that arrives after a HandResult is held in bountyPacket
					// instead of being queued.
					if(packetName == "Bounties" && kpoker.gView[channel].GetComponent<gameModel>().isGetHandResult) {
						kpoker.gView[channel].GetComponent<gameModel>().bountyPacket = packet;
					}
					else if(packetName == "HandResult" && kpoker.gView[channel].GetComponent<gameModel>().bountyPacket != null)
					{							
						// When a bounty packet is already held, HandResult is queued first and the
						// held Bounties right after it, so the bounty is processed after the
						// result.
						kpoker.gView[channel].GetComponent<GameView>().delayQueue.pushQueue( packet );
						kpoker.gView[channel].GetComponent<GameView>().delayQueue.pushQueue( kpoker.gView[channel].GetComponent<gameModel>().bountyPacket );						
					}
					else
					{
						kpoker.gView[channel].GetComponent<GameView>().delayQueue.pushQueue( packet );
					}
					if(packetName == "BuyChipResult")
					{
						// A BuyChipResult turns the queue's switch on, so draining starts from
						// this packet.
						kpoker.gView[channel].GetComponent<GameView>().delayQueue.switchOn = true;
					}

					// While the switch is on, each new packet triggers one dequeue at once.
					// Exceptions from that dequeue are ignored, and the packet stays in the queue
					// for a later turn.
					if( kpoker.gView[channel].GetComponent<GameView>().delayQueue.switchOn )
					{
						try
						{
							nextDelayPacketTurn( channel );
						}
						catch(Exception)
						{

						}
					}

					break;
				}
		}catch ( Exception ) {
		}
	}





	/// <summary>
	/// Pops one packet from the channel's delay queue and dispatches it by type. It does nothing
	/// when GameScene is not active, the view is missing, or the tournament model has packetLock
	/// set; in those cases the queue is left untouched.
	/// </summary>
	public void nextDelayPacketTurn( int channel)
	{
		if(SceneManager.GetActiveScene().name != "GameScene" || kpoker.gView[channel] == null || kpoker.gView[channel].GetComponent<tournamentModel>().packetLock)
		{
			return;
		}

		// Setting the switch on here means later packets arriving in callbackMessage will also
		// trigger dequeues.
		kpoker.gView[channel].GetComponent<GameView>().delayQueue.switchOn = true;
		JSONObject packet = kpoker.gView[channel].GetComponent<GameView>().delayQueue.popQueue();
		// When the popped packet has no payload, it is not dispatched and no further packet is
		// drawn on this call.
		if ( packet["payload"] == null )
		{
			return;
		}
		// The type is read with ToString, so the surrounding quotes are stripped by hand.
		string packetName = packet["header"]["type"].ToString().Replace("\"" , "");

		JSONObject payload = packet["payload"];

		if ( packet != null)
		{
			// Before the new packet is recorded, the channel's previous current packet is copied
			// into prevPacket.
			if ( kpoker.gView[channel].GetComponent<gameModel>().curPacket != null)
			{
				kpoker.gView[channel].GetComponent<gameModel>().prevPacket = kpoker.gView[channel].GetComponent<gameModel>().curPacket.Copy();		
			}
			curPacket = packet;
		}
		
		// The JSON field converts to true when it exists. Every timestamped packet except
		// RequestBuyChip updates the channel's play timestamp.
		if ( packet != null &&  packet["payload"]["timestamp"] && packetName != "RequestBuyChip")
		{
			kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp = Format.ToString(packet["payload"]["timestamp"]);
		}

		if ( packet == null ) return;
		switch( packetName )
		{
			//CO
			case "TableState":
				// A table snapshot resets the HandResult and Bounties pairing and marks the first
				// table state as received. The raw header channel is passed along with the local
				// one, and the loading spinner is hidden afterwards.
				PokerModel.kpokerModel.isGetStartFirstTableState = true;
				kpoker.gView[channel].GetComponent<gameModel>().isRunningTableState = true;
				kpoker.gView[channel].GetComponent<gameModel>().isGetHandResult = false;
				kpoker.gView[channel].GetComponent<gameModel>().bountyPacket = null;
				GamesApiCo.gamesApiCo.receiveMessage_TableState( channel , payload, Format.ToInt(packet["header"]["channel"]));
				kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();
				break;					
			case "Seat": 
				GamesApiCo.gamesApiCo.receiveMessage_Seat( channel, payload );
				break;
			case "DealerSeat":
				GamesApiCo.gamesApiCo.receiveMessage_DealerSeat( channel , payload);
				break;
			case "EmptySeat":
				GamesApiCo.gamesApiCo.receiveMessage_EmptySeat( channel , payload );
				break;
			case "TurnSeat":
				GamesApiCo.gamesApiCo.receiveMessage_TurnSeat( channel , payload );
				break;
			case "KickOutReserved":
				GamesApiCo.gamesApiCo.ReceiveMessage_KickOutReserved( channel , payload);
				break;
			case "PlayerNotes":
				GamesApiPlayerNote.gamesApiPlayerNote.receiveMessage_PlayerNotes( channel , payload );
				break;
			//BUYING
			case "RequestBuyChip":
				GamesApiBuy.gamesApiBuy.receiveMessage_RequestBuyChip( channel , payload  );
				break;
			case "BuyChipResult":
				GamesApiBuy.gamesApiBuy.receiveMessage_BuyChipResult( channel , payload );
				break;
			case "BuyPrizeResult":
				GamesApiBuy.gamesApiBuy.receiveMessage_BuyPrizeResult( channel , payload );
				break;
			case "OneTimeTopUpResult":
				GamesApiBuy.gamesApiBuy.ReceiveMessage_OneTimeTopUpResult( channel , payload );
				// This case, and the others that call nextDelayPacketTurn, draw the next queued
				// packet straight away. All other cases return after one dispatch.
				nextDelayPacketTurn( channel );
				break;
			case "BuyMoreFailure":
				nextDelayPacketTurn( channel );
				break;
			case "CashOutResult":
				GamesApiBuy.gamesApiBuy.receiveMessage_CashOutResult( channel , payload );
				break; 
			//PLAY
			case "HandStart":
				// A new hand clears the HandResult and Bounties pairing, so a Bounties for this
				// hand is queued normally until its HandResult arrives.
				kpoker.gView[channel].GetComponent<gameModel>().isGetHandResult = false;
				kpoker.gView[channel].GetComponent<gameModel>().bountyPacket = null;
				GamesApiPlay.gamesApiPlay.receiveMessage_HandStart( channel , payload );
				break;
			case "BombPotHandStart":
				GamesApiPlay.gamesApiPlay.receiveMessage_BombPotHandStart(channel, payload);
				break;
			case "Round":
				GamesApiPlay.gamesApiPlay.receiveMessage_Round( channel , payload );
				break;
			case "BoardCards":
				// Exceptions from board card handling are caught here, so they do not reach the
				// caller.
				try
				{
					GamesApiPlay.gamesApiPlay.receiveMessage_BoardCards( channel , payload );
				}
				catch(Exception)
				{
				}
				break;
			case "HoleCards":
				GamesApiPlay.gamesApiPlay.receiveMessage_HoleCards( channel , payload );
				break;
			case "CardHand":
				GamesApiPlay.gamesApiPlay.receiveMessage_CardHand( channel , payload );
				break;
			case "PotGather":
				GamesApiPlay.gamesApiPlay.receiveMessage_PotGather( channel , payload );
				break;
			case "HandAbort":
				GamesApiPlay.gamesApiPlay.receiveMessage_HandAbort( channel , payload );
				break;
			case "HandResult":
				GamesApiPlay.gamesApiPlay.receiveMessage_HandResult_RunCardHand( channel , payload );
				break;
			//SEL
			case "PreActions":
				GamesApiSelection.gamesApiSelection.receiveMessage_PreActions( channel , payload );
				break;
			case "RequestSelection":
				GamesApiSelection.gamesApiSelection.receiveMessage_RequestSelection( channel , payload );
				break;
			case "SelectionResult":
				GamesApiSelection.gamesApiSelection.receiveMessage_SelectionResult( channel , payload );
				break;
			case "Rankings":
				// Checks whether the local player's seat appears in the ranks. If it does, the
				// player is marked as ranked, and statistics are requested unless the payload is
				// hand-for-hand or the player is only observing.
				bool _check = false;
				foreach(JSONObject _objJson in payload["ranks"].list)
				{
					if(_objJson.HasField("seat") && Format.ToInt(_objJson["seat"]) == kpoker.gView[channel].GetComponent<gameModel>().mySeat)
					{
						_check = true;
                        kpoker.gView[channel].GetComponent<tournamentModel>().isRanked = true;
                        if (!payload.HasField("handForHand") && !kpoker.gView[channel].GetComponent<gameModel>().isObserved) {
                            GamesApiDataSet.gamesApiDataSet.sendMessage_DataSetForGamesForStatistics(channel);
                        }
					}
				}
				// Whichever way this condition goes, the payload is passed to
				// receiveMessage_Rangkings.
				if(_check && kpoker.gView[channel].GetComponent<tournamentModel>().accomplishedDealStatus != "Accepted" 
				&& !kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot
				&& !kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite
				)
				{
					GamesApiTournament.gamesApiTournament.receiveMessage_Rangkings( channel , payload );
				}
				else
				{
					GamesApiTournament.gamesApiTournament.receiveMessage_Rangkings( channel , payload );
				}
				break;					
			case "ZonePrize":
				GamesApiTournament.gamesApiTournament.receiveMessage_ZonePrize( channel , payload );
				break;
			case "ZoneUnregisterResult":
				GamesApiConnect.gamesApiConnect.receiveMessage_ZoneUnregisterResult(channel , payload );
				break;
			case "Bounties":
				GamesApiTournament.gamesApiTournament.receiveMessage_Bounties( channel , payload );
				break;
			case "BreakTimeReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_BreakTimeReady( channel , payload, false);
				break;
			case "EventBreakTimeReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_EventBreakTimeReady( channel , payload , false);
				break;
			case "TimeBasedFinishReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_TimeBasedFinishReady( channel , payload, false );
				break;
			case "TimeBasedFinish":
				GamesApiTournament.gamesApiTournament.receiveMessage_TimeBasedFinish( channel , payload );
				break;
			case "BreakTime":
				GamesApiTournament.gamesApiTournament.receiveMessage_BreakTime( channel , payload , false );
				break;
			case "EventBreakTime":
				GamesApiTournament.gamesApiTournament.receiveMessage_EventBreakTime( channel , payload , false);
				break;
			case "LevelUp":
				GamesApiTournament.gamesApiTournament.receiveMessage_LevelUp( channel , payload , false , true);
				break;
			case "LevelUpReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_LevelUpReady( channel , payload , false);
				break;
			case "RoundupWaiting":
				GamesApiTournament.gamesApiTournament.receiveMessage_RoundupWaiting( channel , payload );
				break;
			case "FrozenPrizePool":
				GamesApiTournament.gamesApiTournament.receiveMessage_FrozenPrizePool( channel , payload );
				break;
			case "Rebuy":
				GamesApiTournament.gamesApiTournament.receiveMessage_Rebuy( channel , payload , false);
				break;
			case "Addon":
				GamesApiTournament.gamesApiTournament.receiveMessage_Addon( channel , payload , false);
				break;
			case "AddonTimeReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_AddonTimeReady( channel , payload );
				break;
			case "AddonBreakTime":
				GamesApiTournament.gamesApiTournament.receiveMessage_AddonBreakTime( channel , payload , false);
				break;
			// The rematch, DonJoin and double-or-nothing packets are skipped at this point, and
			// the next queued packet is drawn.
			case "RequestRematchConfirmation":
				nextDelayPacketTurn( channel );
				break;
			case "RematchConfirmationState":
				nextDelayPacketTurn( channel );
				break;
			case "RequestReplayConfirmation":
				GamesApiTournament.gamesApiTournament.receiveMessage_RequestReplayConfirmation( channel , payload );
				break;
			case "ReplayConfirmationResult":
				GamesApiTournament.gamesApiTournament.receiveMessage_ReplayConfirmationResult( channel , payload );
				break;
			case "HandForHandWaiting":
				GamesApiTournament.gamesApiTournament.receiveMessage_HandForHandWaiting( channel , payload);
				break;
			case "HandForHand":
				GamesApiTournament.gamesApiTournament.receiveMessage_HandForHand( channel , payload , false);
				break;
			case "HandForHandReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_HandForHandReady( channel );
				break;
			case "DealMakingConfirmationResult":
				GamesApiTournament.gamesApiTournament.receiveMessage_DealMakingConfirmationResult( channel , payload );
				break;
			case "ResumeGameReady":
				GamesApiTournament.gamesApiTournament.receiveMessage_ResumeGameReady( channel , payload , false);
				break;
			case "ManagementSuspendGame":
				GamesApiTournament.gamesApiTournament.receiveMessage_ManagementSuspendGame( channel , payload , false);
				break;
			case "DonJoinResult":
				nextDelayPacketTurn( channel );
				break;
			
			case "LessThanFullStarted":				
				GamesApiPlay.gamesApiPlay.receiveMessage_LessThanFullStarted( channel , payload );
				break;
			case "LessThanFullEnd":
				GamesApiPlay.gamesApiPlay.receiveMessage_LessThanFullEnd( channel , payload );
				break;
			case "RequestDoubleOrNothingBet":
				nextDelayPacketTurn( channel );
				break;
			case "DoubleOrNothingResult":
				nextDelayPacketTurn( channel );
				break;
			// Unknown types are skipped the same way, so one unexpected packet does not stall the
			// queue.
			default:
				nextDelayPacketTurn( channel );
				break;
		}
	}
		
	/// <summary>
	/// Delays the next dequeue by sec seconds. The coroutine runs on this MonoBehaviour, so it
	/// stops if this object is disabled or destroyed before the delay ends.
	/// </summary>
	public void nextDelayPacketTurnWithWaiting( int channel, float sec)
	{
		StartCoroutine(startNextDelayPacketTurnWithWaiting( channel , sec));
	}
	
	public IEnumerator startNextDelayPacketTurnWithWaiting( int channel, float sec)
	{
		// WaitForSeconds uses scaled time, so Time.timeScale stretches or shortens the delay.
		yield return new WaitForSeconds(sec);
		nextDelayPacketTurn( channel );
	}
}
