/*
 * Turns the server's per-table poker game packets into table state and animations: board cards,
 * hole cards, pot gathering, hand start, bets rounds, hand results and equities. Each handler
 * takes a channel index into Kpoker.kpoker.gView, reads and writes that table's gameModel and
 * tournamentModel components, and drives the GameView layers. Most handlers end with
 * MessageController's nextDelayPacketTurn or nextDelayPacketTurnWithWaiting, often from an
 * animation's completion callback, so that call waits for the animation. Equity data is passed
 * along in steps: receiveMessage_HandEquities stores raw equities per board-card count in
 * handEquites, run_HandEquities picks the leader into seatsEquites, and Run_equity_animation
 * compares two seatsEquites entries to choose an impact effect. Showdown results go through
 * receiveMessage_HandResult_RunCardHand, which flips shown cards before receiveMessage_HandResult
 * aggregates winners per seat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamesApiPlay : MonoBehaviour
{
    /// <summary>
    /// Static handle to the component, assigned in Awake; receiveMessage_HoleCards and
    /// receiveMessage_HandStart call setFirstHandStartMark through it, so it holds whichever
    /// instance ran Awake last.
    /// </summary>
    public static GamesApiPlay gamesApiPlay;
    private void Awake()
    {
        gamesApiPlay = this;
    }
    
    // MARK: Board Cards
    public void receiveMessage_BoardCards(int channel, JSONObject payload)
    {
        // When the layer already shows three cards and the packet again carries exactly three, the
        // board is left as it is and equities and hand strength are not recomputed; the queue is
        // still advanced so packet handling continues.
        if(Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().cardCount == 3  && payload.HasField("cards") && payload["cards"].Count == 3) {
            MessageController.messageManager.nextDelayPacketTurn(channel);
            return;
        }

         // Reaching this point means new board cards are really being dealt, so the play-it-safe
         // layer is closed and the model's first-hand-start mark is cleared.
         Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().playItSafeLayer.GetComponent<PlayItSafeView>().closeLayer();
         Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isFirstHandStarted = false;

        // Captured by the callback below; it stays 0 unless the all-in or previous-Round
        // conditions match the current betting round.
        var delayTime = 0f;
        // Everything after the board update lives in this callback, so equities, the impact
        // animation, hand strength and the next-turn call all wait until setCardArry invokes it
        // with the new board count.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setCardArry(payload["cards"], payload["cardsInRunItMore"], false, (boardCardCount) => {
            // run_HandEquities reads cardCount from the layer, so it must run inside the callback
            // after the board has changed; Run_equity_animation then reads the seatsEquites entry
            // that run_HandEquities just wrote, so this order is required.
            run_HandEquities(channel);
            Run_equity_animation(channel, boardCardCount);
            // Rebuilds the hand-strength text from the same packet, so the label matches the new
            // board.
            pushHandStrength(channel, payload);

            // A pause is chosen when a player is all-in or the previous packet was a Round packet.
            // Example: with an all-in during "ThirdBet" the delay is 1.5 seconds; the same during
            // "FourthBet" gives 0.5; during "FirstBet" neither branch matches and it stays 0.
            if ((Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().checkAllin()
                || ( Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevPacket != null
                    && Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevPacket["header"]["type"]) == "Round"))
                && (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round == "ThirdBet" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round=="SecondBet"))
            {
                delayTime = 1.5f;
            }
            else if ((Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().checkAllin()
                || ( Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevPacket != null
                    && Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevPacket["header"]["type"]) == "Round"))
                && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round=="FourthBet") {
                delayTime = 0.5f;
            }
            // Passes the chosen pause along, so the next packet waits for it even when it is 0.
            MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, delayTime); 
        });
    }

    // MARK: BOMB POT
    public void receiveMessage_BombPotHandStart(int channel, JSONObject payload)
    {
        // A missing dealerSeat is stored as -1 rather than kept from the previous hand.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().dealerSeat = payload.HasField("dealerSeat") ? Format.ToInt(payload["dealerSeat"]) : -1;
        // The bomb-pot frame animation runs first; the queue only advances from its completion
        // callback.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().frameView.GetComponent<FrameView>().setBombPotAnimation(() => {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        });
    }
    
    // MARK: Hole Cards
    public void receiveMessage_HoleCards(int channel, JSONObject payload)
    {
        // Each level of the preference tree is checked with HasField before it is read, so a
        // missing general, game-options or hole-card-sorting key simply turns sorting off instead
        // of throwing.
        if(Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("hole-card-sorting")
           && Format.ToBool(Global.global.preference["general"]["game-options"]["hole-card-sorting"]))
        {
            // Sorting is limited to the Omaha variants and Hold'em; every other game type keeps
            // the card order sent by the server.
            if(lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.isOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.is5CardOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
               || lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
            {
                if(payload["holeCards"] != null)
                {
                    // Any exception while sorting ends the loop silently, leaving the remaining
                    // entries in the order the server sent; dealing below still runs.
                    try
                    {
                        foreach (JSONObject index in payload["holeCards"].list)
                        {
                            // Entries with fewer than two fields cannot hold both seat and cards,
                            // so they are skipped.
                            if (index.Count >= 2)
                            {
                                // Only the local player's own entry is sorted with isMyCard true;
                                // other seats are passed false.
                                bool isMyCard = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat == Format.ToInt(index["seat"]);
                                lib_pokerrule.pokerrule.sortingHoleCards(channel,index["cards"], isMyCard);
                                // The sorted array is written back into the payload in place, so
                                // the dealing loop below and anything reading this payload later
                                // see the sorted order.
                                index.SetField("cards", lib_pokerrule.pokerrule.sortingHoleCards(channel,index["cards"], isMyCard));
                            }
                        }
                    }
                    catch (Exception e) { }
                }
            }
        }
        // Acts as a pending set keyed by seat string: each seat is added before its deal starts
        // and removed in that seat's GetCard callback. Example: seats 0, 3 and 5 add "0", "3",
        // "5"; the third completion empties the set and triggers the 0.5 second next-turn call.
        var reqMoveCard = new JSONObject(JSONObject.Type.OBJECT);
        // Marks the model as having started a hand; the board-card handler clears this mark again
        // when board cards arrive.
        gamesApiPlay.setFirstHandStartMark(channel, true);
        // Hand strength is pushed as soon as hole cards arrive, before the dealing animation
        // finishes.
        pushHandStrength(channel, payload);
        if(payload["holeCards"] != null) {
            foreach (JSONObject index in payload["holeCards"].list)
            {
                int seat = SocketController.socketManager.getPayloadParseInt(index["seat"]);
                reqMoveCard.AddField(seat.ToString(), "moving");
                // The next-turn call is made only from inside this callback, once the last pending
                // seat is removed.
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().GetCard(seat, index["cards"], playerNum => {
                    reqMoveCard.RemoveField(seat.ToString());
                    if(reqMoveCard.Count == 0)
                    {
                        MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 0.5f);
                    }
                }, false);
            }
        }

        // Clears the flag that receiveMessage_HandStart sets, so it stays true only until the
        // first hole cards of the hand are handled.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().checkHandStartFlag)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().checkHandStartFlag = false;
        }
    }

    /// <summary>
    /// Handles one seat's hole cards being revealed: optionally reorders them, then either plays a
    /// fold-and-show animation or flips the cards before advancing the queue.
    /// </summary>
    public void receiveMessage_CardHand(int channel, JSONObject payload)
    {
        if(Global.global.preference != null &&  Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("hole-card-sorting")
           &&  Format.ToBool(Global.global.preference["general"]["game-options"]["hole-card-sorting"]))
        {
            // Sorting is attempted only when the local player already holds hole cards in the
            // model.
            if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().myHoleCards != null) 
            {
                if(lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.isOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.is5CardOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
                {
                    // For the local seat with exactly two entries, one of them a "-" placeholder,
                    // the order is matched to the cards already on screen through
                    // arrangementHoleCards; every other case gets a full sort with isMyCard false.
                    if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat == Format.ToInt(payload["seat"]) && Format.indexOf(payload["holeCards"], "-") >= 0 && payload["holeCards"].list.Count == 2)
                    {
                        payload.SetField("holeCards", arrangementHoleCards(channel, payload));
                    }
                    else {
                        payload.SetField("holeCards", lib_pokerrule.pokerrule.sortingHoleCards(channel, payload["holeCards"], false));
                    }
                }
            }
        }

        int seat = SocketController.socketManager.getPayloadParseInt(payload["seat"]);

        // A draw-bye show replaces the normal flip: the fold-and-show animation plays and the
        // queue advances from its callback, and the return keeps the flip below from running as
        // well.
        if(payload.HasField("isDrawByeShowCards") && Format.ToBool(payload["isDrawByeShowCards"]) && payload["holeCards"].Count > 0 )
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().runFoldAndShowCardAnimation(Format.ToInt(payload["seat"]), payload["holeCards"], () => {
                MessageController.messageManager.nextDelayPacketTurn(channel);
            });
            return;
        }

        // Cards already open for this seat are not flipped again, and an empty holeCards array
        // flips nothing; the queue advances right away without waiting for the flip.
        if (payload["holeCards"].Count > 0 && !Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getOpenCard(seat)) {
               Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().flipCard(seat, payload["holeCards"]);
        }
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Keeps a partly hidden hand in the order already shown at the seat. It takes the last non-"-"
    /// card, finds its index among the cards shown by the local player's PlayerArea and, if that
    /// index differs from its position in the payload, returns the payload array reversed,
    /// otherwise the array unchanged. Example: shown ["Kd","Ah"] with payload ["Ah","-"] gives
    /// found index 1 against payload index 0, so the result is ["-","Ah"]. When no shown card
    /// matches, an empty array is returned.
    /// </summary>
    public JSONObject arrangementHoleCards(int channel, JSONObject payload)
    {
        var myCardArray = "";
        var foundIndex = -1;
        foreach(var index in payload["holeCards"].list)
        {
            if(Format.ToString(index) != "-")
            {
                myCardArray = Format.ToString(index);
                foundIndex = -1;
                // Stays empty when the local seat has no player object, in which case no match is
                // found and foundIndex remains -1.
                var temp = new String[] { };
                var mySeat = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat;
                if (Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[mySeat] != null)
                {
                    temp = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[mySeat].GetComponent<PlayerArea>().GetPlayerCard();
                }
                // Scans every shown card without breaking, so with duplicate matches the last
                // index wins.
                for (var n = 0; n < temp.Length; n++)
                {
                    if(temp[n] != null && temp[n] == myCardArray)
                    {
                        foundIndex = n;
                    }
                }
            }
        }
        JSONObject newCards = new JSONObject(JSONObject.Type.ARRAY);
        if(foundIndex != -1)
        {
            if(foundIndex != Format.indexOf(payload["holeCards"], myCardArray))
            {
                // Builds a reversed copy; for the two-card case checked by the caller this just
                // swaps the two cards.
                var j = payload["holeCards"].list.Count;
                var reverseCards = new JSONObject(JSONObject.Type.ARRAY);
                for (var n = j - 1; n >= 0; n--)
                {
                    reverseCards.Add(payload["holeCards"][n]);
                }
                newCards = reverseCards;
            } else {
                newCards = payload["holeCards"];
            }
        }
        return newCards;
    }
    
    // MARK: POT Gather
    public void receiveMessage_PotGather(int channel, JSONObject payload)
    {
        // Computes pot totals net of rake and shows them. Example: potChips [1000, 400], potRakes
        // [50] and potChipsInRunItMore [200] give potChips[0] = 1200, net pots [1150, 400] (the
        // second pot has no rake entry, so 0 is taken off), totalPot 1550 and a model rake of 50.
        long totalPot = 0;
        List<long> potChips = new List<long>();
        List<long> potRakes = new List<long>();
        List<long> optimizedPotChip = new List<long>();
        
        foreach (JSONObject index in payload["potChips"].list)
        {
            potChips.Add(Format.ToLong(index));
        }

        // potRakes is optional; without it every pot is shown gross and the model's rake total
        // becomes 0.
        if (payload.HasField("potRakes"))
        {
            foreach (JSONObject index in payload["potRakes"].list)
            {
                potRakes.Add(Format.ToInt(index));
            }
        }

        // The uncalled chip is returned to its player before the pots are drawn and the chips
        // collected.
        if (payload.HasField("uncalledChip"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().returnChip(payload["uncalledChip"]);
        }

        // Run-it-more amounts are folded into the first pot only; any further entries in
        // potChipsInRunItMore are ignored.
        if (payload.HasField("potChipsInRunItMore") && payload.HasField("potChips"))
        {
            if (payload["potChipsInRunItMore"].Count > 0 && potChips.Count > 0)
            {
                potChips[0] = potChips[0] + Format.ToInt(payload["potChipsInRunItMore"][0]);
            }
        }

        // The run-it-more rake is likewise added only to the first rake entry, matching the
        // first-pot-only chip merge above.
        if (payload.HasField("potRakesInRunItMore") && payload.HasField("potRakes"))
        {
            if (payload["potRakesInRunItMore"].Count > 0 && potRakes.Count > 0)
            {
                potRakes[0] = potRakes[0] + Format.ToInt(payload["potRakesInRunItMore"][0]);
            }
        }

        for (int i = 0; i < potChips.Count; i++)
        {
            // A pot with no matching rake entry is taken at its full amount.
            optimizedPotChip.Add((potChips[i]) - ((potRakes.Count > i ? potRakes[i] : 0)));
            totalPot = optimizedPotChip[i] + totalPot;
        }
        
        // deadPot is reset to 0 here, and potRakes is recomputed from zero as the sum of every
        // rake entry, including the run-it-more addition.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().deadPot = 0;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().potRakes = 0;
        for (int i = 0; i < potRakes.Count; i++)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().potRakes = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().potRakes + potRakes[i];
        }

        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().totalPot = totalPot;
        // The side-pot display receives the net amounts, and the total shown is their sum, not the
        // gross chips.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setSidePot(optimizedPotChip);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setTotalPot(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().totalPot);
       
        // Pad buttons are reinitialized and the queue advanced only after the chips have been
        // collected into the pot.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().collectChip(true, () => {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().initButton();
            MessageController.messageManager.nextDelayPacketTurn(channel);
        });
    }
    /// <summary>
    /// Writes the first-hand-start flag on the table's model; a null view slot makes this a no-op,
    /// which lets it be called for a channel whose view is gone.
    /// </summary>
    public void setFirstHandStartMark(int channel, bool isFirstHandStarted)
    {
        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isFirstHandStarted = isFirstHandStarted;
    }

    // MARK: Handstart
    public void receiveMessage_HandStart(int channel, JSONObject payload)
    {
        // Leftover splash-pot animations from the previous hand are cleared before the new hand is
        // set up; receiveMessage_HandResult clears them too.
        CtrUIAniCombination.ctrUIAniCombination.clearSplashPotHandAnimation(channel);
        // Stops the all-in suspense sound if it is still playing and clears its flag and timestamp
        // so the new hand starts with them unset.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn)
        {
            lib_sound.sound.stopSound((int)Global.SND.ALLIN_SUSPENSE);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().allInSuspenseTimestamp = null;
        }
       
        
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().unsetPlayItSafeAction();

        // For rush game itm-final table ===============================
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            // Only rush tables use lessThanFullStarted; a rush packet without the field resets it
            // to false instead of keeping the old value.
            if (payload.HasField("lessThanFullStarted"))
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lessThanFullStarted = Format.ToBool(payload["lessThanFullStarted"]);
            } else
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lessThanFullStarted = false;
            }
        }     
        
        if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            // A popup still showing this key at hand start is closed, its key cleared, and the
            // failure callback run with code "624".
            if (Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey == "GC-confirm-ftw")
            {// close popup if a FTW request is rejected through websocket.
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().closePopUp();
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                GamesApi.gamesApi.receiveMessage_callback_failure("624", channel);
            }
            // Blitz satellite tables get the Unregister button passed to setHiddenSButton with
            // true once a hand starts.
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("Unregister", true); 
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, false, false);
        }

        // isReceivedFirstCard stays false through the setup below and is set true only after the
        // next-turn call near the end of this method.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isReceivedFirstCard = false;
        // Set here and cleared by receiveMessage_HoleCards, so it marks the stretch between a hand
        // start and its hole cards.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().checkHandStartFlag = true;
        gamesApiPlay.setFirstHandStartMark(channel, true);
        // Both models are reset after the flags above are set; the dealer and participant fields
        // below are written after the resets so the reset runs first.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().initModel();
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().initModel();

        if(lib_pokerrule.pokerrule.isTournament(channel))
        {
            // In tournaments each new hand sets levelingUp to true.
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().levelingUp = true;
        }
        // A missing dealerSeat is stored as -1.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().dealerSeat = payload.HasField("dealerSeat") ? Format.ToInt(payload["dealerSeat"]) : -1;
        // isParticipant, isOriginParticipant and isgaming all start from the same packet value, or
        // false when absent. receiveMessage_HandResult later clears isParticipant but not
        // isOriginParticipant, so the latter keeps the value from the start of the hand.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant = payload.HasField("isParticipant") ? Format.ToBool(payload["isParticipant"]) : false;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isOriginParticipant = payload.HasField("isParticipant") ? Format.ToBool(payload["isParticipant"]) : false;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isgaming = payload.HasField("isParticipant") ? Format.ToBool(payload["isParticipant"]) : false;
        // Layers are initialized and the table set up before the dealer button is placed, and the
        // button uses the dealerSeat just written.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().initLayer();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().startTableSetting();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setDealer(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().dealerSeat);
        
        CtrUI.ctrUI.setClearHandStrengthText(channel);
        CtrUI.ctrUI.checkItmFinalTable(channel);
        CtrUI.ctrUI.checkSyncBreakFinalTable(channel);
        
        // For a scheduled tournament whose deal was rejected, a new hand reopens discussion: when
        // the local seat was the rejecter it sends false with the button "UnChecked", otherwise
        // true with "Checked". The status then becomes "Discussing" and the rejecter is reset to
        // -1.
        if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled" && 
           Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().accomplishedDealStatus == "Rejected" && Format.ToBool(payload["isParticipant"]))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().initDealMakingAcceptedStatus();
            if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().dealMakingRejectedBy == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setDiscussDealBtnStatus("UnChecked");
                GamesApiTournament.gamesApiTournament.sendMessage_DealMakingDiscussion(channel, false);
            } else {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setDiscussDealBtnStatus("Checked");
                GamesApiTournament.gamesApiTournament.sendMessage_DealMakingDiscussion(channel, true);
            }
            
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().closePopUpIgnoreCallback();
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().accomplishedDealStatus = "Discussing";
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().dealMakingRejectedBy = -1;
        }
        
        // Resets the performed status on the all-in-or-fold pad for a player who was dealt into
        // the hand.
        if(Global.global.isNextPahseAccount() && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isOriginParticipant && lib_pokerrule.pokerrule.isAllinOrFold(channel))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setPerformedStatusFORAOFL(false);
        }
        
        // The round restarts at "NoRound" so that only a later Round packet sets the betting
        // round.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round = "NoRound";

        // Cap games always clear the cap chip; it is shown again only for a seated player (seat
        // above -1) taking part in the hand with a positive cap amount.
        if(lib_pokerrule.pokerrule.isCapGame(channel))
        {
            CtrUI.ctrUI.resetCapChip(channel);
            if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat > -1 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().capAmount > 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant)
            {
                CtrUI.ctrUI.updateCapChip(channel, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().capAmount);
            }
        }
        // The hand number from the packet is passed to the UI's hand-start handler.
        CtrUI.ctrUI.OnHandStart(channel, Format.ToInt(payload["handNumber"]));

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant)
        {
            // For participants at cash or rush tables, book buttons 2 and 7 are passed false
            // through setBButtonDisabled at each hand start.
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setBButtonDisabled(2, false);
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setBButtonDisabled(7, false);
            }
        }

        // The queue is advanced before isReceivedFirstCard is set to true and before the buy-in or
        // rebuy controls are updated below.
        MessageController.messageManager.nextDelayPacketTurn(channel);

        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isReceivedFirstCard = true;

        if (lib_pokerrule.pokerrule.isTournament(channel))
        {
            // The rebuy view is shown only while the current level is at or below the last level
            // that allows rebuys.
            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isRebuyOption && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().level <= Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedLevel)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setViewForRebuyTournament(true);
            }
        }
        else
        {
            // Non-tournament tables refresh the buy-in button using the local player's current
            // play amount.
            CtrUI.ctrUI.showBuyInButton(channel, CtrUI.ctrUI.ReturnMyPlayAmount(channel));
        }
    }

    /// <summary>
    /// Shows the cards of winners and losers before the hand result is processed. After a 1.5
    /// second pause it gathers every seat with shown cards and a player object, stops their timers,
    /// flips their cards, and runs receiveMessage_HandResult once both pending sets are empty.
    /// </summary>
    private IEnumerator run_HandResult_RunCardHand(int channel, JSONObject payload)
    {
        yield return new WaitForSeconds(1.5f);
        
            // reqFlipSeat and reqFlipLooserSeat list the flips to start; reqAniWinnerFlipSeat and
            // reqAniLooserFlipSeat are the pending sets that shrink as flips complete.
            Dictionary<int, JSONObject> reqFlipSeat = new Dictionary<int, JSONObject>();
            Dictionary<int, JSONObject> reqAniWinnerFlipSeat = new Dictionary<int, JSONObject>();
            Dictionary<int, JSONObject> reqAniLooserFlipSeat = new Dictionary<int, JSONObject>();
            Dictionary<int, JSONObject> reqFlipLooserSeat = new Dictionary<int, JSONObject>();

            // Whichever completion empties the last pending set triggers the result. Example:
            // winner seat 2 and loser seat 5; when seat 2 finishes the sets are {} and {5}; when
            // seat 5 finishes both are empty and receiveMessage_HandResult runs once.
            void checkComplete_showDown(int seat)
            {
                reqAniWinnerFlipSeat.Remove(seat);
                if(reqAniWinnerFlipSeat.Count == 0 && reqAniLooserFlipSeat.Count == 0)
                {
                    receiveMessage_HandResult(channel, payload);
                }
            }

            void checkCompleteLooser_showDown(int seat)
            {
                reqAniLooserFlipSeat.Remove(seat);
                if(reqAniWinnerFlipSeat.Count == 0 && reqAniLooserFlipSeat.Count == 0)
                {
                    receiveMessage_HandResult(channel, payload);
                }
            }
            if(payload.HasField("winnerHands"))
            {
                for (var i = 0; i < payload["winnerHands"].Count; i++)
                {
                    var winnerSeat = Format.ToInt(payload["winnerHands"][i]["seat"]);
                    var winnerHoleCards = payload["winnerHands"][i]["holeCards"];
                    // Seats with no shown cards or no player object are left out, so they never
                    // join a pending set.
                    if (winnerHoleCards.Count > 0 && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[winnerSeat] != null)
                    {
                        reqAniWinnerFlipSeat.Add(winnerSeat, winnerHoleCards);
                        reqFlipSeat.Add(winnerSeat, winnerHoleCards);
                        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimerAnimation(winnerSeat);
                    }
                }
            }
            if(payload.HasField("loserHands"))
            {
                for (var i = 0; i < payload["loserHands"].Count; i++)
                {
                    var loserSeat = Format.ToInt(payload["loserHands"][i]["seat"]);
                    var loserHoleCards = payload["loserHands"][i]["holeCards"];
                    if (loserHoleCards.Count > 0 && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[loserSeat] != null)
                    {
                        reqAniLooserFlipSeat.Add(loserSeat, loserHoleCards);
                        reqFlipLooserSeat.Add(loserSeat, loserHoleCards);
                        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimerAnimation(loserSeat);
                    }
                }
            }

            // Flips start only after both pending sets are complete, so an early completion cannot
            // find the sets empty while other seats are still to be added.
            foreach (var index in reqFlipSeat)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[index.Key].GetComponent<PlayerArea>().flipCard(index.Value, checkComplete_showDown);
            }

            foreach (var index in reqFlipLooserSeat)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[index.Key].GetComponent<PlayerArea>().flipCard(index.Value, checkCompleteLooser_showDown);
            }
    }

    // MARK: Hand result
    public void receiveMessage_HandResult_RunCardHand(int channel, JSONObject payload)
    {
        // Without winnerHands or loserHands there is nothing to flip, so the result is processed
        // at once without the coroutine's 1.5 second pause.
        if (!payload.HasField("winnerHands") && !payload.HasField("loserHands"))
        {
            receiveMessage_HandResult(channel, payload);
            return;
        }
        StartCoroutine(run_HandResult_RunCardHand(channel, payload));
    }

    public void receiveMessage_HandResult(int channel, JSONObject payload)
    {
        // The crack-out animation starts and any suspense sound is stopped before winners are
        // shown.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().StartAllinCrackOutAnimation();
        
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn)
        {
            lib_sound.sound.stopSound((int)Global.SND.ALLIN_SUSPENSE);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().allInSuspenseTimestamp = null;
        }
        
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().resultAnimationOn = true;
        
        // Bonus points are not shown at rush tables; the drop sound plays once when there is any
        // entry, then each key is parsed as an integer and passed with its value to
        // alertBeastPoints.
        if(payload.HasField("bonusPoints") && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "rush")
        {
            if (payload["bonusPoints"].Count > 0)
            {
                lib_sound.sound.playSound(channel, (int)Global.SND.DROP_BEAST_POINT);
            }

            for (var i = 0; i < payload["bonusPoints"].Count; i++)
            {
                var bonusKey = int.Parse(payload["bonusPoints"].keys[i]);
                var bonusValue = Format.ToInt(payload["bonusPoints"].list[i]);
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().alertBeastPoints(bonusKey, bonusValue);
            }
        }

        // One entry per seat is built for high and for low winners, with winnings summed over all
        // pots and run-it-more boards.
        ArrayList highwinners = new ArrayList();
        ArrayList lowwinners = new ArrayList();

        // Adds to an existing entry for the seat, storing the sum as a string, and returns false
        // when the seat has none yet so the caller appends a new entry.
        bool updateWinChipForHighWinner(int seat, long _winChip)
        {
            var isUpdated = false;
            for (var k = 0; k < highwinners.Count; k++)
            {
                JSONObject winner_in_highwinners = (JSONObject)highwinners[k]; 
                
                if (Format.ToInt(winner_in_highwinners["seat"]) == seat)
                {
                    var winStack = Format.ToLong(winner_in_highwinners["winChip"]) + _winChip;
                    winner_in_highwinners.SetField("winChip", winStack.ToString());
                    isUpdated = true;
                    break;
                }
            }
            return isUpdated;
        }
        bool updateWinChipForLowWinner(int seat, long _winChip)
        {
            var isUpdated = false;
            for (var k = 0; k < lowwinners.Count; k++)
            {
                JSONObject winner_in_lowwinners = (JSONObject)lowwinners[k]; 
                
                if (Format.ToInt(winner_in_lowwinners["seat"]) == seat)
                {
                    var winStack = Format.ToLong(winner_in_lowwinners["winChip"]) + _winChip;
                    winner_in_lowwinners.SetField("winChip", winStack.ToString());
                    isUpdated = true;
                    break;
                }
            }
            return isUpdated;
        }

        // highWinChip and winChip both count toward the high list, lowWinChip toward the low list,
        // and zero or absent amounts are skipped. Example: seat 3 with highWinChip 500 in pot 0
        // and winChip 200 in pot 1 gives a single high entry for seat 3 whose winChip is "700".
        void winnersPots(JSONObject winners, int potNum)
        {
            for (var j = 0; j < winners.Count; j++)
            {
                JSONObject winner = winners[j]; 
                if (winner.HasField("highWinChip") && Format.ToInt(winner["highWinChip"]) > 0 && !updateWinChipForHighWinner(Format.ToInt(winner["seat"]), Format.ToInt(winner["highWinChip"])))
                {
                    var highwinner = new JSONObject(JSONObject.Type.OBJECT);
                    highwinner.AddField("seat", Format.ToInt(winner["seat"]));
                    highwinner.AddField("playerChip", Format.ToLong(winner["playerChip"]));
                    highwinner.AddField("winChip", Format.ToLong(winner["highWinChip"]));
                    highwinners.Add(highwinner);
                }
                if (winner.HasField("lowWinChip") && Format.ToLong(winner["lowWinChip"]) > 0 && !updateWinChipForLowWinner(Format.ToInt(winner["seat"]), Format.ToLong(winner["lowWinChip"])))
                {
                    var lowwinner = new JSONObject(JSONObject.Type.OBJECT);
                    lowwinner.AddField("seat", Format.ToInt(winner["seat"]));
                    lowwinner.AddField("playerChip", Format.ToLong(winner["playerChip"]));
                    lowwinner.AddField("winChip", Format.ToLong(winner["lowWinChip"]));
                    lowwinners.Add(lowwinner);
                }

                if (winner.HasField("winChip") && Format.ToLong(winner["winChip"]) > 0 && !updateWinChipForHighWinner(Format.ToInt(winner["seat"]), Format.ToLong(winner["winChip"])))
                {
                    var winner_info = new JSONObject(JSONObject.Type.OBJECT);
                    winner_info.AddField("seat", Format.ToInt(winner["seat"]));
                    winner_info.AddField("playerChip", Format.ToLong(winner["playerChip"]));
                    winner_info.AddField("winChip", Format.ToLong(winner["winChip"]));
                    highwinners.Add(winner_info);
                }
            }
        }

        // Only the first entry of winnersInRunItMore is merged, into the same per-seat totals as
        // the main winners of that pot.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().potCount = payload["potResults"].Count;
        for (var i = 0; i < payload["potResults"].Count; i++)
        {
            winnersPots(payload["potResults"][i]["winners"], i);

            if (payload["potResults"][i].HasField("winnersInRunItMore") && payload["potResults"][i]["winnersInRunItMore"].Count > 0)
            {
                winnersPots(payload["potResults"][i]["winnersInRunItMore"][0], i);
            }
        }

        // With no pots there is nothing to animate, so the hand is finished directly instead of
        // starting the win-chip animation.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().potCount > 0)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().unsetEquity();
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().startWinChipAnimation(highwinners, lowwinners, true);
        }
        else
        {
            CtrUI.ctrUI.OnHandFinished(channel);
        }
        
        /*
         * BLITZ SATELLITE
         */
        if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite &&
           Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw)
        {// cancel FTW action.
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
            // A reserved FTW action is cancelled when the local seat's last chips reach the zone
            // prize amount; the button is then updated with the cleared flag.
            if (payload.HasField("lastChips") && payload["lastChips"].HasField(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat.ToString()) && Format.ToLong(payload["lastChips"][Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat.ToString()]) >= Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeChip)
            {
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw = false;
                CtrUI.ctrUI.clickFtwBtn(channel, Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw);
            }
        }
        // The timestamp is read without a HasField check, and the UI's hand-result handler
        // receives it as a string.
        var timestamp = Format.ToString(payload["timestamp"]);
        CtrUI.ctrUI.OnResponseHandResult(channel, timestamp);

        if(payload.HasField("lastChips"))
        {
            // lastChips is replaced only when the packet carries it; otherwise the previous value
            // stays.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lastChips = payload["lastChips"];
        }

        // The statistics log uses the tournament-end-hand code when a random bounty distribution
        // is present, otherwise the plain result code.
        var analysisLogCode = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution != null ? (int)Global.IDA.TOURNAMENT_END_HAND : (int)Global.IDA.RESULT;
        GamesApiDataSet.gamesApiDataSet.sendDataSetsForStatistics(channel,  analysisLogCode);
        
        // Snapshots isgaming into originIsGaming at the end of each hand.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originIsGaming = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isgaming;
        
        // close player notepop-up when HandResult is received   
        if (Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPlayerNote>().playerNotePopUp)
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPlayerNote>().closePlayerNotePopup();
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().showBombPotLogo(true);
        // Whether the local player took part is saved into prevHandIsParticipant before
        // isParticipant and lessThanFullStarted are cleared for the next hand.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevHandIsParticipant = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant = false;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lessThanFullStarted = false;
        
        CtrUIAniCombination.ctrUIAniCombination.clearSplashPotHandAnimation(channel);
    }

    /// <summary>
    /// Updates one seat's avatar; unlike the queued handlers, it makes no next-turn call.
    /// </summary>
    public void receiveMessage_ChangedAvatar(int channel, JSONObject payload)
    {
        CtrUI.ctrUI.SetAvatarWithSeat(channel, Format.ToInt(payload["seat"]), Format.ToString(payload["avatar"]));
    }

    public void receiveMessage_Round(int channel, JSONObject payload)
    {
        if(payload.HasField("currentRound"))
        {
            // The round string here is what the board-card handler, equity animation and checks
            // below compare against.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round = Format.ToString(payload["currentRound"]);

            switch (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round)
            {
                case "FirstBet":
                    // At "FirstBet" a player still waiting for the big blind has the custom
                    // pre-action hidden.
                    if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState == libPBObj.PLAYER_STATE.WAIT_FOR_BIGBLIND)
                    { // waiting for big blind timer is over.
                        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
                    }
                    break;
            }
        }

        var isBlitzFtwStatus = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite;
        // Blitz satellite FTW amounts are refreshed only for a seated player who is not observing,
        // using the current balance.
        if(isBlitzFtwStatus  && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0) 
        { 
            var balance = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);

            CtrUI.ctrUI.setFtwButtonAmount(channel, balance);
        }

        // A non-participant at a cash table who gets no cards gets a 1.5 second pause at
        // "SecondBet" in no-limit, pot-limit or all-in-or-fold Omaha and Hold'em; allInCnt is
        // reset before returning.
        if (!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant && CtrUiSeat.ctrUiSeat.isNotGetCardsCashGame(channel) && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round == "SecondBet")
        {
            if (lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.isOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.is5CardOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                     || lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
            {
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "no"
                    || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "pot"
                    || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "all-in or fold")
                {
                    MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 1.5f);
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().allInCnt = 0;
                    return;
                }
            }
        }

        // In those same game and limit types, an all-in during "SecondBet", "ThirdBet" or
        // "FourthBet" also delays the next packet by 1.5 seconds.
        if (lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.isOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
                    || lib_pokerrule.pokerrule.is5CardOmahaHiLo(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)
               || lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
        {
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "no"
                    || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "pot"
                    || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "all-in or fold")
            {
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round == "SecondBet" 
                        || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round == "ThirdBet" 
                        || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round == "FourthBet")
                {
                    if (Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().checkAllin())
                    {
                        MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 1.5f);
                        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().allInCnt = 0;
                        return;
                    }
                }
            }
        }
        // Every other case advances at once; all three paths reset allInCnt to 0.
        MessageController.messageManager.nextDelayPacketTurn(channel);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().allInCnt = 0;
    }

    /// <summary>
    /// Ends an aborted hand: every uncalled chip is returned, handNumber is set to -1 and the
    /// result and finish handlers run; no next-turn call is made here.
    /// </summary>
    public void receiveMessage_HandAbort(int channel, JSONObject payload)
    {
        foreach (var index in payload["uncalledChips"].list)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().returnChip(index);
        }

        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handNumber = -1;
        CtrUI.ctrUI.OnResponseHandResult(channel, Format.ToString(payload["timestamp"]));
        CtrUI.ctrUI.OnHandFinished(channel);
    }

    /// <summary>
    /// Builds the hand-strength labels from [category, cards] arrays. The high text is the category
    /// name, a newline when that name is not empty, then a space and the winning-cards string. The
    /// low text always uses the "LowCard" category and goes to its own label.
    /// </summary>
    public void pushHandStrength(int channel, JSONObject payload)
    {
        if (payload.HasField("highHandStrength"))
        {
            var handInfoString = inc_serverdefine.PKHAND_STRING(channel, Format.ToString(payload["highHandStrength"][0]));
            if (handInfoString != "")
            {
                handInfoString = handInfoString + "\n";
            }
            var temp = lib_pokerrule.pokerrule.getStringConvertedCardArray(payload["highHandStrength"][1]);
            handInfoString = handInfoString + " " + lib_pokerrule.pokerrule.winningString(temp, Format.ToString(payload["highHandStrength"][0]));
            CtrUI.ctrUI.setHandStrengthText(channel, handInfoString);
        }

        if (payload.HasField("lowHandStrength"))
        {
            var handInfoString = inc_serverdefine.PKHAND_STRING(channel, "LowCard");
            var temp = lib_pokerrule.pokerrule.getStringConvertedCardArray(payload["lowHandStrength"][1]);
            handInfoString = handInfoString + " " + lib_pokerrule.pokerrule.winningString(temp, "LowCard");
            CtrUI.ctrUI.setLowHandStrengthText(channel, handInfoString);
        }
    }

    /// <summary>
    /// Makes no state change and only advances the queue.
    /// </summary>
    public void receiveMessage_LessThanFullStarted(int channel, JSONObject payload)
    { // finalTable only
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    public void receiveMessage_LessThanFullEnd(int channel, JSONObject payload)
    { // finalTable only
        // Passes the waiting message for blitz through two calls in order, (false, true) then
        // (true, false), before advancing.
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, false, true);
        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, true, false);
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Stores equities keyed by their board-card count (0 when the field is missing). They are
    /// shown at once only when isUnfinished is set or the count matches the board now on screen;
    /// otherwise the board-card callback shows them when its cards land.
    /// </summary>
    public void receiveMessage_HandEquities(int channel, JSONObject payload, bool isUnfinished=false)
    {
        var boardCardCount = payload.HasField("boardCardCount") ? Format.ToInt(payload["boardCardCount"]) : 0;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handEquites.Add(boardCardCount, payload["equities"]);
        if (isUnfinished || boardCardCount == Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().cardCount)
        {
            run_HandEquities(channel);
        }
    }

    /// <summary>
    /// Returns the seat's equity before the latest board card, or 0 when none is stored. Counts
    /// up to 3 map to 0 (preflop), so the flop at 3 compares with 0, the turn at 4 with 3 and the
    /// river at 5 with 4.
    /// </summary>
    public float getPrevEquityScore(int channel, int boardCardCount, int seat)
    {
        float prevScore = 0;
        if (boardCardCount > 0)
        {
            // Computes the count of the board state before the latest card.
            int prevCount = boardCardCount <= 3 ? 0 : boardCardCount - 1;
            
            if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handEquites.ContainsKey(prevCount))
            {
                var prevEquities =   Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handEquites[prevCount];
                for (var k = 0; k < prevEquities.Count; k++) 
                {
                    int prevKey = int.Parse(prevEquities.keys[k]);
                    if(prevKey == seat)
                    {
                        prevScore = float.Parse(Common.getRationalToPercentage(Format.ToString(prevEquities[prevKey.ToString()])));
                    }
                }
            }
        }
        return prevScore;
    }

    /// <summary>
    /// Shows equities for the current board and records the leader. Each seat starts "Blue"; the
    /// highest percentage, first seat on a tie, becomes maxKey. If any listed seat's cards are not
    /// open, nothing is shown or stored. The leader's seatsEquites entry stores its percentage and
    /// the gain over the previous board, rounded to two decimals. Example: 45.5 now against 30.25
    /// before gives diffScore 15.25.
    /// </summary>
    public void run_HandEquities(int channel)
    {
        int boardCardCount = Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().cardCount;
        
        // No stored equities for the current board count means nothing to show yet, so it returns
        // early.
        if(!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handEquites.ContainsKey(boardCardCount))
        {
            return;
        }
        
        var equities =  Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handEquites[boardCardCount];
        var maxKey = -1; var maxScore = -1f;
        var nextEquities = new JSONObject();
        bool allOpened = true;
        for (var i = 0; i < equities.Count; i++) 
        {
            var seat = int.Parse(equities.keys[i]);
            // nextEquities starts empty, so this removal matters only when the equities object
            // repeats a seat key; the later value then replaces the earlier one.
            if(nextEquities.HasField(seat.ToString()))
            {
                nextEquities.RemoveField(seat.ToString());
            }
            var seatChip = new JSONObject();
            seatChip.AddField("color", "Blue");
            seatChip.AddField("percentage", float.Parse(Common.getRationalToPercentage(Format.ToString(equities[seat.ToString()]))));
            nextEquities.AddField(seat.ToString(), seatChip);

            if (!Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getOpenCard(seat))
            {
                allOpened = false;
            }
            
            if (Format.ToFloat(nextEquities[seat.ToString()]["percentage"]) > maxScore)
            {
                maxKey = seat; maxScore = Format.ToFloat(nextEquities[seat.ToString()]["percentage"]);
            }
        }
        
        // Returning here leaves both the display and seatsEquites unchanged until all listed
        // seats' cards are open.
        if(!allOpened) return;
        
        if (maxKey >= 0)
        {
            nextEquities[maxKey.ToString()].SetField("color", "Red");

            var maxEquitie = new JSONObject();
            maxEquitie.AddField("seat", maxKey);
            maxEquitie.AddField("percentage", Format.ToFloat(nextEquities[maxKey.ToString()]["percentage"]));
            maxEquitie.AddField("diffScore", Mathf.Round((Format.ToFloat(nextEquities[maxKey.ToString()]["percentage"]) - getPrevEquityScore(channel, boardCardCount, maxKey)) * 100) / 100);
            maxEquitie.AddField("isLead", true);
            maxEquitie.AddField("isJointLead", false);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().seatsEquites[boardCardCount] = maxEquitie;
        }

        // An empty equities object clears the equity display instead.
        if (equities.Count > 0)
        {
            var leadCnt = 0;
            int lastKey = boardCardCount;
            for (var i = 0; i < nextEquities.Count; i++)
            {
                var seat = int.Parse(equities.keys[i]);
                // Every seat tied with the top score turns red. Example: seats 1 and 4 at 45.5 and
                // seat 6 at 9 give two red seats, leadCnt 2, and the stored lead entry becomes a
                // joint lead even though maxKey is seat 1.
                if (maxScore == Format.ToFloat(nextEquities[seat.ToString()]["percentage"])) 
                {
                    nextEquities[seat.ToString()].SetField("color", "Red");
                }
                // Equity labels are not shown in 7-card games or at fixed-limit tables, though the
                // lead entry is still updated.
                if (!lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType) && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType != "fixed")
                {
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setEquity(seat, Format.ToString(nextEquities[seat.ToString()]["percentage"]), Format.ToString(nextEquities[seat.ToString()]["color"]));
                }
                if (Format.ToString(nextEquities[seat.ToString()]["color"]) == "Red")
                {
                    leadCnt = leadCnt + 1;
                }
            }

            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().seatsEquites.ContainsKey(lastKey) &&
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().seatsEquites[lastKey].HasField("isLead") &&
                Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().seatsEquites[lastKey]["isLead"]))
            {
                var tempMaxEquitie = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().seatsEquites[lastKey];
                tempMaxEquitie.SetField("isJointLead", leadCnt > 1 ? true : false);
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().seatsEquites[lastKey] = tempMaxEquitie;
            }
        }
        else {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().unsetEquity();
        }
    }

    /// <summary>
    /// Plays an equity-impact effect when the lead changes on a new board card. It returns when the
    /// all-in experience is off, either seatsEquites entry is missing, boardCardLength is 0, or the
    /// leader is unchanged and was not a joint lead. A non-positive gain shows nothing. Example: at
    /// "ThirdBet" a gain of 40 plays the small effect and 60 the big one; at "SecondBet" 30 plays
    /// nothing.
    /// </summary>
    public void Run_equity_animation(int channel, int boardCardLength)
    {
        try
        {
            var boardCardCount = Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().cardCount;
            // Uses <= 3 here as getPrevEquityScore does, so a flop at 3 maps to 0 in both.
            var prevBoardCardCount = boardCardCount <= 3 ? 0 : boardCardCount - 1;
            
            gameModel g = null;
            if (Kpoker.kpoker.gView[channel] != null)
            {
                g = Kpoker.kpoker.gView[channel].GetComponent<gameModel>();
            }
            
            if(!CtrUiPreference.ctrUiPreference.IsAllInExperience(channel) || (g != null && (!g.seatsEquites.ContainsKey(boardCardCount) || !g.seatsEquites.ContainsKey(prevBoardCardCount))))
            {
                return;
            }
            
            if(boardCardLength == 0 || (g != null &&
                                        Format.ToInt(g.seatsEquites[boardCardCount]["seat"]) ==
                                        Format.ToInt(g.seatsEquites[prevBoardCardCount]["seat"]) &&
                                        !Format.ToBool(g.seatsEquites[prevBoardCardCount]["isJointLead"])))
            {
                return;
            }
            
            var impactType = 0;
            var diffScore = Format.ToFloat(g.seatsEquites[boardCardCount]["diffScore"]);
            
            if(diffScore <= 0) 
            {
                return;
            }
            
            // Thresholds rise by round: "SecondBet" needs 35 for the small effect and has no big
            // one, "ThirdBet" uses 58 and "FourthBet" 91 for the big effect, with every smaller
            // positive gain in those two rounds getting the small effect.
            switch (g.round)
            {
                case "SecondBet":
                    if (diffScore >= 35.00f) 
                    {
                        impactType = 1;
                    } 
                    break;
                    
                case "ThirdBet":	
                    if (diffScore >= 58.00f)
                    {	
                        impactType = 2;	
                    } else
                    {		
                        impactType = 1;		
                    }	
                    break;
                
                case "FourthBet":
                    if (diffScore >= 91.00f)
                    {
                        impactType = 2;
                    } 
                    else
                    {
                        impactType = 1;
                    }
                    break;
            }
            
            switch (impactType) 
            {
                case 1: 	
                    lib_sound.sound.playSound(channel, (int)Global.SND.EQUITY_IMPACT); 
                    // The animation receives boardCardLength minus one; both effects play the same
                    // impact sound.
                    CtrUIAniCombination.ctrUIAniCombination.startSmallImpactAnimation(channel, boardCardLength -1);
                    break;
                case 2: 	
                    lib_sound.sound.playSound(channel, (int)Global.SND.EQUITY_IMPACT); 
                    CtrUIAniCombination.ctrUIAniCombination.startBigImpactAnimation(channel, boardCardLength -1);
                    break;
            }
        }
        catch(Exception e) { }
    }

    /// <summary>
    /// Records winning seats from a whole hand-result packet, reading its payload field. Main
    /// winners go into the model's winner list only with a positive highWinChip; every seat in the
    /// first run-it-more winners entry goes into runItMoreWinner whatever it won. Both lists are
    /// filled from the last winner to the first.
    /// </summary>
    public void beforeQueueMessage_HandResult(int channel, JSONObject packet)
    {
        void winnersForRunItMoreHand(JSONObject winners, bool isRunItMore){
            for (var j = winners.Count - 1; j >= 0; j--)
            {
                if(isRunItMore)
                {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().runItMoreWinner.Add(Format.ToInt(winners[j]["seat"]));
                }
                if (winners[j].HasField("highWinChip") && Format.ToLong(winners[j]["highWinChip"]) > 0 && !isRunItMore)
                {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().winner.Add(Format.ToInt(winners[j]["seat"]));
                }
            }
        }

        // A packet without a payload or without potResults leaves both winner lists untouched.
        if(!packet.HasField("payload") || !packet["payload"].HasField("potResults"))
        {
            return;
        }
        
        for (var i = 0; i < packet["payload"]["potResults"].Count; i++)
        {
            if(packet["payload"]["potResults"][i].HasField("winners"))
            {
                winnersForRunItMoreHand(packet["payload"]["potResults"][i]["winners"], false);
            }
            
            if (packet["payload"]["potResults"][i].HasField("winnersInRunItMore") && packet["payload"]["potResults"][i]["winnersInRunItMore"].Count > 0)
            {
                winnersForRunItMoreHand(packet["payload"]["potResults"][i]["winnersInRunItMore"][0], true);
            }
        }
    }

    /// <summary>
    /// Copies the four cash counters into cashStatistics, overwriting old values; totalBuyin is
    /// updated only when the packet carries it, and no next-turn call is made.
    /// </summary>
    public void receiveMessage_CashStatistic(int channel, JSONObject payload)
    {
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().cashStatistics["handPlayCount"] = Format.ToLong(payload["handPlayCount"]);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().cashStatistics["potsWonCount"] = Format.ToLong(payload["potsWonCount"]);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().cashStatistics["winNloss"] = Format.ToLong(payload["winNloss"]);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().cashStatistics["sawFlopCount"] = Format.ToLong(payload["sawFlopCount"]);
        if (payload.HasField("totalBuyin"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().cashStatistics["totalBuyin"] = Format.ToLong(payload["totalBuyin"]);
        }
    }
    
    /// <summary>
    /// Shows the bomb-pot promotion alert with the hour, count per hour and multiplier read from
    /// the packet, without touching the table model.
    /// </summary>
    public void receiveMessage_BombPotPromotionStart(int channel, JSONObject payload)
    {
        int hour = Format.ToInt(payload["promotionHour"]);
        int countPerHour = Format.ToInt(payload["countPerHour"]);
        int multiplier = Format.ToInt(payload["multiplier"]);
        CommonUiSystemWidePopup.systemWidePopup.showBombPotPromotionAlert(channel, hour, countPerHour, multiplier);
    }
}
