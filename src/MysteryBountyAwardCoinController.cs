using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Award coins that fly from the mystery bounty box to every seated player after the prize boxes
/// have gone, then hand on to the fire around each seat. The first seat's fire finishes the whole
/// mystery bounty animation, which releases the table's packet queue.
/// </summary>
public class MysteryBountyAwardCoinController : MonoBehaviour
{
    public Sprite awardCoinSprite;

    private List<GameObject> awardCoinObjects = new List<GameObject>();
    private List<Transform> participants = new List<Transform>();
    private bool isAwardCoinAni;
    private bool isMoveAwardCoin;
    private int channel = -1;
    private Vector3 startPosition;
    private float timePassed;
    private Coroutine awardCoinCoroutine;

    // The intro coin reaches the box 0.2 s + 1.5 s after the publish panel has gone; the award
    // coins leave the box then and reach the seats 1 s later.
    private readonly float DELAY_FOR_AWARD_COIN = 1.7f;
    private readonly float AWARD_COIN_ANI_DURATION = 1.0f;

    //for multichannel
    public int getId()
    {
        // When no channel has been set, the channel of the parent gameModel is used.
        if (channel < 0) return GetComponentInParent<gameModel>().channel;
        return channel;
    }
    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    void Update()
    {
        if (isMoveAwardCoin)
        {
            timePassed += Time.deltaTime;
            float t = Mathf.Min(timePassed / AWARD_COIN_ANI_DURATION, 1f);
            for (int i = 0; i < awardCoinObjects.Count; i++)
            {
                awardCoinObjects[i].transform.position = Vector3.Lerp(startPosition, participants[i].GetComponent<PlayerArea>().avatarBox.position, t);
            }

            if (t >= 1f)
            {
                isMoveAwardCoin = false;
                isAwardCoinAni = false;
                destroyAwardCoins();
                Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().runMysteryBountyFireFrameAnimation(participants);
            }
        }
    }

    public void startCoinAnimation()
    {
        clearObjectsNotParentClearCall();

        isAwardCoinAni = true;
        awardCoinCoroutine = StartCoroutine(DelayStartAwardCoins());
    }

    public bool isAnimationPlaying()
    {
        return isAwardCoinAni;
    }

    public void clearObjectsNotParentClearCall()
    {
        stopAllAnimations();
        destroyAwardCoins();
    }

    public void stopAllAnimations()
    {
        isAwardCoinAni = false;
        isMoveAwardCoin = false;

        if (awardCoinCoroutine != null)
        {
            StopCoroutine(awardCoinCoroutine);
            awardCoinCoroutine = null;
        }
    }

    private IEnumerator DelayStartAwardCoins()
    {
        yield return new WaitForSeconds(DELAY_FOR_AWARD_COIN);
        awardCoinCoroutine = null;

        PlayView playView = Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>();
        participants = new List<Transform>();
        for (int i = 0; i < playView.player.Length; i++)
        {
            if (playView.player[i] != null && playView.player[i].GetComponent<PlayerArea>().getIsSeat())
            {
                participants.Add(playView.player[i]);
            }
        }

        // With no one seated there is no fire to end the animation, so it ends here and the
        // packet queue is released.
        if (participants.Count == 0)
        {
            isAwardCoinAni = false;
            CtrUIAniCombination.ctrUIAniCombination.finishMysteryBountyAnimation(getId());
            CtrUIAniCombination.ctrUIAniCombination.clearMysteryBountyAnimation(getId());
            yield break;
        }

        Vector3 worldPoint = Vector3.zero;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBounty,
            Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBounty.transform.position,
            Camera.main,
            out worldPoint);
        startPosition = worldPoint;

        for (int i = 0; i < participants.Count; i++)
        {
            GameObject awardCoinObject = new("awardCoin");
            awardCoinObject.AddComponent<SpriteRenderer>();
            awardCoinObject.GetComponent<SpriteRenderer>().sortingLayerName = "AnimationView";
            awardCoinObject.GetComponent<SpriteRenderer>().sprite = awardCoinSprite;
            awardCoinObject.transform.parent = transform;
            awardCoinObject.transform.position = startPosition;
            awardCoinObject.transform.localScale = new Vector2(0.7f, 0.7f);
            awardCoinObject.layer = gameObject.layer;
            awardCoinObject.SetActive(true);
            awardCoinObjects.Add(awardCoinObject);
        }

        timePassed = 0.0f;
        isMoveAwardCoin = true;
    }

    private void destroyAwardCoins()
    {
        for (int i = 0; i < awardCoinObjects.Count; i++)
        {
            if (awardCoinObjects[i] != null)
            {
                Destroy(awardCoinObjects[i]);
            }
        }
        awardCoinObjects.Clear();
    }
}
