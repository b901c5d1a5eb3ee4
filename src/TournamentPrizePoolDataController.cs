using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the place and award labels for one prize-pool row; it sets no text itself.
/// </summary>
public class TournamentPrizePoolDataController : MonoBehaviour
{
    public Text place;
    public Text award;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
