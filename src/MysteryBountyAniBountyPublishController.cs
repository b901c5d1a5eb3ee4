/*
 * Plays the bounty publish sequence on this object: a title sprite, up to 20 prize boxes parented
 * here, and a final bounce that shrinks everything away. runAnimation stores the prize list and
 * box count and shows the title. In snapshot mode it also builds every box at once with its final
 * look. Otherwise the caller later runs runPrizeBoxAnimation() to add the boxes 0.1 s apart, then
 * runBounceAnimation() to start the bounce after 5 s. Update polls the flags that fire the title
 * trigger and step the bounce, and the finished callback runs when the shrink completes.
 * stopAllAnimation and clearObjectsNotParentClearCall tear the title, the boxes and the coroutines
 * down.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public class MysteryBountyAniBountyPublishController : MonoBehaviour
{
    /// <summary>
    /// Every box made by createPrizeBox is kept here so teardown and SetEnableAnimatorAll can reach
    /// it; it is nulled on clear and recreated lazily by createPrizeBox.
    /// </summary>
    private List<Transform> prizeBoxList = new List<Transform>();

    public Transform mysteryBountyView;
    public Transform animationView;
    public Transform bountyPrizeBox;
    /// <summary>
    /// Built at runtime by runTitleAnimation or showBountyPublishSnapshot, and destroyed by
    /// stopAllAnimation or DestroyTitleObject.
    /// </summary>
    private GameObject bountyTitleObject = null;

    public RuntimeAnimatorController bountyTitleAnimation;

    private Coroutine prizeBoxCoroutineObj = null;
    private Coroutine bounceAniCoroutine = null;

    public Sprite bountyTitleFinalSprite;

    /// <summary>
    /// 0 while growing, 1 while shrinking, 2 once finished; reset to 0 by DelayBounceAnimation and
    /// read only by bouncingAnimation.
    /// </summary>
    private int bounceAniType = 0;

    public bool isBounceAni = false;

    /// <summary>
    /// Setting this makes the next Update fire the title trigger once and clear the flag.
    /// </summary>
    public bool isBountyTitleAni = false;

    public bool isSnapShot = false;

    /// <summary>
    /// Vertical step between consecutive boxes in the same line; it is negative, so each later box
    /// sits 0.34 lower.
    /// </summary>
    private readonly float SPACING_POS_Y = -0.34f;

    private readonly int DELAY_TIME_FOR_BOUNCE = 5000; // 5s, in milliseconds
    private readonly string PREFIX_PRIZE_BOX_NAME = "Bounty Prize Box";
    private readonly string SORTING_LAYER_NAME_ANIMATION_VIEW = "AnimationView";

    private readonly float targetToScaleUp = 1.2f;
    private readonly float targetToScaleDown = 0.01f;
    private readonly float defaultScale = 1.0f;

    /// <summary>
    /// Scale change per second: growing from 1.0 to 1.2 at 3/s takes about 0.067 s, and shrinking
    /// from 1.2 to 0.01 at 5/s takes about 0.24 s.
    /// </summary>
    private readonly float scalingUpGap = 3.0f;
    private readonly float scalingDownGap = 5.0f;


    List<JSONObject> bountyPrizes = null;
    /// <summary>
    /// Number of boxes to build, capped at 20; both creation paths and the layout read it.
    /// </summary>
    int maxCnt = 0;

    public delegate void CallbackAnimationFinished();

    private CallbackAnimationFinished animationFinishedCallback = null;

    private void Start()
    {
        GetComponent<Transform>().localPosition = new Vector3(0, 2f);
    }

    void Update()
    {
        // GetComponent<Animator>() returns an Animator only on a title made by the non-snapshot
        // branch of runTitleAnimation.
        if (isBountyTitleAni)
        {
            bountyTitleObject.GetComponent<Animator>().SetTrigger("BountyTitle_Run");
            isBountyTitleAni = false;
        }

        if (isBounceAni)
        {
            // Steps the bounce by one frame each Update until bouncingAnimation clears the flag.
            bouncingAnimation();
        }
    }

    public void runAnimation(List<JSONObject> bountyPrizes_, bool isSnapShot_, CallbackAnimationFinished callback = null)
    {
        // An empty list returns before any state changes, so the previous prizes, count and
        // callback are kept.
        if (bountyPrizes_.Count <= 0)
            return;

        // A null callback leaves any earlier registered callback in place.
        if(callback != null)
            animationFinishedCallback = callback;

        bountyPrizes = bountyPrizes_;
        // For example, 25 prizes give 20 boxes and 7 prizes give 7.
        maxCnt = bountyPrizes_.Count > 20 ? 20 : bountyPrizes_.Count;
        isSnapShot = isSnapShot_;

        gameObject.SetActive(true);
        runTitleAnimation(isSnapShot);

        // Only snapshot mode builds the boxes here; the animated mode waits for the caller to
        // invoke runPrizeBoxAnimation() and runBounceAnimation().
        if(isSnapShot)
        {
            runPrizeBoxAnimation(bountyPrizes, isSnapShot_);
        }
    }


    public void setMysteryBountyPublishSnapshot(List<JSONObject> bountyPrizes_, bool isSnapShot_)
    {
        // Proceeds only if an earlier runAnimation left maxCnt above zero; runAnimation then
        // recomputes maxCnt from the new list.
        if (maxCnt <= 0)
            return;

        runAnimation(bountyPrizes_, isSnapShot_);
    }

    public void showBountyPublishSnapshot(bool isVisible)
    {
        // Destroys any current title and builds a static one with the final sprite and no
        // Animator, so a later title trigger has nothing to run on.
        stopAllAnimation();
        
        if (bountyTitleObject == null)
        {
            bountyTitleObject = new("bountyTitle");
            bountyTitleObject.AddComponent<SpriteRenderer>();
            bountyTitleObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;
            bountyTitleObject.GetComponent<SpriteRenderer>().sprite = bountyTitleFinalSprite;
            bountyTitleObject.transform.parent = transform;
            bountyTitleObject.GetComponent<Transform>().localPosition = new Vector3(0f, 1.3f);
            bountyTitleObject.GetComponent<Transform>().localScale = new Vector2(0.7f, 0.7f);
            bountyTitleObject.layer = gameObject.layer;
            bountyTitleObject.SetActive(true);
        }

        // Toggles only this object's active state; prize boxes already parented here are left as
        // they are.
        if(isVisible)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void runPrizeBoxAnimation(List<JSONObject> bountyPrizes_, bool isSnapShot_)
    {
        if (!isSnapShot_)
        {
            // The handle is kept so stopAllAnimation can halt the staggered creation partway.
            prizeBoxCoroutineObj = StartCoroutine(DelayInstantiatePizeBoxes(bountyPrizes_, false));
        }
        else 
        {            
            // Indexes the list from 0 to maxCnt-1, so the list must hold at least maxCnt entries.
            for(int i = 0; i < maxCnt; i++)
            {
                createPrizeBox(i + 1, bountyPrizes_[i], isSnapShot_);
            }
        }
    }

    public void runPrizeBoxAnimation()
    {
        // Replays the list stored by runAnimation in the staggered, non-snapshot mode.
        runPrizeBoxAnimation(bountyPrizes, false);
    }

    public void runBounceAnimation()
    {
        runBounceAnimation(false);
    }

    public void runBounceAnimation(bool isSnapShot_)
    {
        // Snapshot mode never bounces, so a snapshot stays shown at full scale.
        if (!isSnapShot_)
        {
            bounceAniCoroutine = StartCoroutine(DelayBounceAnimation());
        }
    }

    /// <summary>
    /// Leaves the prize boxes in place and keeps the coroutine handles, so stopping them again
    /// later is harmless.
    /// </summary>
    public void stopAllAnimation()
    {
        if (bountyTitleObject != null)
        {
            isBountyTitleAni = false;
            Destroy(bountyTitleObject);
            bountyTitleObject = null;
        }

        if (prizeBoxCoroutineObj != null)
        {
            StopCoroutine(prizeBoxCoroutineObj);
        }

        isBounceAni = false;

        if (bounceAniCoroutine != null)
        {
            StopCoroutine(bounceAniCoroutine);
        }
    }

    public void clearObjectsNotParentClearCall()
    {
        // Deactivates first, then destroys the title and every prize box; prizeBoxList stays null
        // until createPrizeBox recreates it.
        gameObject.SetActive(false);

        stopAllAnimation();
        DestroyTitleObject();
        DestroyBountyPrizeList();

        prizeBoxList = null;
        prizeBoxCoroutineObj = null;
        bounceAniCoroutine = null;
    }

    public bool getIsSnapShot()
    {
        return isSnapShot;
    }

    public int GetChildCount()
    {
        // Counts the title and every prize box parented here.
        return transform.childCount;
    }

    private IEnumerator DelayInstantiatePizeBoxes(List<JSONObject> bountyPrizes_, bool isSnapShot_)
    {
        for (int i = 0; i < maxCnt; i++)
        {
            createPrizeBox(i+1, bountyPrizes_[i], isSnapShot_);
            // A 0.1 s gap between boxes means 20 boxes appear over about 2 s.
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator DelayBounceAnimation()
    {
        yield return new WaitForSeconds((float)DELAY_TIME_FOR_BOUNCE / 1000); // delay 5s     

        bounceAniType = 0; // 0: scaling up, 1: scaling down

        // From here Update drives bouncingAnimation each frame.
        isBounceAni = true;
    }

    private void runTitleAnimation(bool isSnapShot_)
    {
        if(!isSnapShot_) 
        {
            // A trigger is still pending, so the call is ignored. An existing title is moved to
            // y=1 and triggered again rather than rebuilt.
            if (isBountyTitleAni)
            {
                return;
            }

            if (bountyTitleObject != null)
            {
                bountyTitleObject.GetComponent<Transform>().localPosition = new Vector3(0f, 1f);
                bountyTitleObject.SetActive(true);
                isBountyTitleAni = true;

                return;
            }

            bountyTitleObject = new("bountyTitle");
            bountyTitleObject.AddComponent<SpriteRenderer>();
            bountyTitleObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;

            // Only this branch adds an Animator and an AnimationReceiver; the receiver gets this
            // transform and animationView.
            bountyTitleObject.AddComponent<Animator>();
            bountyTitleObject.GetComponent<Animator>().runtimeAnimatorController = bountyTitleAnimation;

            bountyTitleObject.AddComponent<AnimationReceiver>();
            bountyTitleObject.GetComponent<AnimationReceiver>().mysteryBountyPublic = transform;
            bountyTitleObject.GetComponent<AnimationReceiver>().animationView = animationView;

            bountyTitleObject.transform.parent = transform;

            bountyTitleObject.GetComponent<Transform>().localPosition = new Vector3(0f, 1.3f);
            bountyTitleObject.GetComponent<Transform>().localScale = new Vector2(0.7f, 0.7f);
            bountyTitleObject.layer = gameObject.layer;
            bountyTitleObject.SetActive(true);
            isBountyTitleAni = true;
        }
        else 
        {
            // Builds the same static final-sprite title as showBountyPublishSnapshot, with no
            // Animator.
            bountyTitleObject = new("bountyTitle");
            bountyTitleObject.AddComponent<SpriteRenderer>();
            bountyTitleObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;
            bountyTitleObject.GetComponent<SpriteRenderer>().sprite = bountyTitleFinalSprite;
            bountyTitleObject.transform.parent = transform;
            bountyTitleObject.GetComponent<Transform>().localPosition = new Vector3(0f, 1.3f);
            bountyTitleObject.GetComponent<Transform>().localScale = new Vector2(0.7f, 0.7f);
            bountyTitleObject.layer = gameObject.layer;
            bountyTitleObject.SetActive(true);
        }            
    }

    private JSONObject addBountyPrize(int entries, string displayBounty)
    {
        // Builds one prize entry with the two fields initPrizeBox reads.
        var prizes = new JSONObject(JSONObject.Type.OBJECT);
        prizes.AddField("entries", entries);
        prizes.AddField("displayBounty", displayBounty);

        return prizes;
    }

    private void bouncingAnimation()
    {
        Vector2 currentScale = transform.localScale;

        if(bounceAniType == 0)
        {
            // Each frame adds 3 × deltaTime to both axes; at 60 fps that is 0.05 per frame.
            Vector2 moveTargetScale = new (currentScale.x + (scalingUpGap * Time.deltaTime), currentScale.y + (scalingUpGap * Time.deltaTime));

            transform.localScale = moveTargetScale;

            // Clamps to exactly 1.2 before switching to the shrink phase.
            if (moveTargetScale.x >= targetToScaleUp)
            {
                transform.localScale = new Vector2(targetToScaleUp, targetToScaleUp);
                bounceAniType = 1;
            }
        }
        else
        {
            Vector2 moveTargetScale = new(currentScale.x - (scalingDownGap * Time.deltaTime), currentScale.y - (scalingDownGap * Time.deltaTime));

            transform.localScale = moveTargetScale;

            // At or below 0.01 the bounce ends: the scale is clamped, polling stops, the callback
            // fires, the object hides and the scale resets to 1 so the next show starts normal.
            if(moveTargetScale.x <= targetToScaleDown)
            {
                transform.localScale = new Vector2(targetToScaleDown, targetToScaleDown);
                bounceAniType = 2;

                isBounceAni = false;

                if(animationFinishedCallback != null)
                {
                    animationFinishedCallback();
                    // Cleared after the call, so each registered callback fires at most once.
                    animationFinishedCallback = null;
                }

                gameObject.SetActive(false);                
                transform.localScale = new Vector2(defaultScale, defaultScale);
                SetEnableAnimatorAll(false);
            }
        }
    }

    private void createPrizeBox(int idx, JSONObject bountyPrize_, bool isSnapShot_)
    {
        var prizeGameObj = Instantiate(bountyPrizeBox);

        // For example, idx 3 gives "Bounty Prize Box_3".
        prizeGameObj.name = String.Format("{0}_{1}", PREFIX_PRIZE_BOX_NAME, idx.ToString());
        prizeGameObj.GetComponent<Transform>().SetParent(transform);

        prizeGameObj.GetComponent<MysteryBountyPrizeBoxController>().initPrizeBox(bountyPrize_, isSnapShot);

        try
        {
            // If the layout lookup throws, for instance when getLineWithIdx_ returns null, the box
            // keeps the position it had after SetParent.
            prizeGameObj.GetComponent<Transform>().localPosition = getBountyPrizePos_(idx, maxCnt);
        }
        catch (Exception)
        {
        }

        prizeGameObj.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_ANIMATION_VIEW;
        // Order 10 inside the AnimationView layer.
        prizeGameObj.GetComponent<SpriteRenderer>().sortingOrder = 10;

        if (prizeBoxList == null)
        {
            prizeBoxList = new();
        }

        prizeBoxList.Add(prizeGameObj);
    }

    private void DestroyTitleObject()
    {
        if (bountyTitleObject != null)
        {
            isBountyTitleAni = false;
            Destroy(bountyTitleObject);
            bountyTitleObject = null;
        }
    }

    private void DestroyBountyPrizeList()
    {
        try
        {
            // If prizeBoxList is null the exception is swallowed and nothing is destroyed.
            foreach (var prizeBox in prizeBoxList)
            {
                Destroy(prizeBox.gameObject);
            }

            prizeBoxList = null;
        }
        catch(Exception)
        {
        }
    }

    private void SetEnableAnimatorAll(bool isEnabled_)
    {
        try
        {
            // Any exception here, such as from a title without an Animator, ends the whole method
            // silently, including the prize box loop.
            bountyTitleObject.GetComponent<Animator>().enabled = isEnabled_;

            foreach (var prizeBox in prizeBoxList)
            {
                prizeBox.GetComponent<Animator>().enabled = isEnabled_;
            }
        }
        catch (Exception)
        {
        }
    }

    private Vector3 getBountyPrizePos_(int idx_, int maxCnt_)
    {
        float posX = 0f;
        float posY = 0f;

        JSONObject lineObj = getLineWithIdx_(idx_, maxCnt_);

        // The base x and y for the box's line come from row lineNum-1 of the position table.
        posX = inc_position.POS_MYSTERY_BOUNTY_PRIZE[Format.ToInt(lineObj["lineNum"]) - 1, 0];
        posY = inc_position.POS_MYSTERY_BOUNTY_PRIZE[Format.ToInt(lineObj["lineNum"]) - 1, 1];

        int acuBountyCnt = 0;
        int lineSeq = 0;

        if (Format.ToInt(lineObj["lineNum"]) > 1)
        {
            for (int l = 0; l < (Format.ToInt(lineObj["lineNum"])) - 1; l++)
            {
                acuBountyCnt += Format.ToInt(lineObj["lineArr"][l]);
            }

            lineSeq = idx_ - acuBountyCnt - 1;
        }
        else
        {
            lineSeq = idx_ - 1;
        }

        posY += lineSeq * SPACING_POS_Y;

        return new Vector3(posX, posY);
    }

    private JSONObject getLineWithIdx_(int idx_, int maxCnt_)
    {
        int[] lineArr = new int[2];
        int lineCnt = 2;
        int min = 0;

        JSONObject result = new(JSONObject.Type.OBJECT);

        // An index beyond maxCnt yields null instead of a line.
        if (idx_ > maxCnt_)
        {
            return null;
        }

        min = maxCnt_ / lineCnt;
        lineArr[0] = min;
        lineArr[1] = min;

        int res = maxCnt_ % lineCnt;

        for (int i = 0; i < lineArr.Length; i++)
        {
            // Splits maxCnt across two lines, and the first line takes the extra box when the
            // count is odd: 5 gives min 2 and res 1, so the lines hold [3,2].
            lineArr[i] = lineArr[i] + ((res > 0) ? 1 : 0);
            res--;
        }

        int curNum = 1;
        int curCnt = 0;

        for (int i = 0; i < lineArr.Length; i++)
        {
            curCnt += lineArr[i];
            if (idx_ <= curCnt)
            {
                curNum += i;
                break;
            }
        }

        JSONObject lineArrResultJson = new(JSONObject.Type.ARRAY);

        for (int i = 0; i < lineArr.Length; i++)
        {
            lineArrResultJson.Add(lineArr[i]);
        }

        result.AddField("lineArr", lineArrResultJson);
        result.AddField("lineNum", curNum);

        return result;
    }
}
