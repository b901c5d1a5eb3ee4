using BestHTTP.JSON;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Solmerex;
using DG.Tweening;

/// <summary>
/// Handlers for the vote on skipping a tournament break, reached through the static ctrl set in
/// Awake.
/// </summary>
public class GamesApiSyncBreak : MonoBehaviour {

	/// <summary>
	/// Holds the most recently awoken instance, so only one should exist per scene.
	/// </summary>
	public static GamesApiSyncBreak ctrl;
	void Awake() 
	{
        ctrl = this;
	}

	void Start () 
	{

	}

    #region send

	//Send Skip break popup voting
	public void sendMessage_BreakOmissionVote(int channel, bool isWantToOmit) 
	{
	}

    #endregion

    #region receive

    //Receive Skip break vote result
    public void receiveMessage_BreakOmissionVoteResult(int channel, JSONObject payload) 
	{
	}

	//Receive Skip break vote state
	public void receiveMessage_BreakOmissionVoteState(int channel, JSONObject payload) 
	{
	}

	public void updateSkipBreakBtnStatus(int channel) 
	{
	}
    
    #endregion
}
