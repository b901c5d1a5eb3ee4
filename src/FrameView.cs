/*
 * Plays one-off overlay animations on a table frame: two sprite animations built on demand as
 * child objects, and a hand sprite moved along a scripted path by a chain of coroutines.
 * setAtmItmAnimation and setBombPotAnimation create or reuse a child that carries a
 * SpriteRenderer, an Animator and an AnimationReceiver. They then raise a flag, and Update turns
 * that flag into an Animator trigger on the next frame. AnimationCompleteHandler reacts to named
 * events: it plays sounds, starts the dealer round for a bomb pot and tears the children down. The
 * channel from getId picks where sounds play.
 */
using static lib_sound;
using UnityEngine;
using UnityEngine.U2D;

public class FrameView : MonoBehaviour
{
    #region --- public variable ---

    // 액션팟 최초 유입 애니메이션
    private GameObject atmItmObject;
    public RuntimeAnimatorController atmItmAnimation;
    private bool isAtmItmAni;

    // 밤팟 최초 유입 애니메이션
    private GameObject bombPotObject;
    public RuntimeAnimatorController bombpotAnimation;
    private bool isBombPotAni;

    /// <summary>
    /// The generated sprites and the splash hand all render in this sorting layer.
    /// </summary>
    private const string SORTING_LAYER_NAME_FRAME_VIEW = "FrameView";

    // splash pot
    public RectTransform splashPotHand;
    /// <summary>
    /// Step counter for the splash hand path, 0 to 42; a byte is enough because the coroutine ends
    /// the path at 42.
    /// </summary>
    private byte splashPotHandAniIdx = 0;
    private RectTransform splashPotHandInstance;
    private Coroutine splashPotHandCoroutine;

    #endregion

    #region variable

    /// <summary>
    /// -1 means no channel is assigned yet, so Start and getId read it from the parent gameModel.
    /// </summary>
    private int channel = -1;

    #endregion

    public int getId()
    {
        // Falls back to the parent gameModel on each call until a channel is stored, so this works
        // even before Start runs.
        if (channel < 0) return GetComponentInParent<gameModel>().channel;

        return channel;
    }

    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    private void Start()
    {
        // Caches the parent's channel once, unless onChannel already set one.
        if (channel < 0) channel = GetComponentInParent<gameModel>().channel;
    }

    private void Update()
    {
        // The trigger is set on the Update after setAtmItmAnimation activates the object. The flag
        // is then cleared, so it fires once per request.
        if (isAtmItmAni)
        {
            atmItmObject.GetComponent<Animator>().SetTrigger("AtmItm_Run");
            isAtmItmAni = false;
        }

        // The bomb-pot trigger is likewise set once, one frame after activation.
        if (isBombPotAni)
        {
            bombPotObject.GetComponent<Animator>().SetTrigger("BombPot_Run");
            isBombPotAni = false;
        }
    }

    public void setAtmItmAnimation()
    {
        // A request whose trigger is still pending is ignored.
        if (isAtmItmAni) return;

        // Reuse path: a child from an earlier call that was not stopped is recentred and shown
        // again instead of being rebuilt.
        if (atmItmObject != null)
        {
            atmItmObject.GetComponent<Transform>().localPosition = new Vector3(0, 0);

            atmItmObject.SetActive(true);

            isAtmItmAni = true;
            return;
        }

        // First use builds the child: a renderer in the frame-view sorting layer, an animator
        // running atmItmAnimation, and an AnimationReceiver given this transform. The child is
        // parented at the local origin on this object's layer.
        atmItmObject = new GameObject("atmItm");
        atmItmObject.AddComponent<SpriteRenderer>();
        atmItmObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_FRAME_VIEW;
        atmItmObject.AddComponent<Animator>();
        atmItmObject.GetComponent<Animator>().runtimeAnimatorController = atmItmAnimation as RuntimeAnimatorController;
        atmItmObject.AddComponent<AnimationReceiver>();
        atmItmObject.GetComponent<AnimationReceiver>().frameView = transform;
        atmItmObject.transform.parent = transform;
        atmItmObject.GetComponent<Transform>().localPosition = new Vector3(0, 0);
        atmItmObject.layer = this.gameObject.layer;
        atmItmObject.SetActive(true);

        isAtmItmAni = true;
    }

    // atmitm animation for blitz satellite
    public void setAtmItmAnimationForBlitzSatellite()
    {
        setAtmItmAnimation();
    }

    // atmitm2 사운드 플레이 매서드
    void playAtmItm2Sound()
    {
        sound.playSound(getId(), inc_mode.SOUND_ATMITMANIMATION2);
    }

    // atmItm 애니메이션 멈춤
    public void stopAtmItmAnimation()
    {
        // Destroys the child and nulls the field, so the next setAtmItmAnimation builds a fresh
        // one.
        if (atmItmObject != null)
        {
            isAtmItmAni = false;
            Destroy(atmItmObject);
            atmItmObject = null;
        }
    }

    public delegate void CallbackSetBombPotAnimation();
    private CallbackSetBombPotAnimation setBombPotAnimationCallback = null;

    public void setBombPotAnimation(CallbackSetBombPotAnimation _callback)
    {
        if (isBombPotAni) return;

        // The callback is stored before either path, so StartBombPotDealerAni forwards to the most
        // recent one.
        setBombPotAnimationCallback = _callback;

        if (bombPotObject != null)
        {
            bombPotObject.GetComponent<Transform>().localPosition = new Vector3(0, 0); 

            bombPotObject.SetActive(true);

            isBombPotAni = true;
            return;
        }

        bombPotObject = new GameObject("bombPot");
        bombPotObject.AddComponent<SpriteRenderer>();
        bombPotObject.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_FRAME_VIEW;
        bombPotObject.AddComponent<Animator>();
        bombPotObject.GetComponent<Animator>().runtimeAnimatorController = bombpotAnimation as RuntimeAnimatorController;
        bombPotObject.AddComponent<AnimationReceiver>();
        bombPotObject.GetComponent<AnimationReceiver>().frameView = transform;
        bombPotObject.transform.parent = transform;
        bombPotObject.GetComponent<Transform>().localPosition = new Vector3(0, 0); 
        bombPotObject.layer = this.gameObject.layer;
        bombPotObject.SetActive(true);

        isBombPotAni = true;

        // Only the first-build path sets the bomb-pot sound time to 2.3 and plays the sound; the
        // reuse branch above returns silently.
        sound.setSoundTime(inc_mode.SOUND_BOMB_POT, 2.3f);
        //  밤팟 사운드 재생
        sound.playSound(GetComponentInParent<gameModel>().channel, inc_mode.SOUND_BOMB_POT); 
    }

    // BombPot 애니메이션 멈춤
    public void stopBomtPotAnimation()
    {
        if (bombPotObject != null)
        {
            isBombPotAni = false;
            Destroy(bombPotObject);
            bombPotObject = null;
        }
    }

    public void runSplashPotHandAnimation()
    {
        // Removes any hand and coroutine still running, so only one path plays at a time.
        clearSplashPotHandAnimationObj();

        splashPotHandInstance = Instantiate(splashPotHand) as RectTransform;

        splashPotHandInstance.transform.SetParent(transform);

        // Set in world space after parenting, so the start point does not depend on where the
        // frame sits.
        splashPotHandInstance.position = new Vector3(-2.5f, -5f);

        // Scale is two thirds of the frame's local scale; a frame at 1.5 gives the hand a scale of
        // 1.
        splashPotHandInstance.localScale = new Vector3(transform.localScale.x / 1.5f, transform.localScale.y / 1.5f, transform.localScale.z / 1.5f);
        splashPotHandInstance.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME_FRAME_VIEW;

        splashPotHandAniIdx = 0;
        splashPotHandCoroutine = StartCoroutine(
                SplashPotHandAnimationCoroutine()
            );
    }

    /// <summary>
    /// Runs one step of the path per coroutine. Steps 0 to 20 turn the hand 60 degrees per second
    /// and move it up 6 and right 3 units per second, scaled by deltaTime; steps 21 to 41 reverse
    /// all three. Translate moves along the hand's own rotated axes. Example: at index 20 the hand
    /// still rises, the counter becomes 21, and the next step descends. After step 41 the counter
    /// reaches 42 and the hand is removed.
    /// </summary>
    System.Collections.IEnumerator SplashPotHandAnimationCoroutine()
    {
        Vector3 dirVertical = splashPotHandAniIdx < 21 ? Vector3.up : Vector3.down;
        Vector3 dirHorizontal = splashPotHandAniIdx < 21 ? Vector3.right : Vector3.left;
        int rotDir = splashPotHandAniIdx < 21 ? +60 : -60;
        splashPotHandInstance.transform.Rotate(0, 0, Time.deltaTime * rotDir);
        splashPotHandInstance.transform.Translate(dirVertical * Time.deltaTime * 6f);
        splashPotHandInstance.transform.Translate(dirHorizontal * Time.deltaTime * 3f);

        ++splashPotHandAniIdx;
        if (splashPotHandAniIdx >= 42)
        {
            clearSplashPotHandAnimationObj();
            yield break;
        }
        // The wait yields at least until the next frame, so the 42 steps span at least 42 frames.
        yield return new WaitForSeconds(0.006f);
        // Each step starts a new coroutine and stores its handle, so StopCoroutine halts the
        // current link.
        splashPotHandCoroutine = StartCoroutine(
                SplashPotHandAnimationCoroutine()
            );
    }

    public void clearSplashPotHandAnimationObj()
    {
        if (splashPotHandInstance != null)
        {
            // Resets the step counter and destroys the renderer and the object, so a cleared hand
            // stops drawing.
            splashPotHandAniIdx = 0;
            Destroy(splashPotHandInstance.GetComponent<SpriteRenderer>());
            Destroy(splashPotHandInstance.gameObject);
            splashPotHandInstance = null;
        }

        if (splashPotHandCoroutine != null)
        {
            StopCoroutine(splashPotHandCoroutine);
            splashPotHandInstance = null;
        }
    }

    //  타이머와 애니메이션 정지
    public void stopTimersAndAnimations()
    {
        // Each stop does nothing when its object is absent, so this can run whether or not any
        // animation is playing.
        stopAtmItmAnimation();
        stopBomtPotAnimation();
        clearSplashPotHandAnimationObj();
    }

    //  프레임 뷰의 프리팹 애니메이션이 끝날 때
    public void AnimationCompleteHandler(string name)
    {
        //  액션팟 애니메이션이 끝날 때
        if (name == "StopAtmItm")
        {
            // Hides the child first, because Destroy only takes effect at the end of the frame.
            atmItmObject.SetActive(false);

            stopAtmItmAnimation();
        }
        // atmItm 사운드
        else if (name == "AtmItmSound")
        {
            // Plays the first sound now, then schedules playAtmItm2Sound by name through Invoke.
            // The delay is the length of sound 19 plus one second.
            sound.playSound(getId(), inc_mode.SOUND_ATMITMANIMATION1);
            Invoke("playAtmItm2Sound", sound.getSoundLength(19) + 1);
        }
        else if (name == "StartBombPotDealerAni")
        {
            // Finds the play view and dealer seat through the global game view list, indexed by
            // the stored channel field.
            PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
            int dealerSeat = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().dealerSeat;
            // The lambda forwards to the callback stored by setBombPotAnimation and skips it when
            // none was given.
            playView.startDealerRoundForBombPot(dealerSeat, () => {
                if (setBombPotAnimationCallback != null) setBombPotAnimationCallback();
            });
        }
        //  밤팟 애니메이션이 끝날 때
        else if (name == "BombPotOut")
        {
            // Same teardown as the atm sequence: hide the child, then destroy it and clear the
            // field.
            bombPotObject.SetActive(false);

            stopBomtPotAnimation();
        }
    }
}
