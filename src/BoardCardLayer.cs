/*
 * Drives the community-card area of one table: it deals board cards into five fixed slots, places
 * a hidden second run-it-twice board just below them, shows the total, main and side pot amounts,
 * and animates winning chips flying to each winner's seat. setCardArry deals a batch of cards and
 * tracks each pending index in reqGetCards. Once every card has landed, it reveals any hidden
 * second-run cards on a timed schedule and then calls back with the card count.
 * startWinChipAnimation loads winners onto winArray, and startWinAnimation pops one entry at a
 * time; Update moves the chip, and winChipMove's callback starts the next entry until the stack is
 * empty. Update also plays the all-in flash, crack and glow effects through flags that the
 * Start/Stop methods set.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static inc_mode;
using static inc_position;
using static Format;
using static Global;

public class BoardCardLayer : MonoBehaviour {

	public Transform card;
	/// <summary>
	/// Main board cards by slot, 0 to 4; cardCount is the next free slot.
	/// </summary>
	Transform[] boardcards = new Transform[5];
    /// <summary>
    /// Second-run cards parallel to boardcards; a slot is non-null only where the second board
    /// differs from the first, and it stays inactive until it is revealed.
    /// </summary>
    Transform[] boardCardForRunItTwice = new Transform[5];
    /// <summary>
    /// Pending reveal coroutines per second-run slot, kept so stopTimersAndAnimations can cancel
    /// them.
    /// </summary>
    Coroutine[] runChangeRunItCardCoroutines = new Coroutine[5];
	/// <summary>
	/// Number of board cards dealt so far; assignCard and assignCardForRunItTwice use it as the
	/// slot index, so it must be incremented only after both have run for a card.
	/// </summary>
	public int cardCount;
    /// <summary>
    /// Counts reveal waves for second-run cards; changeRunItCard multiplies it by 3 seconds to
    /// stagger reveals.
    /// </summary>
    private int animationRunItCnt = 0;
    public Transform boardCardBgGroup;
    public Transform totalPotGroup;
    public Transform totalPotText;
    public Transform totalPotBg;
    public Transform mainPotText;
    public Transform sidePotGroup;
    public Transform[] sidePotTexts = new Transform[7];
    public Transform chipAmount;
	private Transform winChip;
	private bool isMovedChip = false;
	private float movePerDistanceChip;
	private Vector3 targetWinChipPosition;
	private float timePassed;
	private float chipAniDuration;
	/// <summary>
	/// Winner entries waiting for the chip animation; being a stack, the last entry pushed is
	/// animated first.
	/// </summary>
	private Stack<JSONObject> winArray = new Stack<JSONObject>();
	ArrayList loserSeatList = new ArrayList();
	/// <summary>
	/// Chooses the chip sound in startWinAnimation: one sound when the local seat is among the
	/// winners, another otherwise.
	/// </summary>
	bool isExistMySeatInWinArray = false;
	private Coroutine winPotAniCoroutineForRunItTwice;

	//animation
	private bool isGlowAni = false;
	private bool isGlowingAni = false;
	private string glowAniType = "NONE"; // fadeIn, fadeOut
    /// <summary>
    /// Slot indices of dealt cards whose MoveCard callback has not fired yet; when it empties, the
    /// batch is complete.
    /// </summary>
    private Dictionary<int, string> reqGetCards = new Dictionary<int, string>();
    public Sprite glowSprite;
	private GameObject glowObject;
	public float fadeSpeed_ = 2.5f;
	private int channel = -1;
	/// <summary>
	/// Whether each all-in effect type is active; Start fills it, and StartAllInAnimation reads it
	/// outside its try block, so that method needs Start to have run first.
	/// </summary>
	private Dictionary<AnimationType, bool> isRunningAni = new Dictionary<AnimationType, bool>();

	private bool isSmallFlashAni = false;
    private GameObject smallFlashObject;
    public RuntimeAnimatorController aniSmallFlash;
    private bool isCrackInAni = false;
    private bool isCrackOutAni = false;
    private GameObject crackObject;
	public RuntimeAnimatorController aniCrack;
	private bool isFlashAni = false;
    private GameObject flashObject;
	public RuntimeAnimatorController aniFlash;

    //splash pot animation
    public Sprite[] splashPotChipSprites;
    public GameObject splashPotChipObj;
	private Coroutine splashPotHandCoroutine;

    //unified sorting layer name
    const string SORTING_LAYER_NAME_BOARD_VIEW = "BoardView";

	public delegate void CallbackAssignCard(int cardIndex);
	callbackGetCard getCardCallback;

	/// <summary>
	/// Uses the channel set by onChannel or Start, and falls back to the parent gameModel while
	/// channel is still negative.
	/// </summary>
	public int getId() {
		if (channel < 0) {
			return GetComponentInParent<gameModel>().channel;
		}

		return channel;
	}

	public void onChannel(int _channel) { //can call when view assignment
        channel = _channel;
	}

	void Awake() {
		
	}

	// Use this for initialization
	void Start () {	
		// Caches the parent model's channel unless onChannel already set one.
		if (channel < 0) {
			channel = GetComponentInParent<gameModel>().channel;
		}

		isRunningAni.Add(AnimationType.SmallImpact, false);
		isRunningAni.Add(AnimationType.BigImpact, false);
    }
	
	// Update is called once per frame
	void Update () {

        // Each frame the chip moves by timeRatio of the remaining distance, so it eases out. For
        // example, at 0.75 s of a 1.5 s move it covers half the gap that is left. It finishes 0.1
        // s early.
        if (isMovedChip) {
			// The chip is destroyed and the next winner is started before the final snap to the
			// target.
			if (timePassed >= chipAniDuration - 0.1f) {
				isMovedChip = false;
				Destroy(winChip.gameObject);
				winChipMoveCallback();
			}
			float timeRatio = timePassed / chipAniDuration;
			winChip.transform.position = Vector2.Lerp(winChip.transform.position, targetWinChipPosition, timeRatio);
			timePassed += Time.deltaTime;
		}

		//small flash animation
		if (isSmallFlashAni) {
            smallFlashObject.GetComponent<Animator>().SetTrigger("Flash_Run");
            isSmallFlashAni = false;
        }

		//glow animation
		if (isGlowAni) {
			// Forces a rate of 2.5 alpha per second. The fade-in takes about 0.4 s to pass 1.0,
			// the fade-out about as long again, so the whole glow lasts about 0.8 s.
			fadeSpeed_ = 2.5f;
			if (glowObject != null) {
				Color color = glowObject.GetComponent<SpriteRenderer>().color;
				if (glowAniType == "fadeIn") {
					isGlowingAni = true;
					float colorAlpha = color.a + (fadeSpeed_ * Time.deltaTime);
					if (glowObject != null) {
                        glowObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, colorAlpha);
                    }
					if (colorAlpha > 1.0f) {
						glowAniType = "fadeOut";
					}
				}
				if (glowAniType == "fadeOut") {
					float colorAlpha = color.a - (fadeSpeed_ * Time.deltaTime);
					if (glowObject != null) {
                        glowObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, colorAlpha);
                    }
					if (colorAlpha < 0.0f) {
						glowAniType = "NONE";
						isGlowingAni = false;
					}
				}

				// Both conditions hold only after the fade-out drops below zero; the glow object
				// is then destroyed so StartAllInGlowAnimation can create a new one.
				if (!isGlowingAni) {
					if (glowAniType == "NONE") {
						isGlowingAni = false;
						isGlowAni = false;
						Destroy(glowObject);
                        glowObject = null;
                    }
				}
			}
		}

        //crack in animation
        if (isCrackInAni) {
            crackObject.GetComponent<Animator>().SetTrigger("CrackIn_Run");
            isCrackInAni = false;
        }

        if (isCrackOutAni) {
            crackObject.GetComponent<Animator>().SetTrigger("CrackOut_Run");
            isCrackOutAni = false;
        }

        //all in flash animation
        if (isFlashAni) {
            flashObject.GetComponent<Animator>().SetTrigger("Flash_Run");
            isFlashAni = false;
        }
    }

	/// <summary>
	/// Destroys the main and second-run card objects for every dealt slot, resets cardCount to 0 so
	/// dealing restarts at slot 0, and hides and clears the pot displays, including all seven
	/// side-pot entries.
	/// </summary>
	public void initLayer() {
		for (int i = 0; i < cardCount; i++) {
			if (boardcards[i] != null && boardcards[i] != null) {
				Destroy(boardcards[i].gameObject);
			}

            if (boardCardForRunItTwice[i] != null && boardCardForRunItTwice[i] != null)
            {
                Destroy(boardCardForRunItTwice[i].gameObject);
            }
        }

		cardCount = 0;
        totalPotGroup.gameObject.SetActive(false);
        totalPotText.GetComponent<TextMeshPro>().SetText("");
        mainPotText.GetComponent<TextMeshPro>().SetText("");
        sidePotGroup.gameObject.SetActive(false);

        for (int i = 0; i < sidePotTexts.Length; i++) {
            sidePotTexts[i].GetComponent<ChipAmount>().setSidePot(0);
        }
    }

	/// <summary>
	/// Cards are spaced 0.68 units apart, so slot 0 sits 1.36 left of centre and slot 4 sits 1.36
	/// right. Any index other than 0 to 3 falls into the last branch and lands at the rightmost
	/// spot.
	/// </summary>
	Vector2 getPosition(int index) {
		Vector2 centerPosition = new Vector2(transform.position.x, transform.position.y + 0.5f); // 가운데 중심 좌표
		Vector2 selectedPosition = centerPosition;
		if (index == 0) {
			selectedPosition = new Vector2(centerPosition.x - (0.85f * 1.6f), centerPosition.y);
		} else if (index == 1) {
			selectedPosition = new Vector2(centerPosition.x - (0.85f * 0.8f), centerPosition.y);
		} else if (index == 2) {
			selectedPosition = centerPosition;
		} else if (index == 3) {
			selectedPosition = new Vector2(centerPosition.x + (0.85f * 0.8f), centerPosition.y); 
		} else {
			selectedPosition = new Vector2(centerPosition.x + (0.85f * 1.6f), centerPosition.y); 
		}
		return selectedPosition;
	}

    public delegate void callbackGetCard(int boardCardCount);
	/// <summary>
	/// The first entry of _communityCardsArryForRunItMore is the second board. For each card it is
	/// compared by string with the main card at the same offset.
	/// </summary>
	public void setCardArry(JSONObject communityCardArry, JSONObject _communityCardsArryForRunItMore, bool isUnfinished, callbackGetCard _callback = null) {
		getCardCallback = _callback;
		JSONObject communityCardArryForRunItMore = null;
        if (_communityCardsArryForRunItMore != null && _communityCardsArryForRunItMore.Count > 0) {
            communityCardArryForRunItMore = _communityCardsArryForRunItMore[0];
        }

		// Every index of the batch is registered before any card is dealt, so the count cannot
		// reach zero halfway through. A key still pending from an earlier batch would make Add
		// throw.
		for (int i = 0; i < communityCardArry.Count; i++) {
			reqGetCards.Add(cardCount + i, "job_change_card");
		}
		lib_sound.sound.playSound(getId(), (int)inc_define.SoundEvents.dealCard);

		// Snapshot of the starting slot; cardCount itself advances inside the loop, so it matches
		// i + boardCardCount at each assign call.
		int boardCardCount = cardCount;
        for (int i = 0; i < communityCardArry.Count; i++) {
            // A second-run card is created only where the two boards differ; the run-it-twice flag
            // is then set on the game model. Where they match, or the slot is already filled, the
            // slot reference is set to null.
            if (communityCardArryForRunItMore != null && communityCardArryForRunItMore[i] != null && Format.ToString(communityCardArry[i]) != Format.ToString(communityCardArryForRunItMore[i])) {
                if (boardCardForRunItTwice[i + boardCardCount] == null) {
                    Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isRunItTwiceHand = true;
                    assignCardForRunItTwice(Format.ToString(communityCardArryForRunItMore[i]));
                }
                else {
                    boardCardForRunItTwice[i + boardCardCount] = null;
                }
                
			}
			else {
                boardCardForRunItTwice[i + boardCardCount] = null;
            }
            
			// The completion lambda removes its own index. Only the last card to land finds the
			// dictionary empty and carries out the final step.
			assignCard(Format.ToString(communityCardArry[i]), (cardIndex) => {
				reqGetCards.Remove(cardIndex);
				if (reqGetCards.Count == 0 && getCardCallback != null) {
					//board card에 winPotAnimation 호출 하려면 table View 에서 runItMoreWinner가 세팅되어 있어야 하므로 winPotAniCoroutineForRunItTwice를 몇초뒤에 마지막에 한번만 호출한다.
					float timeout = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().runItMoreWinner.Count > 0 ? 0f : 1.2f;
					if (Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-hand-win-animation") && ToBool(Global.global.preference["general"]["game-options"]["show-hand-win-animation"])) {
                    winPotAniCoroutineForRunItTwice = StartCoroutine(startWinPotAnimationForRunItTwice(timeout));
					}
					
					// The second board is treated as complete only when its river slot, index 4,
					// holds a card.
					if (communityCardArryForRunItMore != null && boardCardForRunItTwice[4] != null) { 
						animationRunItCnt = 0;

						Dictionary<int, string> reqChangeRunItCard = new Dictionary<int, string>();
						// Collects the hidden second-run slots first so the reveal callback can
						// tell when the last one has been shown.
						for (int j = 0; j < boardCardForRunItTwice.Length; j++) {
							if (boardCardForRunItTwice[j] != null && !boardCardForRunItTwice[j].gameObject.activeSelf) {
								reqChangeRunItCard.Add(j, "changeRunItCard");
							}
						}

						// The hand and cap-chip positions are moved for the run-it-twice layout
						// once, before any reveal starts.
						if (reqChangeRunItCard.Count > 0) {
							Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setCurrentHandPositionForRunItTwice();
							Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setCapChipPositionForRunItTwice();
							for (int j = 0; j < boardCardForRunItTwice.Length; j++) {
								if (boardCardForRunItTwice[j] != null && !boardCardForRunItTwice[j].gameObject.activeSelf) {
									// An unfinished hand reveals with no delay. Otherwise each
									// reveal is staggered by changeRunItCard, and getCardCallback
									// fires only after the last hidden slot is shown.
									changeRunItCard(j, !isUnfinished, (runItCardIndex) => {
										reqChangeRunItCard.Remove(runItCardIndex);
										if (reqChangeRunItCard.Count == 0) {
											getCardCallback(cardCount);
										}
									});
								}
							}
						} else {
							getCardCallback(cardCount);
							return;
						}

					} else {
						getCardCallback(cardCount);
					}
				}
			});
			cardCount++;
		}
	}

    /// <summary>
    /// After the delay, it plays the win-pot or bounty-knockout effect for every seat in the winner
    /// list, but only when run-it-more winners and a full second board exist.
    /// </summary>
    IEnumerator startWinPotAnimationForRunItTwice(float timeout)
    {
        yield return new WaitForSeconds(timeout);

        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().runItMoreWinner.Count > 0 && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().winner.Count > 0 && boardCardForRunItTwice[4] != null) { // meaning win by runItMore
			PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();

			for (int i = 0; i < Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().winner.Count; i++) {
				int seat = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().winner[i];
                if (playView.player[seat] != null) {
					// In non-mystery bounty games, seats found in bountyWinner get the knockout
					// effect and other winners get the normal win-pot effect.
					if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyEnable && !Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isMysteryBounty && Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyWinner.Count > 0) {
						if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyWinner.IndexOf(seat) >= 0) {
							playView.player[seat].GetComponent<PlayerArea>().startKnockOutWinnerAnimation();
						}
						else {
							playView.player[seat].GetComponent<PlayerArea>().startWinPotAnimation();
						}
					}
					else {
						playView.player[seat].GetComponent<PlayerArea>().startWinPotAnimation();
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates the card for slot cardCount at 0.64 scale under this layer and starts MoveCard to
	/// its slot. The caller's callback receives the index that MoveCard reports.
	/// </summary>
	void assignCard(string _mycard, CallbackAssignCard _callback) {
		boardcards[cardCount] = Instantiate(card);
		boardcards[cardCount].transform.localScale = new Vector3(0.64f, 0.64f, 1);
		boardcards[cardCount].parent = transform;
        boardcards[cardCount].SetAsLastSibling();
		Card myCard = boardcards[cardCount].GetComponent<Card>();

        // When a splash-pot chip object exists, each card is tilted by the negative of its table
        // angle and both its start and target points are raised by its table offset.
        // rotateBoardCards later applies the positive angle.
        if (splashPotChipObj != null) {
            myCard.transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, -POS_BOARDCARD_ANGLE_FOR_SPLASHPOT[0, cardCount]);
            // At 8-seat tables running a 7-card game, every card is sent to the centre slot
            // instead of slot cardCount.
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxSeat == 8 && lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
                myCard.transform.position = new Vector2(getPosition(2).x, getPosition(2).y + POS_BOARDCARD_FOR_SPLASHPOT[0, cardCount]);
            else
                myCard.transform.position = new Vector2(getPosition(cardCount).x, getPosition(cardCount).y + POS_BOARDCARD_FOR_SPLASHPOT[0, cardCount]);

			myCard.MoveCard(new Vector2(getPosition(cardCount).x, getPosition(cardCount).y + POS_BOARDCARD_FOR_SPLASHPOT[0, cardCount]), _mycard, cardCount, true, false, (int cardIndex) => {
                _callback(cardIndex);
			});
        }
        else {
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxSeat == 8 && lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
                myCard.MoveCard(new Vector2(getPosition(2).x, getPosition(2).y), _mycard, cardCount, true, false, (int cardIndex) => {
                    _callback(cardIndex);
                });
            else
                myCard.MoveCard(new Vector2(getPosition(cardCount).x, getPosition(cardCount).y), _mycard, cardCount, true, false, (int cardIndex) => {
                    _callback(cardIndex);
                });
        }
	}

	/// <summary>
	/// After the delay it plays the deal sound, activates the hidden card and calls MoveCard with
	/// the card's current position as target, so the card stays at its offset spot. It then reports
	/// slot i.
	/// </summary>
	IEnumerator runChangeRunItCard(int i, float timeout, CallbackChangeRunItCard _callback) {
        yield return new WaitForSeconds(timeout);
        lib_sound.sound.playSound(getId(), (int)inc_define.SoundEvents.dealCard);
		boardCardForRunItTwice[i].gameObject.SetActive(true); 
		Card myCard = boardCardForRunItTwice[i].GetComponent<Card>();
		myCard.MoveCard(myCard.transform.position, myCard.myCard, cardCount, true, false);
		_callback(i);
    }

	public delegate void CallbackChangeRunItCard(int runItCardIndex);
	/// <summary>
	/// The first reveal sets the wave to 1. Slots 1 and 2 stay in that wave, and each later slot
	/// adds one. With all five hidden, slots 0 to 2 show at 3 s, slot 3 at 6 s and slot 4 at 9 s.
	/// With only slots 3 and 4 hidden, they show at 3 s and 6 s.
	/// </summary>
	void changeRunItCard(int i, bool isAnimation, CallbackChangeRunItCard _callback) {
		if (!(animationRunItCnt == 1 && (i == 1 || i == 2))) animationRunItCnt++;
        float timeout = animationRunItCnt * 3f;

		// Zero delay is used when isAnimation is false.
		if (!isAnimation) timeout = 0f;

        runChangeRunItCardCoroutines[i] = StartCoroutine(runChangeRunItCard(i, timeout, _callback));
    }

	/// <summary>
	/// Builds a second-run card at slot cardCount without animating it. It is smaller at 0.57
	/// scale, has a black 3-pixel outline, and sits 0.1 right and 0.4 below the main slot. It stays
	/// inactive until runChangeRunItCard shows it.
	/// </summary>
	void assignCardForRunItTwice(string _mycard) {
        boardCardForRunItTwice[cardCount] = Instantiate(card);	
        boardCardForRunItTwice[cardCount].transform.localScale = new Vector3(0.57f, 0.57f, 1);
        boardCardForRunItTwice[cardCount].parent = transform;
        boardCardForRunItTwice[cardCount].SetAsLastSibling();
        boardCardForRunItTwice[cardCount].GetComponent<Renderer>().material.SetColor("_OutlineColor", Color.black);
        boardCardForRunItTwice[cardCount].GetComponent<Renderer>().material.SetFloat("_Outline", 1);
        boardCardForRunItTwice[cardCount].GetComponent<Renderer>().material.SetFloat("_OutlineSize", 3);
        boardCardForRunItTwice[cardCount].gameObject.SetActive(false);
        Card myCard = boardCardForRunItTwice[cardCount].GetComponent<Card>();
        boardCardForRunItTwice[cardCount].transform.position = new Vector2(getPosition(cardCount).x + 0.1f, getPosition(cardCount).y - 0.4f);
        boardCardForRunItTwice[cardCount].GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_BOARD_VIEW;
        // Sorting order cardCount + 2 puts later second-run cards above earlier ones.
        boardCardForRunItTwice[cardCount].GetComponent<SpriteRenderer>().sortingOrder = cardCount + 2;

        myCard.setDataModel(_mycard);
    }

    /// <summary>
    /// Shows the pot group only for a positive amount; zero or less leaves its visibility as it
    /// was.
    /// </summary>
    public void setTotalPot(long potAmount)
    {
        if (potAmount > 0) totalPotGroup.gameObject.SetActive(true);
        string sPotAmount = CentLongFlexFormatWithCent(potAmount, Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real", getId());
        int potSize = sPotAmount.Length;
        // The background width follows the formatted text length: up to 4 characters 0.3, 5 to 7
        // characters 0.45, 8 to 10 characters 0.55, and longer 0.6. For example, "1,234.56" has 8
        // characters and gets 0.55.
        if (potSize < 5)  {
            totalPotBg.transform.localScale = new Vector2(0.3f, 0.6f);
        }
        else if (potSize > 4 && potSize < 8) {
            totalPotBg.transform.localScale = new Vector2(0.45f, 0.6f);
        }
        else if (potSize > 7 && potSize <= 10)
        {
            totalPotBg.transform.localScale = new Vector2(0.55f, 0.6f);
        }
        else {
            totalPotBg.transform.localScale = new Vector2(0.6f, 0.6f);
        }

        totalPotText.GetComponent<TextMeshPro>().SetText(sPotAmount);
    }

    /// <summary>
    /// Passing false clears the main-pot text; passing true formats mainPotValue, which defaults to
    /// 0.
    /// </summary>
    public void showMainPotView(bool isShow, long mainPotValue = 0)
    {
        if (!isShow) {
            mainPotText.GetComponent<TextMeshPro>().SetText("");
            return;
        }
        
        setMainPot(mainPotValue);
    }

    void setMainPot(long mainPotValue)
    {
        // A negative value clears the text; zero still shows as a pot.
        if (mainPotValue >= 0) {
            mainPotText.GetComponent<TextMeshPro>().SetText("Pot: " + CentLongFlexFormatWithCent(mainPotValue, Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real", getId()));
        }
        else {
            mainPotText.GetComponent<TextMeshPro>().SetText("");
        }
    }

    /// <summary>
    /// Entry 0 is the main pot and later entries are side pots; an empty list changes nothing.
    /// </summary>
    public void setSidePot(List<long> potArray)
    {
        if (potArray.Count == 0) return;
        long mainPotValue = potArray[0];
        setMainPot(mainPotValue);
        
        if (potArray.Count > 1) {
            exposeSidePots(potArray);
        }
    }

    /// <summary>
    /// The group is hidden first and shown again only if some side pot is positive. potArray
    /// entries 1 to 6 fill sidePotTexts 0 to 5, and further entries are ignored. For example, [500,
    /// 200, 0] shows 200 in slot 0, resets slot 1 to 0 and makes the group visible.
    /// </summary>
    void exposeSidePots(List<long> potArray) {
        sidePotGroup.gameObject.SetActive(false);

        for (int i = 1; i < potArray.Count; i++) {
            int sidePotIndex = i - 1; //sidePotTexts 배열 시작이 0이므로
            long potValue = potArray[i];
            if (i < 7) {
                if (potValue > 0) {
                    sidePotGroup.gameObject.SetActive(true);
                    sidePotTexts[sidePotIndex].GetComponent<ChipAmount>().setSidePot(potValue);
                }
                else {
                    sidePotTexts[sidePotIndex].GetComponent<ChipAmount>().setSidePot(0);
                }
            }
        }
    }

	/// <summary>
	/// Pushes high winners and then low winners, so low winners pop and animate first, in reverse
	/// order.
	/// </summary>
	public void startWinChipAnimation(ArrayList highwinners, ArrayList lowwinners, bool isAnimation) {
        // This local reads the parent model's channel and hides the field of the same name for the
        // rest of the method.
        int channel = GetComponentInParent<gameModel>().channel;

        ArrayList winSeatList = new ArrayList();

		isExistMySeatInWinArray = false;

		for (int i = 0; i < highwinners.Count; i++) {
			JSONObject data = (JSONObject)highwinners[i];
			winArray.Push(data);

			winSeatList.Add(ToInt(data["seat"]));

			if (ToInt(data["seat"]) == GetComponentInParent<gameModel>().mySeat) {
				isExistMySeatInWinArray = true;
			}
		}

		for (int i = 0; i < lowwinners.Count; i++) {
			JSONObject data = (JSONObject)lowwinners[i];
			winArray.Push(data);

			winSeatList.Add(ToInt(data["seat"]));

			if (ToInt(data["seat"]) == GetComponentInParent<gameModel>().mySeat) {
				isExistMySeatInWinArray = true;
			}
		}

		//전체 seat 중 winner가 아닌 seat만 추려냄
		PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
		// Records seats that are seated, did not win and hold a zero amount in loserSeatList,
		// which keeps entries from earlier calls.
		for (int i = 0; i < playView.player.Length; i++) {
			if (winSeatList.IndexOf(i) < 0) {
				if (playView.player[i].GetComponent<PlayerArea>().model_isSeat && playView.player[i].GetComponent<PlayerArea>().getPlayerAmount() == 0 ) {
					loserSeatList.Add(i);
				}
			}
		}

		startWinAnimation(isAnimation);
	}

	/// <summary>
	/// Handles one winner entry per call and chains to the next through winChipMove's callback. It
	/// must be called with winArray non-empty, since Stack.Pop throws on an empty stack.
	/// </summary>
	public void startWinAnimation(bool isAnimation) {
		showMainPotView(false);
        sidePotGroup.gameObject.SetActive(false);
        JSONObject winData = winArray.Pop();

        // Entries without a seat are skipped: the hand finishes if nothing remains, otherwise the
        // next entry is processed at once.
        if (winData == null || !winData.HasField("seat")) {
            if (winArray.Count == 0) {
                CtrUI.ctrUI.OnHandFinished(getId());
                return;
            }

            startWinAnimation(isAnimation);
            return;
        }

        if (isExistMySeatInWinArray) {
            lib_sound.sound.playSound(getId(), (int)inc_define.SoundEvents.ManyChipLength);
        }
        else {
            lib_sound.sound.playSound(getId(), (int)inc_define.SoundEvents.chipWithdraw);
        }

        // After the chip arrives, the win amount is reported for this entry, and then either the
        // hand is finished or the next entry starts.
        winChipMove(winData, () => {
            CtrUI.ctrUI.OnStartWinAmount(GetComponentInParent<gameModel>().channel, winData);

            if (winArray.Count == 0) {
                CtrUI.ctrUI.OnHandFinished(getId());
                return;
            }

            startWinAnimation(isAnimation);
        });

		PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
		int seat = ToInt(winData["seat"]);

		if (Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-hand-win-animation") && ToBool(Global.global.preference["general"]["game-options"]["show-hand-win-animation"])) {
			// The win-pot effect is shown for every winning seat when there is no run-it-more
			// result. When there is one, it is shown only for seats listed in runItMoreWinner.
			if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().runItMoreWinner.Count == 0
				|| (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().runItMoreWinner.Count > 0 && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().winner.Count > 0 && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().runItMoreWinner.IndexOf(seat) >= 0)) {  // meaning win by runItMore
				if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyEnable && !Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isMysteryBounty && Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyWinner.Count > 0) {
					if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyWinner.IndexOf(seat) >= 0) {
						if (playView.player[seat] != null) {
							playView.player[seat].GetComponent<PlayerArea>().startKnockOutWinnerAnimation();
						}
					}
					else {
						if (playView.player[seat] != null) {
							playView.player[seat].GetComponent<PlayerArea>().startWinPotAnimation();
						}
					}
				}
				else {
					if (playView.player[seat] != null) {
						playView.player[seat].GetComponent<PlayerArea>().startWinPotAnimation();
					}
				}
			}
		}

		// Bounty-loser effects run only once winArray has been drained, so they follow the last
		// winner entry.
		if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyEnable && Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyLoser.Count > 0 && winArray.Count == 0) {
			for (int i = 0; i < Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyLoser.Count; i++) {
				int seatIndex = Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().bountyLoser[i];
				if (playView.player[seatIndex] != null) {
					if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isMysteryBounty) {
						// Falls back to prevBounty when the current bounty is no longer positive.
						// For example, bounty 0 and prevBounty 250 shows 250; if both are zero, no
						// mystery-bounty effect runs.
						long value = playView.player[seatIndex].GetComponent<PlayerArea>().bounty;
						long prevValue = playView.player[seatIndex].GetComponent<PlayerArea>().prevBounty;
						if (value <= 0 && prevValue > 0) {
							value = prevValue;
						}

						if (value > 0) {
							Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().runMysteryBountyKoVillainAnimation(CentFixFormat(value, true), seatIndex);
						}
					}
					else {
						if (Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-hand-win-animation") && ToBool(Global.global.preference["general"]["game-options"]["show-hand-win-animation"])) {
							playView.player[seatIndex].GetComponent<PlayerArea>().startKnockOutLoserAnimation();
						}
					}
				}
			}
		}

	}




	public delegate void callbackWinChipMove();
	callbackWinChipMove winChipMoveCallback;
	/// <summary>
	/// Only one chip move can run at a time, because the chip, target and callback live in fields.
	/// A seat with no player object skips the chip and calls back at once.
	/// </summary>
	public void winChipMove(JSONObject winData, callbackWinChipMove _callback) {
		PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
		winChipMoveCallback = _callback;
		int seat = ToInt(winData["seat"]);
		if (playView.player[seat] != null) {
			// The chip flies from a fixed world point (0, 2.6, 0) to the seat's last chip-group
			// position.
			targetWinChipPosition = playView.player[seat].GetComponent<PlayerArea>().chipAmountGroupLastPos;
			winChip = Instantiate(chipAmount);
			winChip.parent = transform;
			winChip.SetAsLastSibling();
			winChip.transform.position = new Vector3(0, 2.6f, 0);

            if (winData.HasField("winChip")) {
                // Amounts in exponential notation are parsed as decimal and then cast to long;
                // others are read as long directly.
                if (IsExponentialFormat(Format.ToString(winData["winChip"]))) {
                    winChip.GetComponent<ChipAmount>().setChips((long)ToDecimal(winData["winChip"]), "Yellow");
                }
                else {
                    winChip.GetComponent<ChipAmount>().setChips(ToLong(winData["winChip"]), "Yellow");
                }
            }			

			// With animations enabled, Update drives the move. movePerDistanceChip is the distance
			// divided by 1.5, so chipAniDuration works out to 1.5 s for any nonzero distance.
			if (Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-animations") && ToBool(Global.global.preference["general"]["game-options"]["show-animations"])) {
				isMovedChip = true;
				var distance = Vector2.Distance(winChip.transform.position, targetWinChipPosition);
				movePerDistanceChip = distance / 1.5f;
				chipAniDuration = Vector2.Distance(winChip.transform.position, targetWinChipPosition) / movePerDistanceChip;
				timePassed = 0.0f;
			}
			else {
				// Without animations the chip snaps to the seat, is removed after 1 s, and the
				// next winner starts in the same call.
				winChip.transform.position = targetWinChipPosition;
				isMovedChip = false;

				Destroy(winChip.gameObject, 1f);

				winChipMoveCallback();
			}
		}
		else {
			winChipMoveCallback();
		}
	}

    /// <summary>
    /// Cancels the delayed win-pot coroutine and every pending second-run reveal, stops Update from
    /// moving the chip, and removes the splash-pot chip and its frame coroutine.
    /// </summary>
    public void stopTimersAndAnimations() {

        void initializeAnimationVariables() {
            isMovedChip = false;
		}

        void stopTimers() {
            if (winPotAniCoroutineForRunItTwice != null) {
                StopCoroutine(winPotAniCoroutineForRunItTwice);
            }

            for (int i = 0; i < runChangeRunItCardCoroutines.Length; i++) {
                if (runChangeRunItCardCoroutines[i] != null) {
                    StopCoroutine(runChangeRunItCardCoroutines[i]);
                }
            }        
        }

        stopTimers();
        initializeAnimationVariables();
        clearSplashPotHandAnimationObj();
    }

	//animation
	public void StartAllInAnimation(AnimationType type, int boardCardIndex = -1) {
        // Index -1 means no board card is targeted, so nothing starts.
        if (boardCardIndex == -1) {
            return;
        }

        // Starting a type that is already running stops it first, so its effects restart on the
        // new card.
        if (isRunningAni[type] == true) {
            StopAllInAnimation(type);
        }

        isRunningAni[type] = true;
        try {
            switch (type) {
            case AnimationType.SmallImpact:
                StartAllInSmallFlashAnimation(boardCardIndex);
                StartAllInGlowAnimation(boardCardIndex);
                break;
            case AnimationType.BigImpact:
                StartAllInFlashAnimation(boardCardIndex);
                StartAllInCrackInAnimation(boardCardIndex);
                break;
            default:
                break;
            }
        }
        catch (System.Exception) {
        }
    }

	//stop all in animation
	public void StopAllInAnimation(AnimationType type) {
		switch (type) {
		case AnimationType.SmallImpact:
			StopAllInSmallFlashAnimation();
			StopAllInGlowAnimation();
			break;
		case AnimationType.BigImpact:
			StopAllInCrackAnimation();
			StopAllInFlashAnimation();
			break;
		default:
			break;
		}

		isRunningAni[type] = false;
    }

	public void ResetAllInAnimation() {
		StopAllInAnimation(AnimationType.SmallImpact);
		StopAllInAnimation(AnimationType.BigImpact);
	}

    /// <summary>
    /// Names match the effects built below. CrackIn does nothing, so the crack object stays until
    /// CrackOut; SmallFlash also clears the SmallImpact running flag.
    /// </summary>
    public void AnimationCompleteHandler(string name)
    {
        if (name == "SmallFlash")
        {
            smallFlashObject.SetActive(false);
			StopAllInSmallFlashAnimation();
            isRunningAni[AnimationType.SmallImpact] = false;
        }
        else if (name =="CrackIn")
        {
        }
        else if (name == "CrackOut")
        {
			crackObject.SetActive(false);
			StopAllInCrackAnimation();
        }
        else if (name == "Flash")
        {
			flashObject.SetActive(false);
			StopAllInFlashAnimation();
        }
    }

	/// <summary>
	/// Only sets the flag; Update fires the CrackOut trigger on the next frame, and only if a crack
	/// object exists.
	/// </summary>
	public void StartAllinCrackOutAnimation() {
		if (crackObject != null) {
			isCrackOutAni = true;
		}
	}

	//glow animation
	void StartAllInGlowAnimation(int boardCardIndex) {
		// Only one glow can exist at a time, placed over the card at boardCardIndex and drawn one
		// sorting step above it.
		if ((glowObject != null) || (isGlowAni)) { // currently playing or ready to play
			return;
		}

		glowObject = new GameObject("glowAni");
		glowObject.AddComponent<SpriteRenderer>();
		glowObject.GetComponent<SpriteRenderer>().sprite = glowSprite;
		glowObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_BOARD_VIEW;
		glowObject.GetComponent<SpriteRenderer>().sortingOrder = boardcards[boardCardIndex].GetComponent<SpriteRenderer>().sortingOrder + 1;
		glowObject.transform.position = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
		glowObject.transform.localScale = new Vector3(0.64f, 0.64f, 0);
		glowObject.transform.parent = transform;
		glowObject.SetActive(true);

		Color color = glowObject.GetComponent<SpriteRenderer>().color;
		glowObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0.0f);

		isGlowAni = true;
		glowAniType = "fadeIn";
	}

	/// <summary>
	/// Removes the glow at once and resets all three glow fields so the next Start can build a new
	/// one.
	/// </summary>
	void StopAllInGlowAnimation() {
		if (glowObject != null) {
            Destroy(glowObject);
        }

        glowObject = null;

        isGlowAni = false;
		isGlowingAni = false;
		glowAniType = "NONE";
	}

	/// <summary>
	/// The flag is cleared only by StopAllInSmallFlashAnimation, so a new flash cannot start until
	/// the previous one is stopped or completed.
	/// </summary>
	void StartAllInSmallFlashAnimation(int boardCardIndex) {
        if (isSmallFlashAni == true) { // currently playing or ready to play
            return;
        }

		float pos_y = -0.1f;

        // Reuse path: moves the existing object onto the card's x and y and shows it again.
        if (smallFlashObject != null) {
            Vector3 currentCardPos = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
            smallFlashObject.transform.position = new Vector3(currentCardPos.x, currentCardPos.y);
            smallFlashObject.transform.localScale = new Vector3(0.57f, 0.57f, 0);
            smallFlashObject.SetActive(true);
        
			isSmallFlashAni = true;

            return;
        }

		// A new flash is built with an Animator and an AnimationReceiver that points back at this
		// layer. Update fires Flash_Run on the next frame.
		smallFlashObject = new GameObject();
        smallFlashObject.name = "Ani_SmallFlash";
        smallFlashObject.AddComponent<SpriteRenderer>();
        smallFlashObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_BOARD_VIEW;
        smallFlashObject.GetComponent<SpriteRenderer>().sortingOrder = 2;

        smallFlashObject.AddComponent<Animator>();
        smallFlashObject.GetComponent<Animator>().runtimeAnimatorController = aniSmallFlash;
        smallFlashObject.AddComponent<AnimationReceiver>();
        smallFlashObject.GetComponent<AnimationReceiver>().boardCardLayer = transform;

        Vector3 cardPos = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
        smallFlashObject.transform.position = new Vector3(cardPos.x, cardPos.y + pos_y);
        smallFlashObject.transform.localScale = new Vector3(0.57f, 0.57f, 0);
        smallFlashObject.transform.parent = transform;
        smallFlashObject.layer = gameObject.layer;

        smallFlashObject.SetActive(true);
        isSmallFlashAni = true;
	}

    /// <summary>
    /// Destroys the object and clears the flag only when an object exists.
    /// </summary>
    void StopAllInSmallFlashAnimation() {
        if (smallFlashObject != null) {
            isSmallFlashAni = false;
            Destroy(smallFlashObject);
            smallFlashObject = null;
        }
	}

    /// <summary>
    /// Places the flash 0.4 above the card, one sorting step over it; Update fires Flash_Run on the
    /// next frame.
    /// </summary>
    void StartAllInFlashAnimation(int boardCardIndex) {
        if (isFlashAni == true) { // currently playing or ready to play
            return;
        }

		float pos_y = 0.4f;

        if (flashObject != null) {
            Vector3 currentCardPos = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
            flashObject.transform.position = new Vector3(currentCardPos.x, currentCardPos.y + pos_y);
            flashObject.SetActive(true);

			isFlashAni = true;

			return;
		}

        flashObject = new GameObject();
        flashObject.name = "Ani_Flash";
        flashObject.AddComponent<SpriteRenderer>();
        flashObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_BOARD_VIEW;
        flashObject.GetComponent<SpriteRenderer>().sortingOrder = boardcards[boardCardIndex].GetComponent<SpriteRenderer>().sortingOrder + 1;

        flashObject.AddComponent<Animator>();
        flashObject.GetComponent<Animator>().runtimeAnimatorController = aniFlash;
        flashObject.AddComponent<AnimationReceiver>();
        flashObject.GetComponent<AnimationReceiver>().boardCardLayer = transform;

        Vector3 cardPos = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
        flashObject.transform.position = new Vector3(cardPos.x, cardPos.y + pos_y);
		flashObject.transform.parent = transform;
		flashObject.layer = gameObject.layer;
		
		flashObject.SetActive(true);
		isFlashAni = true;
	}

	void StopAllInFlashAnimation() {
		if (flashObject != null) {
			isFlashAni = false;
			 
			Destroy(flashObject);
			flashObject = null;
		}
	}

	//crack in animation
	void StartAllInCrackInAnimation(int boardCardIndex) {
        // Places the crack 1 unit below the card; Update fires CrackIn_Run on the next frame.
        if (isCrackInAni == true) { // currently playing or ready to play
            return;
        }

        float pos_y = -1f;

        if (crackObject != null) {
            Vector3 currentCardPos = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
            crackObject.gameObject.transform.position = new Vector3(currentCardPos.x, currentCardPos.y + pos_y);
            crackObject.SetActive(true);

            isCrackInAni = true;

			return;
		}

		// No sorting order is set for the crack, so it keeps the SpriteRenderer default.
		crackObject = new GameObject();
        crackObject.name = "Ani_Crack";
        crackObject.AddComponent<SpriteRenderer>();
        crackObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_BOARD_VIEW;

        crackObject.AddComponent<Animator>();
        crackObject.GetComponent<Animator>().runtimeAnimatorController = aniCrack;
        crackObject.AddComponent<AnimationReceiver>();
        crackObject.GetComponent<AnimationReceiver>().boardCardLayer = transform;
        
        Vector3 cardPos = boardcards[boardCardIndex].GetComponent<Card>().transform.position;
        crackObject.transform.position = new Vector3(cardPos.x, cardPos.y + pos_y);
        crackObject.transform.parent = transform;
        crackObject.layer = gameObject.layer;
        
		crackObject.SetActive(true);
		isCrackInAni = true;
	}

	/// <summary>
	/// Clears only the crack-in flag; a pending crack-out flag is left as it is.
	/// </summary>
	void StopAllInCrackAnimation() {
		if (crackObject != null) {
			isCrackInAni = false;

			Destroy(crackObject);
			crackObject = null;
		}
	}

    public void setHiddenBoardCardBgForStud() {
        boardCardBgGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// The clear call destroys any earlier chip object, so a fresh one is always built. Its
    /// existence also makes assignCard deal later cards tilted.
    /// </summary>
    public void runSplashPotHandAnimation() {
        clearSplashPotHandAnimationObj();
        if (splashPotChipObj == null) {
            splashPotChipObj = new GameObject();
            splashPotChipObj.name = "SplashPotChip";
            splashPotChipObj.transform.position = new Vector3(0, -1.1f);
            splashPotChipObj.transform.localScale = new Vector3(0.6f, 0.6f);
            splashPotChipObj.transform.parent = transform;
			splashPotChipObj.layer = gameObject.layer;

            splashPotChipObj.AddComponent<SpriteRenderer>();
            splashPotChipObj.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_BOARD_VIEW;
            splashPotChipObj.GetComponent<SpriteRenderer>().sortingOrder = 12;    
        }
        
        SpriteRenderer spriteRenderer = splashPotChipObj.GetComponent<SpriteRenderer>();

        // Shows sprites 0 to 13 at 0.1 s each and holds the last one, about 1.3 s in all;
        // splashPotChipSprites needs at least 14 entries.
        byte idx = 0;
        IEnumerator loop() {
            spriteRenderer.sprite = splashPotChipSprites[idx];
            if (idx == 13) yield break;
            idx++;
            yield return new WaitForSeconds(0.1f);
            // Each frame starts a new coroutine and stores its handle, so stopping it halts the
            // current frame.
            splashPotHandCoroutine = StartCoroutine(loop());
        }

        splashPotHandCoroutine = StartCoroutine(loop());
    }

    /// <summary>
    /// Removes the chip and stops the frame loop, so the splash branch in assignCard no longer
    /// applies.
    /// </summary>
    public void clearSplashPotHandAnimationObj() {
        if (splashPotChipObj != null) {
            Destroy(splashPotChipObj.GetComponent<SpriteRenderer>());
            Destroy(splashPotChipObj.gameObject);
            splashPotChipObj = null;
        }

        if (splashPotHandCoroutine != null) {
            StopCoroutine(splashPotHandCoroutine);
            splashPotHandCoroutine = null;
        }
    }

    public void rotateBoardCardForSplashPotHandAnimation() {
        StartCoroutine(rotateBoardCards());
    }

    /// <summary>
    /// After 0.4 s, each dealt card takes its table angle and raised position. The cap-chip label
    /// is set to y = 1.4 on every pass.
    /// </summary>
    public IEnumerator rotateBoardCards() {
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < cardCount; i++) {
            boardcards[i].transform.eulerAngles = new Vector3(boardcards[i].transform.rotation.eulerAngles.x, boardcards[i].transform.rotation.eulerAngles.y, POS_BOARDCARD_ANGLE_FOR_SPLASHPOT[0, i]);
            boardcards[i].transform.position = new Vector2(getPosition(i).x, getPosition(i).y + POS_BOARDCARD_FOR_SPLASHPOT[0, i]);
            Transform tempCapChipLabel = Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().capChipLabel;
            tempCapChipLabel.transform.position = new Vector2(tempCapChipLabel.transform.position.x, 1.4f);
        }
    }
}
