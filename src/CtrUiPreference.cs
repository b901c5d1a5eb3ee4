/*
 * Decides whether the all-in live result option applies to a table, from its game type, limit type
 * and the stored general preference.
 */
using UnityEngine;

public class CtrUiPreference : MonoBehaviour {

    public static CtrUiPreference ctrUiPreference		= null;


    void Awake() {

        ctrUiPreference     = this;
    }


    // 환경설정 - 올인 실시간 결과 설정 영역
    public bool IsAllInExperience(int channel)
    {
        JSONObject preference = Global.global.preference;

        if (lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType) ||
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "fixed")
        {
            return false;
        }

        // Missing preference fields count as enabled, so only an explicit allin-experience value
        // that Format.ToBool reads as false turns it off.
        return (!preference.HasField("general") || !preference["general"].HasField("game-options") ||
        !preference["general"]["game-options"].HasField("allin-experience") || Format.ToBool(preference["general"]["game-options"]["allin-experience"]));
    }
}
