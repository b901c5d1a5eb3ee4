/*
 * Drives one seat of a poker table view: the avatar, name box, bet chips, equity label, dealt
 * cards, turn timer, highlight glow and bounty box of a single player. Table-level code pushes
 * server state in through setPlayerSeatState, setPlayerAction, betChip, GetCard and the timer
 * methods. Most of these read the shared gameModel, found through Kpoker.kpoker.gView[getId()],
 * for the local seat, seat count and game type. Motion is split two ways. Card objects report back
 * through index callbacks, counted down in small dictionaries. This class's own Update advances
 * chip collection, folded-card return, rush seat slides, the timer arc and the glow pulse from
 * flags and elapsed-time fields set by the start methods. Layout flows one way: setPlayerPosition
 * picks a side and a base chip offset, then setAvatarPosition and setBettingChipPosition derive
 * the rest from the card count and avatar depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.UI;
using lib = lib_pokerrule;
using TMPro;

/// <summary>
/// One instance per seat slot. playerNum is the server seat and positionNum the on-screen slot used
/// for layout; the two start equal but differ whenever setPlayerPosition is given another slot.
/// </summary>
public class PlayerArea : MonoBehaviour
{

    public Transform avatar;
    public Transform avatarBox;
    public Transform avatarLight;

    public Transform avatarCircle;

    public Transform card;
    public Transform playerBox;
    public Transform joinTableTxt;

    public Transform progressBar;
    /// <summary>
    /// True while the turn timer arc is advancing in Update; cleared once the arc reaches 100
    /// percent or by stopTimerAnimation.
    /// </summary>
    private bool isProgressAni;

    /// <summary>
    /// Percent of the turn elapsed, 0 to 100, recomputed each frame as currentTimeStamp * 100 /
    /// totalTimeStamp.
    /// </summary>
    private float progressCurrentValue;
    private int turnSec;
    /// <summary>
    /// Turn length in seconds as passed to runTimerAnimation, with currentTimeStamp counting up
    /// from 0 toward it.
    /// </summary>
    private float totalTimeStamp;
    private float currentTimeStamp;
    /// <summary>
    /// Set by frontToAvatar and cleared by backToAvatar; setBettingChipPosition reads it to push
    /// the chip label 0.25 units sideways while the avatar is enlarged.
    /// </summary>
    private bool isAvatarToFront;
    /// <summary>
    /// Whole seconds left, counted down once a second by RunScheduleWithSec; seeded from the time
    /// parameter of runTimerAnimation.
    /// </summary>
    private int time;

    public Transform chipAmountGroup;

    /// <summary>
    /// Base local position of the chip label for the current side, stored by
    /// setPlayerDirectionPosition. setChips and the end of the collect animation snap the label
    /// back to it, and setBettingChipPosition offsets from it.
    /// </summary>
    private Vector2 chipAmountGroupOrigionLocalPos;

    /// <summary>
    /// World position of the chip label after the latest layout pass, written by
    /// setBettingChipPosition.
    /// </summary>
    public Vector3 chipAmountGroupLastPos;

    public Transform beastPointGroup;

    public Transform equityAmountGroup;

    /// <summary>
    /// Colour last passed to setChips, kept so returnChip can redraw the chips in the same colour.
    /// </summary>
    private string chipColorType = "Green";

    /// <summary>
    /// Collect-chips animation state read by Update: the target point, elapsed seconds and total
    /// duration, which collectChip sets up.
    /// </summary>
    private bool isMovedChip;
    private Vector2 targetChip;
    /// <summary>
    /// Speed is chosen as distance / 1.5, so dividing the distance by it again yields a 1.5 s
    /// duration for any nonzero distance.
    /// </summary>
    private float movePerDistanceChip;
    private float timePassed;

    private float chipAniDuration;

    /// <summary>
    /// Fixed 15 slots of dealt card transforms indexed by deal order. initCard and the opacity
    /// loops scan all 15, while the layout and animation loops stop at cardCount.
    /// </summary>
    private Transform[] playercards = new Transform[15];
    /// <summary>
    /// Pending card-deal moves keyed by card index; each Card's finish callback removes its key,
    /// and the removal that empties the map fires getCardCallback.
    /// </summary>
    private Dictionary<int, string> reqMoveCard = new Dictionary<int, string>();

    // 카드 이동의 타겟을 같게 하기 위한 변수들
    private float[] movePerDistanceCards = new float[15];
    /// <summary>
    /// Per-card elapsed seconds and per-card duration for the fold return animation that Update
    /// advances.
    /// </summary>
    private float[] timePassedForCards = new float[15];
    private float[] cardAniDurations = new float[15];

    /// <summary>
    /// Index of the last dealt card, not the number of cards: loops run from 0 to cardCount
    /// inclusive, so a two-card hand has cardCount 1. After initCard it is 0 whether or not slot 0
    /// holds a card.
    /// </summary>
    public int cardCount = 0;
    private bool isMovedCard;
    private Vector2 targetCard;

    /// <summary>
    /// Rush seat slide state. targetSeat is a local position, and seatAniDuration works out to 1.01
    /// s for the 5-unit slides set up by moveOutSeatForRush and moveInSeatForRush.
    /// </summary>
    private bool isMovedSeat;
    private Vector2 targetSeat;
    private float movePerDistanceSeat;
    private float timePassedForSeat;

    private float seatAniDuration;


    public Transform winPotAnimation;
    private Animator winPotAnimator;
    public SpriteRenderer winPotSpriteRenderer;
    public Transform knockOutAnimation;
    private Animator knockOutAnimator;

    /// <summary>
    /// All three start at -1 until initLayer or setPlayerSeatState assigns a seat. positionNum only
    /// takes playerNum while still negative, and positionNumForKnockOut mirrors the slot for
    /// knockout animation sides.
    /// </summary>
    public int playerNum = -1;
    public int positionNum = -1;
    public int positionNumForKnockOut = -1;
    /// <summary>
    /// Seat model mirrored from server updates. model_maxamount is the stack shown in the name box,
    /// model_betamount the chips in front of the player this round, and model_action the last
    /// action label; while it holds "SitOut", setPlayerAction does not replace it.
    /// </summary>
    public bool model_isSeat = false;
    public bool model_reserved = false;
    public bool model_reservedForWaitPlayer;
    public long model_maxamount = -1;
    public long model_betamount = 0;
    public bool model_isfold = false;
    public bool isReturnCardAnimation = false;
    public bool isRunningShowCardsAnimation = false;
    public string model_action = "";

    /// <summary>
    /// Set through setPlayerCapChip, which ignores negatives; at 0, betting actions show a Cap
    /// label instead of the action name and play no action sound.
    /// </summary>
    public long capChip = -1;
    public string externalId = "";

    /// <summary>
    /// "LEFT" or "RIGHT" side chosen by setPlayerPosition. directionPosition drives the chip label
    /// and empty box offsets, and directionPosForKnockOut picks which knockout trigger plays.
    /// </summary>
    public string directionPosition = "NONE";
    public string directionPosForKnockOut = "NONE";
    /// <summary>
    /// Note attached to this player, filled by setNoteInfo and read back, together with the seat's
    /// externalId, by getNoteInfo.
    /// </summary>
    public JSONObject noteInfo = new JSONObject();

    /// <summary>
    /// Timer threshold in seconds, reset by updateTimeToShowTimerBySpeedType from the table speed:
    /// 12 normal, 7 turbo, 9 super turbo.
    /// </summary>
    public int TIME_OF_SHOWING_TIMER = 12;

    private int PRO_PLAYER_AVATAR_INDEX = 100511;

    public bool isSitOutTimeBank;
    private bool isCardOpen;
    public bool isPlayItSafeDisplay;
    public bool isSeatsOnRebuy;
    public int avatarNumber = 0;
    public int avatarCategoryNum = 0;
    public int faceCategoryNum = 0;
    public List<JSONObject> proPlayer;
    public bool modifiedProPlayerAvatar;
    public bool isAllInSoundPlayed;

    /// <summary>
    /// pkoValue holds the last non-negative bounty given to showPkoBox, so a negative value can
    /// redisplay it. isTargetBountyPlayer decides whether setPkoBoxInfo halves the shown amount.
    /// </summary>
    public Transform pkoBox;
    public Transform pkoLabel;
    public long pkoValue;
    public bool isTargetBountyPlayer;


    /// <summary>
    /// -1 until onChannel or Start sets it. While it is unset, getId falls back to the parent
    /// gameModel's channel, so getId also works before Start has run.
    /// </summary>
    private int channel = -1;

    /// <summary>
    /// Table id used to index Kpoker.kpoker.gView and to address the sound and rule helpers for
    /// this table.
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
        channel = _channel;
    }
    private float screenHeight;
    private float screenWidth;
    // Use this for initialization
    void Start()
    {
        // Caches screen size, resolves the channel, grabs the two Animators, applies the beast
        // point outline and records the glow sprite colour.
        screenHeight = Screen.height;
        screenWidth = Screen.width;
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }
        winPotAnimator = winPotAnimation.GetComponent<Animator>();
        knockOutAnimator = knockOutAnimation.GetComponent<Animator>();
        winPotSpriteRenderer = winPotSpriteRenderer.GetComponent<SpriteRenderer>();
        setOutlineOnBeastPoint();
        // Must run before any glow pulse: Update changes only the alpha of this cached colour and
        // writes it back to the sprite.
        playerGlowColor = playerGlowSpriteRenderer.color;
    }

    private const string SPRITE_PATH_ROOT = "DynamicImg";

    // Update is called once per frame
    void Update()
    {
        // Collect-chips animation. The end test fires 0.7 s before chipAniDuration, so with the
        // usual 1.5 s the label snaps home and hides after 0.8 s. The collect callback then runs
        // once and is cleared.
        if (isMovedChip)
        {
            if (timePassed >= chipAniDuration - 0.7f)
            {
                isMovedChip = false;
                chipAmountGroup.transform.localPosition = chipAmountGroupOrigionLocalPos;
                chipAmountGroup.gameObject.SetActive(false);
                chipAmountGroup.GetComponent<ChipAmount>().chipAmountText.GetComponent<TextMeshPro>().SetText("");
                if(collectChipCallback != null) {
                    collectChipCallback(this.playerNum);
                    collectChipCallback = null;
                }
            }
            // Lerping from the current position by a growing fraction gives an ease-out. At 0.75 s
            // the fraction is 0.5, so that frame closes half of the remaining gap.
            float lerp = timePassed / chipAniDuration;
            chipAmountGroup.transform.position = Vector2.Lerp(chipAmountGroup.transform.position, targetChip, lerp);
            timePassed += Time.deltaTime;
        }

        // Folded-card return animation. Cards fade and slide toward targetCard. As soon as the
        // first card in index order reaches its end time, initCard destroys the whole hand and
        // sets cardCount to 0, which also ends this loop.
        if (isMovedCard)
        {
            for (int i = 0; i < cardCount + 1; i++)
            {
                if (playercards[i] != null && playercards[i] != null)
                {
                    if (timePassedForCards[i] >= cardAniDurations[i] - 0.7f)
                    {
                        isMovedCard = false;
                        isReturnCardAnimation = false;
                        initCard();
                    }
                    // Alpha falls linearly from 1 at the start to 0 at duration - 0.7 s. With a
                    // 1.05 s duration it is 0.5 at 0.175 s and 0 at 0.35 s.
                    playercards[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, (cardAniDurations[i] - 0.7f - timePassedForCards[i]) / (cardAniDurations[i] - 0.7f));
                    float lerp = timePassedForCards[i] / cardAniDurations[i];
                    playercards[i].transform.position = Vector2.Lerp(playercards[i].transform.position, targetCard, lerp);
                    timePassedForCards[i] += Time.deltaTime;
                }
            }
        }

        // Rush seat slide. Unlike the chip and card animations it ends at the full duration.
        // Whichever of the move-out or move-in callbacks is set then gets this seat number and is
        // cleared, so it runs once.
        if (isMovedSeat)
        {
            if (timePassedForSeat >= seatAniDuration)
            {
                isMovedSeat = false;
                if(isMovedSeat == false && moveSeatCallback != null) {
                     moveSeatCallback(this.playerNum);
                     moveSeatCallback = null;
                }
                if(isMovedSeat == false && moveSeatInCallback != null) {
                     moveSeatInCallback(this.playerNum);
                     moveSeatInCallback = null;
                }
            }
            float lerp = timePassedForSeat / seatAniDuration;
            this.transform.localPosition = Vector2.Lerp(this.transform.localPosition, targetSeat, lerp);
            timePassedForSeat += Time.deltaTime;
        }

        // Turn timer arc: percent = elapsed * 100 / total, and the shader's _Arc1 receives 3.6
        // degrees per percent. For a 10 s turn, 2.5 s elapsed gives 25 percent and an arc of 90
        // degrees.
        if (isProgressAni && progressCurrentValue < 100.0f)
        {
            currentTimeStamp += Time.deltaTime;
            progressCurrentValue = currentTimeStamp * 100 / totalTimeStamp;
            progressBar.GetComponent<Renderer>().material.SetFloat("_Arc1", 360.0f * progressCurrentValue / 100.0f);
        }

        else
        {
            // Reached once the arc is full. Only the local player's seat reports the time-out to
            // CtrUI, and only on the frame where isProgressAni is still true, since it is cleared
            // right after.
            if (isProgressAni && this.playerNum == GetComponentInParent<gameModel>().mySeat)
            {
                CtrUI.ctrUI.OnSelectionTimeOut(this.GetComponentInParent<gameModel>().channel);
            }
            isProgressAni = false;
        }

        // Glow pulse: the first frame sets alpha to 0, then alpha rises and falls by 1.5 per
        // second, so each half cycle takes about 0.67 s.
        if (isPlayerGlowAniOn)
        {
            if (!startPlayerGlow)
            {
                startPlayerGlow = true;
                playerGlowColor.a = 0f;
                isPlayerGlowing = true;
            }
            else
            {
                if (isPlayerGlowing)
                {
                    playerGlowColor.a += (Time.deltaTime * 1.5f);
                    if (playerGlowColor.a >= 1f)
                    {
                        isPlayerGlowing = false;
                    }
                }
                else
                {
                    playerGlowColor.a -= (Time.deltaTime * 1.5f);
                    if (playerGlowColor.a <= 0f)
                    {
                        isPlayerGlowing = true;
                    }
                }
                this.playerGlowSpriteRenderer.color = playerGlowColor;
            }
        }
    }

    /// <summary>
    /// True only when this area sits in on-screen slot 0 and holds the local player's seat. Layout
    /// code uses it to give that seat larger cards, a fixed avatar place and a centred chip label.
    /// </summary>
    public bool isMySeat6Seat()
    {
        return (positionNum == 0 && this.playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat);
    }

    /// <summary>
    /// World position for a card index under the current cardCount, centred on this area's
    /// transform. sub_cy lifts the row 0.6 above the local bottom seat and 0.17 above others;
    /// 7-card games lift indexes 2 to 5 a further 0.05.
    /// </summary>
    private Vector2 getCardPosition(int index) {
        bool isMySeat = isMySeat6Seat();
        float sub_cy = isMySeat ? 0.6f : 0.17f;
        if (lib.pokerrule.is7Card(Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().gameType) && (index >= 2 && index <= 5)) {
            sub_cy = sub_cy + 0.05f;
        }

        Vector2 AvatarPoint = this.transform.position;
        Vector2 point = AvatarPoint;

        // Rows are chosen by cardCount, the last index, so each branch spreads cardCount + 1 cards
        // symmetrically around the centre. A cardCount above 6 matches no branch and returns the
        // centre point.
        if (cardCount == 0)
        {
            point = new Vector2(AvatarPoint.x, AvatarPoint.y + sub_cy);
        }
        else if (cardCount == 1)
        {
            // Two-card hand: the local bottom seat's larger cards sit 0.46 apart, other seats'
            // cards 0.36 apart.
            if(isMySeat){
                if (index == 0)
                {
                    point = new Vector2(AvatarPoint.x - 0.23f, AvatarPoint.y + sub_cy);
                }
                else
                {
                    point = new Vector2(AvatarPoint.x + 0.23f, AvatarPoint.y + sub_cy);
                }
            }else{
                if (index == 0)
                {
                    point = new Vector2(AvatarPoint.x - 0.18f, AvatarPoint.y + sub_cy);
                }
                else
                {
                    point = new Vector2(AvatarPoint.x + 0.18f, AvatarPoint.y + sub_cy);
                }
            }
        }
        else if (cardCount == 2)
        {
            if (index == 0)
            {
                point = new Vector2(AvatarPoint.x - 0.30f, AvatarPoint.y + sub_cy);
            }
            else if (index == 1)
            {
                point = new Vector2(AvatarPoint.x, AvatarPoint.y + sub_cy);
            }
            else
            {
                point = new Vector2(AvatarPoint.x + 0.30f, AvatarPoint.y + sub_cy);
            }
        }
        else if (cardCount == 3) // when player has 4 cards.
        {
            // Four cards at 0.204 spacing: -0.306, -0.102, +0.102 and +0.306 from the centre.
            if (index == 0)
            {
                point = new Vector2(AvatarPoint.x - 0.306f, AvatarPoint.y + sub_cy);
            }
            else if (index == 1)
            {
                point = new Vector2(AvatarPoint.x - 0.102f, AvatarPoint.y + sub_cy);
            }
            else if (index == 2)
            {
                point = new Vector2(AvatarPoint.x + 0.102f, AvatarPoint.y + sub_cy);
            }
            else
            {
                point = new Vector2(AvatarPoint.x + 0.306f, AvatarPoint.y + sub_cy);
            }
        }
        else if (cardCount == 4)
        {
            if (index == 0)
            {
                point = new Vector2(AvatarPoint.x - 0.4f, AvatarPoint.y + sub_cy);
            }
            else if (index == 1)
            {
                point = new Vector2(AvatarPoint.x - 0.2f, AvatarPoint.y + sub_cy);
            }
            else if (index == 2)
            {
                point = new Vector2(AvatarPoint.x + 0.0f, AvatarPoint.y + sub_cy);
            }
            else if (index == 3)
            {
                point = new Vector2(AvatarPoint.x + 0.2f, AvatarPoint.y + sub_cy);
            }
            else
            {
                point = new Vector2(AvatarPoint.x + 0.4f, AvatarPoint.y + sub_cy);
            }
        }
        else if (cardCount == 5)
        {
            // Six cards, cardCount 5, use gaps of 0.195, 0.19, 0.19, 0.19 and 0.195 between
            // neighbours.
            if (index == 0)
            {
                point = new Vector2(AvatarPoint.x - 0.48f, AvatarPoint.y + sub_cy);
            }
            else if (index == 1)
            {
                point = new Vector2(AvatarPoint.x - 0.285f, AvatarPoint.y + sub_cy);
            }
            else if (index == 2)
            {
                point = new Vector2(AvatarPoint.x - 0.095f, AvatarPoint.y + sub_cy);
            }
            else if (index == 3)
            {
                point = new Vector2(AvatarPoint.x + 0.095f, AvatarPoint.y + sub_cy);
            }
            else if (index == 4)
            {
                point = new Vector2(AvatarPoint.x + 0.285f, AvatarPoint.y + sub_cy);
            }
            else
            {
                point = new Vector2(AvatarPoint.x + 0.48f, AvatarPoint.y + sub_cy);
            }
        }
        else if (cardCount == 6)
        {
            // Seven cards, as in 7-card games, at 0.16 spacing spanning -0.48 to +0.48.
            if (index == 0)
            {
                point = new Vector2(AvatarPoint.x - 0.48f, AvatarPoint.y + sub_cy);
            }
            else if (index == 1)
            {
                point = new Vector2(AvatarPoint.x - 0.32f, AvatarPoint.y + sub_cy);
            }
            else if (index == 2)
            {
                point = new Vector2(AvatarPoint.x - 0.16f, AvatarPoint.y + sub_cy);
            }
            else if (index == 3)
            {
                point = new Vector2(AvatarPoint.x + 0.0f, AvatarPoint.y + sub_cy);
            }
            else if (index == 4)
            {
                point = new Vector2(AvatarPoint.x + 0.16f, AvatarPoint.y + sub_cy);
            }
            else if (index == 5)
            {
                point = new Vector2(AvatarPoint.x + 0.32f, AvatarPoint.y + sub_cy);
            }
            else
            {
                point = new Vector2(AvatarPoint.x + 0.48f, AvatarPoint.y + sub_cy);
            }
        }

        return point;
    }

    /// <summary>
    /// Resets the seat for a new layout. It destroys cards, hides and blanks the chip label and
    /// clears fold, bet and open-card state. It then re-runs setPlayerPosition for positionNum,
    /// which only takes playerNum if no slot was assigned yet.
    /// </summary>
    public void initLayer(int playerNum)
    {

        this.playerNum = playerNum;
        if (positionNum < 0)
        {
            positionNum = playerNum;
        }

        initCard();
        chipAmountGroup.gameObject.SetActive(false);
        chipAmountGroup.GetComponent<ChipAmount>().chipAmountText.GetComponent<TextMeshPro>().SetText("");
        model_isfold = false;
        model_betamount = 0;
        isCardOpen = false;
        setPlayerPosition(positionNum, false);
    }

    /// <summary>
    /// Scans all 15 slots, not just up to cardCount, so cards left by an interrupted deal are
    /// destroyed too.
    /// </summary>
    public void initCard()
    {
        for (int i = 0; i < playercards.Length; i++)
        {
            if (playercards[i] != null && playercards[i] != null)
            {
                Destroy(playercards[i].gameObject);
            }
        }
        cardCount = 0;
    }

    /// <summary>
    /// Restores full opacity unless the player is sitting out.
    /// </summary>
    public void initPlayerBox()
    {
        if (model_action != "SitOut")
        {
            setPlayerOn(true);
        }
    }

    public bool getOpenCard()
    {
        return isCardOpen;
    }

    /// <summary>
    /// Applies on-screen slot posnode. Sorting orders grow with the slot, so higher slots draw
    /// their chip labels above lower ones, with the text one step above its own background.
    /// </summary>
    public void setPlayerPosition(int posnode, bool isUnfinished)
    {
        this.positionNum = posnode;
        this.positionNumForKnockOut = posnode;

        chipAmountGroup.GetComponent<ChipAmount>().chipAmountBg.GetComponent<SpriteRenderer>().sortingOrder = 7 + positionNum;
        chipAmountGroup.GetComponent<ChipAmount>().chipAmountText.GetComponent<SortingGroup>().sortingOrder = 8 + positionNum;

        // The name box offset comes from the shared layout table for this table size and slot.
        playerBox.transform.localPosition = inc_position.getPlayerBoxLocalPosition(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, this.positionNum);

        // Seat side by table size. At 9 seats, slots 0 to 4 are LEFT and the rest RIGHT, while
        // knockout animations play LEFT for slots 5 to 8. The other sizes follow the same pattern
        // with their own cut points.
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat == 9)
        {
            if (positionNum == 0 || positionNum == 1 || positionNum == 2 || positionNum == 3 || positionNum == 4)
            {
                setPlayerDirectionPosition("LEFT");
            }
            else
            {
                setPlayerDirectionPosition("RIGHT");
            }

            if (this.positionNumForKnockOut == 5 || this.positionNumForKnockOut == 6 || this.positionNumForKnockOut == 7 || this.positionNumForKnockOut == 8)
            {
                setPlayerDirectionPosForKnockOut("LEFT");
            }
            else
            {
                setPlayerDirectionPosForKnockOut("RIGHT");
            }
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat == 8)
        {
            if (positionNum == 0 || positionNum == 1 || positionNum == 2 || positionNum == 3 || positionNum == 4)
            {
                setPlayerDirectionPosition("LEFT");
            }
            else
            {
                setPlayerDirectionPosition("RIGHT");
            }

            if (this.positionNumForKnockOut == 5 || this.positionNumForKnockOut == 6 || this.positionNumForKnockOut == 7)
            {
                setPlayerDirectionPosForKnockOut("LEFT");
            }
            else
            {
                setPlayerDirectionPosForKnockOut("RIGHT");
            }
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat == 6)
        {
            if (positionNum == 0 || positionNum == 1 || positionNum == 2 || positionNum == 3)
            {
                setPlayerDirectionPosition("LEFT");
            }
            else
            {
                setPlayerDirectionPosition("RIGHT");
            }

            if (this.positionNumForKnockOut == 4 || this.positionNumForKnockOut == 5)
            {
                setPlayerDirectionPosForKnockOut("LEFT");
            }
            else
            {
                setPlayerDirectionPosForKnockOut("RIGHT");
            }
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat == 4)
        {
            if (positionNum == 0 || positionNum == 1 || positionNum == 2)
            {
                setPlayerDirectionPosition("LEFT");
            }
            else
            {
                setPlayerDirectionPosition("RIGHT");
            }

            if (this.positionNumForKnockOut == 2 || this.positionNumForKnockOut == 3)
            {
                setPlayerDirectionPosForKnockOut("LEFT");
            }
            else
            {
                setPlayerDirectionPosForKnockOut("RIGHT");
            }
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat == 3)
        {
            if (positionNum == 0 || positionNum == 1)
            {
                setPlayerDirectionPosition("LEFT");
            }
            else
            {
                setPlayerDirectionPosition("RIGHT");
            }

            if (this.positionNumForKnockOut == 2)
            {
                setPlayerDirectionPosForKnockOut("LEFT");
            }
            else
            {
                setPlayerDirectionPosForKnockOut("RIGHT");
            }
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat == 2)
        {
            if (positionNum == 0)
            {
                setPlayerDirectionPosition("LEFT");
            }
            else
            {
                setPlayerDirectionPosition("LEFT");
            }

            if (this.positionNumForKnockOut == 1)
            {
                setPlayerDirectionPosForKnockOut("LEFT");
            }
            else
            {
                setPlayerDirectionPosForKnockOut("RIGHT");
            }
        }

        // Top-row seats shift the empty box 0.4 units, left for a LEFT seat and right for a RIGHT
        // seat; all other seats centre it at x 0.
        if (inc_position.isTopPositionSeats(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, positionNum))
        {
            if (this.directionPosition == "LEFT")
            {
                playerBox.GetComponent<PlayerBox>().emptyBox.transform.localPosition = new Vector2(-0.4f, 0.1f);
            }
            else
            {
                playerBox.GetComponent<PlayerBox>().emptyBox.transform.localPosition = new Vector2(0.4f, 0.1f);
            }
        }
        else
        {
            playerBox.GetComponent<PlayerBox>().emptyBox.transform.localPosition = new Vector2(0f, 0.1f);
        }

        pkoBox.transform.localPosition = inc_position.getPkoBoxPos(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, positionNum);

        // These must follow setPlayerDirectionPosition above, since setBettingChipPosition offsets
        // from the base chip position it stored.
        setAvatarPosition();
        setBettingChipPosition();
    }

    /// <summary>
    /// The chained assignment stores the side's base chip position in
    /// chipAmountGroupOrigionLocalPos and moves the label there; the equity label shares that spot.
    /// </summary>
    private void setPlayerDirectionPosition(string _pos)
    {
        directionPosition = _pos;
        chipAmountGroup.transform.localPosition = chipAmountGroupOrigionLocalPos = inc_position.getBettingAmountLocalPosition(this.directionPosition);
        equityAmountGroup.transform.localPosition = chipAmountGroup.transform.localPosition;
    }

    private void setPlayerDirectionPosForKnockOut(string _pos)
    {
        this.directionPosForKnockOut = _pos;
    }

    /// <summary>
    /// Derives the chip label's local position from the base position, whether cards are dealt and
    /// avatar depth. Example: base (-0.8, 0.3) on a LEFT seat with cards and the avatar in front
    /// gives (-0.55, 0.3); without cards it gives (-0.55, -0.1). The local bottom seat ignores the
    /// base and uses x 0 with y 1.1 or 0.5.
    /// </summary>
    private void setBettingChipPosition()
    {
        bool isMySeat = isMySeat6Seat();
        
        float chipAmountX;
        float chipAmountY;
        if (cardCount > 0)
        {
            chipAmountY = isMySeat ? 1.1f : chipAmountGroupOrigionLocalPos.y;
        }
        else
        {
            chipAmountY = isMySeat ? 0.5f : (chipAmountGroupOrigionLocalPos.y - 0.4f);
        }
        if (isMySeat)
        {
            chipAmountX = 0f;
        }
        else
        {
            if (isAvatarToFront == false)
            {
                chipAmountX = chipAmountGroupOrigionLocalPos.x;
            }
            else
            {
                if (directionPosition == "LEFT")
                {
                    chipAmountX = chipAmountGroupOrigionLocalPos.x + 0.25f;
                }
                else
                {
                    chipAmountX = chipAmountGroupOrigionLocalPos.x - 0.25f;
                }
            }
        }
        chipAmountGroup.transform.localPosition = new Vector2(chipAmountX, chipAmountY);
        equityAmountGroup.transform.localPosition = chipAmountGroup.transform.localPosition;
        // The label's world position is recorded after every layout pass.
        chipAmountGroupLastPos = chipAmountGroup.transform.position;
    }

    /// <summary>
    /// Avatar codes are decimal: category = code / 10 and face = code % 10. An empty string becomes
    /// 0. A code below 11, or an account for which isNextPahseAccount is false, gets the default
    /// logo. A non-numeric string makes int.Parse throw to the caller.
    /// </summary>
    public void SetAvatar(string avatar, bool isForced = false)
    {
        int _avatar = avatar == "" ? 0 : int.Parse(avatar);
        if (_avatar == 0 || _avatar < 11)
        {
            SetDefaultAvatar();
            return;
        }
        string nickName = playerBox.GetComponent<PlayerBox>().GetNickName();
        if (!Global.global.isNextPahseAccount())
        {
            SetDefaultAvatar();
            return;
        }
        // For a named player the pro list is fetched; for the local seat, the preferences also say
        // whether the user already changed a pro avatar.
        if (nickName != "" && (_avatar != 0 || !isForced))
        {
            proPlayer = CtrUI.ctrUI.IsProPlayer(nickName);
            if (Global.global.preference != null) 
                if (this.playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat) {
                if (Global.global.preference.HasField("modifiedProPlayerAvatar")){
                    modifiedProPlayerAvatar = Format.ToBool(Global.global.preference["modifiedProPlayerAvatar"]);
                }
            }
            // A local pro player who never changed the avatar is held to a pro avatar. If the
            // current category is missing from the pro list, the first pro entry's avatar replaces
            // it and is saved to the profile, and the result of that request is ignored.
            if (proPlayer.Count > 0 && this.playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat && modifiedProPlayerAvatar == false)
            {
                if (lib_util.util.IsContainAvatarInProPlayerList(_avatar / 10, proPlayer) == false)
                {
                     _avatar = int.Parse(Format.ToString(proPlayer[0]["avatar"]));

                     JSONObject profileInfo = new JSONObject();
                     profileInfo.AddField("avatar", _avatar.ToString());
                     restAccount.raccount.SetProfile(profileInfo)
                         .Then(() =>{
                    }).Catch((Exception rej) =>	{

                    });
                }
                SetAvatarNum(_avatar);
            }
            else
            {
                SetAvatarNum(_avatar);
            }
        }
        else
        {
            SetAvatarNum(_avatar);
        }
    }

    /// <summary>
    /// Splits the code and clamps the face to 1..5: 123 gives category 12 and face 3, while 127 and
    /// 120 both give face 1.
    /// </summary>
    private void SetAvatarNum(int avatar)
    {
        avatarCategoryNum = avatar / 10;
        faceCategoryNum = avatar % 10;
        if (faceCategoryNum == 0 || faceCategoryNum > 5)
        {
            faceCategoryNum = 1;
        }

        try
        {
            this.avatarNumber = avatar;
        }
        catch (Exception)
        {

        }

        // Drawing goes through the preference-checking method, so the avatar preference is
        // honoured for every code.
        SetAvatarForPayBigBlindCondition();
    }

    /// <summary>
    /// Picks the ring and background sprites. Pro categories 10051 to 10130 take the ring from the
    /// pro sheet, but only when this player has pro entries; categories 10125 and 10126 also take
    /// their own background. Other avatars use the standard background, and only categories up to
    /// 50 get a new ring sprite. Any load failure is swallowed.
    /// </summary>
    private void SetAvatarCircle(int avatarCategoryNum)
    {
        try
        {
            if (proPlayer != null && proPlayer.Count > 0 && avatarCategoryNum >= 10051 && avatarCategoryNum <= 10130)
            {
                Sprite[] _imgs = Resources.LoadAll<Sprite>("DynamicImg/Player_Circle_Bg_Pro");
                avatarLight.transform.GetComponent<SpriteRenderer>().sprite = lib_util.GetSpriteByName(_imgs, "Circle"+avatarCategoryNum);
                if (avatarCategoryNum == 10125 || avatarCategoryNum == 10126)
                {
                    avatarCircle.transform.GetComponent<SpriteRenderer>().sprite = lib_util.GetSpriteByName(_imgs, "Bg_"+avatarCategoryNum);
                }
                else
                {
                    Sprite[] _imgsCircle = Resources.LoadAll<Sprite>("DynamicImg/Player_Circle_Bg");
                    avatarCircle.transform.GetComponent<SpriteRenderer>().sprite = lib_util.GetSpriteByName(_imgsCircle, "Bg_Avatar");
                }
            }
            else
            {
                Sprite[] _imgsCircle = Resources.LoadAll<Sprite>("DynamicImg/Player_Circle_Bg");
                avatarCircle.transform.GetComponent<SpriteRenderer>().sprite = lib_util.GetSpriteByName(_imgsCircle, "Bg_Avatar");
                if(avatarCategoryNum <= 50) {
                    avatarLight.transform.GetComponent<SpriteRenderer>().sprite = lib_util.GetSpriteByName(_imgsCircle, "Circle"+avatarCategoryNum);
                }
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Shows the shared player logo at 0.8 scale and removes the ring sprite.
    /// </summary>
    private void SetDefaultAvatar()
    {
        avatar.transform.GetComponent<SpriteRenderer>().sprite = Lib_sprite.sprite.playerLogo;
        avatar.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        avatarLight.transform.GetComponent<SpriteRenderer>().sprite = null;
    }

    /// <summary>
    /// Draws the avatar only when the nested preference general / game-options / show-player-avatar
    /// is true. A missing key, a false value or any exception while loading falls back to the
    /// default logo.
    /// </summary>
    public void SetAvatarForPayBigBlindCondition()
    {
        try
        {
            if (Global.global.preference != null &&
                Global.global.preference.HasField("general") &&
                Global.global.preference["general"].HasField("game-options") &&
                Global.global.preference["general"]["game-options"].HasField("show-player-avatar") &&
                Format.ToBool(Global.global.preference["general"]["game-options"]["show-player-avatar"]))
            {
                // The sheet name carries the category and the sprite inside is named by the face
                // digit, so category 12, face 3 loads sprite "3" from Player_Avatar12.
                Sprite[] _imgs = Resources.LoadAll<Sprite>("DynamicImg/Player_Avatar" + avatarCategoryNum);
                avatar.transform.GetComponent<SpriteRenderer>().sprite = lib_util.GetSpriteByName(_imgs, faceCategoryNum.ToString());
                avatar.transform.localScale = new Vector3(1f, 1f, 1);
                SetAvatarCircle(avatarCategoryNum);
            }
            else
            {
                SetDefaultAvatar();
            }
        }
        catch (Exception)
        {
            SetDefaultAvatar();
        }

    }

    private List<JSONObject> IsProPlayer(string nickName)
    {
        return new List<JSONObject>();
    }

    /// <summary>
    /// The local bottom seat keeps a fixed spot at 0.48 scale. Other seats raise the avatar box to
    /// y 0.45 while holding live cards; otherwise it sits at 0.14 on top-row seats and 0.05
    /// elsewhere.
    /// </summary>
    private void setAvatarPosition()
    {

        if (isMySeat6Seat())
        {
            avatarBox.transform.localPosition = new Vector2(0, 0.1f);
            avatarBox.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
        }
        else
        {
            if (cardCount > 0 && model_isfold == false)
            {
                avatarBox.transform.localPosition = new Vector2(0, 0.45f);
            }
            else
            {
                avatarBox.transform.localPosition = inc_position.isTopPositionSeats(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, positionNum) ? new Vector2(0, 0.14f) : new Vector2(0, 0.05f);
            }
        }
        // The dealer marker is re-placed after every avatar move, using dealerSeat from the shared
        // gameModel.
        GetComponentInParent<PlayView>().setDealer(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().dealerSeat);
    }

    // Set always card and avatar position.
    public void setCardPosition()
    {
        // Touches every slot from 0 to cardCount with no null check, so it expects the hand to be
        // fully dealt.
        for (int i = 0; i < cardCount + 1; i++)
        {
            playercards[i].GetComponent<Card>().setCardPosition(getCardPosition(i));
        }
        setAvatarPosition();
        setBettingChipPosition();
    }

    // Set only card and avatar position when card didn't move.
    public void setCardPositionWhenDoNotMoving()
    {
        for (int i = 0; i < cardCount + 1; i++)
        {

            // Unlike setCardPosition, empty slots are skipped, and cards whose isMoved is set keep
            // their current place.
            if (playercards[i] == null)
            {
                continue;
            }

            Card card = playercards[i].GetComponent<Card>();

            if (card.isMoved == false)
            {
                card.setCardPosition(getCardPosition(i));
            }

        }
        setAvatarPosition();
        setBettingChipPosition();
    }

    public delegate void callbackFlipCard(int seat);

    /// <summary>
    /// Face-up reveal: each entry of cards goes to the card in the same slot, and each index gets a
    /// pending key that the card's callback removes. When the last card finishes, hand equities are
    /// requested for this table and _callback gets this seat. An empty list starts no flips, so
    /// neither runs.
    /// </summary>
    public void flipCard(JSONObject cards, callbackFlipCard _callback = null)
    {
        isCardOpen = true;
        Dictionary<int, string> reqFlipCards = new Dictionary<int, string>();
        string[] arrayCards = new string[cards.list.Count];

        int count = 0;
        foreach (JSONObject jsonCard in cards.list)
        {
            reqFlipCards.Add(count, "flipCardAni");
            arrayCards[count] = Format.ToString(jsonCard);
            count++;
        }

        for (int i = 0; i < arrayCards.Length; i++)
        {
            if (arrayCards[i] != null)
            {
                playercards[i].GetComponent<Card>().flipCardWithString(arrayCards[i], i, flipCardIndex =>
                {
                    reqFlipCards.Remove(flipCardIndex);

                    if (reqFlipCards.Count == 0)
                    {
                        GamesApiPlay.gamesApiPlay.run_HandEquities(getId());
                        if (_callback != null)
                        {
                            _callback(this.playerNum);
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Turns cards 0..cardCount back face down, passing whether this is the local seat. _callback
    /// fires once, after every card has reported.
    /// </summary>
    public void revertCard(callbackFlipCard _callback = null)
    {
        Dictionary<int, string> reqFlipCards = new Dictionary<int, string>();

        for (int i = 0; i < cardCount + 1; i++)
        {
            reqFlipCards.Add(i, "revertCardAni");
        }
        bool ismyseat = (this.playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat);

        for (int i = 0; i < cardCount + 1; i++)
        {
            playercards[i].GetComponent<Card>().runRevertCard(i, ismyseat, flipCardIndex =>
            {
                reqFlipCards.Remove(flipCardIndex);
                if (reqFlipCards.Count == 0 && _callback != null)
                {
                    _callback(this.playerNum);
                }
            });
        }
    }

    /// <summary>
    /// Creates the next card at slot cardCount, scaled 0.45 for the local bottom seat and 0.35 for
    /// others. GetComponentInParent starts at this object, so the parent is this area's own
    /// transform, and SetAsLastSibling moves the new card after its siblings.
    /// </summary>
    private void assignCard(string _mycard, bool isUnfinished = false)
    {
        bool isMySeat = this.isMySeat6Seat();

        playercards[cardCount] = Instantiate(card);

        if (isMySeat)
        {
            playercards[cardCount].transform.localScale = new Vector3(0.45f, 0.45f, 1);
        }
        else
        {
            playercards[cardCount].transform.localScale = new Vector3(0.35f, 0.35f, 1);
        }
        playercards[cardCount].parent = this.GetComponentInParent<Transform>().transform;

        playercards[cardCount].SetAsLastSibling();

        // MoveCard gets the slot index and reports an index back. Removing it from reqMoveCard and
        // finding the map empty means the whole deal has landed.
        playercards[cardCount].GetComponent<Card>().MoveCard(new Vector2(getCardPosition(cardCount).x, getCardPosition(cardCount).y), _mycard, cardCount, false, isUnfinished, cardArrayIndex =>
        {
            reqMoveCard.Remove(cardArrayIndex);

            if (reqMoveCard.Count == 0 && getCardCallback != null)
            {
                getCardCallback(playerNum);
            }
        });
    }

    public delegate void CallbackGetCard(int playerNum);

    /// <summary>
    /// Set by each GetCard call, so a later call replaces the callback of a deal still in flight.
    /// </summary>
    private CallbackGetCard getCardCallback;
    /// <summary>
    /// Deal coroutines are kept so stopTimersAndAnimations can stop cards still waiting on their
    /// delay.
    /// </summary>
    private List<Coroutine> coroutines__GetCard = new List<Coroutine>();

    // 카드 이동에 시간을 두기 위해 Coroutine 사용
    public void GetCard(string[] cards, CallbackGetCard _callback, bool isUnfinished = false)
    {
        // A single card is added after the last slot, and its pending key equals its slot. Several
        // cards deal the first at once and the rest from coroutines at 0.5 s steps, or 0.1 s when
        // isUnfinished: three cards land at 0, 0.5 and 1.0 s. That path uses keys 0..n-1 and
        // cards[cardCount], so it expects cardCount to be 0 on entry.
        getCardCallback = _callback;

        if (cards.Length < 2)
        {
            cardCount++;
            reqMoveCard.Add(cardCount, "cardMoveAni");
            assignCard(cards[0], isUnfinished);
            return;
        }
        else
        {
            for (int i = 0; i < cards.Length; i++)
            {
                reqMoveCard.Add(i, "cardMoveAni");
            }

            assignCard(cards[cardCount], isUnfinished);

            float timeout = !isUnfinished ? 0.5f : 0.1f;

            for (int i = 0; i < cards.Length - 1; i++)
            {
                coroutines__GetCard.Add(StartCoroutine(getCardWithWaitTime(cards, timeout * (i + 1), isUnfinished)));
            }
        }
    }

    /// <summary>
    /// Applies one seat entry from the server. Missing fields fall back to seat -1, chips 0, sitIn
    /// and reserved false and an empty id. The bounty is only updated when present, and the old one
    /// is kept in prevBounty.
    /// </summary>
    public void setPlayerSeatState(JSONObject sitter)
    {
        int seatNum = sitter.HasField("seat") ? Format.ToInt(sitter["seat"]) : -1;
        this.playerNum = seatNum;
        if (this.positionNum < 0)
        {
            this.positionNum = seatNum;
        }

        chipAmountGroup.GetComponent<ChipAmount>().chipAmountBg.GetComponent<SpriteRenderer>().sortingOrder = 7 + positionNum;
        chipAmountGroup.GetComponent<ChipAmount>().chipAmountText.GetComponent<SortingGroup>().sortingOrder = 8 + positionNum;

        model_reservedForWaitPlayer = false;

        model_maxamount = sitter.HasField("chip") ? Format.ToLong(sitter["chip"]) : 0;
        model_isSeat = sitter.HasField("sitIn") ? Format.ToBool(sitter["sitIn"]) : false;
        model_reserved = sitter.HasField("reserved") ? Format.ToBool(sitter["reserved"]) : false;
        externalId = sitter.HasField("id") ? Format.ToString(sitter["id"]) : "";

        if(sitter.HasField("bounty")) {
            prevBounty = bounty;
            bounty = Format.ToLong(sitter["bounty"]);
        }

        if (sitter.HasField("bountyTarget")) {
            bindTargetBountyToPlayer(Format.ToBool(sitter["bountyTarget"]));
        }

        resetUpPlayerGlowImg();
        setUpGlowImgFilter(false);

        string nickName = sitter.HasField("name") ? Format.ToString(sitter["name"]) : "";


        // A reserved player who is sitting shows only the reservation box. Everyone else gets the
        // info box. A player neither reserved nor sitting is shown as sitting out, and
        // model_isSeat is then forced true so the seat counts as occupied.
        if (model_reserved && model_isSeat)
        {
            setReservation(model_reserved);
        }
        else
        {
            playerBox.GetComponent<PlayerBox>().setPlayerBox(seatNum, this.model_maxamount, nickName);
            playerBox.GetComponent<PlayerBox>().infoBox.gameObject.SetActive(true);
            playerBox.GetComponent<PlayerBox>().emptyBox.gameObject.SetActive(false);
            joinTableTxt.GetComponent<TextMeshPro>().SetText("");
            avatarLight.gameObject.SetActive(true);
            if (model_reserved == false && model_isSeat == false) {
                setPlayerAction("SitOut", model_maxamount, -1);
            }
            model_isSeat = true;
        }
        // Avatar and bounty box are set inside a try, so an exception from the avatar code or the
        // bounty check leaves the seat state above applied.
        try
        {
            string av = sitter.HasField("avatar") ? Format.ToString(sitter["avatar"]) : "";
            SetAvatar(av);
            // The bounty box shows for any player with a bounty in a PKO tournament, or for a
            // bounty target that has a bounty in any game.
            if ((Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isPKO && sitter.HasField("bounty"))
                || (sitter.HasField("bountyTarget") && Format.ToBool(sitter["bountyTarget"]) && sitter.HasField("bounty"))) {
                showPkoBox(true, Format.ToLong(sitter["bounty"]));
            } else {
                showPkoBox(false, 0);
            }
        }
        catch (System.Exception)
        {

        }

    }

    /// <summary>
    /// Each coroutine bumps the shared cardCount after its delay, so the shortest delay takes slot
    /// 1, the next slot 2, and so on; the increasing delays in GetCard keep them in order.
    /// </summary>
    public IEnumerator getCardWithWaitTime(string[] cards, float sec, bool isUnfinished)
    {
        yield return new WaitForSeconds(sec);
        cardCount++;
        assignCard(cards[cardCount], isUnfinished);
    }

    /// <summary>
    /// Colours the empty box and its text from the playerArea colour config, with fixed hex
    /// fallbacks when a key is missing. Any type other than Reserved or Join gets a translucent
    /// black box with white text.
    /// </summary>
    void setEmptyBoxColor(string type)
    {
        string color;
        JSONObject colorObj = Global.global.colorConfig["playerArea"];
        if (type == "Reserved")
        {
            color = (colorObj != null && colorObj.HasField("reservedBtnBg")) ? Format.ToString(colorObj["reservedBtnBg"]) : "#ffffff";
            playerBox.GetComponent<PlayerBox>().emptyBox.GetComponent<SpriteRenderer>().color = Format.ParseColor32(color);

            color = (colorObj != null && colorObj.HasField("reservedBtnTxt")) ? Format.ToString(colorObj["reservedBtnTxt"]) : "#000000";
            joinTableTxt.GetComponent<TextMeshPro>().color = Format.ParseColor32(color);

        }
        else if (type == "Join")
        {
            color = (colorObj != null && colorObj.HasField("joinBtnBg")) ? Format.ToString(colorObj["joinBtnBg"]) : "#ff0000";
            playerBox.GetComponent<PlayerBox>().emptyBox.GetComponent<SpriteRenderer>().color = Format.ParseColor32(color);

            color = (colorObj != null && colorObj.HasField("joinBtnTxt")) ? Format.ToString(colorObj["joinBtnTxt"]) : "#ffffff";
            joinTableTxt.GetComponent<TextMeshPro>().color = Format.ParseColor32(color);
        }
        else
        {
            playerBox.GetComponent<PlayerBox>().emptyBox.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.25f);
            joinTableTxt.GetComponent<TextMeshPro>().color = Color.white;
        }
    }

    /// <summary>
    /// Empties the seat display. Without isForce, a seat still marked sitting or reserved is left
    /// untouched. Rush games keep the info box. Only non-tournament, non-rush tables show the empty
    /// box, labelled JOIN when the local player has neither a seat nor a reservation.
    /// </summary>
    public void clearSeat(bool isForce = false)
    {
        if ((model_reserved || model_isSeat) == true)
        {
            if (isForce == false)
            {
                return;
            }
        }
        model_isSeat = false;
        model_reserved = false;
        initLayer(this.playerNum);
        if (lib_pokerrule.pokerrule.isRushPoker(getId()) == false)
        {
            playerBox.GetComponent<PlayerBox>().initLayer();
            playerBox.GetComponent<PlayerBox>().infoBox.gameObject.SetActive(false);
        }
    
        // This runs after initLayer has reset cardCount to 0, so setSitIn's folded-with-cards
        // guard cannot block clearing the action.
        setSitIn();
        avatarLight.gameObject.SetActive(false);

        if (lib_pokerrule.pokerrule.isTournament(getId()) == false && lib_pokerrule.pokerrule.isRushPoker(getId()) == false)
        {

            playerBox.GetComponent<PlayerBox>().emptyBox.gameObject.SetActive(true);
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat < 0 && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().reservedSeat < 0)
            {
                string joinString = Global.global.langGameView["playerinfo"].HasField("join") ? Format.ToString(Global.global.langGameView["playerinfo"]["join"]).ToUpper() : "JOIN";
                joinTableTxt.GetComponent<TextMeshPro>().SetText(joinString);
                setEmptyBoxColor("Join");
            }
            else
            {
                joinTableTxt.GetComponent<TextMeshPro>().SetText("");
                setEmptyBoxColor("Empty");
            }
        }
        else
        {
            playerBox.GetComponent<PlayerBox>().emptyBox.gameObject.SetActive(false);
            joinTableTxt.GetComponent<TextMeshPro>().SetText("");
        }
        setJoinRestriction(false);
        showPkoBox(false, 0);

    }

    /// <summary>
    /// Acts only for next-phase accounts at cash tables that are not rush. Passing false means the
    /// table's isRestrictedJoinTable is used. The empty box stays visible when the local player is
    /// seated, this seat is taken or reserved, or rail tickets are not negative and joining is
    /// unrestricted. Otherwise the text turns fully transparent and the box renderer is disabled.
    /// </summary>
    public void setJoinRestriction(bool isRestrictedJoinTable = false) {
        if (Global.global.isNextPahseAccount() == false) {
            return;
        }
        if (lib_pokerrule.pokerrule.isCashGame(getId()) == false || (lib_pokerrule.pokerrule.isCashGame(getId()) == true && lib_pokerrule.pokerrule.isRushPoker(getId()) == true)) {
            return;
        }
        if (isRestrictedJoinTable == false) {
            isRestrictedJoinTable = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isRestrictedJoinTable;
        }

        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat >= 0 || model_isSeat == true || model_reserved == true || (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().extraRailTableTicketCnt >= 0 && isRestrictedJoinTable == false))
        {
            joinTableTxt.GetComponent<TextMeshPro>().color = new Color(joinTableTxt.GetComponent<TextMeshPro>().color.r, joinTableTxt.GetComponent<TextMeshPro>().color.g, joinTableTxt.GetComponent<TextMeshPro>().color.b, 1f);
            playerBox.GetComponent<PlayerBox>().emptyBox.GetComponent<SpriteRenderer>().enabled = true;
        }
        else
        {
            joinTableTxt.GetComponent<TextMeshPro>().color = new Color(joinTableTxt.GetComponent<TextMeshPro>().color.r, joinTableTxt.GetComponent<TextMeshPro>().color.g, joinTableTxt.GetComponent<TextMeshPro>().color.b, 0f);
            playerBox.GetComponent<PlayerBox>().emptyBox.GetComponent<SpriteRenderer>().enabled = false;
        }

    }

    public void updatePlayerBalance()
    {
        playerBox.GetComponent<PlayerBox>().setPlayerBalance(model_maxamount);
    }

    public void updateAmount(long userAmount)
    {
        model_maxamount = userAmount;
        updatePlayerBalance();
    }

    public void setPlayItSafeAction(long playItSafeAmount)
    {
        isPlayItSafeDisplay = true;
        playerBox.GetComponent<PlayerBox>().setPlayItSafeAction(playItSafeAmount);
    }

    public void unsetPlayItSafeAction()
    {
        isPlayItSafeDisplay = false;
        playerBox.GetComponent<PlayerBox>().unsetPlayItSafeAction();
    }

    /// <summary>
    /// Applies an action from the server, and a negative playerAmount keeps the current stack. Once
    /// model_action is SitOut it keeps that label until setSitIn clears it. The name box then keeps
    /// showing SitOut and no action sound plays, while the fold handling below still follows str.
    /// </summary>
    public void setPlayerAction(string str, long playerAmount, long betChip)
    {
        if (playerAmount >= 0)
        {
            updateAmount(playerAmount);
        }
        bool isAllInSound = false;
        if (model_action != "SitOut")
        {
            // An action that puts in chips and leaves the stack at 0 is relabelled AllIn, so a
            // Call with playerAmount 0 shows and sounds as AllIn.
            if (playerAmount == 0 && (str == "Bet" || str == "Call" || str == "RaiseTo" || str == "PostDead" || str == "SmallBlind" || str == "PostBlind" || str == "PostAnte" || str == "BigBlind" || str == "DoubleBet" || str == "DoubleRaiseTo"))
            {
                model_action = "AllIn";
            }
            else
            {
                model_action = str;
            }
        }

        // isAllInSound needs a next-phase account with the all-in experience on while the local
        // seat is all in. The local seat then gets it every time; any other seat only until its
        // own isAllInSoundPlayed is set.
        if (Global.global.isNextPahseAccount() && CtrUiPreference.ctrUiPreference.IsAllInExperience(getId()) && GetComponentInParent<PlayView>().IsAllInStatus(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat))
        {
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == this.playerNum || isAllInSoundPlayed == false) {
                isAllInSound = true;
                isAllInSoundPlayed = true;
            }
        }
        
        if (str == "SitOut" || str == "Fold")
        {
            setPlayerOn(false);
        }

        if (str == "Fold")
        {
            model_isfold = true;
            // Another player's folded cards either just hide, when PlayView's
            // getHaveCardsPlayerCount for this seat returns 2, or animate back through returnCard;
            // the local player's cards stay.
            if (this.playerNum != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
            {
                if(GetComponentInParent<PlayView>().getHaveCardsPlayerCount(this.playerNum) == 2) {
                    for (int i = 0; i < playercards.Length; i++)
                    {
                        if (playercards[i] != null && playercards[i] != null)
                        {
                            playercards[i].GetComponent<SpriteRenderer>().enabled = false;
                        }
                    }
                }else {
                    returnCard();
                }
            }
        }

        // A capChip of 0 turns every betting action into the Cap label and skips the action sounds
        // below.
        if (capChip == 0 && (model_action == "Bet" || model_action == "DoubleBet" || model_action == "RaiseTo" || model_action == "DoubleRaiseTo" || model_action == "AllIn" || model_action == "AllInRaise" || model_action == "Call"))
        {
            playerBox.GetComponent<PlayerBox>().setPlayerAction("Cap");
        }
        else
        {
            playerBox.GetComponent<PlayerBox>().setPlayerAction(this.model_action);
            // Call and the raise actions play all_in_2 when isAllInSound is set and the table is
            // not all-in-or-fold. The local seat's own all-in starts the suspense music when the
            // table is not all-in-or-fold; for next-phase accounts this also needs the all-in
            // experience on.
            switch (model_action)
            {
                case "Check":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.check); // check.
                    break;
                case "Bet":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips); // Chip.
                    break;
                case "DoubleBet":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips); // Chip.
                    break;
                case "PostAnte":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips); // Ante.
                    break;
                case "PostBlind":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips); // Blind.
                    break;
                case "PostDead":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips); // Dead.
                    break;
                case "BigBlind":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips_move1); // Chip.

                    break;
                case "SmallBlind":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips_move2); // Chip.
                    break;
                case "Call":
                    if (Global.global.isNextPahseAccount())
                    {
                        if (isAllInSound == true && lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false)
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in_2);
                        }
                        else
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.bet_or_raise);
                        }
                    }
                    else
                    {
                        lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.bet_or_raise);
                    }
                    break;
                case "BringIn":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips_move); // Chip.
                    break;
                case "Fold":
                    lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.fold); // Fold.
                    break;
                case "RaiseTo":
                    if (Global.global.isNextPahseAccount())
                    {
                        if (isAllInSound == true && lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false)
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in_2);
                        }
                        else
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in);
                        }
                    }
                    else
                    {
                        lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in);
                    }
                    break;
                case "DoubleRaiseTo":
                    if (Global.global.isNextPahseAccount())
                    {
                        if (isAllInSound == true && lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false)
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in_2);
                        }
                        else
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in);
                        }
                    }
                    else
                    {
                        lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in);
                    }
                    break;
                case "AllIn":
                case "AllInRaise":
                    if (Global.global.isNextPahseAccount())
                    {
                        if(CtrUiPreference.ctrUiPreference.IsAllInExperience(getId()) && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == this.playerNum)
                        {
                            if(lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false) {
                                lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in_2);
                            }
                            if(lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false)
                            {
                                playAllInSuspense();
                            }
                        }
                        else
                        {
                            if (isAllInSound == true && lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false)
                            {
                                lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in_2);
                            }
                            else
                            {
                                lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips);
                            }
                        }
                    }
                    else
                    {
                        if (lib_pokerrule.pokerrule.isAllinOrFold(getId()) == false && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == this.playerNum)
                        {
                            playAllInSuspense();
                        }
                        else
                        {
                            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.chips);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Plays the suspense sound at volume 100 and records on the shared gameModel that it is on and
    /// when it started.
    /// </summary>
    private void playAllInSuspense()
    {
        lib_sound.sound.setVolume((int)EnumDef.SFX.all_in_suspense, 100);
        lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.all_in_suspense);
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isAllInSuspenseMusicOn = true;
        double now = DateFormat.newDateGetTime();
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().allInSuspenseTimestamp = now;
    }

    /// <summary>
    /// Call and the blinds add to the amount already in front; every other flag replaces it,
    /// betAmount being the round total. Example: BigBlind 100 then Call 200 gives 300, and a later
    /// RaiseTo 600 gives 600. Blinds and aggressive actions draw yellow chips, the rest green.
    /// </summary>
    public void betChip(string btnFlag, long betAmount, bool isUnfinished)
    {
        if (btnFlag == "Call" || btnFlag == "BigBlind" || btnFlag == "SmallBlind")
        {
            model_betamount += betAmount;
        }
        else
        {
            model_betamount = betAmount;
        }

        string chipColor = (btnFlag == "AllIn" || btnFlag == "RaiseTo" || btnFlag == "Bet" || btnFlag == "AllInRaise" || btnFlag == "DoubleRaiseTo" || btnFlag == "BigBlind" || btnFlag == "SmallBlind" || btnFlag == "PostBlind") ? "Yellow" : "Green";
        setChips(model_betamount, chipColor);

        // An ante marks the whole table, and finishRound clears the flag at the end of the round.
        if(btnFlag == "PostAnte") {
            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isAnteBet = true;
        }
    }

    /// <summary>
    /// Draws the amount. Only a positive amount snaps the label to its base position and shows it;
    /// zero redraws but leaves the label's visibility as it was.
    /// </summary>
    public void setChips(long model_betamount, string colorType = "Green")
    {
        this.chipColorType = colorType;
        chipAmountGroup.GetComponent<ChipAmount>().setChips(model_betamount, colorType);

        if (model_betamount > 0)
        {
            chipAmountGroup.transform.localPosition = chipAmountGroupOrigionLocalPos;
            chipAmountGroup.gameObject.SetActive(true);
        }
    }

    public void setEquity(string percentage, string _color)
    {
        equityAmountGroup.gameObject.SetActive(true);
        equityAmountGroup.GetComponent<ChipAmount>().setEquity(percentage, _color);
    }

    public void unsetEquity()
    {
        equityAmountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Overwrites bet and stack with the server's values and redraws in the previous chip colour.
    /// </summary>
    public void returnChip(long betChip, long playerBalance)
    {
        model_maxamount = playerBalance;
        model_betamount = betChip;
        setChips(model_betamount, this.chipColorType);
        updatePlayerBalance();
    }

    public void setPlayerCapChip(long capChip)
    {
        if (capChip >= 0)
        {
            this.capChip = capChip;
        }

    }
    
    /// <summary>
    /// Clears this seat's bet and the table-wide ante flag; collectChip calls it first.
    /// </summary>
    public void finishRound()
    {
        model_betamount = 0;
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isAnteBet = false;
    }

    public delegate void CallbackCollectChip(int playerNumber);

    private CallbackCollectChip collectChipCallback;

    /// <summary>
    /// Animates the chip label toward a point 2.6 units up the game view when the label is visible,
    /// isAnimation is set and the show-animations preference is true; Update then runs the callback
    /// after 0.8 s. Otherwise the label hides and the callback runs at once.
    /// </summary>
    public void collectChip(bool isAnimation, CallbackCollectChip _callbackCollectChip)
    {
        finishRound();
        if (chipAmountGroup.gameObject.activeSelf && isAnimation && Global.global.preference != null && Global.global.preference.HasField("general")
                         && Global.global.preference["general"].HasField("game-options")
                         && Global.global.preference["general"]["game-options"].HasField("show-animations")
                         && Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]))
        {
            collectChipCallback = _callbackCollectChip;

            isMovedChip = true;
            targetChip = inc_position.getPositionWithGameView(getId(),0f, 2.6f);
            float target_distance_chip = Vector2.Distance(chipAmountGroup.transform.position, targetChip);
            // Speed is distance / 1.5, so the duration below comes out at 1.5 s whenever the label
            // is not already on the target.
            movePerDistanceChip = target_distance_chip / 1.5f;
            chipAniDuration = Vector2.Distance(chipAmountGroup.transform.position, targetChip) / movePerDistanceChip;
            timePassed = 0;
        }
        else
        {
            isMovedChip = false;
            chipAmountGroup.gameObject.SetActive(false);
            _callbackCollectChip(this.playerNum);
        }
    }

    /// <summary>
    /// Reads the timer object's active state, which runTimerAnimation sets and stopTimerAnimation
    /// clears.
    /// </summary>
    public bool isRunningTimer()
    {
        return progressBar.gameObject.activeSelf;
    }

    /// <summary>
    /// Undoes runTimerAnimation: it sends the avatar back, zeroes the arc and counters, turns off
    /// the border and glow, clears the sit-out time bank flag, hides the bar and cancels the
    /// per-second tick.
    /// </summary>
    public void stopTimerAnimation()
    {
        backToAvatar();

        isProgressAni = false;
        currentTimeStamp = 0;
        progressCurrentValue = 0;
        playerBorderRenderer.gameObject.SetActive(false);
        this.stopPlayerGlowAni();

        isSitOutTimeBank = false;

        progressBar.gameObject.SetActive(false);

        CancelInvoke("RunScheduleWithSec");
        time = 0;
    }

    /// <summary>
    /// Colours the timer bar by turn status, in this order: TimeBank, then Lock or a sit-out time
    /// bank, then normal action. Each colour comes from the colour config with a hex fallback;
    /// without a playerArea config the initial value is used.
    /// </summary>
    public void ReformGlowLayer() {
        string color = "#277af6";
        if (Global.global.colorConfig != null && Global.global.colorConfig.HasField("playerArea"))
        {
            JSONObject colorObj = Global.global.colorConfig["playerArea"];

            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().turnSeatStatus == "TimeBank")
            {
                color = colorObj != null && colorObj.HasField("progressTimeBank") ? Format.ToString(colorObj["progressTimeBank"]) : "#fbb03b";
            }
            else if(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().turnSeatStatus == "Lock" || isSitOutTimeBank)
            {
                color = colorObj != null && colorObj.HasField("progressDisconnectTimeBank") ? Format.ToString(colorObj["progressDisconnectTimeBank"]) : "#e01e26";
            }
            else
            {
                color = colorObj != null && colorObj.HasField("progressAction") ? Format.ToString(colorObj["progressAction"]) : "#277af6";
            }

        }

        progressBar.GetComponent<SpriteRenderer>().color = Format.ParseColor32(color);
    }

    /// <summary>
    /// Starts a turn countdown of time seconds: Update fills the arc and the repeating invoke ticks
    /// the whole-second count. The warning sound plays only on the local player's turn in TimeBank,
    /// Lock or a sit-out time bank.
    /// </summary>
    public void runTimerAnimation(int time, bool isSitOutTimeBank = false, bool isSeatsOnRebuy = false)
    {
        this.isSeatsOnRebuy = isSeatsOnRebuy;

        this.isSitOutTimeBank = isSitOutTimeBank;

        ReformGlowLayer();

        if ((Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().turnSeatStatus == "TimeBank" || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().turnSeatStatus == "Lock") || isSitOutTimeBank)
        {
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currentSeat == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
            {
                lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.timeout2); // Counter 5 seconds count.
            }
        }
        progressBar.gameObject.SetActive(true);
        progressCurrentValue = 0.0f;
        isProgressAni = true;
        turnSec = time;
        totalTimeStamp = time;
        currentTimeStamp = 0f;
        frontToAvatar();

        this.time = time;

        // The first tick is immediate, so with time 10 the first report is 9, and the invoke
        // cancels itself on the tick that reaches 0.
        InvokeRepeating("RunScheduleWithSec", 0f, 1f);
    }

    private void RunScheduleWithSec() {
        // Stops everything if this table's view no longer exists.
        if (Kpoker.kpoker.gView[getId()] == null) {
            stopTimerAnimation();
            return;
        }

        this.time -= 1;
        // Only the local seat, outside a sit-out time bank, reports the seconds left to the
        // multi-table bar.
        if (this.playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
        {
            if(isSitOutTimeBank == false)
                {
                    if (this.time >= 0) {
                        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().updateGameStatus(getId(),"TurnOn",time);
                    }
                }
        }
        if (this.time <= 0) {
            CancelInvoke("RunScheduleWithSec");
        }
    }

    public void ShowTimer() {

    }

    public void SetIsDisconnectionTimeBank(bool isDisconnectionTimeBank) {
    }

    /// <summary>
    /// Brings the avatar above the cards (sorting orders 10 and 11, scale 0.48) and re-runs layout.
    /// In 7-card games it hands over to backToAvatar. backToAvatar hands back here only for the
    /// local bottom seat of a non-7-card game, so the two never call each other in a loop.
    /// </summary>
    public void frontToAvatar()
    {
        if (lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType))
        {
            backToAvatar();
            return;
        }
        
        isAvatarToFront = true;
        avatarBox.GetComponent<SpriteRenderer>().sortingOrder = 10;
        avatarLight.GetComponent<SpriteRenderer>().sortingOrder = 10;
        avatarCircle.GetComponent<SpriteRenderer>().sortingOrder = 10;
        avatar.GetComponent<SpriteRenderer>().sortingOrder = 11;
        avatarBox.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
        setAvatarPosition();
        setBettingChipPosition();
    }

    /// <summary>
    /// Sends the avatar behind (orders 0 and 1, scale 0.43) and re-runs layout. The local bottom
    /// seat of a non-7-card game is redirected to stay in front, and 7-card games also drop the
    /// timer bar to order 0.
    /// </summary>
    public void backToAvatar()
    {
        bool isMySeat = isMySeat6Seat();

        if (!lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) & isMySeat)
        {
            frontToAvatar();
            return;
        }

        if (lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType))
        {
            progressBar.GetComponent<SpriteRenderer>().sortingOrder = 0;
        }

        isAvatarToFront = false;
        avatarBox.GetComponent<SpriteRenderer>().sortingOrder = 0;
        avatarLight.GetComponent<SpriteRenderer>().sortingOrder = 0;
        avatarCircle.GetComponent<SpriteRenderer>().sortingOrder = 0;
        avatar.GetComponent<SpriteRenderer>().sortingOrder = 1;
        avatarBox.transform.localScale = new Vector3(0.43f, 0.43f, 1f);

        setAvatarPosition();
        setBettingChipPosition();
    }

    public long getPlayerAmount()
    {
        return this.model_maxamount;
    }

    public long getBetAmount()
    {
        return this.model_betamount;
    }

    /// <summary>
    /// Shows the points 0.2 above the avatar box and hides them after 3 seconds; zero or negative
    /// points show nothing.
    /// </summary>
    public void alertBeastPoints(int points)
    {
        if (points <= 0) return;

        float avatarBox_x = avatarBox.transform.localPosition.x;
        float avatarBox_y = avatarBox.transform.localPosition.y + 0.2f;

        beastPointGroup.transform.localPosition = new Vector2(avatarBox_x, avatarBox_y);
        beastPointGroup.gameObject.SetActive(true);
        beastPointGroup.GetComponent<BeastPoints>().setPoints(points);

        Invoke("disableBeastPoints", 3.0f);
    }

    private void disableBeastPoints()
    {
        beastPointGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds the win to both the chips shown in front and the stack, then redraws the chips in
    /// green.
    /// </summary>
    public void setWinChip(long playerChip, long winChip)
    {
        model_betamount += winChip;
        model_maxamount += winChip;

        updatePlayerBalance();
        setChips(model_betamount);
    }

    /// <summary>
    /// Folds the hand away. A table other than the active game channel never animates. With
    /// animation, Update slides and fades the cards toward a point 1.4 units up the game view and
    /// destroys them at the end; otherwise they are destroyed now.
    /// </summary>
    public void returnCard(bool isAnimation = true)
    {
        if (Kpoker.kpoker.gameChannel != getId())
        {
            isAnimation = false;
        }

        model_isfold = true;
        if (isAnimation && Global.global.preference != null && Global.global.preference.HasField("general")
                         && Global.global.preference["general"].HasField("game-options")
                         && Global.global.preference["general"]["game-options"].HasField("show-animations")
                         && Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]))
        {
            isReturnCardAnimation = true;
            if (cardCount > 0)
            {
                this.isMovedCard = true;
                targetCard = inc_position.getPositionWithGameView(getId(), 0f, 1.4f);
                for (int i = 0; i < cardCount + 1; i++)
                {
                    if (playercards[i] != null && playercards[i] != null)
                    {
                        float target_distance_card = Vector2.Distance(playercards[i].transform.position, targetCard);
                        // Each card's speed is its own distance / 1.05, but its duration uses card
                        // 0's distance. Card 0 therefore takes 1.05 s, and a card twice as far
                        // away as card 0 takes 0.525 s.
                        movePerDistanceCards[i] = target_distance_card / 1.05f;
                        cardAniDurations[i] = Vector2.Distance(playercards[0].transform.position, targetCard) / movePerDistanceCards[i];
                        timePassedForCards[i] = 0f;
                    }
                }
            }
        }
        else
        {
            this.isMovedCard = false;
            isReturnCardAnimation = false;
            initCard();
        }
        setPlayerOn(false);
    }

    /// <summary>
    /// Applies a Fold with no animation: it dims the seat and, for other players, destroys the
    /// cards at once and re-places the avatar. Any other action is ignored.
    /// </summary>
    public void setLatestAction(string action)
    {
        if (action == "Fold")
        {
            model_isfold = true;
            setPlayerOn(false);

            if (this.playerNum != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
            {
                returnCard(false);
                setAvatarPosition();
            }
        }
    }

    /// <summary>
    /// Clears the action and restores full opacity, except for a player who has folded and still
    /// holds cards, who stays dimmed.
    /// </summary>
    public void setSitIn()
    {
        if (this.model_action == "Fold" && cardCount > 0)
        {
            return;
        }
        this.model_action = "";
        setPlayerOn(true);
    }

    /// <summary>
    /// True shows the Reserved box with the localized text. False hides the empty box and reapplies
    /// the join restriction only while the info box is showing; otherwise nothing changes.
    /// </summary>
    public void setReservation(Boolean isTrue)
    {
        this.model_reserved = isTrue;

        if (isTrue == false && playerBox.GetComponent<PlayerBox>().infoBox.gameObject.activeSelf == true)
        {
            playerBox.GetComponent<PlayerBox>().emptyBox.gameObject.SetActive(false);
            joinTableTxt.GetComponent<TextMeshPro>().SetText("");
            setJoinRestriction(false);
        }
        else if (isTrue == true)
        {
            setEmptyBoxColor("Reserved");

            playerBox.GetComponent<PlayerBox>().emptyBox.gameObject.SetActive(true);
            joinTableTxt.GetComponent<TextMeshPro>().SetText(Format.ToString(Global.global.langGameView["playerinfo"]["reserved"]).ToUpper());

        }
    }

    /// <summary>
    /// Switches the seat between full and half opacity. Background and text alphas change while
    /// their RGB is kept, and cards go to 0.5 alpha even when switched on if the player has folded.
    /// </summary>
    public void setPlayerOn(bool isTrue)
    {
        if (isTrue)
        {
            avatar.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
            playerBox.GetComponent<PlayerBox>().infoBox.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
            Color _col = playerBox.GetComponent<PlayerBox>().infoBg.GetComponent<SpriteRenderer>().color;
            playerBox.GetComponent<PlayerBox>().infoBg.GetComponent<SpriteRenderer>().color = new Color(_col.r, _col.g, _col.b, 1);

            _col = playerBox.GetComponent<PlayerBox>().infoBgForMySeat.GetComponent<SpriteRenderer>().color;
            playerBox.GetComponent<PlayerBox>().infoBgForMySeat.GetComponent<SpriteRenderer>().color = new Color(_col.r, _col.g, _col.b, 1);

            _col = playerBox.GetComponent<PlayerBox>().infoText.GetComponent<TextMeshPro>().color;
            playerBox.GetComponent<PlayerBox>().infoText.GetComponent<TextMeshPro>().color = new Color(_col.r, _col.g, _col.b, 1);
            _col = playerBox.GetComponent<PlayerBox>().nickNameText.GetComponent<TextMeshPro>().color;
            playerBox.GetComponent<PlayerBox>().nickNameText.GetComponent<TextMeshPro>().color = new Color(_col.r, _col.g, _col.b, 1);

            for (int i = 0; i < playercards.Length; i++)
            {
                if (playercards[i] != null && playercards[i] != null)
                {
                    if (model_isfold)
                    {
                        playercards[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
                    }
                    else
                    {
                        playercards[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    }
                }
            }
        }
        else
        {
            avatar.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            playerBox.GetComponent<PlayerBox>().infoBox.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            Color _col = playerBox.GetComponent<PlayerBox>().infoBg.GetComponent<SpriteRenderer>().color;
            playerBox.GetComponent<PlayerBox>().infoBg.GetComponent<SpriteRenderer>().color = new Color(_col.r, _col.g, _col.b, 0.5f);

            _col = playerBox.GetComponent<PlayerBox>().infoBgForMySeat.GetComponent<SpriteRenderer>().color;
            playerBox.GetComponent<PlayerBox>().infoBgForMySeat.GetComponent<SpriteRenderer>().color = new Color(_col.r, _col.g, _col.b, 0.5f);

            _col = playerBox.GetComponent<PlayerBox>().infoText.GetComponent<TextMeshPro>().color;
            playerBox.GetComponent<PlayerBox>().infoText.GetComponent<TextMeshPro>().color = new Color(_col.r, _col.g, _col.b, 0.5f);
            _col = playerBox.GetComponent<PlayerBox>().nickNameText.GetComponent<TextMeshPro>().color;
            playerBox.GetComponent<PlayerBox>().nickNameText.GetComponent<TextMeshPro>().color = new Color(_col.r, _col.g, _col.b, 0.5f);

            for (int i = 0; i < playercards.Length; i++)
            {
                if (playercards[i] != null && playercards[i] != null)
                {
                    playercards[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// cardCount above 0 is required, so a hand with only slot 0 dealt does not count as playing.
    /// </summary>
    public bool getPlayIn()
    {
        if (model_isSeat && model_action != "Fold" && cardCount > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool getIsSeat()
    {
        return model_isSeat;
    }

    public void updateViewGetCardCondition()
    {
        if (getIsSeat())
        {
            playerBox.GetComponent<PlayerBox>().updateViewGetCardCondition();
        }
    }

    /// <summary>
    /// The local seat leaves with no motion. Others slide 5 units left, and the callback waits for
    /// the slide when animations are allowed. A hidden seat (an empty one of a short-handed table)
    /// gets no Update to slide in, so it leaves with no motion too.
    /// </summary>
    public void moveOutSeatForRush(CallbackMoveOutSeatsForRush _callback)
    {
        bool isAllowAnimation = Kpoker.kpoker.gameChannel == getId() && gameObject.activeInHierarchy;

        // The seat is marked empty and its timer stopped before any callback runs, including the
        // immediate callback for the local seat.
        model_isSeat = false;
        externalId = "";
        stopTimerAnimation();

        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == this.playerNum)
        {
            _callback(this.playerNum);
            return;
        }

        // The slide starts from the layout slot, not the current position, and ends 5 units left;
        // a speed of distance / 1.01 gives a 1.01 s duration.
        Vector2 originSeat = inc_position.getPlayerAreaPosition(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, this.positionNum);
        this.targetSeat = new Vector2(originSeat.x - 5f, originSeat.y);

        float target_distance_seat = Vector2.Distance(originSeat, targetSeat);
        movePerDistanceSeat = target_distance_seat / 1.01f;
        seatAniDuration = Vector2.Distance(originSeat, targetSeat) / movePerDistanceSeat;
        timePassedForSeat = 0f;

        if (isAllowAnimation &&
                         Global.global.preference != null && Global.global.preference.HasField("general")
                         && Global.global.preference["general"].HasField("game-options")
                         && Global.global.preference["general"]["game-options"].HasField("show-animations")
                         && Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]))
        {
            this.moveSeatCallback = _callback;
            this.isMovedSeat = true;
        }
        else
        {
            this.isMovedSeat = false;
            this.transform.localPosition = targetSeat;
            _callback(this.playerNum);
        }
    }

    /// <summary>
    /// Places the seat 5 units right of its slot and slides it in over 1.01 s. The local player's
    /// new seat, an unfinished hand or a table that is not the active channel appear in place at
    /// once and call back immediately.
    /// </summary>
    public void moveInSeatForRush(int newMySeat, CallbackMoveInSeatsForRush _callback, bool isUnfinished = false)
    {
        bool isAllowAnimation = Kpoker.kpoker.gameChannel == getId() && !isUnfinished;

        Vector2 tempSeat = inc_position.getPlayerAreaPosition(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, this.positionNum);
        // The info box is switched on before any slide, so the player's box travels in with the
        // seat.
        playerBox.GetComponent<PlayerBox>().infoBox.gameObject.SetActive(true);

        if (newMySeat == this.playerNum)
        {
            this.transform.localPosition = tempSeat;
            _callback(this.playerNum);
            return;
        }
        this.transform.localPosition = new Vector2(tempSeat.x + 5f, tempSeat.y);
        this.targetSeat = tempSeat;

        float target_distance_seat = Vector2.Distance(this.transform.localPosition, targetSeat);
        movePerDistanceSeat = target_distance_seat / 1.01f;
        seatAniDuration = Vector2.Distance(this.transform.localPosition, targetSeat) / movePerDistanceSeat;
        timePassedForSeat = 0f;

        if (isAllowAnimation &&
                         Global.global.preference != null && Global.global.preference.HasField("general")
                         && Global.global.preference["general"].HasField("game-options")
                         && Global.global.preference["general"]["game-options"].HasField("show-animations")
                         && Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]))
        {

            this.moveSeatInCallback = _callback;
            this.isMovedSeat = true;
        }
        else
        {
            this.isMovedSeat = false;
            this.transform.localPosition = targetSeat;
            _callback(this.playerNum);
        }
    }

    public delegate void CallbackMoveOutSeatsForRush(int seat);

    public delegate void CallbackMoveInSeatsForRush(int seat);
    private CallbackMoveOutSeatsForRush moveSeatCallback;
    private CallbackMoveInSeatsForRush moveSeatInCallback;

    private JSONObject cardArrayForFoldAndShow;
    private callbackBeforeFoldAndShowCards foldAndShowCardCallback;

    public delegate void callbackBeforeFoldAndShowCards();

    /// <summary>
    /// Starts the show-cards sequence: flip face up, move forward, wait 2 s, move back, turn face
    /// down, return the cards, then call cb. With no cards or a return already running, cb runs at
    /// once. Cards hidden at fold are re-enabled at full opacity first.
    /// </summary>
    public void beforeFoldAndShowCardsAnimation(JSONObject cardArray, callbackBeforeFoldAndShowCards cb)
    {

        this.foldAndShowCardCallback = cb;
        this.cardArrayForFoldAndShow = cardArray;

        if (cardCount == 0 || isReturnCardAnimation == true)
        {
            cb();
            return;
        }

        stopTimerAnimation();

        isRunningShowCardsAnimation = true;
        for (int i = 0; i < playercards.Length; i++)
        {
            if (playercards[i] != null && playercards[i] != null)
            {
                playercards[i].GetComponent<SpriteRenderer>().enabled = true;
                playercards[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            }
        }
        if(this.playerNum != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat) {
            lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.show_cards);
        }

        flipCard(cardArray, (int seat) =>  {
            foldAndShowCardsAnimationForForward();
        });
    }

    /// <summary>
    /// Hold'em entries equal to "-" are skipped in both passes, so the pending count matches the
    /// cards moved. Each card goes to its slot plus a seat-specific offset and a per-index extra
    /// offset; 7-card games use card 0's height for every card so they line up in one row.
    /// </summary>
    public void foldAndShowCardsAnimationForForward()
    {
        JSONObject cardArray = cardArrayForFoldAndShow;
        Dictionary<int, string> reqMoveForward = new Dictionary<int, string>();
        for (int i = 0; i < cardCount + 1; i++)
        {
            if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) && (Format.ToString(cardArray[i]) == "-"))
            {
                continue;
            }

            reqMoveForward.Add(i, "reqMoveForward");
        }

        int reqMoveCount = reqMoveForward.Count;

        for (int i = 0; i < cardCount + 1; i++)
        {
            if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) && (Format.ToString(cardArray[i]) == "-"))
            {
                continue;
            }

            Card card = playercards[i].GetComponent<Card>();
            Vector2 cardExtraPosition = inc_position.getFoldAndShowCardPosition(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat, this.positionNum);

            JSONObject extraPos = inc_position.getCardTargetExtraPos(getId(), i, 2);
            float cardPositionY = lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType) ? getCardPosition(0).y : getCardPosition(i).y;
            
            Vector2 targetMove = new Vector2(getCardPosition(i).x + cardExtraPosition.x + Format.ToFloat(extraPos["moveX"]), cardPositionY + cardExtraPosition.y + Format.ToFloat(extraPos["moveY"]));

            card.isMySeatCard = this.playerNum == GetComponentInParent<gameModel>().mySeat;

            card.moveForwardForFoldAndShowAnimation(targetMove, reqMoveCount, (int cardIndex) =>
              {
                  reqMoveForward.Remove(cardIndex);
                  if (reqMoveForward.Count == 0)
                  {
                      // The back move is scheduled by method name, so stopTimersAndAnimations can
                      // cancel it with CancelInvoke.
                      Invoke("foldAndShowCardsAnimationForBack", 2.0f);
                  }
              });
        }
    }

    /// <summary>
    /// Returns the shown cards to their normal slots with the same skip rule, then finishes the
    /// sequence once all have reported.
    /// </summary>
    public void foldAndShowCardsAnimationForBack()
    {
        JSONObject cardArray = cardArrayForFoldAndShow;
        Dictionary<int, string> reqMoveBack = new Dictionary<int, string>();
        for (int i = 0; i < cardCount + 1; i++)
        {
            if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) && (Format.ToString(cardArray[i]) == "-"))
            {
                continue;
            }

            reqMoveBack.Add(i, "reqMoveBack");
        }

        for (int i = 0; i < cardCount + 1; i++)
        {
            if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) && (Format.ToString(cardArray[i]) == "-"))
            {
                continue;
            }

            playercards[i].GetComponent<Card>().moveBackForFoldAndShowAnimation(new Vector2(getCardPosition(i).x, getCardPosition(i).y), (int cardIndex) =>
            {
                reqMoveBack.Remove(cardIndex);
                if (reqMoveBack.Count == 0)
                {
                    afterFoldAndShowCardsAnimation();
                }
            });
        }
    }

    /// <summary>
    /// Clears the stored card list and turns the cards face down. Once every card has reverted, the
    /// show flag drops, the cards are returned as a fold and the stored callback runs.
    /// </summary>
    public void afterFoldAndShowCardsAnimation()
    {
        this.cardArrayForFoldAndShow = null;
        lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.show_cards);
        revertCard((int seat) =>
        {
            this.isRunningShowCardsAnimation = false;
            returnCard();

            if (foldAndShowCardCallback != null)
            {
                foldAndShowCardCallback();
            }
        });
    }

    public Transform[] GetPlayerCards()
    {
        return this.playercards;
    }

    /// <summary>
    /// Reads slots 0..cardCount and expects each of them to hold a card.
    /// </summary>
    public List<string> GetMyCards()
    {
        List<string> cards = new List<string>();
        for (int i = 0; i < cardCount + 1; i++)
        {
            Card card = playercards[i].GetComponent<Card>();
            cards.Add(card.myCard);
        }

        return cards;
    }

    public void startWinPotAnimation()
    {
        winPotAnimator.SetTrigger("winPot");
    }

    public void resetWinPotAnimation()
    {
        winPotSpriteRenderer.sprite = null;
    }

    /// <summary>
    /// The side chosen in setPlayerPosition picks the left or right winner trigger; the loser
    /// method below does the same.
    /// </summary>
    public void startKnockOutWinnerAnimation()
    {
        if (this.directionPosForKnockOut == "LEFT")
        {
            knockOutAnimator.SetTrigger("knockOutWinnerLeft");
        }
        else
        {
            knockOutAnimator.SetTrigger("knockOutWinnerRight");
        }
    }

    public void startKnockOutLoserAnimation()
    {
        if (this.directionPosForKnockOut == "LEFT")
        {
            knockOutAnimator.SetTrigger("knockOutLoserLeft");
        }
        else
        {
            knockOutAnimator.SetTrigger("knockOutLoserRight");
        }
    }

    /// <summary>
    /// Hard stop. It clears the Update animation flags without moving anything back, cancels the
    /// named invokes and pending deal coroutines, and forwards the stop to every card and child
    /// component.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        initializeAnimationVariables();
        stopTimers();
        for (int i = 0; i < playercards.Length; i++)
        {
            if (playercards[i] != null)
            {
                playercards[i].GetComponent<Card>().stopTimerAndAnimations();
            }
        }
        playerBox.GetComponent<PlayerBox>().stopTimersAndAnimations();
        chipAmountGroup.GetComponent<ChipAmount>().stopTimersAndAnimations();
        beastPointGroup.GetComponent<BeastPoints>().stopTimersAndAnimations();
        stopPlayerGlowAni();

        void initializeAnimationVariables()
        {
            isMovedCard = false;
            isMovedChip = false;
            isMovedSeat = false;
            isProgressAni = false;
        }

        void stopTimers()
        {
            CancelInvoke("RunScheduleWithSec");
            CancelInvoke("disableBeastPoints");
            CancelInvoke("foldAndShowCardsAnimationForBack");
            foreach (Coroutine c in coroutines__GetCard)
            {
                if (c != null) StopCoroutine(c);
            }
            coroutines__GetCard.Clear();
        }
    }

    /// <summary>
    /// Stores the note. A style from the fixed list is kept; any other style is stored as empty.
    /// "Remove" hides the decoration, as does a reserved seated player; every other style shows it
    /// in the colour infoBoxDecoration picks.
    /// </summary>
    public void setNoteInfo(string text, string style, bool isNote) {
        noteInfo.AddField("isNote", isNote);
        noteInfo.AddField("text", text);
        if (style == "Basic" || style == "Up" || style == "Down" || style == "Dot" || 
            style == "X" || style == "Question" || style == "Exclamation" || 
            style == "Brown" || style == "Darkblue" || style == "Darkgreen") {
            noteInfo.AddField("style", style);
        } else {
            noteInfo.AddField("style", "");
        }
        
        infoBoxDecoration(style);

        if (style == "Remove" || (model_reserved && model_isSeat)) {
            playerBox.GetComponent<PlayerBox>().infoBoxDecoration.gameObject.SetActive(false);
        } else {
            playerBox.GetComponent<PlayerBox>().infoBoxDecoration.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Styles outside this switch, including Remove, leave the previous colour in place.
    /// </summary>
    public void infoBoxDecoration(string style) {
        switch (style)
        {
            case "Down":      
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(255f / 255f, 15f / 255f, 0 / 255f); // #FF0F00
                break;

            case "Brown":       
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(146f / 255f, 76f / 255f, 18f / 255f); // #924C12
                break;

            case "Exclamation":   
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(255f / 255f, 142f / 255f, 37f / 255f); // #FF8E25
                break;

            case "Basic":      
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(255f / 255f, 221 / 255f, 0 / 255f); // #FFDD00
                break;

            case "Up":         
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(151f / 255f, 255f / 255f, 68f / 255f); // #97FF44
                break;

            case "Darkgreen": 
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(37f / 255f, 105f / 255f, 19f / 255f); // #256913
                break;

            case "Dot":        
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(86f / 255f, 179f / 255f, 255f / 255f); // #56B3FF
                break;

            case "Darkblue":  
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(21f / 255f, 76f / 255f, 219 / 255f); // #154CDB
                break;

            case "X": 
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(185f / 255f, 82f / 255f, 238f / 255f); // #B952EE
                break;

            case "Question":   
                playerBox.GetComponent<PlayerBox>().infoBoxDecoration.transform.GetComponent<SpriteRenderer>().color = new Color(229f / 255f, 72f / 255f, 148f / 255f); // #E54894
                break;
        }

    }

    /// <summary>
    /// Builds a new object from the stored note fields plus this seat's externalId, leaving
    /// noteInfo unchanged.
    /// </summary>
    public JSONObject getNoteInfo() {
        JSONObject infoNote = new JSONObject();
        infoNote.AddField("isNote", noteInfo["isNote"]);
        infoNote.AddField("externalId", externalId);
        infoNote.AddField("text", noteInfo["text"]);
        infoNote.AddField("style", noteInfo["style"]);
        return infoNote;
    }

    /// <summary>
    /// Reading Renderer.material gives this renderer its own material instance, so the outline
    /// applies only to this seat's points background.
    /// </summary>
    private void setOutlineOnBeastPoint()
    {
        Material material = beastPointGroup.GetComponent<BeastPoints>().pointAmountBg.GetComponent<Renderer>().material;
        material.SetFloat("_Outline", 1f);
        material.SetFloat("_OutlineSize", 2f);
        material.SetColor("_OutlineColor", Color.black);
    }

    /// <summary>
    /// An unknown speed type leaves the current value in place.
    /// </summary>
    public void updateTimeToShowTimerBySpeedType()
    {
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().betSpeedType == "Normal")
        {
            TIME_OF_SHOWING_TIMER = 12;
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().betSpeedType == "Turbo")
        {
            TIME_OF_SHOWING_TIMER = 7;
        }
        else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().betSpeedType == "Super Turbo")
        {
            TIME_OF_SHOWING_TIMER = 9;
        }
    }

    public void bindTargetBountyToPlayer(bool isBountyTarget) {
        isTargetBountyPlayer = isBountyTarget;
    }

    /// <summary>
    /// A negative _value redisplays the stored pkoValue, and a non-negative one becomes the new
    /// stored value. When hiding, the label is still written with _value.
    /// </summary>
    public void showPkoBox(bool isShow, long _value) {
        pkoBox.gameObject.SetActive(isShow);

        long displayingValue = _value;
        if (isShow)
        {
            if (!(_value < 0))
            {
                pkoValue = _value;
                displayingValue = _value;
            }
            else
            {
                displayingValue = pkoValue;
            }
        }
        
        setPkoBoxInfo(displayingValue);
    }

    /// <summary>
    /// Outside final heads-up, a player who is not the bounty target shows half the value by
    /// integer division, so 1001 shows as 500. The target, and every player in final heads-up,
    /// shows the full amount.
    /// </summary>
    public void setPkoBoxInfo(long _value) {
        long valueToNotate;
        if (_value >= 0)
        {
            valueToNotate = _value;
        }
        else
        {
            valueToNotate = pkoValue;
        }

        if(CtrUI.ctrUI.isFinalHeadsUp(getId()) == false) {
            if(isTargetBountyPlayer == false) {
                valueToNotate /= 2;
            }
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real")
            {   
                pkoLabel.GetComponent<TextMeshPro>().SetText(Format.CentFixFormat(((int)Math.Ceiling((double)valueToNotate)), true));
            }
            else
            {
                pkoLabel.GetComponent<TextMeshPro>().SetText(Format.CentFixFormat(((int)Math.Ceiling((double)valueToNotate)), true));
            }
        } else {
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real")
            {   
                pkoLabel.GetComponent<TextMeshPro>().SetText(Format.CentFixFormat(valueToNotate, true));
            }
            else
            {
                pkoLabel.GetComponent<TextMeshPro>().SetText(Format.CentFixFormat(valueToNotate, false));
            }
        }
    }

    /// <summary>
    /// Glow pulse state for Update: isPlayerGlowAniOn runs it, startPlayerGlow marks the first
    /// frame as done, and isPlayerGlowing means the alpha is rising.
    /// </summary>
    private bool isPlayerGlowAniOn;
    private bool isPlayerGlowing;
    public SpriteRenderer playerGlowSpriteRenderer;
    private Color playerGlowColor;
    private bool startPlayerGlow;

    public void runPlayerGlowAni()
    {
        this.isPlayerGlowAniOn = true;
    }

    /// <summary>
    /// Resetting startPlayerGlow makes the next run begin again from alpha 0.
    /// </summary>
    public void stopPlayerGlowAni()
    {
        this.isPlayerGlowAniOn = false;
        this.startPlayerGlow = false;
        this.playerGlowSpriteRenderer.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Marks this seat's turn. It sets the timer colour, then starts the glow pulse on the local
    /// seat when highlight-avatar-on is set, or the border highlight on other seats when
    /// show-opponents-avatar-highlight is set, both only for next-phase accounts. The time-bank
    /// warning sound plays on the local turn unless isNoSound.
    /// </summary>
    public void setFocuse(bool isNoSound)
    {
        if (this.doNotAnimationOnPlayer == false)
        {
            ReformGlowLayer();
            if (playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
            {
                if (Global.global.isNextPahseAccount() && Global.global.preference != null && Global.global.preference.HasField("general")
                && Global.global.preference["general"].HasField("game-options")
                && Global.global.preference["general"]["game-options"].HasField("highlight-avatar-on")
                && Format.ToBool(Global.global.preference["general"]["game-options"]["highlight-avatar-on"]))
                {
                    runPlayerGlowAni();
                }
            }
            else if (playerNum != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat && Global.global.preference != null && Global.global.preference.HasField("general")
            && Global.global.preference["general"].HasField("game-options")
            && Global.global.preference["general"]["game-options"].HasField("show-opponents-avatar-highlight")
            && Format.ToBool(Global.global.preference["general"]["game-options"]["show-opponents-avatar-highlight"])
            && Global.global.isNextPahseAccount())
            {
                setHighlightGlowAvatar(true);
            }
        }

        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currentSeat == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat && !isNoSound)
        {
            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().turnSeatStatus == "TimeBank" || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().turnSeatStatus == "Lock")
            {
                lib_sound.sound.playSound(getId(), (int)EnumDef.SFX.timeout2); // Counter 5 seconds count.
            }
        }
    }
    
    public void startFireAnimation(bool isFirstSeat)
    {
        GetComponent<MysteryBountyFireController>().startFireAnimation(this.transform, isFirstSeat);
    }

    public void clearMysteryBountyAnimation()
    {
        GetComponent<MysteryBountyFireController>().clearObjectsNotParentClearCall();
    }

    /// <summary>
    /// Slots without a card leave null entries in the result.
    /// </summary>
    public string[] GetPlayerCard()
    {
        string[] cards = new string[cardCount + 1];
        for (int i = 0; i < playercards.Length; i++)
        {
            if (playercards[i] != null && playercards[i] != null)
            {
                cards[i] = playercards[i].GetComponent<Card>().myCard;
            }
        }
        return cards;
    }

    /// <summary>
    /// Switches glowImgMode between Others and Me when this seat becomes or stops being the local
    /// seat, forcing the border filter to be rebuilt.
    /// </summary>
    public void resetUpPlayerGlowImg()
    {
        if (glowImgMode == "Others" && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat >= 0 && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == playerNum)
        {
            glowImgMode = "Me";
            setUpGlowImgFilter(true);
        }

        if (glowImgMode == "Me" && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat != playerNum)
        {
            glowImgMode = "Others";
            setUpGlowImgFilter(true);
        }
    }

    /// <summary>
    /// Without isReset it runs only once, and only while the opponent highlight preference is on.
    /// In Others mode the border takes the custom preference colour or "#cbcbcb"; Me mode or a
    /// disabled preference hides the border.
    /// </summary>
    public void setUpGlowImgFilter(bool isReset)
    {
        bool isGlow = (Global.global.preference != null &&
                 Global.global.preference.HasField("general") &&
                         Global.global.preference["general"].HasField("game-options") &&
                         Global.global.preference["general"]["game-options"].HasField("show-opponents-avatar-highlight") &&
                         (bool)Global.global.preference["general"]["game-options"]["show-opponents-avatar-highlight"]);
        if (isReset == false)
        {
            if (isSetupGlowImgFilter == true || isGlow == false)
            {
                return;
            }
        }

        if (isGlow && glowImgMode == "Others")
        {
            string color = "#cbcbcb";

            if (Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") &&
                Global.global.preference["general"]["game-options"].HasField("custom-opponent-avatar-highlight-color"))
            {
                color = Format.ToString(Global.global.preference["general"]["game-options"]["custom-opponent-avatar-highlight-color"]);
            }

            this.playerBorderRenderer.color = Format.ParseColor32(color);
        }
        else
        {
            playerBorderRenderer.gameObject.SetActive(false);
        }

        isSetupGlowImgFilter = true;
    }

    public void setHighlightGlowAvatar(bool isShow)
    {
        playerBorderRenderer.gameObject.SetActive(isShow);
    }
    /// <summary>
    /// Both stay -1 until a seat update carries a bounty.
    /// </summary>
    public long prevBounty = -1;
    public long bounty = -1;
    /// <summary>
    /// "Others" or "Me", switched by resetUpPlayerGlowImg.
    /// </summary>
    private string glowImgMode = "Others";
    public SpriteRenderer playerBorderRenderer;
    /// <summary>
    /// Set after the first border setup, so later non-reset calls skip it.
    /// </summary>
    private bool isSetupGlowImgFilter;
    private bool doNotAnimationOnPlayer;
}
