/*
 * Builds and runs the disabled-games screen, where the player switches individual game types off
 * and applies the result to the stored preference. On each enable it reads
 * preference["disableGames"] into an untouched original and an editable working copy. It creates
 * one row per game the first time and only refreshes those rows afterwards. Rows report toggles
 * back through UpdateDisableGames, which edits the working copy and turns Apply on only while the
 * copy differs from the original. Apply sends the whole preference and, on success, makes the sent
 * data the new original and notifies the lobby, while Cancel rereads the preference and drops
 * edits.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ElRaccoone.Promises;
using BestHTTP.JSON;

using System;

using System.Collections.Generic;

using System.Linq;

public class DisableGamesController : MonoBehaviour
{
    public RectTransform header;
    public TextMeshProUGUI title;
    public Button backBtn;

    public Image subTitleImage;
    public TextMeshProUGUI subTitle;

    public RectTransform scrollRect;
    public RectTransform contents;

    public RectTransform disableGameItemRow;
    public RectTransform gameListBox;

    public TextMeshProUGUI disableGamingInfo1;
    public TextMeshProUGUI disableGamingInfo2;

    public Button applyBtn;
    public Button cancelBtn;

    private bool isUpdated = false;

    /// <summary>
    /// Rows are keyed by order letter (A to M) rather than by game key, so both the first build and
    /// later refreshes find rows through GetOrderKeyForDisableGame.
    /// </summary>
    private Dictionary<string, RectTransform> disableGamesList;
    private List<string> sortedGameList;
    /// <summary>
    /// Maps each game key to an English display name; a key missing here gives its row an empty
    /// title.
    /// </summary>
    private JSONObject displayDisableGamesOptions;

    /// <summary>
    /// Working copy edited by the rows; originalDisableGamesData holds the last loaded or applied
    /// value and is compared against it to decide Apply's state.
    /// </summary>
    private JSONObject disableGamesData;
    private JSONObject originalDisableGamesData;

    private Color32 applyOnBtnColor;
    private Color32 applyOnBtnTextColor;
    private Color32 applyOffBtnColor;
    private Color32 applyOffBtnTextColor;

    public RectTransform lobbyCanvas;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    public void UpdateDisableGames(string game, bool isOn)
    {
        // Only the working copy changes; the original stays as read because initPreference made
        // the working copy a separate copy. Example: switching blitz on and back off makes the
        // copy match the original again, so Apply turns off.
        disableGamesData.SetField(game, isOn);

        if (Common.CompareJSONObject(disableGamesData, originalDisableGamesData))
        {
            setApplyBtn(false);
        }
        else
        {
            setApplyBtn(true);
        }
    }

    public void OnClickCancelButton()
    {
        initPreference();
    }

    /// <summary>
    /// The whole preference object is sent, with a copy of the working copy placed in it first. On
    /// failure the saved value is put back, so the working copy stays as it was and Apply keeps its state.
    /// </summary>
    public void OnClickApplyButton()
    {
        CommonUiLoading.loading.spinOn();
        Global.global.preference["disableGames"] = disableGamesData.Copy();

        RestConfiguration.restConfiguration.setPreference(Global.global.preference).Then(() =>
        {
            setApplyBtn(false);
            // After success the original points at the object now in the preference, and a fresh
            // copy becomes the working copy, so later toggles leave the preference alone until the
            // next Apply.
            originalDisableGamesData = Global.global.preference["disableGames"];
            disableGamesData = originalDisableGamesData.Copy();

            // Lets the lobby pick up the new disabled-games set.
            lobbyCanvas.GetComponent<LobbyController>().setDisableGames();
        }).Catch(rej =>
        {
            Global.global.preference["disableGames"] = originalDisableGamesData;
        }).Finally(() =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }

    private void OnEnable()
    {
        // The name map and the row dictionary are created once and kept across later disables and
        // enables of this screen.
        if(displayDisableGamesOptions == null)
        {
            displayDisableGamesOptions = new JSONObject(JSONObject.Type.OBJECT);
            displayDisableGamesOptions.AddField("blitz", "Blitz");
            displayDisableGamesOptions.AddField("casino", "Casino");
            displayDisableGamesOptions.AddField("doubeOrNothing", "Double or Nothing");
            displayDisableGamesOptions.AddField("holdemCashGames", "Holdem Cash Game");
            displayDisableGamesOptions.AddField("jackpots", "Jackpot");
            displayDisableGamesOptions.AddField("noRathole", "No Rathole");
            displayDisableGamesOptions.AddField("omahaAndStud", "Omaha & PLO-5 & Stud");
            displayDisableGamesOptions.AddField("slot", "Slot");
            displayDisableGamesOptions.AddField("blackjack", "Black Jack");
            displayDisableGamesOptions.AddField("spinToGetIn", "Spin To Get In");
            displayDisableGamesOptions.AddField("spinToStake", "Spin To Stake");
            displayDisableGamesOptions.AddField("sports", "Sports");
            displayDisableGamesOptions.AddField("tournaments", "Tournament");
        }

        if(disableGamesList == null)
        {
            disableGamesList = new Dictionary<string, RectTransform>();
        }

        // Runs on every enable, so reopening the screen discards unsaved toggles.
        initPreference();
    }

    private void Init()
    {
        UpdateSkinColor();
        SetLocalizableString();
    }

    /// <summary>
    /// Guarded by isUpdated, so only the first call applies colours; applyOnBtn comes from the
    /// common buttonBg key, not from the gamePlay section.
    /// </summary>
    private void UpdateSkinColor()
    {

        if (isUpdated)
        {
            return;
        }

        isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            string commonMainBg = "#102544",
                backBtn_ = "#ffffff",
                applyOnBtn = "#ff0000",
                applyOnBtnText = "#ffffff",
                applyOffBtn = "#a3a3a3",
                applyOffBtnText = "#666666",
                cancelBtn_ = "#525252",
                check = "#ffffff";

            if (Global.global.colorConfig.HasField("common"))
            {
                commonMainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
                applyOnBtn = Format.ToString(Global.global.colorConfig["common"]["buttonBg"]);
            }

            if (Global.global.colorConfig.HasField("settings"))
            {
                backBtn_ = Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);
            }

            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("gamePlay"))
            {
                applyOnBtnText = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOnBtnText"]);
                applyOffBtn = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOffBtn"]);
                applyOffBtnText = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOffBtnText"]);
                cancelBtn_ = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["cancelBtn"]);
                check = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["check"]);
            }

            applyOnBtnColor = Format.ParseColor32(applyOnBtn);
            applyOnBtnTextColor = Format.ParseColor32(applyOnBtnText);
            applyOffBtnColor = Format.ParseColor32(applyOffBtn);
            applyOffBtnTextColor = Format.ParseColor32(applyOffBtnText);

            header.GetComponentInParent<Image>().color = Format.ParseColor32(commonMainBg);
            subTitleImage.color = Format.ParseColor32(commonMainBg);
            GetComponent<Image>().color = Format.ParseColor32(commonMainBg);
            backBtn.GetComponent<Image>().color = Format.ParseColor32(backBtn_);
            // Apply starts in its off look; setApplyBtn later switches between the cached colours.
            applyBtn.GetComponent<Image>().color = Format.ParseColor32(applyOffBtn);
            applyBtn.GetComponentInChildren<TextMeshProUGUI>().color = Format.ParseColor32(applyOffBtnText);
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(cancelBtn_);

        }

    }

    private void SetLocalizableString()
    {
        if (Global.global.langDesktopWebsiteView1 != null)
        {
            title.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["disable-games"]));
            subTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["disable-games-for-mobile"]));
            disableGamingInfo1.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["disable-gaming-info__1"]));
            disableGamingInfo2.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["disable-gaming-info__2"]));
        }

        if (Global.global.langDesktopWebsiteView2 != null)
        {
            applyBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["btns"]["apply"]));
            cancelBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Cancel"]));
        }
    }

    private void initPreference()
    {
        // Both copies are refreshed on each call, so Cancel and re-enable throw away any edits
        // made since the last successful Apply.
        originalDisableGamesData = Global.global.preference["disableGames"];
        disableGamesData = originalDisableGamesData.Copy();

        // An empty row dictionary means the rows were never built; otherwise the existing rows are
        // only refreshed.
        if (disableGamesList.Keys.Count == 0)
        {
            Dictionary<string, string> noOrderSortedGameList = new Dictionary<string, string>();

            if (Global.global.preference.HasField("disableGames"))
            {
                foreach(string key in Global.global.preference["disableGames"].keys)
                {
                    // Inverts the mapping to order letter → game key, so sorting the letters
                    // orders the rows. Add throws if two game keys give the same letter, so every
                    // game key here must map to a letter of its own.
                    noOrderSortedGameList.Add(GetOrderKeyForDisableGame(key), key);
                }

                List<string> disableGameInfo = new Dictionary<string, string>(noOrderSortedGameList).Keys.ToList();
                // Example: keys slot, blitz and sports give H, A and L; these sort to A, H, L, so
                // the rows are created as blitz, slot, sports.
                disableGameInfo.Sort();

                foreach (string key in disableGameInfo)
                {

                    RectTransform disableGameItems = Instantiate(disableGameItemRow);
                    // Appending rows to gameListBox in sorted order sets their on-screen order;
                    // the scale is then copied from the box so each new row matches its parent.
                    disableGameItems.SetParent(gameListBox.transform);
                    disableGameItems.localScale = new Vector2(gameListBox.localScale.x, gameListBox.localScale.y);

                    JSONObject gameItemData = new JSONObject(JSONObject.Type.OBJECT);
                    gameItemData.AddField("gameTitle", displayDisableGamesOptions.HasField(noOrderSortedGameList[key]) ? Format.ToString(displayDisableGamesOptions[noOrderSortedGameList[key]]) : "");
                    gameItemData.AddField("game", noOrderSortedGameList[key]);
                    gameItemData.AddField("isOn", Format.ToBool(Global.global.preference["disableGames"][noOrderSortedGameList[key]]));
                    disableGameItems.GetComponent<DisableGameItemController>().UpdateData(gameItemData);

                    // Converting the game key back gives the same letter as key, so each row is
                    // stored under its order letter.
                    disableGamesList.Add(GetOrderKeyForDisableGame(noOrderSortedGameList[key]), disableGameItems);

                }
            }
        }
        else if (Global.global.preference.HasField("disableGames"))
        {
            // Rows are looked up by letter, and the dictionary indexer throws for a letter with no
            // row, so the preference must hold the same games it held when the rows were built.
            foreach(string key in Global.global.preference["disableGames"].keys)
            {
                JSONObject gameItemData = new JSONObject(JSONObject.Type.OBJECT);
                gameItemData.AddField("gameTitle", displayDisableGamesOptions.HasField(key) ? Format.ToString(displayDisableGamesOptions[key]) : "");
                gameItemData.AddField("game", key);
                gameItemData.AddField("isOn", Format.ToBool(Global.global.preference["disableGames"][key]));
                disableGamesList[GetOrderKeyForDisableGame(key)].GetComponent<DisableGameItemController>().UpdateData(gameItemData);
            }
        }

        setScrollUp();
    }

    /// <summary>
    /// Fixed order letters for the known game keys; any other key gives the empty string.
    /// </summary>
    private string GetOrderKeyForDisableGame(string game)
    {
        switch (game)
        {
            case "blitz": return "A";
            case "casino": return "B";
            case "doubeOrNothing": return "C";
            case "holdemCashGames": return "D";
            case "jackpots": return "E";
            case "noRathole": return "F";
            case "omahaAndStud": return "G";
            case "slot": return "H";
            case "blackjack": return "I";
            case "spinToGetIn": return "J";
            case "spinToStake": return "K";
            case "sports": return "L";
            case "tournaments": return "M";
            default: return "";
        }
    }

    private void setApplyBtn(bool isAvailable)
    {
        applyBtn.GetComponent<Image>().color = isAvailable ? applyOnBtnColor : applyOffBtnColor;
        applyBtn.GetComponentInChildren<TextMeshProUGUI>().color = isAvailable ? applyOnBtnTextColor : applyOffBtnTextColor;
        // Disabling the Button component stops clicks while nothing has changed.
        applyBtn.enabled = isAvailable;
    }

    private void setScrollUp()
    {
        // A normalized position of 1 is the top of a vertical scroll rect, and zeroing offsetMax.y
        // also pins the content's top edge, so the list opens at its first row.
        scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        contents.GetComponent<RectTransform>().offsetMax = new Vector2(contents.GetComponent<RectTransform>().offsetMax.x, 0);
    }
}
