/*
 * Sizes and colours a background sprite behind a TextMeshPro amount label for bets, side pots and
 * equity percentages. Amounts are formatted per channel, with real-money mode read from the
 * channel's gameModel, and the background width grows with the formatted string's length.
 */
using UnityEngine;
using TMPro;

public class ChipAmount : MonoBehaviour {
	private int channel = -1;
	public Transform chipAmountBg;
	public Transform chipAmountText;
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
	/// Width comes from the formatted length: for example, a 5-character string gives 0.7, and
	/// anything over 10 characters gives 1.4. Text updates only for positive amounts, so zero
	/// leaves the previous label.
	/// </summary>
	public void setChips(long model_betamount, string colorType = "Green"){
		string valueStr = Format.CentLongFlexFormatWithCent (model_betamount, Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real", getId());
		switch (valueStr.Length) {
		case 1:
		case 2:
		case 3:
			chipAmountBg.transform.localScale = new Vector2(0.5f, 0.55f); //プレイヤーのベット額：０〜９９９
			break;
		case 4:
		case 5:
			chipAmountBg.transform.localScale = new Vector2(0.7f, 0.55f); //プレイヤーのベット額：１，０００〜
			break;
		case 6:
			chipAmountBg.transform.localScale = new Vector2(0.8f, 0.55f); //プレイヤーのベット額：１００，０００〜
			break;
		case 7:
			chipAmountBg.transform.localScale = new Vector2(0.9f, 0.55f); //プレイヤーのベット額：１，０００，０００〜
			break;
		case 8:
		case 9:
		case 10:
			chipAmountBg.transform.localScale = new Vector2(1.1f, 0.55f); //プレイヤーのベット額：１０，０００，０００〜
			break;
		default:
			chipAmountBg.transform.localScale = new Vector2(1.4f, 0.55f); //プレイヤーのベット額：１０００億〜
			break;
		}
		if (model_betamount > 0) {
			chipAmountText.GetComponent<TextMeshPro>().SetText(valueStr);
		}

		// Colour types other than "Green" and "Yellow" leave the background colour unchanged.
		if (colorType == "Green") {
			chipAmountBg.GetComponent<SpriteRenderer>().color = new Color(0.1882f, 0.7098f, 0.3372f);
		} else if (colorType == "Yellow") {
			chipAmountBg.GetComponent<SpriteRenderer>().color = new Color(0.9843f, 0.6901f, 0.2313f);
		}
	}

	/// <summary>
	/// Uses a fixed square background; "Red" selects red, and any other value selects blue.
	/// </summary>
	public void setEquity(string percentage, string colorType){
			chipAmountBg.transform.localScale = new Vector2(0.7f, 0.7f);
			chipAmountText.GetComponent<TextMeshPro>().SetText(percentage + "%");

			if (colorType == "Red") {
				chipAmountBg.GetComponent<SpriteRenderer>().color = new Color(0.8784f, 0.1176f, 0.149f);
			} else {
				chipAmountBg.GetComponent<SpriteRenderer>().color = new Color(0.1529f, 0.4784f, 0.9647f);

			}
	}

	public void setSidePot(long pot_amount){
		// A zero pot hides the whole object; any other amount, including a negative one, makes it
		// visible.
		if(pot_amount == 0){
			gameObject.SetActive(false);
			return;
		}else{
			gameObject.SetActive(true);
		}
		string valueStr = Format.CentLongFlexFormatWithCent (pot_amount, Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real", getId());
		switch (valueStr.Length) {
		case 1:
		case 2:
		case 3:
			chipAmountBg.transform.localScale = new Vector2(0.5f, 0.55f); //プレイヤーのベット額：０〜９９９
			break;
		case 4:
		case 5:
			chipAmountBg.transform.localScale = new Vector2(0.7f, 0.55f); //プレイヤーのベット額：１，０００〜
			break;
		case 6:
			chipAmountBg.transform.localScale = new Vector2(0.8f, 0.55f); //プレイヤーのベット額：１００，０００〜
			break;
		case 7:
			chipAmountBg.transform.localScale = new Vector2(0.9f, 0.55f); //プレイヤーのベット額：１，０００，０００〜
			break;
		case 8:
		case 9:
		case 10:
			chipAmountBg.transform.localScale = new Vector2(1.1f, 0.55f); //プレイヤーのベット額：１０，０００，０００〜
			break;
		default:
			chipAmountBg.transform.localScale = new Vector2(1.4f, 0.55f); //プレイヤーのベット額：１０００億〜
			break;
		}
		// A negative amount is shown and resized but keeps its old text.
		if (pot_amount > 0) {
			chipAmountText.GetComponent<TextMeshPro>().SetText(valueStr);
		}
	}
	public void stopTimersAndAnimations()
	{
	}
}
