/*
 * Manages the seat views of one poker table. It keeps an array of seat Transforms, each carrying a
 * PlayerArea, and forwards game events (seating, cards, bets, timers, chips, notes, bounties) to
 * the right seat by index. setPlayersSeat rebuilds the array from the game model's maxSeat, and
 * updatePlayersPosition rotates it on screen so the local player's seat comes first. Most calls
 * read the shared game model through Kpoker.kpoker.gView[getId()], so the channel must resolve,
 * from onChannel or the parent gameModel, before they run. Batch animations track pending seats in
 * a dictionary and fire their callback once it empties, while the bomb-pot dealer spin walks a
 * delay table with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PlayView : MonoBehaviour
{
    /// <summary>
    /// Returns the channel set by onChannel or cached in Start. While it still holds the -1
    /// default, it falls back to the nearest gameModel among the parents, so it works even if
    /// called before Start.
    /// </summary>
    public int getId()
    {
        if (channel < 0)
        {
            return GetComponentInParent<gameModel>().channel;
        }
        return channel;
    }

    /// <summary>
    /// Setting a channel here before Start keeps Start from replacing it with the parent model's
    /// channel.
    /// </summary>
    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    /// <summary>
    /// Prefab cloned once per seat by setPlayersSeat.
    /// </summary>
    public Transform playerArea;
    public Transform dealerChip;
    public Transform padView;
    public Transform avatarWheel;
    /// <summary>
    /// Seat views indexed by seat number; entry i is the PlayerArea initialised with i. Most
    /// methods index this directly with a server seat number, so that number must be below the
    /// array length.
    /// </summary>
    public Transform[] player;

    public void OnClick()
    {

    }

    /// <summary>
    /// -1 means no channel has been set yet; see getId.
    /// </summary>
    private int channel = -1;

    /// <summary>
    /// Caches the parent model's channel only when onChannel has not already set one.
    /// </summary>
    void Start()
    {
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }
    }

    /// <summary>
    /// Reinitialises every seat with its own index, then stops all turn timers so no countdown
    /// survives the reset.
    /// </summary>
    public void initLayer()
    {
        for (int index = 0; index < player.Length; index++)
        {
            player[index].GetComponent<PlayerArea>().initLayer(index);
        }

        stopAllPlayersTimer();
    }

    /// <summary>
    /// A negative seat skips the reinitialisation, but the dealer chip is hidden in either case.
    /// </summary>
    public void initLayerWithSeat(int seat)
    {
        if (seat >= 0)
        {
            player[seat].GetComponent<PlayerArea>().initLayer(seat);
        }
        setDealerHidden(true);
    }
    /// <summary>
    /// Destroys every current seat object. A null array, as before any setup, is a no-op.
    /// setPlayersSeat replaces the array right after calling this.
    /// </summary>
    public void initPlayer()
    {
        if (player == null)
        {
            return;
        }
        foreach (Transform playerView in player)
        {
            Destroy(playerView.gameObject);
        }
        stopAllPlayersTimer();
    }

    public void setPlayersSeat()
    {
        // Old seat objects are destroyed before the array reference is replaced below, so the
        // previous layout does not stay in the scene.
        initPlayer();
        //가용좌석 설정
        player = new Transform[Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat];

        // Each new seat is parented under this view, initialised with its index and placed at the
        // layout slot for maxSeat seats. It is shown as empty (info box off, empty box on) until
        // seat data arrives.
        for (int index = 0; index < player.Length; index++)
        {
            player[index] = Instantiate(playerArea);
            player[index].transform.parent = transform;
            player[index].GetComponent<PlayerArea>().initLayer(index);
            player[index].GetComponent<PlayerArea>().transform.localPosition = inc_position.getPlayerAreaPosition(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, index);
            player[index].GetComponent<PlayerArea>().playerBox.GetComponent<PlayerBox>().infoBox.gameObject.SetActive(false);
            player[index].GetComponent<PlayerArea>().playerBox.GetComponent<PlayerBox>().emptyBox.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rotates the layout so seat mySeat takes screen slot 0 and the following seats take slots 1,
    /// 2 and so on, wrapping at the array end. Example with 6 seats and mySeat 4: seats 4, 5, 0, 1,
    /// 2, 3 get slots 0 to 5. A mySeat of 0 or below leaves seat 0 in slot 0.
    /// </summary>
    public void updatePlayersPosition(bool isUnfinished)
    {
        // 시트가 바뀔 일이 없는 경우.

        int playerSeat = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat > 0 ? Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat : 0;
        int firstPosi = 0;

        for (int index = 0; index < player.Length; index++)
        {
            firstPosi = firstPosi % player.Length == 0 ? 0 : firstPosi;
            // Wraps the seat index back to 0 after the last seat, so every seat is visited exactly
            // once.
            if (playerSeat == player.Length)
            {
                playerSeat = 0;
            }
            player[playerSeat].GetComponent<PlayerArea>().transform.localPosition = inc_position.getPlayerAreaPosition(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, firstPosi);
            // The seat's PlayerArea is also told its screen slot, alongside the localPosition set
            // on the line above.
            player[playerSeat].GetComponent<PlayerArea>().setPlayerPosition(firstPosi, isUnfinished);
            playerSeat++;
            firstPosi++;
        }
    }

    // 결과 후 시트 변경되는 룰인 경우.
    public void setPlayersPosition(bool isUnfinished)
    {
        // Uses the same rotation as updatePlayersPosition.
        updatePlayersPosition(isUnfinished);
    }

    /// <summary>
    /// Applies one seat payload. If the payload's seat is the local player's seated or reserved
    /// seat, all seats are soft-cleared first. In cash games other than rush, an unreserved seat
    /// belonging to someone else with a chip field also updates the model's isGetCard. The table
    /// info X button is toggled at the end in every case.
    /// </summary>
    public void setPlayersSeatState(JSONObject _sitter)
    {
        // playerNum indexes player below with no bounds check, so the payload seat must be within
        // maxSeat.
        int playerNum = SocketController.socketManager.getPayloadParseInt(_sitter["seat"]);


        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == playerNum || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().reservedSeat == playerNum)
        {
            // clearSeat(false) on every seat, before the local player's seat is redrawn from this
            // payload.
            clearSeatAll();
        }

        player[playerNum].GetComponent<PlayerArea>().setPlayerSeatState(_sitter);


        if (_sitter.HasField("reserved") && !Format.ToBool(_sitter["reserved"]) && lib_pokerrule.pokerrule.isCashGame(getId()) && !lib_pokerrule.pokerrule.isRushPoker(getId()) && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat != playerNum)
        {
            if (_sitter.HasField("chip"))
            {
                // A negative chip gives false; zero or more gives true. Example: chip -1 gives
                // false, chip 0 gives true.
                Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isGetCard = Format.ToLong(_sitter["chip"]) < 0 ? false : true;
                CtrUiSeat.ctrUiSeat.updateViewGetCardCondition(getId());
            }
        }

        Kpoker.kpoker.tableInfoView.GetComponent<TableInfoViewController>().toggleXButton();
    }

    public void setCardPosition()
    {
        for (int i = 0; i < player.Length; i++)
        {
            player[i].GetComponent<PlayerArea>().setCardPosition();
        }
    }

    public delegate void callbackGetCard(int playerNum);

    /// <summary>
    /// Copies the JSON card list into a string array in order; an empty list gives an empty array.
    /// The array goes to the seat's PlayerArea. The wrapping lambda lets callers omit the callback
    /// without the seat receiving null.
    /// </summary>
    public void GetCard(int seatNumber, JSONObject cards, callbackGetCard _callback = null, bool isUnfinished = false)
    {
        PlayerArea playerObj = player[seatNumber].GetComponent<PlayerArea>();

        string[] cardArr = new string[cards.list.Count];
        int i = 0;
        foreach (JSONObject card in cards.list)
        {
            cardArr[i] = Format.ToString(card);
            i++;
        }

        playerObj.GetCard(cardArr, (int playerNum) =>
        {
            if (_callback != null)
            {
                _callback(playerNum);
            }
        }, isUnfinished);
    }

    public void flipCard(int seatNumber, JSONObject cards)
    {
        // No completion callback is passed to the seat's flip.
        player[seatNumber].GetComponent<PlayerArea>().flipCard(cards, null);
    }

    public void spotLightMoveTo(int seatNumber)
    {

    }

    public void setPlayerOn(int playerNum, bool isTrue)
    {
        // Null entries are skipped, so a missing seat is ignored.
        if (player[playerNum] != null)
        {
            player[playerNum].GetComponent<PlayerArea>().setPlayerOn(isTrue);
        }
    }

    /// <summary>
    /// Resets each seat's player box. There is no null check, so every entry must exist.
    /// </summary>
    public void startTableSetting()
    {
        foreach (Transform playerView in player)
        {
            playerView.GetComponent<PlayerArea>().initPlayerBox();
        }
    }

    /// <summary>
    /// Removes any note shown on the seat, then hard-clears it. In the rush category it also blanks
    /// externalId, which moveInSeatsForRush uses to decide which seats stay visible.
    /// </summary>
    public void clearSeat(int seatNumber)
    {
        if (player[seatNumber] != null)
        {
            PlayerArea playAreaScr = player[seatNumber].GetComponent<PlayerArea>();
            playAreaScr.setNoteInfo("", "Remove", false);
            playAreaScr.clearSeat(true);
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().category == "rush")
            {
                playAreaScr.externalId = "";
            }
        }
    }

    /// <summary>
    /// Calls clearSeat(false) on every seat. Unlike clearSeat, it does not remove notes or reset
    /// externalId.
    /// </summary>
    public void clearSeatAll()
    {
        foreach (Transform playerView in player)
        {
            PlayerArea playerViewScr = playerView.GetComponent<PlayerArea>();
            playerViewScr.clearSeat(false);
        }

    }

    /// <summary>
    /// Lifts the join restriction and hard-clears each seat. In rush it also blanks externalId and
    /// turns the seat back on.
    /// </summary>
    public void clearSeatForceAll()
    {
        foreach (Transform playerView in player)
        {
            PlayerArea playerViewScr = playerView.GetComponent<PlayerArea>();
            playerViewScr.setJoinRestriction(false);
            playerViewScr.clearSeat(true);
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().category == "rush")
            {
                playerViewScr.externalId = "";
                playerViewScr.setPlayerOn(true);
            }
        }
    }

    /// <summary>
    /// A negative seat number is ignored, so the chip stays where it was.
    /// </summary>
    public void setDealer(int seatNumber)
    {
        if (seatNumber < 0)
        {
            return;
        }
        dealerChip.GetComponent<DealerChip>().setDealer(seatNumber);
    }

    public void setDealerHidden(bool isHidden)
    {
        dealerChip.GetComponent<DealerChip>().setDealerHidden(isHidden);
    }

    /// <summary>
    /// Animates the dealer chip hopping around the occupied seats, one hop per entry of a delay
    /// table. The hops slow down toward the end, the chip lands on dealerSeat, and then callback
    /// runs. Requires at least one occupied seat, because the participant count is used as a
    /// divisor below.
    /// </summary>
    public void startDealerRoundForBombPot(int dealerSeat, CallbackStartDealerRoundForBombPot callback)
    {
        int cid = this.getId();

        // Lists the occupied seat indices in seat order.
        List<int> participantSeats = new List<int>();
        int participantsLength;

        // The dealer's position within participantSeats, or -1 if the dealer seat is not occupied.
        int dealerSeatIndex = -1;

        for (int i = 0; i < player.Length; i++)
        {
            if (player[i].GetComponent<PlayerArea>().model_isSeat == true)
            {
                participantSeats.Add(i);

                if (dealerSeat == i)
                {
                    dealerSeatIndex = participantSeats.Count - 1;
                }
            }
        }

        participantsLength = participantSeats.Count;
        // Random starting participant. Range(1, 100) gives 1 to 99, reduced modulo the participant
        // count.
        int aniStartCardSeat = UnityEngine.Random.Range(1, 100) % participantsLength;

        // Per-hop delays in seconds. Each hop moves the chip one participant forward, so the
        // table's length decides where the chip stops.
        List<float> timeArray = new List<float>() { 0.25f, 0.19f, 0.12f, 0.07f, 0.07f, 0.06f, 0.06f, 0.05f, 0.05f, 0.05f, 0.04f, 0.04f, 0.038f, 0.038f, 0.038f, 0.038f, 0.038f,
            0.038f, 0.038f, 0.038f, 0.038f, 0.038f, 0.039f, 0.04f, 0.05f, 0.06f, 0.07f, 0.08f, 0.08f, 0.08f, 0.09f, 0.09f, 0.1f, 0.11f, 0.12f, 0.12f, 0.13f, 0.13f, 0.14f,
            0.15f, 0.17f, 0.17f, 0.19f, 0.2f, 0.3f, 0.4f, 0.44f, 0.4f, 0.4f, 0.44f };

        // The participant index the chip would reach after one hop per table entry from the start.
        int roundIndex = (aniStartCardSeat + timeArray.Count) % participantsLength;
        int stopLength = 0;
        // stopLength becomes the forward distance from roundIndex to the dealer. Together with the
        // increment below, it is the number of extra hops that make the final hop land on the
        // dealer.
        if (roundIndex < dealerSeatIndex)
        {
            stopLength = dealerSeatIndex - roundIndex;
        }
        else if (roundIndex > dealerSeatIndex)
        {
            stopLength = dealerSeatIndex + (participantsLength - roundIndex);
        }
        // Example: 5 participants, start 2 and 50 table entries give roundIndex 52 % 5 = 2. A
        // dealer index of 4 gives stopLength 2, then 3, and 53 hops. The hops show positions 2
        // through 54, and 54 % 5 = 4. If the dealer seat is unoccupied (-1), the same arithmetic
        // lands on the last participant.
        stopLength++;
        for (int s = 0; s < stopLength; s++)
        {
            // Extra hops are inserted at index 13, inside the run of 0.038-second entries, so the
            // added distance does not change the slowing finish.
            timeArray.Insert(13, 0.038f);
        }

        int aniIndex = 0;

        // Waits one delay, advances aniIndex, then shows the next hop. It shares the captured
        // locals with roundDealerAniTimeout, so the hops run strictly in sequence.
        IEnumerator BombpotDealerAni(float sec)
        {
            yield return new WaitForSeconds(sec);
            aniIndex++;

            roundDealerAniTimeout();

        }

        // Shows the chip on the current participant and advances the start pointer with
        // wraparound. It is called once per table entry, so the total number of hops equals
        // timeArray.Count.
        void roundDealerAniTimeout()
        {
            // The delay is read before the end check, so the last entry's delay is never waited
            // on.
            float sec = timeArray[aniIndex];
            setDealer(participantSeats[aniStartCardSeat]);
            aniStartCardSeat++;

            if (aniStartCardSeat > participantsLength - 1)
            {
                aniStartCardSeat = 0;
            }

            // On the final entry the frame animation is finished and callback is invoked instead
            // of scheduling another hop. In both branches the sound is started only if it is not
            // already playing.
            if (aniIndex == timeArray.Count - 1)
            {
                if (lib_sound.sound.isSoundPlaying((int)lib_sound.Sound.bombPotDealer) == false)
                {
                    lib_sound.sound.playSound(this.getId(), (int)lib_sound.Sound.bombPotDealer); // dealer shot amimation sounds.
                }
                dealerChip.GetComponent<DealerChip>().onFinishedFrameAnimation();
                callback();
            }
            else if (aniIndex < timeArray.Count - 1)
            {
                if (lib_sound.sound.isSoundPlaying((int)lib_sound.Sound.bombPotDealer) == false)
                {
                    lib_sound.sound.playSound(this.getId(), (int)lib_sound.Sound.bombPotDealer); // dealer shot amimation sounds.
                }
                // The latest hop coroutine is kept so stopTimersAndAnimations can halt the spin. A
                // spin halted this way never calls callback.
                bombpotDealerAniObj = this.StartCoroutine(BombpotDealerAni(sec));
            }
        }

        roundDealerAniTimeout();
    }
    private Coroutine bombpotDealerAniObj = null;
    public delegate void CallbackStartDealerRoundForBombPot();
    private CallbackStartDealerRoundForBombPot startDealerRoundForBombPotCallback;

    /// <summary>
    /// Clears the model's handEquites, then each existing seat's play-it-safe display.
    /// </summary>
    public void unsetPlayItSafeAction()
    {
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().handEquites.Clear();
        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                player[index].GetComponent<PlayerArea>().unsetPlayItSafeAction();
            }
        }
    }

    /// <summary>
    /// RunItOnce and RunItTwice change nothing on the seat. PlayItSafe shows the safe action, with
    /// a sound only on the local player's seat, and neither moves chips nor stops the timer. Every
    /// other action places chips when betChip is positive, updates the seat and stops its timer.
    /// </summary>
    public void setPlayerAction(int playerNum, string str, long betChip, long playerAmount, bool isLast = false)
    {
        if (player[playerNum] == null)
        {
            return;
        }
        PlayerArea playArea = player[playerNum].GetComponent<PlayerArea>();
        if (str == "RunItOnce" || str == "RunItTwice")
        {
            return;
        }

        if (str == "PlayItSafe")
        {
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == playerNum)
            {
                lib_sound.sound.playSound(this.getId(), (int)lib_sound.Sound.playItSafe);
            }
            playArea.setPlayItSafeAction(betChip);
            return;
        }

        if (betChip > 0L)
        {
            this.betChip(playerNum, str, betChip, false);
        }
        playArea.setPlayerAction(str, playerAmount, betChip);
        stopTimerAnimation(playerNum);
    }

    public void stopTimerAnimation(int playerNum)
    {
        // There is no null check, so the seat must exist.
        player[playerNum].GetComponent<PlayerArea>().stopTimerAnimation();
    }

    public void betChip(int playerNum, string btnFlag, long bet, bool isUnfinished)
    {
        if (player[playerNum] != null)
        {
            player[playerNum].GetComponent<PlayerArea>().betChip(btnFlag, bet, isUnfinished);
        }
    }

    /// <summary>
    /// Reads seat, betChip and playerChip from the payload and hands the uncalled chips back to
    /// that seat.
    /// </summary>
    public void returnChip(JSONObject unCallData)
    {
        int playerNum = Format.ToInt(unCallData["seat"]);
        if (player[playerNum] != null)
        {
            player[playerNum].GetComponent<PlayerArea>().returnChip(Format.ToLong(unCallData["betChip"]), Format.ToLong(unCallData["playerChip"]));
        }
    }

    public delegate void CallbackCollectChip();

    /// <summary>
    /// Every non-null seat is registered as pending before any collection starts. Because of this,
    /// a seat that finishes synchronously cannot empty the set early. Each completion removes the
    /// seat number it reports, which must equal its index as set by initLayer. The callback runs
    /// once, when the last seat reports, and never runs if there are no seats.
    /// </summary>
    public void collectChip(bool isAnimation, CallbackCollectChip _callback)
    {
        Dictionary<int, string> reqCollectChip = new Dictionary<int, string>();
        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                reqCollectChip.Add(index, "reqCollectChipAni");
            }
        }

        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                player[index].GetComponent<PlayerArea>().collectChip(isAnimation, (int playerNumber) =>
                {
                    reqCollectChip.Remove(playerNumber);

                    if (reqCollectChip.Count == 0)
                    {
                        _callback();
                    }
                });
            }
        }
    }

    /// <summary>
    /// A null seat counts as having no running timer.
    /// </summary>
    public bool isRunningTimer(int playerNum)
    {
        if (player[playerNum] == null)
        {
            return false;
        }
        return player[playerNum].GetComponent<PlayerArea>().isRunningTimer();
    }

    /// <summary>
    /// True only while the timer runs and the seat is also flagged as being on rebuy.
    /// </summary>
    public bool isRunningTimerForRebuy(int playerNum)
    {
        if (player[playerNum] == null)
        {
            return false;
        }
        return player[playerNum].GetComponent<PlayerArea>().isRunningTimer() && player[playerNum].GetComponent<PlayerArea>().isSeatsOnRebuy;
    }

    /// <summary>
    /// Iterates every entry without a null check.
    /// </summary>
    public void stopAllPlayersTimer()
    {
        foreach (Transform _seat in player)
        {
            _seat.GetComponent<PlayerArea>().stopTimerAnimation();
        }
    }
    public void setFocuse(int playerNum, bool isNoSound)
    {
        player[playerNum].GetComponent<PlayerArea>().setFocuse(isNoSound);
    }

    /// <summary>
    /// Keeps one turn timer running at a time: it stops all timers, focuses the seat with sound,
    /// then starts its timer. The second runTimerAnimation argument is false here and true in the
    /// sit-out time bank variant.
    /// </summary>
    public void runTimerAnimation(int playerNum, int time, bool isSeatsOnRebuy = false)
    {
        stopAllPlayersTimer();
        setFocuse(playerNum, false);
        player[playerNum].GetComponent<PlayerArea>().runTimerAnimation(time, false, isSeatsOnRebuy);
    }

    public void RunTimerAnimationForSitOutTimeBank(int playerNum, int time)
    {
        stopAllPlayersTimer();
        setFocuse(playerNum, false);
        player[playerNum].GetComponent<PlayerArea>().runTimerAnimation(time, true, false);
    }

    public void updateAmount(int playerNum, long buyInAmount)
    {
        player[playerNum].GetComponent<PlayerArea>().updateAmount(buyInAmount);
    }

    /// <summary>
    /// Returns early when the model has no lastChips. For each seat whose index appears in
    /// lastChips as a string key, the seat's amount is set and its play-it-safe display cleared.
    /// </summary>
    public void updateAmountByLastChips(int channel)
    {
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lastChips == null)
        {
            return;
        }
        for (int i = 0; i < player.Length; i++)
        {
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lastChips.HasField(i.ToString()))
            {
                PlayerArea playerArea = player[i].GetComponent<PlayerArea>();
                playerArea.updateAmount(Format.ToLong(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lastChips[i.ToString()]));
                playerArea.unsetPlayItSafeAction();
                // In cash games other than rush, every other seat present in lastChips overwrites
                // isGetCard (a negative chip gives false). The seat UI refreshes only when the
                // value flips, and the last such seat in index order decides the final value.
                if (lib_pokerrule.pokerrule.isCashGame(getId()) && !lib_pokerrule.pokerrule.isRushPoker(getId()) && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat != i)
                {
                    bool old = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isGetCard;
                    Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isGetCard = Format.ToLong(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lastChips[i.ToString()]) < 0 ? false : true;
                    if (old != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isGetCard)
                    {
                        CtrUiSeat.ctrUiSeat.updateViewGetCardCondition(getId());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 when the array or the seat is missing.
    /// </summary>
    public long getPlayerAmount(int playerNum)
    {
        if (player != null && player[playerNum] != null)
        {
            return player[playerNum].GetComponent<PlayerArea>().getPlayerAmount();
        }
        return 0L;
    }

    public long getBetAmount(int playerNum)
    {
        if (player[playerNum] != null)
        {
            return player[playerNum].GetComponent<PlayerArea>().getBetAmount();
        }
        return 0L;
    }

    /// <summary>
    /// Sums the bets of every seat. Entries must be non-null.
    /// </summary>
    public long getAllPlayerBet()
    {
        long bet = 0;
        for (int index = 0; index < player.Length; index++)
        {
            PlayerArea playerView = player[index].GetComponent<PlayerArea>();
            bet += playerView.getBetAmount();
        }
        return bet;
    }

    /// <summary>
    /// The beast-point alert appears only when the preference general / other-options /
    /// show-beast-points is true. A null preference object suppresses it.
    /// </summary>
    public void alertBeastPoints(int seat, int points)
    {
        if (player[seat] != null)
        {
            if (Global.global.preference != null && Format.ToBool(Global.global.preference["general"]["other-options"]["show-beast-points"]) == true)
            {
                player[seat].GetComponent<PlayerArea>().alertBeastPoints(points);
            }
        }
    }

    public bool getOpenCard(int playerNum)
    {
        // A null seat counts as not showing its cards.
        return player[playerNum] != null && player[playerNum].GetComponent<PlayerArea>().getOpenCard();
    }

    /// <summary>
    /// An empty seat array ignores the win data. Otherwise the payload seat indexes the array
    /// directly.
    /// </summary>
    public void setWinChip(JSONObject winData)
    {
        int seatNumber = Format.ToInt(winData["seat"]);
        long chips = Format.ToLong(winData["playerChip"]);
        long winAmount = Format.ToLong(winData["winChip"]);
        if (player.Length == 0)
        {
            return;
        }
        player[seatNumber].GetComponent<PlayerArea>().setWinChip(chips, winAmount);
    }

    public void setEquity(int seatNumber, string percentage, string _color)
    {
        if (player[seatNumber] == null)
        {
            return;
        }
        player[seatNumber].GetComponent<PlayerArea>().setEquity(percentage, _color);
    }

    public void unsetEquity()
    {
        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                player[index].GetComponent<PlayerArea>().unsetEquity();
            }
        }
    }

    /// <summary>
    /// Counts seats holding cards that have not folded. The excluded seat is counted whenever it
    /// holds cards, even if folded. Example: three seats with cards, seat 1 folded. Excluding 1
    /// gives 3; excluding 0 gives 2.
    /// </summary>
    public int getHaveCardsPlayerCount(int excludePlayerNum)
    {
        int count = 0;
        for (int index = 0; index < player.Length; index++)
        {
            if (player[index].GetComponent<PlayerArea>().cardCount > 0)
            {
                if (excludePlayerNum == player[index].GetComponent<PlayerArea>().playerNum || (excludePlayerNum != player[index].GetComponent<PlayerArea>().playerNum && !player[index].GetComponent<PlayerArea>().model_isfold))
                {
                    count++;
                }
            }
        }

        return count;
    }

    public void setPlayerCapChip(int playerNum, long capChip)
    {
        // Negative cap values are ignored.
        if (player[playerNum] != null && capChip >= 0)
        {
            player[playerNum].GetComponent<PlayerArea>().setPlayerCapChip(capChip);
        }
    }

    public void setSitIn(int playerNum)
    {
        if (player[playerNum] != null)
        {
            player[playerNum].GetComponent<PlayerArea>().setSitIn();
        }
    }


    /// <summary>
    /// Marks every seat except the local player's as sitting in, then soft-clears all seats.
    /// </summary>
    public void setViewForTournament()
    {
        for (int index = 0; index < player.Length; index++)
        {
            if (index != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
            {
                player[index].GetComponent<PlayerArea>().setSitIn();
            }
        }
        clearSeatAll();
    }

    /// <summary>
    /// Same result as getPlayerAmount, except that it does not check for a null array.
    /// </summary>
    public long getPlayerBalance(int playerNum)
    {
        if (player[playerNum] != null)
        {
            return player[playerNum].GetComponent<PlayerArea>().getPlayerAmount();
        }
        return 0L;
    }

    public void setLatestAction(int playNum, string action)
    {
        player[playNum].GetComponent<PlayerArea>().setLatestAction(action);
    }

    /// <summary>
    /// True when at most one playing seat still has chips. Example: 4 seats in play with 3 at zero
    /// gives 4 &lt;= 4, so true; with 2 at zero it is false. Zero or one seat in play is also true.
    /// </summary>
    public bool checkAllin() //all in 체크
    {
        int allPlaySeat = 0;
        int allInSeat = 0;
        for (int index = 0; index < player.Length; index++)
        {
            PlayerArea playerArea = player[index].GetComponent<PlayerArea>();
            if (playerArea.getPlayIn() == true)
            {
                allPlaySeat++;
                if (playerArea.getPlayerAmount() <= 0)
                {
                    allInSeat++;
                }
            }
        }
        return allPlaySeat <= allInSeat + 1;
    }


    /// <summary>
    /// Unlike checkAllin, this requires an amount of exactly 0 rather than 0 or below.
    /// </summary>
    public List<int> getAllInSeats()
    {
        List<int> allInSeats = new List<int>();
        for (int index = 0; index < player.Length; index++)
        {
            PlayerArea playerArea = player[index].GetComponent<PlayerArea>();
            if (playerArea.getPlayIn() == true && playerArea.getPlayerAmount() == 0)
            {
                allInSeats.Add(index);
            }
        }
        return allInSeats;
    }

    /// <summary>
    /// Counts seated players, reserved seats included. See getSeatPlayerCountWithoutReserved for
    /// the variant that skips them.
    /// </summary>
    public int getSeatPlayerCount()
    {
        int count = 0;
        for (int i = 0; i < player.Length; i++)
        {
            if (player[i].GetComponent<PlayerArea>().getIsSeat())
            {
                count++;
            }
        }
        return count;
    }

    public void updatePlayerBalance()
    {
        for (int i = 0; i < player.Length; i++)
        {
            player[i].GetComponent<PlayerArea>().updatePlayerBalance();
        }
    }
    public void updateViewGetCardCondition()
    {
        for (int i = 0; i < player.Length; i++)
        {
            player[i].GetComponent<PlayerArea>().updateViewGetCardCondition();
        }
    }

    public void setJoinRestriction(bool isRestrictedJoinTable)
    {
        for (int i = 0; i < player.Length; i++)
        {
            player[i].GetComponent<PlayerArea>().setJoinRestriction(isRestrictedJoinTable);
        }
    }

    /// <summary>
    /// Stops at the first seat running either the show-cards or the return-card animation.
    /// </summary>
    public bool isRunningShowCardsAndReturnCardAnimation()
    {
        bool condition = false;
        for (int i = 0; i < player.Length; i++)
        {
            PlayerArea playerArea = player[i].GetComponent<PlayerArea>();
            if (playerArea.isRunningShowCardsAnimation || playerArea.isReturnCardAnimation)
            {
                condition = true;
                break;
            }
        }
        return condition;
    }

    /// <summary>
    /// Resets only the two flags; any animation already playing is left running.
    /// </summary>
    public void initRunningShowCardsAnimationState()
    {
        for (int i = 0; i < player.Length; i++)
        {
            PlayerArea playerArea = player[i].GetComponent<PlayerArea>();
            playerArea.isRunningShowCardsAnimation = false;
            playerArea.isReturnCardAnimation = false;
        }
    }

    public delegate void CallbackMoveOutSeatsForRush();

    /// <summary>
    /// Uses the same pending-set pattern as collectChip. All non-null seats must report their index
    /// before the callback fires, and with no seats it never fires.
    /// </summary>
    public void moveOutSeatsForRush(int newMySeat, CallbackMoveOutSeatsForRush cb_moveOutSeatsForRush)
    {
        Dictionary<int, string> reqSeatsMoveOut = new Dictionary<int, string>();
        int reqSeatsMoveOut_Count = 0;

        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                reqSeatsMoveOut.Add(index, "seatMoveAni");
            }
        }

        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                PlayerArea playerScr = player[index].GetComponent<PlayerArea>();

                reqSeatsMoveOut_Count++;
                playerScr.moveOutSeatForRush((int playerNumber) =>
                {
                    reqSeatsMoveOut.Remove(playerNumber);

                    if (reqSeatsMoveOut.Count == 0)
                    {
                        cb_moveOutSeatsForRush();
                    }
                });
            }
        }
    }

    public delegate void CallbackMoveInSeatsForRush();

    /// <summary>
    /// Seats with a non-empty externalId are shown and animated in; all others are hidden. Returns
    /// the number of animations started. A return of 0 means the callback will not fire.
    /// </summary>
    public int moveInSeatsForRush(int newMySeat, CallbackMoveInSeatsForRush cb_moveInSeatsForRush, bool isUnfinished = false)
    {
        Dictionary<int, string> reqSeatsMoveIn = new Dictionary<int, string>();
        int reqSeatsMoveIn_Count = 0;

        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                PlayerArea playerScr = player[index].GetComponent<PlayerArea>();
                if (playerScr.externalId != "")
                {
                    playerScr.gameObject.SetActive(true);
                    reqSeatsMoveIn.Add(index, "seatMoveAni");
                }
                else
                {
                    playerScr.gameObject.SetActive(false);
                }
            }
        }

        for (int index = 0; index < player.Length; index++)
        {
            if (player[index] != null)
            {
                PlayerArea playerScr = player[index].GetComponent<PlayerArea>();
                if (playerScr.externalId != "")
                {
                    reqSeatsMoveIn_Count++;
                    playerScr.moveInSeatForRush(newMySeat, (int playerNumber) =>
                    {
                        reqSeatsMoveIn.Remove(playerNumber);

                        if (reqSeatsMoveIn.Count == 0)
                        {
                            cb_moveInSeatsForRush();
                        }
                    }, isUnfinished);
                }
            }
        }
        return reqSeatsMoveIn_Count;
    }

    public delegate void CallbackFoldAndShowCard();

    /// <summary>
    /// A missing seat calls the callback immediately, so callers always get their continuation.
    /// </summary>
    public void runFoldAndShowCardAnimation(int playerNum, JSONObject cards, CallbackFoldAndShowCard _callback)
    {
        if (player[playerNum] != null)
        {
            player[playerNum].GetComponent<PlayerArea>().beforeFoldAndShowCardsAnimation(cards, () =>
            {
                _callback();
            });
        }
        else
        {
            _callback();
        }
    }

    public void resetAllWinPotAnimation()
    {
        for (int index = 0; index < player.Length; index++)
        {
            player[index].GetComponent<PlayerArea>().resetWinPotAnimation();
        }
    }

    /// <summary>
    /// Resets win pots, stops all turn timers, and stops the dealer chip's and each seat's
    /// animations. It also halts the bomb-pot dealer spin if one was started.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        resetAllWinPotAnimation();
        stopAllPlayersTimer();
        dealerChip.GetComponent<DealerChip>().stopTimersAndAnimations();
        foreach (Transform _seat in player)
        {
            _seat.GetComponent<PlayerArea>().stopTimersAndAnimations();
        }
        if (bombpotDealerAniObj != null)
        {
            this.StopCoroutine(bombpotDealerAniObj);
        }
    }

    /// <summary>
    /// Seats outside the array return false. Otherwise all-in means seated with exactly zero chips.
    /// </summary>
    public bool IsAllInStatus(int seat)
    {
        if (seat > player.Length - 1 || seat < 0)
        {
            return false;
        }
        if (player[seat] != null)
        {
            PlayerArea playerArea = player[seat].GetComponent<PlayerArea>();
            return playerArea.getPlayerAmount() == 0L && playerArea.getIsSeat() == true;

        }

        return false;
    }

    /// <summary>
    /// Returns an empty string for missing or unseated seats; getPlayerExternalId follows the same
    /// rule.
    /// </summary>
    public string getPlayerNickname(int seat)
    {
        if (player[seat] != null && player[seat].GetComponent<PlayerArea>().model_isSeat == true)
        {
            return player[seat].GetComponent<PlayerArea>().playerBox.GetComponent<PlayerBox>().GetNickName();
        }

        return "";
    }

    public string getPlayerExternalId(int seat)
    {
        if (player[seat] != null && player[seat].GetComponent<PlayerArea>().model_isSeat == true)
        {
            return player[seat].GetComponent<PlayerArea>().externalId;
        }

        return "";
    }

    /// <summary>
    /// Ignores notes about the local player's own externalId. Otherwise it scans from the highest
    /// seat down, matching by nickname or external id, and updates only the first match.
    /// </summary>
    public void setNoteInfo(string nickName, string text, string style, bool isNote)
    {
        if (Global.global.externalId == nickName)
        {
            return;
        }

        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (nickName == getPlayerNickname(i) || nickName == getPlayerExternalId(i))
            {
                player[i].GetComponent<PlayerArea>().setNoteInfo(text, style, isNote);
                return;
            }
        }
    }

    /// <summary>
    /// Returns null for a negative seat or an unseated one.
    /// </summary>
    public JSONObject getNoteInfo(int seat)
    {
        if (seat < 0 || player[seat].GetComponent<PlayerArea>().model_isSeat == false)
        {
            return null;
        }
        return player[seat].GetComponent<PlayerArea>().getNoteInfo();
    }

    /// <summary>
    /// For each seat currently showing a note, removes the note unless noteInfo has a key equal to
    /// that seat's nickname or external id. Unseated seats yield empty strings from both getters,
    /// so they match only an empty key.
    /// </summary>
    public void removeNoteInfo(JSONObject noteInfo)
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if ((bool)player[i].GetComponent<PlayerArea>().getNoteInfo()["isNote"])
            {
                bool isContain = false;
                foreach (string key in noteInfo.keys)
                {
                    if (key == getPlayerNickname(i) || key == getPlayerExternalId(i))
                    {
                        isContain = true;
                        break;
                    }
                }

                if (isContain == false)
                {
                    player[i].GetComponent<PlayerArea>().setNoteInfo("", "Remove", false);
                }
            }

        }
    }

    public void removeNoteAll()
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null)
            {
                player[i].GetComponent<PlayerArea>().setNoteInfo("", "Remove", false);
            }

        }
    }

    /// <summary>
    /// Refreshes each seat's amount display according to the show-chips setting.
    /// </summary>
    public void setAllAmountWithShowChipsModel()
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null)
            {
                player[i].GetComponent<PlayerArea>().playerBox.GetComponent<PlayerBox>().setAllAmountWithShowChipsModel();
            }
        }
    }

    /// <summary>
    /// For each empty seat, builds a reserved-seat payload and feeds it through GamesApiCo's seat
    /// handler as if it came from the server. The seat is then flagged so
    /// revertReservedForWaitPlayers can find it.
    /// </summary>
    public void forcedReservedForWaitPlayers()
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null && player[i].GetComponent<PlayerArea>().model_isSeat == false)
            {
                JSONObject playerInfo = new JSONObject();

                playerInfo.AddField("reserved", true);
                playerInfo.AddField("chip", 0);
                playerInfo.AddField("name", "");
                playerInfo.AddField("avatar", "");
                playerInfo.AddField("seat", i);
                playerInfo.AddField("country", "");
                playerInfo.AddField("id", "");
                playerInfo.AddField("sitIn", true);
                playerInfo.AddField("reservedForWaitPlayer", true);

                GamesApiCo.gamesApiCo.receiveMessage_Seat(getId(), playerInfo);

                player[i].GetComponent<PlayerArea>().model_reservedForWaitPlayer = true;
            }
        }
    }

    /// <summary>
    /// Undoes forcedReservedForWaitPlayers by sending an empty-seat message with reason
    /// BuyInCancelled for each flagged seat, then clearing the flag.
    /// </summary>
    public void revertReservedForWaitPlayers()
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null && player[i].GetComponent<PlayerArea>().model_reservedForWaitPlayer == true)
            {
                JSONObject playerInfo = new JSONObject();

                playerInfo.AddField("seat", i);
                playerInfo.AddField("reason", "BuyInCancelled");

                GamesApiCo.gamesApiCo.receiveMessage_EmptySeat(getId(), playerInfo);

                player[i].GetComponent<PlayerArea>().model_reservedForWaitPlayer = false;
            }
        }
    }

    public void updateTimeToShowTimerBySpeedType()
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null)
            {
                player[i].GetComponent<PlayerArea>().updateTimeToShowTimerBySpeedType();
            }
        }
    }

    /// <summary>
    /// Counts seated players whose model_reserved is false.
    /// </summary>
    public int getSeatPlayerCountWithoutReserved()
    {
        int count = 0;
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null && player[i].GetComponent<PlayerArea>().getIsSeat() && player[i].GetComponent<PlayerArea>().model_reserved == false)
            {
                count++;
            }
        }
        return count;
    }

    public void initDealMakingAcceptedStatus()
    {

    }

    public void bindTargetBountyToPlayer(int seat, bool isBountyTarget)
    {
        if (player[seat] != null)
        {
            player[seat].GetComponent<PlayerArea>().bindTargetBountyToPlayer(isBountyTarget);
        }
    }

    public void showPkoBoxWithPlayer(int seat, bool isShow, long value)
    {
        if (player[seat] != null)
        {
            player[seat].GetComponent<PlayerArea>().showPkoBox(isShow, value);
        }
    }

    /// <summary>
    /// Refreshes only the PKO boxes that are currently visible, passing -1L as the value instead of
    /// a new one.
    /// </summary>
    public void updatePkoBoxWithPlayer()
    {
        for (int i = player.Length - 1; i >= 0; i--)
        {
            if (player[i] != null)
            {
                PlayerArea playerArea = player[i].GetComponent<PlayerArea>();
                if (playerArea.pkoBox.gameObject.activeSelf)
                {
                    playerArea.showPkoBox(true, -1L);
                }
            }
        }
    }

    /// <summary>
    /// Starts the fire animation on each participant, passing true for the first in the list and
    /// false for the rest.
    /// </summary>
    public void runMysteryBountyFireFrameAnimation(List<Transform> _participants)
    {
        for (int index = 0; index < _participants.Count; index++)
        {
            _participants[index].GetComponent<PlayerArea>().startFireAnimation(index == 0 ? true : false);
        }
    }

    /// <summary>
    /// Clears the mystery bounty animation on every seat; there is no null check.
    /// </summary>
    public void clearMysteryBountyAnimation()
    {
        foreach (Transform playerView in player)
        {
            playerView.GetComponent<PlayerArea>().clearMysteryBountyAnimation();
        }
    }
}
