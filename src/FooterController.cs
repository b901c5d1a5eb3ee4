/*
 * Keeps the five footer tabs (home, profile, cashier, inbox, refer) in sync. setActiveMenu turns
 * every tab's FooterButtonController off and then turns on the one whose name matches, so after
 * the call at most one tab is highlighted. On Start it fills the tab labels from the "gnb"
 * language section and colors the icons and its own background from the "footer" skin settings.
 * Each Button field must carry a FooterButtonController and each icon field an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterController : MonoBehaviour {
	public Button home;
	public RectTransform homeIconOn;
	public RectTransform homeIconOff;

	public Button profile;
	public RectTransform profileIconOn;
	public RectTransform profileIconOff;

	public Button cashier;
	public RectTransform cashierIconOn;
	public RectTransform cashierIconOff;

	public Button inbox;
	public RectTransform inboxIconOn;
	public RectTransform inboxIconOff;

	public Button refer;
	public RectTransform referIconOn;
	public RectTransform referIconOff;

	// Use this for initialization
	void Start () {
		this.SetLocalizableString();
		this.UpdateSkinColor();
	}

    private void Update()
    {
        
    }
    
    /// <summary>
    /// Called by the tab buttons and by HeaderController's back button. Because every tab is
    /// deactivated first, an unknown or differently cased name such as "home" leaves every tab off
    /// rather than keeping the old highlight. Example: "Cashier" turns four tabs off and the
    /// cashier tab on.
    /// </summary>
    public void setActiveMenu(string menuName)
	{
		home.GetComponent<FooterButtonController>().setDeactiveTab();
		profile.GetComponent<FooterButtonController>().setDeactiveTab();
		cashier.GetComponent<FooterButtonController>().setDeactiveTab();
		inbox.GetComponent<FooterButtonController>().setDeactiveTab();
		refer.GetComponent<FooterButtonController>().setDeactiveTab();

		if (menuName == "Home")
		{
			home.GetComponent<FooterButtonController>().setActiveTab();
		}
		else if (menuName == "Profile")
		{
			profile.GetComponent<FooterButtonController>().setActiveTab();
		}
		else if (menuName == "Cashier")
		{
			cashier.GetComponent<FooterButtonController>().setActiveTab();
		}
		else if (menuName == "Inbox")
		{
			inbox.GetComponent<FooterButtonController>().setActiveTab();
		}
		else if (menuName == "Refer")
		{
			refer.GetComponent<FooterButtonController>().setActiveTab();
		}
	}

	public void UpdateSkinColor()
	{
		if(Global.global.colorConfig==null)
		{
			return;
		}

		// Fallback colors for when the config lacks a "footer" section; FooterButtonController has
		// its own fallbacks for the label colors it applies on tab switches.
		string footerOnColorHex="#ff0000";
		string footerOffColorHex="#757575";
		string footerBgColorHex="#000000";

		if(Global.global.colorConfig.HasField("footer"))
		{
			footerOnColorHex=Format.ToString(Global.global.colorConfig["footer"]["btnOn"]);
			footerOffColorHex=Format.ToString(Global.global.colorConfig["footer"]["btnOff"]);
			footerBgColorHex=Format.ToString(Global.global.colorConfig["footer"]["bg"]);
		}

		// Only the home label is recolored here; FooterButtonController.setActiveTab and
		// setDeactiveTab recolor each label as tabs switch.
		home.GetComponentInChildren<UnityEngine.UI.Text> ().color=Format.ParseColor32 (footerOnColorHex);
		homeIconOn.GetComponent<Image> ().color=Format.ParseColor32 (footerOnColorHex);
		homeIconOff.GetComponent<Image> ().color=Format.ParseColor32 (footerOffColorHex);

		profileIconOn.GetComponent<Image> ().color=Format.ParseColor32 (footerOnColorHex);
		profileIconOff.GetComponent<Image> ().color=Format.ParseColor32 (footerOffColorHex);

		cashierIconOn.GetComponent<Image> ().color=Format.ParseColor32 (footerOnColorHex);
		cashierIconOff.GetComponent<Image> ().color=Format.ParseColor32 (footerOffColorHex);

		inboxIconOn.GetComponent<Image> ().color=Format.ParseColor32 (footerOnColorHex);
		inboxIconOff.GetComponent<Image> ().color=Format.ParseColor32 (footerOffColorHex);

		referIconOn.GetComponent<Image> ().color=Format.ParseColor32 (footerOnColorHex);
		referIconOff.GetComponent<Image> ().color=Format.ParseColor32 (footerOffColorHex);

		// The footer background is the Image on this same object.
		this.GetComponent<Image> ().color=Format.ParseColor32 (footerBgColorHex);

	}

	public void SetLocalizableString()
	{
		// Labels keep their scene text when the language table is not loaded; the cashier label is
		// the only one upper-cased.
		if(Global.global.langDesktopWebsiteView2 != null)
		{
			home.GetComponent<Button> ().gameObject.GetComponentInChildren<Text> ().text = Format.ToString (Global.global.langDesktopWebsiteView2 ["gnb"] ["home"]);
			profile.GetComponent<Button> ().gameObject.GetComponentInChildren<Text> ().text = Format.ToString (Global.global.langDesktopWebsiteView2 ["gnb"] ["profile"]);
			cashier.GetComponent<Button> ().gameObject.GetComponentInChildren<Text> ().text = Format.ToString (Global.global.langDesktopWebsiteView2 ["gnb"] ["cashier"]).ToUpper();
			inbox.GetComponent<Button> ().gameObject.GetComponentInChildren<Text> ().text = Format.ToString (Global.global.langDesktopWebsiteView2 ["gnb"] ["inbox"]);
			refer.GetComponent<Button> ().gameObject.GetComponentInChildren<Text> ().text = Format.ToString (Global.global.langDesktopWebsiteView2 ["gnb"] ["refer"]);
		}
	}
}
