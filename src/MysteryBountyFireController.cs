using System.Collections;
using UnityEngine;

/// <summary>
/// Grows a fire sprite around a seat's avatar, cycles its frames, then shrinks it away; the first
/// seat reports the end of the whole animation.
/// </summary>
public class MysteryBountyFireController : MonoBehaviour
{
	public Transform fire;
	
	public Sprite[] fireSprites;
	
	private Transform instantiatedFire;

	private bool isExpanding;
	
	private bool isShrinking;
	
	private Coroutine fireCoroutine;

	private Coroutine fireScalingCoroutine;

	private void Update()
	{
		// Scale is driven per frame here while the coroutines only flip the flags, so growth and
		// shrink speed follow frame time, not the 0.05 s ticks.
		if (isExpanding && (Object)(object)instantiatedFire != (Object)null)
		{
			// Stops at 0.35; starting from 0.22 at 2 units per second this takes about 0.065 s,
			// well before shrinking begins.
			if (((Component)instantiatedFire).transform.localScale.y >= 0.35f)
			{
				isExpanding = false;
				return;
			}
			Transform transform = ((Component)instantiatedFire).transform;
			transform.localScale += Vector3.one * Time.deltaTime * 2f;
		}
		if (isShrinking && (Object)(object)instantiatedFire != (Object)null)
		{
			// Shrinks at 3 units per second until below the 0.22 start size, then blanks the
			// sprite instead of destroying the object.
			if (((Component)instantiatedFire).transform.localScale.y < 0.22f)
			{
				isShrinking = false;
				((Component)instantiatedFire).GetComponent<SpriteRenderer>().sprite = null;
			}
			else
			{
				Transform transform2 = ((Component)instantiatedFire).transform;
				transform2.localScale -= Vector3.one * Time.deltaTime * 3f;
			}
		}
	}

	/// <summary>
	/// Each call creates a new fire and overwrites instantiatedFire, so an earlier fire is no
	/// longer tracked for destroyFire.
	/// </summary>
	public void startFireAnimation(Transform participant, bool isFirstSeat)
	{
		Transform obj = Object.Instantiate<Transform>(fire);
		((Component)obj).transform.SetParent(participant);
		((Component)obj).gameObject.layer = ((Component)this).gameObject.layer;
		obj.localScale = new Vector3(0.22f, 0.22f, 1f);
		
		// Needs a PlayerArea above this object; without one, avatarBox access throws before any
		// sprite is set up.
		PlayerArea playerArea = base.gameObject.GetComponentInParent<PlayerArea>();
		obj.localPosition = playerArea.avatarBox.localPosition;
		
		((Component)obj).gameObject.AddComponent<SpriteRenderer>();
		((Renderer)((Component)obj).GetComponent<SpriteRenderer>()).sortingLayerName = "PlayView";
		((Renderer)((Component)obj).GetComponent<SpriteRenderer>()).sortingOrder = 0;
		
		SpriteRenderer componentInChildren = ((Component)obj).GetComponent<SpriteRenderer>();
		instantiatedFire = obj;
		
		// Both coroutines restart themselves by index and store each later step's handle in these
		// fields, so the stored handles always refer to the current step.
		fireCoroutine = ((MonoBehaviour)this).StartCoroutine(fireAni(componentInChildren, 0));
		fireScalingCoroutine = ((MonoBehaviour)this).StartCoroutine(fireScaleAni(isFirstSeat, 0));
	}

	/// <summary>
	/// Shows fireSprites[0..9] at 0.2 s each, about 2 s in all, so fireSprites needs at least 10
	/// entries.
	/// </summary>
	private IEnumerator fireAni(SpriteRenderer _spriteRenderer, byte idx = 0)
	{
		if (idx == 10)
		{
			yield break;
		}
		if ((Object)(object)_spriteRenderer != (Object)null)
		{
			Sprite sprite = fireSprites[idx];
			_spriteRenderer.sprite = sprite;
		}
		yield return (object)new WaitForSeconds(0.2f);
		byte b = (byte)(idx + 1);
		idx = b;
		fireCoroutine = ((MonoBehaviour)this).StartCoroutine(fireAni(_spriteRenderer, b));
	}

	/// <summary>
	/// Ticks every 0.05 s: tick 0 starts growth, tick 32 (about 1.6 s) starts shrinking, tick 45
	/// (about 2.25 s) ends the sequence.
	/// </summary>
	private IEnumerator fireScaleAni(bool isFirstSeat, byte idx = 0)
	{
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
			finally_(isFirstSeat);
			yield break;
		}
		yield return (object)new WaitForSeconds(0.05f);
		byte b = (byte)(idx + 1);
		idx = b;
		fireScalingCoroutine = ((MonoBehaviour)this).StartCoroutine(fireScaleAni(isFirstSeat, b));
	}
    
	/// <summary>
	/// Only the first seat notifies, so the combined animation is finished and cleared once, not
	/// once per seat.
	/// </summary>
	private void finally_(bool isFirstSeat)
	{
		if (isFirstSeat)
		{
			int channel = base.gameObject.GetComponentInParent<PlayerArea>().getId();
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
			((MonoBehaviour)this).StopCoroutine(fireCoroutine);
			fireCoroutine = null;
		}
		if (fireScalingCoroutine != null)
		{
			((MonoBehaviour)this).StopCoroutine(fireScalingCoroutine);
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
		if ((bool)(Object)instantiatedFire)
		{
			Object.Destroy((Object)(object)((Component)instantiatedFire).gameObject);
		}
		instantiatedFire = null;
	}
}
