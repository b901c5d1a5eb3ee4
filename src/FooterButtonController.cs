/*
 * Drives one footer tab button. A click tells the FooterController found up the hierarchy to
 * highlight the tab named in menu, and the per-tab handlers also ask LobbyController to open the
 * matching view. FooterController then calls setActiveTab or setDeactiveTab back on every button.
 * These swap the on/off icons and recolor the label with the two colors that UpdateSkinColor reads
 * from the skin config.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FooterButtonController : MonoBehaviour {
	public Button btnFrame;
	public Text menuTxt;

	public RectTransform iconOff;
	public RectTransform iconOn;
	public RectTransform newMessage;

	/// <summary>
	/// Must equal one of the names FooterController.setActiveMenu compares against ("Home",
	/// "Profile", "Cashier", "Inbox", "Refer"), case included, or no tab lights up.
	/// </summary>
	public string menu = "";

	//text colors 
	public TextMeshProUGUI newMessageCntText;
	/// <summary>
	/// Set only by UpdateSkinColor, so tab switching before Start has run applies the default Color
	/// value.
	/// </summary>
	private Color activeMextTxtColor;
	private Color deactiveMextTxtColor;
	// Use this for initialization
	void Start () {
		this.UpdateSkinColor();
	}

	public void OnClickMenu()
	{
		this.GetComponentInParent<FooterController>().setActiveMenu(this.menu);
	}

	public void setActiveTab()
	{
		iconOff.gameObject.SetActive(false);
		iconOn.gameObject.SetActive(true);
		this.menuTxt.color = this.activeMextTxtColor;
	}

	public void setDeactiveTab()
	{
		iconOff.gameObject.SetActive(true);
		iconOn.gameObject.SetActive(false);
		this.menuTxt.color = this.deactiveMextTxtColor;
	}

	public void onClickHome()
	{
		this.GetComponentInParent<FooterController>().setActiveMenu(this.menu);
		this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Intro);

	}

	public void onClickProfile()
	{
		this.GetComponentInParent<FooterController>().setActiveMenu(this.menu);
		this.GetComponentInParent<LobbyController>().onClickProfile();
	}

	public void OnClickCashier()
	{
		this.GetComponentInParent<FooterController>().setActiveMenu(this.menu);
		this.GetComponentInParent<LobbyController>().OnClickCashier();
	}

	public void OnClickInbox()
	{
		this.GetComponentInParent<FooterController>().setActiveMenu(this.menu);
		this.GetComponentInParent<LobbyController>().OnClickMessageCenter();
	}

	public void OnClickRefer()
	{
		this.GetComponentInParent<FooterController>().setActiveMenu(this.menu);
		this.GetComponentInParent<LobbyController>().OnClickRefer();
	}

	public void setNewMsgIcon(int newMsgCnt_)
	{
		// A count of 0 or less hides the badge but leaves the last number in the text; a count of
		// 3 shows the badge with "3". The null checks let tabs without a badge call this too.
		if(newMsgCnt_>0)
		{
			if(newMessage!=null)
			{
				newMessage.gameObject.SetActive(true);
			}

			if(newMessageCntText!=null)
			{
				newMessageCntText.SetText( newMsgCnt_.ToString() ); 

			}
			
		}else
		{
			if (newMessage != null) {
				newMessage.gameObject.SetActive (false);
			}
		}
	}

	public void UpdateSkinColor()
	{
		if(Global.global.colorConfig==null)
		{
			return;
		}

		// Fallbacks used when the config has no "footer" section; a null config skips the method,
		// so both colors keep their previous values.
		string btnOffColorHex="#ffffff";
		string btnOnColorHex="#00cd4e";
		if(Global.global.colorConfig.HasField("footer"))
		{
			btnOffColorHex=Format.ToString(Global.global.colorConfig["footer"]["btnOff"]);
			btnOnColorHex=Format.ToString(Global.global.colorConfig["footer"]["btnOn"]);
		}

		this.activeMextTxtColor=Format.ParseColor32(btnOnColorHex);
		this.deactiveMextTxtColor=Format.ParseColor32(btnOffColorHex);
	}
}
