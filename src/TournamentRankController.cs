/*
 * Holds the text fields of one ranking row and lets the ranking panel swap the bounty and flight
 * columns and move the rank value sideways.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentRankController : MonoBehaviour {

    public Text player;
    public Text rank;
    public Text bounty;
    public Text flight;
    public Text chips;

    void Start(){

    }

    void Update(){
        
    }

    public void toggleBounty(){
        // Flips both active states, so whichever of the two columns was showing is swapped for the
        // other.
        this.bounty.gameObject.SetActive(!this.bounty.gameObject.activeSelf);
        this.flight.gameObject.SetActive(!this.flight.gameObject.activeSelf);
    }

    public void adjustRankValuePosX(int amount){
        this.rank.transform.position = new Vector2((this.rank.transform.position.x + amount), this.rank.transform.position.y);
    }
}
