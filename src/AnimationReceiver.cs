/*
 * Routes string-tagged animation callbacks to the view that owns each animation. Board card
 * flashes and cracks go to BoardCardLayer, ATM item, bomb pot and dealer cues go to FrameView, the
 * bounty safe title goes to AnimationView, and the prize box start goes to the bounty publish
 * controller.
 */
using UnityEngine;

public class AnimationReceiver : MonoBehaviour
{
    public Transform boardCardLayer;
    public Transform frameView;
    public Transform animationView;
    public Transform mysteryBountyPublic;
    
    public void OnAniFlash(string type)
    {
        // Only the "complete" tag is forwarded, and under the fixed name "SmallFlashAni" rather
        // than the tag itself.
        if (type == "complete")
        {
            boardCardLayer.GetComponent<BoardCardLayer>().AnimationCompleteHandler("SmallFlashAni");
        }
    }
    
    public void OnAniMysteryBounty(string type)
    {
        if (!(type == "StartBountyPrizeBoxAni") || !(mysteryBountyPublic != null)) return;
        mysteryBountyPublic.GetComponent<MysteryBountyAniBountyPublishController>().runPrizeBoxAnimation();
    }
    
    public void OnAniComplete(string type)
    {
        if (!(type == "Flash") && !(type == "SmallFlash") && !(type == "CrackIn") && !(type == "CrackOut"))
        {
            if (!(type == "AtmItmSound") && !(type == "StopAtmItm") && !(type == "BombPotOut") && !(type == "StartBombPotDealerAni"))
            {
                // Tags outside the three groups fall through to this return and are ignored; only
                // this group tolerates an unassigned target.
                if (!(type == "BountySafeTitleAni")) return;
                if (animationView != null)
                {
                    animationView.GetComponent<AnimationView>().AnimationCompleteHandler(type);
                }
            }
            else
            {
                frameView.GetComponent<FrameView>().AnimationCompleteHandler(type);
            }
        }
        else
        {
            this.boardCardLayer.GetComponent<BoardCardLayer>().AnimationCompleteHandler(type);
        }
    }
}
