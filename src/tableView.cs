/*
 * Drives the status display of a poker table for one channel: hand numbers, the cap-chip label,
 * the two table-title lines, the jackpot roll animation, the jackpot payout labels and the
 * blind-level line with its countdown. Almost all data comes from the gameModel and
 * tournamentModel components of Kpoker.kpoker.gView at this view's channel, which onChannel sets
 * or which falls back to the parent gameModel. Start positions and scales the table background by
 * screen aspect ratio. On iPhone but not iPad, it also starts a coroutine that restarts itself and
 * swaps the two title lines about every ten seconds. When multipliers exist, startJackpotFrame
 * ends in stopJeckpotFrame, either directly or after a chain of one coroutine per frame, and
 * stopJeckpotFrame hands control back through CtrUI.finishJackpotAnimation. setJackpotPayout fills
 * the payout labels and then the level text, which is refreshed every ten seconds through
 * InvokeRepeating until stopTimersAndAnimations cancels it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class tableView : MonoBehaviour
{
    /// <summary>
    /// -1 means no channel was given. getId then reads the parent gameModel's channel, and Start
    /// copies that value in while this is still negative. onChannel can set it before Start, and
    /// then the parent lookup is skipped.
    /// </summary>
    private int          channel = -1;
    public  RectTransform prizePool;
    public  Transform    jackpotGlow;
    public  Transform    jackpotTable;
    public  RectTransform tableNameFirst;
    public  RectTransform tableNameSecond;
    public  Transform    tableBg;
    public  Transform    tableStatus;
    public  Transform    capChipLabel;
    public  Transform    currentHand;
    public  Transform    lastHand;
    public  Transform    jackpotPayoutGroup;
    public  RectTransform jackpotDeal;
    public  RectTransform jackpotNoDeal;
    public  Transform    jackpotPayoutType;
    public  Transform    jackpotPrizePool;
    public  Transform    jackpotNextLevel;
    public  Transform    jackpotLabel1st;
    public  Transform    jackpotLabel2st;
    public  Transform    jackpotLabel3rd;

    public delegate void CallbackSetJackpotPayout();

    /// <summary>
    /// Handle of the running title-swap coroutine. Clearing it to null in OnDisable or
    /// stopTimersAndAnimations ends the chain, because the coroutine only restarts itself while
    /// this is non-null.
    /// </summary>
    private Coroutine tableNameSwitcher;
    /// <summary>
    /// Seconds since the last title swap. Update adds to it only on iPhone, and
    /// switchTableNamesText resets it. The swap coroutine uses it to shorten its second wait.
    /// </summary>
    private float     timeElapsedToSwitch;
    /// <summary>
    /// When true, setStatus shows the status and title strings in each other's places.
    /// </summary>
    private bool      isTableNameSwitched;

    /// <summary>
    /// Returns the explicit channel when one is set. When none is set (negative), it asks the
    /// parent gameModel on each call, so it works even before Start has run.
    /// </summary>
    public int getId()
    {
        if (channel < 0)
        {
            return GetComponentInParent<gameModel>().channel;
        }
        else
        {
            return channel;
        }
    }

    public void onChannel(int _channel)
    {
        this.channel = _channel;
    }

    /// <summary>
    /// The channel fallback here matters for code that indexes gView with channel directly rather
    /// than through getId, such as startJackpotFrame and stopJeckpotFrame.
    /// </summary>
    void Start()
    {
        this.UpdateViewWithReferenceResolution();
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }

        relocateObjectsOnIPhone();
    }

    /// <summary>
    /// Counts time only on the same devices where relocateObjectsOnIPhone starts the swap
    /// coroutine, so elsewhere timeElapsedToSwitch stays 0.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && !SystemInfo.deviceModel.Contains("iPad"))
        {
            timeElapsedToSwitch += Time.deltaTime;
        }
    }

    /// <summary>
    /// With the handle nulled, a swap coroutine that resumes will do its swap but will not start
    /// another one.
    /// </summary>
    void OnDisable()
    {
        tableNameSwitcher = null;
    }

    /// <summary>
    /// Places tableStatus and tableBg by the height/width ratio of the screen. At or above
    /// Global.global.splitRate the screen counts as tall: the status moves to y 0.80 and the
    /// background to y 0.9, otherwise to -0.08 and 0. Both keep the background's current x.
    /// </summary>
    private void UpdateViewWithReferenceResolution()
    {
        float screenHeight = (float)Screen.height;
        float screenWidth = (float)Screen.width;

        bool isNeedReLocatingObjects = (screenHeight / screenWidth >= Global.global.splitRate) ? true : false;

        this.tableStatus.transform.position =
            new Vector2(this.tableBg.transform.position.x, isNeedReLocatingObjects ? 0.80f : -0.08f);

        this.tableBg.transform.position = new Vector2(
            this.tableBg.transform.position.x,
            isNeedReLocatingObjects ? 0.9f : 0);

        // The big-tablet test comes first, so a ratio at or below referenceRateForBigTablet gets
        // 0.7 even when it is also at or above splitRate. Otherwise tall screens get 0.68 and the
        // rest 0.65. Only x and y are scaled.
        float localScale = screenHeight / screenWidth <= Global.global.referenceRateForBigTablet ? 0.7f :
            isNeedReLocatingObjects ? 0.68f : 0.65f;

        this.tableBg.transform.localScale = new Vector3(localScale, localScale, 1);
    }

    /// <summary>
    /// Sets the default local positions of the hand and cap-chip labels. The run-it-twice setters
    /// below move the same labels to y 1.1 and 1.25, and calling this restores them.
    /// </summary>
    public void initLayer()
    {
        currentHand.transform.localPosition = new Vector2(0, -0.15f);
        capChipLabel.transform.localPosition = new Vector2(0, 1.13f);
    }

    /// <summary>
    /// A hand number of 0 or less changes nothing. The last-hand label is rewritten only when the
    /// parent's prevTableNumber is non-zero and differs from the new number; otherwise it keeps its
    /// earlier text. Example: prevTableNumber 41 and handNumber 42 show current 42 and last 41.
    /// </summary>
    public void setCurrentHand(int handNumber)
    {
        if (handNumber <= 0) return;
        currentHand.GetComponent<TextMeshPro>().SetText(Format.ToString(Global.global.langGameView["status"]["current"]) + " " + handNumber.ToString());

        if (GetComponentInParent<gameModel>().prevTableNumber != handNumber &&
            GetComponentInParent<gameModel>().prevTableNumber != 0)
        {
            lastHand.GetComponent<TextMeshPro>()
                .SetText(Format.ToString(Global.global.langGameView["status"]["last"]) + " " + GetComponentInParent<gameModel>().prevTableNumber.ToString());
        }
    }

    /// <summary>
    /// Runs the jackpot roll: the prize text cycles through multiplier × rebuyIn amounts, each in
    /// its multiplier's colour, slowing by timeArray, then settles on the won amount. The payout
    /// group and type are shown before the multiplier check, so they stay visible even when a null
    /// or empty list returns early with no animation and no finishJackpotAnimation call.
    /// </summary>
    public void startJackpotFrame()
    {
        jackpotPayoutGroup.gameObject.SetActive(true);
        jackpotPayoutType.gameObject.SetActive(true);
        if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().multiplier == null ||
            Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().multiplier.Count == 0)
        {
            return;
        }

        // packetLock is set on both the channel entry and the getId entry. Once channel is
        // resolved, these are the same model.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().packetLock = true;
        Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().packetLock = true;
        List<int> multiplier = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().multiplier;

        List<int> frameArray = new List<int>();
        List<long> money = new List<long>();

        // The winning multiplier, as a truncated quotient. Example: jackpotPrize 5000 and rebuyIn
        // 500 give mul 10, and 5250 also gives 10.
        int mul = (int)(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize /
                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn);
        // Delay in seconds after each frame, indexed by aniIndex. Frames start slow, speed up to
        // about 0.038 s in the middle and slow down again. The entry at Length-2 (index 48 of 50)
        // is the delay before the final amount is shown.
        double[] timeArray = new double[] {
            0.25, 0.19, 0.12,                                                        //  1~3
            0.07, 0.07, 0.06, 0.06, 0.05, 0.05, 0.05, 0.04, 0.04,                    //  4~12
            0.038, 0.038, 0.038, 0.038, 0.038, 0.038, 0.038, 0.038, 0.038, 0.038,    // 13~22
            0.039, 0.04, 0.05, 0.06, 0.07, 0.08,                                     // 23~28
            0.08, 0.08, 0.09, 0.09, 0.10,                                            // 29~33
            0.11, 0.12, 0.12, 0.13, 0.13, 0.14,                                      // 34~39
            0.15, 0.17, 0.17, 0.19, 0.20,                                            // 40~44
            0.3, 0.4, 0.44, 0.40, 0.4, 0.44
        }; // 45,46,47,48,49,50

        for (var i = 0; i < Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().multiplier.Count; i++)
        {
            long buyIn = 0;

            // money[i] and frameArray[i] stay paired with multiplier[i], so one random index picks
            // both an amount and the multiplier whose colour goes with it. Example: multipliers 2,
            // 5 and 10 with rebuyIn 100 give money 200, 500 and 1000.
            buyIn = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().multiplier[i] *
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn;

            // Amounts strictly between 100,000,000 and 100,010,000 are shown as exactly
            // 100,000,000. Amounts of 100,010,000 and above pass unchanged.
            if (buyIn > 100000000 && buyIn < 100010000)
            {
                buyIn = 100000000;
            }

            money.Add(buyIn);
            frameArray.Add(multiplier[i]);
        }

        int preRandom = 0;
        // Index of the winning multiplier in the list. It is -1 when mul is not among the
        // multipliers: the roll then ends on mul's colour and the prize itself.
        int lastNum = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().multiplier.IndexOf(mul);
        int aniIndex = 0;

        // && binds tighter than ||. The roll runs when waiting on entrance without deal making, or
        // during deal making while waiting on it for a non-participant. In every other state the
        // code skips straight to stopJeckpotFrame.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().entranceWaiting &&
            !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealMaking ||
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealMaking &&
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().dealMakingWaiting &&
            !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isParticipant)
        {
            FrameNotDealMaking();
        }
        else
        {
            stopJeckpotFrame();
        }

        // Shows one frame and schedules the next. Because it is a local function, preRandom,
        // aniIndex, money and lastNum are shared by all frames of the coroutine chain. Each call
        // starts a new coroutine instead of looping.
        void FrameNotDealMaking()
        {
            // Range(1, 100) on ints yields 1..99, and the modulo maps it to an index in
            // 0..Count-1. With several entries, the first pick never repeats index 0, because
            // preRandom starts at 0.
            int randomArray = UnityEngine.Random.Range(1, 100) % money.Count;

            // With more than one entry, consecutive frames show different entries, so the roll
            // visibly moves.
            while (money.Count > 1 && preRandom == randomArray)
            {
                randomArray = UnityEngine.Random.Range(1, 100) % money.Count;
            }

            while (aniIndex == (timeArray.Length - 1) && lastNum == randomArray)
            {
                randomArray = UnityEngine.Random.Range(1, 100) % money.Count;
            }

            preRandom = randomArray;
            this.jackpotTable.gameObject.SetActive(true);
            // The colour is looked up by the frame's multiplier. A multiplier with no entry leaves
            // color null and gets the fixed fallback string. The "AA" suffix is appended to the
            // colour string, and the fallback string ends with the same suffix.
            inc_mode.JACKPOT_COLOR.TryGetValue(frameArray[randomArray], out var color);
            this.jackpotTable.GetComponent<SpriteRenderer>().color =
                color == null ? Format.ParseColor32("#6c06aaAA") : Format.ParseColor32(color + "AA");
            this.prizePool.GetComponent<TextMeshPro>().text =
                Format.CentLongFlexFormatWithCent(money[randomArray], true);

            // At index Length-2 the colour switches to mul's colour and the last timer starts;
            // earlier indices schedule another frame. This frame's text still shows its random
            // amount until CoroutineLastNumTimer replaces it.
            if (aniIndex == (timeArray.Length - 2))
            {
                inc_mode.JACKPOT_COLOR.TryGetValue(mul, out color);
                this.jackpotTable.GetComponent<SpriteRenderer>().color = Format.ParseColor32(color + "AA");
                StartCoroutine(CoroutineLastNumTimer((float)timeArray[aniIndex]));
            }
            else if (aniIndex < (timeArray.Length - 2))
            {
                StartCoroutine(CoroutineTimer((float)timeArray[aniIndex]));
            }
        }

        // Plays the beep only when it is not already sounding, so short delays do not stack
        // sounds. It then waits and moves on to the next frame.
        IEnumerator CoroutineTimer(float sec)
        {
            if (!lib_sound.sound.isSoundPlaying(inc_mode.SOUND_JACKPOTBEEP2))
            {
                lib_sound.sound.playSound(getId(), inc_mode.SOUND_JACKPOTBEEP2);
            }

            yield return new WaitForSeconds(sec);

            aniIndex++;
            FrameNotDealMaking();
        }

        // After the final delay, shows the won amount: money at lastNum, or the raw jackpotPrize
        // when mul was not one of the multipliers. Example: multipliers 2, 5 and 10, rebuyIn 100
        // and jackpotPrize 1000 give lastNum 2 and 1000. jackpotPrize 700 gives mul 7, lastNum -1
        // and 700.
        IEnumerator CoroutineLastNumTimer(float sec)
        {
            yield return new WaitForSeconds(sec);

            this.prizePool.GetComponent<TextMeshPro>().text =
                Format.CentLongFlexFormatWithCent(lastNum < 0 ? Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize : money[lastNum], true);
            stopJeckpotFrame();
        }
    }

    /// <summary>
    /// Ends the jackpot sequence. The sound and glow use the roll's state test without its
    /// participant check, so deal-making participants get them even though they skip the roll.
    /// finishJackpotAnimation runs in both branches.
    /// </summary>
    public void stopJeckpotFrame()
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().entranceWaiting &&
            !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealMaking ||
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealMaking &&
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().dealMakingWaiting)
        {
            lib_sound.sound.playSound(getId(), inc_mode.SOUND_JACKPOTLAST);
            this.jackpotGlow.GetComponent<JackpotGlowController>().startJackpotGlowAnimation();
            CtrUI.ctrUI.finishJackpotAnimation(getId());
        }
        else
        {
            CtrUI.ctrUI.finishJackpotAnimation(getId());
        }
    }

    /// <summary>
    /// Writes the two title lines from CtrUI.ctrUI.getTableTitle, swapping them when
    /// isTableNameSwitched is set, then sizes each line by its length.
    /// </summary>
    public void setStatus()
    {
        // Font size steps by character count: 35–39 gives 1.2, 40–45 gives 1.1, 46–50 gives 1.0,
        // and 51 or more gives 0.9. At 34 or fewer it returns without touching fontSize, so a size
        // set earlier for a longer text stays. Example: a 42-character name gets 1.1.
        void sizeAdjuster(RectTransform tableName)
        {
            TextMeshPro tournamentNameTextMesh = tableName.GetComponent<TextMeshPro>();

            if (tournamentNameTextMesh.text.Length <= 34)
            {
                return;
            }
            else if (tournamentNameTextMesh.text.Length > 50)
            {
                tournamentNameTextMesh.fontSize = 0.9f;
            }
            else if (tournamentNameTextMesh.text.Length > 45)
            {
                tournamentNameTextMesh.fontSize = 1f;
            }
            else if (tournamentNameTextMesh.text.Length > 39)
            {
                tournamentNameTextMesh.fontSize = 1.1f;
            }
            else if (tournamentNameTextMesh.text.Length > 34)
            {
                tournamentNameTextMesh.fontSize = 1.2f;
            }
        }

        var (statusText, titleText) = CtrUI.ctrUI.getTableTitle(this.getId());

        if(isTableNameSwitched)
        {
            (statusText, titleText) = (titleText, statusText);
        }
        tableNameFirst.GetComponent<TextMeshPro>().text = statusText;
        tableNameSecond.GetComponent<TextMeshPro>().text = titleText;

        sizeAdjuster(tableNameFirst);
        sizeAdjuster(tableNameSecond);
    }

    /// <summary>
    /// For jackpot tables it runs stopJeckpotFrame, which also calls finishJackpotAnimation, and
    /// stops the glow. It then cancels the ten-second level refresh and the title-swap chain. The
    /// handle is nulled after StopCoroutine so that later null checks treat the chain as stopped.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        if (Kpoker.kpoker.gView[this.getId()].GetComponent<tournamentModel>().isJackpot)
        {
            stopJeckpotFrame();
            jackpotGlow.GetComponent<JackpotGlowController>().stopTimersAndAnimations();
        }

        CancelInvoke(nameof(runByLevelSchedule));

        if (tableNameSwitcher != null)
        {
            StopCoroutine(tableNameSwitcher);
            tableNameSwitcher = null;
        }
    }

    public void setCurrentHandPositionForRunItTwice()
    {
        currentHand.transform.localPosition = new Vector2(0, 1.1f);
    }

    public void setCapChipPositionForRunItTwice()
    {
        capChipLabel.transform.localPosition = new Vector2(0, 1.25f);
    }

    public void StartAllInAnimation(inc_mode.AnimationType type)
    {
        switch (type)
        {
            case inc_mode.AnimationType.SmallImpact:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fills the jackpot payout area for one of three states, then refreshes the level text and
    /// calls cb last, if one is given. When deal making is done it lists places from
    /// jackpotDealPrize[1], and while it is pending from jackpotDealPrize[0]. Otherwise it shows
    /// jackpotPrize with the 'winnertakes' text, or the 'split3way' text for split games.
    /// </summary>
    public void setJackpotPayout(CallbackSetJackpotPayout cb = null)
    {
        // Turns a fraction string such as "1 / 2" into 0.5 by removing spaces and dividing the
        // parts around "/". A string with more than one slash overruns the two-slot array and
        // throws. A string with no slash leaves the divisor null, and float.Parse throws.
        float getPrizeMultiplier(string prize)
        {
            int i = 0;
            string[] result = new string[2];
            foreach (var v in prize.Replace(" ", "").Split("/"))
            {
                result[i] = v;
                i++;
            }

            return float.Parse(result[0]) / float.Parse(result[1]);
        }

        string first = "1st";
        string second = "2nd";
        string third = "3rd";

        JSONObject jackpotPayout;
        // This local long shadows the prizePool field for the rest of the method. Each place
        // amount is its fraction times this pool, truncated: "1/3" of 1000 gives 333.
        long prizePool = Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<tournamentModel>().prizePool;

        // Both deal panels are hidden first, so only the branch below decides which one shows.
        jackpotPayoutGroup.gameObject.SetActive(true);
        jackpotDeal.gameObject.SetActive(false);
        jackpotNoDeal.gameObject.SetActive(false);

        if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().jackpotDealMaking &&
            Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isDealMakingAccomplished)
        {
            jackpotDeal.gameObject.SetActive(true);
            jackpotPayoutType.gameObject.SetActive(false);
            jackpotPrizePool.gameObject.SetActive(false);
            jackpotPayout = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().jackpotDealPrize[1];
            // A place label is turned on only when its key exists. Labels for missing places are
            // not turned off here, so they keep their earlier state and text. Only the first-place
            // label is recoloured.
            if (jackpotPayout.HasField("1"))
            {
                jackpotLabel1st.gameObject.SetActive(true);
                jackpotLabel1st.GetComponent<TextMeshPro>().color = Format.ParseColor32("#fbf371");
                jackpotLabel1st.GetComponent<TextMeshPro>().SetText(first + " - " +
                                                                    Format.CentLongFlexFormatWithCent(
                                                                        (long)(getPrizeMultiplier(
                                                                                   Format.ToString(jackpotPayout["1"])) *
                                                                               prizePool),
                                                                        Kpoker
                                                                            .kpoker.gView[getId()].GetComponent<
                                                                                gameModel>().mode == "real"));
            }

            if (jackpotPayout.HasField("2"))
            {
                jackpotLabel2st.gameObject.SetActive(true);
                jackpotLabel2st.GetComponent<TextMeshPro>().SetText(second + " - " +
                                                                    Format.CentLongFlexFormatWithCent(
                                                                        (long)(getPrizeMultiplier(
                                                                                   Format.ToString(jackpotPayout["2"])) *
                                                                               prizePool),
                                                                        Kpoker
                                                                            .kpoker.gView[getId()].GetComponent<
                                                                                gameModel>().mode == "real"));
            }

            if (jackpotPayout.HasField("3"))
            {
                jackpotLabel3rd.gameObject.SetActive(true);
                jackpotLabel3rd.GetComponent<TextMeshPro>().SetText(third + " - " +
                                                                    Format.CentLongFlexFormatWithCent(
                                                                        (long)(getPrizeMultiplier(
                                                                                   Format.ToString(jackpotPayout["3"])) *
                                                                               prizePool),
                                                                        Kpoker
                                                                            .kpoker.gView[getId()].GetComponent<
                                                                                gameModel>().mode == "real"));
            }
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().jackpotDealMaking &&
                 !Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isDealMakingAccomplished)
        {
            jackpotNoDeal.gameObject.SetActive(true);
            jackpotPayoutType.gameObject.SetActive(false);
            jackpotPrizePool.gameObject.SetActive(false);
            // Same layout as the branch above, but it reads the pending-deal payout at index 0 and
            // shows the no-deal panel.
            jackpotPayout = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().jackpotDealPrize[0];
            if (jackpotPayout.HasField("1"))
            {
                jackpotLabel1st.gameObject.SetActive(true);
                jackpotLabel1st.GetComponent<TextMeshPro>().color = Format.ParseColor32("#fbf371");
                jackpotLabel1st.GetComponent<TextMeshPro>().SetText(first + " - " +
                                                                    Format.CentLongFlexFormatWithCent(
                                                                        (long)(getPrizeMultiplier(
                                                                                   Format.ToString(jackpotPayout["1"])) *
                                                                               prizePool),
                                                                        Kpoker
                                                                            .kpoker.gView[getId()].GetComponent<
                                                                                gameModel>().mode == "real"));
            }

            if (jackpotPayout.HasField("2"))
            {
                jackpotLabel2st.gameObject.SetActive(true);
                jackpotLabel2st.GetComponent<TextMeshPro>().SetText(second + " - " +
                                                                    Format.CentLongFlexFormatWithCent(
                                                                        (long)(getPrizeMultiplier(
                                                                                   Format.ToString(jackpotPayout["2"])) *
                                                                               prizePool),
                                                                        Kpoker
                                                                            .kpoker.gView[getId()].GetComponent<
                                                                                gameModel>().mode == "real"));
            }

            if (jackpotPayout.HasField("3"))
            {
                jackpotLabel3rd.gameObject.SetActive(true);
                jackpotLabel3rd.GetComponent<TextMeshPro>().SetText(third + " - " +
                                                                    Format.CentLongFlexFormatWithCent(
                                                                        (long)(getPrizeMultiplier(
                                                                                   Format.ToString(jackpotPayout["3"])) *
                                                                               prizePool),
                                                                        Kpoker
                                                                            .kpoker.gView[getId()].GetComponent<
                                                                                gameModel>().mode == "real"));
            }
        }
        else
        {
            jackpotPayoutType.gameObject.SetActive(true);
            jackpotPrizePool.gameObject.SetActive(true);
            jackpotNextLevel.gameObject.SetActive(true);
            int prize = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().jackpotPrize;
            string formatValue =
                Format.CentLongFlexFormatWithCent(prize, Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real");
            // Prizes strictly between 1,000,000 and 1,000,100 are shown as the fixed "$1,000K"
            // text instead of the formatted amount, in either mode.
            if (prize > 1000000 && prize < 1000100)
            {
                formatValue = "$1,000K";
            }

            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "fun" &&
                prize > 1000000 &&
                prize < 1000100)
            {
                formatValue = "$1,000K";
            }

            jackpotPayoutType.GetComponent<TextMeshPro>()
                .SetText(Format.ToString(Global.global.langGameView["status"]["winnertakes"]));
            jackpotPrizePool.GetComponent<TextMeshPro>().SetText(formatValue);
            if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isSplitGame)
            {
                jackpotPayoutType.GetComponent<TextMeshPro>()
                    .SetText(Format.ToString(Global.global.langGameView["status"]["split3way"]));
            }
        }

        // Both run on every branch, so the level lines are redrawn with each payout update. The
        // second call restarts the ten-second refresh timer.
        setLevel();
        setLevelWithLevelReady();

        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Builds gameModel.levelUp as "small / big" from the current level's entry, adding ", ante"
    /// when the ante is above 0. When levelUpMsg is given, it also opens the level-up popup with
    /// the localized text.
    /// </summary>
    public void setLevel(string levelUpMsg = null)
    {
        // The level is clamped to the last entry, so a level past the schedule keeps showing the
        // final blinds. Example: 15 entries and level 20 give index 14.
        int idx = (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().level >= Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().levelArray.Count
                      ? Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().levelArray.Count - 1
                      : Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().level);

        JSONObject levelObject = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().levelArray[idx];

        // If either blind field is missing, levelUp is not rewritten and keeps its previous value.
        // The ante step below would then append to that old text.
        if (levelObject != null &&
            levelObject.HasField("smallBlind") &&
            levelObject.HasField("bigBlind"))
        {
            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().levelUp =
                Format.CentLongFlexFormatWithCent(Format.ToLong(levelObject["smallBlind"]),
                                                  Kpoker.kpoker.gView[getId()]
                                                      .GetComponent<gameModel>().mode == "real", getId()) +
                " / " +
                Format.CentLongFlexFormatWithCent(Format.ToLong(levelObject["bigBlind"]),
                                                  Kpoker.kpoker.gView[getId()]
                                                      .GetComponent<gameModel>().mode == "real", getId());
        }

        // ANTE
        if (levelObject != null &&
            levelObject.HasField("ante") &&
            Format.ToInt(levelObject["ante"]) > 0)
        {
            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().levelUp += ", " +
                                                                              Format.CentLongFlexFormatWithCent(
                                                                                  Format.ToLong(
                                                                                      levelObject["ante"]),
                                                                                  Kpoker.kpoker.gView[getId()]
                                                                                      .GetComponent<gameModel>()
                                                                                      .mode == "real", getId());
        }

        // level up이벤트가 오는 경우 levelup 포맷에 다용도로 쓰기
        if (levelUpMsg != null)
        {
            string levelUpText;

            // No Limit 또는 Pot Limit이면
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType == "no" ||
                Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType == "pot")

            {
                levelUpText =
                    Format.ToString(Global.global.langGameView["status"]["levelup"]).Replace("%1", levelUpMsg);
            }
            else
            {
                levelUpText = Format.ToString(Global.global.langGameView["status"]["limit_levelup"])
                                    .Replace("%1", levelUpMsg);
            }


            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiLevelUpPopup>().SetLevel(true, levelUpText, 2);
        }
    }

    /// <summary>
    /// Formats the next level's blinds into nextLevelUp and redraws the level line at once.
    /// </summary>
    public void setLevelWithLevelReady()
    {
        int nextLevelSmallBlind = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelSmallBlind;
        int nextLevelBigBlind = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelBigBlind;
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelUp =
            Format.CentLongFlexFormatWithCent(nextLevelSmallBlind,
                                              Kpoker.kpoker.gView[getId()]
                                                  .GetComponent<gameModel>().mode == "real", getId()) +
            " / " +
            Format.CentLongFlexFormatWithCent(nextLevelBigBlind,
                                              Kpoker.kpoker.gView[getId()]
                                                  .GetComponent<gameModel>().mode == "real", getId());

        setLevelBySchedule();

        // Cancelling first keeps repeated calls from stacking several schedules. The first run
        // comes after 10 s and then every 10 s, matching the 10 seconds that runByLevelSchedule
        // subtracts.
        CancelInvoke(nameof(runByLevelSchedule));
        InvokeRepeating(nameof(runByLevelSchedule), 10, 10);
    }

    /// <summary>
    /// Counts the stored remaining time down by the 10-second period, with a floor of 0, and
    /// redraws. Example: 25 becomes 15, then 5, then 0, and stays 0.
    /// </summary>
    private void runByLevelSchedule()
    {
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelRemainedTime =
            (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelRemainedTime - 10) < 0
                ? 0
                : Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelRemainedTime - 10;
        setLevelBySchedule();
    }

    /// <summary>
    /// Fills the localized level template: %2 gets levelUp and %1 gets the remaining time. When
    /// isManagementSuspendGame is set, "%1 ," is removed instead.
    /// </summary>
    public void setLevelBySchedule()
    {
        string nextLevelText =
            Format.ToString(Global.global.langGameView["status"]["level"]).Replace("%2", Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().levelUp);

        // A negative remaining time is replaced by 180 and stored back. runByLevelSchedule never
        // goes below 0, so only a negative value written elsewhere reaches this.
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelRemainedTime < 0)
        {
            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelRemainedTime = 180;
        }

        int remainSeconds = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().nextLevelRemainedTime;

        // The displayed time never drops below 60 seconds, and the stored value is not changed.
        // Example: 45 or 0 remaining seconds are both shown as 60.
        if (remainSeconds < 60)
        {
            remainSeconds = 60;
        }

        JSONObject nextLevelTime = DateFormat.convertSSToMMSS(remainSeconds);

        nextLevelText = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isManagementSuspendGame
                            ? nextLevelText.Replace("%1 ,", "")
                            : nextLevelText.Replace("%1", DateFormat.timeToStringWithoutSec(nextLevelTime));

        jackpotNextLevel.GetComponent<TextMeshPro>().SetText(nextLevelText);
    }

    public void showBombPotLogo(bool isShow)
    {
    }

    public void setViewForTournament()
    {
    }

    public void setViewForRebuyTournament(bool isRebuyOption)
    {
    }

    public void setDiscussDealBtnStatus(string status)
    {
    }

    public void setDiscussDealBtnDisable()
    {
    }

    public void setDiscussDealBtnEnable()
    {
    }

    /// <summary>
    /// Shows the cap label as the localized cap text followed by the amount in parentheses.
    /// resetCapChip hides it again.
    /// </summary>
    public void updateCapChip(long capChip)
    {
        capChipLabel.gameObject.SetActive(true);
        capChipLabel.GetComponent<TextMeshPro>()
            .SetText(Format.ToString(Global.global.langGameView["padbutton_new"]["cap_pc"]["text"]) + ": (" +
                     Format.CentFixFormat(capChip) + ")");
    }

    public void resetCapChip()
    {
        capChipLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves no objects itself. It starts the title-swap coroutine, and only on iPhone players
    /// whose model name does not contain "iPad".
    /// </summary>
    private void relocateObjectsOnIPhone()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer || SystemInfo.deviceModel.Contains("iPad"))
        {
            return;
        }

        tableNameSwitcher = StartCoroutine(recordElapsedTimeAndSwitchTableName());
    }

    /// <summary>
    /// The first wait is a fixed 10 s. By then timeElapsedToSwitch has usually passed 9.9, so the
    /// second wait is the 0.1 s floor and swaps come about every 10.1 s. If switchTableNamesText
    /// ran during the first wait, the counter restarted, and the second wait covers the difference:
    /// a reset 4 s before the end leaves about 4 elapsed and waits 6 s more.
    /// </summary>
    IEnumerator recordElapsedTimeAndSwitchTableName()
    {
        yield return new WaitForSeconds(10f);

        yield return new WaitForSeconds(10f - (timeElapsedToSwitch > 9.9f ? 9.9f : timeElapsedToSwitch));

        switchTableNamesText();
        // The check comes after the swap. If only the handle was cleared while this waited, as
        // OnDisable does, the coroutine still swaps once on resuming and then ends.
        if (tableNameSwitcher != null)
        {
            tableNameSwitcher = StartCoroutine(recordElapsedTimeAndSwitchTableName());
        }
    }

    /// <summary>
    /// Toggles the order, redraws both lines with it and restarts the elapsed counter that the swap
    /// coroutine reads.
    /// </summary>
    public void switchTableNamesText()
    {
        isTableNameSwitched = !isTableNameSwitched;
        setStatus();
        timeElapsedToSwitch = 0;
    }
}
