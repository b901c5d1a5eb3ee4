/*
 * Runs the header bar of a poker table screen. It sizes the canvas for the screen and shows the
 * player's cash balance. It swaps the avatar for a close button when the player is seated. On an
 * iPhone (not an iPad) it moves the header controls down. goLobby reads the active table's models
 * to choose which lobby view and filters the intro scene opens on, saves them in Global, stops
 * table sounds and loads "IntroScene". goSettings records the current cash table first and then
 * goes through the same path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TableInfoViewController : MonoBehaviour
{
    public UnityEngine.UI.Text currentHand;
    public UnityEngine.UI.Text lastHand;
    public UnityEngine.UI.Text avatarBalanceText;
    public RectTransform homeButton;
    public RectTransform avatar;
    public RectTransform xButton;
    public RectTransform multiTableBarView;
    public RectTransform tableNameArea;
    
    /// <summary>
    /// Static handle to the live instance. It is null until Start runs, and it points to whichever
    /// instance ran Start last.
    /// </summary>
    public static TableInfoViewController tableInfoViewController;

    // Use this for initialization
    void Start()
    {
        UpdateViewWithReferenceResolution();
        OnUpdatedBalance();
        // The handle is set after the first balance update, so the instance is not reachable
        // through it until sizing and balance are done.
        tableInfoViewController = this;

        relocateObjectsOnIPhone();
    }

    /// <summary>
    /// The reference width comes from Common, and the reference height is fixed at 600. The method
    /// needs a CanvasScaler on the same GameObject; without one, GetComponent gives null and the
    /// assignment throws.
    /// </summary>
    void UpdateViewWithReferenceResolution()
    {
        float height = Screen.height;
        float width = Screen.width;
      
        int referenceWidthForGC = Common.getCanvasReferenceWidthForGC();
        this.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(referenceWidthForGC, 600f);
    }

    public void goLobby()
    {
        // gameChannel indexes gView; a negative value means no table is active.
        int tableChannel = Kpoker.kpoker.gameChannel;

        // Stops each of seven table sounds that is still playing before the scene changes.
        if( lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.COMMON_ALLIN)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.COMMON_ALLIN);
        }

        if (lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.FINAL_TABLE)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.FINAL_TABLE);
        }

        if (lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.POT_BET)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.POT_BET);
        }

        if (lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.HOLDEM_CHECK)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.HOLDEM_CHECK);
        }

        if (lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.HOLDEM_RAISE)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.HOLDEM_RAISE);
        }

        if (lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.HOLDEM_FOLD)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.HOLDEM_FOLD);
        }

        if (lib_sound.sound.isSoundPlaying((int)lib_sound.SOUND.HOLDEM_BET)) {
            lib_sound.sound.stopSound((int)lib_sound.SOUND.HOLDEM_BET);
        }


        // The checks run top to bottom and the first match wins. A negative channel or a missing
        // view goes straight to CashGames. A blitz satellite is caught before any category test,
        // and "rush" only counts when the channel is not a tournament.
        if ((tableChannel < 0) || (Kpoker.kpoker.gView[tableChannel] == null))
        {
            Global.global.targetIntroView = LobbyMenu.CashGames;
        }
        else if (Kpoker.kpoker.gView[tableChannel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            Global.global.targetIntroView = LobbyMenu.SngGames;
        }
        else if ((lib_pokerrule.pokerrule.isTournament(tableChannel) == false) && (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().category == "rush"))
        {
            Global.global.targetIntroView = LobbyMenu.BlitzGames;
        }
        else if (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().category == "cash")
        {
            // A Hold'em cash table also sets the lobby limit filter. "fixed" gives "Fixed Limit",
            // "pot" gives "Pot Limit", and any other limitType becomes "No Limit".
            if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameType))
            {
                Global.global.targetIntroView = LobbyMenu.CashGames;
                
                Global.global.selectedPlayView = LobbyMenu.CashGames;
                if (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().limitType == "fixed")
                {
                    Global.global.selecedLimitType = "Fixed Limit";
                }
                else if (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().limitType == "pot")
                {
                    Global.global.selecedLimitType = "Pot Limit";
                }
                else {
                    Global.global.selecedLimitType = "No Limit";
                }
            }
            else {
                // Every non-Hold'em cash game, stud included, opens the OmahaGames view. A game
                // type that matches none of the checks below is labelled "7Stud H/L".
                Global.global.targetIntroView = LobbyMenu.OmahaGames;

                Global.global.selectedPlayView = LobbyMenu.OmahaGames;
                if (lib_pokerrule.pokerrule.isOmahaHi(Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameType))
                {
                    Global.global.seletedGameType = "Omaha";
                }
                else if (lib_pokerrule.pokerrule.isOmahaHiLo(Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameType))
                {
                    Global.global.seletedGameType = "Omaha H/L";
                }
                else if (lib_pokerrule.pokerrule.is5CardOmahaHi(Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameType))
                {
                    Global.global.seletedGameType = "5Card Omaha";
                }
                else if (lib_pokerrule.pokerrule.is5CardOmahaHiLo(Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameType))
                {
                    Global.global.seletedGameType = "5Card Omaha H/L";
                }
                else if (lib_pokerrule.pokerrule.is7CardHi(Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameType))
                {
                    Global.global.seletedGameType = "7Stud";
                }
                else {
                    Global.global.seletedGameType = "7Stud H/L";
                }
            }
        }
        else if (Kpoker.kpoker.gView[tableChannel].GetComponent<tournamentModel>().isJackpot)
        {
            Global.global.targetIntroView = LobbyMenu.Jackpots;
        }
        else if (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().category == "sit-and-go")
        {
            // Sit-and-go and scheduled tables both open BigLobby preselected on this game's
            // number. Only the tournament type string differs.
            Global.global.selectedBigLobbyGameNumber = Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameNumber;
            Global.global.selectedBigLobbyTournamentType = "SitGo";
            Global.global.targetIntroView = LobbyMenu.BigLobby;
        }
        else if (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().category == "scheduled")
        {
            Global.global.selectedBigLobbyGameNumber = Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().gameNumber;
            Global.global.selectedBigLobbyTournamentType = "Scheduled";
            Global.global.targetIntroView = LobbyMenu.BigLobby;
        }
        else {
            // Any other category falls back to the cash games lobby.
            Global.global.targetIntroView = LobbyMenu.CashGames;
        }

        // The Global fields written above are what carry the chosen view and filters into the
        // newly loaded scene.
        SceneManager.LoadScene("IntroScene");
    }

    public void goSettings() {

        // The flag is set for every table. Game number, table number, "Cash" and cleared entry
        // indexes are recorded only for cash games that are not rush poker. goLobby then picks the
        // lobby view as usual.
        Global.global.isSettingClicked = true;
        if (lib_pokerrule.pokerrule.isCashGame(Kpoker.kpoker.gameChannel) && (lib_pokerrule.pokerrule.isRushPoker(Kpoker.kpoker.gameChannel) == false))
        {
            Global.global.gameNumber = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().gameNumber;
            Global.global.tableNumber = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().tableNumber;
            Global.global.playType = "Cash";
            Global.global.entryIndexes = null;
        }

        goLobby();
    }

    public void OnUpdatedBalance()
    {
        // Also public, so it can be called again to refresh the text from Global.cashAmount.
        avatarBalanceText.text = Format.ToDollarFormat(Global.global.cashAmount, 1, true);
    }

    /// <summary>
    /// The avatar and the X button are shown one at a time; this pair of methods always sets
    /// opposite states.
    /// </summary>
    public void showXButton()
    {
        avatar.gameObject.SetActive(false);
        xButton.gameObject.SetActive(true);
    }

    public void showAvatar()
    {
         avatar.gameObject.SetActive(true);
        xButton.gameObject.SetActive(false);
    }

    public void toggleXButton()
    {
        int tableChannel = Kpoker.kpoker.gameChannel;

        // Nothing changes when no table is active. A negative mySeat (not seated) shows the
        // avatar, and any seat index shows the X button.
        if ((tableChannel >= 0) && ((Kpoker.kpoker.gView[tableChannel] != null)))
        {
            if (Kpoker.kpoker.gView[tableChannel].GetComponent<gameModel>().mySeat < 0)
            {
                showAvatar();
            }
            else {
                showXButton();
            }
        }

    }

    public void openPopUpForCloseTable()
    {
        // Hands straight to Kpoker.closeTable; no popup is built in this class.
        Kpoker.kpoker.closeTable();
    }

    public string GetStakesText(int channel) {
		// A zero maxStakes falls back to the big blind, and a zero minStakes falls back to the
		// small blind. For example, minStakes 0, sblind 50, maxStakes 0 and bblind 100 give 50 and
		// 100, joined as "min / max". Each part is formatted with a flag for whether mode is
		// "real".
		long maxStake = Kpoker.kpoker.gView[channel].GetComponent<gameModel> ().maxStakes == 0 ? Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().bblindAmount : Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().maxStakes;
		long minStake = Kpoker.kpoker.gView[channel].GetComponent<gameModel> ().minStakes == 0 ? Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().sblindAmount : Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().minStakes;

		string stakesText = "";
		// If either stake is still zero after the fallback, the result is an empty string.
		if(minStake != 0 && maxStake != 0)	
			stakesText = Format.CentFixFormat (minStake, Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().mode == "real") + " / " + Format.CentFixFormat (maxStake, Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().mode == "real");
		return stakesText;
	}


    public void onTableNameAreaClicked()
    {
        // Only the iPhone player on a non-iPad model reacts; every other platform ignores the tap.
        // The tap switches the table names text on the active table's tableView.
        if (Application.platform != RuntimePlatform.IPhonePlayer || SystemInfo.deviceModel.Contains("iPad")) return;

        Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().tableView.GetComponent<tableView>().switchTableNamesText();
    }

    /// <summary>
    /// Called once from Start. Each call moves the home button, X button and avatar down by another
    /// 50 local units, so calling it again would shift them twice. It also asks MultiTableBarView
    /// to move its button and turns on the table name area used by onTableNameAreaClicked.
    /// </summary>
    private void relocateObjectsOnIPhone() {
        if (Application.platform != RuntimePlatform.IPhonePlayer || SystemInfo.deviceModel.Contains("iPad")) return;

        Vector3 homeButtonLocalPos = this.homeButton.localPosition;
        this.homeButton.localPosition = new Vector3(homeButtonLocalPos.x, homeButtonLocalPos.y-50,homeButtonLocalPos.z);  
        
        Vector3 xButtonLocalPos = xButton.localPosition;
        this.xButton.localPosition = new Vector3(xButtonLocalPos.x, xButtonLocalPos.y-50,xButtonLocalPos.z);

        Vector3 avatarLocalPos = avatar.localPosition;
        this.avatar.localPosition = new Vector3(avatarLocalPos.x, avatarLocalPos.y-50, avatarLocalPos.z);
        
        multiTableBarView.GetComponent<MultiTableBarView>().relocateMultiTableBtnOnIPhone();

        this.tableNameArea.gameObject.SetActive(true);
    }
}
