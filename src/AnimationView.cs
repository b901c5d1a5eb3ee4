using UnityEngine;

/// <summary>
/// The table's animation layer (GameView.animationView). It holds the mystery-bounty view and
/// takes the animation events that AnimationReceiver forwards to it.
/// </summary>
public class AnimationView : MonoBehaviour
{
    public Transform mysteryBountyView;

    /// <summary>
    /// The bounty title clip ends with "BountySafeTitleAni". The publish panel then bounces away
    /// after its delay and runs its finished callback, which hands on to the intro coin, the box
    /// glow and the award coins; the award coins start the fire that releases the packet queue.
    /// </summary>
    public void AnimationCompleteHandler(string name)
    {
        if (name == "BountySafeTitleAni")
        {
            mysteryBountyView.GetComponent<MysteryBountyView>().mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().runBounceAnimation();
        }
    }

    public void stopTimersAndAnimations()
    {
        mysteryBountyView.GetComponent<MysteryBountyView>().stopTimersAndAnimations();
    }
}
