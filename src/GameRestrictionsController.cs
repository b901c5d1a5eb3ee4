/*
 * Loads the player's spending and stake limits from the server each time the screen is enabled and
 * isNextPahseAccount holds. It keeps them in playRestrictionData under "debits" and "stakes", by
 * category, with amounts in cents. PayloadBinding merges each reply into that store. The _migrate
 * methods then copy the values as dollars into per-category view models, snapshot them for Cancel,
 * and refresh the rows. Rows send changes back through onClickRGGameRestrictions, which checks
 * them, edits the store in place, PUTs it without "games" and binds the reply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElRaccoone.Promises;

public class GameRestrictionsController : MonoBehaviour
{
	/// <summary>
	/// Category keys for the spending-limit periods; they key the rows, the view models and the
	/// server's debits object.
	/// </summary>
	public const string GR_TYPE_DAILY = "P1D";
	public const string GR_TYPE_WEEKLY = "P7D";
	public const string GR_TYPE_MONTHLY = "P30D";

	/// <summary>
	/// Category keys under stakes. Cash is limited by maxStake, the other two by buyIn.
	/// </summary>
	public const string SR_TYPE_TOURNAMENT = "Scheduled";
	public const string SR_TYPE_SNG = "SitGo";
    public const string SR_TYPE_CASH = "Cash";

    public const string DEBITS_RESTRICTION_TYPE = "debits";
	public const string STAKES_RESTRICTION_TYPE = "stakes";

    /// <summary>
    /// Action strings the rows send to onClickRGGameRestrictions.
    /// </summary>
    public const string ADD_ACTION_TYPE = "add";
    public const string EDIT_ACTION_TYPE = "edit";
    public const string DEL_ACTION_TYPE = "del";

    public RectTransform header;
    public TextMeshProUGUI title;
    public Button backBtn;

    public TextMeshProUGUI tournamentRestrictionTitle;
    public TextMeshProUGUI tournamentRestrictionSubTitle1;
    public TextMeshProUGUI tournamentRestrictionSubTitle2;

    public TextMeshProUGUI stakeRestrictionTitle;
    public TextMeshProUGUI stakeRestrictionSubTitle;
    public TextMeshProUGUI infoDesc1;
    public TextMeshProUGUI infoDesc2;
    public TextMeshProUGUI infoDesc3;
    public Button cancelBtn;

    // 玩家管理資料
    JSONObject playRestrictionData;
    
    /// <summary>
    /// Rows by category key. PayloadBinding and OnClickCancelButton index all three GR_TYPE keys
    /// here and all three SR_TYPE keys in stakeRestrictionsItems. Each entry needs the matching
    /// item controller.
    /// </summary>
    [SerializeField]
    public StringRectTransformDictionary gameRestrictionsItems;
    [SerializeField]
    public StringRectTransformDictionary stakeRestrictionsItems;

    /// <summary>
    /// Lets UpdateSkinColor apply colours only once per component.
    /// </summary>
    bool isUpdated = false;

    /// <summary>
    /// View models in dollars, built with fixed keys only by Init. A field stays until a later
    /// migrate overwrites it or a delete empties the entry.
    /// </summary>
    public JSONObject gameRestrictionsData;
    /// <summary>
    /// Snapshots taken at the end of each migrate; Cancel reloads the rows from them.
    /// </summary>
    public JSONObject orignalGameRestrictionsData;

    public JSONObject stakesRestrictionsData;
    public JSONObject orignalStakesRestrictionsData;


    // Start is called before the first frame update
    void Start()
    {
		Init();
    }

    private void OnEnable()
    {
        // Every enable triggers a new fetch; accounts failing this check never load restrictions
        // on enable.
        if (!Global.global.isNextPahseAccount()) { return; }
        InitPlayRestriction();
    }


    public void SetLocalizableString() {
        // Each language table is optional; labels tied to a missing one keep their current text.
        if (Global.global.langDesktopWebsiteView1 != null)
        {
            tournamentRestrictionTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["tournament-restriction-desc-1-for-mobile"]));
            tournamentRestrictionSubTitle1.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["tournament-restriction-desc-2-for-mobile"]));
            tournamentRestrictionSubTitle2.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["tournament-restriction-desc-3-for-mobile"]));
            infoDesc1.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["restrict-maximum-money"]));
            infoDesc2.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["not-responsible-for-money"]));
            infoDesc3.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["all-restrictions-applies"]));
        }
        if (Global.global.langDesktopWebsiteView2 != null)
        {
            cancelBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Cancel"]));
        }
    }

    public void UpdateSkinColor()
    {
		if (isUpdated) {
			return;
		}
		isUpdated = true;
        if (Global.global.colorConfig != null)
        {
            // Default background, replaced by common.mainBg when colorConfig has a common section.
            string mainBgColor = "#102544";


            if (Global.global.colorConfig.HasField("common"))
            
            {
                mainBgColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }

            if (Global.global.colorConfig.HasField("settings"))
            {
                Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);
            }
            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("gameRestrictions"))
            {
                Format.ToString(Global.global.colorConfig["settings"]["gameRestrictions"]["cancelBtn"]);
            }

            // Both the header and this object need an Image component.
            header.GetComponent<Image>().color = (Color)Format.ParseColor32(mainBgColor);
			GetComponent<Image>().color = (Color)Format.ParseColor32(mainBgColor);
        }
    }


    // 更改遊戲玩家管理限制-debits
    public void onClickRGGameRestrictions(string restrictionType, string category, string action, JSONObject viewModel)
    {
		// A failed check returns before the spinner starts, so nothing is sent.
		if (!_checkRGGameRestrictionsDataValidation(restrictionType, category, action, viewModel)) { return; }
        JSONObject payload = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject putPayload = new JSONObject(JSONObject.Type.OBJECT);
        // Each request below turns the spinner off in both its success and failure callbacks.
        CommonUiLoading.loading.spinOn();

        // 變更玩家管理限制
        if (restrictionType == DEBITS_RESTRICTION_TYPE)
		{
            if (action == EDIT_ACTION_TYPE || action == ADD_ACTION_TYPE)
            {
                // 建構payload
                if (playRestrictionData.HasField(restrictionType) && !playRestrictionData[restrictionType].HasField(category))
                {
                    JSONObject playTypes = new JSONObject(JSONObject.Type.ARRAY);
                    playTypes.Add(SR_TYPE_SNG);
                    playTypes.Add(SR_TYPE_TOURNAMENT);
                    payload.AddField("playTypes", playTypes);
                    JSONObject maxJsonObject = new JSONObject(JSONObject.Type.OBJECT);
                    maxJsonObject.AddField("clazz", "Real");
                    maxJsonObject.AddField("value", Format.dollarToCent(Format.ToInt(viewModel["max"])));
                    payload.AddField("max", maxJsonObject);
                    playRestrictionData[restrictionType].AddField(category, payload);
                }
                else if (playRestrictionData.HasField(restrictionType) && playRestrictionData[restrictionType].HasField(category) && playRestrictionData[restrictionType][category].HasField("max") && playRestrictionData[restrictionType][category]["max"] != null)
                {
                    playRestrictionData[restrictionType][category]["max"].SetField("value", Format.dollarToCent(Format.ToInt(viewModel["max"])));
                }

                // The whole store goes out, not just the changed category.
                putPayload = _getRGGameRestrictionPutPayload();

                RestConfiguration.restConfiguration.putPlayRestriction(putPayload).Then(delegate(JSONObject restrictionPayload)
					{
						CommonUiLoading.loading.spinOff();
						// Binding the reply refreshes all six rows, not only the one clicked.
						PayloadBinding(restrictionPayload);
						putPayload = null;
						payload = null;
					}).Catch(delegate(Exception rej)
					{
						CommonUiLoading.loading.spinOff();
						putPayload = null;
						payload = null;
					});
			}
			else if (action == DEL_ACTION_TYPE)
			{
				// Migrating writes only fields that are present, so the view model entry is
				// emptied here. Otherwise the old max, balance and countdown would show again
				// after the reply.
				if (playRestrictionData.HasField(restrictionType) && playRestrictionData[restrictionType].HasField(category))
				{
					playRestrictionData[restrictionType].RemoveField(category);

					gameRestrictionsData[category] = null;
					gameRestrictionsData[category] = new JSONObject(JSONObject.Type.OBJECT);
				}

				putPayload = _getRGGameRestrictionPutPayload();

                RestConfiguration.restConfiguration.putPlayRestriction(putPayload).Then(delegate(JSONObject restrictionPayload)
				{
					CommonUiLoading.loading.spinOff();
					PayloadBinding(restrictionPayload);
					putPayload = null;
					payload = null;
				}
				).Catch(delegate(Exception rej)
				{
					CommonUiLoading.loading.spinOff();
					putPayload = null;
					payload = null;
				}
				);
			}
		}
        // 變更玩家管理限制-stakes
        else if (restrictionType == STAKES_RESTRICTION_TYPE)
		{
            if (action == EDIT_ACTION_TYPE || action == ADD_ACTION_TYPE)
            {
                // 建構payload
                if (playRestrictionData.HasField(restrictionType) && !playRestrictionData[restrictionType].HasField(category))
                {
                    // A new stakes entry holds amounts in cents. Cash gets minStake 0 and maxStake
                    // from the view model; other categories get buyIn.
                    payload = new JSONObject(JSONObject.Type.OBJECT);

                    if (category == SR_TYPE_CASH)
                    {
                        JSONObject minStakeJsonObject = new JSONObject(JSONObject.Type.OBJECT);
                        minStakeJsonObject.AddField("clazz", "Real");
                        minStakeJsonObject.AddField("value", 0);
                        payload.AddField("minStake", minStakeJsonObject);

                        JSONObject maxStakeJsonObject = new JSONObject(JSONObject.Type.OBJECT);
                        maxStakeJsonObject.AddField("clazz", "Real");
                        maxStakeJsonObject.AddField("value", Format.dollarToCent(Format.ToInt(viewModel["maxStake"])));
                        payload.AddField("maxStake", maxStakeJsonObject);
                    }
                    else
                    {
                        JSONObject buyInJsonObject = new JSONObject(JSONObject.Type.OBJECT);
                        buyInJsonObject.AddField("clazz", "Real");
                        buyInJsonObject.AddField("value", Format.dollarToCent(Format.ToInt(viewModel["buyIn"])));
                        payload.AddField("buyIn", buyInJsonObject);
                    }

                    playRestrictionData[restrictionType].AddField(category, payload);

                }
                else if (category == SR_TYPE_CASH)
                {
                    playRestrictionData[restrictionType][category]["maxStake"].SetField("value", Format.dollarToCent(Format.ToInt(viewModel["maxStake"])));
                }
                else
                {
                    playRestrictionData[restrictionType][category]["buyIn"].SetField("value", Format.dollarToCent(Format.ToInt(viewModel["buyIn"])));
                }
                putPayload = _getRGGameRestrictionPutPayload();
                RestConfiguration.restConfiguration.putPlayRestriction(putPayload).Then( delegate (JSONObject restrictionPayload)
					{
						CommonUiLoading.loading.spinOff();
						PayloadBinding(restrictionPayload);
						putPayload = null;
						payload = null;
					}
				).Catch(delegate(Exception rej)
					{
						CommonUiLoading.loading.spinOff();
						putPayload = null;
						payload = null;
					}
				);
			}
			else if (action == DEL_ACTION_TYPE)
			{
				if (playRestrictionData.HasField(restrictionType) && playRestrictionData[restrictionType].HasField(category))
				{
					// Same clearing as the debits delete, applied to the stake view model.
					playRestrictionData[restrictionType].RemoveField(category);

					stakesRestrictionsData[category] = null;
					stakesRestrictionsData[category] = new JSONObject(JSONObject.Type.OBJECT);
				}

				putPayload = _getRGGameRestrictionPutPayload();

                RestConfiguration.restConfiguration.putPlayRestriction(putPayload).Then(delegate(JSONObject restrictionPayload)
					{
						CommonUiLoading.loading.spinOff();
						PayloadBinding(restrictionPayload);
						putPayload = null;
						payload = null;
					}
				).Catch(delegate(Exception rej)
					{
						CommonUiLoading.loading.spinOff();
					}
				);

			}

		}

    }

    /// <summary>
    /// Only the rows are reloaded. playRestrictionData and the live view models keep any local
    /// edits, and the snapshot entries themselves are handed to the rows.
    /// </summary>
    public void OnClickCancelButton()
    {
        gameRestrictionsItems[GR_TYPE_DAILY].GetComponent<GameRestrictionItemController>().UpdateData(orignalGameRestrictionsData[GR_TYPE_DAILY]);
        gameRestrictionsItems[GR_TYPE_WEEKLY].GetComponent<GameRestrictionItemController>().UpdateData(orignalGameRestrictionsData[GR_TYPE_WEEKLY]);
        gameRestrictionsItems[GR_TYPE_MONTHLY].GetComponent<GameRestrictionItemController>().UpdateData(orignalGameRestrictionsData[GR_TYPE_MONTHLY]);

        stakeRestrictionsItems[SR_TYPE_TOURNAMENT].GetComponent<StakeRestrictionItemController>().UpdateData(orignalStakesRestrictionsData[SR_TYPE_TOURNAMENT]);
        stakeRestrictionsItems[SR_TYPE_SNG].GetComponent<StakeRestrictionItemController>().UpdateData(orignalStakesRestrictionsData[SR_TYPE_SNG]);
        stakeRestrictionsItems[SR_TYPE_CASH].GetComponent<StakeRestrictionItemController>().UpdateData(orignalStakesRestrictionsData[SR_TYPE_CASH]);
    }


    // 可以從個資設定那查詢遊戲玩家管理功能 (玩家管理查詢
    private void InitPlayRestriction() {
        // The skeleton is built only once and reused by later fetches. Its empty debits and stakes
        // objects give the merge loops targets and let the HasField checks in
        // onClickRGGameRestrictions pass for a first add.
        if (playRestrictionData == null)
        {
            playRestrictionData = new JSONObject();

            JSONObject debitsPayload = new JSONObject(JSONObject.Type.OBJECT);
            playRestrictionData.AddField(DEBITS_RESTRICTION_TYPE, debitsPayload);

            JSONObject stakesPayload = new JSONObject(JSONObject.Type.OBJECT);
            playRestrictionData.AddField(STAKES_RESTRICTION_TYPE, stakesPayload);
        }

        CommonUiLoading.loading.spinOn();
        RestConfiguration.restConfiguration.getPlayRestriction().Then(delegate (JSONObject restrictionPayload)
            {
				CommonUiLoading.loading.spinOff();
				PayloadBinding(restrictionPayload);
			})
            .Catch(delegate (Exception e)
            {
				CommonUiLoading.loading.spinOff();
			});
    }



	/// <summary>
	/// Builds the view models with their six expected keys. The migrate methods index them by the
	/// server's category keys, so each server category must be one of these.
	/// </summary>
	private void Init() {
		UpdateSkinColor();
		SetLocalizableString();

		gameRestrictionsData = new JSONObject(JSONObject.Type.OBJECT);
		gameRestrictionsData.AddField(GR_TYPE_DAILY, new JSONObject(JSONObject.Type.OBJECT));
		gameRestrictionsData.AddField(GR_TYPE_WEEKLY, new JSONObject(JSONObject.Type.OBJECT));
		gameRestrictionsData.AddField(GR_TYPE_MONTHLY, new JSONObject(JSONObject.Type.OBJECT));

		stakesRestrictionsData = new JSONObject(JSONObject.Type.OBJECT);
		stakesRestrictionsData.AddField(SR_TYPE_TOURNAMENT, new JSONObject(JSONObject.Type.OBJECT));
		stakesRestrictionsData.AddField(SR_TYPE_SNG, new JSONObject(JSONObject.Type.OBJECT));
        stakesRestrictionsData.AddField(SR_TYPE_CASH, new JSONObject(JSONObject.Type.OBJECT));
    }




	/// <summary>
	/// Merges debits, migrates them and refreshes the period rows, then does the same for stakes.
	/// If the reply lacks a group, the store keeps its old values and the rows are still refreshed
	/// from it.
	/// </summary>
	private void PayloadBinding(JSONObject restrictionPayload) {

		// 玩家管理-輸錢額度調整
		if (restrictionPayload.HasField(DEBITS_RESTRICTION_TYPE) && restrictionPayload[DEBITS_RESTRICTION_TYPE] != null)
		{
			foreach(string key in restrictionPayload[DEBITS_RESTRICTION_TYPE].keys)
			{
				// The merge is key by key, so a category the server dropped is not removed here.
				playRestrictionData[DEBITS_RESTRICTION_TYPE].SetField(key, restrictionPayload[DEBITS_RESTRICTION_TYPE][key]);
			}
		}

		_migrateDebitsPlayRestriction(restrictionPayload);

		gameRestrictionsItems[GR_TYPE_DAILY].GetComponent<GameRestrictionItemController>().UpdateData(gameRestrictionsData[GR_TYPE_DAILY]);
		gameRestrictionsItems[GR_TYPE_WEEKLY].GetComponent<GameRestrictionItemController>().UpdateData(gameRestrictionsData[GR_TYPE_WEEKLY]);
		gameRestrictionsItems[GR_TYPE_MONTHLY].GetComponent<GameRestrictionItemController>().UpdateData(gameRestrictionsData[GR_TYPE_MONTHLY]);

		// 玩家管理-注碼調整
		if (restrictionPayload.HasField(STAKES_RESTRICTION_TYPE) && restrictionPayload[STAKES_RESTRICTION_TYPE] != null)
		{
			foreach (string key in restrictionPayload[STAKES_RESTRICTION_TYPE].keys)
			{
				playRestrictionData[STAKES_RESTRICTION_TYPE].SetField(key, restrictionPayload[STAKES_RESTRICTION_TYPE][key]);
			}
		}
		
		_migrateStakesPlayRestriction(restrictionPayload);
		stakeRestrictionsItems[SR_TYPE_TOURNAMENT].GetComponent<StakeRestrictionItemController>().UpdateData(stakesRestrictionsData[SR_TYPE_TOURNAMENT]);
		stakeRestrictionsItems[SR_TYPE_SNG].GetComponent<StakeRestrictionItemController>().UpdateData(stakesRestrictionsData[SR_TYPE_SNG]);
        stakeRestrictionsItems[SR_TYPE_CASH].GetComponent<StakeRestrictionItemController>().UpdateData(stakesRestrictionsData[SR_TYPE_CASH]);
    }

    /// <summary>
    /// Walks every category in the store, not only those in the reply. It turns max and available
    /// from cents into dollars and remainDate into the countDown string the row shows.
    /// </summary>
    private JSONObject _migrateDebitsPlayRestriction(JSONObject restrictionPayload) {

        if (playRestrictionData.HasField(DEBITS_RESTRICTION_TYPE) && playRestrictionData[DEBITS_RESTRICTION_TYPE] != null)
        {
            foreach (string key in playRestrictionData[DEBITS_RESTRICTION_TYPE].keys)
            {
                JSONObject debitsData = playRestrictionData[DEBITS_RESTRICTION_TYPE][key];

                if (debitsData.HasField("max"))
                {
                    gameRestrictionsData[key].SetField("max", Format.centToDollar(Format.ToInt(debitsData["max"]["value"])));
                }
                if (debitsData.HasField("available"))
                {
                    gameRestrictionsData[key].SetField("available", Format.centToDollar(Format.ToInt(debitsData["available"]["value"])));
                }
                if (debitsData.HasField("remainDate"))
                {
                    gameRestrictionsData[key].SetField("countDown", DateFormat.getCountDownByPTValue(DateFormat.getPTValue(Format.ToString(debitsData["remainDate"]))));
                }
            }
        }

        // Taken after every bind, so Cancel returns the rows to the state of the last bind.
        orignalGameRestrictionsData = gameRestrictionsData.Copy();
        return gameRestrictionsData;
    }

    /// <summary>
    /// Stake counterpart of the debits migrate, converting buyIn, minStake and maxStake from cents
    /// to dollars.
    /// </summary>
    private JSONObject _migrateStakesPlayRestriction(JSONObject restrictionPayload)
    {
        if (playRestrictionData.HasField(STAKES_RESTRICTION_TYPE) && playRestrictionData[STAKES_RESTRICTION_TYPE] != null)
        {
            foreach (string key in playRestrictionData[STAKES_RESTRICTION_TYPE].keys)
            {
                JSONObject stakesData = playRestrictionData[STAKES_RESTRICTION_TYPE][key];

                if (stakesData.HasField("buyIn"))
                {
                    stakesRestrictionsData[key].SetField("buyIn", Format.centToDollar(Format.ToInt(stakesData["buyIn"]["value"])));
                }
                if (stakesData.HasField("minStake"))
                {
                    stakesRestrictionsData[key].SetField("minStake", Format.centToDollar(Format.ToInt(stakesData["minStake"]["value"])));
                }
                if (stakesData.HasField("maxStake"))
                {
                    stakesRestrictionsData[key].SetField("maxStake" , Format.centToDollar(Format.ToInt(stakesData["maxStake"]["value"])));
                }
            }
        }

        orignalStakesRestrictionsData = stakesRestrictionsData.Copy();
        return stakesRestrictionsData;
    }

    /// <summary>
    /// For debits, an edit fails when the typed max equals the stored max value, and any other
    /// action fails when max is an empty string. A delete passes because the row sends an object
    /// without max. Stakes requests always pass.
    /// </summary>
    private bool _checkRGGameRestrictionsDataValidation(string restrictionType, string category, string action, JSONObject viewModel) {
        bool valid = true;
        switch (restrictionType)
        {
            case DEBITS_RESTRICTION_TYPE:
                if (action == EDIT_ACTION_TYPE)
                {
                    if (viewModel.HasField("max") && Format.ToInt(viewModel["max"]) == Format.ToInt(playRestrictionData[restrictionType][category]["max"]["value"]))
                    {
                        valid = false;
                    }
                }
                else if (viewModel.HasField("max") && Format.ToString(viewModel["max"]) == "")
                {
					valid = false;
                }
                break;
            case STAKES_RESTRICTION_TYPE:
				break;
        }
        return valid;
    }

	/// <summary>
	/// The "games" field is stripped from the copied store before it is sent.
	/// </summary>
	private JSONObject _getRGGameRestrictionPutPayload() {
		JSONObject putPayload = playRestrictionData.Copy();
		if (putPayload.HasField("games")) {
			putPayload.RemoveField("games");
		}
        return putPayload;
    }
}
