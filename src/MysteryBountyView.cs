/*
 * Drives the mystery bounty visuals for one table: per-seat knockout effects, the intro coin, the
 * delayed prize publish, the award coin and the snapshot popup. The intro clears leftovers, starts
 * the coin, then after 2.8 s runs the publish animation. When the publish completes, it either
 * chains the coin frame move, box glow and award coin, or, on the short path, reports finish and
 * clear to CtrUIAniCombination. Controllers are looked up on this object, its children or the
 * table's view in Kpoker.kpoker.gView indexed by getId.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MysteryBountyView : MonoBehaviour
{
	/// <summary>
	/// Holds one knockout effect per seat, indexed by fromSeat; a non-null slot counts as running.
	/// </summary>
	public GameObject[] mysteryBountyKoVillains = new GameObject[9];
	
	public Transform mysteryBountyPublish;
	
	public GameObject mysteryBountyKoVillain;
	
	private Coroutine mysteryBountyPublishAniObj;

	/// <summary>
	/// -1 means onChannel has not been called, so getId falls back to the parent gameModel's
	/// channel.
	/// </summary>
	private int channel = -1;

	public int getId()
	{
		if (channel < 0)
		{
			return GetComponentInParent<gameModel>().channel;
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
		// Clearing first leaves the slot empty below, so each call replaces any running effect for
		// that seat with a fresh instance.
		clearMysteryBountyKoVillainsObj(fromSeat);
		if (mysteryBountyKoVillains[fromSeat] == null)
		{
			GameObject koVillain = Object.Instantiate<GameObject>(mysteryBountyKoVillain);
			koVillain.GetComponent<Transform>().SetParent(transform);
			mysteryBountyKoVillains[fromSeat] = koVillain;
		}
		mysteryBountyKoVillains[fromSeat].GetComponent<MysteryBountyKoVillainController>().runAnimation(getId(), displayBounty, fromSeat, getSeatPosition(fromSeat));
	}

	public bool isRunningBountyKoVillainAnimation()
	{
		bool ret = false;
		// Reports true as soon as any seat slot holds an effect object.
		for (int i = 0; i < mysteryBountyKoVillains.Length; i++)
		{
			if (mysteryBountyKoVillains[i] != null)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}

	public void clearMysteryBountyKoVillainsObj(int fromSeat)
	{
		if (mysteryBountyKoVillains[fromSeat] != null)
		{
			mysteryBountyKoVillains[fromSeat].GetComponent<MysteryBountyKoVillainController>().stopAllAnimations();
			mysteryBountyKoVillains[fromSeat].GetComponent<MysteryBountyKoVillainController>().destroyAllObjects();
			Object.Destroy(mysteryBountyKoVillains[fromSeat]);
		}
		// The slot is nulled even when it was already empty, so repeated calls for an idle seat do
		// nothing further.
		mysteryBountyKoVillains[fromSeat] = null;
	}

	/* Intro */
	/**
	 * Mystery Bounty Animation
	 */
	public void runMysteryBountyIntroCoinAnimation(string displayBounty)
	{
		clearMysteryBountyAnimationObjs();
		base.GetComponentInChildren<MysteryBountyAniIntroCoinController>().runIntroCoinAnimation();
		// The box button text is set on the view for Kpoker.kpoker.gameChannel, while the publish
		// data below is read from the view for getId.
		Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBountyBoxBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(displayBounty, true);
		// Any pending delayed publish is stopped so that only the latest intro schedules one.
		if (mysteryBountyPublishAniObj != null)
		{
			this.StopCoroutine(mysteryBountyPublishAniObj);
		}
		// The distribution list is read now and handed to the coroutine, which runs the publish
		// after its wait.
		mysteryBountyPublishAniObj = StartCoroutine(callAfteRunMysteryBountyPublishAnimation(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().randomBountyDistribution));
	}
	
	/**
	 * Mystery Bounty Box
	 */
	public void setMysteryBountyBoxSnapshot(string displayBounty)
	{
		Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBountyBoxBtn.gameObject.SetActive(true);
		Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().padView.GetComponent<padViewController>().mysteryBountyBoxBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(displayBounty, true);
	}
	
	/**
	 * Mystery Bounty Prize Box
	 */
	public void runMysteryBountyPublishAnimation(List<JSONObject> bountyPrizes, bool isShortAnimation = false)
	{
		// Leftover prize box children from an earlier run are cleared before a new run starts.
		if (mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().GetChildCount() > 0)
		{
			mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().clearObjectsNotParentClearCall();
		}
		mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().runAnimation(bountyPrizes, false, delegate
		{
			// The delayed publish from the intro passes no second argument, so it always takes
			// this full path.
			if (!isShortAnimation)
			{
				GetComponent<MysteryBountyAniIntroCoinController>().moveIntroCoinFrame();
				Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().runMysteryBoxGlowAni();
				GetComponent<MysteryBountyView>().runMysteryBountyAwardCoinAnimation();
			}
			else
			{
				CtrUIAniCombination.ctrUIAniCombination.finishMysteryBountyAnimation(getId());
				CtrUIAniCombination.ctrUIAniCombination.clearMysteryBountyAnimation(getId());
			}
		});
	}
	
	public IEnumerator callAfteRunMysteryBountyPublishAnimation(List<JSONObject> bountyPrizes)
	{
		yield return new WaitForSeconds(2.8f);
		runMysteryBountyPublishAnimation(bountyPrizes);
	}

	public void setMysteryBountyPublishSnapshot(List<JSONObject> bountyPrizes, bool isVisible)
	{
		// Every visible case shows the popup. They differ only in whether a running non-snapshot
		// prize box is cleared first, and any exception from that clear is ignored so the popup
		// still opens.
		if (isVisible)
		{
			if (mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().GetChildCount() > 0)
			{
				if (!mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().getIsSnapShot())
				{
					try
					{
						mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().clearObjectsNotParentClearCall();
					}
					catch (System.Exception)
					{
					}
					Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().showBountyTableInfoPopup(bountyPrizes);
				}
				else
				{
					Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().showBountyTableInfoPopup(bountyPrizes);
				}
			}
			else
			{
				Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().showBountyTableInfoPopup(bountyPrizes);
			}
		}
		else
		{
			Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().hideBountyTableInfoPopup();
		}
	}
	
	/**
	 * Award Coin
	 */
	public void runMysteryBountyAwardCoinAnimation()
	{
		GetComponent<MysteryBountyAwardCoinController>().startCoinAnimation();
	}

	public void clearMysteryBountyAnimationObjs()
	{
		// Stops a publish still waiting out its 2.8 s delay before the controllers are cleared.
		if (mysteryBountyPublishAniObj != null)
		{
			this.StopCoroutine(mysteryBountyPublishAniObj);
		}
		GetComponent<MysteryBountyAwardCoinController>().clearObjectsNotParentClearCall();
		GetComponent<MysteryBountyAniIntroCoinController>().clearObjectsNotParentClearCall();
		mysteryBountyPublish.GetComponent<MysteryBountyAniBountyPublishController>().clearObjectsNotParentClearCall();
		Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isMysteryBountyMusicOn = false;
	}
	
	/**
	 * Stop
	 */
	public void stopTimersAndAnimations()
	{
		// Unlike clearMysteryBountyAnimationObjs, this stops the coin controllers without calling
		// their clear methods, and it also stops the play view bounty effects and the box glow.
		GetComponent<MysteryBountyAwardCoinController>().stopAllAnimations();
		GetComponent<MysteryBountyAniIntroCoinController>().stopAllAnimations();
		Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().clearMysteryBountyAnimation();
		Kpoker.kpoker.gView[getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().stopMysteryBoxGlowAni();
	}
    
	/**
	 * Helper
	 */
	public Vector3 getSeatPosition(int fromSeat)
	{
		// Takes the seat PlayerArea's local x and y and sets z to 0, so a seat at (120, -40, 5)
		// yields (120, -40, 0).
		float x = Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[fromSeat].GetComponent<PlayerArea>().transform.localPosition.x;
		float y = Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[fromSeat].GetComponent<PlayerArea>().transform.localPosition.y;
		return new Vector3(x, y, 0f);
	}

	public void updateBountyPublishSnapshot()
	{
		// Refreshes the popup from the latest distribution only while it is open; otherwise the
		// call does nothing.
		if (Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().isOpenedSnapshotPopup())
		{
			Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiMysteryBountyTableInfoPopup>().updateBountyTableInfo(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().randomBountyDistribution);
		}
	}
}
