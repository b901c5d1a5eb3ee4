/*
 * Shows a tournament jackpot deal-making prompt with a deal and a no-deal prize breakdown, a
 * decisions counter and a per-second countdown. It reports the player's choice to the tournament
 * API for the parent gameModel's channel. openPopup fills the prize texts and the counter from the
 * models found through Kpoker.kpoker.gView by that channel, and a coroutine reveals the panel and
 * dim after a delay. setTimeout starts a countdown coroutine that restarts itself each second and,
 * on reaching zero, takes the same path as the no-deal button. Closing hides the panel and turns
 * off the dim on the CommonUiLoading on the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CommonUiJackpotDealMakingPopup : MonoBehaviour
{
  /// <summary>
  /// Assigned in Awake, so it refers to the most recently awakened instance.
  /// </summary>
  public static CommonUiJackpotDealMakingPopup popup;

  public RectTransform jackpotDealMakingPopupPanel;

  public RectTransform popupTitle;
  public RectTransform wouldYouMakeADeal;
  public RectTransform dealText;
  public RectTransform dealStructureText;
  public RectTransform noDealText;
  public RectTransform noDealStructureText;
  public RectTransform playerDecisions;
  public RectTransform remainTime;

  /// <summary>
  /// Holds the current countdown step. openTimeCheck replaces it every second, so
  /// stopTimersAndAnimations stops whichever step is waiting at that moment.
  /// </summary>
  private Coroutine jackpotDealMakingPopupCoroutine;

  public int userdicisionCount;
  public bool isOpened = false;
  private bool isUpdated = false;
  private bool isMoving;

  /// <summary>
  /// Seconds left on the countdown; it stays -1 until setTimeout runs.
  /// </summary>
  private int openTime = -1;

  void Awake()
  {
    popup = this;
    // Default labels are filled two seconds after Awake. They are filled only if the language data
    // is loaded by then and the active scene is named GameScene.
    Invoke("setDefaultTexts", 2.0f);
  }

  void Start()
  {
    UpdateSkinColor();
  }

  void Update()
  {
    // While isMoving is set, the panel scale grows by 0.1 each frame until it reaches 1 (0.5, 0.6,
    // ...). It then snaps to exactly 1 and stops, so float rounding cannot leave it slightly off.
    if (isMoving)
    {
      float n = jackpotDealMakingPopupPanel.transform.localScale.x;
      if (n < 1.0f)
      {
        jackpotDealMakingPopupPanel.transform.localScale = new Vector3(n + 0.1f, n + 0.1f, 1);
      }
      else
      {
        jackpotDealMakingPopupPanel.transform.localScale = new Vector3(1, 1, 1);
        isMoving = false;
      }
    }
  }

  public void openPopup()
  {
    isOpened = true;
    userdicisionCount = 0;

    setDealStructure();

    // Passing maxSeat as the remaining count makes the counter start at 0 / maxSeat.
    setRemained(Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<gameModel>().maxSeat);
    // isOpened becomes true at once, but the panel and dim appear only after the three-second wait
    // in _openPopup.
    StartCoroutine(_openPopup());
  }

  public void closePopup()
  {
    isOpened = false;
    jackpotDealMakingPopupPanel.gameObject.SetActive(false);
    GetComponent<CommonUiLoading>().showDim(false);
  }

  public void setTimeout(int time, bool isTrue)
  {
    // Negative times become 30 seconds. Zero is kept and ends the countdown on its first step.
    openTime = (time >= 0) ? time : 30;

    if (isTrue)
    {
      jackpotDealMakingPopupCoroutine = StartCoroutine(openTimeCheck());
    }
  }

  public void stopTimersAndAnimations()
  {
    if (jackpotDealMakingPopupCoroutine != null)
    {
      StopCoroutine(jackpotDealMakingPopupCoroutine);
    }
  }

  /// <summary>
  /// Decisions made are shown as maxSeat minus remained: maxSeat 6 with remained 4 gives 2 / 6.
  /// </summary>
  public void setRemained(int remained)
  {
    playerDecisions.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["jackpotdeal"]["decisions"]) + string.Format("{0}",
      Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<gameModel>().maxSeat - remained) +
      string.Format(" / {0}", Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<gameModel>().maxSeat);
  }

  /// <summary>
  /// Closing the popup counts as declining the deal.
  /// </summary>
  public void onClickCloseBtn()
  {
    onClickNoDealBtn();
  }

  public void onClickDealBtn()
  {
    // Accepting sends true but leaves the panel open.
    GamesApiTournament.gamesApiTournament.sendMessage_DealMakingConfirmation(GetComponentInParent<gameModel>().channel, true);
  }

  public void onClickNoDealBtn()
  {
    closePopup();

    GamesApiTournament.gamesApiTournament.sendMessage_DealMakingConfirmation(GetComponentInParent<gameModel>().channel, false);
  }

  public void setDefaultTexts()
  {
    if (Global.global.langGameView == null || SceneManager.GetActiveScene().name != "GameScene")
    {
      return;
    }

    wouldYouMakeADeal.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["jackpotdeal"]["dealquestion"]);
    dealText.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["jackpotdeal"]["deal1"]);
    noDealText.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["jackpotdeal"]["nodeal1"]);
  }

  public void UpdateSkinColor()
  {
    if (isUpdated == true) return;
    isUpdated = true;
  }

  private void setDealStructure()
  {
    List<JSONObject> prizes = Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<tournamentModel>().jackpotDealPrize;
    long totalPrize = Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<tournamentModel>().prizePool;

    string prizeStr1 = "1st";
    string prizeStr2 = "2nd";
    string prizeStr3 = "3rd";
    string mode = Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<gameModel>().mode;

    string[] prizeArr = new string[6];
    int arrIndex = 0;

    // The values of every prize object are copied in order into prizeArr. Entries 0 to 2 are read
    // as the no-deal split and entries 3 to 5 as the deal split.
    foreach (JSONObject prizeStrings in prizes)
    {
      foreach (string val in prizeStrings.ToDictionary().Values)
      {
        prizeArr[arrIndex] = val;
        arrIndex++;
      }
    }

    // Each ordinal keeps its English default unless the common language data has a non-empty entry
    // for it.
    if (Global.global.langCommonMessage.HasField("GC-ordinal-first") && Format.ToString(Global.global.langCommonMessage["GC-ordinal-first"]) != "" && Format.ToString(Global.global.langCommonMessage["GC-ordinal-first"]) != null)
    {
      prizeStr1 = Format.ToString(Global.global.langCommonMessage["GC-ordinal-first"]);
    }
    if (Global.global.langCommonMessage.HasField("GC-ordinal-second") && Format.ToString(Global.global.langCommonMessage["GC-ordinal-second"]) != "" && Format.ToString(Global.global.langCommonMessage["GC-ordinal-second"]) != null)
    {
      prizeStr2 = Format.ToString(Global.global.langCommonMessage["GC-ordinal-second"]);
    }
    if (Global.global.langCommonMessage.HasField("GC-ordinal-third") && Format.ToString(Global.global.langCommonMessage["GC-ordinal-third"]) != "" && Format.ToString(Global.global.langCommonMessage["GC-ordinal-third"]) != null)
    {
      prizeStr3 = Format.ToString(Global.global.langCommonMessage["GC-ordinal-third"]);
    }

    // Each place gets its fraction times the prize pool, truncated to long. A mode of "real"
    // selects the real-money formatting flag.
    string dealStructureStr = prizeStr1 + " - " + Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(prizeArr[3]) * totalPrize), mode == "real", -1) + " , "
                              + prizeStr2 + " - " + Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(prizeArr[4]) * totalPrize), mode == "real", -1) + " , "
                              + prizeStr3 + " - " + Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(prizeArr[5]) * totalPrize), mode == "real", -1);

    string noDealStructureStr = prizeStr1 + " - " + Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(prizeArr[0]) * totalPrize), mode == "real", -1) + " , "
                              + prizeStr2 + " - " + Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(prizeArr[1]) * totalPrize), mode == "real", -1) + " , "
                              + prizeStr3 + " - " + Format.CentLongFlexFormatWithCent((long)(getPrizeMultiplier(prizeArr[2]) * totalPrize), mode == "real", -1);

    dealStructureText.GetComponent<Text>().text = dealStructureStr;
    noDealStructureText.GetComponent<Text>().text = noDealStructureStr;
  }

  /// <summary>
  /// Turns a fraction string into a multiplier by removing spaces, splitting on '/' and dividing
  /// the two parts. For example, "1 / 4" gives 0.25, so a prize pool of 10000 shows 2500 for that
  /// place.
  /// </summary>
  private float getPrizeMultiplier(string prize)
  {
    string[] prizeArr = new string[2];
    int arrIndex = 0;

    foreach (string value in prize.Replace(" ", "").Split('/'))
    {
      prizeArr[arrIndex] = value;
      arrIndex++;
    }

    return float.Parse(prizeArr[0]) / float.Parse(prizeArr[1]);
  }

  private IEnumerator _openPopup()
  {
    yield return new WaitForSeconds(3.0f);

    jackpotDealMakingPopupPanel.gameObject.SetActive(true);
    GetComponent<CommonUiLoading>().showDim(true);
  }

  IEnumerator openTimeCheck()
  {
    // At zero the popup declines on the player's behalf, closing the panel and sending false.
    if (openTime <= 0)
    {
      onClickNoDealBtn();
      yield break;
    }

    // The text shows the value before it is decremented, so setTimeout(3, true) shows 3, 2 and 1 a
    // second apart and then declines.
    remainTime.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["buy"]["count"]).Replace("%1", (openTime--).ToString());
    yield return new WaitForSeconds(1.0f);

    jackpotDealMakingPopupCoroutine = StartCoroutine(openTimeCheck());
  }
}
