/*
 * Runs the local player's turn at each table: it reacts to the server's request for a choice,
 * applies the server's report of any seat's chosen action, and sends the player's choice, a
 * timeout or a give-up back. Every handler looks up per-table state by channel in
 * Kpoker.kpoker.gView, reads and writes its gameModel, and drives the pad, player and board views.
 * The gameModel's timebankTrigger ties the request handler to the send methods. After a time-bank
 * timeout, a choice made before the next request is parked in pendingAction and sent later with
 * that request's timestamp. Every receive path ends with nextDelayPacketTurn, which lets the
 * message queue move on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton component; the handlers call each other through the static instance rather than
/// through this.
/// </summary>
public class GamesApiSelection : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so the component must have awakened before any message arrives or any
    /// send method is called.
    /// </summary>
    public static GamesApiSelection gamesApiSelection;
    void Awake() {
        gamesApiSelection = this;
    }

    /// <summary>
    /// Handles a request for the local player's action. The reply is sent automatically for run-it
    /// prompts, for play-it-safe prompts with a fixed preference, and for draw-bye show-card
    /// prompts the preferences decline. If a parked time-bank action exists, it is sent instead.
    /// Otherwise the method builds the buttons and starts the turn timer or the time bank.
    /// </summary>
    public void receiveMessage_RequestSelection(int channel, JSONObject payload) {
        // Becomes true once the actions are handed to the all-in-or-fold buttons; the normal
        // button setup and the flag scans below are then skipped.
        bool ATonBtnSel = false;
        // Reset on every request; it is set again only for a draw-bye show-card prompt.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isDrawByeShowCards = false;

        // Only the first action's flag chooses this branch.
        if (payload.HasField("actions") && payload["actions"].Count > 0) {
            if (Format.ToString(payload["actions"][0]["flag"]) == "RunItOnce"
                || Format.ToString(payload["actions"][0]["flag"]) == "RunItTwice") {
                // Seven-card games and fixed-limit games always answer RunItOnce, whatever the
                // book checkbox shows.
                if (lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType) || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "fixed") {
                    gamesApiSelection.sendMessage_Selection(channel, "RunItOnce", -1);
                }
                else {
                    // In other games the RunItTwice checkbox in the book view decides the answer.
                    if (Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().getButtonChecked("RunItTwice")) {
                        gamesApiSelection.sendMessage_Selection(channel, "RunItTwice", -1);
                    }
                    else {
                        gamesApiSelection.sendMessage_Selection(channel, "RunItOnce", -1);
                    }
                }
                // The answer is already sent and no buttons or timer are shown, so the queue is
                // advanced and the method returns.
                MessageController.messageManager.nextDelayPacketTurn(channel);
                return;
            }
        }

        if (payload.HasField("actions") && payload["actions"].Count > 0) {
            if (Format.ToString(payload["actions"][0]["flag"]) == "PlayItSafe"
                || Format.ToString(payload["actions"][0]["flag"]) == "NoPlayItSafe") {
                
                // A suggestion of "always" answers PlayItSafe and "never" answers NoPlayItSafe.
                // Any other value, or a missing preference, shows the dialog with the server's
                // timeout.
                if (Global.global.preference.HasField("playItSafe")) {
                    if (Format.ToString(Global.global.preference["playItSafe"]["suggestion"]) == "always") {
                        // Stays 0 if no action is flagged PlayItSafe; sendMessage_Selection then
                        // leaves out the chip field, because it treats chip <= 0 as no amount.
                        long chip = 0;
                        for(int i = 0 ; i < payload["actions"].Count ; i ++) {
                            if(Format.ToString(payload["actions"][i]["flag"]) == "PlayItSafe") {
                                chip = Format.ToLong(payload["actions"][i]["chip"]);
                                break;
                            }
                        }
                        gamesApiSelection.sendMessage_Selection(channel, "PlayItSafe", chip);
                    }
                    else if (Format.ToString(Global.global.preference["playItSafe"]["suggestion"]) == "never") {
                        gamesApiSelection.sendMessage_Selection(channel, "NoPlayItSafe", -1);
                    }
                    else {
                        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().playItSafeLayer.GetComponent<PlayItSafeView>().showPlayItSafeIt(payload["actions"], Format.ToInt(payload["timeout"]));
                    }
                }
                else {
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().playItSafeLayer.GetComponent<PlayItSafeView>().showPlayItSafeIt(payload["actions"], Format.ToInt(payload["timeout"]));
                }

                MessageController.messageManager.nextDelayPacketTurn(channel);
                return;
            }
        }

        // Only ShowCards prompts enter this branch; every other request is checked by the else-if
        // below for the all-in-or-fold layer.
        if (payload.HasField("actions") && payload["actions"].Count > 0 && Format.ToString(payload["actions"][0]["flag"]) == "ShowCards") {
            // Only draw-bye show-card prompts can be answered automatically; other show-card
            // prompts fall through to the normal buttons.
            if (payload.HasField("attributes") && payload["attributes"].HasField("DrawByeShowCard") && Format.ToBool(payload["attributes"]["DrawByeShowCard"])) {
                if (Global.global.isNextPahseAccount() && lib_pokerrule.pokerrule.isAllinOrFold(channel)) {
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownAOFLButtons(true);
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setPerformedStatusFORAOFL(true);
                }
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isDrawByeShowCards = true;
                bool isFolded = false;
                // The player counts as folded when their own seat's last action is Fold and the
                // round isn't Showdown. The mySeat >= 0 test keeps the player array from being
                // indexed with a negative seat.
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0 && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat)].GetComponent<PlayerArea>().model_action == "Fold" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round != "Showdown") {
                    isFolded = true;
                }
                JSONObject preference = Global.global.preference;
                // Both preference keys must exist; isFolded then picks which one applies. Example:
                // not folded and never-show-my-winning-hand true sends NoShowCards. If either key
                // is missing, the prompt falls through to the normal buttons.
                if (preference.HasField("general") && preference["general"].HasField("game-options")
                    && preference["general"]["game-options"].HasField("never-show-my-winning-hand") && preference["general"]["game-options"].HasField("never-show-i-fold")
                    && ((!isFolded && Format.ToBool(preference["general"]["game-options"]["never-show-my-winning-hand"])) || (isFolded && Format.ToBool(preference["general"]["game-options"]["never-show-i-fold"])))) {

                    gamesApiSelection.sendMessage_Selection(channel, "NoShowCards", -1);

                    MessageController.messageManager.nextDelayPacketTurn(channel);
                    return;
                }
            }
        }
        else if (lib_pokerrule.pokerrule.isAllinOrFold(channel) && Global.global.isNextPahseAccount()) {
            // The actions go to the all-in-or-fold buttons only when Fold is offered together with
            // RaiseTo, Bet or Call.
            foreach(JSONObject item in payload["actions"].list) {
                if (Format.ToString(item["flag"]) == "Fold") {
                    foreach(JSONObject item2 in payload["actions"].list) {
                        string flag = Format.ToString(item2["flag"]);
                        if (flag == "RaiseTo" || flag == "Bet" || flag == "Call") {
                            ATonBtnSel = true;
                            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setAOFLButtons(payload["actions"], AOFLButton.ACTION_MODE.NONE);
                        }
                    }
                }
            }
        }

        // A request that isn't a time-bank request cancels any parked action, so the replay check
        // below can only pass for time-bank requests.
        if (!payload.HasField("useTimeBank") || !Format.ToBool(payload["useTimeBank"])) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.SetField("sendTimeout", false);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.RemoveField("pendingAction");
        }

        // Replay path: a time-bank timeout was sent and the player chose while it was pending, so
        // sendMessage_Selection parked the choice. That choice goes out now, stamped with this
        // request's timestamp, and the flags are cleared. No buttons are shown. This send doesn't
        // update sendTimeStap.
        if (Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["reqSelection"]) && Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["sendTimeout"]) && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.HasField("pendingAction")) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["pendingAction"].SetField("timestamp", payload["timestamp"]);
            SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "Selection", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["pendingAction"]);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.SetField("reqSelection", false);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.SetField("sendTimeout", false);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.RemoveField("pendingAction");
            MessageController.messageManager.nextDelayPacketTurn(channel);
            return;
        }

        // Cleared here and set below only when Check is offered; sendMessage_SelectionTimeout
        // reads it to answer Check on a plain timeout.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isCheckAutoSend = false;
        if (!ATonBtnSel) {
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPerformedPreAction) {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPerformedPreAction = false;
            }

            // When WaitForBigBlind is offered, SitOut is removed from the actions. The payload is
            // replaced in place, so setGButtons sees the filtered list.
            bool isWaitingForBB = false;
            foreach(JSONObject action in payload["actions"].list) {
                if (Format.ToString(action["flag"]) == "WaitForBigBlind") {
                    isWaitingForBB = true;
                    break;
                }

            }
            if (isWaitingForBB) {
                JSONObject newActions = new JSONObject(JSONObject.Type.ARRAY);
                foreach(JSONObject action in payload["actions"].list) {
                    string action_flag = Format.ToString(action["flag"]);
                    if (action_flag != "SitOut") {
                        newActions.Add(action);
                    }
                }
                payload["actions"] = newActions.Copy();
            }
            // True when Call, RaiseTo or AllInRaise is among the offered actions.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bPreRaise = false;
            foreach (JSONObject action in payload["actions"].list) {
                if (Format.ToString(action["flag"]) == "Call" || Format.ToString(action["flag"]) == "RaiseTo" || Format.ToString(action["flag"]) == "AllInRaise") {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bPreRaise = true;
                }
            }
            foreach(JSONObject action in payload["actions"].list) {
                if (Format.ToString(action["flag"]) == "Check") {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isCheckAutoSend = true;
                }
            }
        }

        if (payload.HasField("effects") && payload["effects"].Count > 0) {
            if (!lib_pokerrule.pokerrule.isRushPoker(channel) && !lib_pokerrule.pokerrule.isFixed(channel)) {
                lib_pokerrule.pokerrule.isAllinOrFold(channel);
            }
        }

        // Marks the local seat as the seat to act and clears any turn status left from another
        // seat.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentSeat = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().turnSeatStatus = "";

        // A buy-in popup that is still open is closed before the turn starts.
        if (!Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().getHidden()) {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().CloseBuyInPopup(true, true);
        }

        PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();

        if (!ATonBtnSel) {
            // Defaults to 0 when the server sends no raiseCount.
            int raiseCount = payload.HasField("raiseCount") ? Format.ToInt(payload["raiseCount"]) : 0;
            // Time-bank requests don't rebuild the game buttons here; only ordinary requests pass
            // the actions, attributes and custom bet sizes on.
            if (!payload.HasField("useTimeBank") || !Format.ToBool(payload["useTimeBank"])) {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setGButtons(payload["actions"], payload["attributes"], payload["customBetSizes"], raiseCount);
            }
        }

        // Opens the request window and discards any parked action left from the previous request.
        // From here sendMessage_SelectionTimeout can set sendTimeout to start parking.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.SetField("reqSelection", true);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.SetField("sendTimeout", false);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.RemoveField("pendingAction");

        // Cleared again when the player's own SelectionResult arrives.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lastReqTimeBank = payload.HasField("useTimeBank") ? Format.ToBool(payload["useTimeBank"]) : false;
        if (payload.HasField("useTimeBank") && Format.ToBool(payload["useTimeBank"])) {
            // For a time-bank request, the server's timeout becomes the time-bank time and CtrUI
            // starts the time-bank display.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timeBankTime = Format.ToInt(payload["timeout"]);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().usingTimeBank = Format.ToBool(payload["useTimeBank"]);
            CtrUI.ctrUI.OnStartTimeBank(channel);
        }
        else {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRequestSelectionIng = true;
            int timeout = Format.ToInt(payload["timeout"]);
            // A zero timeout is raised to 1, so the timer animation always gets a positive
            // duration: 0 becomes 1, and 15 stays 15.
            if (timeout == 0) {
                timeout = 1;
            }
            playView.runTimerAnimation(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat, timeout, false);
            // Stores the time bank the server reports for later use; a missing or non-positive
            // value stores 0.
            if (payload.HasField("timeBank") && Format.ToInt(payload["timeBank"]) > 0) {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timeBankTime = Format.ToInt(payload["timeBank"]);
            }
            else {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timeBankTime = 0;
            }
        }

        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().setCurrentSeat(channel);
        // Cleared here as well, because the earlier reset sits inside the !ATonBtnSel block and is
        // skipped on the all-in-or-fold path.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPerformedPreAction) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPerformedPreAction = false;
        }

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Applies the server's report of one seat's action: it updates that seat's display, the pot
    /// and the local balance. When the seat is the local one, it also closes the turn, records
    /// blinds and antes, and hides the buttons.
    /// </summary>
    public void receiveMessage_SelectionResult(int channel, JSONObject payload) {
        int seat = Format.ToInt(payload["seat"]);
        // Missing fields fall back to an empty flag, a chip of 0 and a playerChip of -1. The -1
        // lets the checks below tell an absent balance from a real one.
        string actionFlag = payload.HasField("action") && payload["action"].HasField("flag") ? Format.ToString(payload["action"]["flag"]) : "";
        long chip = payload.HasField("action") && payload["action"].HasField("chip") ? Format.ToLong(payload["action"]["chip"]) : 0;
        long playerChip = payload.HasField("playerChip") ? Format.ToLong(payload["playerChip"]) : -1;

        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().turnSeatStatus = "";

        // Dismisses the system-wide alert unless it is set to stay until its wait time ends.
        if (Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().isOpened() && !Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().getKeepMsgUntilTimeWait()) {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(false, "", 0, "", null);
        }

        // The cap chip is shown only for the local seat.
        if (payload.HasField("capChip") && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat == seat) {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayerCapChip(seat, Format.ToLong(payload["capChip"]));
        }
        // A positive dead chip is stored as deadPot and shown in the main pot, and it is
        // subtracted from the payload's action chip. Example: chip 300 with deadChip 100 writes
        // 200 into the payload, while the local chip passed to setPlayerAction stays 300.
        if (payload.HasField("deadChip") && Format.ToLong(payload["deadChip"]) > 0) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().deadPot = Format.ToLong(payload["deadChip"]);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().showMainPotView(true, Format.ToLong(payload["deadChip"]));
            payload["action"].SetField("chip", chip - Format.ToLong(payload["deadChip"]));
        }
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayerAction(Format.ToInt(payload["seat"]), actionFlag, chip, playerChip);
        // At cash tables other than rush, another seat's playerChip sets isGetCard: a negative
        // value gives false and zero or more gives true. The seat view is refreshed only when the
        // value changes.
        if (lib_pokerrule.pokerrule.isCashGame(channel) && !lib_pokerrule.pokerrule.isRushPoker(channel) && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat != Format.ToInt(payload["seat"]) && payload.HasField("playerChip")) {
            bool prevGetCardCondition = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isGetCard;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isGetCard = Format.ToLong(payload["playerChip"]) < 0 ? false : true;
            if (prevGetCardCondition != Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isGetCard) {
                CtrUiSeat.ctrUiSeat.updateViewGetCardCondition(channel);
            }
        }
        // When chips moved or a dead pot exists, the displayed total is recomputed as the stored
        // totalPot plus every player's current bet.
        if ((chip > 0 || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().deadPot > 0)) {
            long totalPotToBe = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().totalPot + Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getAllPlayerBet();
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setTotalPot(totalPotToBe);
        }
        // The local balance follows the server's playerChip for the local seat.
        if (seat == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat && payload.HasField("playerChip")) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentBalance = Format.ToLong(payload["playerChip"]);
        }
        // The all-in suspense music stops when the local seat's result is PlayItSafe.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn) {
            if (payload.HasField("seat") && Format.ToInt(payload["seat"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat) {
                if (payload.HasField("action") && payload["action"].HasField("flag") && Format.ToString(payload["action"]["flag"]) == "PlayItSafe") {
                    lib_sound.sound.stopSound(inc_mode.SOUND_ALL_IN_SUSPENSE);
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAllInSuspenseMusicOn = false;
                }
            }
        }

        // For next-phase accounts with the all-in-or-fold layer, the local seat's forced bets and
        // show or no-show results bring its buttons up in PRE_ACTION mode.
        if (Global.global.isNextPahseAccount()) {
            if (payload.HasField("seat") && Format.ToInt(payload["seat"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat && lib_pokerrule.pokerrule.isAllinOrFold(channel)) {
                if (Format.ToString(payload["action"]["flag"]) == "SmallBlind" || 
                    Format.ToString(payload["action"]["flag"]) == "BigBlind" || 
                    Format.ToString(payload["action"]["flag"]) == "PostBlind" || 
                    Format.ToString(payload["action"]["flag"]) == "PostDead" || 
                    Format.ToString(payload["action"]["flag"]) == "ShowCards" ||
                    Format.ToString(payload["action"]["flag"]) == "NoShowCards") {
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startUpAOFLButtons(AOFLButton.ACTION_MODE.PRE_ACTION);
                }
            }
        }

        // Closes the local turn: the request, sent and time-bank flags are cleared.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat == seat) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRequestSelectionIng = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sendSelection = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lastReqTimeBank = false;

            string flag = Format.ToString(payload["action"]["flag"]);
            if (flag == "Fold") {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
                CtrUI.ctrUI.setClearHandStrengthText(channel);
                // A fold while sitState is 4 sets it to 2 and reports sitting out through CtrUI.
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState == 4) {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState = 2;
                    CtrUI.ctrUI.OnUserSittingOut(channel);
                }
                // Outside rush, a fold with SitOutNextHand checked asks to sit out, unless
                // getHaveCardsPlayerCount for this seat returns 2.
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "rush" && Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().getButtonChecked("SitOutNextHand") && Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getHaveCardsPlayerCount(Format.ToInt(payload["seat"])) != 2) {
                    GamesApiCo.gamesApiCo.send_TrySitOut(channel, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
                }
            }
            else if (flag == "SmallBlind") {
                // Blind amounts are recorded only while still 0, so the first blind posted sets
                // them; the ante below is overwritten every time.
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sblindAmount == 0) {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sblindAmount = Format.ToLong(payload["action"]["chip"]);
                }
            }
            else if (flag == "BigBlind") {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitFor = false;
                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount == 0) {
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount = Format.ToLong(payload["action"]["chip"]);
                }
            }
            else if (flag == "PostAnte") {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().anteAmount = Format.ToLong(payload["action"]["chip"]);
            }

            else if (flag == "WaitForBigBlind") {
                // Waiting for the big blind takes the player out of both the hand and the game;
                // SitOut only clears isParticipant.
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant = false;
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isgaming = false;
            }
            else if(flag == "SitOut") {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant = false;
            }

            // Hides the game and pre-action buttons and turns off this table's status in the
            // multi-table bar.
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownGButtons();
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownPButtons();
            Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().updateGameStatus(channel, "TurnOff", -1);
            // The cap chip is updated only for a participant who didn't fold and has a nonzero
            // balance; a result without capChip resets it.
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant) {
                if (Format.ToString(payload["action"]["flag"]) != "Fold" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentBalance != 0) {
                    if (payload.HasField("capChip")) {
                        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().capChip = Format.ToLong(payload["capChip"]);
                        CtrUI.ctrUI.updateCapChip(channel, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().capChip);
                    }
                    else {
                        CtrUI.ctrUI.resetCapChip(channel);
                    }
                }
            }
        }

        // In blitz satellites, the local seat's balance (when seated and not observing) sets the
        // FTW button amount.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite) {
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat == Format.ToInt(payload["seat"])) {
                if (!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved) {
                    if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0) {
                        long balance = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
                        CtrUI.ctrUI.setFtwButtonAmount(channel, balance);
                    }
                }
            }
        }

        // At tournaments, anteAmount is taken from a PostAnte by any seat, not only the local one;
        // both return paths advance the queue the same way.
        if (Format.ToString(payload["action"]["flag"]) == "PostAnte") {
            if (lib_pokerrule.pokerrule.isTournament(channel)) {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().anteAmount = Format.ToLong(payload["action"]["chip"]);
                MessageController.messageManager.nextDelayPacketTurn(channel);
                return;
            }
        }

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Builds {action:{flag[, chip]}, timestamp} and sends it as a Selection packet. It is parked
    /// instead during a time-bank timeout, and dropped if this turn already sent. A chip &lt;= 0
    /// leaves out the chip field, which is why callers pass -1 for flag-only actions.
    /// </summary>
    public void sendMessage_Selection(int channel, string actionFlag, long chip, string playEffectType = "") {
        JSONObject action = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject attribute = new JSONObject(JSONObject.Type.OBJECT);
        if (chip <= 0) {
            attribute.AddField("flag", actionFlag);
            action.AddField("action", attribute);
            action.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp);
        }
        else {
            // Both branches add the flag and the chip as a whole number; flooring a long leaves it
            // unchanged, so 250 is sent as 250 either way.
            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite || (lib_pokerrule.pokerrule.isCashCategory(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category) && !lib_pokerrule.pokerrule.isCageAndAllowedDigit(channel))) {
                long l_chip = (long)System.Math.Floor((decimal)chip);
                attribute.AddField("flag", actionFlag);
                attribute.AddField("chip", l_chip);
                action.AddField("action", attribute);
                action.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp);
            }
            else {
                decimal d_chip = (decimal)chip;
                attribute.AddField("flag", actionFlag);
                attribute.AddField("chip", (long)System.Math.Floor(d_chip));
                action.AddField("action", attribute);
                action.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp);
            }
        }

        // This check must stay before the timestamp guard. A time-bank timeout already set
        // sendTimeStap to the current timestamp, so the guard would drop the choice; instead it is
        // parked for receiveMessage_RequestSelection to send.
        if (Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["reqSelection"]) && Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["sendTimeout"])) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.AddField("pendingAction", action);
            return;
        }

        // One send per turn: when this turn's timestamp was already sent, by a Selection or a
        // SelectionTimeout, further calls such as a second click are ignored.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sendTimeStap == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp) {
            return;
        }
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRequestSelectionIng = false;

        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "Selection", action);
        // Records the timestamp just sent, which arms the guard above for the rest of this turn.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sendTimeStap = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp;
    }

    /// <summary>
    /// Sends a ShowCards selection listing the chosen cards; for example, cards 3 and 17 give
    /// "cards":[3, 17]. The JSON is built as text and the timestamp is written as a quoted string.
    /// It uses the same parking and once-per-turn guards as sendMessage_Selection but leaves
    /// isRequestSelectionIng unchanged.
    /// </summary>
    public void sendMessage_SelectionForShowCards(int channel, List<int> cards) {
        int[] showCards = cards.ToArray();
        JSONObject action = new JSONObject("{\"action\":{\"flag\":\"ShowCards\", \"cards\":[" + string.Join(", ", showCards) + "]}, \"timestamp\":\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp + "\"}", -2, false, false);

        if (Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["reqSelection"]) && Format.ToBool(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger["sendTimeout"])) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.AddField("pendingAction", action);
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sendTimeStap == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp) {
            return;
        }

        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "Selection", action);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sendTimeStap = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp;
    }

    public void sendMessage_SelectionTimeout(int channel, bool useTimeBank) {
        // ATonBtn-Selection-check 버튼 조건 체크
        if (useTimeBank == false && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isCheckAutoSend) {
            // isCheckAutoSend is set only when the request offered Check.
            gamesApiSelection.sendMessage_Selection(channel, "Check", -1);
            return;
        }
        // Reports the timeout and records the turn's timestamp, so ordinary selections later in
        // this turn are dropped by the guard in sendMessage_Selection.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTimeOut = true;
        
        JSONObject param = new JSONObject(JSONObject.Type.OBJECT);
        param.AddField("useTimeBank", useTimeBank);
        param.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp);
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "SelectionTimeout", param);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sendTimeStap = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp;

        // A time-bank timeout opens the parking window: reqSelection is still true from the
        // request, so choices made now wait in pendingAction.
        if (useTimeBank) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.SetField("sendTimeout", true);
        }
        // A plain timeout ends the turn, so the table's status in the multi-table bar is turned
        // off.
        if (!useTimeBank) {
            Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().updateGameStatus(channel, "TurnOff", -1);
        }
    }

    /// <summary>
    /// Shows the pre-action buttons, except for next-phase accounts while the all-in-or-fold layer
    /// is active.
    /// </summary>
    public void receiveMessage_PreActions(int channel, JSONObject payload) {
        if (Global.global.isNextPahseAccount()) {
            if (!lib_pokerrule.pokerrule.isAllinOrFold(channel)) {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setPButtons(payload["preActions"]);
            }
        }
        else {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setPButtons(payload["preActions"]);
        }

        MessageController.messageManager.nextDelayPacketTurn(channel);
    }

    /// <summary>
    /// Sends GiveUpPlayNow with the sit-out choices. Rush tables first reset the local seat and
    /// board layers.
    /// </summary>
    public void sendMessage_GiveUpPlayNow(int channel, bool isSendTimeStamp) {
        PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
        if (lib_pokerrule.pokerrule.isRushPoker(channel)) {
            playView.initLayerWithSeat(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().initLayer();
        }

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        bool sitOutNextHand = Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().getButtonChecked("SitOutNextHand");
        // The SitOutNextBB checkbox is read only at rush tables; elsewhere false is sent.
        bool sitOutNextBigBlind = lib_pokerrule.pokerrule.isRushPoker(channel) ? Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().getButtonChecked("SitOutNextBB") : false;
        // A blitz satellite with a reserved FTW always sends sitOutNextHand true, whatever the
        // checkbox shows.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw) {
            sitOutNextHand = true;
        }
        data.AddField("sitOutNextHand", sitOutNextHand);
        data.AddField("sitOutNextBigBlind", sitOutNextBigBlind);
        // The timestamp is included only when the caller asks for it.
        if (isSendTimeStamp) {
            data.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().playTimeStamp);
        }

        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "GiveUpPlayNow", data);
        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().updateGameStatus(channel, "TurnOff", -1);
    }
}
