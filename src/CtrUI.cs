/*
 * Routes server and button events for one table channel into that table's models and views, and
 * turns some of them into packets back to the server. Almost every method takes a channel index
 * and looks up Kpoker.kpoker.gView[channel]. From there it reads or writes the gameModel and
 * tournamentModel components, or drives the pad, player, table and animation views under GameView.
 * A hand runs from OnHandStart and OnUpdateHandNumber to OnHandFinished, which may wait for
 * animations before OnHandFinishedRun clears the hand and releases the next delayed packet through
 * MessageController. The sit-out flows keep their shared state in the BookView checkboxes
 * "SitOutNextHand" and "SitOutNextBB", which OnResponseHandResult later reports to the server. The
 * channel helpers scan Kpoker.kpoker.channelList entries by their "channel", "connectChannel",
 * "gameNumber" and "tableNumber" fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CtrUI : MonoBehaviour
{
    /// <summary>
    /// Singleton reference that Awake fills in. Other scripts, and several methods here, call
    /// through it, so it stays null until this component has woken. If more than one CtrUI exists,
    /// the last one to wake wins.
    /// </summary>
    public static CtrUI ctrUI;

    void Awake()
    {
        ctrUI = this;
    }

    /// <summary>
    /// Hands seat layout entirely to the channel's PlayView.
    /// </summary>
    public void OnSetPlayerView(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setPlayersSeat();
    }

    /// <summary>
    /// Restores the pad after the local player sits in. OnSetAllBButtonsDisabled(false) re-enables
    /// the B buttons and, for non-tournament 7-card games, also hides the wait-for-BB pre-action.
    /// The SitOutNextHand checkbox is cleared so the next ReadyForNextHand does not ask to sit out
    /// again.
    /// </summary>
    public void OnUserSitin(int channel, long chip, bool isOnlyStateUpdate = false)
    {
        this.OnSetAllBButtonsDisabled(channel, false);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextHand", false);
        // Only cash tables push the updated preferences to the game server here.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash")
        {
            AccountApi.accountApi.setUpdatePreferenceToGs();
        }
        // The all-in-or-fold pre-action buttons come up only for next-phase accounts that were the
        // original participant at an AOF table. A call that only updates state skips them, so they
        // are not raised a second time.
        if (Global.global.isNextPahseAccount() && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isOriginParticipant && lib_pokerrule.pokerrule.isAllinOrFold(channel) && !isOnlyStateUpdate)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startUpAOFLButtons(AOFLButton.ACTION_MODE.PRE_ACTION);
        }
    }

    /// <summary>
    /// Moves the local player into the sit-out UI. A player who is still waiting gets only a ReJoin
    /// button, and the rest of this method is skipped. OnHandFinishedRun switches a waiting player
    /// to ESS_SITOUT before calling here, so that path gets the full sit-out handling below.
    /// </summary>
    public void OnUserSittingOut(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState == KpokerConstants.SitState.ESS_WAITING)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("ReJoin", -1);
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownSButtons();

        // A timed-out player becomes a plain sit-out, so the timeout flag is dropped together with
        // the state change.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTimeOut = false;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState = KpokerConstants.SitState.ESS_SITOUT;

        PlayView plView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
        // Shows the "SitOut" action label on the local player's own seat.
        plView.setPlayerAction(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat, "SitOut", 0, -1, false);

        if (lib_pokerrule.pokerrule.isCapGame(channel))
        {
            // Cap games reset the cap-chip display on the table when the player leaves play.
            ctrUI.resetCapChip(channel);
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setAllBButtonsUnChecked();
        this.OnSetAllBButtonsDisabled(channel, true);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
        // Checking SitOutNextHand here means the next ReadyForNextHand packet reports
        // sitOutNextHand true. In rush games the SitOutNextBB box is cleared, so only one of the
        // two boxes stays set.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextHand", true);
        if (lib_pokerrule.pokerrule.isRushPoker(channel))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextBB", false);
        }
        // Only ring-style games without all-in-or-fold can offer a rebuy. Tournaments, blitz
        // satellites and AOF tables always get ImBack.
        if (!lib_pokerrule.pokerrule.isTournament(channel) && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite && !lib_pokerrule.pokerrule.isAllinOrFold(channel))
        {
            // The stack counts as too short when model_maxamount is below the big blind or below
            // minStakes. For example, with a big blind of 200, minStakes of 100 and a stack of
            // 150, 150 < 200, so Rebuy-In is shown.
            if (plView.player[Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat].GetComponent<PlayerArea>().model_maxamount < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount || plView.player[Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat].GetComponent<PlayerArea>().model_maxamount < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().minStakes)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("Rebuy-In", -1);
                // The B buttons are disabled again directly on the pad, so a player who must rebuy
                // cannot use them.
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().SetAllBButtonsDisabled(true);
            }
            else
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("ImBack", -1);
            }
        }
        else
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("ImBack", -1);
        }

        // The game, pre-action and book button groups are lowered last, after the S button has
        // been chosen.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownGButtons();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownPButtons();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownBookButton();
    }

    /// <summary>
    /// Clears the sit-out-next-hand box locally before asking the server to rejoin, so the next
    /// ready packet will not ask to sit out again.
    /// </summary>
    public void OnImBackBtnAction(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextHand", false);
        GamesApiConnect.gamesApiConnect.sendMessage_ReJoin(channel);
    }

    /// <summary>
    /// Handles the end of the player's action timer. A pending draw-bye show-cards choice is
    /// answered automatically with "NoShowCards". A timeout during Showdown is ignored.
    /// </summary>
    public void OnSelectionTimeOut(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isDrawByeShowCards)
        {
            GamesApiSelection.gamesApiSelection.sendMessage_Selection(channel, "NoShowCards", -1, "");
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().round == "Showdown")
        {
            return;
        }

        // From here on usingTimeBank is always true, so isUsedSelection below depends only on
        // lastReqTimeBank.
        if (!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().usingTimeBank)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().usingTimeBank = true;
        }

        // When lastReqTimeBank is true, isUsedSelection is false: the game buttons are lowered and
        // the timeout is sent with false. When it is false, the timeout is sent with true and the
        // game buttons stay up.
        bool isUsedSelection = !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lastReqTimeBank && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().usingTimeBank;
        if (!isUsedSelection)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownGButtons();

            GamesApiSelection.gamesApiSelection.sendMessage_SelectionTimeout(channel, isUsedSelection);
        }
        else
        {
            GamesApiSelection.gamesApiSelection.sendMessage_SelectionTimeout(channel, isUsedSelection);
        }
    }

    /// <summary>
    /// Resets the time-bank state for a channel. timebankTrigger is replaced with a new JSON
    /// object, not cleared in place. Note that "pendingAction" holds the text "null", not a JSON
    /// null.
    /// </summary>
    public void InitTimeBankModel(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger = new JSONObject();
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.AddField("reqSelection", false);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.AddField("sendTimeout", false);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timebankTrigger.AddField("pendingAction", "null");
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().usingTimeBank = false;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().lastReqTimeBank = false;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timeBankTime = 0;
    }

    public void OnStartTimeBank(int channel)
    {
    }

    /// <summary>
    /// Answers the end of a hand with a ReadyForNextHand packet. An unseated viewer (mySeat &lt; 0)
    /// or an empty timestamp sends nothing. The timestamp is echoed back unchanged.
    /// </summary>
    public void OnResponseHandResult(int channel, string timestamp)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0 || timestamp == "")
        {
            return;
        }

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);

        bool sitOutNextHand = Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().getButtonChecked("SitOutNextHand");
        // The next-big-blind box is read only in rush games; every other category reports false.
        bool sitOutNextBigBlind = lib_pokerrule.pokerrule.isRushPoker(channel) ? Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().getButtonChecked("SitOutNextBB") : false;

        // A blitz satellite with a reserved FTW always asks to sit out next hand, whatever the
        // checkbox says.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw)
            sitOutNextHand = true;

        data.AddField("sitOutNextHand", sitOutNextHand);
        data.AddField("sitOutNextBigBlind", sitOutNextBigBlind);
        data.AddField("timestamp", timestamp);

        // The packet goes out on the connection channel mapped from this table channel, not on the
        // table channel index itself.
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "ReadyForNextHand", data);
    }

    /// <summary>
    /// Waits sec seconds of scaled game time, then runs the end-of-hand cleanup. The state is not
    /// checked again after the wait.
    /// </summary>
    IEnumerator startAfterOnHandFinishedRun(int channel, int sec)
    {
        yield return new WaitForSeconds(sec);
        OnHandFinishedRun(channel);
    }

    /// <summary>
    /// Delays the end-of-hand cleanup while hand animations are still running. The checks run in
    /// order and the first match wins: a running show-cards/return-card animation has its state
    /// reset and waits 3 seconds; a running mystery-bounty knockout animation waits 6 seconds. With
    /// neither running, the cleanup runs at once.
    /// </summary>
    public void OnHandFinished(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().isRunningShowCardsAndReturnCardAnimation())
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().initRunningShowCardsAnimationState();
            StartCoroutine(startAfterOnHandFinishedRun(channel, 3));
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().isRunningBountyKoVillainAnimation())
        {
            StartCoroutine(startAfterOnHandFinishedRun(channel, 6));
            return;
        }

        OnHandFinishedRun(channel);
    }

    /// <summary>
    /// Clears all per-hand state: it updates stacks from the last chip counts, zeroes the pot, sets
    /// currentSeat to -1 (no one to act), resets the layers, drops the hole cards and clears the
    /// hand-strength and equity displays.
    /// </summary>
    public void OnHandFinishedRun(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().updateAmountByLastChips(channel);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().totalPot = 0;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentSeat = -1;
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().initLayer();
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().myHoleCards = null;
        ctrUI.setClearHandStrengthText(channel);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().unsetEquity();

        // A player still waiting when the hand ends is switched to ESS_SITOUT before
        // OnUserSittingOut runs, so that method goes past its waiting-only early return.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState == KpokerConstants.SitState.ESS_WAITING)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState = KpokerConstants.SitState.ESS_SITOUT;
            this.OnUserSittingOut(channel);
        }

        // Only a seated, non-observing player in a blitz satellite gets the ATM amount refreshed
        // from their current balance.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0)
        {
            long playerChip = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerBalance(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
            ctrUI.setAtmAmountForBlitzSatellite(channel, playerChip);
        }

        // Releases the next delayed packet for this channel only after the hand state above has
        // been cleared.
        MessageController.messageManager.nextDelayPacketTurn(channel);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isShowCards = false;
    }

    /// <summary>
    /// A hand number of 0 or below leaves the stored hand number and the last-hand button
    /// untouched.
    /// </summary>
    public void OnHandStart(int channel, int handNumber)
    {
        if (handNumber > 0)
        {
            this.OnUpdateHandNumber(channel, handNumber, false);
        }

        // Once a participant who is not sitting out is dealt in, the wait-for-BB pre-action that
        // selectionWaitForBB set up is hidden and isWaitFor is cleared.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState != KpokerConstants.SitState.ESS_SITOUT)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitFor = false;
        }
    }

    /// <summary>
    /// Stores the new hand number and decides whether the last-hand button is shown.
    /// prevTableNumber takes the previous hand number only when one exists. A finished update
    /// always moves it on; an unfinished one only fills it while it is still 0. For example, with
    /// handNumber 10, a finished call with 11 sets prevTableNumber to 10. A later unfinished call
    /// with 12 keeps 10.
    /// </summary>
    public void OnUpdateHandNumber(int channel, int handNumber, bool isUnfinished)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handNumber > 0)
        {
            if (!isUnfinished || (isUnfinished && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevTableNumber == 0))
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevTableNumber = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handNumber;
            }
        }
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handNumber = handNumber;

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setCurrentHand(handNumber);

        // The last-hand button is hidden when there is no previous hand yet. It is also hidden
        // when the player is unseated at a cash table, or seated but did not play the previous
        // hand outside rush. The seat is read from the Kpoker.kpoker.gameChannel view, not from
        // channel.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevTableNumber == 0 ||
           (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().mySeat < 0 &&
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash") ||
        (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().mySeat >= 0 && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevHandIsParticipant && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "rush"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().lastHand.gameObject.SetActive(false);
            return;
        }

        // This branch and the next both show the button and return. Together with the final line,
        // every case that passes the hide check ends with the button visible.
        if (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().mySeat < 0)
        {
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "sit-and-go" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "OnDemand" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().lastHand.gameObject.SetActive(true);
                return;
            }
        }

        if (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().mySeat >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().prevHandIsParticipant)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().lastHand.gameObject.SetActive(true);
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().lastHand.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the (title, subTitle) pair for a table. It returns ("error", "error") when the view
    /// or its gameModel is missing. Stakes of 0 fall back to the blinds: maxStakes to the big
    /// blind, minStakes to the small blind.
    /// </summary>
    public (string title, string subTitle) getTableTitle(int channel)
    {
        Transform gView = Kpoker.kpoker.gView[channel];

        if (Kpoker.kpoker.gView[channel] == null) return ("error", "error");


        var gameModel = gView.GetComponentInParent<gameModel>();
        if (gameModel == null) return ("error", "error");

        JSONObject st = Global.global.langGameView["status"];
        var maxStakes = gameModel.maxStakes == 0 ? gameModel.bblindAmount : gameModel.maxStakes;
        var minStakes = gameModel.minStakes == 0 ? gameModel.sblindAmount : gameModel.minStakes;

        string stated = "";
        string subTitlePot = "";
        string res2;

        // For rush tables the label starts with the entry index followed by " - ". An unknown
        // limitType adds no limit label.
        if (gameModel.category == "rush")
        {
            stated = stated + $"{gameModel.entryIndex} - ";
        }
        switch (gameModel.limitType)
        {
            case "fixed":
                stated = stated + Format.ToString(st["normal"]);
                break;
            case "no":
                stated = stated + Format.ToString(st["no_limit"]);
                break;
            case "pot":
                stated = stated + Format.ToString(st["pot_limit"]);
                break;
            case "all-in or fold":
                stated = stated + Format.ToString(st["all-in-or-fold"]);
                break;
            default: break;
        }

        // In fun mode the subtitle starts with the fun-mode label. The stakes that follow are
        // appended directly, with no separator.
        if (gameModel.mode == "fun")
        {
            subTitlePot = Format.ToString(st["fun_mode"]);//fun
        }

        if (minStakes != 0 && maxStakes != 0)
        {
            subTitlePot = subTitlePot + Format.CentLongFlexFormatWithCent(minStakes, gameModel.mode == "real", channel) + " / " + Format.CentLongFlexFormatWithCent(maxStakes, gameModel.mode == "real", channel);
        }
        // For cash games other than 7-card, this writes 0 into the model's anteAmount, so no ante
        // is ever shown for them. This is a change to the model, not only to the title.
        if (lib_pokerrule.pokerrule.isCashGame(channel) && !lib_pokerrule.pokerrule.is7Card(gameModel.gameType))
        {
            gameModel.anteAmount = 0;
        }
        if (gameModel.anteAmount > 0)subTitlePot = subTitlePot + ", " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Ante"]) + " " + Format.CentLongFlexFormatWithCent(gameModel.anteAmount, gameModel.mode == "real", channel);

        // A cap game's title gets " CAP " and the formatted cap amount appended.
        res2 = gameModel.tableTitle;
        if (lib_pokerrule.pokerrule.isCapGame(channel))
        {
            res2 = res2 + " CAP " + Format.CentLongFlexFormatWithCent(gameModel.capAmount, gameModel.mode == "real", channel);
        }


        // For cash and other non-tournament, non-rush tables the title is "tableTitle - limit".
        // The subtitle gets the game type and a number. For example, cash with game 12 and table 3
        // gives " (12T3)"; other categories give " (12)". A gameNumber of -1 adds no number.
        if (!lib_pokerrule.pokerrule.isTournament(channel) && gameModel.category != "rush")
        {
            res2 = res2 + " - " + stated;
            subTitlePot = subTitlePot + " " + lib_pokerrule.pokerrule.getTypeByGameType(gameModel.gameType);

            if (gameModel.gameNumber > -1)
            {
                if (gameModel.category == "cash")
                {
                    subTitlePot += $" ({gameModel.gameNumber}T{gameModel.tableNumber})";
                }
                else
                {
                    subTitlePot += $" ({gameModel.gameNumber})";
                }   
            }
        }
        else
        {
            // For tournament and rush tables, ", Table N" is added unless the game is rush or a
            // jackpot tournament.
            if (!lib_pokerrule.pokerrule.isRushPoker(channel) && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
            {
                res2 = res2 + $", Table {gameModel.tableNumber}";
            }

            res2 = res2 + " - ";
            res2 = res2 + stated;
            subTitlePot = subTitlePot + " " + lib_pokerrule.pokerrule.getTypeByGameType(gameModel.gameType);
            if (gameModel.gameNumber > -1)
            {
                subTitlePot += $" ({gameModel.gameNumber})";
            }
        }

        // Tournaments with a buy-in above 0 put the formatted total of buyInOrigin and
        // buyInFeeOrigin in front of the subtitle, followed by " - ".
        if (lib_pokerrule.pokerrule.isTournament(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>() != null)
        {
            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn > 0)
            {
                subTitlePot = Format.CentLongFlexFormatWithCent(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInOrigin + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFeeOrigin, gameModel.mode == "real") + " - " + subTitlePot;
            }
        }
        return (res2, subTitlePot);
    }

    /// <summary>
    /// Clears both the high and the low hand-strength texts on the pad.
    /// </summary>
    public void setClearHandStrengthText(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHandStrengthText("");
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setLowHandStrengthTextClear();
    }

    public void setHandStrengthText(int channel, string text)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHandStrengthText(text);
    }

    /// <summary>
    /// Passing false does nothing; text that was cleared earlier is not put back.
    /// </summary>
    public void setHandStrengthHidden(int channel, bool isHidden)
    {
        if (isHidden)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setHandStrengthText("");
        }
    }

    public void setLowHandStrengthText(int channel, string text)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setLowHandStrengthText(text);
    }

    /// <summary>
    /// Returns 0 for observers and unseated viewers. Otherwise it returns the local seat's amount
    /// from PlayView.
    /// </summary>
    public long ReturnMyPlayAmount(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0)
        {
            return 0;
        }

        return Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerAmount(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
    }

    /// <summary>
    /// Same guards as ReturnMyPlayAmount, but returns the local seat's current bet.
    /// </summary>
    public long ReturnMyBetAmount(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0)
        {
            return 0;
        }

        return Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getBetAmount(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
    }

    public void OnStartWinAmount(int channel, JSONObject winData)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setWinChip(winData);
    }

    /// <summary>
    /// Marks the player as waiting for the big blind and shows that pre-action. OnHandStart clears
    /// it again once a live participant is dealt in.
    /// </summary>
    public void selectionWaitForBB(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitFor = true;
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setCustomPreActionForWaitForBB();
    }

    /// <summary>
    /// Both branches pass the flag on to the pad. Only enabling also hides the wait-for-BB
    /// pre-action, and only at non-tournament 7-card tables.
    /// </summary>
    public void OnSetAllBButtonsDisabled(int channel, bool isDisabled)
    {
        if (!isDisabled)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().SetAllBButtonsDisabled(isDisabled);
            if (!lib_pokerrule.pokerrule.isTournament(channel) && lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().showCustomPreActionForWaitForBB(false);
            }
        }
        else
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().SetAllBButtonsDisabled(isDisabled);
        }
    }

    /// <summary>
    /// Sets the sit-out-next-hand box and keeps it exclusive with sit-out-next-BB. When it is
    /// checked and the player is not a participant, or is seated with a folded hand and no draw-bye
    /// show-cards pending, a TrySitOut is sent at once with mySeat as it stands.
    /// </summary>
    public void SetSitOutNextHandCheck(int channel, bool isCheck)
    {
        if (isCheck)
        {
            bool isSittingOut = !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant ||
                               (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat >= 0 &&
                                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat].GetComponent<PlayerArea>().model_isfold &&
                                !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isDrawByeShowCards);

            if (isSittingOut)
            {
                GamesApiCo.gamesApiCo.send_TrySitOut(channel, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat);
            }
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextHand", isCheck);

        // Only a check clears the other box, and that call passes false, so the two setters call
        // each other at most once.
        if (isCheck)
        {
            ctrUI.SetSitOutNextBbCheck(channel, false);
        }
    }

    /// <summary>
    /// Has an effect only at cash and rush tables. The BB box is shown as checked only for games
    /// other than 7-card, but checking it still clears sit-out-next-hand in every game type.
    /// </summary>
    public void SetSitOutNextBbCheck(int channel, bool isCheck)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "cash" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "rush")
        {
            return;
        }
        if (!lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().bookView.GetComponent<BookView>().setButtonChecked("SitOutNextBB", isCheck);
        }

        if (isCheck)
        {
            ctrUI.SetSitOutNextHandCheck(channel, false);
        }
    }

    /// <summary>
    /// Resets the pad and seats after the local player's seat is emptied. All button groups are
    /// lowered, unchecked and disabled. AOF tables for next-phase accounts also lower their AOFL
    /// buttons. Then the sit state returns to ESS_LIVE, the seat reservation is cleared (-1) and
    /// every seat is cleared.
    /// </summary>
    public void OnEmptySeat(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownGButtons();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownPButtons();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setAllBButtonsUnChecked();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownBookButton();
        this.OnSetAllBButtonsDisabled(channel, true);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownSButtons();
        if (Global.global.isNextPahseAccount() && lib_pokerrule.pokerrule.isAllinOrFold(channel))
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownAOFLButtons(false);
        }

        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState = KpokerConstants.SitState.ESS_LIVE;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat = -1;
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearSeatAll();
    }

    /// <summary>
    /// Like OnEmptySeat, but it also unchecks the P buttons. It leaves the book button and the AOFL
    /// buttons alone and clears only the seat playerNum.
    /// </summary>
    public void OnClearSitHere(int channel, int playerNum)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownGButtons();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownPButtons();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setAllBButtonsUnChecked();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setAllPButtonsUnChecked();
        this.OnSetAllBButtonsDisabled(channel, true);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownSButtons();


        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState = KpokerConstants.SitState.ESS_LIVE;
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat = -1;
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearSeat(playerNum);
    }

    public void reJackpotGame(int channel)
    {
        GamesApiConnect.gamesApiConnect.sendMessage_TryJoinWithJackpot(channel);
    }

    /// <summary>
    /// Unlocks tournament packet handling after the jackpot animation. When deal making is active,
    /// waiting and flagged, the deal popup opens and the next delayed packet is released at once.
    /// </summary>
    public void finishJackpotAnimation(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().packetLock = false;

        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealMaking
         && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().dealMakingWaiting
         && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDealMaking)
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiJackpotDealMakingPopup>().openPopup();
            MessageController.messageManager.nextDelayPacketTurn(channel);
            return;
        }

        // Otherwise the next packet is held back until tableView invokes this callback from
        // setJackpotPayout.
        tableView.CallbackSetJackpotPayout callback = () =>
        {
            MessageController.messageManager.nextDelayPacketTurn(channel);
        };

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setJackpotPayout(callback);
    }

    /// <summary>
    /// Shows the result of jackpot deal making as a system-wide alert and closes the deal popup.
    /// The six prize strings come from jackpotDealPrize. When the deal was accomplished, entries 3
    /// to 5 are used; when it was rejected, entries 0 to 2.
    /// </summary>
    public void showDealMakingAccomplished(int channel)
    {
        // Parses a "a / b" fraction: spaces are removed and the text is split on the slash, so "1
        // / 2" becomes 0.5. The text must contain exactly one slash so that both array slots are
        // filled.
        float getPrizeMultiplier(string prize)
        {
            string[] _prizeArr = new string[2];
            int _prizeIdx = 0;
            foreach (string _prize in prize.Replace(" ", "").Split("/"))
            {
                _prizeArr[_prizeIdx] = _prize;
                _prizeIdx++;
            }
            return float.Parse(_prizeArr[0]) / float.Parse(_prizeArr[1]);
        }
        var mode = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode;
        var jackpotPrize = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize;
        // The prize pool is read from the Kpoker.kpoker.gameChannel view's tournament model, not
        // from channel.
        var prizePool = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<tournamentModel>().prizePool;

        string[] _prizeList = new string[6];
        int _prizeIdx = 0;
        // Flattens the values of every prize object into _prizeList in the order they are
        // enumerated. Index positions carry meaning below, and at most six values fit.
        foreach (JSONObject _prize in jackpotPrize)
        {
            var values = _prize.ToDictionary().Values;
            foreach (string prizeList in values)
            {
                _prizeList[_prizeIdx] = prizeList;
                _prizeIdx++;
            }
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDealMakingAccomplished)
        {
            // Each place gets fraction × prizePool, truncated to long before formatting. For
            // example, "1/2" with a pool of 10000 gives 5000.
            var _firstPlace = Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(_prizeList[3]) * prizePool), mode == "real");
            var _secondPlace = Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(_prizeList[4]) * prizePool), mode == "real");
            var _thirdPlace = Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(_prizeList[5]) * prizePool), mode == "real");
            string prize = "1st - " + _firstPlace + ", 2nd - " + _secondPlace + ", 3rd - " + _thirdPlace;
            var acceptingDeal = Format.ToString(Global.global.langCommonMessage["GT-jackpot-all-deal"]);
            acceptingDeal = acceptingDeal.Replace("%1", prize);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, acceptingDeal, 20);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiJackpotDealMakingPopup>().closePopup();
        }
        else
        {
            var _firstPlace = Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(_prizeList[0]) * prizePool), mode == "real");
            var _secondPlace = Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(_prizeList[1]) * prizePool), mode == "real");
            var _thirdPlace = Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(_prizeList[2]) * prizePool), mode == "real");
            string prize = "1st - " + _firstPlace + ", 2nd - " + _secondPlace + ", 3rd - " + _thirdPlace;
            var rejectDeal = Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejact-deal"]);
            rejectDeal = rejectDeal.Replace("%1", prize);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, rejectDeal, 20);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiJackpotDealMakingPopup>().closePopup();
        }

        // Passes no callback, so no delayed packet is released from this path.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setJackpotPayout(null);
    }

    /// <summary>
    /// Opens the buy-in popup for a one-time top-up. It does nothing for unseated viewers.
    /// isOneTimeTopUp is set before the balance request, so the popup callbacks see it as true.
    /// </summary>
    public void OnBuyChipClickedForOneTimeTopUp(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0)
        {
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isOneTimeTopUp = true;

        JSONObject data = null;
        if (Kpoker.kpoker.gView[channel] != null)
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOn();

            // The spinner stays on until the fresh balance arrives. The popup is built inside the
            // callback so it shows the updated userAmount and currentBalance. Categories other
            // than cash and rush only turn the spinner off.
            GamesApiBalance.gamesApiBalance.RequestBalanceForCustomCallback(channel,
                () =>
                {
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();

                    switch (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category)
                    {
                        default:
                            break;
                        case "cash":
                            data = new JSONObject(JSONObject.Type.OBJECT);
                            data.AddField("channel", channel);
                            data.AddField("displayMin", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originDisplayMin.ToString());
                            data.AddField("displayMax", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originDisplayMax.ToString());
                            data.AddField("stakesText", Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableInfoView.GetComponent<TableInfoViewController>().GetStakesText(channel));
                            data.AddField("tableName", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle);
                            data.AddField("mode", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
                            data.AddField("userAmount", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount);
                            data.AddField("bblindAmount", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount);
                            data.AddField("buytimpStamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp);
                            // At all-in-or-fold tables the popup gets extra balance and
                            // reduce-chip fields, and its answer becomes a CashOut request instead
                            // of a top-up.
                            if (lib_pokerrule.pokerrule.isAllinOrFold(channel))
                            {
                                data.AddField("isAllinOrFold", lib_pokerrule.pokerrule.isAllinOrFold(channel));
                                data.AddField("isOneTimeTopUp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isOneTimeTopUp);
                                data.AddField("currentBalance", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentBalance);
                                data.AddField("currencyType", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType);
                                data.AddField("isAlwaysReduceChip", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAlwaysReduceChip);
                                try
                                {
                                    // Any exception thrown while opening the AOF popup is
                                    // swallowed, so the spinner, already off, is the only visible
                                    // trace.
                                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().OpenBuyInPopup(data, (obj) =>
                                    {
                                        bool isAlwaysReduceChip = false;
                                        long chipToCarry = 0;
                                        // Missing "continuous" or "chipToCarry" fields fall back
                                        // to false and 0 before the CashOut request is sent.
                                        if (obj.HasField("continuous"))
                                        {
                                            isAlwaysReduceChip = Format.ToBool(obj["continuous"]);
                                        }
                                        if (obj.HasField("chipToCarry"))
                                        {
                                            chipToCarry = Format.ToLong(obj["chipToCarry"]);
                                        }
                                        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isOneTimeTopUp)
                                        {
                                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isAlwaysReduceChip = isAlwaysReduceChip;
                                                 //One Time Top Up일 경우 서버에 따로 세팅하지 않는다.
                                        }
                                        GamesApiBuy.gamesApiBuy.sendMessage_CashOut(channel, isAlwaysReduceChip, chipToCarry);
                                    });
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                            else
                            {
                                // Outside AOF only a positive requestBuyChip sends a top-up. The
                                // amount is cast to int, so values above int.MaxValue are not
                                // passed through unchanged.
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().OpenBuyInPopup(data, (obj) =>
                                {
                                    long requestBuyChip = 0;
                                    if (obj.HasField("requestBuyChip"))
                                    {
                                        requestBuyChip = Format.ToLong(obj["requestBuyChip"]);
                                    }
                                    if (requestBuyChip > 0)
                                    {
                                        AccountApi.accountApi.SetOneTimeTopup(channel, (int)requestBuyChip);
                                    }
                                });
                            }

                            break;
                        // Rush tables build the same base fields as cash but never take the AOF
                        // CashOut path.
                        case "rush":
                            //One Time top up 처리
                            data = new JSONObject(JSONObject.Type.OBJECT);
                            data.AddField("channel", channel);
                            data.AddField("displayMin", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originDisplayMin.ToString());
                            data.AddField("displayMax", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originDisplayMax.ToString());
                            data.AddField("stakesText", Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableInfoView.GetComponent<TableInfoViewController>().GetStakesText(channel));
                            data.AddField("tableName", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle);
                            data.AddField("mode", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
                            data.AddField("userAmount", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount);
                            data.AddField("bblindAmount", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount);
                            data.AddField("buytimpStamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp);
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().OpenBuyInPopup(data, (obj) =>
                            {
                                long requestBuyChip = 0;
                                if (obj.HasField("requestBuyChip"))
                                {
                                    requestBuyChip = Format.ToLong(obj["requestBuyChip"]);
                                }
                                if (requestBuyChip > 0)
                                {
                                    AccountApi.accountApi.SetOneTimeTopup(channel, (int)requestBuyChip);
                                }
                            });
                            break;
                    }
                },
                null);
        }
    }

    /// <summary>
    /// Returns every pro-player entry whose "id" equals nickName; an empty list means no match.
    /// </summary>
    public List<JSONObject> IsProPlayer(string nickName = "")
    {
        return Kpoker.kpoker.GetProPlayerList()
            .FindAll(proPlayer =>
            Format.ToString(proPlayer["id"]) == nickName);
    }

    /// <summary>
    /// Finds the nearest connected channel below the given one. It wraps to the highest connected
    /// channel above when none is below, and returns -1 when no other entry has a connectChannel
    /// above 0. For example, with connected channels 1, 3 and 5, input 3 gives 1 and input 1 gives
    /// 5.
    /// </summary>
    public int getUpChannel(int channel)
    {
        int _min = -1;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject _eltChannel = Kpoker.kpoker.channelList[i];
            if (Format.ToInt(_eltChannel["channel"]) < channel && Format.ToInt(_eltChannel["channel"]) > _min && Format.ToInt(_eltChannel["connectChannel"]) > 0)
            {
                _min = Format.ToInt(_eltChannel["channel"]);
            }
        }

        if (_min < 0)
        {
            for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
            {
                JSONObject _eltChannel = Kpoker.kpoker.channelList[i];

                if (Format.ToInt(_eltChannel["channel"]) > channel && Format.ToInt(_eltChannel["channel"]) > _min && Format.ToInt(_eltChannel["connectChannel"]) > 0)
                {
                    _min = Format.ToInt(_eltChannel["channel"]);
                }
            }
        }

        if (_min < 0)
        {
            return -1;
        }

        return _min;
    }

    /// <summary>
    /// Mirror of getUpChannel: the nearest connected channel above, wrapping to the lowest
    /// connected one below. 9999 is the "not found" marker, so channel numbers of 9999 or more are
    /// never chosen. For example, with 1, 3 and 5 connected, input 3 gives 5 and input 5 gives 1.
    /// </summary>
    public int getDownChannel(int channel)
    {
        int _max = 9999;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject _eltChannel = Kpoker.kpoker.channelList[i];

            if (Format.ToInt(_eltChannel["channel"]) > channel && Format.ToInt(_eltChannel["channel"]) < _max && Format.ToInt(_eltChannel["connectChannel"]) > 0)
            {
                _max = Format.ToInt(_eltChannel["channel"]);
            }
        }

        if (_max == 9999)
        {
            for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
            {
                JSONObject _eltChannel = Kpoker.kpoker.channelList[i];

                if (Format.ToInt(_eltChannel["channel"]) < channel && Format.ToInt(_eltChannel["channel"]) < _max && Format.ToInt(_eltChannel["connectChannel"]) > 0)
                {
                    _max = Format.ToInt(_eltChannel["channel"]);
                }
            }
        }

        if (_max == 9999)
        {
            return -1;
        }

        return _max;
    }

    /// <summary>
    /// Returns the last connected entry in list order, not the highest number, or -1 when none is
    /// connected.
    /// </summary>
    public int getTopChannel()
    {
        int _topChannel = -1;
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject _eltChannel = Kpoker.kpoker.channelList[i];
            if (Format.ToInt(_eltChannel["connectChannel"]) > 0)
            {
                _topChannel = Format.ToInt(_eltChannel["channel"]);
            }
        }
        return _topChannel;
    }

    public void changeChannel(int channel)
    {
        Kpoker.kpoker.changeChannel(channel);
    }

    /// <summary>
    /// When several entries share the game number, the last one in the list wins; -1 means no
    /// match.
    /// </summary>
    public int getChannelwithGameNumber(int gameNumber)
    {
        int _channel = -1;
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject _eltChannel = Kpoker.kpoker.channelList[i];
            if (gameNumber == Format.ToInt(_eltChannel["gameNumber"]))
            {
                _channel = Format.ToInt(_eltChannel["channel"]);
            }
        }

        return _channel;
    }

    /// <summary>
    /// Same scan as getChannelwithGameNumber, but both game and table number must match.
    /// </summary>
    public int getChannelwithGameNumberAndTableNumber(int gameNumber, int tableNumber)
    {
        int _channel = -1;
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject _eltChannel = Kpoker.kpoker.channelList[i];
            if (gameNumber == Format.ToInt(_eltChannel["gameNumber"]) && tableNumber == Format.ToInt(_eltChannel["tableNumber"]))
            {
                _channel = Format.ToInt(_eltChannel["channel"]);
            }
        }
        return _channel;
    }

    /// <summary>
    /// Removes a table channel. The last remaining channel is never removed. For a connected
    /// channel the server is told first, and its timers, animations and delay queue are stopped
    /// before the entry leaves channelList.
    /// </summary>
    public void leaveChannel(int channel, bool isConnectedChannel = true)
    {
        if (Kpoker.kpoker.channelList.Count == 1)
        {
            return;
        }

        int _removeNumber = -1;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            if (channel == Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]))
            {
                _removeNumber = i;
                break;
            }
        }

        if (isConnectedChannel)
        {
            GamesApiConnect.gamesApiConnect.sendMessage_Leave(channel);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().stopTimersAndAnimations();
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().delayQueue.clearQueue();
        }

        Kpoker.kpoker.channelList.RemoveAt(_removeNumber);

        // After removal, the display switches to the last connected entry, if any. This happens
        // before this channel's view is removed.
        int _top = this.getTopChannel();
        if (isConnectedChannel && _top >= 0)
        {
            this.changeChannel(_top);
        }

        // Only a connected channel marks its bar slot "TurnOff". Every removal then destroys the
        // game view and clears the bar slot.
        if (isConnectedChannel)
            Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().updateGameStatus(channel, "TurnOff", -1);

        Kpoker.kpoker.removeGameView(channel);
        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().clearTable(channel);
    }

    /// <summary>
    /// Sends Leave for every listed channel. It leaves channelList, the views and the bar
    /// unchanged.
    /// </summary>
    public void leaveAllChannel()
    {
        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            int _eltChannel = Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]);
            GamesApiConnect.gamesApiConnect.sendMessage_Leave(_eltChannel);
        }
    }

    /// <summary>
    /// Like leaveChannel for a connected channel, but it sends no Leave and does not stop timers.
    /// It always switches to the first remaining entry, whether or not that entry is connected.
    /// </summary>
    public void leaveChannelWithoutLeaveMessage(int channel)
    {
        if (Kpoker.kpoker.channelList.Count == 1)
        {
            return;
        }

        int _removeNumber = -1;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            if (channel == Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]))
            {
                _removeNumber = i;
                break;
            }
        }

        Kpoker.kpoker.channelList.RemoveAt(_removeNumber);
        changeChannel(Format.ToInt(Kpoker.kpoker.channelList[0]["channel"]));
        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().updateGameStatus(channel, "TurnOff", -1);
        Kpoker.kpoker.removeGameView(channel);
        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().clearTable(channel);
    }

    public void SetAvatarWithSeat(int channel, int seat, string avatar)
    {
        // The second test uses Unity's bool conversion, which is also false for a destroyed
        // object.
        if (Kpoker.kpoker.gView[channel] != null && Kpoker.kpoker.gView[channel])
        {
            PlayView plView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();

            if (plView.player[seat] != null)
            {
                plView.player[seat].GetComponent<PlayerArea>().SetAvatar(avatar, false);
            }
        }
    }

    /// <summary>
    /// Refreshes the AOF pad button, then relabels the AOFL buttons from the "padbutton_new"
    /// language block: index 1 gets the fold text and index 2 the all-in text. When that block is
    /// missing, the labels are left as they were.
    /// </summary>
    public void setAOFLButton(int channel)
    {
        if (Kpoker.kpoker.gView[channel] != null)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().updateAOFButton();
        }

        var aofBtn = Global.global.langGameView["padbutton_new"];
        if (aofBtn != null)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().AOFLBtns[1].GetComponent<AOFLButton>().setText(Format.ToString(aofBtn["fold"]["text"]));

            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().AOFLBtns[2].GetComponent<AOFLButton>().setText(Format.ToString(aofBtn["slider_allin"]["text"]));
        }
    }

    public void AOFLBtnClicked(int channel, AOFLButton.BTN_MODE btnMode, AOFLButton.ACTION_MODE actionMode, bool isChecked = false)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().AOFLBtnClicked(btnMode, actionMode, isChecked);
    }

    /// <summary>
    /// Reports whether the channel's loading overlay is dimming the table.
    /// </summary>
    public bool isDim(int channel)
    {
        return Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().isDim();
    }

    /// <summary>
    /// Refreshes the shown amounts on both the player seats and the pad from the show-chips
    /// setting.
    /// </summary>
    public void setAllAmountWithShowChipsModel(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setAllAmountWithShowChipsModel();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setAllAmountWithShowChipsModel();
    }

    /// <summary>
    /// Can only turn finalTable off, never on. It is cleared when the model does not flag a final
    /// table, or when prizeArray has fewer entries than maxSeat. It is also cleared when the
    /// general/game-options/use-final-table preference is missing or false. For example, maxSeat 9
    /// with 6 prize entries clears it.
    /// </summary>
    public void setFinalTable(int channel)
    {
        if (!Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().finalTable ||
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray.Count < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxSeat ||
            Global.global.preference == null ||
            (!Global.global.preference.HasField("general")) ||
            (!Global.global.preference["general"].HasField("game-options")) ||
            (!Global.global.preference["general"]["game-options"].HasField("use-final-table")) ||
            (!Format.ToBool(Global.global.preference["general"]["game-options"]["use-final-table"])))
        {
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().finalTable = false;
        }
    }

    /// <summary>
    /// Asks a blitz-satellite player with a reserved FTW to confirm buying the zone prize; in any
    /// other state nothing happens. The message fills %1 with ftwValue formatted as real money and
    /// %2 with the ticket name, which is empty when the prize is not a Ticket. Triple spaces in the
    /// name become " + ".
    /// </summary>
    public void buyZonePrize(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw)
        {
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "GC-confirm-ftw";

            string guaranteedPrize = Format.ToString(Global.global.langCommonMessage["GC-confirm-ftw"]);
            string zonePrizeVaule =
                (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem != null &&
                Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem["type"]) == "Ticket") ?
                    Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem["value"]["name"]["text"]) :
                    "";
            zonePrizeVaule = zonePrizeVaule.Replace("   ", " + ");
            string ftwValue = Format.CentLongFlexFormatWithCent(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().ftwValue, true, -1);
            guaranteedPrize = guaranteedPrize.Replace("%1", ftwValue).Replace("%2", zonePrizeVaule);
            // Both callbacks clear the reservation, refresh the FTW button and reset mlKey. Only
            // the second one hides the pay label and sends BuyPrize with ftwValue.
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(guaranteedPrize, 101,
                () =>
                {
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw = false;
                    ctrUI.clickFtwBtn(channel, Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                }
                ,
                () =>
                {
                    Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().ftwLayer.GetComponent<FtwView>().payLabelBg.gameObject.SetActive(false);

                    GamesApiBuy.gamesApiBuy.sendMessage_BuyPrize(channel, Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().ftwValue);
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw = false;
                    ctrUI.clickFtwBtn(channel, Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "";
                }
                );
        }
    }

    public void updateTimeToShowTimerBySpeedType(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().updateTimeToShowTimerBySpeedType();
    }

    /// <summary>
    /// Passes the new cap amount to the table's cap-chip display.
    /// </summary>
    public void updateCapChip(int channel, long capChip)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().updateCapChip(capChip);
    }

    /// <summary>
    /// Clears the table's cap-chip display; OnUserSittingOut calls it for cap games.
    /// </summary>
    public void resetCapChip(int channel)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().resetCapChip();
    }

    /// <summary>
    /// Handles the waitlist button for next-phase accounts at non-tournament tables. A player
    /// already on the list (isWaitNumber above -1) is ignored. An unseated player without a
    /// reservation at a full table joins the list, sees the WaitList S button and gets the rail
    /// button refreshed. At a table with free seats, false is sent instead, and nothing changes on
    /// the pad.
    /// </summary>
    public void OnWaitlistButton(int channel)
    {
        if (!Global.global.isNextPahseAccount())
            return;
        
        if(lib_pokerrule.pokerrule.isTournament(channel) || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitNumber > -1)
        {
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxSeat == Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat < 0)
        {
            GamesApiDataSet.gamesApiDataSet.setScheduleWaitList(channel, true);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("WaitList", 0);
            CtrUiSeat.ctrUiSeat.updateRailTableButton(channel);
        }
        else if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat < 0)
        {
            GamesApiDataSet.gamesApiDataSet.setScheduleWaitList(channel, false);
        }
    }

    /// <summary>
    /// Shows LeaveWaitList under the same full-table, unseated, unreserved condition. It only
    /// updates the UI and sends nothing to the server.
    /// </summary>
    public void OnlLaveWaitlistButton(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxSeat == Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat < 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat < 0)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("LeaveWaitList", 0);
            CtrUiSeat.ctrUiSeat.updateRailTableButton(channel);
        }
    }

    /// <summary>
    /// Passes the player's chips to the FTW layer for its button amount.
    /// </summary>
    public void setFtwButtonAmount(int channel, long playerChip)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().ftwLayer.GetComponent<FtwView>().setFtwButtonAmount(playerChip);
    }


    /// <summary>
    /// Refreshes the FTW button from the reservation flag; buyZonePrize calls it after clearing the
    /// reservation.
    /// </summary>
    public void clickFtwBtn(int channel, bool isReservedFtw)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().ftwLayer.GetComponent<FtwView>().clickFtwBtn(isReservedFtw);
    }

    public void checkItmFinalTable(int channel)
    {
    }

    public void checkSyncBreakFinalTable(int channel)
    {
    }

    public void showBuyInButton(int channel, long chip = 0)
    {
    }

    /// <summary>
    /// Passes the ticket name, winning chip count and number of tickets won to the pad's ATM
    /// button.
    /// </summary>
    public void enableAtmBtnForBlitzSatellite(int channel,String ticketName, long winningTicketChips, int ticketNumWon)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().enableAtmBtnForBlitzSatellite(ticketName, winningTicketChips, ticketNumWon);
    }

    /// <summary>
    /// Called from OnHandFinishedRun with the local player's balance after each blitz-satellite
    /// hand.
    /// </summary>
    public void setAtmAmountForBlitzSatellite(int channel, long playerChip)
    {
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().ftwLayer.GetComponent<FtwView>().setAtmAmountForBlitzSatellite(playerChip);
    }

    /// <summary>
    /// True only at a table that was originally a final table with exactly two seated players.
    /// </summary>
    public bool isFinalHeadsUp(int channel)
    {
        int playerCount = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount();
        if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isFinalTableOrigin && playerCount == 2)
        {
            return true;
        }
        return false;
    }

    public void updateBountyPublishSnapshot(int channel)
    {
        // Skips the bounty snapshot update when the view has no animation view.
        if (Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView != null)
        {
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().updateBountyPublishSnapshot();
        }
    }
}
