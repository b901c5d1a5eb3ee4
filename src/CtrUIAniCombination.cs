/*
 * Forwards animation requests to the views of one table, chosen by a channel index into
 * Kpoker.kpoker.gView. Each public method first drops the call when the channel is negative or
 * that table's view is null. It then reaches the table's GameView board card layer, frame view or
 * animation view and starts or clears an effect there. The two mystery bounty start methods set
 * the table's tournamentModel packetLock to true. finishMysteryBountyAnimation sets it back to
 * false and asks the message controller for the next delayed packet on that channel, so the finish
 * callback must follow each start.
 */
using UnityEngine;
using Poker.General.Definition;

public class CtrUIAniCombination : MonoBehaviour {

    /// <summary>
    /// Singleton reference assigned in Awake; callers reach the methods through it, so it stays
    /// null until this component has woken.
    /// </summary>
    public static CtrUIAniCombination ctrUIAniCombination		= null;


	void Awake() {

        ctrUIAniCombination     = this;
	}


    // UI 애니 - 스몰 임팩트  
    public void startSmallImpactAnimation (int channel, int boardCardIndex) {

        // Channel is an index into gView; a negative value or an empty slot means there is no
        // table to animate, so the call does nothing. The same guard opens every public method
        // below.
        if (channel < 0 || Kpoker.kpoker.gView[channel] == null) {
            return;
        }

        // boardCardIndex is passed unchanged to the board card layer, which decides where the
        // small impact plays. The vibration call below passes 100 here and 200 in the big impact
        // method.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().StartAllInAnimation(inc_mode.AnimationType.SmallImpact, boardCardIndex);

        // 임팩트 시 진동 시작
        EffectManager.effectManager.VibrationWithDelay(100L, 0f);
    }


    // UI 애니 - 스몰 임팩트 - 스톱 
    public void stopSmallImpactAnimation (int channel) {

        if (channel < 0 || Kpoker.kpoker.gView[channel] == null) {
            return;
        }

        // Stops only the SmallImpact type, leaving a big impact on the same layer running.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().StopAllInAnimation(inc_mode.AnimationType.SmallImpact);
    }


    // UI 애니 - 빅 임팩트  
    public void startBigImpactAnimation (int channel, int boardCardIndex) {

        if (channel < 0 || Kpoker.kpoker.gView[channel] == null) {
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().StartAllInAnimation(inc_mode.AnimationType.BigImpact, boardCardIndex);

        // 임팩트 시 진동 시작
        EffectManager.effectManager.VibrationWithDelay(200L, 0f);
    }


    // UI 애니 - 빅 임팩트 - 스톱 
    public void stopBigImpactAnimation (int channel) {

        if (channel < 0 || Kpoker.kpoker.gView[channel] == null) {
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().StopAllInAnimation(inc_mode.AnimationType.BigImpact);
    }


    // UI 애니 - 스플래시 팟 핸드  
    public void startSplashPotHandAnimation (int channel) {

        if (channel < 0 || Kpoker.kpoker.gView[channel] == null) {
            return;
        }

        // Runs the splash pot effect on the frame first, then on the board cards, then rotates the
        // board cards; clearSplashPotHandAnimation clears the objects on the same two views.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().frameView.GetComponent<FrameView>().runSplashPotHandAnimation();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().runSplashPotHandAnimation();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().rotateBoardCardForSplashPotHandAnimation();
    }

    // UI 애니 - 스플래시 팟 핸드 - 클리어 
    public void clearSplashPotHandAnimation (int channel) {

        if (channel < 0 || Kpoker.kpoker.gView[channel] == null) {
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().frameView.GetComponent<FrameView>().clearSplashPotHandAnimationObj();
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().clearSplashPotHandAnimationObj();
    }
    
    // UI 애니 - 미스터리 바운티 
    public void startMysteryBountyAnimation(int channel)
    {
        if (channel < 0 || Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        // The lock stays set until finishMysteryBountyAnimation releases it for this channel. The
        // intro coin amount is the table's bountyPool, formatted by Format.CentFixFormat with
        // false as its second argument.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().packetLock = true;
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().runMysteryBountyIntroCoinAnimation(Format.CentFixFormat(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().bountyPool, false));
    }

    // UI 애니 - 미스터리 바운티 애니메이션 출력단계 StartShort
    public void startShortMysteryBountyAnimation(int channel)
    {
        if (channel < 0 || Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().packetLock = true;
        // Takes the same lock as the intro, but plays the publish stage directly from the model's
        // randomBountyDistribution, passing true as its flag.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().runMysteryBountyPublishAnimation(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution, true);
    }

    // UI 애니 - 미스터리 바운티 애니메이션 오브젝트 클리어
    public void clearMysteryBountyAnimation(int channel)
    {
        if (channel < 0 || Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        // Clearing removes the animation objects only and leaves packetLock unchanged, so a locked
        // table still needs finishMysteryBountyAnimation.
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().clearMysteryBountyAnimationObjs();
		// This uses the channel argument, so the player view that is cleared is
		// the requested table's, whichever table is currently focused.
		Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearMysteryBountyAnimation();
	}

	// UI 애니 - 미스터리 바운티 애니메이션 완료시 CALLBACK 
	public void finishMysteryBountyAnimation(int channel)
    {
        if (channel < 0 || Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        // Unlocks first, then asks MessageController to move on to the next delayed packet for
        // this channel. This is the only method in this class that clears the lock.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().packetLock = false;
        MessageController.messageManager.nextDelayPacketTurn(channel);
    }
}
