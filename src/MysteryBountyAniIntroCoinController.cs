/*
 * Shows the intro coin, plays its sounds and then flies it toward the pad's bounty button while it
 * shrinks. runIntroCoinAnimation builds or reuses the coin, reveals the pad button and sets a
 * flag. Update answers that flag once by starting the music and the coin trigger.
 * moveIntroCoinFrame plays a sound and, after 0.2 s, sets the target and timing. Update then moves
 * and scales the coin each frame until about 1.5 s pass, and then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MysteryBountyAniIntroCoinController : MonoBehaviour
{
    public GameObject introCoinObject;
    public RuntimeAnimatorController introCoinAnimation;

    private bool isIntroCoinAni;
    private bool isMoveIntroCoin;
    /// <summary>
    /// -1 means no channel was assigned, so getId asks the parent gameModel instead.
    /// </summary>
    private int channel = -1;
    private Vector3 targetMoveIntroCoinPosition;
    private float timePassed;
    private float movePerDistanceIntroCoin;
    private float introCoinAniDuration;
    private Coroutine moveIntroCoinFrameObj;

    //for multichannel
    public int getId()
    {
        if (channel < 0) return GetComponentInParent<gameModel>().channel;
        return channel;
    }
    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    void Start()
    {
    }

    void Update()
    {
        if (isIntroCoinAni)
        {
            // The whole block runs once per request, because the flag is cleared at its end.
            lib_sound.sound.playSound(getId(), inc_mode.SOUND_MYSTERY_BOUNTY_BACKGROUND);   // play selecting card sound

            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isMysteryBountyMusicOn = true;
            introCoinObject.GetComponent<Animator>().SetTrigger("IntroCoin_Run");
            lib_sound.sound.playSound(getId(), inc_mode.SOUND_MYSTERY_BOUNTY_INTRO_COIN);

            isIntroCoinAni = false;
        }

        if (isMoveIntroCoin)
        {
            // Once the duration has passed the coin is destroyed, but this frame's remaining steps
            // still run on it.
            if(timePassed >= introCoinAniDuration)
            {
                isMoveIntroCoin = false;
                Destroy(introCoinObject.gameObject);
            }
            if(introCoinObject.transform.localScale.x >= 0.0f)
            {
                if (introCoinObject.transform.localScale.x >= 0.3f)
                {
                    // The scale follows 0.7 - timePassed until it drops under 0.3, which happens
                    // at about 0.4 s; then this line stops applying.
                    introCoinObject.transform.localScale = Vector3.one * (0.7f - timePassed);
                }
                if(timePassed > 0.8f)
                {
                    // After 0.8 s the scale shrinks by 2 per second, so it goes from about 0.29 to
                    // below zero in roughly 0.15 s, and the next frame hides the coin.
                    introCoinObject.transform.localScale -= Vector3.one * Time.deltaTime * 2.0f;
                }
            }
            else if(introCoinObject.transform.localScale.x < 0.0f)
            {
                introCoinObject.SetActive(false);
            }
            float t = timePassed / introCoinAniDuration;

            // Lerps from the current position each frame while t rises toward 1, so the coin eases
            // in and lands on the target as the time runs out.
            introCoinObject.transform.position = Vector2.Lerp(introCoinObject.transform.position, targetMoveIntroCoinPosition, t);
            timePassed += Time.deltaTime;
        }
    }

    public void runIntroCoinAnimation()
    {
        if (isIntroCoinAni)
        {
            return;
        }

        // An existing coin is reset to the local origin and triggered again instead of rebuilt.
        if (introCoinObject != null)
        {
            introCoinObject.GetComponent<Transform>().localPosition = new Vector3(0f, 0f);
            introCoinObject.SetActive(true);
            isIntroCoinAni = true;

            return;
        }

        introCoinObject = new("introCoin");
        introCoinObject.AddComponent<SpriteRenderer>();
        introCoinObject.GetComponent<SpriteRenderer>().sortingLayerName = "AnimationView";

        introCoinObject.AddComponent<Animator>();
        introCoinObject.GetComponent<Animator>().runtimeAnimatorController = introCoinAnimation;

        introCoinObject.AddComponent<AnimationReceiver>();
        introCoinObject.GetComponent<AnimationReceiver>().animationView = transform.parent;

        introCoinObject.transform.parent = transform;

        introCoinObject.GetComponent<Transform>().localPosition = new Vector3(0f, 0.6f);
        introCoinObject.GetComponent<Transform>().localScale = new Vector2(0.7f, 0.7f);
        introCoinObject.layer = gameObject.layer;
        introCoinObject.SetActive(true);

        // Creating the coin also reveals the mystery bounty button on the pad for this channel.
        Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBountyBoxBtn.gameObject.SetActive(true);

        isIntroCoinAni = true;
    }

    public void clearObjectsNotParentClearCall()
    {
        stopAllAnimations();

        if(introCoinObject != null)
        {
            isIntroCoinAni = false;
            isMoveIntroCoin = false;
            Destroy(introCoinObject);
            introCoinObject = null;
        }
        moveIntroCoinFrameObj = null;
    }

    public void stopAllAnimations()
    {
        isIntroCoinAni = false;
        isMoveIntroCoin = false;

        if (moveIntroCoinFrameObj != null)
        {
            StopCoroutine(moveIntroCoinFrameObj);
        }
    }

    public void moveIntroCoinFrame()
    {
        lib_sound.sound.playSound(getId(), inc_mode.SOUND_MYSTERY_BOUNTY_BOX);       //play sound for mb box disappear
        moveIntroCoinFrameObj = StartCoroutine(DelayMoveIntroCoinFrame());
    }

    private IEnumerator DelayMoveIntroCoinFrame()
    {
        yield return new WaitForSeconds(0.2f);

        isMoveIntroCoin = true;

        var target = Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().player;

        // Measured to the target from the previous call before it is overwritten, which is the
        // zero vector the first time.
        float diffX = Vector2.Distance(introCoinObject.transform.position,targetMoveIntroCoinPosition);
        Vector3 worldPoint = Vector3.zero;

        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBounty,
            Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBounty.transform.position,
            Camera.main,
            out worldPoint);

        targetMoveIntroCoinPosition = worldPoint;
        movePerDistanceIntroCoin = diffX/1.5f; // to reach target in 1.5sec
        // The distance cancels out (diffX / (diffX/1.5)), so the duration is 1.5 s whenever diffX
        // is nonzero.
        introCoinAniDuration = diffX / movePerDistanceIntroCoin;
        timePassed = 0.0f;
    }
}
