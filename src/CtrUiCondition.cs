using UnityEngine;

public class CtrUiCondition : MonoBehaviour {

    public static CtrUiCondition ctrUiCondition		= null;


	void Awake() {

        ctrUiCondition     = this;
	}


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


    // 슬래쉬 팟 조건
    public bool isSplashPotEnableCondition(int channel) {

        // The splash pot plays at most once per entry by this user and once per hand; either flag
        // being set blocks it. The channel has no bounds or null check here.
        return !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isSplashPotAniPlayedInTheEntryByMe
                && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isSplashPotAniPlayedInTheHand;
    }
}
