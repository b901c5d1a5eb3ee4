using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the two text fields for one player row in the players list.
/// </summary>
public class TournamentPlayersController : MonoBehaviour
{
    public Text playerName;
    public Text chipAmount;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
