/*
 * Keeps one table's seat-area state in step with rail table usage in cash games.
 * checkAndUpdateRailTable reads the last ticket use time and the oldest ticket time from the
 * table's gameModel. From them it derives whether the rail table view is active and whether
 * joining is restricted, and the seconds left for each. It pushes changes to PlayView, redraws the
 * button through updateRailTableButton and, while the user is unseated, schedules itself again
 * every 10 seconds through a coroutine stored in the model. setRailTableTicketInfo feeds new
 * ticket data into the same fetch-result path.
 */
using UnityEngine;
using System.Collections;
using Poker.General.Definition;

public class CtrUiSeat : MonoBehaviour {

    /// <summary>
    /// Singleton set in Awake; the coroutines below run on this component, so its GameObject must
    /// stay active for the timers to fire.
    /// </summary>
    public static CtrUiSeat ctrUiSeat		= null;


	void Awake() {

        ctrUiSeat     = this;
	}


    // 플레이어 영역 - 캐시게임 View Players 조건일 때 : 좌석 입장 유저는 로컬카드 정보가 들어오지 않으므로 유저 수만 갱신해준다.
    public void updateViewGetCardCondition (int channel) {

        // Only cash games that are not rush poker reach PlayView; other tables return with no
        // change.
        if (lib_pokerrule.pokerrule.isCashGame(channel) == false || lib_pokerrule.pokerrule.isRushPoker(channel)) {
            return;
        }

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().updateViewGetCardCondition();
    }


    // 카드 분배 전이면서 캐시 게임일 경우 true
    public bool isNotGetCardsCashGame (int channel) {

        // Example: a cash, non-rush table with isGetCard false returns true. The same table after
        // cards are dealt, or any rush or non-cash table, returns false.
        if (lib_pokerrule.pokerrule.isCashGame(channel) && lib_pokerrule.pokerrule.isRushPoker(channel) == false) {
            if (Kpoker.kpoker.gView [channel].GetComponent <gameModel> ().isGetCard == false) {
                return true;
            }
        }

        return false;
    }

	// 베드뱃 팝업체크
	public void checkForPostBetPopup(int channel)
	{
	}

	// 대기자 칸에 있을시 switchtable통해 들어왔을 때 대기자 칸에서 대기 취소함.
	public void checkAndLeaveWaitList (int channel)
	{
		if(!Global.global.isNextPahseAccount())
			return;
		
		// 착석한 경우, 대기자가 없을경우 패스 
		if(Kpoker.kpoker.gView [channel].GetComponent <gameModel> ().mySeat < 0 && Kpoker.kpoker.gView [channel].GetComponent <gameModel> ().isWaitNumber > 0)
		{
			// Sent only while the user holds no seat (mySeat below 0) and has a positive wait
			// number; otherwise nothing is sent.
			GamesApiConnect.gamesApiConnect.sendMessage_Unjoin(channel);
		}
	}


	// 캐시 여부를 체크 후 레일테이블 관련 정보 갱신 및 버튼 처리 
	public void checkAndUpdateRailTable(int channel)
	{
		if(!Global.global.isNextPahseAccount())
			return;
		
		// 해당 조건 아니면 패스 
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isObserved || !lib_pokerrule.pokerrule.isCashCategory(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().category) || lib_pokerrule.pokerrule.isRushPoker(channel))
		{
			return;
		}

		// 타이머 끊기 
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableTimer != null)
		{
			// Stopping the previous timer keeps one pending re-check per table; without it, each
			// call would add another 10-second loop.
			StopCoroutine(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableTimer);
		}
			
		bool railTableViewUsing = false;
		bool restrictedJoinTable = false;

		// An empty use time leaves both flags false, so the view counts as unused and joining as
		// unrestricted.
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableUsedTime != "") 
		{
			long diffTime = DateFormat.getDiffSecToNow(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableUsedTime);
			// Both flags compare the same elapsed value against two different timeouts from
			// PokerModel.
			railTableViewUsing = (diffTime < PokerModel.kpokerModel.railTableViewExpireTimeout);
            restrictedJoinTable = (diffTime < PokerModel.kpokerModel.railTableRestrictedJoinTableTimeout);

			// 레일테이블 관련 항목 갱신 
			Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableViewExpireTime = Mathf.FloorToInt((float)((PokerModel.kpokerModel.railTableViewExpireTimeout - 
                  DateFormat.getDiffSecToNow(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableUsedTime)) / 1000));	

			// The remaining value is (timeout minus elapsed) divided by 1000 and floored. For
			// example, a timeout of 600000 with 150000 elapsed gives 450. Once the timeout has
			// passed, the result is negative and is clamped to 0 here.
			if( Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableViewExpireTime < 0)
			{
				Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableViewExpireTime = 0;
			}

			// Same derivation for the join restriction, also clamped to 0 below.
			Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraJoinRestictionExpireTime = Mathf.FloorToInt((float)((PokerModel.kpokerModel.railTableRestrictedJoinTableTimeout - 
                  DateFormat.getDiffSecToNow(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableUsedTime)) / 1000));

			if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraJoinRestictionExpireTime < 0)
			{
				Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraJoinRestictionExpireTime = 0;
			}
		}


		// 가장오래된 레일테이블 관련 항목 갱신 
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().longestUsedGetTime != "") 
		{
			// Counts down from the oldest ticket time against the view timeout. A negative result
			// is not clamped: a ticket refetch is scheduled 10 seconds later, and
			// updateRailTableButton treats the value as not positive.
			Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraChargeTime = Mathf.FloorToInt((float)((PokerModel.kpokerModel.railTableViewExpireTimeout - 
                   DateFormat.getDiffSecToNow(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().longestUsedGetTime)) / 1000));

			if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraChargeTime < 0)
			{
				StartCoroutine(callFetchRailTableTickets (channel));
			}
		}
		else
		{
			// 충전될 시간이 남지 않았으므로 0
			Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraChargeTime = 0; 
		}


		// 로비에서 캐시플레이 하면 레일테이블체크후 캐시플레이 버튼 막을필요 없이 화면가려짐 레일테이블버튼 클릭시 체크해서 막아주고
		// 게임참여 버튼있는건지 풀링인게임인지, 착석한 상태인지 관찰중인 상태인지 체크해서 표시해줄지 말지 체크해주도로
		if(railTableViewUsing != Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isRailTableViewUsing) 
		{
			// 레일테이블 사용 변경 시 레일테이블 사용중에 착석하기를 눌러서 착석했을 경우 모바일 판돈팅 화살표가 밑으로 내려옴 
			// 해당 부분 transform만 사용하던 것을 각 오브젝트의 bool을 이용하여 조건으로 설정하도록 함. 
			Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isRailTableViewUsing  = railTableViewUsing;
			// The model flag is written before this call, and the earlier guard already limits
			// this path to cash non-rush tables.
			updateViewGetCardCondition(channel);
		}

		// Runs only on the change from restricted to unrestricted: it hides the notice and calls
		// the wait list button handler for this channel.
		if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRestrictedJoinTable == true &&
				restrictedJoinTable == false)
		{
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().railTableView.GetComponent<RailTableView>().showRailTableNotice(false, 0, 0);
			// 레일테이블 공개석 판돈팅의 경우 weight default 주기 위해 추가
			CtrUI.ctrUI.OnWaitlistButton(channel);
		}
			
		// Compares against the old stored value, which is why both model flags are written only
		// after these checks.
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isRestrictedJoinTable != restrictedJoinTable) 
		{ 
			// 캐시게임의 경우에는 각테이블별 마지막 레일테이블 사용시간에따라 테이블별
			// 남은 시간이 다르므로 계속 해당 부분을 체크해줌 
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setJoinRestriction(restrictedJoinTable);
		}

		Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isRailTableViewUsing  = railTableViewUsing;
		// updateRailTableButton, called next, reads these new flags, so it must come after them.
		Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isRestrictedJoinTable = restrictedJoinTable;

		// 레일 테이블 티켓 갯수에 따른 처리 
		updateRailTableButton(channel);

		// 착석하지 않았을 경우만 체크 
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().mySeat < 0)
		{
			// Seated users get no further timer. The handle is kept in the model so the next call
			// can stop it.
			Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableTimer = StartCoroutine(callCheckAndUpdateRailTable(channel));
		}
	}


	/// <summary>
	/// Waits 10 seconds, then reruns the check. Any exception is discarded, and because
	/// rescheduling is the last step of checkAndUpdateRailTable, a check that throws ends the loop
	/// for that table.
	/// </summary>
	private IEnumerator callCheckAndUpdateRailTable(int channel)
	{
		yield return new WaitForSeconds(10);

		try
		{
			checkAndUpdateRailTable(channel);
		}
		catch (System.Exception)
		{	
		}
	}

	/// <summary>
	/// Waits 10 seconds, then requests the table's tickets. The callback copies the table's
	/// railTableTickets into Global.global, and exceptions raised while sending are discarded.
	/// </summary>
	private IEnumerator callFetchRailTableTickets(int channel)
	{
		yield return new WaitForSeconds(10);

		try
		{
			GamesApiDataSet.gamesApiDataSet.sendMessage_FetchRailTableTickets (channel, 
                () => {
					Global.global.railTableTickets = Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableTickets.Copy();
					return;
				});
		}
		catch (System.Exception)
		{		
		}
	}

	// 레일테이블 버튼 업데이트 
	public void updateRailTableButton(int channel)
	{
		if(!Global.global.isNextPahseAccount())
			return;

		// 해당 조건 아니면 패스 
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isObserved || !lib_pokerrule.pokerrule.isCashCategory(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().category) || lib_pokerrule.pokerrule.isRushPoker(channel) || Kpoker.kpoker.gView[channel].GetComponent <GameView>().playerView.GetComponent <PlayView>().getSeatPlayerCountWithoutReserved() < 1)
		{
			// Besides the checks shared with checkAndUpdateRailTable, a table with no seated
			// players (reserved seats excluded) leaves the button as it is.
			return;
		}

		// 레일테이블을 남은 티켓이 없을 경우는 키고 다시 시간이 흘러 레일테이블을 사용할 수 없어 꺼질 경우 
		if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().mySeat >= 0 || Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableTickets.Count == 0)
		{
			// 착석했거나 남은 레일 테이블 티켓이 없을 경우에는 숨김 
			Kpoker.kpoker.gView[channel].GetComponent <GameView>().padView.GetComponent <padViewController>().railTableView.GetComponent <RailTableView>().showRailTableBtn (false, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableTicketCnt, "Default", 0);
            // A seated user or an empty ticket list hides the button and notice, deactivates the
            // rail table view and lifts the join restriction in PlayView, whatever the timers say.
            Kpoker.kpoker.gView[channel].GetComponent <GameView>().padView.GetComponent <padViewController>().railTableView.GetComponent <RailTableView>().showRailTableNotice (false, 0, 0);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().railTableView.GetComponent<RailTableView>().gameObject.SetActive(false);
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setJoinRestriction(false);

            return;
		}

		// When the view is not in use, the mode string picks the button layout: WithNotice while
		// joining is restricted, WithJoinWaiting when the join waiting list button shows,
		// otherwise Default.
		if (Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().isRailTableViewUsing == false) 
		{
			string viewMode = "Default";

			if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().isRestrictedJoinTable) 
			{
				// 이시간 동안은 참여버튼 막고 코인 회수 한다는 처리 
				viewMode = "WithNotice";
				// The notice gets 0 as the view time and the remaining restriction seconds as its
				// third argument.
				Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().railTableView.GetComponent <RailTableView> ().showRailTableNotice (true, 0, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraJoinRestictionExpireTime);
			}
			else if(Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().isShowJoinWaitingListButton())
			{
				viewMode = "WithJoinWaiting";
				Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().railTableView.GetComponent <RailTableView> ().showRailTableNotice (false, 0, 0);
			}
			else 
			{
				Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().railTableView.GetComponent <RailTableView> ().showRailTableNotice (false, 0, 0);
			}


			// A positive extraRailTableTicketCnt shows the button with that count. With no count
			// but a positive extraChargeTime, the button shows with that countdown; otherwise it
			// is hidden in Default mode. For example, a count of 0 with a charge time of 120 takes
			// the middle branch.
			if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableTicketCnt > 0)
			{
				Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().railTableView.GetComponent <RailTableView> ().showRailTableBtn (true, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableTicketCnt, viewMode, 0);
			}
			else if(Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraChargeTime > 0)
			{
				Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().railTableView.GetComponent <RailTableView> ().showRailTableBtn (true, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableTicketCnt, viewMode, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraChargeTime);
			}
			else
			{
				Kpoker.kpoker.gView [channel].GetComponent <GameView> ().padView.GetComponent <padViewController> ().railTableView.GetComponent <RailTableView> ().showRailTableBtn (false, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableTicketCnt, "Default", 0);
				return;
			}
		} 
		else
		{
			// 레일테이블 뷰 사용 중 
			Kpoker.kpoker.gView[channel].GetComponent <GameView>().padView.GetComponent <padViewController>().startDownSButtons();
			// While the view is in use, the notice shows both remaining times and the button stays
			// hidden.
			Kpoker.kpoker.gView[channel].GetComponent <GameView>().padView.GetComponent <padViewController>().railTableView.GetComponent <RailTableView>().showRailTableNotice (true, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableViewExpireTime, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraJoinRestictionExpireTime);
			Kpoker.kpoker.gView[channel].GetComponent <GameView>().padView.GetComponent <padViewController>().railTableView.GetComponent <RailTableView>().showRailTableBtn (false, Kpoker.kpoker.gView[channel].GetComponent <gameModel>().extraRailTableTicketCnt, "Default", 0);
		}
	}


	/// <summary>
	/// Stores the tickets on the table model, then wraps a copy under a "tickets" field and hands
	/// it to receiveMessage_FetchRailTableTicketsResult. Pushed ticket data thus goes through the
	/// same handler as a fetched result, and a null view or null tickets returns before anything
	/// changes.
	/// </summary>
	public void setRailTableTicketInfo (int channel, JSONObject railTableTickets)
	{
		if(!Global.global.isNextPahseAccount())
			return;
		
		if(Kpoker.kpoker.gView[channel] == null || railTableTickets == null)
		{
			return;
		}
				
		// 연동 로직 
		Kpoker.kpoker.gView[channel].GetComponent <gameModel>().railTableTickets = railTableTickets;

		JSONObject response = new JSONObject();
		response.AddField("tickets", railTableTickets.Copy());

		GamesApiDataSet.gamesApiDataSet.receiveMessage_FetchRailTableTicketsResult(channel, response);
	}
}
