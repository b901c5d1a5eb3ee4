/*
 * Holds the text fields of one blind-structure and prize-structure row; Start and Update are
 * empty, so no logic runs here.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentStructureDataSetController : MonoBehaviour {

    public Text blindStructureLevel;
    public Text blindStructureBlinds;
    public Text blindStructureAnte;
    public Text blindStructureMinutes;
    public Text prizeStructurePlace;
    public Text prizeStructureAward;

    void Start(){

    }

    void Update(){
        
    }
}
