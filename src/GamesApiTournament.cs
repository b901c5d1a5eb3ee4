using System;
using System.Collections;
using System.Collections.Generic;
using static lib_path;
using static lib_pokerrule;
using UnityEngine;

/// <summary>
/// A MonoBehaviour reached through the static gamesApiTournament field rather than through a
/// component lookup. It works on any channel, passed to it as an index into Kpoker.kpoker.gView.
/// </summary>
public class GamesApiTournament : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke most recently, so other classes can call these
    /// handlers without holding a reference. It stays null until some instance has run Awake.
    /// </summary>
    public static GamesApiTournament gamesApiTournament;
    /// <summary>
    /// Set to true by both break-ready handlers and back to false when a BreakTime packet arrives.
    /// No method in this class reads it.
    /// </summary>
    public bool isBreakTimeReady;

    private void Awake()
    {
        // Registers this instance as the shared one. If a second instance wakes later, it replaces
        // this one.
        gamesApiTournament = this;
    }

    /// <summary>
    /// Handles a ranking packet with two passes over payload["ranks"]. The first pass only decides
    /// whether someone already holds rank 1. The second pass finds the local player's entry by seat
    /// number and shows the result or prize popup that fits. After both passes it clears the stored
    /// rankingPayload and advances the packet queue.
    /// </summary>
    public void receiveMessage_Rangkings(int channel, JSONObject payload)
    {
        // Becomes true if any entry has rank 1. It is read later to decide whether to offer the
        // keep-watching choice. For example, ranks [3, 1, 2] set it to true, while ranks [3, 2]
        // leave it false.
        var isFinishedTournament = false;
        // A rank entry without a "rank" field is skipped rather than treated as a winner.
        var jsonObjectEnumerator = payload["ranks"].list.GetEnumerator();
        while (jsonObjectEnumerator.MoveNext())
        {
            JSONObject current = jsonObjectEnumerator.Current;
            if (current.HasField("rank") && Format.ToInt(current["rank"]) == 1)
            {
                isFinishedTournament = true;
                // One rank-1 entry is enough, so the scan stops at the first match.
                break;
            }
        }
        // The enumerator is rebuilt because the first pass may have stopped partway through the
        // list.
        jsonObjectEnumerator = payload["ranks"].list.GetEnumerator();
        while (jsonObjectEnumerator.MoveNext())
        {
            var current2 = jsonObjectEnumerator.Current;
            // Matches the local player's seat. This branch runs only for normal rankings. When the
            // payload has a "handForHand" field, the later else-if only updates the rank and keeps
            // the seat.
            if (current2.HasField("seat") && Format.ToInt(current2["seat"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat && !payload.HasField("handForHand"))
            {
                //현재 나의 순위
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank = Common.getOrdinal(Format.ToInt(current2["rank"]));
                // Before any other prize handling, an accepted deal in a scheduled game gets its
                // own message. In it, %1 is the formatted prize and %2 is the table title.
                if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().accomplishedDealStatus == "Accepted" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
                {
                    var format = Format.ToString(Global.@global.langCommonMessage["GT-deal-making-prize"]);
                    // When the entry has no "prizes" field, a fixed placeholder text goes into the
                    // message.
                    var prizes = current2.HasField("prizes") ? Common.getPrizes(current2["prizes"], Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode) : "NotFounded-prizes";
                    format = format.Replace("%1", prizes);
                    format = format.Replace("%2", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
                    {
                    });
                }
                else
                {
                    // Early-end path. It runs only when the payload sets earlyEnd to true, the
                    // table is not a jackpot table and the entry carries prizes. getMyPrize is
                    // called for every case in this branch.
                    if (payload.HasField("earlyEnd") && Format.ToBool(payload["earlyEnd"]) && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot && current2.HasField("prizes"))
                    {
                        // A satellite counts as completed only when the first prize is a ticket
                        // bound to a game and the table is a lower satellite. If not, the player
                        // gets a plain end-of-play message.
                        if (!isSatelliteCompleted(channel, current2["prizes"]))
                        {
                            // Lower-satellite tables for which pokerrule.isVenom is true get the
                            // multi-day wording instead of the general one.
                            if (pokerrule.isVenom(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLowerSatellite)
                            {
                                var format = Format.ToString(Global.@global.langCommonMessage["GT-multi-day-endplayer"]);
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
                                {
                                });
                            }
                            else
                            {
                                var format = Format.ToString(Global.@global.langCommonMessage["GT-endplayer"]);
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
                                {
                                });
                            }
                        }
                        else
                        {
                            var format = Format.ToString(Global.@global.langCommonMessage["GT-rankprize-for-satellite"]);
                            format = format.Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
                            // Before the bound game title is read, the code checks that the first
                            // prize and its nested fields exist. If any part is missing, the word
                            // "Ticket" is used instead.
                            if (current2["prizes"].Count > 0 && current2["prizes"][0].HasField("value") && current2["prizes"][0]["value"].HasField("boundedGameTitle"))
                            {
                                format = format.Replace("%2", Format.ToString(current2["prizes"][0]["value"]["boundedGameTitle"]["text"]));
                            }
                            else
                            {
                                format = format.Replace("%2", "Ticket");
                            }
                        }
                        getMyPrize(channel, current2["prizes"]);
                    }
                    else
                    {
                        // Normal path for an entry with at least one prize. The formatted prize is
                        // stored in prizeType before any popup is chosen.
                        if (current2.HasField("prizes") && current2["prizes"].Count > 0)
                        {
                            var prizeType = Common.getPrizes(current2["prizes"], Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType = prizeType;
                            // A non-empty reGameType, set to "Replay" by
                            // receiveMessage_RequestReplayConfirmation, sends the flow to
                            // openPrizePopup instead of the rank-and-prize popup.
                            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType != "")
                            {
                                openPrizePopup(channel);
                            }
                            else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank != null)
                            {
                                // getMyPrize is called before showPrizePopup. Both write
                                // prizeType, so the value stored last comes from showPrizePopup.
                                getMyPrize(channel, current2["prizes"]);
                                showPrizePopup(channel, current2["prizes"], isFinishedTournament);
                            }
                        }
                        else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType != "" || Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
                        {
                            openPrizePopup(channel);
                        }
                        else if (!isFinishedTournament && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() > 0
                            && (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isOndemand || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled"))
                        {
                            var format = Format.ToString(Global.@global.langCommonMessage["GT-rank-keep-watch"]);
                            format = format.Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
                            // mlKey is cleared before opening and set to this message's key after
                            // opening. Both buttons clear it again. While it is set, SendRebuy
                            // will not auto-rebuy.
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(format, 101, delegate
                            {
                                // The first button closes the table window through
                                // path.closeWindow. The second button only dismisses the popup.
                                path.closeWindow(channel);
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                            }, delegate
                            {
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                            });
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "GT-rank-keep-watch";
                        }
                        else
                        {
                            // Fallback rank-only message. Scheduled games pass 1 as the popup's
                            // second argument and all other categories pass 0.
                            var format = Format.ToString(Global.@global.langCommonMessage["GT-rank"]);
                            format = format.Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
                            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
                            {
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
                                {
                                });
                            }
                            else
                            {
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 0, delegate
                                {
                                });
                            }
                        }
                    }
                }

                // Every branch above ends here. The seat is released in the UI and mySeat is set
                // to -1, so this player no longer matches any seat in later packets.
                CtrUI.ctrUI.OnEmptySeat(channel);
                //내 자리 없음
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat = -1;
            }
            else if (current2.HasField("seat") && Format.ToInt(current2["seat"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat)
            {
                //현재 나의 순위
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank = Common.getOrdinal(Format.ToInt(current2["rank"]));
                // During hand-for-hand the rank is refreshed but the seat is kept. Only a pending
                // replay opens the prize popup.
                if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType != "")
                {
                    openPrizePopup(channel);
                }
            }
        }

        // The stored ranking payload is cleared once it has been processed.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rankingPayload = null;
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Returns true only when all of these hold: the first prize exists, has a "value", is of type
    /// "Ticket" and names a boundedGameTitle, and the table is a lower satellite. A null or empty
    /// prize list returns false.
    /// </summary>
    bool isSatelliteCompleted(int channel, JSONObject prizes)
    {
        if (
            prizes != null
                && prizes.Count > 0
                && prizes[0] != null
                && prizes[0].HasField("value")
                && Format.ToString(prizes[0]["type"]) == "Ticket"
                && prizes[0]["value"].HasField("boundedGameTitle")
                && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLowerSatellite
                )
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Stores the formatted prize in prizeType, to be sent with a later re-entry request. It does
    /// nothing when prizes is null, when myRank was never set, or when the prize completes a
    /// satellite.
    /// </summary>
    void getMyPrize(int channel, JSONObject prizes)
    {
        //프라이즈 저장 --> 다시입장 요청 시 보낼 값.
        if (prizes != null && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank != null && !isSatelliteCompleted(channel, prizes))
        {
            var prizeType = Common.getPrizes(prizes, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType = prizeType;
        }
    }

    /// <summary>
    /// Shows the rank-and-prize popup. It always stores the formatted prize in prizeType first.
    /// Jackpot tables hand off to openPrizePopup, and completed satellites show the bound game
    /// title. Every other case shows the prize message with either one button or two.
    /// </summary>
    void showPrizePopup(int channel, JSONObject prizes, bool isFinishedTournament)
    {
        //프라이즈 팝업 띄우기
        var prize = Common.getPrizes(prizes, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType = prize;


        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
        {
            
            openPrizePopup(channel);
        }
        else
        {
            if (isSatelliteCompleted(channel, prizes))
            {
                var format = Format.ToString(Global.@global.langCommonMessage["GT-rankprize-for-satellite"]);
                format = format.Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
                // This nested read is safe here because isSatelliteCompleted has already confirmed
                // that prizes[0].value.boundedGameTitle exists.
                format = format.Replace("%2", Format.ToString(prizes[0]["value"]["boundedGameTitle"]["text"]));
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 0, delegate
                {
                });
            }
            else
            {
                // The two-button variant, which lets the player close the table or keep watching,
                // is used only while the tournament has not found a winner, players are still
                // seated, and the game is on-demand or scheduled. Every other case falls through
                // to the one-button block below.
                if (!isFinishedTournament && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() > 0)
                {
                    if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isOndemand || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
                    {
                        var format = Format.ToString(Global.@global.langCommonMessage["GT-rankprizepopup"]);
                        format = format.Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
                        format = format.Replace("%2", prize);
                        // The minimum-cash line is added only when pokerrule.isVenom is true, the
                        // table has cash-back, and the table is not a lower satellite.
                        if (pokerrule.isVenom(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isCashBack && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLowerSatellite)
                        {
                            format = format + "\n" + Format.ToString(Global.@global.langCommonMessage["GT-received-min-cash"]);
                        }
                        format = format + "\n\n" + Format.ToString(Global.@global.langCommonMessage["GT-keep-watching"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(format, 101, delegate
                        {
                            path.closeWindow(channel);
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                        }, delegate
                        {
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                        });
                        // mlKey is set after the popup opens, so SendRebuy sees a non-empty key
                        // while this popup is showing. Either button clears it again.
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "GT-rankprizepopup";
                        // Returning here keeps the one-button block below from opening a second
                        // popup.
                        return;
                    }
                }

                {
                    // One-button fallback with the same prize text but no keep-watching line.
                    // Scheduled games pass 1 as the second popup argument and all others pass 0.
                    var format = Format.ToString(Global.@global.langCommonMessage["GT-rankprizepopup"]);
                    format = format.Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
                    format = format.Replace("%2", prize);
                    if (pokerrule.isVenom(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isCashBack && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLowerSatellite)
                    {
                        format = format + "\n" + Format.ToString(Global.@global.langCommonMessage["GT-received-min-cash"]);
                    }
                    if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
                    {
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
                        {
                        });
                    }
                    else
                    {
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 0, delegate
                        {
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a zone prize. Observed tables do nothing. Blitz satellite tables get a won-ticket
    /// count. A ticket prize triggers a balance refresh and a win message.
    /// </summary>
    public void receiveMessage_ZonePrize(int channel, JSONObject payload)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved) { return; }
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            // The count adds the new prizes to the previously won ones. For example, 1 entry in
            // "prizes" and 2 in "previous" give 3.
            var ticketWonNumber = 0;
            if (payload.HasField("prizes") && payload["prizes"].Count > 0)
            {
                ticketWonNumber += payload["prizes"].Count;
            }
            if (payload.HasField("previous") && payload["previous"].Count > 0)
            {
                ticketWonNumber += payload["previous"].Count;
            }
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().ftwLayer.GetComponent<FtwView>().updateTicketNumWon(ticketWonNumber);
        }
        // Only the first prize's type is checked. When it is "Ticket", the popup names that ticket
        // through value.name.text.
        if (payload.HasField("prizes") && payload["prizes"].Count > 0 && Format.ToString(payload["prizes"][0]["type"]) == "Ticket")
        {
            // Asks the player view to refresh the balance of the local player's seat before the
            // win popup opens.
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
            var ticketName = Format.ToString(payload["prizes"][0]["value"]["name"]["text"]);
            var format = Format.ToString(Global.@global.langCommonMessage["GT-blitz-satellite-win-no-confirm"]).Replace("%1", ticketName);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
            {
            });
        }

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Rebuilds totalBountyAwards from scratch for each bounties packet and shows bounty boxes next
    /// to the seats that have one.
    /// </summary>
    public void receiveMessage_Bounties(int channel, JSONObject payload)
    {
        // Reset to 0 first, so the total reflects only this packet. For example, two Cash prizes
        // of 500 and 300 for the local seat give 800.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().totalBountyAwards = 0;
        var jsonObjectEnumerator = payload["bounties"].list.GetEnumerator();
        while (jsonObjectEnumerator.MoveNext())
        {
            var current = jsonObjectEnumerator.Current;
            // Only Cash prizes count toward the total, and only those for the local player's seat.
            if (Format.ToString(current["prize"]["type"]) == "Cash" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat == Format.ToInt(current["seat"]))
            {
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().totalBountyAwards += Format.ToInt(current["prize"]["value"]);
            }

            // A bounty box is shown when the table is PKO and the entry has a bounty. It is also
            // shown when the entry has a bounty and the player at the payload's top-level "seat"
            // is marked as the target bounty player.
            if ((Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isPKO && current.HasField("bounty"))
                || (current.HasField("bounty")
                && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[Format.ToInt(payload["seat"])].GetComponent<PlayerArea>().isTargetBountyPlayer))
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().showPkoBoxWithPlayer(Format.ToInt(current["seat"]), true, Format.ToLong(current["bounty"]));

            }
        }

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Marks a break as coming up. Multi-day breaks show no alert, either because of the suspend
    /// flag or because the payload sets isMultiDay. Other breaks show the break-ready alert. The
    /// queue advances only when isUnfinished is false.
    /// </summary>
    public void receiveMessage_BreakTimeReady(int channel, JSONObject payload, bool isUnfinished)
    {
        this.isBreakTimeReady = true;
        //다이렉트 멀티데이 휴식시간
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDaySuspendGame || (payload.HasField("isMultiDay") && Format.ToBool(payload["isMultiDay"])))
        {
            if (!isUnfinished)
            {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            }
            return;
        }
        var format = Format.ToString(Global.@global.langCommonMessage["GT-breakready"]);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 0, string.Empty);
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Works like receiveMessage_BreakTimeReady for event breaks, except that only the model's
    /// multi-day suspend flag suppresses the alert. The payload is not checked here.
    /// </summary>
    public void receiveMessage_EventBreakTimeReady(int channel, JSONObject payload, bool isUnfinished)
    {
        this.isBreakTimeReady = true;
        // 이벤트 멀티데이 휴식시간
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDaySuspendGame)
        {
            if (!isUnfinished)
            {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            }
            return;
        }
        var format = Format.ToString(Global.@global.langCommonMessage["GT-breakready"]);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 0, string.Empty);
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Shows the time-based-finish-ready alert without a countdown. Like the break handlers, it
    /// advances the queue only when isUnfinished is false.
    /// </summary>
    public void receiveMessage_TimeBasedFinishReady(int channel, JSONObject payload, bool isUnfinished)
    {
        var format = Format.ToString(Global.@global.langCommonMessage["GC-time-based-finish-ready"]);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 0, string.Empty);
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Hides the system-wide alert once the time-based finish happens.
    /// </summary>
    public void receiveMessage_TimeBasedFinish(int channel, JSONObject payload)
    {
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Shows the time left before the tournament starts. Mystery-bounty tables instead stage the
    /// bounty animation according to how many seconds remain. A missing or non-positive
    /// remainedTime does nothing, and this handler does not advance the queue.
    /// </summary>
    public void receiveMessage_EntranceWait(int channel, JSONObject payload)
    {
        if (!payload.HasField("remainedTime"))
        {
            return;
        }
        if (Format.ToInt(payload["remainedTime"]) > 0)
        {
            var format = Format.ToString(Global.@global.langCommonMessage["GT-tournament-entering-time"]);
            // The mystery-bounty staging runs only when the table is a mystery-bounty table, a
            // bounty distribution has been received, and at least one player is seated.
            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMysteryBounty && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution != null && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() > 0)
            {
                // With more than 20 seconds left, the alert counts down only the time before the
                // last 20 seconds. For example, 35 gives a 15-second alert, and its callback
                // starts the full animation.
                if (Format.ToInt(payload["remainedTime"]) > 20)
                {
                    var num = Format.ToInt(payload["remainedTime"]) - 20;
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, num, "GT-tournament-entering-time", delegate
                    {
                        CtrUIAniCombination.ctrUIAniCombination.startMysteryBountyAnimation(channel);
                    });
                    return;
                }
                // With 11 to 20 seconds left, there is no alert and the full animation starts at
                // once.
                if (Format.ToInt(payload["remainedTime"]) > 10)
                {
                    CtrUIAniCombination.ctrUIAniCombination.startMysteryBountyAnimation(channel);
                    return;
                }
                // With 3 to 10 seconds left, the short animation runs and the bounty box shows a
                // snapshot of bountyPool formatted by CentFixFormat.
                if (Format.ToInt(payload["remainedTime"]) > 2)
                {
                    CtrUIAniCombination.ctrUIAniCombination.startShortMysteryBountyAnimation(channel);
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().setMysteryBountyBoxSnapshot(Format.CentFixFormat(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().bountyPool, false));
                    return;
                }
                // With 1 or 2 seconds left, only the bounty box snapshot is updated.
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().setMysteryBountyBoxSnapshot(Format.CentFixFormat(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().bountyPool, false));
            }
            else
            {
                // Tables without mystery-bounty staging show the full remaining time as the alert
                // countdown.
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, Format.ToInt(payload["remainedTime"]), string.Empty);
            }
        }
    }

    /// <summary>
    /// Starts or ends a break. A positive remainedTime shows the resume countdown and sets
    /// isBreakTime. A remainedTime of zero or less clears the break and multi-day suspend flags and
    /// hides the alert.
    /// </summary>
    public void receiveMessage_BreakTime(int channel, JSONObject payload, bool isUnfinished)
    {
        this.isBreakTimeReady = false;
        // 다이렉트 멀티데이 휴식시간 관련 문구
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDaySuspendGame)
        {
            // While a multi-day suspend is active, the packet is passed over unless the payload
            // explicitly sets isMultiDay to false. A missing field counts the same as true.
            if (!payload.HasField("isMultiDay") || (payload.HasField("isMultiDay") && Format.ToBool(payload["isMultiDay"])))
            {
                if (!isUnfinished)
                {
                    MessageController.messageManager.nextDelayPacketTurn(channel);
                }
                return;
            }
        }
        // A packet without remainedTime returns without advancing the queue, whatever isUnfinished
        // is.
        if (!payload.HasField("remainedTime"))
        {
            return;
        }
        if (Format.ToInt(payload["remainedTime"]) > 0)
        {
            // 다이렉트 멀티데이 휴식시간
            if (payload.HasField("isMultiDay") && Format.ToBool(payload["isMultiDay"]))
            {
                // A multi-day break sets the suspend flag. Later break, event-break and
                // break-ready packets check this flag and skip their alerts.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDaySuspendGame = true;
                // The current alert is hidden first, so the resume countdown replaces whatever was
                // showing.
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
                var format2 = Format.ToString(Global.@global.langCommonMessage["GT-tournament-resume-game-time"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format2, Format.ToInt(payload["remainedTime"]), string.Empty);
            }
            else
            {
                var format2 = Format.ToString(Global.@global.langCommonMessage["GT-tournament-resume-game-time"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format2, Format.ToInt(payload["remainedTime"]), string.Empty);
            }
            // isBreakTime is set for every positive remainedTime, whether or not the break is
            // multi-day.
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBreakTime = true;
        }
        else
        {
            // 다이렉트 멀티데이 휴식시간 종료
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDaySuspendGame = false;
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBreakTime = false;
            // When the deal-discussion message was on screen, the alert is hidden a second time.
            // That repeats the call just above.
            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDisplayedDiscussDealMsg)
            {
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
            }
        }
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Shows the cigar-break countdown. It does nothing during a multi-day suspend, and payloads
    /// missing eventType or remainedTime return without advancing the queue. A remainedTime of zero
    /// or less hides the alert, whatever the event type.
    /// </summary>
    public void receiveMessage_EventBreakTime(int channel, JSONObject payload, bool isUnfinished)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDaySuspendGame)
        {
            if (!isUnfinished)
            {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            }
            return;
        }
        if (!payload.HasField("eventType"))
        {
            return;
        }
        if (!payload.HasField("remainedTime"))
        {
            return;
        }
        if (Format.ToInt(payload["remainedTime"]) > 0)
        {
            // Only the "Cigar" event type has a message. Other types with time left show nothing
            // but still advance the queue.
            if (Format.ToString(payload["eventType"]) == "Cigar")
            {
                var format = Format.ToString(Global.@global.langCommonMessage["GT-tournament-resume-cigar-time"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, Format.ToInt(payload["remainedTime"]), "GT-tournament-resume-cigar-time");
            }
        }
        else
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
        }
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Stores the blinds, ante and stake limits of the next level in gameModel. isStart set to true
    /// skips both the table refresh and the queue advance.
    /// </summary>
    public void receiveMessage_LevelUpReady(int channel, JSONObject payload, bool isStart)
    {
        // remainedTime maps to three cases: the literal "Inf" becomes 999999999, a missing field
        // becomes -1, and anything else is read as an int. For example, "Inf" gives 999999999 and
        // 120 gives 120.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevelRemainedTime = payload.HasField("remainedTime") ? Format.ToString(payload["remainedTime"]) == "Inf" ? 999999999 : Format.ToInt(payload["remainedTime"]) : -1;
        // nextLevel is read without a HasField check, unlike the optional fields that follow.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevel = Format.ToInt(payload["nextLevel"]);
        if (payload.HasField("smallBlind"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevelSmallBlind = Format.ToInt(payload["smallBlind"]);
        }
        if (payload.HasField("bigBlind"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevelBigBlind = Format.ToInt(payload["bigBlind"]);
        }
        if (payload.HasField("ante"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevelAnte = Format.ToInt(payload["ante"]);
        }

        if (payload.HasField("minStakes"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevelMinStakes = Format.ToInt(payload["minStakes"]);
        }
        if (payload.HasField("maxStakes"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().nextLevelMaxStakes = Format.ToInt(payload["maxStakes"]);
        }

        // Only tournament tables update the level display from these stored next-level values.
        if (lib_pokerrule.pokerrule.isTournament(channel) && !isStart)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setLevelWithLevelReady();
        }

        if (!isStart)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Applies a new level. It stores the blinds, stake limits and ante in gameModel, builds a
    /// change message from them, shows it when allowed and refreshes the table status.
    /// </summary>
    public void receiveMessage_LevelUp(int channel, JSONObject payload, bool isUnfinished, bool opt_isShowPopup = true)
    {
        // Any exception in this block is caught and ignored below. When that happens, the
        // remaining steps, including the queue advance, do not run.
        try
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().level = Format.ToInt(payload["level"]);
            // On the last level that allows rebuys, players who are not observing get a notice.
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().level == Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedLevel && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved)
            {
                var format = Format.ToString(Global.@global.langCommonMessage["GT-notice-last-level-for-rebuy"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 0, delegate
                {
                });
            }
            var text = string.Empty;
            // Amounts are formatted in the mode chosen by this flag: it is true when the currency
            // type is not "TOURN" and the mode is "real". It is passed to every
            // CentLongFlexFormatWithCent call below.
            var isKrw = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType != "TOURN" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real";
            // Both blinds must be present. A payload that has only one of them changes neither
            // value.
            if (payload.HasField("smallBlind") && payload.HasField("bigBlind"))
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sblindAmount = Format.ToInt(payload["smallBlind"]);
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount = Format.ToInt(payload["bigBlind"]);
                var value = Format.CentLongFlexFormatWithCent(Format.ToInt(payload["smallBlind"]), isKrw, channel);
                var value2 = Format.CentLongFlexFormatWithCent(Format.ToInt(payload["bigBlind"]), isKrw, channel);
                text = Format.ToString(Global.@global.langCommonMessage["GT-changeblind"]).Replace("%1", value).Replace("%2", value2);
            }
            var isShowPopup = opt_isShowPopup;
            // Level 1 never shows the change message, even when the caller asked for it through
            // opt_isShowPopup.
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().level == 1)
            {
                isShowPopup = false;
            }

            if (payload.HasField("minStakes") && payload.HasField("maxStakes"))
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().minStakes = Format.ToInt(payload["minStakes"]);
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxStakes = Format.ToInt(payload["maxStakes"]);
                var value3 = Format.CentLongFlexFormatWithCent(Format.ToInt(payload["minStakes"]), isKrw, channel);
                var value4 = Format.CentLongFlexFormatWithCent(Format.ToInt(payload["maxStakes"]), isKrw, channel);
                // This assigns rather than appends, so when both blinds and stake limits are
                // present, the stake-limit text replaces the blind text.
                text = Format.ToString(Global.@global.langCommonMessage["GT-changelimit"]).Replace("%1", value3).Replace("%2", value4);
            }
            if (payload.HasField("ante"))
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().anteAmount = Format.ToInt(payload["ante"]);
                
                var value5 = Format.CentLongFlexFormatWithCent(Format.ToInt(payload["ante"]), isKrw, channel);
                // The ante text is appended to whichever message was built above. For example,
                // blinds 50/100 with ante 10 give the blind text followed by the ante text.
                text += Format.ToString(Global.@global.langCommonMessage["GT-changeante"]).Replace("%1", value5);
            }
            else
            {
                // A missing ante resets anteAmount to 0, so an ante from an earlier level does not
                // carry over.
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().anteAmount = 0;

            }
            if (isShowPopup)
            {

                Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setLevel(text);
            }

            // setStatus runs whether or not the level message was shown.
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setStatus();

            if (!isUnfinished)
            {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            }
            return;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shows the round-wait alert while remainedTime is present and not zero. Otherwise it hides
    /// the alert.
    /// </summary>
    public void receiveMessage_RoundupWaiting(int channel, JSONObject payload)
    {
        if (payload.HasField("remainedTime") && Format.ToInt(payload["remainedTime"]) != 0)
        {
            var format = Format.ToString(Global.@global.langCommonMessage["GC-round-wait"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 0, string.Empty);
        }
        else
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
        }
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /* Removed - RequestRematchConfirmation for don removed */
    public void receiveMessage_RequestRematchConfirmation(int channel, JSONObject payload)
    {
        //do nothing.
    }

    /* Removed - RematchConfirmationState for don removed */
    public void receiveMessage_RematchConfirmationState(int channel, JSONObject payload)
    {
        //do nothing.
    }

    /* Removed - RematchConfirmationResult for don removed */
    public void receiveMessage_RematchConfirmationResult(int channel, JSONObject payload)
    {
        //do nothing.
    }

    /// <summary>
    /// Waits 2 seconds, then asks for the owned tickets. Their callback requests the balance, so
    /// the balance request always comes after the ticket list.
    /// </summary>
    IEnumerator runRequestBalanceForRequestReply(int channel)
    {
        yield return new WaitForSeconds(2);
        GamesApiDataSet.gamesApiDataSet.sendMessage_OwnedTickets(delegate
        {
            GamesApiBalance.gamesApiBalance.RequestBalance(channel);
        });
    }

    /// <summary>
    /// Prepares a replay offer. When the re-enter view is already showing, it only advances the
    /// queue. Otherwise it waits for the registered-game count, and the queue advance happens
    /// inside that callback, so the next packet waits for the count.
    /// </summary>
    public void receiveMessage_RequestReplayConfirmation(int channel, JSONObject payload)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isShowReEnterView)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
            return;
        }

        //registeredGames에서 최대 2개씩 말고 다른거에도 쓰게되니까 registeredGames 부를때마다 갱신 되도록 처리함.
        RegisteredGamesController.rgames.GetRegisteredCount().Then(delegate (int runningCnt)
        { 
            // With 4 or more registered games, nothing is stored and no replay is set up.
            if (runningCnt >= 4)
            {
                //아예 저장안해두니깐 그냥 지나감.
                MessageController.messageManager.nextDelayPacketTurn(channel);
                return;
            }

            if (payload.HasField("buyInMethods"))
            {
                // buyIn and buyInFee are read here, and getCurrency later adds them up for
                // non-jackpot tables. buyInPoint is optional.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn = Format.ToLong(payload["buyInMethods"]["buyIn"]);
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFee = Format.ToLong(payload["buyInMethods"]["buyInFee"]);
                if (payload["buyInMethods"].HasField("buyInPoint"))
                {
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInPoint = Format.ToLong(payload["buyInMethods"]["buyInPoint"]);
                }
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethods = payload["buyInMethods"]["methods"];
                // Two seconds are taken off the server timeout. For example, a timeout of 30 is
                // stored as 28.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timeout = Format.ToInt(payload["timeout"]) - 2;
                // This timestamp is what sendMessage_ReplayConfirmation sends back.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp = Format.ToLong(payload["timestamp"]);
            }
            // reGameType is set even when buyInMethods is missing. receiveMessage_Rangkings and
            // receiveMessage_Rangkings's helpers read it to decide on openPrizePopup.
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType = "Replay";
            // The balance refresh is scheduled only when the player already has a rank from an
            // earlier ranking packet.
            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank != null)
            {
                StartCoroutine(runRequestBalanceForRequestReply(channel));
            }
            MessageController.messageManager.nextDelayPacketTurn(channel);
        });
    }

    /// <summary>
    /// Reports the replay outcome. A failure shows the interrupted message. A registration stores
    /// the new game number and shows the rematch message. Otherwise, a donModel status other than
    /// "InProgress" shows the jackpot-lose message.
    /// </summary>
    public void receiveMessage_ReplayConfirmationResult(int channel, JSONObject payload)
    {
        if (payload.HasField("failure"))
        {
            var format = Format.ToString(Global.@global.langCommonMessage["WL-interrupted"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
            {
            });
        }
        else if (payload.HasField("registration"))
        {
            if (payload["registration"].HasField("gameNumber"))
            {
                // Later requests go to the new game number, including sendMessage_ReentranceState
                // and getCurrency's ticket lookup.
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber = Format.ToInt(payload["registration"]["gameNumber"]);
            }
            var format = Format.ToString(Global.@global.langCommonMessage["GT-rematch"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
            {
            });
        }
        else if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().donModel.HasField("status") && Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().donModel["status"]) != "InProgress")
        {
            var format = Format.ToString(Global.@global.langCommonMessage["GT-jackpot-lose"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 1, delegate
            {
            });
        }
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Advances the queue before any other check, so the next packet is released even when a
    /// completed table returns early.
    /// </summary>
    public void receiveMessage_HandForHand(int channel, JSONObject payload, bool isUnfinished)
    {
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableStateType == "Completed") { return; }

        // A remainedTime of exactly 0 ends hand-for-hand. The current alert is replaced by the end
        // message, with 8 passed as the alert's time argument.
        if (payload.HasField("remainedTime") && Format.ToInt(payload["remainedTime"]) == 0)
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
            var format = Format.ToString(Global.@global.langCommonMessage["GT-over-hand-for-hand"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 8, string.Empty);
        }
    }

    /// <summary>
    /// Always shows the entering-hand-for-hand alert, with 8 as its time argument, and then
    /// advances the queue.
    /// </summary>
    public void receiveMessage_HandForHandReady(int channel)
    {
        var format = Format.ToString(Global.@global.langCommonMessage["GT-entering-hand-for-hand"]);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 8, string.Empty);

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Like receiveMessage_HandForHand, this advances the queue first and then ignores completed
    /// tables.
    /// </summary>
    public void receiveMessage_HandForHandWaiting(int channel, JSONObject payload)
    {
        MessageController.messageManager.nextDelayPacketTurn(channel);
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableStateType == "Completed") { return; }

        if (payload.HasField("remainedTime"))
        {
            // "Inf" is compared as a string before any int conversion. It shows the
            // during-hand-for-hand alert with no countdown, while 0 hides the alert.
            if (Format.ToString(payload["remainedTime"]) == "Inf")
            {
                var message = Format.ToString(Global.@global.langCommonMessage["GT-during-hand-for-hand"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, message, 0, string.Empty);
            }
            else if (Format.ToInt(payload["remainedTime"]) == 0)
            {
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
            }
        }
    }

    /// <summary>
    /// Reacts to registration, rebuy and add-on closing. The checks run in priority order and only
    /// the first match applies. format holds a language key, and a popup opens only for the first
    /// two cases.
    /// </summary>
    public void receiveMessage_FrozenPrizePool(int channel, JSONObject payload)
    {
        var format = string.Empty;
        if (payload != null)
        {
            if (payload.HasField("registrationClosed") && Format.ToBool(payload["registrationClosed"]))
            {
                format = "GT-end-lr";
                // With registration closed, rebuyAllowedLevel and addonAllowedLevel are set to 0.
                // A later level then matches rebuyAllowedLevel only if it is level 0.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isFrozenPrizePool = true;
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedLevel = 0;
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAllowedLevel = 0;
            }
            else if (payload.HasField("rebuyClosed") && Format.ToBool(payload["rebuyClosed"]) && payload.HasField("addonClosed") && Format.ToBool(payload["addonClosed"]))
            {
                // When rebuy and add-on both close, both pad buttons are hidden and a popup is
                // shown. When only one of them closes, only its button is hidden and no popup
                // appears.
                format = "GT-end-rebuyaddon";
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("Rebuy-In", true);
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("AddOn", true);
            }
            else if (payload.HasField("rebuyClosed") && Format.ToBool(payload["rebuyClosed"]))
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("Rebuy-In", true);
            }
            else if (payload.HasField("addonClosed") && Format.ToBool(payload["addonClosed"]))
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("AddOn", true);
            }
        }
        if (format != string.Empty)
        {
            var message = Format.ToString(Global.@global.langCommonMessage[format]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 0, delegate
            {
            });
        }
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Handles the rebuy window. It may schedule an automatic rebuy, syncs each seat's timer with
    /// the seats that are rebuying, and shows a waiting or last-chance alert unless one is already
    /// open.
    /// </summary>
    public void receiveMessage_Rebuy(int channel, JSONObject payload, bool isUnfinished)
    {
        // When isTryBuyMore is set, the automatic rebuy is scheduled before the early returns
        // below, so it still runs even when those returns skip the rest.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore && payload.HasField("remainedTime"))
        {
            StartCoroutine(SendRebuy(channel, Format.ToInt(payload["remainedTime"])));
        }

        if (!payload.HasField("remainedTime") || !payload.HasField("seatsOnRebuy"))
        {
            if (!isUnfinished)
            {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            }
            return;
        }
        // A currentSeat above -1 ends handling here, after the queue is advanced.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentSeat > -1)
        {
            if (!isUnfinished)
            {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            }
            return;
        }

        for (int i = 0; i < Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player.Length; i++)
        {
            bool isTimerOn = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().isRunningTimer(i);
            // A seat must show a timer only if it is listed in seatsOnRebuy.
            bool isMustTimerStop = Format.indexOf(payload["seatsOnRebuy"], i) > -1;

            // Timers are changed only when their state is wrong. A running timer for a seat not on
            // rebuy is stopped, a missing timer for a rebuying seat is started with remainedTime,
            // and matching seats are left alone.
            if (isTimerOn == true && isMustTimerStop == false)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimerAnimation(i);
            }
            else if (isTimerOn == false && isMustTimerStop == true)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().runTimerAnimation(i, Format.ToInt(payload["remainedTime"]), true);
            }
        }

        // Read once before either alert. An alert already open is never replaced by these rebuy
        // texts.
        var isMsgOpened = Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().isOpened();
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>() != null)
        {
            if (payload.HasField("isLastRebuyChance") && Format.ToBool(payload["isLastRebuyChance"]))
            {
                // isLastRebuyChance stays set and later makes receiveMessage_AddonTimeReady skip
                // its alert.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLastRebuyChance = true;

                if (!isMsgOpened)
                {
                    var format = Format.ToString(Global.@global.langCommonMessage["GT-notice-last-hand-rebuy"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, Format.ToInt(payload["remainedTime"]), string.Empty);
                }
            }
            else
            {
                if (!isMsgOpened)
                {
                    var format = Format.ToString(Global.@global.langCommonMessage["GT-waiting-for-player-to-rebuy"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, Format.ToInt(payload["remainedTime"]), string.Empty);
                }
            }

        }
        if (!isUnfinished)
        {
            // Unlike the other handlers, this one waits an extra 0.5 seconds before the next
            // packet.
            MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 0.5f);
        }
    }

    /// <summary>
    /// Waits remainedTime seconds and then rebuys automatically, but only if isTryBuyMore is still
    /// set and no popup has set mlKey. The keep-watching and prize popups set mlKey while they are
    /// open.
    /// </summary>
    public IEnumerator SendRebuy(int channel, int remainedTime = 0)
    {
        yield return new WaitForSeconds(remainedTime);
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore && Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey == "")
        {
            // auto rebuy
            GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(channel, 0);
            // The popup is closed right after the buy request is sent.
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().closePopUp();
        }
    }

    /// <summary>
    /// Hides the current alert and advances the queue before checking remainedTime. When the field
    /// is present, it shows the add-on countdown and switches the table view with
    /// setViewForRebuyTournament(false).
    /// </summary>
    public void receiveMessage_Addon(int channel, JSONObject payload, bool isUnfinished)
    {
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
        MessageController.messageManager.nextDelayPacketTurn(channel);
        if (!payload.HasField("remainedTime"))
        {
            return;
        }
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>() != null)
        {
            var format = Format.ToString(Global.@global.langCommonMessage["GT-notice-addon-ing"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, Format.ToInt(payload["remainedTime"]), string.Empty);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setViewForRebuyTournament(false);
        }
    }

    public void receiveMessage_AddonTimeReady(int channel, JSONObject payload)
    {
        // Once a last rebuy chance has been announced, the add-on-ready alert is not shown.
        if (!Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLastRebuyChance)
        {
            var format = Format.ToString(Global.@global.langCommonMessage["GT-notice-addon-ready"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 0, string.Empty);
        }

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Only advances the queue, when isUnfinished is false.
    /// </summary>
    public void receiveMessage_AddonBreakTime(int channel, JSONObject payload, bool isUnfinished)
    {
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /* Removed - RematchConfirmation for don removed */
    public void sendMessage_RematchConfirmation(int channel, bool isClose)
    {
        //do nothing.
    }

    /// <summary>
    /// Replies to a replay offer. Closing sends only the stored timestamp. Accepting also sends the
    /// payment that getCurrency chooses in reply mode.
    /// </summary>
    public void sendMessage_ReplayConfirmation(int channel, bool isClose)
    {
        var action = new JSONObject();
        if (isClose)
        {
            action.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp.ToString());
        }
        else
        {
            action.AddField("currency", getCurrency(channel, true));
            action.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp.ToString());
        }
        // The packet goes out on the connection channel that getConnectChannel maps from this
        // view's channel.
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "ReplayConfirmation", action);
    }

    public void receiveMessage_DealMakingState(int channel, JSONObject payload, bool isQueue)
    {

    }

    /// <summary>
    /// Stores the deal's timestamp for sendMessage_DealMakingConfirmation. On jackpot tables it
    /// also starts the deal popup's countdown and marks the deal as in progress.
    /// </summary>
    public void receiveMessage_RequestDealMakingConfirmation(int channel, JSONObject payload)
    {
        if (payload.HasField("timestamp"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp = Format.ToLong(payload["timestamp"]);
        }
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
        {
            // timeout is read without a HasField check, but only on jackpot tables.
            CommonUiJackpotDealMakingPopup.popup.setTimeout(Format.ToInt(payload["timeout"]), true);
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDealMaking = true;
        }
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Sends whether deal discussion is enabled, as the "enabled" flag.
    /// </summary>
    public void sendMessage_DealMakingDiscussion(int channel, bool isTrue)
    {
        var action = new JSONObject();
        action.SetField("enabled", isTrue);
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "DealMakingDiscussion", action);
    }

    /// <summary>
    /// Passes only failures on to the shared failure handler. A successful result does nothing, and
    /// this handler does not advance the queue.
    /// </summary>
    public void receiveMessage_DealMakingDiscussionResult(int channel, JSONObject payload)
    {
        if (payload != null && payload.HasField("failure"))
        {
            GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
        }
    }

    /// <summary>
    /// Sends the accept or decline together with the stored timestamp, then sets the timestamp to
    /// -1. That value is read before it is reset, so the order of these steps matters.
    /// </summary>
    public void sendMessage_DealMakingConfirmation(int channel, bool isTrue)
    {
        var action = new JSONObject();
        action.SetField("accepted", isTrue);
        action.SetField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp.ToString());
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "DealMakingConfirmation", action);
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp = -1;
    }

    /// <summary>
    /// A failure shows a network error. On jackpot tables, an "accomplished" field records the
    /// outcome and ends the deal state when it is false. Otherwise, a "remained" field updates the
    /// popup's count of remaining votes.
    /// </summary>
    public void receiveMessage_DealMakingConfirmationResult(int channel, JSONObject payload)
    {
        if (payload.HasField("failure"))
        {
            var format = Format.ToString(Global.@global.langCommonMessage["GC-error-network"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(format, 3, delegate
            {
            });
        }
        else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
        {
            if (payload.HasField("accomplished"))
            {
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDealMakingAccomplished = Format.ToBool(payload["accomplished"]);
                CtrUI.ctrUI.showDealMakingAccomplished(channel);
                if (!Format.ToBool(payload["accomplished"]))
                {
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDealMaking = false;
                }
            }
            else if (payload.HasField("remained"))
            {
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiJackpotDealMakingPopup>().setRemained(Format.ToInt(payload["remained"]));
            }
        }
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    public void sendMessage_RegisteredGames()
    {
    }

    public void sendMessage_SpinToGetIn(int channel)
    {
    }

    /// <summary>
    /// Asks for the re-entrance state of the current game. It does nothing when gameNumber is zero
    /// or negative.
    /// </summary>
    public void sendMessage_ReentranceState(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber <= 0) { return; }

        var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("gameNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber);

        // Unlike the other send methods, this one uses sendCorePacket with no channel.
        SocketController.socketManager.sendCorePacket("ReentranceState", jsonObject);
    }

    public void receiveMessage_ReentranceStateResult(int channel, JSONObject payload)
    {
    }

    public void sendMessage_DoubleOrNothing(int channel, int gameNumber, int tableNumber)
    {
    }

    public void receiveMessage_DoubleOrNothingResult(int channel, JSONObject payload)
    {
    }

    public void receiveMessage_RequestDoubleOrNothingBet(int channel, JSONObject payload)
    {
    }

    public void sendMessage_DoubleOrNothingBet(int channel, JSONObject action)
    {
    }

    public void receiveMessage_DoubleOrNothingBetResult(int channel, JSONObject payload)
    {
    }

    public void callback_don_card_open_finished(int channel, JSONObject payload)
    {
    }

    /// <summary>
    /// Scheduled tournaments mark the final table and ask for the prize list again. Every table
    /// sets isFinalTableOrigin, and PKO tables refresh the bounty boxes. This handler does not
    /// advance the queue.
    /// </summary>
    public void receiveMessage_FinalTable(int channel, JSONObject payload)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
        {
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().finalTable = true;
            GamesApiDataSet.gamesApiDataSet.sendMessage_Prizes(channel, true);
        }
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isFinalTableOrigin = true;
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isPKO)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().updatePkoBoxWithPlayer();
        }

    }

    /// <summary>
    /// Clears the management suspension, shows the resume countdown, and calls receiveMessage_Topic
    /// with a null payload. remainedTime is read without a HasField check.
    /// </summary>
    public void receiveMessage_ResumeGameReady(int channel, JSONObject payload, bool isUnfinished)
    {
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isManagementSuspendGame = false;
        var format = Format.ToString(Global.@global.langCommonMessage["GT-tournament-resume-game-time"]);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, Format.ToInt(payload["remainedTime"]), string.Empty);
        GamesApiDataSet.gamesApiDataSet.receiveMessage_Topic(channel, null);
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Replaces any current alert with the management-suspend notice and marks the game as
    /// suspended. receiveMessage_ResumeGameReady clears that flag again.
    /// </summary>
    public void receiveMessage_ManagementSuspendGame(int channel, JSONObject payload, bool isUnfinished)
    {
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, string.Empty, 0, string.Empty);
        var format = Format.ToString(Global.@global.langCommonMessage["GT-tournament-management-suspend-games"]);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, format, 0, string.Empty);
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isManagementSuspendGame = true;
        if (!isUnfinished)
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        }
    }

    /// <summary>
    /// Does nothing while a tournament's re-enter view is showing. On jackpot tournaments it
    /// refreshes owned tickets and then the balance. For other tables it takes no action.
    /// </summary>
    public void openPrizePopup(int channel)
    {
        if (pokerrule.isTournament(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isShowReEnterView) { return; }
        if (pokerrule.isTournament(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
        {
            GamesApiDataSet.gamesApiDataSet.sendMessage_OwnedTickets(delegate
            {
                GamesApiBalance.gamesApiBalance.RequestBalance(channel);
            });
        }
    }

    /// <summary>
    /// Picks the ticket serial to use for a buy-in from the serials in ticketList, in five passes.
    /// Active bounded tickets come first: those with boundedGame, then boundedOption, then
    /// boundedSatellite, then bounded tickets with none of these. Active generic tickets come last.
    /// Within each pass, list order decides. Returns null when no serial qualifies.
    /// </summary>
    public string getPriorityTicket(JSONObject ticketList, Dictionary<string, JSONObject> ticketDetailList)
    {
        string item = null;
        for (int i = 0; i < ticketList.Count; i++)
        {
            var ticket = Format.ToString(ticketList[i]);
            // A serial missing from ticketDetailList is skipped in every pass. For example, with
            // list [A generic, B bounded with boundedOption], pass 2 returns B before pass 5 could
            // pick A.
            if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Bounded"
            && Format.ToString(ticketDetailList[ticket]["state"]) == "Active"
            && ticketDetailList[ticket].HasField("boundedGame"))
            {
                item = Format.ToString(ticketList[i]);
                break;
            }
        }

        if (item == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                var ticket = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Bounded"
                && Format.ToString(ticketDetailList[ticket]["state"]) == "Active"
                && ticketDetailList[ticket].HasField("boundedOption"))
                {
                    item = Format.ToString(ticketList[i]);
                    break;
                }
            }
        }

        if (item == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                var ticket = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Bounded"
                && Format.ToString(ticketDetailList[ticket]["state"]) == "Active"
                && ticketDetailList[ticket].HasField("boundedSatellite"))
                {
                    item = Format.ToString(ticketList[i]);
                    break;
                }
            }
        }

        if (item == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                var ticket = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Bounded"
                && Format.ToString(ticketDetailList[ticket]["state"]) == "Active"
                && !ticketDetailList[ticket].HasField("boundedGame")
                && !ticketDetailList[ticket].HasField("boundedOption")
                && !ticketDetailList[ticket].HasField("boundedSatellite"))
                {
                    item = Format.ToString(ticketList[i]);
                    break;
                }
            }
        }

        if (item == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                var ticket = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Generic"
                && Format.ToString(ticketDetailList[ticket]["state"]) == "Active")
                {
                    item = Format.ToString(ticketList[i]);
                    break;
                }
            }
        }

        return item;
    }

    /// <summary>
    /// Replay variant of getPriorityTicket. It checks only two cases: active bounded tickets with
    /// boundedOption first, then active generic tickets. It returns null when neither exists.
    /// </summary>
    public string getPriorityTicketForReplyType(JSONObject ticketList, Dictionary<string, JSONObject> ticketDetailList)
    {
        string item = null;
        
        if (item == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                var ticket = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Bounded"
                && Format.ToString(ticketDetailList[ticket]["state"]) == "Active"
                && ticketDetailList[ticket].HasField("boundedOption"))
                {
                    item = Format.ToString(ticketList[i]);
                    break;
                }
            }
        }

        if (item == null)
        {
            for (int i = 0; i < ticketList.Count; i++)
            {
                var ticket = Format.ToString(ticketList[i]);
                if (ticketDetailList.ContainsKey(ticket) && Format.ToString(ticketDetailList[ticket]["constraint"]) == "Generic"
                && Format.ToString(ticketDetailList[ticket]["state"]) == "Active")
                {
                    item = Format.ToString(ticketList[i]);
                    break;
                }
            }
        }

        return item;
    }

    /// <summary>
    /// Builds the payment object for a buy-in or replay, with a type and a value. Ticket serials
    /// for the current game come first, then a free entry, then tournament dollars or cash. It
    /// returns null when no balance is large enough.
    /// </summary>
    public JSONObject getCurrency(int channel, bool isReplyType = false, bool isReEnter = false)
    {
        // Jackpot tables charge rebuyIn plus rebuyInFee, and all other tables charge buyIn plus
        // buyInFee. For example, 1000 plus 100 gives 1100.
        var buyInFee = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot? Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee :
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFee;
        // For a re-entry, the amount comes from the stored reenterPayload's currency value and
        // replaces the sum above.
        if (isReEnter && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reenterPayload != null)
        {
            buyInFee = Format.ToLong(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reenterPayload["currency"]["value"]);
        }

        var item = new JSONObject();
        if (isReplyType)
        {
            // useableGameToTickets is keyed by the game number as a string and lists the usable
            // ticket serials.
            if (Global.@global.useableGameToTickets.ContainsKey((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber).ToString()) && Global.@global.useableGameToTickets[(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber).ToString()].Count > 0)
            {
                var ticket = getPriorityTicketForReplyType(Global.@global.useableGameToTickets[(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber).ToString()], Global.@global.useableTicketToDetails);
                // In reply mode, when tickets exist but none qualifies and no balance is large
                // enough, item is returned with no fields instead of null.
                if (ticket != null)
                {
                    item.AddField("type", "Ticket Serial Number");
                    item.AddField("value", long.Parse(ticket));
                }
                else if (Global.@global.tournamentDollars >= buyInFee)
                {
                    item.AddField("type", "Tournament Dollars");
                    item.AddField("value", buyInFee);
                }
                else if (Global.@global.cashAmount >= buyInFee)
                {
                    item.AddField("type", "Cash");
                    item.AddField("value", buyInFee);
                }
            }
            else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn == 0)
            {
                item.AddField("type", "Free");
                item.AddField("value", 0);
            }
            else if ((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode) != "fun" && Global.@global.tournamentDollars >= buyInFee)
            {
                item.AddField("type", "Tournament Dollars");
                item.AddField("value", buyInFee);
            }
            else if ((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode) == "fun" && Global.@global.playMoney >= buyInFee)
            {
                item.AddField("type", "Cash");
                item.AddField("value", buyInFee);
            }
            else if (Global.@global.cashAmount >= buyInFee)
            {
                item.AddField("type", "Cash");
                item.AddField("value", buyInFee);
            }
            else
            {
                item = null;
            }
        }
        else
        {
            if (Global.@global.useableGameToTickets.ContainsKey((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber).ToString()) && Global.@global.useableGameToTickets[(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber).ToString()].Count > 0)
            {
                // Non-reply mode uses the five-pass priority and parses the chosen serial as a
                // long for the value.
                var ticket = getPriorityTicket(Global.@global.useableGameToTickets[(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber).ToString()], Global.@global.useableTicketToDetails);
                item.AddField("type", "Ticket Serial Number");
                item.AddField("value", long.Parse(ticket));
            }
            else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn == 0)
            {
                item.AddField("type", "Free");
                item.AddField("value", 0);
            }
            else if (Global.@global.tournamentDollars >= buyInFee)
            {
                item.AddField("type", "Tournament Dollars");
                item.AddField("value", buyInFee);
            }
            else if ((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode) == "fun" && Global.@global.playMoney >= buyInFee)
            {
                item.AddField("type", "Cash");
                item.AddField("value", buyInFee);
            }
            else if (Global.@global.cashAmount >= buyInFee)
            {
                item.AddField("type", "Cash");
                item.AddField("value", buyInFee);
            }
            else
            {
                // null here tells the caller that no payment method covers buyInFee.
                item = null;
            }
        }
        
        return item;
    }
}
