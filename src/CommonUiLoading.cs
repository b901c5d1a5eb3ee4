using UnityEngine;
using UnityEngine.UI;

// 로딩창
public class CommonUiLoading : MonoBehaviour {
    public static CommonUiLoading loading;
    
    public RectTransform loadingPanel;
    public RectTransform dimPanel;

    // Use this for initialization
    private void Awake() {
        loading = this;
    }

    void Start() {
        UpdateViewWithReferenceResolution();
    }
	
	// Update is called once per frame
    private void Update() {
    }

    /// <summary>
    /// set canvasScaler referece resolution
    /// </summary>
    private void UpdateViewWithReferenceResolution() {
        int referenceWidth = Common.getCanvasReferenceWidth();

        // The reference height is fixed at 600 and only the width comes from common settings, so
        // every screen is scaled against that height.
        GetComponent<CanvasScaler>().referenceResolution = new Vector2(referenceWidth, 600f);
    }

    /// <summary>
    /// 로딩창 on
    /// </summary>
    public void spinOn() {
        showDim(true);
        loadingPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 로딩창 off
    /// </summary>
    public void spinOff() {
        showDim(false);
        loadingPanel.gameObject.SetActive(false);
    }

    // show dim
    /// <summary>
    /// 딤 켜기
    /// </summary>
    /// <param name="isEnable"></param>
    public void showDim(bool isEnable) {
        // The plain overload always resets the dim to fully transparent. It still blocks input but
        // shows no shade, which clears any colour set by the other overload.
        dimPanel.GetComponentInChildren<Image>().color = new Color32(0, 0, 0, 0);
        dimPanel.gameObject.SetActive(isEnable);
    }
    
    /// <summary>
    /// 색상이 있는 딤 켜기
    /// </summary>
    /// <param name="isEnable">on/off</param>
    /// <param name="dimColor">dim color</param>
    public void showDim(bool isEnable, string dimColor) {
        // Unlike the plain overload, the colour stays until showDim(bool) is called again. The
        // string has to be something Format.ParseColor32 can read, such as "#000000C8".
        dimPanel.GetComponentInChildren<Image>().color = Format.ParseColor32(dimColor);
        dimPanel.gameObject.SetActive(isEnable);
    }
    
    // is dim
    /// <summary>
    /// 딤 보여지는지 여부 (팝업창등으로 로딩창이 보이지 않는 상황에서도 딤 유무를 알아내 보이고 싶지 않을때 사용가능)
    /// </summary>
    /// <returns></returns>
    public bool isDim() {
        // Reports the dim's own active flag, so it stays true even when a parent is hidden.
        return dimPanel.gameObject.activeSelf;
    }
}
