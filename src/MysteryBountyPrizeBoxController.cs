/*
 * Sets up one prize box's entries and prize labels from prize data. Animated mode hides the labels
 * and fades them in after 1 s. Snapshot mode disables the Animator, uses the final sprite and
 * shows the labels at full opacity at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MysteryBountyPrizeBoxController : MonoBehaviour
{
    public Transform entries;
    public Transform prize;

    private bool isPrizeBoxAnimation;
    private float opacityGap = 2.0f;

    public Sprite prizeBoxFinalSprite;
    /// <summary>
    /// A missing field leaves that label with its existing text.
    /// </summary>
    public void initPrizeBox(JSONObject prizeData_, bool isSnapShot_)
    {
        if (prizeData_.HasField("entries"))
        {
            entries.GetComponent<TextMeshPro>().SetText(String.Format("{0}x", Format.ToString(prizeData_["entries"])));
        }

        if (prizeData_.HasField("displayBounty"))
        {
            prize.GetComponent<TextMeshPro>().SetText(Format.ToString(prizeData_["displayBounty"]));
        }

        // Animated mode hides both labels and starts the delayed fade; the Animator keeps running.
        if (!isSnapShot_)
        {
            entries.gameObject.SetActive(false);
            prize.gameObject.SetActive(false);

            StartCoroutine(DelayFadeOut());
        }
        else
        {
            entries.gameObject.SetActive(true);
            prize.gameObject.SetActive(true);

            // Disabling the Animator keeps it from overriding the final sprite set next.
            GetComponent<Animator>().enabled = false;
            GetComponent<SpriteRenderer>().sprite = prizeBoxFinalSprite;

            var color = entries.GetComponent<TextMeshPro>().color;
            Color setColor = new Color(color.r, color.g, color.b, 1.0f);
            entries.gameObject.SetActive(true);
            entries.GetComponent<TextMeshPro>().color = setColor;

            color = prize.GetComponent<TextMeshPro>().color;
            Color setColor2 = new Color(color.r, color.g, color.b, 1.0f);
            prize.gameObject.SetActive(true);
            prize.GetComponent<TextMeshPro>().color = setColor2;

        }
    }

    private IEnumerator DelayFadeOut()
    {
        yield return new WaitForSeconds(1f);
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        entries.gameObject.SetActive(true);
        prize.gameObject.SetActive(true);

        // Alpha rises from 0 by 2 × deltaTime per frame, which takes about 0.5 s; the loop ends
        // once alpha passes 1, without a final frame set exactly at 1.
        for (float i = 0; i <= 1; i += opacityGap * Time.deltaTime)
        {
            // entries
            var color = entries.GetComponent<TextMeshPro>().color;
            Color setColor = new Color(color.r, color.g, color.b, i);
            entries.GetComponent<TextMeshPro>().color = setColor;

            // prize
            color = prize.GetComponent<TextMeshPro>().color;
            Color setColor2 = new Color(color.r, color.g, color.b, i);
            prize.GetComponent<TextMeshPro>().color = setColor2;

            yield return null;
        }
    }
}
