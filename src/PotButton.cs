/*
 * Turns a UI button into a pot-size control. An enabled click passes btnType to the
 * sliderController on sliderLayer, then shows a darker pressed color for half a second before
 * restoring orange. Disabling greys the button and makes clicks do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PotButton : MonoBehaviour
{
	public string btnType;

	public Button btnFrame;

	public RectTransform sliderLayer;

	public Text btnText;

	private const string DEFAULT_COLOR = "#FF7A00";

	private const string PRESSED_COLOR = "#B15500";

	public bool isEnabled = true;

	private void Start()
	{
		btnFrame.onClick.AddListener(onClickBtn);
	}

	private void onClickBtn()
	{
		// The gray disabled state blocks the slider update and the color flash alike.
		if (!isEnabled)
		{
			return;
		}
		sliderLayer.GetComponent<sliderController>().SetPotAmount(btnType);
		sliderLayer.GetComponent<sliderController>().PotBtnClicked(btnType);
		GetComponent<Image>().color = Format.ParseColor("#B15500");
		StartCoroutine(setPressedUI());
	}

	public IEnumerator setPressedUI()
	{
		yield return new WaitForSeconds(0.5f);
		SetDefaultColor();
	}

	public void SetDefaultColor()
	{
		GetComponent<Image>().color = Format.ParseColor("#FF7A00");
	}

	public void SetRevertColor()
	{
		// Reapplies the color matching the current enabled flag, undoing any other color.
		setEnabled(isEnabled);
	}

	public bool getEnabled()
	{
		return isEnabled;
	}

	/// <summary>
	/// The parameter shadows the field, so the field is set through this.
	/// </summary>
	public void setEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
		if (isEnabled)
		{
			SetDefaultColor();
		}
		else
		{
			GetComponent<Image>().color = Color.gray;
		}
	}
}
