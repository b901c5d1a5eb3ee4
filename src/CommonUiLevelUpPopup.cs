/*
 * Shows a level-up message panel and hides it once alertTime, counted down each frame by Update,
 * drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonUiLevelUpPopup : MonoBehaviour
{
    public static CommonUiLevelUpPopup levelUpPopup;

    public RectTransform levelUpMsgPanel;
    public Text popupText;

    private string levelUpMsg = "";
    private float alertTime;

    private void Awake() {
        levelUpPopup = this;
    }

    private void Update() {
        if (alertTime > 0) {
            alertTime -= Time.deltaTime;
        }

        // A time of 0 leaves the timer at exactly 0, so the panel stays until SetLevel(false) is
        // called. A time of 3 hides it on the first frame after three seconds.
        if (alertTime < 0) {
            SetLevel(false);
        }
    }

    public void SetLevel(bool isOn, string levelUpMsg = "", int time = 0) {
        if (isOn && !string.IsNullOrEmpty(levelUpMsg)) {
            levelUpMsgPanel.gameObject.SetActive(true);
            this.levelUpMsg = Format.replaceNewLine(levelUpMsg);
            popupText.text = this.levelUpMsg;
            alertTime = time;
        }
        else {
            levelUpMsgPanel.gameObject.SetActive(false);
            this.levelUpMsg = "";
            popupText.text = this.levelUpMsg;
            alertTime = 0;
        }
    }

    /// <summary>
    /// 일정시간이 지나 팝업이 닫기기 때문에 <br/>
    /// 특정 이벤트에 의해 강제로 닫아줘야될때는 해당 함수를 호출해 준다.
    /// </summary>
    public void stopTimersAndAnimations() {
        alertTime = 0;
    }
}
