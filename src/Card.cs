/*
 * Drives one playing-card sprite: it maps a card string to a sprite index, moves the card into
 * place, flips it face up and turns it face down again. Each animation is only started by a public
 * method, which sets a flag, a target and a timer; Update then advances every active flag once per
 * frame and fires the stored callback when it finishes. Whether anything animates depends on the
 * nested "show-animations" preference and on whether the card's channel is the active game
 * channel. myCardIndex is shared by all paths, and -1 means the face is unknown or hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Card : MonoBehaviour
{
	/// <summary>
	/// Order matches the cardSprites layout: 13 cards per block, ace first and king before queen,
	/// with a green and a blue block after clubs and diamonds, 78 entries in all.
	/// </summary>
	public enum pokerCards
	{
		clover_a,
		clover_2,
		clover_3,
		clover_4,
		clover_5,
		clover_6,
		clover_7,
		clover_8,
		clover_9,
		clover_10,
		clover_j,
		clover_k,
		clover_q,
		clover_a_green,
		clover_2_green,
		clover_3_green,
		clover_4_green,
		clover_5_green,
		clover_6_green,
		clover_7_green,
		clover_8_green,
		clover_9_green,
		clover_10_green,
		clover_j_green,
		clover_k_green,
		clover_q_green,
		diamond_a,
		diamond_2,
		diamond_3,
		diamond_4,
		diamond_5,
		diamond_6,
		diamond_7,
		diamond_8,
		diamond_9,
		diamond_10,
		diamond_j,
		diamond_k,
		diamond_q,
		diamond_a_blue,
		diamond_2_blue,
		diamond_3_blue,
		diamond_4_blue,
		diamond_5_blue,
		diamond_6_blue,
		diamond_7_blue,
		diamond_8_blue,
		diamond_9_blue,
		diamond_10_blue,
		diamond_j_blue,
		diamond_k_blue,
		diamond_q_blue,
		heart_a,
		heart_2,
		heart_3,
		heart_4,
		heart_5,
		heart_6,
		heart_7,
		heart_8,
		heart_9,
		heart_10,
		heart_j,
		heart_k,
		heart_q,
		spade_a,
		spade_2,
		spade_3,
		spade_4,
		spade_5,
		spade_6,
		spade_7,
		spade_8,
		spade_9,
		spade_10,
		spade_j,
		spade_k,
		spade_q
	}

	/// <summary>
	/// Every callback receives the card's array index, or the flip index for the flip callback, so
	/// the caller can tell which card finished.
	/// </summary>
	public delegate void CallbackMoveCard (int cardArrayIndex);
	public delegate void CallbackMoveForward (int cardArrayIndex);
	public delegate void CallbackMoveBack (int cardArrayIndex);
	public delegate void callbackFlipCardWithString (int flipCardIndex);

	/// <summary>
	/// Indexed by myCardIndex, so it needs all 78 entries for convertCardIndex's results, which run
	/// from 0 to 77.
	/// </summary>
	public Sprite[] cardSprites = new Sprite[78];
	private int channel = -1;

	/// <summary>
	/// Until onChannel or Start stores a channel, the id is read from the nearest parent gameModel
	/// on each call.
	/// </summary>
	public int getId()
	{
		if (channel < 0) {
			return GetComponentInParent<gameModel>().channel;
		}
		return channel;
	}
	public void onChannel(int _channel)
	{
		channel = _channel;
	}
	/// <summary>
	/// Caches the parent channel, but only if onChannel has not already set one.
	/// </summary>
	void Start(){
		if (channel < 0) {
			channel = GetComponentInParent<gameModel>().channel;
		}
	}
	/// <summary>
	/// Shows sprite 0, the first entry of the clubs block.
	/// </summary>
	public void bindDefault(){
		GetComponent<SpriteRenderer>().sprite = cardSprites [0];
	}
	/// <summary>
	/// Keeps the raw string and its sprite index together; an unknown string or "-" gives index -1.
	/// </summary>
	public void setDataModel(string _myCard){
			myCard = _myCard;
			myCardIndex = convertCardIndex(_myCard);
	}

	/// <summary>
	/// Board cards snap to the target and flip there, and other cards travel from a start position
	/// to the target. moveCallback fires once the card is placed, or right away when no animation
	/// runs.
	/// </summary>
	public void MoveCard(Vector2 _target, string _myCard, int _cardArrayIndex, bool isBoardCard,  bool isUnfinished, CallbackMoveCard _callback = null){

		// A card belonging to a game that is not the active channel is always treated as
		// unfinished, so it jumps to its target with no animation.
		if (Kpoker.kpoker.gameChannel != getId ()) {
			isUnfinished = true;
		}
		this.isBoardCard = isBoardCard;

        // A null callback keeps whichever callback an earlier call stored.
        if(_callback != null)
        {
            moveCallback = _callback;
        }
		// Non-board cards start from the position that inc_position gives for this channel, so
		// every move begins at the same origin.
		if (isBoardCard == false){
			transform.position = inc_position.getPositionWithGameView(getId(), 0, 1.4f);
		}

		// Only non-board cards travel via Update; board cards are placed directly below.
		isMoved = isBoardCard?false:true;
		target = _target;
		cardArrayIndex = _cardArrayIndex;
		float distance = Vector2.Distance (transform.position, target);
		// Duration works out to distance / (distance / 1.02), which is 1.02 seconds for any
		// nonzero distance; for example, distance 3 gives a speed of about 2.94 and a duration of
		// 1.02.
		movePerDistance = distance / 1.02f;
		cardAniDuration = Vector2.Distance (transform.position, target) / movePerDistance;
		timePassed = 0f;
		// _my.Cardの数値を保管し、Sprite Indexの値を取得
		setDataModel(_myCard);
		// Offset by 2 so cards with higher array indexes draw above earlier ones.
		GetComponent<SpriteRenderer> ().sortingOrder = cardArrayIndex+2;

        if (this.isBoardCard == true)
        {
            GetComponent<SpriteRenderer>().sortingLayerName = "BoardView";
			transform.position = _target;
			isFlipping = true;
			// A known face starts the flip, and Update keeps it turning; for "-" the card stays
			// face down and the callback fires at once.
			if(myCardIndex >= 0){
				flipCard();
			}else{
				if (moveCallback != null)
				{
					moveCallback(cardArrayIndex);
				}
			}
        }
        else
        {
			// Hand cards show their face sprite right away when it is known; otherwise the current
			// sprite stays as it is.
			if(myCardIndex >= 0){
				GetComponent<SpriteRenderer> ().sprite = cardSprites [myCardIndex];
			}
			GetComponent<SpriteRenderer> ().sortingLayerName = "PlayView";
            // Any exception from the layout call, such as a missing PlayerArea parent, is ignored
            // so the move still goes ahead.
            try
			{
				GetComponentInParent<PlayerArea>().setCardPositionWhenDoNotMoving();
			}
			catch (Exception)
			{
			}
            
			// Each nested preference field must be present and true for the animated path. Here
			// isMoved stays true, so Update moves the card toward the target over the duration.
			if(!isUnfinished && Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-animations") && Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]) == true) {
                if (moveCallback != null)
                {
                    moveCallback(cardArrayIndex);
                }
            }else{
				transform.position =_target;
				if (moveCallback != null)
				{
					moveCallback(cardArrayIndex);
				}
			}
        }
	}

    // Fold and ShowDown時に呼び出す
    public void moveForwardForFoldAndShowAnimation(Vector2 _target, int reqAniCardCount, CallbackMoveForward _callback = null){
        // Stored for Update, where holdem-type games leave a lone card (count 1 or less)
        // unrotated.
        this.reqAniCardCount = reqAniCardCount;
        if(_callback != null)
        {
            moveForwardCallback = _callback;
        }
        
        isMovedForForward = true;
        targetForForward = _target;
        float distance = Vector2.Distance (transform.position, targetForForward);
        movePerDistanceForForward = distance / 1.02f;
        // A zero distance would give 0/0, so the duration falls back to 1.02 seconds.
        cardAniDurationForForward = distance > 0f ? distance / movePerDistanceForForward : 1.02f;
        timePassedForForward = 0f;
    }
    // Fold and ShowDown時に呼び出す
    public void moveBackForFoldAndShowAnimation(Vector2 _target, CallbackMoveBack _callback = null){
        if(_callback != null)
        {
            moveBackCallback = _callback;
        }
        // Update resets the Z rotation to 0 on every frame of this move, so the card ends upright.
        isMovedForBack = true;
        targetForBack = _target;
        float distance = Vector2.Distance (transform.position, targetForBack);
        movePerDistanceForBack = distance / 1.02f;
        cardAniDurationForBack = distance > 0f ? distance / movePerDistanceForBack : 1.02f;
        timePassedForBack = 0f;
    }
    /// <summary>
    /// Sets only the index; it changes neither the sprite nor myCard.
    /// </summary>
    public void setCard(pokerCards _myCardIndex){
        myCardIndex = (int)_myCardIndex;
    }
    public void setCardPosition(Vector2 _position){
        transform.position = _position;
    }

	/// <summary>
	/// Turns a face-down card face up and reports flipIndex through the callback when done. If the
	/// face is already known, the callback fires at once and nothing animates.
	/// </summary>
	public void flipCardWithString(string _myCard, int _flipCardIndex = -1, callbackFlipCardWithString _callback = null){

		if(myCardIndex >= 0){
			if (_callback != null) {
				_callback(_flipCardIndex);
			}
			return;
		}

		// The callback is stored only when given, so a later Update-driven finish uses the most
		// recent non-null one.
		if (_callback != null) {
			flipCardIndex = _flipCardIndex;
			flipCardCakkback = _callback;
		}

		myCardIndex = convertCardIndex(_myCard);

		// An unknown or "-" string cannot be shown, so the caller is released at once without a
		// flip.
		if (_callback != null && myCardIndex < 0) {
			_callback(flipCardIndex);
			return;
		}
		isFlipping = true;

		flipCard();
	}

	/// <summary>
	/// Called once per frame while isFlipping is set. Each call turns the card 7 degrees about its
	/// up axis; for example, the face appears after 13 calls (91 degrees) and the flip ends after
	/// 26 calls (182 degrees).
	/// </summary>
	private void flipCard() {
		float dt = Time.deltaTime;
		if(Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-animations") && Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]) == true) {
			transform.RotateAround (transform.position, transform.up, 7.0f);
			// At the halfway turn the face sprite replaces the back. X scale is made negative so
			// the face does not read mirrored once the card has turned past 90 degrees;
			// isCardChagneForFlip keeps this from running more than once.
			if ((int)transform.rotation.eulerAngles.y >= 90 && !isCardChagneForFlip) {
				GetComponent<SpriteRenderer> ().sprite = cardSprites [myCardIndex];
				if (isBoardCard) {
					GetComponent<SpriteRenderer> ().sortingLayerName = "BoardView";
				} else {
					GetComponent<SpriteRenderer> ().sortingLayerName = "PlayView";
				}
				Vector3 cardScale = transform.localScale;
				cardScale.x = -Mathf.Abs (cardScale.x);
				transform.localScale = cardScale;

				isCardChagneForFlip = true;
			}
			// The Y angle is cast to int, so the flip ends on the first frame at 180 or more.
			if ((int)transform.rotation.eulerAngles.y >= 180) {
				isFlipping = false;
				// Snaps exactly to 180 degrees, but only while the board layer has no splash pot
				// chip object.
				if (Kpoker.kpoker.gView [getId ()].GetComponent<GameView> ().boardCardLayer.GetComponent<BoardCardLayer> ().splashPotChipObj == null) {
					transform.eulerAngles = new Vector2 (0f, 180f);
				}
				if (flipCardCakkback != null) {
					flipCardCakkback(flipCardIndex);
				}
			// Board cards report the end of their move only after the flip ends, because MoveCard
			// deferred their callback to here.
			if (isBoardCard) {
                    if (moveCallback != null) {
                        moveCallback (cardArrayIndex);
                    }
                }
            }
        }else{
            // With animations off, the face appears at once, and the flip callback is delayed one
            // second by a coroutine that stopTimerAndAnimations can cancel.
            GetComponent<SpriteRenderer> ().sprite = cardSprites [myCardIndex];
            if (isBoardCard) {
				GetComponent<SpriteRenderer> ().sortingLayerName = "BoardView";
                }else{
				GetComponent<SpriteRenderer> ().sortingLayerName = "PlayView";
            }
            isCardChagneForFlip = true;
            isFlipping = false;
            if (isBoardCard) {
                if (moveCallback != null) {
                    moveCallback (cardArrayIndex);
                }
            }
			flipCardCoroutine = StartCoroutine (flipCardCallBackLater ());
		}
	}
	private IEnumerator flipCardCallBackLater()
	{
		yield return new WaitForSeconds(1.0f);
		if (flipCardCakkback != null) {
			flipCardCakkback(flipCardIndex);
		}
	}

	
	/// <summary>
	/// Turns a face-up card back over. If myCardIndex is already -1, the callback fires at once.
	/// </summary>
	public void runRevertCard(int _flipCardIndex = -1, bool isMySeatCard = false, callbackFlipCardWithString _callback = null){
		this.isMySeatCard = isMySeatCard;
		flipCardIndex = _flipCardIndex;
		if(myCardIndex == -1){
			if (_callback != null) {
				_callback(flipCardIndex);
			}
			return;
		}
		flipCardCakkback = _callback;
		isCardChagneForFlip = false;
		// Clearing the index keeps Update from resuming a flip, and lets a later
		// flipCardWithString show a new face.
		myCardIndex = -1;
		isReverting = true;
		revertCard ();

	}

	/// <summary>
	/// Called once per frame while isReverting is set, and turns 7 degrees per call, as flipCard
	/// does.
	/// </summary>
	private void revertCard() {
		float dt = Time.deltaTime;
		transform.RotateAround (transform.position, transform.up, 7.0f);
		// My seat cards, and cards 2 to 5 in 7-card games, switch to the back at 90 degrees and
		// stop at 180. All others switch at 270 and stop once the angle wraps below 90, which then
		// snaps to 360.
		if (isMySeatCard || lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) && 2 <= flipCardIndex && flipCardIndex <= 5) {
			if ((int)transform.rotation.eulerAngles.y >= 90 && !isCardChagneForFlip) {
				GetComponent<SpriteRenderer> ().sprite = backCardSprite;
				GetComponent<SpriteRenderer> ().sortingLayerName = "PlayView";
				Vector3 cardScale = transform.localScale;
				cardScale.x = -Mathf.Abs (cardScale.x);
				transform.localScale = cardScale;

				isCardChagneForFlip = true;

			}
			if ((int)transform.rotation.eulerAngles.y >= 180f) {
				isReverting = false;
				transform.eulerAngles = new Vector2 (0,180f);
				if (flipCardCakkback != null) {
					flipCardCakkback(flipCardIndex);
				}
			}
		} else {
			if ((int)transform.rotation.eulerAngles.y >= 270 && !isCardChagneForFlip) {
				GetComponent<SpriteRenderer> ().sprite = backCardSprite;
				GetComponent<SpriteRenderer> ().sortingLayerName = "PlayView";
				Vector3 cardScale = transform.localScale;
				cardScale.x = -Mathf.Abs (cardScale.x);
				transform.localScale = cardScale;

				isCardChagneForFlip = true;

			}
			// Past 360 the Y angle wraps to a small value, which marks the end of the turn.
			if ((int)transform.rotation.eulerAngles.y <90f) {
			isReverting = false;
			transform.eulerAngles = new Vector2 (0,360f);
				if (flipCardCakkback != null) {
					flipCardCakkback(flipCardIndex);
				}
			}
		}
	}

	/// <summary>
	/// The move paths run in order: deal move, forward, back, then flip and revert. A card can have
	/// more than one active in the same frame, since each path writes position or rotation
	/// separately.
	/// </summary>
	void Update () {
		if (isMoved) {
			// Finishes when the time is used up or the card is within 0.01 of the target. The lerp
			// below still runs once more in that frame.
			if (timePassed >= cardAniDuration || Vector2.Distance(transform.position, target) < 0.01f) {
				isMoved = false;
				GetComponentInParent<PlayerArea>().setCardPositionWhenDoNotMoving();
				if (moveCallback != null)
				{
					moveCallback(cardArrayIndex);
				}
			}
			// The step lerps from the current position with a fraction that grows over time, so
			// the card eases in; Unity clamps the fraction at 1, which lands it exactly on the
			// target.
			float part = timePassed / cardAniDuration;
			transform.position = Vector2.Lerp (transform.position, target, part);
			timePassed += Time.deltaTime;
		}
        if(isMovedForForward){
            if(timePassedForForward >= cardAniDurationForForward || Vector2.Distance(transform.position,targetForForward) < 0.01f){
                isMovedForForward = false;
                if(moveForwardCallback != null)
                {
                    moveForwardCallback(cardArrayIndex);
                }
            }
            float part = timePassedForForward / cardAniDurationForForward;
            transform.position = Vector2.Lerp(transform.position, targetForForward, part);
            timePassedForForward += Time.deltaTime;
		    Vector3 rot = transform.rotation.eulerAngles;
            // In holdem and both Omaha types, the tilt grows with elapsed time by the angle that
            // inc_position gives for this card.
            if(lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) || lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType) || lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType)){
                if(reqAniCardCount <= 1){
                }else{
                    var degree2 = inc_position.getDegree(getId(), cardArrayIndex, isMySeatCard, reqAniCardCount);
                    transform.eulerAngles = new Vector3(rot.x, rot.y, degree2 * timePassedForForward);
                }
            }else{
                // Other game types count array indexes 2 to 5 as player cards for the tilt angle.
                bool isPlayer = isMySeatCard || (2 <= cardArrayIndex && cardArrayIndex <= 5);
                var degree = inc_position.getDegree(getId(), cardArrayIndex, isPlayer, reqAniCardCount);
                transform.eulerAngles = new Vector3(rot.x, rot.y, degree * timePassedForForward);
            }
        }
        if(isMovedForBack){
            Vector3 rot = transform.rotation.eulerAngles;
            if(timePassedForBack >= cardAniDurationForBack || Vector2.Distance(transform.position,targetForBack) < 0.01f){
                transform.eulerAngles = new Vector3(rot.x, rot.y, 0);
                isMovedForBack = false;
                if(moveBackCallback != null)
                {
                    moveBackCallback(cardArrayIndex);
                }
            }
            float part = timePassedForBack / cardAniDurationForBack;
            transform.position = Vector2.Lerp(transform.position, targetForBack, part);
            timePassedForBack += Time.deltaTime;
            float degree = 0;
            transform.eulerAngles = new Vector3(rot.x, rot.y, degree);
        }
        // A flip waits while myCardIndex is -1 and only advances once a face index is known.
        if (isFlipping) {
			if(myCardIndex >= 0){
				flipCard();
			}
        }

		if (isReverting) {
			revertCard ();
		}
    }
	/// <summary>
	/// Maps a two-character card string (rank then suit letter) to a sprite index. Clubs use 0 to
	/// 12, diamonds 26 to 38, hearts 52 to 64 and spades 65 to 77; "-" and any unmatched string
	/// give -1.
	/// </summary>
	private int convertCardIndex(string _card){
		if (_card == "-") {
			return -1;
		}
		if (_card == "Ac") {
			return 0;
		}

		if (_card == "2c") {
			return 1;
		}

		if (_card == "3c") {
			return 2;
		}

		if (_card == "4c") {
			return 3;
		}

		if (_card == "5c") {
			return 4;
		}

		if (_card == "6c") {
			return 5;
		}

		if (_card == "7c") {
			return 6;
		}
		if (_card == "8c") {
			return 7;
		}
		if (_card == "9c") {
			return 8;
		}


		if (_card == "Tc") {
			return 9;
		}

		if (_card == "Jc") {
			return 10;
		}

		if (_card == "Kc") {
			return 11;
		}

		if (_card == "Qc") {
			return 12;
		}

		// Diamonds start at 26, skipping the green clubs block at 13 to 25; for example, "Td"
		// gives 35, the enum's diamond_10.
		if (_card == "Ad") {
			return 26;
		}
		if (_card == "2d") {
			return 27;
		}
		if (_card == "3d") {
			return 28;
		}

		if (_card == "4d") {
			return 29;
		}
		if (_card == "5d") {
			return 30;
		}

		if (_card == "6d") {
			return 31;
		}
		if (_card == "7d") {
			return 32;
		}
		if (_card == "8d") {
			return 33;
		}
		if (_card == "9d") {
			return 34;
		}

		if (_card == "Td") {
			return 35;
		}
		if (_card == "Jd") {
			return 36;
		}
		if (_card == "Kd") {
			return 37;
		}
		if (_card == "Qd") {
			return 38;
		}

		if (_card == "Ah") {
			return 52;
		}
		if (_card == "2h") {
			return 53;
		}
		if (_card == "3h") {
			return 54;
		}
		if (_card == "4h") {
			return 55;
		}
		if (_card == "5h") {
			return 56;
		}
		if (_card == "6h") {
			return 57;
		}
		if (_card == "7h") {
			return 58;
		}
		if (_card == "8h") {
			return 59;
		}
		if (_card == "9h") {
			return 60;
		}
		if (_card == "Th") {
			return 61;
		}
		if (_card == "Jh") {
			return 62;
		}
		if (_card == "Kh") {
			return 63;
		}
		if (_card == "Qh") {
			return 64;
		}
		if (_card == "As") {
			return 65;
		}
		if (_card == "2s") {
			return 66;
		}
		if (_card == "3s") {
			return 67;
		}
		if (_card == "4s") {
			return 68;
		}
		if (_card == "5s") {
			return 69;
		}
		if (_card == "6s") {
			return 70;
		}
		if (_card == "7s") {
			return 71;
		}
		if (_card == "8s") {
			return 72;
		}
		if (_card == "9s") {
			return 73;
		}
		if (_card == "Ts") {
			return 74;
		}
		if (_card == "Js") {
			return 75;
		}
		if (_card == "Ks") {
			return 76;
		}
		if (_card == "Qs") {
			return 77;
		}

		return -1;

	}

	/// <summary>
	/// Callbacks persist between animations; each setter replaces one only when given a non-null
	/// value.
	/// </summary>
	private Card.CallbackMoveCard moveCallback;
	private Card.CallbackMoveForward moveForwardCallback;
	private Card.CallbackMoveBack moveBackCallback;
	private Card.callbackFlipCardWithString flipCardCakkback;

	//　カード反揃えプロセス中の変数
	private bool isFlipping = false;
    /// <summary>
    /// Passed back through flipCardCakkback so the caller knows which flip finished.
    /// </summary>
    private int flipCardIndex = -1;
	private Coroutine flipCardCoroutine;
	private bool isReverting = false;
	/// <summary>
	/// Set once the sprite has been swapped during the current flip or revert, so the swap happens
	/// a single time per turn.
	/// </summary>
	private bool isCardChagneForFlip = false;
	public bool isMoved = false;
	private Vector2 target;
	private float movePerDistance;
	private float timePassed = 0f;
	private float cardAniDuration;

	public bool isMovedForForward = false;
	private Vector2 targetForForward;
	private float movePerDistanceForForward;
	private float timePassedForForward = 0f;
	private float cardAniDurationForForward;
    private int reqAniCardCount;

	public bool isMovedForBack = false;
	private Vector2 targetForBack;
	private float movePerDistanceForBack;
	private float timePassedForBack = 0f;
	private float cardAniDurationForBack;

	public int cardArrayIndex = 0;
	/// <summary>
	/// Index into cardSprites, or -1 while the face is unknown or turned down.
	/// </summary>
	public  int myCardIndex;

	public string myCard;
	private bool isBoardCard;
	public bool isMySeatCard;
	public Sprite backCardSprite;

	/// <summary>
	/// Clears the move, flip and revert flags, and cancels any pending delayed flip callback so it
	/// cannot fire later.
	/// </summary>
	public void stopTimerAndAnimations()
	{
		void initializeAnimationVariables(){
			isMoved = false;

			isFlipping = false;

			isReverting = false;

			isBoardCard = false;

			// A tiny nonzero duration, so any later deal-move progress ratio divides by a small
			// positive number instead of zero.
			cardAniDuration = 0.001f;
		}

		initializeAnimationVariables();
		if (flipCardCoroutine != null)
		{
			StopCoroutine(flipCardCoroutine);
		}
	}
}
