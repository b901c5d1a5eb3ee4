/*
 * Sets a prize box's TextMeshPro label text when given non-empty text, and always hides the label
 * so it can fade in later.
 */
using UnityEngine;
using TMPro;
using BestHTTP.SocketIO3;
using UnityEngine.UI;

public class MysteryBountyKoVillainPrizeBoxController : MonoBehaviour
{
    private readonly float opacityGap = 2f;
    
    public Transform prize;
    public void initPrizeBox(string displayPrize="")
    {
        if(displayPrize!=""){
            prize.GetComponent<TextMeshPro>().SetText(displayPrize);
        }
        prize.gameObject.SetActive(false);  
    }    
  
}
