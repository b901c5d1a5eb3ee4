/*
 * Shows one row in the disabled-games list: a toggle, its title and the game key it stands for.
 * The list fills the row through UpdateData, and toggle changes are reported up to the nearest
 * DisableGamesController parent. Disabling the row clears its key, its title and its toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class DisableGameItemController : MonoBehaviour
{
    public Toggle toggleBtn;

    public Image isOnImage;
    public Image isOffImage;

    public Text gameTitleLabel;

    public string game;

    private bool isUpdated;

    private void Start()
    {
        Init();
    }

    private void OnDisable()
    {
        game = "";
        gameTitleLabel.text = "";
        toggleBtn.isOn = false;
    }

    public void UpdateData(JSONObject data_)
    {
        // Only fields present in the payload are applied; missing ones keep their current values.
        if(data_.HasField("game"))
        {
            game = Format.ToString(data_["game"]);
        }

        if(data_.HasField("gameTitle"))
        {
            gameTitleLabel.text = Format.ToString(data_["gameTitle"]);
        }

        if(data_.HasField("isOn"))
        {
            toggleBtn.isOn = Format.ToBool(data_["isOn"]);
        }
    }

    public void OnValueChaned()
    {
        // With no DisableGamesController above this row, the change is ignored.
        if(GetComponentInParent<DisableGamesController>() != null)
        {
            GetComponentInParent<DisableGamesController>().UpdateDisableGames(game, toggleBtn.isOn);
        }
    }

    private void Init()
    {
        UpdateSkinColor();
    }

    public void UpdateSkinColor()
    {

        if (isUpdated)
        {
            return;
        }
        isUpdated = true;

        if (Global.global.colorConfig != null)
        {

            string check = "#ffffff";

            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("gamePlay"))
            {
                check = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["check"]);
            }

            // The on and off images both take the same check colour.
            isOnImage.GetComponent<Image>().color = Format.ParseColor32(check);
            isOffImage.GetComponent<Image>().color = Format.ParseColor32(check);

        }
    }
}
