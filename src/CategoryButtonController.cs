/*
 * Drives one filter button in a game list. A click forwards the button's categoryType to the
 * filter setter of whichever list controller on gameView matches filterType. setEnableButton
 * switches between the checked and unchecked icons and the text colour. Colours come from the
 * gameList.categoryFilter section of Global.global.colorConfig when it has a gameList field,
 * otherwise from fixed hex defaults, and Start applies the background colours once.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryButtonController : MonoBehaviour
{
    /// <summary>
    /// Handed unchanged to the chosen filter setter; the receiving controller decides what the
    /// value means.
    /// </summary>
    public string categoryType;
    public CategoryButtonFilterType filterType;
    /// <summary>
    /// Must carry the controller that OnClickButton fetches for the current filterType, or the call
    /// has no component to act on.
    /// </summary>
    public RectTransform gameView;

    public RectTransform checkedIcon;
    public RectTransform unCheckedIcon;
    public Text nameTxt;

    // Use this for initialization
    private void Start()
    {
        this.UpdateSkinColor();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void OnClickButton()
    {
        // Each filterType picks one controller type and one setter; a filterType matching none of
        // these branches makes the click do nothing.
        if (this.filterType == CategoryButtonFilterType.CashStakes)
        {
            this.gameView.GetComponent<CashGamesController>().setFilterStakesType(this.categoryType);
        }
        else if (this.filterType == CategoryButtonFilterType.TournamentState)
        {
            this.gameView.GetComponent<TournamentGamesController>().setFilterStateType(this.categoryType);
        }
        else if (this.filterType == CategoryButtonFilterType.TournamentDisplay)
        {
            this.gameView.GetComponent<TournamentGamesController>().setFilterDisplayType(this.categoryType);
        }
        else if (this.filterType == CategoryButtonFilterType.TournamentStakes)
        {
            this.gameView.GetComponent<TournamentGamesController>().setFilterStakesType(this.categoryType);
        }
        else if (this.filterType == CategoryButtonFilterType.JackpotDisplay)
        {
            this.gameView.GetComponent<JackpotsController>().setMenuFilter(this.categoryType);
        }
    }

    public void setEnableButton(bool enable)
    {
        var txtColorOn = "#ffffff";
        var txtColorOff = "#000000";
        // Text colours stay white for on and black for off unless the config has a gameList field.
        if (Global.global.colorConfig.HasField("gameList"))
        {
            txtColorOn = Format.ToString(Global.global.colorConfig["gameList"]["categoryFilter"]["txtOn"]);
            txtColorOff = Format.ToString(Global.global.colorConfig["gameList"]["categoryFilter"]["txtOff"]);
        }

        // Exactly one of the two icons is active after this call, so the icon tints set in
        // UpdateSkinColor also show the on/off state.
        if (enable)
        {
            this.checkedIcon.gameObject.SetActive(true);
            this.unCheckedIcon.gameObject.SetActive(false);
            this.nameTxt.color = Format.ParseColor32(txtColorOn);

            this.nameTxt.color = Format.ParseColor32(txtColorOn);
        }
        else
        {
            this.checkedIcon.gameObject.SetActive(false);
            this.unCheckedIcon.gameObject.SetActive(true);
            this.nameTxt.color = Format.ParseColor32(txtColorOff);
        }
    }

    public void UpdateSkinColor()
    {
        // Without a loaded colour config the icons keep whatever colours they already have.
        if (Global.global.colorConfig == null)
        {
            return;
        }

        var bgColorOn = "#ff0000";
        var bgColorOff = "#ffffff";
        if (Global.global.colorConfig.HasField("gameList"))
        {
            bgColorOn = Format.ToString(Global.global.colorConfig["gameList"]["categoryFilter"]["bgOn"]);
            bgColorOff = Format.ToString(Global.global.colorConfig["gameList"]["categoryFilter"]["bgOff"]);
        }

        // Only the Image tints change here; setEnableButton decides which icon is visible.
        this.checkedIcon.GetComponent<Image>().color = Format.ParseColor32(bgColorOn);
        this.unCheckedIcon.GetComponent<Image>().color = Format.ParseColor32(bgColorOff);
    }
}
