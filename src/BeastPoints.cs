/*
 * Shows a points figure on a TextMeshPro label, tied to the channel of the enclosing gameModel
 * unless onChannel sets one first.
 */
using UnityEngine;
using TMPro;

public class BeastPoints : MonoBehaviour {
	private int channel = -1;
	public Transform pointAmountBg;
	public Transform pointAmountText;
	public int getId()
	{
		if (channel < 0) {
			return GetComponentInParent<gameModel>().channel;
		}
		return channel;
	}
	public void onChannel(int _channel)
	{
		channel = _channel;
	}
	void Start(){
		if (channel < 0) {
			channel = GetComponentInParent<gameModel>().channel;
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Positive values get a leading "+" and a trailing " Pts"; zero and negative values show only
	/// the formatted number.
	/// </summary>
	public void setPoints(int points){
		string points_string = Format.CentLongFlexFormatWithCent((long)points, false, -1);
		if (points > 0) {
			points_string = "+" + points_string + " Pts";
		}
		pointAmountText.GetComponent<TextMeshPro>().SetText(points_string);
	}
	public void stopTimersAndAnimations(){}
}
