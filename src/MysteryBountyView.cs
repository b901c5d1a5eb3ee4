using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Runs the mystery-bounty intro coin, prize box, award coin and per-seat knockout animations for
/// one table channel.
/// </summary>
public class MysteryBountyView : MonoBehaviour
{
	/// <summary>
	/// One knockout slot per seat index, so fromSeat must be 0 to 8.
	/// </summary>
	public GameObject[] mysteryBountyKoVillains = new GameObject[9];
	
	public Transform mysteryBountyPublish;
	
	public GameObject mysteryBountyKoVillain;
	
	private Coroutine mysteryBountyPublishAniObj;

	private int channel = -1;

	/// <summary>
	/// A channel given through onChannel wins; while it is still -1 the parent gameModel's channel
	/// is used.
	/// </summary>
	public int getId()
	{
		if (channel < 0)
		{
			return ((Component)this).GetComponentInParent<gameModel>().channel;
		}
		return channel;
	}
	
	public void onChannel(int _channel)
	{
		channel = _channel;
	}

	/* Bounty KO */
	public void runMysteryBountyKoVillainAnimation(string displayBounty, int fromSeat)
	{
		// Any knockout animation already on this seat is stopped and destroyed first, so a seat
		// never holds two.
		clearMysteryBountyKoVillainsObj(fromSeat);
		if ((Object)(object)mysteryBountyKoVillains[fromSeat] == (Object)null)
		{
			GameObject val = Object.Instantiate<GameObject>(mysteryBountyKoVillain);
			val.GetComponent<Transform>().SetParent(((Component)this).transform);
			mysteryBountyKoVillains[fromSeat] = val;
		}
		mysteryBountyKoVillains[fromSeat].GetComponent<MysteryBountyKoVillainController>().runAnimation(getId(), displayBounty, fromSeat, getSeatPosition(fromSeat));
	}

	/// <summary>
	/// True while any seat slot is still filled; slots empty only through
	/// clearMysteryBountyKoVillainsObj.
	/// </summary>
	public bool isRunningBountyKoVillainAnimation()
	{
		bool ret = false;
		for (int i = 0; i < mysteryBountyKoVillains.Length; i++)
		{
			if ((Object)(object)mysteryBountyKoVillains[i] != (Object)null)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}

	public void clearMysteryBountyKoVillainsObj(int fromSeat)
	{
		if ((Object)(object)mysteryBountyKoVillains[fromSeat] != (Object)null)
		{
			mysteryBountyKoVillains[fromSeat].GetComponent<MysteryBountyKoVillainController>().stopAllAnimations();
			mysteryBountyKoVillains[fromSeat].GetComponent<MysteryBountyKoVillainController>().destroyAllObjects();
			Object.Destroy((Object)(object)mysteryBountyKoVillains[fromSeat]);
		}
		mysteryBountyKoVillains[fromSeat] = null;
	}

	/* Intro */
	/**
	 * Mystery Bounty Animation
	 */
	public void runMysteryBountyIntroCoinAnimation(string displayBounty)
	{
		// Clears the previous run, including a pending publish coroutine, before starting a new
		// intro.
		clearMysteryBountyAnimationObjs();
		base.GetComponentInChildren<MysteryBountyAniIntroCoinController>().runIntroCoinAnimation();
		((TMP_Text)((Component)((Component)((Component)Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel]).GetComponent<GameView>().padView).GetComponent<padViewController>().mysteryBountyBoxBtn).GetComponentInChildren<TextMeshProUGUI>()).SetText(displayBounty, true);
		if ((object)mysteryBountyPublishAniObj != null)
		{
			this.StopCoroutine(mysteryBountyPublishAniObj);
		}
		// The prize box starts 2.8 s after the intro coin; the handle is kept so a new intro or a
		// clear can cancel it.
		mysteryBountyPublishAniObj = StartCoroutine(callAfteRunMysteryBountyPublishAnimation(((Component)Kpoker.kpoker.gView[getId()]).GetComponent<tournamentModel>().randomBountyDistribution));
	}
	
	/**
	 * Mystery Bounty Box
	 */
	public void setMysteryBountyBoxSnapshot(string displayBounty)
	{
		((Component)((Component)((Component)Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel]).GetComponent<GameView>().padView).GetComponent<padViewController>().mysteryBountyBoxBtn).gameObject.SetActive(true);
		((TMP_Text)((Component)((Component)((Component)Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel]).GetComponent<GameView>().padView).GetComponent<padViewController>().mysteryBountyBoxBtn).GetComponentInChildren<TextMeshProUGUI>()).SetText(displayBounty, true);
	}
	
	/**
	 * Mystery Bounty Prize Box
	 */
	public void runMysteryBountyPublishAnimation(List<JSONObject> bountyPrizes, bool isShortAnimation = false)
	{
		// Leftover prize-box children are cleared before a new run so two runs do not overlap.
		if (((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().GetChildCount() > 0)
		{
			((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().clearObjectsNotParentClearCall();
		}
		((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().runAnimation(bountyPrizes, false, delegate
		{
			// Full mode hands on to the intro coin frame, box glow and award coin; short mode ends
			// the combined animation right away.
			if (!isShortAnimation)
			{
				((Component)this).GetComponent<MysteryBountyAniIntroCoinController>().moveIntroCoinFrame();
				((Component)((Component)Kpoker.kpoker.gView[getId()]).GetComponent<GameView>().padView).GetComponent<padViewController>().runMysteryBoxGlowAni();
				((Component)this).GetComponent<MysteryBountyView>().runMysteryBountyAwardCoinAnimation();
			}
			else
			{
				CtrUIAniCombination.ctrUIAniCombination.finishMysteryBountyAnimation(getId());
				CtrUIAniCombination.ctrUIAniCombination.clearMysteryBountyAnimation(getId());
			}
		});
	}
	
	/// <summary>
	/// Always runs the full publish animation, never the short one.
	/// </summary>
	public IEnumerator callAfteRunMysteryBountyPublishAnimation(List<JSONObject> bountyPrizes)
	{
		yield return (object)new WaitForSeconds(2.8f);
		runMysteryBountyPublishAnimation(bountyPrizes);
	}

	/// <summary>
	/// Visible shows the table info popup with the given prizes; before that, a prize-box animation
	/// still running (not a snapshot) is cleared, and any error from that clear is ignored so the
	/// popup still shows.
	/// </summary>
	public void setMysteryBountyPublishSnapshot(List<JSONObject> bountyPrizes, bool isVisible)
	{
		if (isVisible)
		{
			if (((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().GetChildCount() > 0)
			{
				if (!((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().getIsSnapShot())
				{
					try
					{
						((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().clearObjectsNotParentClearCall();
					}
					catch (System.Exception)
					{
					}
					((Component)Kpoker.kpoker.gView[getId()]).GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().showBountyTableInfoPopup(bountyPrizes);
				}
				else
				{
					((Component)Kpoker.kpoker.gView[getId()]).GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().showBountyTableInfoPopup(bountyPrizes);
				}
			}
			else
			{
				((Component)Kpoker.kpoker.gView[getId()]).GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().showBountyTableInfoPopup(bountyPrizes);
			}
		}
		else
		{
			((Component)Kpoker.kpoker.gView[getId()]).GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().hideBountyTableInfoPopup();
		}
	}
	
	/**
	 * Award Coin
	 */
	public void runMysteryBountyAwardCoinAnimation()
	{
		((Component)this).GetComponent<MysteryBountyAwardCoinController>().startCoinAnimation();
	}

	/// <summary>
	/// Also turns off the mystery-bounty music flag on this channel's gameModel.
	/// </summary>
	public void clearMysteryBountyAnimationObjs()
	{
		if ((object)mysteryBountyPublishAniObj != null)
		{
			this.StopCoroutine(mysteryBountyPublishAniObj);
		}
		((Component)this).GetComponent<MysteryBountyAwardCoinController>().clearObjectsNotParentClearCall();
		((Component)this).GetComponent<MysteryBountyAniIntroCoinController>().clearObjectsNotParentClearCall();
		((Component)mysteryBountyPublish).GetComponent<MysteryBountyAniBountyPublishController>().clearObjectsNotParentClearCall();
		((Component)Kpoker.kpoker.gView[getId()]).GetComponent<gameModel>().isMysteryBountyMusicOn = false;
	}
	
	/**
	 * Stop
	 */
	public void stopTimersAndAnimations()
	{
		((Component)this).GetComponent<MysteryBountyAwardCoinController>().stopAllAnimations();
		((Component)this).GetComponent<MysteryBountyAniIntroCoinController>().stopAllAnimations();
		((Component)((Component)Kpoker.kpoker.gView[getId()]).GetComponent<GameView>().playerView).GetComponent<PlayView>().clearMysteryBountyAnimation();
		((Component)((Component)Kpoker.kpoker.gView[getId()]).GetComponent<GameView>().padView).GetComponent<padViewController>().stopMysteryBoxGlowAni();
	}
    
	/**
	 * Helper
	 */
	public Vector3 getSeatPosition(int fromSeat)
	{
		// Uses the seat's local position with z forced to 0.
		float x = ((Component)((Component)((Component)((Component)Kpoker.kpoker.gView[getId()]).GetComponent<GameView>().playerView).GetComponent<PlayView>().player[fromSeat]).GetComponent<PlayerArea>()).transform.localPosition.x;
		float y = ((Component)((Component)((Component)((Component)Kpoker.kpoker.gView[getId()]).GetComponent<GameView>().playerView).GetComponent<PlayView>().player[fromSeat]).GetComponent<PlayerArea>()).transform.localPosition.y;
		return new Vector3(x, y, 0f);
	}

	/// <summary>
	/// Refreshes the popup with the current distribution only when it is already open as a
	/// snapshot.
	/// </summary>
	public void updateBountyPublishSnapshot()
	{
		if (((Component)Kpoker.kpoker.gView[getId()]).GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().isOpenedSnapshotPopup())
		{
			((Component)Kpoker.kpoker.gView[getId()]).GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().updateBountyTableInfo(((Component)Kpoker.kpoker.gView[getId()]).GetComponent<tournamentModel>().randomBountyDistribution);
		}
	}
}
