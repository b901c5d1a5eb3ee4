/*
 * Holds the app-wide session state in one persistent object: lobby selections, the player's tokens
 * and balances, cached lobby lists, ticket lookups, and the configuration and language tables read
 * from StreamingAssets. Awake keeps a single instance alive across scene loads and publishes it
 * through the static field. Start then loads the local config files synchronously before asking
 * the REST layer for agent attributes. Other components read and write the public fields directly,
 * and initData clears the per-table fields between visits.
 */
using System.Collections.Generic;
using BestHTTP;
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class Global : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first instance's Awake and null before that, so nothing may read it earlier
    /// in the frame than that Awake runs.
    /// </summary>
    public static Global global;
	public LobbyMenu targetIntroView = LobbyMenu.Login;
	public LobbyMenu currentIntroView = LobbyMenu.Login;
    public LobbyMenu selectedPlayView;
    public TournamentCategory selectedTournamentCategory;
    public string selecedLimitType = "";
    public string seletedGameType = "";
    public string selectedBigLobbyTournamentType = "Scheduled";
    public string selectedTournamentStateFilterCategory = "Late Registering";
    public string selectedTournamentStakesFilterCategory = "high";
    public int selectedBigLobbyGameNumber = 0;
    public bool isSettingClicked = false;
    public bool isSystemWideInCashGame = false;
    public bool isFromGC = false;
    public int gameNumber = -1;
    public int tableNumber = -1;
    public JSONObject entryIndexes;
    public int entryIndex = -1;
    public int entranceFrom = -1;
    public string playType = "";
	public JSONObject profile = new JSONObject(JSONObject.Type.OBJECT);
	public JSONObject preference = new JSONObject(JSONObject.Type.OBJECT);
	public string avatar = "";
	public string sessionToken = "";
	public string internalToken= "";
	public string externalId = "";
	/// <summary>
	/// Overwritten by RestCash.getCashBalance from the response's real, tournamentDollars and play
	/// values; each keeps its previous value when its field is missing from a response.
	/// </summary>
	public long cashAmount;
	public long tournamentDollars;
	public long playMoney;
	public JSONObject tickets;

	// Config
	public JSONObject websiteConfig;
	public JSONObject skinInfo;
	public JSONObject langCommonMessage;
	public JSONObject langDesktopWebsiteView1;
	public JSONObject langDesktopWebsiteView2;
	public JSONObject langGameView;
	public JSONObject attributes;
	public bool isDownTime = false;
	public JSONObject colorConfig;

    public bool isTablet;
    public bool isShowChipBB;
    public bool isInvite = false;
    public int inviteWaitTimeout = 0;
    public bool isRush = false;
    public bool isObserved = false;
    public bool isBSatellite = false;
    public float referenceRateForBigTablet = 1.5f;
    public float referenceRateForSmallTablet = 1.75f;
    public float splitRate = 2.45f;
    public JSONObject selectedItem;
    public bool isCachedHoldemData = false;
    public bool isCachedOmahaData = false;
    public bool isCachedBlitzData = false;
    public bool isCachedScheduledData= false;
    public bool isCachedSngData = false;
    public int MAX_RUNNING_CNT = 4;
    public JSONObject playerRestrictions;

    // Cached List Items
    public List<JSONObject> cachedScheduledListItem = new List<JSONObject>();
    public List<JSONObject> cachedSngListItem = new List<JSONObject>();
    public List<JSONObject> cachedHoldemItem = new List<JSONObject>();
    public List<JSONObject> cachedOmahaItem = new List<JSONObject>();
    public List<JSONObject> cachedBlitzItem = new List<JSONObject>();
   
    // ticket
    public Dictionary<string, JSONObject> useableTicketToDetails = new Dictionary<string, JSONObject>();
    public Dictionary<string, JSONObject> useableGameToTickets = new Dictionary<string, JSONObject>();

	// rail table data
	public JSONObject railTableTickets;

	// GlobalMessageCenterData
	public JSONObject globalMessageCenterData;

	//Balance Switch - Maximizer
	public bool balanceSwitchForMaximizer = false;

	// lib_sound modes (inc_mode's SOUND_* numbers) under the names their callers use.
	public enum SND { DROP_BEAST_POINT = 18, EQUITY_IMPACT = 25, ALLIN_SUSPENSE = 26 }
	public static class SoundChannel { public const int LEVEL_UP_EFFECT = 32; }
	// Seconds to wait before statistics are refreshed after a hand result; with a bounty
	// distribution the wait outlasts the 2.8 s bounty publish animation.
	public enum IDA { RESULT = 1, TOURNAMENT_END_HAND = 3 }

	/// <summary>
	/// getWebsiteConfig must run first because getAttributes reads agentNumber from websiteConfig.
	/// The language is fixed to "eng" here. attributes is filled in later, when the request
	/// resolves, so it stays null for a while after Start returns.
	/// </summary>
	void Start()
	{
		// read config
		getWebsiteConfig();
		getSkinInfo();
		getLangInfo("eng");
		getAttributes();
		GetColorConfigInfo();
	}

    private void Update()
    {
        // Escape opens the close-confirmation popup only in the macOS standalone player.
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Takes confirm-close-application from global-common and replaces %1 with the skin
                // name; for example "Close %1?" with skin name X becomes "Close X?".
                var message = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["confirm-close-application"]).Replace("%1", Format.ToString(global.skinInfo["name"]));

                // In GameScene the popup belonging to the current game channel's view is used;
                // every other scene uses the shared static popup.
                if (SceneManager.GetActiveScene().name == "GameScene")
                {
                    Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(
                        message, 1000,
                        () => { }, () => { });
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        CommonUiPopup.popup.openPopUpWithTwoButtons(
                            message, 1000,
                            () => { }, () => { });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaving the channels happens only when quitting from GameScene; quitting from any other
    /// scene does nothing here.
    /// </summary>
    void OnApplicationQuit()
    {
        if (SceneManager.GetActiveScene().name == "GameScene")
        {
            CtrUI.ctrUI.leaveAllChannel();
        }
    }

    private void Awake()
    {
        // A second copy, such as one created when a scene is reloaded, destroys itself and
        // returns, so the static field keeps pointing at the original.
        if (global != null)
        {
            Destroy(transform.gameObject);
            return;
        }

        DontDestroyOnLoad(transform.gameObject);
        global = this;
    }

    public void getAttributes()
    {

        // attributes is assigned only when the returned promise resolves.
        RestConfiguration.restConfiguration.getAgentAttributes(Format.ToString(websiteConfig["agentNumber"])).Then(data =>
        {
            attributes = data;
        });
    }

	public void getWebsiteConfig()
	{
		string websiteConfigPath = System.IO.Path.Combine(Application.streamingAssetsPath + "/local_www/config/website-config.js");

		WWW data = new WWW(websiteConfigPath);
		// Spins on the main thread until the load finishes, so the field is set by the time the
		// method returns; the other loaders follow the same pattern.
		while (!data.isDone)
		{ }
		// The file is a JavaScript assignment, so both spacings of the prefix are removed and
		// single quotes are turned into double quotes to give text JSONObject can parse; for
		// example "var websiteConfig = {'a':'b'}" becomes " {"a":"b"}".
		string jsonData = data.text.Replace("var websiteConfig =", "").Replace("var websiteConfig=","");
		jsonData = jsonData.Replace("'", "\"");
		websiteConfig = new JSONObject(jsonData);
	}

	public void getSkinInfo()
	{
		string skinInfoPath = System.IO.Path.Combine(Application.streamingAssetsPath + "/local_www/skin-info/mobile-skin.json");

		WWW data = new WWW(skinInfoPath);
		while (!data.isDone)
		{ }
		string jsonData = data.text;
		// Skin info gets the same quote conversion; the language and color files are parsed
		// exactly as read.
		jsonData = jsonData.Replace("'", "\"");
		skinInfo = new JSONObject(jsonData);
	}

	/// <summary>
	/// The code selects the folder under lang/, and all four tables are replaced together from that
	/// folder.
	/// </summary>
	public void getLangInfo(string langLetterCode)
	{
		langCommonMessage = getLangWithPath(langLetterCode, "ex-common-message.json");
		langDesktopWebsiteView1 = getLangWithPath(langLetterCode, "ex-desktop-website-view-1.json");
		langDesktopWebsiteView2 = getLangWithPath(langLetterCode, "ex-desktop-website-view-2.json");
		langGameView = getLangWithPath(langLetterCode, "ex-game-view.json");
	}

	private JSONObject getLangWithPath(string langLetterCode, string fileName)
	{
		// For example, "eng" and "ex-game-view.json" give
		// StreamingAssets/local_www/lang/eng/ex-game-view.json.
		string pathDesktopCommon = System.IO.Path.Combine(Application.streamingAssetsPath + "/local_www/lang/" + langLetterCode +"/"+fileName);
		WWW data = new WWW(pathDesktopCommon);
		while (!data.isDone)
		{ }
		string jsonData = data.text;
		return new JSONObject(jsonData);
	}

	public void GetColorConfigInfo()
	{
		string colorConfigPath = System.IO.Path.Combine(Application.streamingAssetsPath + "/local_www/config/color-config.json");

		WWW data = new WWW(colorConfigPath);
		while (!data.isDone)
		{ }
		string jsonData = data.text;
		colorConfig = new JSONObject(jsonData);
	}

    /// <summary>
    /// Puts every per-table field back to its declared initial value; profile, tokens, balances and
    /// config are left untouched.
    /// </summary>
    public void initData()
    {
        gameNumber = -1;
        tableNumber = -1;
        entryIndexes = null;
        entryIndex = -1;
        entranceFrom = -1;
        playType = "";
        isInvite = false;
        isRush = false;
        isObserved = false;
        isBSatellite = false;
    }


    public bool isNextPahseAccount()
    {
        // True only when externalId equals one of these ten fixed values; any other id, including
        // an empty one, gives false.
        return externalId == "80e69356-eb8c-418b-95fc-31a01c7107ab" ||

            externalId == "be38c263-6064-4c6c-bfa4-1b06fd37d5b4" ||

            externalId == "69c164ce-93b6-4555-b003-fec9f995d698" ||

            externalId == "eb647fa3-0a76-4bf1-b60a-e3ef30901c1e" ||

            externalId == "3c027e8a-f6e0-4510-b855-014072514733" ||

            externalId == "1f8bd6e5-d087-4551-9818-275c5cfbf0ae" ||

            externalId == "44f5829f-8d82-4c06-84fa-410aa1565565" ||

            externalId == "45572def-64f7-4e0a-a46f-2f40b66dcf4f" ||

            externalId == "9dc89a67-6ce6-4270-9db9-41e602a946ad" ||

            externalId == "5445ae5a-25a2-4a7a-91e0-a9dfc031cce4";
    }
}
