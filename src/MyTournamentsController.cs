/*
 * Lists the tournaments the player is registered in as rows under contents. Enabling the component
 * asks SocketController's socket manager to fetch registered games. OnRegisteredTournamentGames
 * then merges the seven category lists it receives, filters them and instantiates one
 * MyTournamentsRow per remaining game. registeredGames doubles as a guard: once it is set, later
 * calls are ignored until OnDisable destroys the rows and resets it to null, so each enable builds
 * the list at most once. Start calls UpdateSkinColor to tint the background images.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MyTournamentsController : MonoBehaviour
{
    /// <summary>
    /// The seven category lists are kept as received; only their merged form in registeredGames is
    /// iterated.
    /// </summary>
    private List<JSONObject> registeredSngGames;
    private List<JSONObject> registeredScheduledGames;
    private List<JSONObject> registeredSngRunningGames;
    private List<JSONObject> registeredScheduledRunningGames;
    private List<JSONObject> registeredBlitzSatelliteGames;
    private List<JSONObject> registeredPooledGames;
    private List<JSONObject> registeredPooledRunningGames;
    private List<JSONObject> registeredGames;
    public RectTransform contents;
    public RectTransform scrollRect;
    public RectTransform myTournamentRow;
    /// <summary>
    /// Rows created by OnRegisteredTournamentGames, then destroyed and cleared in OnDisable.
    /// </summary>
    List<RectTransform> myTournamentsInstanceList = new List<RectTransform>();
    // Start is called before the first frame update
    void Start()
    {
        UpdateSkinColor();
    }
    void OnEnable()
    {
        SocketController.socketManager.fetchRegisteredGames();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnDisable()
    {
        if (registeredGames != null)
        {
            registeredGames.Clear();
            // Setting this to null, not just clearing it, reopens the guard in
            // OnRegisteredTournamentGames for the next enable.
            registeredGames = null;
        }
        for (int i = 0; i < myTournamentsInstanceList.Count; i++)
        {
            Destroy(myTournamentsInstanceList[i].gameObject);
        }
        myTournamentsInstanceList.Clear();
    }
    
    public void OnRegisteredTournamentGames(List<JSONObject> _registeredSngGames, List<JSONObject> _registeredScheduledGames, List<JSONObject> _registeredSngRunningGames, List<JSONObject> _registeredScheduledRunningGames, List<JSONObject> _registeredBlitzSatelliteGames, List<JSONObject> _registeredPooledGames, List<JSONObject> _registeredPooledRunningGames)
    {
        // Data arriving while this object is inactive is dropped; activeSelf checks only this
        // object's own flag, not its parents'.
        if (! gameObject.activeSelf)
        {
            return;
        }
        // 일리있는 설계는 아니지만.. event timing작업에서 서버 호출 최적화 목적으로 add 합니다.
        if (registeredGames != null) // already init data.
        {
            return;
        }
        registeredSngGames = _registeredSngGames;
        registeredScheduledGames = _registeredScheduledGames;
        registeredSngRunningGames = _registeredSngRunningGames;
        registeredScheduledRunningGames = _registeredScheduledRunningGames;
        registeredBlitzSatelliteGames = _registeredBlitzSatelliteGames;
        registeredPooledGames = _registeredPooledGames;
        registeredPooledRunningGames = _registeredPooledRunningGames;

        // Union keeps first-seen order and drops entries that are equal under JSONObject's
        // equality, so an entry repeated across lists yields one row; sit-and-go games come first
        // and pooled running games last.
        registeredGames = registeredSngGames.Union(registeredScheduledGames).ToList().Union(registeredSngRunningGames).ToList().Union(registeredScheduledRunningGames).ToList().Union(registeredBlitzSatelliteGames).ToList().Union(registeredPooledGames).ToList().Union(registeredPooledRunningGames).ToList();
        for (int i = 0; i < registeredGames.Count; i++)
        {
            if (Format.ToString(registeredGames[i]["playType"]) == "Cash")
                continue;

            // Tournament entries carrying an empty entryIndexes array are skipped; entries without
            // the field are kept.
            if (!Format.ToString(registeredGames[i]["playType"]).Equals("Cash") && registeredGames[i].HasField("entryIndexes") && registeredGames[i]["entryIndexes"].Count == 0)
                continue;

            // Blitz Satellite flag
            if (Format.ToString(registeredGames[i]["playType"]) == "SitGo" && Format.indexOf(registeredGames[i]["displayGroup"], "Zone") >= 0)
            {
                registeredGames[i].AddField("isBlitzSatellite", true);
            }
            RectTransform instance = Instantiate(myTournamentRow);
            instance.transform.SetParent(contents.GetComponent<Transform>());
            instance.localScale = new Vector2(contents.localScale.x, contents.localScale.y);
            instance.GetComponent<MyTournamentsRow>().setDataSet(registeredGames[i]);
            myTournamentsInstanceList.Add(instance);
        }
    }
    public void UpdateSkinColor()
    {
        // Tinting happens only once the global color config is loaded; the fallback hex is used
        // when colorConfig lacks a common section.
        if (Global.global != null && Global.global.colorConfig != null)
        {
            string hightlight = "#102544";
            if (Global.global.colorConfig.HasField("common"))
            {
                hightlight = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }
            contents.GetComponent<Image>().color = (Color32)Format.ParseColor32(hightlight);
            scrollRect.GetComponent<Image>().color = (Color32)Format.ParseColor32(hightlight);
        }
    }
}
