/*
 * Applies server table messages to one game channel: a full table snapshot, turn changes, seat
 * changes, emptied seats, dealer moves, reserved-seat kick-out warnings and recovery notices, and
 * it also sends a sit-out request. Each handler finds the channel's view in kpoker.gView and
 * writes into its gameModel and tournamentModel components. It then drives PlayView,
 * padViewController, BoardCardLayer and the popup widgets from those values, so model fields are
 * set before the view calls that read them. receiveMessage_TableState resets per-hand state, hands
 * the seat, pot, card and action rebuild to setTableState, and then applies the feature, state and
 * level blocks. Most handlers finish by calling
 * MessageController.messageManager.nextDelayPacketTurn so the next queued packet for that channel
 * runs; on rush tables the snapshot defers that call into seat-animation callbacks.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Kpoker;

/// <summary>
/// Singleton MonoBehaviour reached through the static gamesApiCo field, which Awake fills. Other
/// code calls these handlers through that field rather than holding a reference, so the field stays
/// null until the component's Awake has run.
/// </summary>
public class GamesApiCo : MonoBehaviour
{
    //static
    public static GamesApiCo gamesApiCo = null;

    /// <summary>
    /// Publishes this instance as GamesApiCo.gamesApiCo; if more than one instance wakes, the last
    /// one to run Awake is the one callers reach.
    /// </summary>
    void Awake()
    {
        gamesApiCo = this;
    }

    /// <summary>
    /// Handles a full table-state snapshot for the view at kpoker.gView[channel], while
    /// connectChannel is used only for enterRegisteredGames. The order matters: per-hand flags are
    /// reset and top-level fields copied into gameModel first, then setTableState rebuilds seats,
    /// pots and cards, and only after that are tournament features, state timers, level data and
    /// rush-specific buttons applied, because those later steps read mySeat, sitState and seat
    /// counts that setTableState fills.
    /// </summary>
    public void receiveMessage_TableState(int channel, JSONObject payload, int connectChannel)
    {
        // Clears the run-it-twice flag and the pot total before the rebuild; totalPot is only
        // recomputed in setTableState when play.pots is present, so a snapshot without pots leaves
        // it at 0.
        kpoker.gView[channel].GetComponent<gameModel>().isRunItTwiceHand = false;
        kpoker.gView[channel].GetComponent<gameModel>().totalPot = 0;
        // gameNumber is read without a HasField check, unlike most fields here.
        kpoker.gView[channel].GetComponent<gameModel>().gameNumber = Format.ToInt(payload["gameNumber"]);
        if (payload.HasField("tableNumber"))
            kpoker.gView[channel].GetComponent<gameModel>().tableNumber = Format.ToInt(payload["tableNumber"]);
        // isParticipant starts from the server's isParticipant flag and may be raised by
        // wasParticipantInCurrentHand below, while isOriginParticipant keeps the raw flag.
        // Example: isParticipant false and wasParticipantInCurrentHand true gives isParticipant
        // true and isOriginParticipant false.
        kpoker.gView[channel].GetComponent<gameModel>().isParticipant = payload.HasField("isParticipant") ? Format.ToBool(payload["isParticipant"]) : false;
        kpoker.gView[channel].GetComponent<gameModel>().isOriginParticipant = payload.HasField("isParticipant") ? Format.ToBool(payload["isParticipant"]) : false;
        if (payload.HasField("wasParticipantInCurrentHand") && Format.ToBool(payload["wasParticipantInCurrentHand"]))
            kpoker.gView[channel].GetComponent<gameModel>().isParticipant = true;

        // AOFL
        if (Global.global.isNextPahseAccount() &&
            kpoker.gView[channel].GetComponent<gameModel>().isOriginParticipant &&
            lib_pokerrule.pokerrule.isAllinOrFold(channel)) {
                // Uses isOriginParticipant, so a player who counts as a participant only through
                // wasParticipantInCurrentHand does not get the pre-action buttons; the gate also
                // needs isNextPahseAccount and an all-in-or-fold table.
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startUpAOFLButtons(AOFLButton.ACTION_MODE.PRE_ACTION);
            }

        if (payload.HasField("entryNumber"))
            kpoker.gView[channel].GetComponent<gameModel>().entryNumber = Format.ToInt(payload["entryNumber"]);
        if (payload.HasField("handNumber"))
        {
            // On rush tables handNumber is only taken while the player participates; for a rush
            // observer the previous hand number stays in the model.
            if (kpoker.gView[channel].GetComponent<gameModel>().category != "rush" ||
                (kpoker.gView[channel].GetComponent<gameModel>().category == "rush" && kpoker.gView[channel].GetComponent<gameModel>().isParticipant))
                   kpoker.gView[channel].GetComponent<gameModel>().handNumber = Format.ToInt(payload["handNumber"]);
        }
        // Only non-rush tables set mySeat here (missing field gives -1). Rush tables get mySeat
        // when setTableState runs, which in the animated path happens only after
        // moveOutSeatsForRush completes, so until then the old seat stays in the model.
        if (kpoker.gView[channel].GetComponent<gameModel>().category != "rush")
            kpoker.gView[channel].GetComponent<gameModel>().mySeat = payload.HasField("mySeat") ? Format.ToInt(payload["mySeat"]) : -1;
        if (payload.HasField("play"))
        {
            // Missing elapsedTimeOnTurn defaults to 0 and missing dealerSeat to -1; round is read
            // without a check, so a play object is expected to carry it.
            kpoker.gView[channel].GetComponent<gameModel>().elapsedTimeOnTurn = payload["play"].HasField("elapsedTimeOnTurn") ? Format.ToInt(payload["play"]["elapsedTimeOnTurn"]) : 0;
            kpoker.gView[channel].GetComponent<gameModel>().dealerSeat = payload["play"].HasField("dealerSeat") ? Format.ToInt(payload["play"]["dealerSeat"]) : -1;
            kpoker.gView[channel].GetComponent<gameModel>().round = Format.ToString(payload["play"]["round"]);
        }
        // Bounty winner/loser lists and equity collections from the previous hand are cleared so
        // they are not shown again; setTableState can refill equities through
        // receiveMessage_HandEquities.
        kpoker.gView[channel].GetComponent<tournamentModel>().bountyLoser.Clear();
        kpoker.gView[channel].GetComponent<tournamentModel>().bountyWinner.Clear();
        kpoker.gView[channel].GetComponent<gameModel>().handEquites.Clear();
        kpoker.gView[channel].GetComponent<gameModel>().seatsEquites.Clear();

        // Defaults to false when absent; features.dealMaking.accomplished further down overwrites
        // it when present.
        kpoker.gView[channel].GetComponent<tournamentModel>().isDealMakingAccomplished = payload.HasField("isDealMakingAccomplished") ? Format.ToBool(payload["isDealMakingAccomplished"]) : false;
        // capMultiple defaults to 0; the cash level block multiplies it by the big blind to get
        // capAmount, and a value of 0 skips that step.
        kpoker.gView[channel].GetComponent<gameModel>().capMultiple = payload.HasField("features") && payload["features"].HasField("capMultiple") ? Format.ToInt(payload["features"]["capMultiple"]) : 0;

        // Time bank model is re-initialised for every snapshot before the seats are rebuilt.
        CtrUI.ctrUI.InitTimeBankModel(channel);

        // Rush tables animate seat changes, so the rebuild and the queue advance go through one of
        // three paths chosen by the sitter count in the payload and the number of players
        // currently drawn.
        if (kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            if (payload.HasField("features") && payload["features"].HasField("lessThanFullStarted"))
            {
                // lessThanFullStarted is kept only for rush tables and defaults to false; the rush
                // non-participant block below will not show the NewHand button while it is true.
                kpoker.gView[channel].GetComponent<gameModel>().lessThanFullStarted = Format.ToBool(payload["features"]["lessThanFullStarted"]);
            }
            else
            {
                kpoker.gView[channel].GetComponent<gameModel>().lessThanFullStarted = false;
            }

            // seatsPlayerCnt is the count shown before this snapshot is applied, which picks the
            // path below.
            int seatsPlayerCnt = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount();
            // The new seat is taken from the payload directly because gameModel.mySeat still holds
            // the old rush seat at this point.
            int newMySeat = payload.HasField("mySeat") ? Format.ToInt(payload["mySeat"]) : -1;

            // Case: the payload has exactly one sitter and exactly one player is drawn. All seats
            // are force-cleared, the table is rebuilt immediately, and the seats are animated in,
            // with the queue advanced from the animation callback.
            if (payload["sitters"].Count == 1 && seatsPlayerCnt == 1)
            {
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearSeatForceAll();
                seatsPlayerCnt = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount();
                setTableState(channel, payload);
                seatsPlayerCnt = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount();
                // The callback passed here is what advances the packet queue, so packets that
                // follow this snapshot wait until the move-in animation has finished.
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().moveInSeatsForRush(newMySeat, () =>
                {
                    seatsPlayerCnt = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount();
                    MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 0.4f);
                });
            }
            else if (seatsPlayerCnt > 1)
            {
                // Case: more than one player is drawn. A seat sound plays, the old seats animate
                // out, and only in that callback is the new state applied and animated in;
                // setTableState therefore runs later than the code after this if/else.
                lib_sound.sound.playSound(channel, inc_mode.SOUND_BLITZ_SEAT);

                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().moveOutSeatsForRush(newMySeat, () =>
                {
                    setTableState(channel, payload);
                    // Whether the snapshot carries hole cards is passed to moveInSeatsForRush.
                    bool bHoleCards = payload.HasField("play") && payload["play"].HasField("holeCards");
                    // moveInSeatsForRush returns a count; the seat sound plays again only when it
                    // is above 0.
                    if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().moveInSeatsForRush(newMySeat, () =>
                    {
                        MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 0.4f);
                    }, bHoleCards) > 0)
                    {
                        lib_sound.sound.playSound(channel, inc_mode.SOUND_BLITZ_SEAT);
                    }
                });
            }
            else
            {
                // Case: zero or one player drawn and not the single-sitter case above. The table
                // is rebuilt at once and the seats are animated in without a move-out.
                setTableState(channel, payload);
                bool bHoleCards = payload.HasField("play") && payload["play"].HasField("holeCards");
                if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().moveInSeatsForRush(newMySeat, () =>
                {
                    MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 0.4f);
                }, bHoleCards) > 0)
                {
                    lib_sound.sound.playSound(channel, inc_mode.SOUND_BLITZ_SEAT);
                }
            }
        }
        else
        {
            // Non-rush tables rebuild synchronously and let the next queued packet through once
            // the wait set by nextDelayPacketTurnWithWaiting (0.4f) has passed.
            setTableState(channel, payload);
            MessageController.messageManager.nextDelayPacketTurnWithWaiting(channel, 0.4f);
        }

        // Runs on every snapshot, with the connection channel rather than the view channel.
        GamesApiConnect.gamesApiConnect.enterRegisteredGames(connectChannel);

        // isFinalTableFromTableState mirrors the raw features.finalTable flag. finalTable is only
        // ever set to true here, and only when the flag is on, the game is a tournament with a
        // non-zero buy-in, and the user preference general.game-options.use-final-table is true;
        // nothing in this method sets it back to false.
        kpoker.gView[channel].GetComponent<tournamentModel>().isFinalTableFromTableState = payload.HasField("features") && payload["features"].HasField("finalTable") ? Format.ToBool(payload["features"]["finalTable"]) : false;
        if ((payload.HasField("features") && payload["features"].HasField("finalTable") && Format.ToBool(payload["features"]["finalTable"]) &&
                lib_pokerrule.pokerrule.isTournament(channel) &&
                kpoker.gView[channel].GetComponent<tournamentModel>().buyIn != 0 &&
                Global.global.preference != null && Global.global.preference.HasField("general") &&
                Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("use-final-table") &&
                Format.ToBool(Global.global.preference["general"]["game-options"]["use-final-table"])))
            kpoker.gView[channel].GetComponent<tournamentModel>().finalTable = true;

        // Separate normal final table from embedded final table.
        if (payload.HasField("features") && payload["features"].HasField("finalTable") && Format.ToBool(payload["features"]["finalTable"])) {
            // isFinalTableOrigin follows the server flag alone, without the preference and buy-in
            // checks used for finalTable, and PKO tables refresh their bounty boxes against the
            // new seating.
            kpoker.gView[channel].GetComponent<tournamentModel>().isFinalTableOrigin = true;

            if (kpoker.gView[channel].GetComponent<tournamentModel>().isPKO) {
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().updatePkoBoxWithPlayer();
            }
        }

        // Update 'Deal Making' state with info from table state.
        if (payload.HasField("features") && payload["features"].HasField("dealMaking")) {
            // accomplished is read without a check, so a dealMaking feature is expected to carry
            // it; the whole dealMaking object is then replayed through the tournament deal-making
            // handler with false as its last argument.
            kpoker.gView[channel].GetComponent<tournamentModel>().isDealMakingAccomplished = Format.ToBool(payload["features"]["dealMaking"]["accomplished"]);
            GamesApiTournament.gamesApiTournament.receiveMessage_DealMakingState(channel, payload["features"]["dealMaking"], false);
        }
        
        // A break-omission vote in progress is replayed through the sync-break controller.
        if (payload.HasField("features") && payload["features"].HasField("breakOmissionVoteState")) {
            GamesApiSyncBreak.ctrl.receiveMessage_BreakOmissionVoteState(channel, payload["features"]["breakOmissionVoteState"]);
        }
        
        // Only the literal "Inf" value triggers the suspend handler, which receives an empty
        // payload.
        if (payload.HasField("states") && payload["states"].HasField("ManagementSuspendWaiting") && Format.ToString(payload["states"]["ManagementSuspendWaiting"]) == "Inf") {
            GamesApiTournament.gamesApiTournament.receiveMessage_ManagementSuspendGame(channel, new JSONObject(), true);
        }

        // Scheduled and sit-and-go tables request fresh rank and prize lists after every snapshot.
        if (kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled" ||
            kpoker.gView[channel].GetComponent<gameModel>().category == "sit-and-go")
        {
            GamesApiDataSet.gamesApiDataSet.sendMessage_Ranks(channel, false);
            GamesApiDataSet.gamesApiDataSet.sendMessage_Prizes(channel, false);
        }

        // For cash and rush tables the wait list is set unless the channel is marked isObserved.
        if (kpoker.gView[channel].GetComponent<gameModel>().category == "cash" ||
            kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            if (!kpoker.gView[channel].GetComponent<gameModel>().isObserved)
               GamesApiDataSet.gamesApiDataSet.setScheduleWaitList(channel, true);
        }

        // Table status and win-pot animations are refreshed after the rebuild so they reflect the
        // new model values.
        kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setStatus();

        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().resetAllWinPotAnimation();
    }

    /// <summary>
    /// Rebuilds the table view from the snapshot: seat numbers, blitz-satellite buttons, every
    /// sitter's seat state, hole and board cards, pots, bets, latest actions, dealer button,
    /// tournament state timers, level and blind values, and rush and blitz-satellite extras. It
    /// relies on receiveMessage_TableState having already reset totalPot, the equity lists and
    /// round, and it may run inside a rush animation callback after that method has returned.
    /// </summary>
    void setTableState(int channel, JSONObject payload)
    {
        int nOldTableNumber, nTableNumber;
        // The previous table number is read before being replaced, so the table-balance alert
        // after the sitter loop can compare old and new.
        nOldTableNumber = kpoker.gView[channel].GetComponent<gameModel>().oldTableNumber;

        // tableNumber is read without a HasField check, although receiveMessage_TableState checks
        // it.
        nTableNumber = Format.ToInt(payload["tableNumber"]);
        kpoker.gView[channel].GetComponent<gameModel>().oldTableNumber = nTableNumber;


        // mySeat is set here for every category, and the sitter loop below compares each seat
        // against it.
        kpoker.gView[channel].GetComponent<gameModel>().mySeat = payload.HasField("mySeat") ? Format.ToInt(payload["mySeat"]) : -1;
        // Layers are re-initialised and the hand-strength text cleared before any new strength is
        // pushed from play.
        kpoker.gView[channel].GetComponent<GameView>().initLayer();
        CtrUI.ctrUI.setClearHandStrengthText(channel);
        if (payload.HasField("play"))
            GamesApiPlay.gamesApiPlay.pushHandStrength(channel, payload["play"]);

        // maxSeat is only taken when it is still negative, so the first snapshot that carries
        // maxSeatCount fixes the seat layout and later snapshots do not resize it.
        if (kpoker.gView[channel].GetComponent<gameModel>().maxSeat < 0 && payload.HasField("maxSeatCount"))
        {
            kpoker.gView[channel].GetComponent<gameModel>().maxSeat = Format.ToInt(payload["maxSeatCount"]);
            CtrUI.ctrUI.OnSetPlayerView(channel);
        }

        // All seats are cleared before the sitters loop so players absent from this snapshot
        // disappear.
        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearSeatAll();

        // The hand number is pushed to the UI with true as the final argument, unlike the plain
        // model write in receiveMessage_TableState.
        if (payload.HasField("handNumber"))
            CtrUI.ctrUI.OnUpdateHandNumber(channel, Format.ToInt(payload["handNumber"]), true);

        kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setBButton();

        //blitz satellite does not have unreg after table state init, it has have unreg field -> Unregister button
        if (kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            if (payload.HasField("features") && payload["features"].HasField("unregistrationAllowed"))
            {
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("Unregister", -1);
            }
            else
            {
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("Unregister", true);
            }
        }

        if (payload.HasField("sitters"))
        {
            // Each sitter entry is normalised and then drawn; the entry is modified in place, so
            // the payload object later carries the added fields.
            foreach (JSONObject seatdata in payload["sitters"].list)
            {
                int seat = Format.ToInt(seatdata["seat"]);

                // playItSafeChips defaults to 0 and is only used when this seat shows the
                // PlayItSafe action.
                long playItSafeChips = seatdata.HasField("playItSafeChips") ? Format.ToLong(seatdata["playItSafeChips"]) : 0;
                // A bounty target without a bounty amount gets bounty 0, and targetBounty is
                // always written with the bountyTarget value. Example: bountyTarget true and no
                // bounty gives bounty 0 and targetBounty true; no bountyTarget gives targetBounty
                // false.
                bool bounty = seatdata.HasField("bountyTarget") && Format.ToBool(seatdata["bountyTarget"]);
                if (bounty && !seatdata.HasField("bounty"))
                    seatdata.SetField("bounty", 0);
                seatdata.SetField("targetBounty", bounty);

                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayersSeatState(seatdata);

                // When play carries checkPlayItSafe, seats with a playItSafe field show the
                // PlayItSafe action with their chips, while any seat without it triggers
                // unsetPlayItSafeAction.
                if (payload.HasField("play") && payload["play"].HasField("checkPlayItSafe") && seatdata.HasField("playItSafe")) {
                    kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayerAction(seat, "PlayItSafe", playItSafeChips, 0L, false);
                }
                else if (payload.HasField("play") && payload["play"].HasField("checkPlayItSafe") && !seatdata.HasField("playItSafe")) {
                    kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().unsetPlayItSafeAction();
                }

                // For the local seat when sitIn is false: participants get sitState 4 (and cash or
                // rush tables also call setBButtonDisabled with false for the TOPF and TOPQ book
                // buttons), non-participants get sitState 2, and the sitting-out UI is applied.
                // When the local seat is sitting in, sitState is 1.
                if (kpoker.gView[channel].GetComponent<gameModel>().mySeat == seat && !Format.ToBool(seatdata["sitIn"]))
                {   
                    if (kpoker.gView[channel].GetComponent<gameModel>().isParticipant)
                    {
                        kpoker.gView[channel].GetComponent<gameModel>().sitState = 4; //true
                        if (kpoker.gView[channel].GetComponent<gameModel>().category == "cash" || 
                            kpoker.gView[channel].GetComponent<gameModel>().category == "rush") {
                            //topup
                            kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setBButtonDisabled((int)BookView.NAME.TOPF, false);
                            kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setBButtonDisabled((int)BookView.NAME.TOPQ, false);
                        }
                    }
                    else
                    {
                       kpoker.gView[channel].GetComponent<gameModel>().sitState = 2;
                    }

                    // The sit-out time bank countdown is shown only for the local seat here.
                    if (seatdata.HasField("sitOutTimeBank"))
                        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().RunTimerAnimationForSitOutTimeBank(
                            seat,
                            Format.ToInt(seatdata["sitOutTimeBank"])
                        );

                    CtrUI.ctrUI.OnUserSittingOut(channel);
                }
                else if (kpoker.gView[channel].GetComponent<gameModel>().mySeat == seat)
                {
                    kpoker.gView[channel].GetComponent<gameModel>().sitState = 1;
                }

                //adding modified values
                if (kpoker.gView[channel].GetComponent<gameModel>().mySeat == seat && seatdata.HasField("capChip"))
                {
                    // capChip is taken only from the local seat's entry and pushed to the UI
                    // straight away.
                    kpoker.gView[channel].GetComponent<gameModel>().capChip = Format.ToLong(seatdata["capChip"]);
                    CtrUI.ctrUI.updateCapChip(channel, kpoker.gView[channel].GetComponent<gameModel>().capChip);
                }
            }

            // Shows the table-balance alert (5 as its last argument, kept until the wait time)
            // when a seated tournament player, not on a jackpot table, arrives from a different,
            // positive table number. Example: old 3 and new 7 shows it; old 0, as before any
            // earlier snapshot on that table, does not.
            if ((nOldTableNumber > 0 &&
                    nOldTableNumber != nTableNumber && 
                    kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0 && 
                    lib_pokerrule.pokerrule.isTournament(channel)) && !kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot) {
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, Format.ToString(Global.global.langCommonMessage["GT-tablebalance"]), 5);
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().setKeepMsgUntilTimeWait();
            }
        }

        

        // Seat positions are laid out after all sitters are set and before cards and bets are
        // placed on them.
        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayersPosition(true);

        if (payload.HasField("play"))
        {
            JSONObject play = payload["play"];

            if (play.HasField("handEquities"))
            {
                // Equities are wrapped as {"equities": ...} so the regular hand-equities handler
                // can be reused, with true as its last argument.
                JSONObject t = new JSONObject();
                t.AddField("equities", play["handEquities"]);
                GamesApiPlay.gamesApiPlay.receiveMessage_HandEquities(channel, t, true);
            }

            // gameType is the first hand indicator in lower case; the hole-card sorting check
            // further down reads it.
            if (play.HasField("handIndicator") && play["handIndicator"].Count > 0)
                kpoker.gView[channel].GetComponent<gameModel>().gameType = Format.ToString(play["handIndicator"][0]).ToLower();

            if (play.HasField("turnSeat"))
            {
                // currentSeat takes the first entry of turnSeat.seats.
                kpoker.gView[channel].GetComponent<gameModel>().currentSeat = Format.ToInt(play["turnSeat"]["seats"][0]);
                if (play["turnSeat"].HasField("status"))
                    kpoker.gView[channel].GetComponent<gameModel>().turnSeatStatus = Format.ToString(play["turnSeat"]["status"]);
                // Remaining turn time is timeout minus elapsed when elapsed does not exceed
                // timeout, otherwise the full timeout. Examples: timeout 20 and elapsed 5 gives
                // 15; timeout 20 and elapsed 25 gives 20; no elapsedTimeOnTurn gives 20.
                int remainTime = play.HasField("elapsedTimeOnTurn") ? (Format.ToInt(play["turnSeat"]["timeout"]) >= Format.ToInt(play["elapsedTimeOnTurn"]) ? Format.ToInt(play["turnSeat"]["timeout"]) - Format.ToInt(play["elapsedTimeOnTurn"])
                        : Format.ToInt(play["turnSeat"]["timeout"])) : Format.ToInt(play["turnSeat"]["timeout"]);
                if (remainTime == 0)
                {
                    // A result of 0 (elapsed equal to timeout) becomes 1 so the timer animation
                    // still runs.
                    remainTime = 1;
                }
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().runTimerAnimation(kpoker.gView[channel].GetComponent<gameModel>().currentSeat, remainTime, false);
            }

            // deadPot is summed again from play.deadChips below; deadChipsArr keeps the per-index
            // dead amounts for the bet-chip step, and stays empty when there are no pots.
            kpoker.gView[channel].GetComponent<gameModel>().deadPot = 0;
            System.Collections.ArrayList deadChipsArr = new System.Collections.ArrayList();
            if (play.HasField("pots"))
            {
                // Each pot's net amount is the pot minus the rake at the same index, with 0 used
                // when there is no rake at that index. Example: pots [1000, 400] and potRakes [50]
                // give netPots [950, 400], totalPot 1350 and potRakes 50.
                long nTotalPot = 0;
                List<long> pots = new List<long>();
                List<long> potRakes = new List<long>();
                List<long> netPots = new List<long>();
                foreach (JSONObject pot in play["pots"].list)
                {
                    pots.Add(Format.ToLong(pot));
                }
                if (play.HasField("potRakes"))
                {
                    foreach (JSONObject potRake in play["potRakes"].list)
                    {
                        potRakes.Add(Format.ToLong(potRake));
                    }
                }
                if (play.HasField("potsInRunItMore") && payload.HasField("pots")
                    && payload["potsInRunItMore"].Count > 0 && pots.Count > 0)
                {
                    // A run-it-more pot amount, when applied, is added to the first pot only; the
                    // next block does the same for the first rake.
                    pots[0] += Format.ToLong(payload["potsInRunItMore"][0]);
                }
                if (payload.HasField("potRakesInRunItMore") && payload.HasField("potRakes")
                    && payload["potRakesInRunItMore"].Count > 0 && potRakes.Count > 0)
                {
                    potRakes[0] += Format.ToLong(payload["potRakesInRunItMore"][0]);
                }
                if (play.HasField("deadChips"))
                {
                    foreach (JSONObject deadChip in play["deadChips"].list)
                    {
                        // Dead chips are stored as long values in an ArrayList and are cast back
                        // to long when read in the betChips loop.
                        deadChipsArr.Add(Format.ToLong(deadChip));
                    }
                }
                for (int idx = 0; idx < pots.Count; idx++)
                {
                    netPots.Add(pots[idx] - (potRakes.Count > idx ? potRakes[idx] : 0));
                    nTotalPot = netPots[idx] + nTotalPot; // 토탈 포트
                }
                kpoker.gView[channel].GetComponent<gameModel>().potRakes = 0;
                for (int idx = 0; idx < potRakes.Count; idx++)
                {
                    kpoker.gView[channel].GetComponent<gameModel>().potRakes += potRakes[idx];
                }
                // This total covers only collected pots; it is shown first and then replaced by
                // the larger total that also counts dead chips and live bets.
                kpoker.gView[channel].GetComponent<gameModel>().totalPot = nTotalPot;
                kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setTotalPot(kpoker.gView[channel].GetComponent<gameModel>().totalPot);
                // Side pots are displayed from the net values, so each shown pot excludes its
                // rake.
                kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setSidePot(netPots);
            }

            if (play.HasField("boardCards"))
            {
                if (play.HasField("boardCardsInRunItMore"))
                {
                    // With run-it-more board cards both boards are passed along with an empty
                    // callback; otherwise the second board is null.
                    kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setCardArry(payload["play"]["boardCards"], payload["play"]["boardCardsInRunItMore"], true, (boardCardCount) => { });
                }
                else
                {
                    kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setCardArry(payload["play"]["boardCards"], null, true);

                }
            }
            if (play.HasField("holeCards"))
            {
                //sort
                if (Global.global.preference != null && Global.global.preference.HasField("general")
                        && Global.global.preference["general"].HasField("game-options")
                        && Global.global.preference["general"]["game-options"].HasField("hole-card-sorting")
                        && Format.ToBool(Global.global.preference["general"]["game-options"]["hole-card-sorting"]))
                {
                    // Hole cards are sorted only when the hole-card-sorting preference is true and
                    // gameType is a Hold'em or Omaha variant; entries with fewer than two fields
                    // are left unsorted, and the local seat is flagged to the sorter.
                    if ((lib_pokerrule.pokerrule.isOmaha(kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.isOmahaHiLo(kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.is5CardOmaha(kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.is5CardOmahaHiLo(kpoker.gView[channel].GetComponent<gameModel>().gameType)
                        || lib_pokerrule.pokerrule.isHoldem(kpoker.gView[channel].GetComponent<gameModel>().gameType))
                    )
                    {
                        foreach (JSONObject hole in play["holeCards"].list)
                        {
                            if (hole.Count >= 2)
                            {
                                bool bMySeat = kpoker.gView[channel].GetComponent<gameModel>().mySeat == Format.ToInt(hole["seat"]);
                                hole.SetField("cards", lib_pokerrule.pokerrule.sortingHoleCards(channel, hole["cards"], bMySeat));
                            }
                        }
                    }
                }

                // Cards are dealt to a seat only when the entry names one, and this runs after any
                // sorting so the sorted order is what gets drawn.
                foreach (JSONObject hole in play["holeCards"].list)
                {
                    if (hole.HasField("seat"))
                    {
                        int seat = Format.ToInt(hole["seat"]);
                        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().GetCard(seat, hole["cards"], null, true);
                    }
                }
            }
            if (play.HasField("deadChips"))
            {
                for (int i = 0; i < play["deadChips"].Count; i++)
                {
                    // deadPot is the sum of all dead chips and is shown on the main pot view.
                    kpoker.gView[channel].GetComponent<gameModel>().deadPot += Format.ToInt(play["deadChips"][i]);
                }
                kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().showMainPotView(true, kpoker.gView[channel].GetComponent<gameModel>().deadPot);
            }
            if (play.HasField("betChips"))
            {
                // betChips is positional: index j is passed to betChip as the seat. A positive
                // dead amount at the same index is removed from that bet. Example: bet 300 with
                // dead 100 shows 200; bet 300 with dead 0 shows 300.
                int j = 0;
                foreach (JSONObject chip in play["betChips"].list)
                {
                    long cash = Format.ToLong(chip);
                    if (deadChipsArr.Count > j && (long)deadChipsArr[j] > 0)
                        cash -= (long)deadChipsArr[j];
                    kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().betChip(j, "", cash, true);
                    j++;
                }
            }

            //total player + dead chip 토탈 포트 표시

            {
                long pot = 0; //총베팅 수초기화
                // Displayed total is collected pots plus dead chips plus all live player bets.
                // Example: totalPot 1350, deadPot 100 and bets of 600 give 2050, which replaces
                // the 1350 shown earlier.
                pot = kpoker.gView[channel].GetComponent<gameModel>().totalPot +
                       kpoker.gView[channel].GetComponent<gameModel>().deadPot +
                       kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getAllPlayerBet(); //팟합계 + 데드빳 합계 + 플레이어 베팅 합 함
                kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setTotalPot(pot); // 토탈포트에 데이터 세팅
            }

            if (play.HasField("latestActions")) {
                // Keys of latestActions are seat numbers as strings; int.Parse throws on a key
                // that is not numeric.
                foreach (KeyValuePair<string, string> action in play["latestActions"].ToDictionary()) {
                    kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setLatestAction(int.Parse(action.Key), action.Value);
                }

                #region AFOL

                // NOTE : Server only. Convert latest action to PRE_ACTION AFoL button.
                if (Global.global.isNextPahseAccount()) {
                    // On all-in-or-fold tables for next-phase accounts, a latest action of
                    // RaiseTo, Bet or Call on the local seat marks the pre-action as performed;
                    // the lookup uses mySeat as a string key, so an unseated player (-1) matches
                    // nothing.
                    int seat = kpoker.gView[channel].GetComponent<gameModel>().mySeat;

                    if (lib_pokerrule.pokerrule.isAllinOrFold(channel) &&
                        play["latestActions"].HasField(seat.ToString())) {
                            if (Format.ToString(play["latestActions"][seat.ToString()]) == "RaiseTo" ||
                                Format.ToString(play["latestActions"][seat.ToString()]) == "Bet" ||
                                Format.ToString(play["latestActions"][seat.ToString()]) == "Call") {
                                    kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setPerformedStatusFORAOFL(true);
                            }
                    }
                }

                #endregion
            }
            //total player bet and dead chip view done
        }
        // continuous is read without a check, so a cashOut feature is expected to carry it.
        if (payload.HasField("features") && payload["features"].HasField("cashOut"))
            kpoker.gView[channel].GetComponent<gameModel>().isAlwaysReduceChip = Format.ToBool(payload["features"]["cashOut"]["continuous"]);

        // Bottom buttons are enabled only while the user holds a seat (mySeat 0 or above).
        if (kpoker.gView[channel].GetComponent<gameModel>().mySeat > -1)
            CtrUI.ctrUI.OnSetAllBButtonsDisabled(channel, false);
        else
            CtrUI.ctrUI.OnSetAllBButtonsDisabled(channel, true);

        // A payload without "play" counts as having no checkPlayItSafe, like the "play" checks
        // earlier in this method.
        if (!payload.HasField("play") || !payload["play"].HasField("checkPlayItSafe"))
            kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayersPosition(true);

        // Non-rush tables always show the dealer button. A rush table shows it only when the
        // top-level payload has a positive tableNumber and a top-level dealerSeat of exactly 0;
        // otherwise the button is hidden. Either way the seat shown is the model's dealerSeat,
        // taken from play.dealerSeat.
        if (kpoker.gView[channel].GetComponent<gameModel>().category != "rush" ||
                (kpoker.gView[channel].GetComponent<gameModel>().category == "rush" &&
                    payload.HasField("tableNumber") && Format.ToInt(payload["tableNumber"]) > 0 && 
                    /* for new blitz poker */(payload.HasField("dealerSeat") && Format.ToInt(payload["dealerSeat"]) == 0)))
            kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setDealer(kpoker.gView[channel].GetComponent<gameModel>().dealerSeat);
        else
            kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setDealerHidden(true);

        // Both branches hide the custom wait-for-BB pre-action, so the participant flag does not
        // change the result here.
        if (kpoker.gView[channel].GetComponent<gameModel>().isParticipant)
        {
            kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
        }
        else
        {
            kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
        }

        if (payload.HasField("states"))
        {
            JSONObject states = payload["states"];

            if (states.HasField("AddonWaiting"))
            {
                // AddonWaiting is stored as the remaining add-on time regardless of the other
                // states.
                kpoker.gView[channel].GetComponent<tournamentModel>().remainedAddonTime = Format.ToInt(states["AddonWaiting"]);
            }

            // dealMakingWaiting is true for any value other than the literal "Inf".
            if (states.HasField("DealMakingWaiting"))
                kpoker.gView[channel].GetComponent<tournamentModel>().dealMakingWaiting = Format.ToString(states["DealMakingWaiting"]) != "Inf" ? true : false;

            if (states.HasField("EntranceWaiting"))
            {
                // entranceWaiting is set, and a remainedTime is sent only for a finite value, so
                // an "Inf" wait reaches the entrance handler with an empty payload. The
                // mystery-bounty snapshot in the else branch is shown only when no entrance wait
                // is present.
                kpoker.gView[channel].GetComponent<tournamentModel>().entranceWaiting = true;
                JSONObject t = new JSONObject();
                if (Format.ToString(states["EntranceWaiting"]) != "Inf")
                    t.AddField("remainedTime", Format.ToInt(states["EntranceWaiting"]));
                GamesApiTournament.gamesApiTournament.receiveMessage_EntranceWait(channel, t);
            }
            else if (kpoker.gView[channel].GetComponent<tournamentModel>().isMysteryBounty && kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution != null) {
                kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().setMysteryBountyBoxSnapshot(Format.CentFixFormat(kpoker.gView[channel].GetComponent<tournamentModel>().bountyPool, false));
            }

            // From here on only the first matching state is handled, in this order: rebuy, add-on
            // break, cigar add-on break, multi-day break, break, cigar event break, resume, break
            // ready, round-up, hand-for-hand, completed. A rebuy also needs a features object
            // under states and a finite, non-zero time.
            if (states.HasField("features") && states.HasField("RebuyWaiting") && Format.ToString(states["RebuyWaiting"]) != "Inf" && Format.ToInt(payload["states"]["RebuyWaiting"]) != 0)
            {   
                // The raw RebuyWaiting value is forwarded as remainedTime, and seatsOnRebuy is
                // added when present.
                kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyTime = Format.ToInt(states["RebuyWaiting"]);
                JSONObject t = new JSONObject();
                t.AddField("remainedTime", states["RebuyWaiting"]);
            if (states["features"].HasField("seatsOnRebuy"))
                    t.AddField("seatsOnRebuy", states["features"]["seatsOnRebuy"]);
                GamesApiTournament.gamesApiTournament.receiveMessage_Rebuy(channel, t, true);
            }
            else if (states.HasField("AddonBreakTime") && Format.ToString(payload["states"]["AddonBreakTime"]) != "Inf")
            {
                JSONObject t = new JSONObject();
                // Add-on breaks and cigar add-on breaks share one handler; the cigar case only
                // adds eventType "Cigar".
                t.AddField("remainedTime", Format.ToInt(states["AddonBreakTime"]));
                GamesApiTournament.gamesApiTournament.receiveMessage_AddonBreakTime(channel, t, true);
            }
            else if (states.HasField("CigarAddonBreakTime") && Format.ToString(payload["states"]["CigarAddonBreakTime"]) != "Inf") {
                JSONObject t = new JSONObject();
                t.AddField("remainedTime", Format.ToInt(states["CigarAddonBreakTime"]));
                t.AddField("eventType", "Cigar");
                GamesApiTournament.gamesApiTournament.receiveMessage_AddonBreakTime(channel, t, true);
            }
            else if (states.HasField("MultiDayBreakTime") && Format.ToString(payload["states"]["MultiDayBreakTime"]) != "Inf") {
                JSONObject t = new JSONObject();
                // Multi-day and regular breaks share receiveMessage_BreakTime and differ in
                // isMultiDay; both also record remainedBreakTime on the tournament model.
                t.AddField("remainedTime", Format.ToInt(states["MultiDayBreakTime"]));
                t.AddField("isMultiDay", true);
                kpoker.gView[channel].GetComponent<tournamentModel>().remainedBreakTime = Format.ToInt(states["MultiDayBreakTime"]);
                GamesApiTournament.gamesApiTournament.receiveMessage_BreakTime(channel, t, true);
            }
            else if (states.HasField("BreakTime") && Format.ToString(payload["states"]["BreakTime"]) != "Inf") {
                JSONObject t = new JSONObject();
                t.AddField("remainedTime", Format.ToInt(states["BreakTime"]));
                t.AddField("isMultiDay", false);
                kpoker.gView[channel].GetComponent<tournamentModel>().remainedBreakTime = Format.ToInt(states["BreakTime"]);
                GamesApiTournament.gamesApiTournament.receiveMessage_BreakTime(channel, t, true);
            }
            else if (states.HasField("CigarEventBreakTime") && Format.ToString(payload["states"]["CigarEventBreakTime"]) != "Inf") {
                JSONObject t = new JSONObject();
                // Cigar event breaks go to the event-break handler rather than the break handler,
                // and still set remainedBreakTime.
                t.AddField("remainedTime", Format.ToInt(states["CigarEventBreakTime"]));
                t.AddField("eventType", "Cigar");
                kpoker.gView[channel].GetComponent<tournamentModel>().remainedBreakTime = Format.ToInt(states["CigarEventBreakTime"]);
                GamesApiTournament.gamesApiTournament.receiveMessage_EventBreakTime(channel, t, true);
            }
            else if (states.HasField("ResumeWaiting") && Format.ToString(payload["states"]["ResumeWaiting"]) != "Inf") {
                JSONObject t = new JSONObject();
                t.AddField("remainedTime", Format.ToInt(states["ResumeWaiting"]));
                // A finite resume wait is stored and forwarded to the resume-ready handler.
                kpoker.gView[channel].GetComponent<tournamentModel>().remainedResumeWatingTime = Format.ToInt(states["ResumeWaiting"]);
                GamesApiTournament.gamesApiTournament.receiveMessage_ResumeGameReady(channel, t, true);
            }
            else if (states.HasField("BreakTimeReady")) {
                JSONObject t = new JSONObject();
                // Break-ready carries no time, only isMultiDay false.
                t.AddField("isMultiDay", false);
                GamesApiTournament.gamesApiTournament.receiveMessage_BreakTimeReady(channel, t, true);
            }
            else if (states.HasField("RoundupWaiting")) {
                string message = Format.ToString(Global.global.langCommonMessage["GC-round-wait"]);
                // The round-up message is shown with 0 as its duration argument.
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, message, 0);
            }
            else if (states.HasField("HandForHand")) {
                JSONObject t = new JSONObject();
                // Hand-for-hand is replayed with remainedTimes fixed to "Inf".
                t.AddField("remainedTimes", "Inf");
                GamesApiTournament.gamesApiTournament.receiveMessage_HandForHand(channel, t, true);
            }
            else if (states.HasField("Completed")) {
                // A completed state is handed to the system game-completion handler.
                GamesApiSys.gamesApiSys.receiveMessage_GameCompletion(channel);
            }

            // Unlike the timed states above, this one fires only when the value is exactly "Inf",
            // and it is checked independently of that chain.
            if (states.HasField("TimeBasedFinishReady") && Format.ToString(states["TimeBasedFinishReady"]) == "Inf")
                 GamesApiTournament.gamesApiTournament.receiveMessage_TimeBasedFinishReady(channel, new JSONObject(), true);

            //sng 리밸런싱에 해당할때 해당채널로 포커스될때
            if (states.HasField("OpenToOnlyWaitingPlayers"))
            {
                // Because the outer check already requires OpenToOnlyWaitingPlayers, only the
                // forced-reserved call is reached here.
                if (states.HasField("OpenToOnlyWaitingPlayers"))
                    kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().forcedReservedForWaitPlayers();
                else
                    kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().revertReservedForWaitPlayers();
            }
        }
        //advanced payout overview
        if (payload.HasField("features") && payload["features"].HasField("advancedPayout"))
        {
            JSONObject t = new JSONObject();
            // The advanced payout feature is wrapped as {"payout": ...} and replayed through the
            // buy handler.
            t.AddField("payout", payload["features"]["advancedPayout"]);
            GamesApiBuy.gamesApiBuy.receiveMessage_AdvancedPayout(channel, t, true);
        }

        if (payload.HasField("isPrizePoolFrozen") && Format.ToBool(payload["isPrizePoolFrozen"])) {
            // A frozen prize pool also sets the rebuy and add-on allowed levels to 0; a false or
            // absent flag leaves all three values as they were.
            kpoker.gView[channel].GetComponent<tournamentModel>().isFrozenPrizePool = true;
            kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedLevel = 0;
            kpoker.gView[channel].GetComponent<tournamentModel>().addonAllowedLevel = 0;
        }

        if (payload.HasField("level"))
        {
            // Tournaments and jackpot tables replay the level object through the tournament
            // level-up handler; cash tables copy the level fields into gameModel directly.
            if (lib_pokerrule.pokerrule.isTournament(channel) || kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot) {
                //set blind values and level label
                GamesApiTournament.gamesApiTournament.receiveMessage_LevelUp(channel, payload["level"], true);

                CtrUI.ctrUI.showBuyInButton(channel);

                kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setStatus();
            }
            else // cash
            {
                JSONObject t = payload["level"];
                // Each cash level field is copied only when present, so missing fields keep their
                // previous values.
                if (t.HasField("level"))
                    kpoker.gView[channel].GetComponent<gameModel>().level = Format.ToInt(t["level"]);

                if (t.HasField("smallBlind"))
                    kpoker.gView[channel].GetComponent<gameModel>().sblindAmount = Format.ToInt(t["smallBlind"]);

                if (t.HasField("bigBlind"))
                    kpoker.gView[channel].GetComponent<gameModel>().bblindAmount = Format.ToInt(t["bigBlind"]);

                if (t.HasField("minStakes"))
                    kpoker.gView[channel].GetComponent<gameModel>().minStakes = Format.ToInt(t["minStakes"]);

                if (t.HasField("maxStakes"))
                    kpoker.gView[channel].GetComponent<gameModel>().maxStakes = Format.ToInt(t["maxStakes"]);

                if (t.HasField("ante"))
                    kpoker.gView[channel].GetComponent<gameModel>().anteAmount = Format.ToInt(t["ante"]);

                if (kpoker.gView[channel].GetComponent<gameModel>().bblindAmount > 0 && kpoker.gView[channel].GetComponent<gameModel>().capMultiple > 0)
                {
                    // capAmount is the big blind times capMultiple, and is set only when both are
                    // positive. Example: bblindAmount 200 and capMultiple 40 give 8000;
                    // capMultiple 0 leaves capAmount unchanged.
                    kpoker.gView[channel].GetComponent<gameModel>().capAmount = kpoker.gView[channel].GetComponent<gameModel>().bblindAmount * kpoker.gView[channel].GetComponent<gameModel>().capMultiple;
                }

                kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setStatus();
            }
        }

        // The jackpot frame starts only for jackpot tables with a positive prize whose animation
        // has not completed.
        if (kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot && kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize > 0 && !kpoker.gView[channel].GetComponent<tournamentModel>().isAnimationCompleted)
        {
            kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().startJackpotFrame();
        }

        // The bomb-pot logo follows the presence of features.bombPotMultiplier on every snapshot.
        if (payload.HasField("features") && payload["features"].HasField("bombPotMultiplier"))
            kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().showBombPotLogo(true);
        else
            kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().showBombPotLogo(false);

        /** It is first table state notification to show up game view for invitee. */
        if (kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0 && !lib_pokerrule.pokerrule.isTournament(channel) && kpoker.gView[channel].GetComponent<gameModel>().isInvite == true)
        {
            // For an invited, unseated user on a non-tournament table, the invite join attempt
            // runs once and isInvite is cleared so later snapshots do not repeat it.
            GamesApiConnect.gamesApiConnect.receiveMessage_TryJoinWithInvite(channel, kpoker.gView[channel].GetComponent<gameModel>().inviteWaitTimeout);
            kpoker.gView[channel].GetComponent<gameModel>().isInvite = false;
        }

        // remainedTime from LevelUpReady is stored as a string, and it is only sent when nextLevel
        // is also present, since the level-up-ready handler is called only inside that block.
        JSONObject o = new JSONObject();
        if (payload.HasField("states") && payload["states"].HasField("LevelUpReady"))
            o.AddField("remainedTime", Format.ToString(payload["states"]["LevelUpReady"]));

        if (payload.HasField("nextLevel"))
        {
            // nextLevel.level is read without a check; the blind, ante and stake values are added
            // as longs only when present.
            o.AddField("nextLevel", Format.ToInt(payload["nextLevel"]["level"]));
            if (payload["nextLevel"].HasField("smallBlind"))
                o.AddField("smallBlind", Format.ToLong(payload["nextLevel"]["smallBlind"]));
            if (payload["nextLevel"].HasField("bigBlind"))
                o.AddField("bigBlind", Format.ToLong(payload["nextLevel"]["bigBlind"]));
            if (payload["nextLevel"].HasField("ante"))
                o.AddField("ante", Format.ToLong(payload["nextLevel"]["ante"]));
            if (payload["nextLevel"].HasField("minStakes"))
                o.AddField("minStakes", Format.ToLong(payload["nextLevel"]["minStakes"]));
            if (payload["nextLevel"].HasField("maxStakes"))
                o.AddField("maxStakes", Format.ToLong(payload["nextLevel"]["maxStakes"]));
            GamesApiTournament.gamesApiTournament.receiveMessage_LevelUpReady(channel, o, true);
        }

        // Cash statistics are forwarded as they arrive.
        if (payload.HasField("statistic"))
            GamesApiPlay.gamesApiPlay.receiveMessage_CashStatistic(channel, payload["statistic"]);

        //BLITZ satellite test sequence 03 start 
        if (kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            // On rush tables with at most one player drawn, the waiting message shows unless
            // sitState is 2; in every other case it is hidden.
            if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() <= 1 && kpoker.gView[channel].GetComponent<gameModel>().sitState != 2)
            {
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, true, false);
            }
            else
            {
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, false, false);
            }
            // With at most one player drawn, notes, action buttons, pre-action checks and NewHand
            // are cleared, and a blitz satellite with a reserved FTW and sitState 2 goes to the
            // zone-prize purchase.
            if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() <= 1)
            {
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().removeNoteAll();
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownPButtons();
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().preActionBtnClearChecked();
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHiddenSButton("NewHand", true);
                if (kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite &&
                kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw && kpoker.gView[channel].GetComponent<gameModel>().sitState == 2)
                {
                    CtrUI.ctrUI.buyZonePrize(channel);
                }
            }
            if (!kpoker.gView[channel].GetComponent<gameModel>().isParticipant)
            {
                // Non-participants always get their action buttons forced down. NewHand is offered
                // only when more than one player is drawn, a round is running, sitState is 1 and
                // the table did not start less than full.
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownPButtonsForced();
                if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() > 1 &&
                     kpoker.gView[channel].GetComponent<gameModel>().round != "NoRound" &&
                     kpoker.gView[channel].GetComponent<gameModel>().sitState == 1 &&
                      !kpoker.gView[channel].GetComponent<gameModel>().lessThanFullStarted)
                {
                    kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("NewHand", -1);
                }


            }
            // An open player-note popup is closed, as the seat it refers to may have changed.
            if (kpoker.gView[channel].GetComponent<GameView>().GetComponentInChildren<CommonUiPlayerNote>().playerNotePopUp == true)
            {
                kpoker.gView[channel].GetComponent<GameView>().GetComponentInChildren<CommonUiPlayerNote>().closePlayerNotePopup();
            }
        }
        //BLITZ satellite test sequence 03 finished
        

        if (kpoker.gView[channel].GetComponent<gameModel>().isFirstJoin)
        {
            // Preferences are sent to the game server once per view; isFirstJoin is cleared right
            // after.
            AccountApi.accountApi.setUpdatePreferenceToGs();
            kpoker.gView[channel].GetComponent<gameModel>().isFirstJoin = false;
        }

        //ticket for blitz satalite
        if (kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite
            && !kpoker.gView[channel].GetComponent<gameModel>().isObserved
            && kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0)
        {
            // prizeType is the ticket name when the zone prize item is a Ticket, otherwise an
            // empty string; countWinningPrize is the number of winningPrizes entries, or 0.
            string prizeType = kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem != null && Format.ToString(kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem["type"]) == "Ticket" ? Format.ToString(kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem["value"]["name"]["text"]) : "";
            int countWinningPrize = payload.HasField("features") && payload["features"].HasField("winningPrizes") ? payload["features"]["winningPrizes"].Count : 0;
            CtrUI.ctrUI.enableAtmBtnForBlitzSatellite(channel, prizeType, kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeChip, countWinningPrize);

            // The ATM amount uses the balance drawn at the local seat after the rebuild.
            long amount = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(kpoker.gView[channel].GetComponent<gameModel>().mySeat);
            CtrUI.ctrUI.setAtmAmountForBlitzSatellite(channel, amount);
        }

        // Both first-snapshot flags are set on the shared PokerModel, not per channel.
        PokerModel.kpokerModel.isGetFirstTableState = true;
        PokerModel.kpokerModel.isGetGlobalFirstTableState = true;
        // Amounts are reformatted only once a positive big blind is known, presumably since the
        // formatting depends on it.
        if (kpoker.gView[channel].GetComponent<gameModel>().bblindAmount > 0) {
            CtrUI.ctrUI.setAllAmountWithShowChipsModel(channel);
        }

        // The card-receiving condition is updated, lastChips is cleared and the all-in suspense
        // music flag is reset for the new state.
        CtrUiSeat.ctrUiSeat.updateViewGetCardCondition(channel);
        kpoker.gView[channel].GetComponent<gameModel>().lastChips = null;
        kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn = false;
		
		// Stop the sound for the Curr amount bigger then 5BB
		CtrUIAniCombination.ctrUIAniCombination.stopBigImpactAnimation(channel);
		
        // Cached rail-table tickets are applied at once and a fresh list is requested from the
        // server.
        CtrUiSeat.ctrUiSeat.setRailTableTicketInfo(channel, Global.global.railTableTickets);
        GamesApiDataSet.gamesApiDataSet.sendMessage_FetchRailTableTickets(channel);

        // Only cash tables that are not rush poker schedule the delayed extra-ticket check.
        if (lib_pokerrule.pokerrule.isCashCategory(kpoker.gView[channel].GetComponent<gameModel>().category) && !lib_pokerrule.pokerrule.isRushPoker(channel)) {
            StartCoroutine(callCheckExtraRailTableTicket(channel));
        }

        //set betday layout when game info is ready
        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setDealer(kpoker.gView[channel].GetComponent<gameModel>().dealerSeat);
    }

    /// <summary>
    /// Waits 5 seconds, then, if extraRailTableTicketCnt is still negative, sets it to 0 and lifts
    /// the join restriction; a count that has become 0 or more in the meantime is left alone.
    /// Exceptions from the view lookup are caught and dropped.
    /// </summary>
    IEnumerator callCheckExtraRailTableTicket(int channel) {
        yield return new WaitForSeconds(5);
        try {
            if (kpoker.gView[channel].GetComponent<gameModel>().extraRailTableTicketCnt < 0) {
                kpoker.gView[channel].GetComponent<gameModel>().extraRailTableTicketCnt = 0;
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setJoinRestriction(false);
            }
        }
        catch (Exception) {

        }
    }

    /// <summary>
    /// Handles a turn change. seat ends as the last entry of seats; if that is not the local seat,
    /// the pre-action flag is cleared. Example: seats [3, 5] with mySeat 5 keeps the flag, while
    /// mySeat 3 clears it.
    /// </summary>
    public void receiveMessage_TurnSeat(int channel, JSONObject payload)
    {
        int seat = -1;
        foreach (JSONObject pJSON in payload["seats"].list)
        {
            seat = SocketController.socketManager.getPayloadParseInt(pJSON);
        }
        if (kpoker.gView[channel].GetComponent<gameModel>().mySeat != seat)
            kpoker.gView[channel].GetComponent<gameModel>().isPerformedPreAction = false;
        // Marks the first hand as started on every turn message.
        GamesApiPlay.gamesApiPlay.setFirstHandStartMark(channel, true);

        PlayView playView = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
        // currentSeat, the status and the timer are set only when exactly one seat is on turn; a
        // multi-seat turn skips them. A missing status is stored as an empty string.
        if (payload["seats"].Count == 1)
        {
            kpoker.gView[channel].GetComponent<gameModel>().currentSeat = Format.ToInt(payload["seats"][0]);
            if (payload.HasField("status"))
                kpoker.gView[channel].GetComponent<gameModel>().turnSeatStatus = Format.ToString(payload["status"]);
            else
                kpoker.gView[channel].GetComponent<gameModel>().turnSeatStatus = "";
            playView.runTimerAnimation(Format.ToInt(payload["seats"][0]), Format.ToInt(payload["timeout"]), false);
        }

        // The multi-table bar is told this channel's current seat regardless of the seat count.
        kpoker.multiTableBarView.GetComponent<MultiTableBarView>().setCurrentSeat(channel);

        if (payload.HasField("status"))
        {
            if (Format.ToString(payload["status"]) == "PlayItSafeConfirmation")
            {
                // A PlayItSafeConfirmation status opens the play-it-safe prompt with a null
                // argument.
                kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().playItSafeLayer.GetComponent<PlayItSafeView>().showPlayItSafeIt(null);
            } 
            else if (Format.ToString(payload["status"]) == "DealMaking")
            {
                // The flag is true when the local seat is not found in seats (indexOf below 0), so
                // the popup reaches only players outside the deal; the turn timeout is passed as
                // its duration.
                bool isMemberOfDealMaking = Format.indexOf(payload["seats"], kpoker.gView[channel].GetComponent<gameModel>().mySeat) < 0;

                // Show up a pop-up notification only for game observer players.
                if (isMemberOfDealMaking) {
                    string ment = Format.ToString(Global.global.langCommonMessage["GT-deciding-dealmaking"]);
                    kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, ment, Format.ToInt(payload["timeout"]));
                }
            }
        }

        // The queue advances right away, without the 0.4f wait used after a table snapshot.
        MessageController.messageManager.nextDelayPacketTurn(channel); 
    }

    /// <summary>
    /// Handles a single seat update, whether reserved, sitting in or sitting out. The chip field is
    /// normalised first, then the local sit state is updated, the seat is redrawn, and rush,
    /// sit-out time bank, blitz-satellite and PKO extras are refreshed before the queue advances.
    /// </summary>
    public void receiveMessage_Seat(int channel, JSONObject payload)
    {
        int seat = Format.ToInt(payload["seat"]);
        PlayView playerView = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();

        // A reserved seat that is also marked as sitting in with positive chips has its chip set
        // to 0.
        if (payload.HasField("sitIn") && Format.ToBool(payload["sitIn"]) && 
                payload.HasField("reserved") && Format.ToBool(payload["reserved"]) &&
                payload.HasField("chip") && Format.ToLong(payload["chip"]) > 0) {
            payload.SetField("chip", 0);
        }
        
        // A missing chip field is filled with the seat's current balance as a string, but only
        // when that balance is 0 or more, so later reads of chip see the amount already shown.
        if (!payload.HasField("chip") && kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Format.ToInt(payload["seat"])) >= 0)
        {
            payload.SetField("chip", kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Format.ToInt(payload["seat"])).ToString());
        }

        // A reservation is taken as the user's own when it matches the stored reservedSeat or the
        // profile externalId matches the payload id; then reservedSeat is set and sitState becomes
        // 0.
        if (Format.ToBool(payload["reserved"]))
        {
            if (kpoker.gView[channel].GetComponent<gameModel>().reservedSeat == seat || Format.ToString(Global.global.profile["externalId"]) == Format.ToString(payload["id"]))
            {
                kpoker.gView[channel].GetComponent<gameModel>().reservedSeat = seat;
                kpoker.gView[channel].GetComponent<gameModel>().sitState = 0;
            }
        }
        else if (!Format.ToBool(payload["reserved"]) && Format.ToBool(payload["sitIn"]))
        {
            // isSitOut is captured before sitState changes and is true when the previous sitState
            // was 1; it is passed to OnUserSitin.
            bool isSitOut = kpoker.gView[channel].GetComponent<gameModel>().sitState == 1;
            // The user's first sit-in sets mySeat, clears reservedSeat, sets sitState 1 and
            // re-lays out the seats. chip is -1 when absent, and the rail table is rechecked.
            if (kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0 && Format.ToString(Global.global.profile["externalId"]) == Format.ToString(payload["id"]))
            {
                kpoker.gView[channel].GetComponent<gameModel>().mySeat = seat;
                kpoker.gView[channel].GetComponent<gameModel>().reservedSeat = -1;
                kpoker.gView[channel].GetComponent<gameModel>().sitState = 1; // false
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayersPosition(false);
                long chip = payload.HasField("chip") ? Format.ToLong(payload["chip"]) : -1;

                CtrUI.ctrUI.OnUserSitin(channel, chip, isSitOut);
                CtrUiSeat.ctrUiSeat.checkAndUpdateRailTable(channel);
            }
            else
            {
                // Any other sit-in marks the seat as sitting in; if it is the local seat, the user
                // is coming back, so sit buttons go down and SitOutNextHand is unchecked.
                playerView.setSitIn(seat);
                if (kpoker.gView[channel].GetComponent<gameModel>().mySeat == seat)
                {
                    kpoker.gView[channel].GetComponent<gameModel>().sitState = 1; // false
                    kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownSButtons();
                    kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextHand", false);
                    long chip = payload.HasField("chip") ? Format.ToLong(payload["chip"]) : -1;
                    CtrUI.ctrUI.OnUserSitin(channel, chip, isSitOut);
                }
            }

            // A running rebuy timer on this seat is stopped, unless a selection request is in
            // progress.
            if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().isRunningTimerForRebuy(Format.ToInt(payload["seat"])) && !kpoker.gView[channel].GetComponent<gameModel>().isRequestSelectionIng)
            {   
                kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimerAnimation(Format.ToInt(payload["seat"]));
            }
            // The post-bet popup is rechecked after every sit-in.
            CtrUiSeat.ctrUiSeat.checkForPostBetPopup(channel);
        }
        else if (!Format.ToBool(payload["reserved"]) && !Format.ToBool(payload["sitIn"]) && Format.ToString(Global.global.profile["externalId"]) == Format.ToString(payload["id"]))
        {
            if (kpoker.gView[channel].GetComponent<gameModel>().isTimeOut && kpoker.gView[channel].GetComponent<gameModel>().isCanRejoin)
            {
                kpoker.gView[channel].GetComponent<gameModel>().sitState = 4; // true
            }
            else
            {
                kpoker.gView[channel].GetComponent<gameModel>().sitState = 2; // true
            }
            playerView.updateAmount(kpoker.gView[channel].GetComponent<gameModel>().mySeat, Format.ToLong(payload["chip"]));
            CtrUI.ctrUI.OnUserSittingOut(channel);
        }

        // A bounty target without a bounty amount gets 0, so the PKO box below always has a value
        // to show.
        if (payload.HasField("bountyTarget") && Format.ToBool(payload["bountyTarget"]) && 
                !payload.HasField("bounty"))
            payload.SetField("bounty", 0);

        // The seat is redrawn from the normalised payload after all model changes above.
        playerView.setPlayersSeatState(payload);

        // When a sit-in leaves exactly one non-reserved player, the rail table button is
        // refreshed.
        if (!Format.ToBool(payload["reserved"]) && Format.ToBool(payload["sitIn"]) && kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCountWithoutReserved() == 1)
        {
            CtrUiSeat.ctrUiSeat.updateRailTableButton(channel);
        }

        // Wait list button state is refreshed after every seat message.
        CtrUI.ctrUI.OnWaitlistButton(channel);

        //BLITZ satellite test sequence 04 start
        if (kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            // On rush tables the waiting message is hidden once every seat is filled, or when at
            // most one player is drawn and sitState is 2.
            if (kpoker.gView[channel].GetComponent<gameModel>().maxSeat == playerView.getSeatPlayerCount())
            {
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, false, false);
            }
            else if (kpoker.gView[channel].GetComponent<gameModel>().category == "rush" && playerView.getSeatPlayerCount() <= 1 && 
                    kpoker.gView[channel].GetComponent<gameModel>().sitState == 2)
            {
                kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().waitingMessageForBlitz(channel, false, false);
            }
        }
        //BLITZ satellite test sequence 04 finished 

        if (payload.HasField("sitOutTimeBank"))
            kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().RunTimerAnimationForSitOutTimeBank(Format.ToInt(payload["seat"]), Format.ToInt(payload["sitOutTimeBank"]));

        //Blitz Satellite FTW button amount setting
        if (kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite
                            && !kpoker.gView[channel].GetComponent<gameModel>().isObserved
                            && kpoker.gView[channel].GetComponent<gameModel>().mySeat == Format.ToInt(payload["seat"]))
        {
            // For the user's own blitz-satellite seat the FTW amount comes from chip, and the ATM
            // amount too when at most one player is drawn.
            CtrUI.ctrUI.setFtwButtonAmount(channel, Format.ToLong(payload["chip"]));
            // ticket for blitz satalite
            if (kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() <= 1)
            {
                CtrUI.ctrUI.setAtmAmountForBlitzSatellite(channel, Format.ToLong(payload["chip"]));
            }
        }

        // The bounty box is shown for a seat that carries a bounty on a PKO table, or for any
        // bounty target; bounty may be the 0 filled in above.
        if ((kpoker.gView[channel].GetComponent<tournamentModel>().isPKO && payload.HasField("bounty")) || 
                (payload.HasField("bountyTarget") && Format.ToBool(payload["bountyTarget"])))
            kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().showPkoBoxWithPlayer(Format.ToInt(payload["seat"]), true, Format.ToLong(payload["bounty"]));

        // Queue advance comes last, after all seat and UI updates.
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Handles a seat being vacated. For the local seat a reason may open a popup, then timers and
    /// the seat are cleared, the local seat or reservation state is reset, and the note popup and
    /// PKO boxes are refreshed before the queue advances.
    /// </summary>
    public void receiveMessage_EmptySeat(int channel, JSONObject payload)
    {
        int seat = Format.ToInt(payload["seat"]);
        if (payload.HasField("reason") && seat == kpoker.gView[channel].GetComponent<gameModel>().mySeat)
        {
            // BlindMissed and AnteMissed each open their own stand-up message.
            if (Format.ToString(payload["reason"]) == "BlindMissed")
            {
                string message = Format.ToString(Global.global.langCommonMessage["GC-standup-bb"]);
                kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message);
            }
            else if (Format.ToString(payload["reason"]) == "AnteMissed")
            {
                string message = Format.ToString(Global.global.langCommonMessage["GC-standup-ante"]);
                kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message);
            } 
            else if (Format.ToString(payload["reason"]) != "SitOutTimeBankTimeout" && 
                        Format.ToString(payload["reason"]) != "ZoneRanked" &&
                        kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey != "GT-blitz-satellite-win")
            {
                if(Format.ToString(payload["reason"]) == "BlitzLifecycleTimeout" || 
                    Format.ToString(payload["reason"]) == "ZoneLifecycleTimeout" ||
                    Format.ToString(payload["reason"]) == "SitOutTimeOut")
                {
                    // mlKey is set before opening so the popup's current key is recorded as the
                    // timeout message.
                    kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "GC-blitz-lifecycle-timeout";
                    string message = Format.ToString(Global.global.langCommonMessage["GC-blitz-lifecycle-timeout"]);
                    kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message);
                }
            }
        }

        // The seat's turn timer is stopped before the seat is cleared.
        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimerAnimation(Format.ToInt(payload["seat"]));

        // When the freed seat was the user's seat or reservation, mySeat is reset to -1 only
        // outside tournaments, and isGetCard is cleared in all cases.
        if (seat == kpoker.gView[channel].GetComponent<gameModel>().reservedSeat || seat == kpoker.gView[channel].GetComponent<gameModel>().mySeat)
        {
            if (!lib_pokerrule.pokerrule.isTournament(channel))
                kpoker.gView[channel].GetComponent<gameModel>().mySeat = -1;

            CtrUI.ctrUI.OnEmptySeat(channel);
            kpoker.gView[channel].GetComponent<gameModel>().isGetCard = false;
        }

        PlayView playView = kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
        // The card-receiving condition is updated before the seat is cleared.
        CtrUiSeat.ctrUiSeat.updateViewGetCardCondition(channel);
        playView.clearSeat(seat);
        // The player-note popup closes only if it is open for this seat.
        if (kpoker.gView[channel].GetComponent<GameView>().GetComponentInChildren<CommonUiPlayerNote>().playerNum == Format.ToInt(payload["seat"])
            && kpoker.gView[channel].GetComponent<GameView>().GetComponentInChildren<CommonUiPlayerNote>().playerNotePopUp == true)
        {
            kpoker.gView[channel].GetComponent<GameView>().GetComponentInChildren<CommonUiPlayerNote>().closePlayerNotePopup();
        }

        //pko box update on empty seat (no animation)
        if (kpoker.gView[channel].GetComponent<tournamentModel>().isFinalTableOrigin && kpoker.gView[channel].GetComponent<tournamentModel>().isPKO) 
            playView.updatePkoBoxWithPlayer();

        // Post-bet popup is rechecked, then the queue advances.
        CtrUiSeat.ctrUiSeat.checkForPostBetPopup(channel);
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// A missing dealerSeat becomes -1 and is shown right away.
    /// </summary>
    public void receiveMessage_DealerSeat(int channel, JSONObject payload)
    {
        kpoker.gView[channel].GetComponent<gameModel>().dealerSeat = payload.HasField("dealerSeat") ? SocketController.socketManager.getPayloadParseInt(payload["dealerSeat"]) : -1;
        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setDealer(kpoker.gView[channel].GetComponent<gameModel>().dealerSeat);
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Asks the server to sit the given seat out; the view channel is mapped to its connection
    /// channel before sending.
    /// </summary>
    public void send_TrySitOut(int channel, int seat)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("seatNumber", seat);
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "TrySitOut", json);
    }

    /// <summary>
    /// Starts the sit-out time bank timer on the seat. For the local seat it also opens a
    /// two-button popup whose first action calls OnImBackBtnAction and second closes the window; 19
    /// is passed through as given.
    /// </summary>
    public void ReceiveMessage_KickOutReserved(int channel, JSONObject payload)
    {
        // seat and timeout are read before the HasField check below, so the timer call expects
        // both fields.
        kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().RunTimerAnimationForSitOutTimeBank(Format.ToInt(payload["seat"]), Format.ToInt(payload["timeout"]));
        if (payload.HasField("seat") && Format.ToInt(payload["seat"]) == kpoker.gView[channel].GetComponent<gameModel>().mySeat)
        {   
            string message = Format.ToString(Global.global.langCommonMessage["GC-sitout-timebank-activated"]);
            kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(message, 19, () =>
            {
                CtrUI.ctrUI.OnImBackBtnAction(channel);
            }, () =>
            {
                lib_path.path.closeWindow(channel);
            });
        }
        // The queue advances without waiting for the popup choice.
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }
    
    /// <summary>
    /// Shows the failover message (10 as its duration argument) and keeps it until its wait time
    /// passes; unlike the other handlers it does not advance the packet queue.
    /// </summary>
    public void receiveMessage_TableRecovering(int channel) {
        string ment = Format.ToString(Global.global.langCommonMessage["GC-failover"]);
        kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, ment, 10);
        kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().setKeepMsgUntilTimeWait();
    }
}
