/*
 * Drives a slide-in side navigation panel. Start builds the menu rows from prefabs, applies skin
 * colors and localized labels, and loads the restriction and disabled-game tables. Update then
 * slides the panel between two mirrored positions and reapplies row visibility every frame.
 * Opening and closing only set isMoving and isOpened; the movement happens in Update, which
 * deactivates the panel once it is fully closed. Row visibility comes from two JSON tables held in
 * fields: player restrictions, replaced piece by piece through onPlayerRestrictions, and
 * disabled-game flags read from Global preferences. The expand handlers and UpdateMenu all pass
 * their decisions through SetHideWithMenu, which maps a menu key to one row.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideNaviController : MonoBehaviour
{
    public RectTransform sideNavi;
    public RectTransform bg;
    public RectTransform dim;
    public RectTransform header;
    public RectTransform contents;
    /// <summary>
    /// Prefabs cloned in setupMenus. Clones of the main prefab must carry
    /// SideNaviMainMenuController and clones of the sub prefab must carry
    /// SideNaviSubMenuController, because setupMenus calls setMenu on them right after creating
    /// them.
    /// </summary>
    public RectTransform MainMenuPrefab;
    public RectTransform SubMenuPrefab;
    public RectTransform LogOutBtnPrefab;
    /// <summary>
    /// Container for the single log-out button clone; setupMenus moves this container to the end of
    /// its siblings.
    /// </summary>
    public RectTransform LogOutContent;
    /// <summary>
    /// Log-out button clone. It is created at the end of setupMenus and must exist before
    /// UpdateSkinColor colors it.
    /// </summary>
    RectTransform LogOut;
    /// <summary>
    /// isMoving tells Update to keep stepping toward a target, and isOpened chooses which target,
    /// opened or closed.
    /// </summary>
    public bool isMoving = false;
    public bool isOpened = false;
    /// <summary>
    /// World-space positions captured in Start. The opened position mirrors the closed x across
    /// zero, so a closed x of -300 gives an opened x of 300 at the same y.
    /// </summary>
    private Vector2 openedPosition;
    private Vector2 closedPosition;
    /// <summary>
    /// One field per menu row. Each stays null until setupMenus creates it, and mainMenu_Rewards
    /// stays null unless isNextPahseAccount is true, which is why later code null-checks these
    /// rows.
    /// </summary>
    private RectTransform mainMenu_Home;
    private RectTransform mainMenu_PokerGames;
    private RectTransform subMenu_Holdem;
    private RectTransform subMenu_Omaha;
    private RectTransform subMenu_Blitz;
    private RectTransform mainMenu_Tourney;
    private RectTransform mainMenu_SitNGo;
    private RectTransform mainMenu_Jackpots;
    private RectTransform mainMenu_Rewards;
    private RectTransform mainMenu_MyAccount;
    private RectTransform mainMenu_GameInfo;
    private RectTransform subMenu_MyTournaments;
    private RectTransform subMenu_Cashier;
    private RectTransform mainMenu_Promotions;
    private RectTransform mainMenu_Settings;
    private RectTransform mainMenu_Help;
    /// <summary>
    /// After InitPlayerRestrictions this holds {games:{temporary:{},permanent:{}}}, and each inner
    /// object may carry a Poker flag.
    /// </summary>
    JSONObject playerRestrictions = null;
    /// <summary>
    /// Map from game type name to a bool-like disabled flag; a type missing from the map counts as
    /// enabled.
    /// </summary>
    JSONObject disableGames = null;

    /// <summary>
    /// Lets UpdateSkinColor do its work only once per component, whether or not colorConfig was
    /// present on that first call.
    /// </summary>
    bool isUpdated = false;
    // Use this for initialization
    void Start()
    {
        // The order in Start matters. Rows must exist before colors and labels are applied, and
        // both tables must be filled before Update will call UpdateMenu.
        closedPosition = this.transform.position;
        openedPosition = new Vector2(this.transform.position.x * -1, this.transform.position.y);

        setupMenus();
        UpdateSkinColor();
        SetLocalizableString();
        InitPlayerRestrictions();
        setDisableGames();
    }

    void Update()
    {
        if (isMoving)
        {
            // Speed scales with frame time. At 60 fps deltaTime is about 0.0167, giving a step of
            // about 100 units per frame; at 30 fps the step doubles to about 200, so the panel
            // covers about 6000 units per second either way.
            float step = 100 * Time.deltaTime * 60;
            if (isOpened)
            {
                // MoveTowards never overshoots the target, and assigning a Vector2 to position
                // sets z to 0.
                this.transform.position = Vector2.MoveTowards(this.transform.position, openedPosition, step);
                // Within 0.001 of the target the position is snapped exactly and movement stops,
                // so later frames do no more stepping.
                if (Vector2.Distance(this.transform.position, openedPosition) < 0.001f)
                {
                    isMoving = false;
                    this.transform.position = openedPosition;
                }
            }
            else
            {
                this.transform.position = Vector2.MoveTowards(this.transform.position, closedPosition, step);
                if (Vector2.Distance(this.transform.position, closedPosition) < 0.001f)
                {
                    isMoving = false;
                    this.transform.position = closedPosition;
                    // Deactivating the panel at the end of the close stops its Update calls until
                    // openSideNavigation activates it again.
                    this.gameObject.SetActive(false);
                }
            }
        }

        // UpdateMenu runs every frame while the menu is active, so it overrides any visibility set
        // elsewhere, such as by setExpandPokerGames. Both JSON objects must be non-null because
        // UpdateMenu indexes them with no null checks.
        if (playerRestrictions != null && disableGames != null)
        {
            UpdateMenu();
        }
    }

    /// <summary>
    /// Tapping the dimmed backdrop closes the panel.
    /// </summary>
    public void OnClickDim()
    {
        closeSideNavigation();
    }

    /// <summary>
    /// Activates the panel and backdrop at once; the slide itself happens over the following frames
    /// in Update.
    /// </summary>
    public void openSideNavigation()
    {

        isMoving = true;
        isOpened = true;
        this.gameObject.SetActive(true);
        dim.gameObject.SetActive(true);
    }

    public void closeSideNavigation()
    {
        // The backdrop hides at once while the panel is still sliding out, and the Poker Games
        // group is collapsed through its own controller.
        isMoving = true;
        isOpened = false;
        dim.gameObject.SetActive(false);
        if (mainMenu_PokerGames != null)
        {
            mainMenu_PokerGames.GetComponent<SideNaviMainMenuController>().CloseMenu();
        }
    }


    /// <summary>
    /// Instantiates each row and parents it under contents in a fixed order. SetParent appends each
    /// row as the last child, so this order is the sibling order: Home, Poker Games with Holdem,
    /// Omaha &amp; Stud and Blitz Poker, Tourney, Sit &amp; Go, Jackpots, optional Rewards, My
    /// Account with Cashier, Game Info with My Tournaments, Promotions, Settings and Help.
    /// </summary>
    private void setupMenus()
    {
        //----------First Menu----------
        mainMenu_Home = Instantiate(MainMenuPrefab);
        mainMenu_Home.transform.SetParent(contents.transform);
        // SetParent keeps world position and scale by default, so the local scale is set
        // afterwards to match the contents container's own local scale.
        mainMenu_Home.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_Home.GetComponent<SideNaviMainMenuController>().setMenu("Home", false);

        mainMenu_PokerGames = Instantiate(MainMenuPrefab);
        mainMenu_PokerGames.transform.SetParent(contents.transform);
        mainMenu_PokerGames.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        // setMenu's second argument is true only for the three rows that own sub-rows: Poker
        // Games, My Account and Game Info.
        mainMenu_PokerGames.GetComponent<SideNaviMainMenuController>().setMenu("Poker Games", true);

        subMenu_Holdem = Instantiate(SubMenuPrefab);
        subMenu_Holdem.transform.SetParent(contents.transform);
        subMenu_Holdem.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        subMenu_Holdem.GetComponent<SideNaviSubMenuController>().setMenu("Holdem");

        subMenu_Omaha = Instantiate(SubMenuPrefab);
        subMenu_Omaha.transform.SetParent(contents.transform);
        subMenu_Omaha.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        subMenu_Omaha.GetComponent<SideNaviSubMenuController>().setMenu("Omaha & Stud");

        subMenu_Blitz = Instantiate(SubMenuPrefab);
        subMenu_Blitz.transform.SetParent(contents.transform);
        subMenu_Blitz.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        subMenu_Blitz.GetComponent<SideNaviSubMenuController>().setMenu("Blitz Poker");

        mainMenu_Tourney = Instantiate(MainMenuPrefab);
        mainMenu_Tourney.transform.SetParent(contents.transform);
        mainMenu_Tourney.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_Tourney.GetComponent<SideNaviMainMenuController>().setMenu("Tourney", false);

        mainMenu_SitNGo = Instantiate(MainMenuPrefab);
        mainMenu_SitNGo.transform.SetParent(contents.transform);
        mainMenu_SitNGo.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_SitNGo.GetComponent<SideNaviMainMenuController>().setMenu("Sit & Go", false);

        mainMenu_Jackpots = Instantiate(MainMenuPrefab);
        mainMenu_Jackpots.transform.SetParent(contents.transform);
        mainMenu_Jackpots.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_Jackpots.GetComponent<SideNaviMainMenuController>().setMenu("Jackpots", false);

        // Rewards is created only when isNextPahseAccount is true; otherwise its field stays null.
        if (Global.global.isNextPahseAccount())
        {
            mainMenu_Rewards = Instantiate(MainMenuPrefab);
            mainMenu_Rewards.transform.SetParent(contents.transform);
            mainMenu_Rewards.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
            mainMenu_Rewards.GetComponent<SideNaviMainMenuController>().setMenu("Rewards", false);
        }

        mainMenu_MyAccount = Instantiate(MainMenuPrefab);
        mainMenu_MyAccount.transform.SetParent(contents.transform);
        mainMenu_MyAccount.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_MyAccount.GetComponent<SideNaviMainMenuController>().setMenu("My Account", true);

        subMenu_Cashier = Instantiate(SubMenuPrefab);
        subMenu_Cashier.transform.SetParent(contents.transform);
        subMenu_Cashier.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        subMenu_Cashier.GetComponent<SideNaviSubMenuController>().setMenu("Cashier");

        mainMenu_GameInfo = Instantiate(MainMenuPrefab);
        mainMenu_GameInfo.transform.SetParent(contents.transform);
        mainMenu_GameInfo.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_GameInfo.GetComponent<SideNaviMainMenuController>().setMenu("Game Info", true);

        subMenu_MyTournaments = Instantiate(SubMenuPrefab);
        subMenu_MyTournaments.transform.SetParent(contents.transform);
        subMenu_MyTournaments.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        subMenu_MyTournaments.GetComponent<SideNaviSubMenuController>().setMenu("My Tournaments");

        mainMenu_Promotions = Instantiate(MainMenuPrefab);
        mainMenu_Promotions.transform.SetParent(contents.transform);
        mainMenu_Promotions.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_Promotions.GetComponent<SideNaviMainMenuController>().setMenu("Promotions", false);

        mainMenu_Settings = Instantiate(MainMenuPrefab);
        mainMenu_Settings.transform.SetParent(contents.transform);
        mainMenu_Settings.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_Settings.GetComponent<SideNaviMainMenuController>().setMenu("Settings", false);

        mainMenu_Help = Instantiate(MainMenuPrefab);
        mainMenu_Help.transform.SetParent(contents.transform);
        mainMenu_Help.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
        mainMenu_Help.GetComponent<SideNaviMainMenuController>().setMenu("Help", false);

        LogOut = Instantiate(LogOutBtnPrefab);
        LogOut.transform.SetParent(LogOutContent.transform);
        // Moves the log-out container to the end of its parent's children so it comes after the
        // other content.
        LogOutContent.SetAsLastSibling();
        LogOut.localScale = new Vector3(LogOutContent.localScale.x, LogOutContent.localScale.y, LogOutContent.localScale.z);
        // A zero local position places the button at the container's pivot.
        LogOut.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Expanding shows each poker child row unless its disabled flag is true, and Tourney and Sit
    /// &amp; Go both follow the tournaments flag. For example, with blitz true and every other flag
    /// false, expanding shows every row except Blitz. Collapsing hides all six rows.
    /// </summary>
    public void setExpandPokerGames(bool isExpand)
    {
        if (isExpand)
        {
            SetHideWithMenu("Holdem", getDiableGamesWithType("holdemCashGames"));
            SetHideWithMenu("Omaha", getDiableGamesWithType("omahaAndStud"));
            SetHideWithMenu("Blitz", getDiableGamesWithType("blitz"));
            SetHideWithMenu("Tourney", getDiableGamesWithType("tournaments"));
            SetHideWithMenu("SitNGo", getDiableGamesWithType("tournaments"));
            SetHideWithMenu("Jackpots", getDiableGamesWithType("jackpots"));
        }
        else
        {
            SetHideWithMenu("Holdem", true);
            SetHideWithMenu("Omaha", true);
            SetHideWithMenu("Blitz", true);
            SetHideWithMenu("Tourney", true);
            SetHideWithMenu("SitNGo", true);
            SetHideWithMenu("Jackpots", true);
        }
    }

    /// <summary>
    /// Cashier and My Tournaments are shown or hidden directly, with no disabled-game check.
    /// </summary>
    public void setExpandMyAccount(bool isExpand)
    {
        subMenu_Cashier.gameObject.SetActive(isExpand);
    }
    public void setExpandGameInfo(bool isExpand)
    {
        subMenu_MyTournaments.gameObject.SetActive(isExpand);
    }

   /// <summary>
   /// Colors the background and header with mainBg and the log-out button with buttonBg. The hex
   /// defaults apply only when colorConfig exists but has no common section. When colorConfig is
   /// null no color changes, but isUpdated is already set, so later calls return at once.
   /// </summary>
   public void UpdateSkinColor()
    {
        if (isUpdated) {
            return;
        }

        isUpdated = true;
        if (Global.global.colorConfig != null)
        {
            string mainBg = "#102544";
            string buttonBg = "#ff0000";
            if (Global.global.colorConfig.HasField("common"))
            {
                JSONObject common = Global.global.colorConfig["common"];
                mainBg = Format.ToString(common["mainBg"]);
                buttonBg = Format.ToString(common["buttonBg"]);
            }

            Color32 mainBgColor = Format.ParseColor32(mainBg);
            Color32 buttonBgColor = Format.ParseColor32(buttonBg);

            bg.GetComponent<Image>().color = mainBgColor;
            header.GetComponent<Image>().color = mainBgColor;
            LogOut.GetComponent<Image>().color = buttonBgColor;
        }
    }

    /// <summary>
    /// Replaces row labels with strings from langDesktopWebsiteView2, looked up by section and then
    /// key. Rows not handled here, such as Poker Games and Omaha &amp; Stud, keep the label passed
    /// to setMenu. The null checks let this run before setupMenus and when Rewards was never
    /// created.
    /// </summary>
    public void SetLocalizableString()
    {
        if (mainMenu_Home != null) {
            mainMenu_Home.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["gnb"]["home"]);
        }

        if (subMenu_Holdem != null)
        {
            subMenu_Holdem.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Holdem"]);
        }

        if (subMenu_Blitz != null)
        {
            subMenu_Blitz.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["m-handhistory"]["check-blitz"]);
        }

        if (mainMenu_Rewards != null)
        {
            mainMenu_Rewards.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["header-menu"]["rewards"]);
        }

        if (mainMenu_MyAccount != null)
        {
            mainMenu_MyAccount.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["gnb"]["account"]);
        }

        if (subMenu_Cashier != null)
        {
            subMenu_Cashier.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["gnb"]["cashier"]);
        }

        if (mainMenu_Promotions != null)
        {
            mainMenu_Promotions.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["header-menu"]["promotions"]);
        }

        if (mainMenu_Settings != null)
        {
            mainMenu_Settings.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["header-menu"]["options"]);
        }
        if (mainMenu_Help != null)
        {
            mainMenu_Help.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["header-menu"]["help"]);
        }
    }

    /// <summary>
    /// Builds the empty restriction skeleton so the nested indexing in UpdateMenu finds both the
    /// temporary and permanent objects; a second call does nothing.
    /// </summary>
    private void InitPlayerRestrictions()
    {
        if (playerRestrictions != null)
        {
            return;
        }

        playerRestrictions = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject games = new JSONObject(JSONObject.Type.OBJECT);

        games.AddField("temporary", new JSONObject(JSONObject.Type.OBJECT));
        games.AddField("permanent", new JSONObject(JSONObject.Type.OBJECT));

        playerRestrictions.AddField("games", games);
    }

    /// <summary>
    /// Expects a payload shaped {restrictions:{games:{temporary:{...},permanent:{...}}}}. Temporary
    /// and permanent are each replaced only when present and non-null, so a payload carrying only
    /// permanent keeps the last temporary object. The change takes effect on the next Update
    /// through UpdateMenu.
    /// </summary>
    public void onPlayerRestrictions(JSONObject restrictionsObj)
    {

        if (playerRestrictions == null)
        {
            InitPlayerRestrictions();
        }

        if (restrictionsObj.HasField("restrictions") && restrictionsObj["restrictions"].HasField("games"))
        {
            if (restrictionsObj["restrictions"]["games"].HasField("temporary") && restrictionsObj["restrictions"]["games"]["temporary"] != null)
            {
                playerRestrictions["games"].SetField("temporary", restrictionsObj["restrictions"]["games"]["temporary"]);
            }

            if (restrictionsObj["restrictions"]["games"].HasField("permanent") && restrictionsObj["restrictions"]["games"]["permanent"] != null)
            {
                playerRestrictions["games"].SetField("permanent", restrictionsObj["restrictions"]["games"]["permanent"]);
            }
        }
        
    }

    /// <summary>
    /// Uses the disableGames object from Global preferences when it is present. Otherwise it builds
    /// a table with every listed type set to false, which leaves every game enabled.
    /// </summary>
    public void setDisableGames()
    {
        if (Global.global.preference.HasField("disableGames"))
        {
            disableGames = Global.global.preference["disableGames"];
        }
        else
        {
            disableGames = new JSONObject(JSONObject.Type.OBJECT);
            disableGames.SetField("blackjack", false);
            disableGames.SetField("blitz", false);
            disableGames.SetField("casino", false);
            disableGames.SetField("doubeOrNothing", false);
            disableGames.SetField("holdemCashGames", false);
            disableGames.SetField("jackpots", false);
            disableGames.SetField("noRathole", false);
            disableGames.SetField("omahaAndStud", false);
            disableGames.SetField("slot", false);
            disableGames.SetField("spinToGetIn", false);
            disableGames.SetField("spinToStake", false);
            disableGames.SetField("sports", false);
            disableGames.SetField("tournaments", false);
        }
    }


    /// <summary>
    /// Decides whether the Poker Games row is visible and, when hiding it, also hides its children.
    /// A Poker restriction in either list hides everything. Without a restriction, when
    /// isNextPahseAccount is true the group hides only if holdemCashGames, omahaAndStud, blitz,
    /// tournaments and jackpots are all disabled; otherwise only holdemCashGames and omahaAndStud
    /// need to be disabled. When the group stays shown, only the PokerGames row is set and the
    /// children keep whatever setExpandPokerGames gave them.
    /// </summary>
    public void UpdateMenu()
    {
        // Because && binds tighter than ||, this reads as (temporary has Poker and it is true) or
        // (permanent has Poker and it is true).
        if (playerRestrictions["games"]["temporary"].HasField("Poker") && Format.ToBool(playerRestrictions["games"]["temporary"]["Poker"])
            || playerRestrictions["games"]["permanent"].HasField("Poker") && Format.ToBool(playerRestrictions["games"]["permanent"]["Poker"]))
        {
            //포커 Restrictions 대상이면 3rd Depth 메뉴 모두 숨김
            SetHideWithMenu("PokerGames", true);
            SetHideWithMenu("Holdem", true);
            SetHideWithMenu("Omaha", true);
            SetHideWithMenu("Blitz", true);
            SetHideWithMenu("Tourney", true);
            SetHideWithMenu("SitNGo", true);
            SetHideWithMenu("Jackpots", true);
        }
        else
        {
            if (Global.global.isNextPahseAccount())
            {
                if (getDiableGamesWithType("holdemCashGames")
                   && getDiableGamesWithType("omahaAndStud")
                   && getDiableGamesWithType("blitz")
                   && getDiableGamesWithType("tournaments")
                   && getDiableGamesWithType("jackpots"))
                {
                    //포커 Restrictions 대상이 아니지만 disable이면 3rd Depth 메뉴 모두 숨김
                    SetHideWithMenu("PokerGames", true);
                    SetHideWithMenu("Holdem", true);
                    SetHideWithMenu("Omaha", true);
                    SetHideWithMenu("Blitz", true);
                    SetHideWithMenu("Tourney", true);
                    SetHideWithMenu("SitNGo", true);
                    SetHideWithMenu("Jackpots", true);
                }
                else
                {
                    SetHideWithMenu("PokerGames", false);
                }
            }
            else
            {
                // Example: with holdemCashGames true and omahaAndStud false the group stays shown.
                // With both true it hides along with Holdem and Omaha, while Blitz, Tourney, Sit &
                // Go and Jackpots are left untouched in this branch.
                if (getDiableGamesWithType("holdemCashGames") && getDiableGamesWithType("omahaAndStud"))
                {
                    //포커 Restrictions 대상이 아니지만 disable이면 3rd Depth 메뉴 모두 숨김
                    SetHideWithMenu("PokerGames", true);
                    SetHideWithMenu("Holdem", true);
                    SetHideWithMenu("Omaha", true);
                }
                else
                {
                    SetHideWithMenu("PokerGames", false);
                }
            }

        }
    }

    /// <summary>
    /// Maps a menu key to its row and makes the row inactive when disable is true. Unknown keys and
    /// rows that were never created are ignored. Keys here, such as Omaha and SitNGo, differ from
    /// the disabled-game type names.
    /// </summary>
    private void SetHideWithMenu(string menu, bool disable)
    {
        switch (menu)
        {
            case "PokerGames":
                if (mainMenu_PokerGames != null)
                {
                    mainMenu_PokerGames.gameObject.SetActive(!disable);
                }
                break;
            case "Holdem":
                if (subMenu_Holdem != null)
                {
                    subMenu_Holdem.gameObject.SetActive(!disable);
                }
                    
                break;
            case "Omaha":
                if (subMenu_Omaha != null)
                {
                    subMenu_Omaha.gameObject.SetActive(!disable);
                }
                    
                break;
            case "Blitz":
                if (subMenu_Blitz != null)
                {
                    subMenu_Blitz.gameObject.SetActive(!disable);
                }
                    
                break;
            case "Tourney":
                if (mainMenu_Tourney != null)
                {
                    mainMenu_Tourney.gameObject.SetActive(!disable);
                }
                    
                break;
            case "SitNGo":
                if (mainMenu_SitNGo != null)
                {
                    mainMenu_SitNGo.gameObject.SetActive(!disable);
                }
                    
                break;
            case "Jackpots":
                if (mainMenu_Jackpots != null)
                {
                    mainMenu_Jackpots.gameObject.SetActive(!disable);
                }
                break;
        }
    }


    /// <summary>
    /// Returns true only for the Poker key when a restriction is active; any other key, or a
    /// missing restriction table, gives false.
    /// </summary>
    private bool CheckRestrictions(string menu)
    {
        if (playerRestrictions == null)
        {
            return false;
        }

        if (menu == "Poker")
        {
            return getRestrictionsForMenu(menu);
        }

        return false;
    }
    

	/// <summary>
	/// Ors the temporary and permanent Poker flags after checking that each level exists. Temporary
	/// false with permanent true returns true, and a table with no games field returns false.
	/// </summary>
	private bool getRestrictionsForMenu(string menu)
	{
		bool isRestriction = false;

		if (playerRestrictions.HasField("games"))
		{
			if (playerRestrictions["games"].HasField("temporary") && playerRestrictions["games"]["temporary"] != null)
			{
				if (menu == "Poker" && playerRestrictions["games"]["temporary"].HasField("Poker"))
				{
					isRestriction = isRestriction || Format.ToBool(playerRestrictions["games"]["temporary"]["Poker"]);
				}
			}

			if (playerRestrictions["games"].HasField("permanent") && playerRestrictions["games"]["permanent"] != null)
			{
				if (menu == "Poker" && playerRestrictions["games"]["permanent"].HasField("Poker"))
				{
					isRestriction = isRestriction || Format.ToBool(playerRestrictions["games"]["permanent"]["Poker"]);
				}
			}
		}

		return isRestriction;
	}

    /// <summary>
    /// Loads the disabled-game table on first use, then reads the flag for the given type. A type
    /// absent from the table returns false, so its row counts as enabled.
    /// </summary>
    private bool getDiableGamesWithType(string type)
    {
        if (disableGames == null)
        {
            setDisableGames();
        }

        if (disableGames.HasField(type))
        {
            return Format.ToBool(disableGames[type]);
        }

        return false;
    }

}
