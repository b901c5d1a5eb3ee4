/*
 * Manages the ban settings screen for the three game types Casino, Poker and Sports. When enabled
 * for accounts where Global.global.isNextPahseAccount() is true, it fetches the play restriction
 * from the server and merges its games entries into playRestrictionData. Each entry becomes
 * permanent or temporary ban state inside banGames, and each type's slice of banGames goes to that
 * row's BanGamesItemController. Rows open the confirm popup through OpenConfirmPopup; a confirmed
 * action comes back to onClickRGConfirmPopup, which sends the new games restriction with the
 * current debits and stakes and binds the server's reply the same way. Init, run from Start,
 * builds the banGames skeleton that the binding writes into.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElRaccoone.Promises;
using System;
using System.Globalization;

public class BanGamesController : MonoBehaviour
{
    /// <summary>
    /// Restriction kinds, also used as keys inside each game type's banGames entry and as
    /// restrictionType values in popup data.
    /// </summary>
    public const string RESTRICT_TEMPORARY = "temporary";
    public const string RESTRICT_PERMANENT = "permanent";

    /// <summary>
    /// Game type keys shared by banGamesItems, banGames and the server's games object.
    /// </summary>
    public const string BANTYPE_CASINO = "Casino";
    public const string BANTYPE_POKER = "Poker";
    public const string BANTYPE_SPORTS = "Sports";

    public RectTransform header;
    public TextMeshProUGUI title;
    public Button backBtn;
    public Button cancelBtn;
    public RectTransform confirmPopupPanel;

    /// <summary>
    /// Last known server restriction. Its games object gathers entries from every reply, and its
    /// debits and stakes are sent back unchanged on each update.
    /// </summary>
    private JSONObject playRestrictionData;

    /// <summary>
    /// Per game type, a temporary and a permanent object holding banDays, duration and isBanned.
    /// Rows receive these inner objects through UpdateData and write into them, so a row and this
    /// controller work on the same data.
    /// </summary>
    private JSONObject banGames;
    /// <summary>
    /// Snapshot of banGames taken after each successful binding.
    /// </summary>
    private JSONObject originalBanGames;
    /// <summary>
    /// Must hold a row for each of the three game type keys; the lookups here have no fallback.
    /// </summary>
    public StringRectTransformDictionary banGamesItems;
    private bool isUpdated;

    private void Start()
    {
        Init();
    }
    private void OnEnable()
    {
        // Other accounts get no fetch, so the rows keep whatever state they already show.
        if(!Global.global.isNextPahseAccount())
        {
            return;
        }

        InitPlayRestriction();
    }

    public void OpenConfirmPopup(JSONObject confirmPopup_ = null)
    {
        // Each call installs fresh callbacks in the popup: a confirmed action is sent to the
        // server, a null payload is ignored, and closing does nothing extra.
        confirmPopupPanel.GetComponent<BanGamesConfirmPopupController>().OpenConfirmPopup(confirmPopup_, (actionPayload) => 
        {
            if(actionPayload!=null)
            {
                onClickRGConfirmPopup(actionPayload);
            }
        }, 
        (closePayload) => { });
    }

    public void SetLocalizableString()
    {
        // Rows are relabelled first; the title and cancel text follow only when their language
        // tables are loaded.
        banGamesItems[BANTYPE_CASINO].GetComponent<BanGamesItemController>().SetLocalizableString();
        banGamesItems[BANTYPE_POKER].GetComponent<BanGamesItemController>().SetLocalizableString();
        banGamesItems[BANTYPE_SPORTS].GetComponent<BanGamesItemController>().SetLocalizableString();
        if (Global.global.langDesktopWebsiteView1 != null)
        {
            title.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["ban-games"]));
        }

        if (Global.global.langDesktopWebsiteView2 != null)
        {
            cancelBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Cancel"]));
        }
    }

    public void UpdateSkinColor()
    {
        if (this.isUpdated)
        {
            return;
        }
        this.isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            // Header and panel backgrounds share one colour. Each value falls back to its default
            // when its config branch is missing.
            string headerBgColor = "#102544";
            string backBtnColor = "#ffffff";
            string btnColor = "#525252";
            if (Global.global.colorConfig.HasField("common"))
            {
                headerBgColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }
            if (Global.global.colorConfig.HasField("settings"))
            {
                backBtnColor = Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);
            }
            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("banGames"))
            {
                btnColor = Format.ToString(Global.global.colorConfig["settings"]["banGames"]["cancelBtn"]);
            }

            header.GetComponentInParent<Image>().color = Format.ParseColor32(headerBgColor);
            this.GetComponent<Image>().color = Format.ParseColor32(headerBgColor);

            backBtn.GetComponent<Image>().color = Format.ParseColor32(backBtnColor);
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(btnColor);
        }
    }

    public void onClickRGConfirmPopup(JSONObject banGamePayload)
    {
        // Example: a popup payload {"Poker":{"duration":"P3D"}} is sent as
        // {"games":{"Poker":{"duration":"P3D"}}} plus debits and stakes copied from the last
        // server data when present. playRestrictionData must exist, which Init and
        // InitPlayRestriction ensure.
        JSONObject rgBanGamePayload = new JSONObject(JSONObject.Type.OBJECT);
        rgBanGamePayload.AddField("games", banGamePayload);
        if (playRestrictionData.HasField("debits") && playRestrictionData["debits"] != null)
        {
            rgBanGamePayload.AddField("debits", playRestrictionData["debits"]);
        }
        if (playRestrictionData.HasField("stakes") && playRestrictionData["stakes"] != null)
        {
            rgBanGamePayload.AddField("stakes", playRestrictionData["stakes"]);
        }
        // The spinner is turned off on both success and failure; a failed update leaves the rows
        // as they are.
        CommonUiLoading.loading.spinOn();
        RestConfiguration.restConfiguration.putPlayRestriction(rgBanGamePayload).Then(restrictionPayload =>
        {
            CommonUiLoading.loading.spinOff();
            PayloadBinding(restrictionPayload);
        }).Catch(rej =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }

    public void OnClickCancelBtn()
    {
        // Re-sends the current banGames to the rows. A row whose temporary entry has banDays from
        // the row's OK click but no server duration is shown as not banned again, which clears the
        // typed days.
        banGamesItems[BANTYPE_CASINO].GetComponent<BanGamesItemController>().UpdateData(this.banGames[BANTYPE_CASINO]);
        banGamesItems[BANTYPE_POKER].GetComponent<BanGamesItemController>().UpdateData(this.banGames[BANTYPE_POKER]);
        banGamesItems[BANTYPE_SPORTS].GetComponent<BanGamesItemController>().UpdateData(this.banGames[BANTYPE_SPORTS]);
    }

    private void InitPlayRestriction()
    {
        // OnEnable runs before Start on the first activation, so this may run before Init and has
        // to create playRestrictionData itself.
        if (playRestrictionData == null)
        {
            playRestrictionData = new JSONObject();
            var games = new JSONObject(JSONObject.Type.OBJECT);
            playRestrictionData.AddField("games", games);
        }

        CommonUiLoading.loading.spinOn();
        // The reply is bound only on success; on failure only the spinner is cleared.
        RestConfiguration.restConfiguration.getPlayRestriction().Then(restrictionPayload =>
        {
            CommonUiLoading.loading.spinOff();
            PayloadBinding(restrictionPayload);
        }).Catch(e =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }


    private void Init()
    {
        this.UpdateSkinColor();
        this.SetLocalizableString();

        // Skipped when InitPlayRestriction, called from the earlier OnEnable, already created it.
        if (playRestrictionData == null)
        {
            playRestrictionData = new JSONObject();
            var games = new JSONObject(JSONObject.Type.OBJECT);
            playRestrictionData.AddField("games", games);
        }

        // Each row learns its game type so its labels and popup data use the right key.
        banGamesItems[BANTYPE_CASINO].GetComponent<BanGamesItemController>().SetType(BANTYPE_CASINO);
        banGamesItems[BANTYPE_POKER].GetComponent<BanGamesItemController>().SetType(BANTYPE_POKER);
        banGamesItems[BANTYPE_SPORTS].GetComponent<BanGamesItemController>().SetType(BANTYPE_SPORTS);

        // Every game type gets empty temporary and permanent objects, which _ban, _unBan and the
        // rows expect to exist.
        banGames = new JSONObject(JSONObject.Type.OBJECT);
        originalBanGames = new JSONObject(JSONObject.Type.OBJECT);
        banGames.AddField(BANTYPE_CASINO, new JSONObject(JSONObject.Type.OBJECT));
        banGames.AddField(BANTYPE_POKER, new JSONObject(JSONObject.Type.OBJECT));
        banGames.AddField(BANTYPE_SPORTS, new JSONObject(JSONObject.Type.OBJECT));

        banGames[BANTYPE_CASINO].AddField(RESTRICT_TEMPORARY, new JSONObject(JSONObject.Type.OBJECT));
        banGames[BANTYPE_POKER].AddField(RESTRICT_TEMPORARY, new JSONObject(JSONObject.Type.OBJECT));
        banGames[BANTYPE_SPORTS].AddField(RESTRICT_TEMPORARY, new JSONObject(JSONObject.Type.OBJECT));

        banGames[BANTYPE_CASINO].AddField(RESTRICT_PERMANENT, new JSONObject(JSONObject.Type.OBJECT));
        banGames[BANTYPE_POKER].AddField(RESTRICT_PERMANENT, new JSONObject(JSONObject.Type.OBJECT));
        banGames[BANTYPE_SPORTS].AddField(RESTRICT_PERMANENT, new JSONObject(JSONObject.Type.OBJECT));
    }

    private JSONObject _migratePlayRestriction(JSONObject restrictionPayload)
    {
        // Copies each game entry from the reply into the stored games object, then evaluates every
        // stored entry, not only those in this reply.
        if (restrictionPayload.HasField("games") && restrictionPayload["games"] != null)
        {
            foreach (string key in restrictionPayload["games"].keys)
            {
                this.playRestrictionData["games"].AddField(key, restrictionPayload["games"][key]);
            }
        }

        if (playRestrictionData.HasField("games") && playRestrictionData["games"] != null)
        {
            foreach (string g in playRestrictionData["games"].keys)
            {
                JSONObject gameBans = playRestrictionData["games"][g];
                // Entries without a duration are skipped and keep their current banGames state.
                if (gameBans.HasField("duration"))
                {
                    //check permanent
                    if (Format.ToString(gameBans["duration"]) == "Inf")
                    {
                        // A duration of Inf marks the type as permanently banned.
                        this._ban(g, RESTRICT_PERMANENT, -1, -1);
                    }
                    else
                    {
                        // Any other duration is treated as a period string that
                        // DateFormat.getPTValue splits into D, H and M parts.
                        JSONObject durationDict = DateFormat.getPTValue(Format.ToString(gameBans["duration"]));

                        //check duration ban
                        if (gameBans.HasField("dateTime"))
                        {
                            // Total ban length in milliseconds. Example: D=7, H=0, M=0 gives
                            // 7*24*60 = 10080 minutes, times 60000 = 604800000 ms.
                            long duration = (Format.ToLong(durationDict["D"]) * 24 * 60 + Format.ToLong(durationDict["H"]) * 60 + Format.ToLong(durationDict["M"])) * 60 * 1000;
                            DateTime tempBanStartDate = DateTime.Parse(Format.ToString(gameBans["dateTime"]));
                            // The start time is formatted as a UTC-style string and parsed back
                            // with AssumeUniversal; if that parse fails, TryParseExact sets
                            // tempBanStartDate to its default value.
                            DateTime.TryParseExact(tempBanStartDate.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture), "yyyy-MM-dd\\THH:mm:ss\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out tempBanStartDate);
                            // Remaining time is the ban's end, start plus length, minus the local
                            // current time.
                            TimeSpan tempBanDurationTs = tempBanStartDate.AddMilliseconds(duration) - System.DateTime.Now;

                            //check banned timeout
                            if (tempBanDurationTs.TotalMilliseconds < 0)
                            {

                                // An expired temporary ban is cleared so the row shows as not
                                // banned.
                                this._unBan(g, RESTRICT_TEMPORARY);
                            }
                            else
                            {
                                long ts = (long)tempBanDurationTs.TotalMilliseconds;
                                // Both values are whole days rounded up. Example: 2.5 days
                                // remaining of a 7-day ban gives duration 3 and banDays 7.
                                this.banGames[g][RESTRICT_TEMPORARY].AddField("duration", Mathf.Ceil(((float)ts / 1000) / 60 / 60 / 24));
                                this.banGames[g][RESTRICT_TEMPORARY].AddField("banDays", Mathf.Ceil(((float)duration / 1000) / 60 / 60 / 24));
                                this._ban(g, RESTRICT_TEMPORARY, Format.ToInt(this.banGames[g][RESTRICT_TEMPORARY]["banDays"]), Format.ToInt(this.banGames[g][RESTRICT_TEMPORARY]["duration"]));
                            }
                        }
                    }
                }
            }
        }
        return this.playRestrictionData;
    }

    /// <summary>
    /// restrictionType here holds the game type key and banGameType the restriction kind. A
    /// temporary ban stores banDays and duration so the row can show both; a permanent ban only
    /// sets isBanned.
    /// </summary>
    private void _ban(string restrictionType, string banGameType, int banDays = -1, int duration = -1)
    {
        if (banGameType == RESTRICT_TEMPORARY)
        {
            this.banGames[restrictionType][banGameType].AddField("banDays", banDays);
            this.banGames[restrictionType][banGameType].AddField("duration", duration);
            this.banGames[restrictionType][banGameType].AddField("isBanned", true);
        }
        else
        {
            this.banGames[restrictionType][banGameType].AddField("isBanned", true);
        }
    }

    /// <summary>
    /// Without banDays and duration the item controller shows the row as not banned.
    /// </summary>
    private void _unBan(string restrictionType, string banGameType)
    {
        this.banGames[restrictionType][banGameType].RemoveField("banDays");
        this.banGames[restrictionType][banGameType].RemoveField("duration");
        this.banGames[restrictionType][banGameType].AddField("isBanned", false);
    }

    private void PayloadBinding(JSONObject restrictionPayload)
    {
        this._migratePlayRestriction(restrictionPayload);
        banGamesItems[BANTYPE_CASINO].GetComponent<BanGamesItemController>().UpdateData(this.banGames[BANTYPE_CASINO]);
        banGamesItems[BANTYPE_POKER].GetComponent<BanGamesItemController>().UpdateData(this.banGames[BANTYPE_POKER]);
        banGamesItems[BANTYPE_SPORTS].GetComponent<BanGamesItemController>().UpdateData(this.banGames[BANTYPE_SPORTS]);
        // Taken after the rows are updated, so the snapshot matches what they display.
        this.originalBanGames = this.banGames.Copy();
    }
}
