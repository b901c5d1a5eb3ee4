/*
 * Plays a one-shot fire effect over a seat. startFireAnimation spawns a sprite object at the
 * avatar box. One coroutine steps through the sprite frames, while another sets flags on a
 * timetable that Update turns into a brief grow-and-shrink of the scale. On the last timing step,
 * the first seat's instance tells CtrUIAniCombination that the bounty animation for its channel is
 * finished and can be cleared. stopAllAnimations and destroyAllObjects tear the effect down early.
 */
using System.Collections;
using UnityEngine;

public class MysteryBountyFireController : MonoBehaviour
{
	public Transform fire;
	
	public Sprite[] fireSprites;
	
	private Transform instantiatedFire;

	private bool isExpanding;
	
	private bool isShrinking;
	
	private Coroutine fireCoroutine;

	private Coroutine fireScalingCoroutine;

	/// <summary>
	/// Grows by 2 units per second until scale y reaches 0.35, then shrinks by 3 per second until
	/// it drops below 0.22, where the sprite is blanked; starting from 0.22, the growth takes about
	/// 0.065 s.
	/// </summary>
	private void Update()
	{
		if (isExpanding && instantiatedFire != null)
		{
			if (instantiatedFire.transform.localScale.y >= 0.35f)
			{
				isExpanding = false;
				return;
			}
			instantiatedFire.transform.localScale += Vector3.one * Time.deltaTime * 2f;
		}
		if (isShrinking && instantiatedFire != null)
		{
			if (instantiatedFire.transform.localScale.y < 0.22f)
			{
				isShrinking = false;
				instantiatedFire.GetComponent<SpriteRenderer>().sprite = null;
			}
			else
			{
				instantiatedFire.transform.localScale -= Vector3.one * Time.deltaTime * 3f;
			}
		}
	}

	public void startFireAnimation(Transform participant, bool isFirstSeat)
	{
		Transform newFire = Object.Instantiate<Transform>(fire);
		newFire.transform.SetParent(participant);
		newFire.gameObject.layer = gameObject.layer;
		newFire.localScale = new Vector3(0.22f, 0.22f, 1f);
		
		// The position is read from the avatar box of the PlayerArea above this controller, not
		// from participant.
		PlayerArea playerArea = gameObject.GetComponentInParent<PlayerArea>();
		newFire.localPosition = playerArea.avatarBox.localPosition;
		
		newFire.gameObject.AddComponent<SpriteRenderer>();
		newFire.GetComponent<SpriteRenderer>().sortingLayerName = "PlayView";
		newFire.GetComponent<SpriteRenderer>().sortingOrder = 0;
		
		SpriteRenderer spriteRenderer = newFire.GetComponent<SpriteRenderer>();
		instantiatedFire = newFire;
		
		// Both coroutines restart themselves by index and store each later step's handle in these
		// fields, so the stored handles always refer to the current step.
		fireCoroutine = StartCoroutine(fireAni(spriteRenderer, 0));
		fireScalingCoroutine = StartCoroutine(fireScaleAni(isFirstSeat, 0));
	}

	private IEnumerator fireAni(SpriteRenderer _spriteRenderer, byte idx = 0)
	{
		// Ten frames at 0.2 s each make about 2 s in all, so fireSprites needs at least ten
		// entries.
		if (idx == 10)
		{
			yield break;
		}
		if (_spriteRenderer != null)
		{
			_spriteRenderer.sprite = fireSprites[idx];
		}
		yield return new WaitForSeconds(0.2f);
		fireCoroutine = StartCoroutine(fireAni(_spriteRenderer, (byte)(idx + 1)));
	}

	private IEnumerator fireScaleAni(bool isFirstSeat, byte idx = 0)
	{
		// Steps are 0.05 s apart: growth starts at once, shrinking starts at step 32 (about 1.6 s)
		// and the finish comes at step 45 (about 2.25 s).
		if (idx == 0)
		{
			isExpanding = true;
		}
		else if (idx == 32)
		{
			isShrinking = true;
		}
		else if (idx == 45)
		{
			finishAnimation(isFirstSeat);
			yield break;
		}
		yield return new WaitForSeconds(0.05f);
		fireScalingCoroutine = StartCoroutine(fireScaleAni(isFirstSeat, (byte)(idx + 1)));
	}
    
	private void finishAnimation(bool isFirstSeat)
	{
		if (isFirstSeat)
		{
			int channel = gameObject.GetComponentInParent<PlayerArea>().getId();
			CtrUIAniCombination.ctrUIAniCombination.finishMysteryBountyAnimation(channel);
			CtrUIAniCombination.ctrUIAniCombination.clearMysteryBountyAnimation(channel);
		}
	}
	
	public void clearObjectsNotParentClearCall()
	{
		stopAllAnimations();
		destroyAllObjects();
	}

	public void stopAllAnimations()
	{
		if (fireCoroutine != null)
		{
			StopCoroutine(fireCoroutine);
			fireCoroutine = null;
		}
		if (fireScalingCoroutine != null)
		{
			StopCoroutine(fireScalingCoroutine);
			fireScalingCoroutine = null;
		}
		isExpanding = false;
		isShrinking = false;
	}

	public void destroyAllObjects()
	{
		destroyFire();
	}

	private void destroyFire()
	{
		if (instantiatedFire != null)
		{
			Object.Destroy(instantiatedFire.gameObject);
		}
		instantiatedFire = null;
	}
}
