/*
 * Plays a timed sequence at a seat position: a frame-by-frame player sprite, then a prize box
 * whose text label fades in, then a scale bounce of koVillaninNode, then a sparkle bounce. When
 * the sparkle ends, the parent MysteryBountyView is asked to clear this object by seat. Coroutines
 * drive frame flipping and delays, and Update drives both scale bounces through the isBounceAni
 * and isBounceSparkleAni flags; each stage starts the next. runAnimation must be the entry call,
 * since it sets the bounty text, seat and channel that later stages read. Created sprite objects
 * are cached in fields and reused on later runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BestHTTP.SocketIO3;

public class MysteryBountyKoVillainController : MonoBehaviour
{
    public Transform animationView;
    /// <summary>
    /// Parent of the player and prize-box objects, and also the transform the first bounce scales
    /// and finally deactivates.
    /// </summary>
    public Transform koVillaninNode;

    // PLAYER KE VILLAIN
    public GameObject playerKoVillain;
    public GameObject playerKoVillainPrizeBox;
    /// <summary>
    /// Shown in array order, one per frame delay; index 18 also starts the prize box, so that only
    /// happens when the array has more than 19 sprites.
    /// </summary>
    public Sprite[] bountyPlayerSprites;
    public Sprite[] bountyBoxSprites;
    public Sprite bountySparkleSprite;

    /// <summary>
    /// At 0.08 s per frame, index 18 is shown after 19 waits, about 1.52 s after the sequence
    /// starts.
    /// </summary>
    private readonly float frameDelayForPlayerSprites = 0.08f; // 12FPS
    private readonly float frameDelayForBoxSprites = 0.08f; // 12FPS
    /// <summary>
    /// Wait between the prize box appearing and its label starting to fade in.
    /// </summary>
    private readonly float opacityDelayForBoxLabel = 0.2f;
    /// <summary>
    /// Alpha added per second in FadeOut, so the label goes from 0 to about 1 in roughly 0.5 s.
    /// </summary>
    private readonly float opacityGap = 2f;

    /// <summary>
    /// Wait after the last prize-box frame before koVillaninNode starts to bounce.
    /// </summary>
    private readonly float bounceDelay = 4.2f;
    /// <summary>
    /// Bounce targets and rates per second: from a scale of 1, growing at 3/s reaches 1.2 in about
    /// 0.067 s, then shrinking at 5/s reaches 0.01 in about 0.24 s.
    /// </summary>
    private readonly float targetToScaleUp = 1.2f;
    private readonly float targetToScaleDown = 0.01f;
    private readonly float defaultScale = 1f;
    private readonly float scalingUpGap = 3f;
    private readonly float scalingDownGap = 5f;

    /// <summary>
    /// Same pattern for the sparkle, which starts at 0.7, so its growth to 1.2 takes about 0.17 s
    /// and its shrink to 0.01 about 0.24 s.
    /// </summary>
    private readonly float sparkle_targetToScaleUp = 1.2f;
    private readonly float sparkle_targetToScaleDown = 0.01f;
    private readonly float sparkle_defaultScale = 1f;
    private readonly float sparkle_scalingUpGap = 3f;
    private readonly float sparkle_scalingDownGap = 5f;

    // PLAYER KE VILLAIN

    private int currentFrameForPlayerSprites;
    private int currentFrameForBoxSprites;
    private GameObject playerKoVillainObject;
    private GameObject playerKoVillainPrizeBoxObject;
    private GameObject playerKoVillainSparkleObject;

    private Coroutine playerKoVillainCoroutine;
    private Coroutine playerKoVillainPrizeBoxCoroutine;
    private Coroutine playerKoVillainPrizeLabelCoroutine;
    private Coroutine playerKoVillainBounceCoroutine;
    private Coroutine playerKoVillainSparkleCoroutine;

    /// <summary>
    /// Reaches 2 once the bounce has ended; only 0 is treated as growing, and any other value as
    /// shrinking.
    /// </summary>
    private int bounceAniType;//Scale up -0, Scale Down -1
    private bool isBounceAni;

    private int bounceSparkleAniType;//Scale up -0, Scale Down -1
    private bool isBounceSparkleAni;

    /// <summary>
    /// Stays -1 until runAnimation supplies the sound channel.
    /// </summary>
    private int channel = -1;
    private readonly string SORTING_LAYER_NAME_ANIMATION_VIEW = "AnimationView";
    private string displayBounty;
    /// <summary>
    /// Seat key handed back to MysteryBountyView when the sequence finishes; -1 after OnEnable
    /// until runAnimation sets it.
    /// </summary>
    private int fromSeat;
    Vector3 fromSeatPos;

    void OnEnable()
    {  
        // Clears values from a previous run, so a stale bounty text or seat is not used if
        // runAnimation is not called.
        displayBounty = "";
        fromSeat = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // Both bounces are frame-driven here rather than by coroutines, so stopping coroutines
        // does not halt them; only these flags do.
        if (isBounceAni)
        {
            bouncingAnimation();
        }
        if (isBounceSparkleAni)
        {
            bounceSparkleAnimation();
        }
    }

    /// <summary>
    /// Entry point: stores the run's values, places this object at the seat position, then starts
    /// the player sprite stage.
    /// </summary>
    public void runAnimation(int channel_, string displayBounty_, int fromSeat_, Vector3 fromSeatPos_)
    {
        // Activated first, so that OnEnable's reset comes before this run's values.
        this.gameObject.SetActive(true);
        displayBounty = displayBounty_;
        fromSeat = fromSeat_;
        fromSeatPos=fromSeatPos_;
        this.channel = channel_;

        // The seat position is applied as a local position, so it is relative to this object's
        // parent.
        this.GetComponent<Transform>().localPosition = fromSeatPos;
        runPlayerMysteryAnimation();
    }

    public void runPlayerMysteryAnimation()
    {
        // Reuses the player object made by an earlier run instead of instantiating another.
        if (playerKoVillainObject != null)
        {
            SpriteRenderer spriteRenderer = playerKoVillainObject.GetComponent<SpriteRenderer>();
            playerKoVillainObject.SetActive(true);
            // The effect sound is stopped before it is played, so each run starts it again.
            lib_sound.sound.stopSound(Global.SoundChannel.LEVEL_UP_EFFECT);
            lib_sound.sound.playSound(channel, Global.SoundChannel.LEVEL_UP_EFFECT);
            playerKoVillainCoroutine = StartCoroutine(playerKoVillainAni(spriteRenderer));
        }
        else
        {
            // The player prefab gets its SpriteRenderer added here, scaled to 0.7 and drawn on the
            // animation sorting layer at order 10.
            GameObject tempBottomCard_ = Instantiate(playerKoVillain, new Vector3(0, 0), Quaternion.identity);
            tempBottomCard_.transform.SetParent(koVillaninNode.transform);
            tempBottomCard_.gameObject.layer = this.gameObject.layer;
            tempBottomCard_.transform.localScale = new Vector2(0.7f, 0.7f);
            tempBottomCard_.AddComponent<SpriteRenderer>();
            tempBottomCard_.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;
            tempBottomCard_.GetComponent<SpriteRenderer>().sortingOrder = 10;
            tempBottomCard_.transform.localPosition = new Vector3(0, 0.0f);
            playerKoVillainObject = tempBottomCard_;
            SpriteRenderer spriteRenderer = tempBottomCard_.GetComponent<SpriteRenderer>();
            playerKoVillainObject.SetActive(true);
            lib_sound.sound.stopSound(Global.SoundChannel.LEVEL_UP_EFFECT);
            lib_sound.sound.playSound(channel, Global.SoundChannel.LEVEL_UP_EFFECT);
            playerKoVillainCoroutine = StartCoroutine(playerKoVillainAni(spriteRenderer));
        }

    }
    /// <summary>
    /// Each pass waits first and then shows the next sprite, so the first sprite appears 0.08 s
    /// after start.
    /// </summary>
    IEnumerator playerKoVillainAni(SpriteRenderer spriteRenderer_, int idx = 0)
    {
        currentFrameForPlayerSprites = 0;
        while (currentFrameForPlayerSprites < bountyPlayerSprites.Length)
        {
            yield return new WaitForSeconds(frameDelayForPlayerSprites);
            spriteRenderer_.sprite = bountyPlayerSprites[currentFrameForPlayerSprites];
            // On the last sprite the coroutine stops itself; the index is not advanced, and the
            // stop takes effect at the next yield, which ends the loop.
            if (currentFrameForPlayerSprites >= bountyPlayerSprites.Length - 1)
            {
                StopPlayerKoVillainAni();
            }
            else
            {
                // Starts the prize box partway through the player animation, so the two overlap.
                if (currentFrameForPlayerSprites == 18)
                {
                    runPlayerMysteryBoxAnimation();
                }
                currentFrameForPlayerSprites++;
            }
        }
    }

    /// <summary>
    /// Starts the prize-box frames and the delayed label fade together.
    /// </summary>
    public void runPlayerMysteryBoxAnimation()
    {
        if (playerKoVillainPrizeBoxObject != null)
        {
            SpriteRenderer spriteRenderer = playerKoVillainPrizeBoxObject.GetComponent<SpriteRenderer>();
            playerKoVillainPrizeBoxObject.SetActive(true);
            playerKoVillainPrizeBoxCoroutine = StartCoroutine(playerBountyBoxAni(spriteRenderer));
            playerKoVillainPrizeLabelCoroutine=StartCoroutine(DelayFadeOut()); 
        }
        else
        {      
            // Unlike the player prefab, the box prefab must already carry a SpriteRenderer and a
            // MysteryBountyKoVillainPrizeBoxController.
            GameObject tempBottomCardBack_ = Instantiate(playerKoVillainPrizeBox, new Vector3(0, 0), Quaternion.identity);
            tempBottomCardBack_.transform.SetParent(koVillaninNode.transform);
            tempBottomCardBack_.layer = this.gameObject.layer;
            tempBottomCardBack_.transform.localScale = new Vector2(0.7f, 0.7f);
            tempBottomCardBack_.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;
            tempBottomCardBack_.GetComponent<SpriteRenderer>().sortingOrder = 10;

            tempBottomCardBack_.transform.localPosition = new Vector3(0, 0.0f);
            // Writes the bounty text and hides the label before it fades in. This only happens
            // when the box is created, so a reused box keeps the text from its first run.
            tempBottomCardBack_.GetComponent<MysteryBountyKoVillainPrizeBoxController>().initPrizeBox(displayBounty);
            playerKoVillainPrizeBoxObject = tempBottomCardBack_;
            SpriteRenderer spriteRenderer = tempBottomCardBack_.GetComponent<SpriteRenderer>();
            playerKoVillainPrizeBoxObject.SetActive(true);
            playerKoVillainPrizeBoxCoroutine = StartCoroutine(playerBountyBoxAni(spriteRenderer));
             playerKoVillainPrizeLabelCoroutine =StartCoroutine(DelayFadeOut()); 
        }
        
    }
    /// <summary>
    /// Same self-stopping frame loop as the player animation; its final frame hands off to the
    /// bounce delay.
    /// </summary>
    IEnumerator playerBountyBoxAni(SpriteRenderer spriteRenderer_, int idx = 0)
    {
        currentFrameForBoxSprites = 0;
        while (currentFrameForBoxSprites < bountyBoxSprites.Length)
        {
            yield return new WaitForSeconds(frameDelayForBoxSprites);
            spriteRenderer_.sprite = bountyBoxSprites[currentFrameForBoxSprites];           
            if (currentFrameForBoxSprites >= bountyBoxSprites.Length - 1)
            {               
                // Stops at the next yield; the bounce is scheduled before that happens.
                StopPlayerBoxAni();               
                runBounceAnimation();
            }else{
              currentFrameForBoxSprites++;
            }
        }
    }

    /// <summary>
    /// The inner FadeOut coroutine is not stored, so only StopAllCoroutines can halt it.
    /// </summary>
    IEnumerator DelayFadeOut(){
        yield return new WaitForSeconds(opacityDelayForBoxLabel);
        StartCoroutine(FadeOut());  
    }



  IEnumerator FadeOut(){
                // Reads the label through the box's controller and shows it before raising its
                // alpha.
                Transform prize = playerKoVillainPrizeBoxObject. GetComponent<MysteryBountyKoVillainPrizeBoxController>().prize;
                 prize.gameObject.SetActive(true);
               // Alpha climbs by 2 times deltaTime each frame; at 60 fps that is about 0.033 per
               // step. The last value set is the final one that does not exceed 1, so it can stay
               // slightly below 1.
               for (float i=0f; i <= 1; i += opacityGap * Time.deltaTime){
                    Color c = prize.GetComponent<TextMeshPro>().color;
                    Color nc = new Color(c.r, c.g, c.b, i);
                    prize.GetComponent<TextMeshPro>().color = nc;
                    yield return null;
                    }
    }
 
    /// <summary>
    /// Only schedules the bounce; the scaling itself runs from Update once DelayBouceAni sets the
    /// flag.
    /// </summary>
    public void runBounceAnimation()
    {
    
      playerKoVillainBounceCoroutine= StartCoroutine(DelayBouceAni());       
    }

      IEnumerator DelayBouceAni(){
        yield return new WaitForSeconds(bounceDelay);
         bounceAniType = 0; //Scale Up
         isBounceAni = true;
    }


    /// <summary>
    /// Each frame the scale moves by rate times deltaTime; crossing a target clamps to it and
    /// switches phase.
    /// </summary>
    private void bouncingAnimation()
    {
        Vector2 localScaleValue;
        if (bounceAniType == 0)
        {
            localScaleValue = (Vector2)this.koVillaninNode.transform.localScale;
            Vector2 ScreenScaleNow = new Vector2(localScaleValue.x + scalingUpGap * Time.deltaTime, localScaleValue.y + scalingUpGap * Time.deltaTime);
            koVillaninNode.transform.localScale = ScreenScaleNow;
            // Clamping here stops an overshoot past 1.2 caused by a long frame.
            if (ScreenScaleNow.x >= this.targetToScaleUp)
            {
                koVillaninNode.transform.localScale = new Vector2(targetToScaleUp, targetToScaleUp); ;
                bounceAniType = 1; //Scales Down
            }
        }
        else
        {
            localScaleValue = (Vector2)this.koVillaninNode.transform.localScale;
            Vector2 ScreenScaleNow = new Vector2(localScaleValue.x - scalingDownGap * Time.deltaTime, localScaleValue.y - scalingDownGap * Time.deltaTime);
            koVillaninNode.transform.localScale = ScreenScaleNow;

            if (ScreenScaleNow.x <= this.targetToScaleDown)
            {
                koVillaninNode.transform.localScale = new Vector2(targetToScaleDown, targetToScaleDown); ;
                bounceAniType = 2; // Scaling Ended
                isBounceAni = false;
                // Hides the node holding the player and box, so only the sparkle stays visible.
                this.koVillaninNode.gameObject.SetActive(false);
                runSparkleAnimation();
            }
        }
    }

    /// <summary>
    /// A new sparkle object is created on every call and parented to this transform rather than
    /// koVillaninNode, so hiding that node does not hide the sparkle.
    /// </summary>
    public void runSparkleAnimation()
    {
        GameObject tempBountySparkleBox = new GameObject("BountySparkle");
        tempBountySparkleBox.transform.SetParent(this.transform);
        tempBountySparkleBox.layer = this.gameObject.layer;
        tempBountySparkleBox.transform.localScale = new Vector2(0.7f, 0.7f);
        tempBountySparkleBox.AddComponent<SpriteRenderer>();
        tempBountySparkleBox.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;
        tempBountySparkleBox.GetComponent<SpriteRenderer>().sortingOrder = 10;
        tempBountySparkleBox.GetComponent<SpriteRenderer>().sprite = bountySparkleSprite;
        tempBountySparkleBox.transform.localPosition = new Vector3(0, 0.0f);
        SpriteRenderer spriteRenderer = tempBountySparkleBox.GetComponent<SpriteRenderer>();
        playerKoVillainSparkleObject = tempBountySparkleBox;
        playerKoVillainSparkleObject.SetActive(true);
        bounceSparkleAniType = 0; //Scale Up
        isBounceSparkleAni = true;
    }

    /// <summary>
    /// Mirrors bouncingAnimation, but scales the sparkle object; reaching 0.01 ends the whole
    /// sequence.
    /// </summary>
    private void bounceSparkleAnimation()
    {
        Vector2 localScaleValue;
        if (bounceSparkleAniType == 0)
        {
            localScaleValue = (Vector2)this.playerKoVillainSparkleObject.transform.localScale;
            Vector2 ScreenScaleNow = new Vector2(localScaleValue.x + sparkle_scalingUpGap * Time.deltaTime, localScaleValue.y + sparkle_scalingUpGap * Time.deltaTime);
            playerKoVillainSparkleObject.transform.localScale = ScreenScaleNow;


            if (ScreenScaleNow.x >= this.sparkle_targetToScaleUp)
            {
                playerKoVillainSparkleObject.transform.localScale = new Vector2(sparkle_targetToScaleUp, sparkle_targetToScaleUp); ;
                bounceSparkleAniType = 1; //Scales Down
            }
        }
        else
        {
            localScaleValue = (Vector2)this.playerKoVillainSparkleObject.transform.localScale;
            Vector2 ScreenScaleNow = new Vector2(localScaleValue.x - sparkle_scalingDownGap * Time.deltaTime, localScaleValue.y - sparkle_scalingDownGap * Time.deltaTime);
            playerKoVillainSparkleObject.transform.localScale = ScreenScaleNow;

            if (ScreenScaleNow.x <= this.sparkle_targetToScaleDown)
            {
                playerKoVillainSparkleObject.transform.localScale = new Vector2(sparkle_targetToScaleDown, sparkle_targetToScaleDown); ;
                bounceSparkleAniType = 2; // Scaling Ended
                isBounceSparkleAni = false;         
                // Hands control back to the parent view once the sparkle has finished.
                clearObjects();
            }
        }
    }

    private void clearObjects()
    {
        // Requires a MysteryBountyView on this object or an ancestor.
        gameObject.GetComponentInParent<MysteryBountyView>().clearMysteryBountyKoVillainsObj(fromSeat);
    }

    public void StopPlayerKoVillainAni()
    {

        // Each stop method nulls its handle whether or not the coroutine was running, so repeat
        // calls do nothing.
        if (playerKoVillainCoroutine != null)
        {
            StopCoroutine(playerKoVillainCoroutine);
        }
        playerKoVillainCoroutine = null;
    }

    public void StopPlayerBoxAni()
    {

        if (playerKoVillainPrizeBoxCoroutine != null)
        {
            StopCoroutine(playerKoVillainPrizeBoxCoroutine);
        }
        playerKoVillainPrizeBoxCoroutine = null;
    }

    public void StopPrizeLabelCoroutine()
    {

        if (playerKoVillainPrizeLabelCoroutine != null)
        {
            StopCoroutine(playerKoVillainPrizeLabelCoroutine);
        }
        playerKoVillainPrizeLabelCoroutine = null;
    }

    public void StopBounceCoroutine()
    {

        if (playerKoVillainBounceCoroutine != null)
        {
            StopCoroutine(playerKoVillainBounceCoroutine);
        }
        playerKoVillainBounceCoroutine = null;
    }

      public void StopSparkleCoroutine()
    {

        if (playerKoVillainSparkleCoroutine != null)
        {
            StopCoroutine(playerKoVillainSparkleCoroutine);
        }
        playerKoVillainSparkleCoroutine = null;
    }

    /// <summary>
    /// Also stops untracked coroutines such as FadeOut and DelayFadeOut. The Update-driven bounces
    /// continue, because their flags are left unchanged.
    /// </summary>
    public void stopAllAnimations()
    {
        StopPlayerKoVillainAni();
        StopPlayerBoxAni();
        StopPrizeLabelCoroutine();
        StopBounceCoroutine();
        StopSparkleCoroutine();
        StopAllCoroutines();
    }


    public void destroyAllObjects()
    {
        // Unity's bool check on an object is also false for one that has already been destroyed,
        // so objects destroyed elsewhere are skipped.
        if (playerKoVillainObject)
        {
            Destroy(playerKoVillainObject.gameObject);
        }
        if (playerKoVillainPrizeBoxObject)
        {
            Destroy(playerKoVillainPrizeBoxObject.gameObject);
        }
        if (playerKoVillainSparkleObject)
        {
            Destroy(playerKoVillainSparkleObject);
        }
    }

}
