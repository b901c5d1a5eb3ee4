using UnityEngine;
using UnityEngine.UI;

public class WaitingToStartRow : MonoBehaviour
{
    public RectTransform title;
    private JSONObject item;
    public Button btnFrame;
    // Start is called before the first frame update
    void Start()
    {
        btnFrame.onClick.AddListener(() => OnClickRow());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Must be called before the row can be tapped, since OnClickRow reads the stored item.
    /// </summary>
    public void setDataSet( JSONObject _item){
        item = _item;
        title.GetComponent<TMPro.TextMeshProUGUI>().SetText(Format.ToString(_item["title"]["text"]));
    }
    public void OnClickRow(){
        CommonUiLoading.loading.spinOn();
        // Withdraws exactly one entry for this row's game number; the spinner was turned on just
        // before, so the response handler is expected to turn it off.
        ws_tournament.wtournament.unJoinForMultiEntries(Format.ToInt(item["gameNumber"]), 1);
    }
}
