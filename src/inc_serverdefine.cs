using System.Collections.Generic;
using UnityEngine;

/*
 * Server정의 네임 - 클라이언트 사용 정의 (web, mobile)
 */ 
public class inc_serverdefine : MonoBehaviour {

	// 1.4 UI 버튼 정의
	// 클라이언트(게임뷰)에서 버튼별 액션을 판단.
	// Self Action
	public const string BTN_RE_BUYIN = "Rebuy-In";									// 리바이
	/// <summary>
	/// These strings are sent to or compared with server values, so they must match the server text
	/// exactly.
	/// </summary>
	public const string BTN_RE_DOUBLE_BUYIN = "DoubleRebuy-In";						// 더블 리바이
	public const string BTN_REJOIN = "ReJoin";										// 재참가
	public const string BTN_IMBACK = "ImBack";										// Im Back/Waiting List
	public const string BTN_UNREGISTER = "Unregister";								// 토너먼트 등록 취소
	public const string BTN_ADDON = "AddOn";										// 추가구매
	public const string BTN_WAITLIST = "WaitList";									// 웨이팅 리스트
	public const string BTN_LEAVE_WAITLIST = "LeaveWaitList";						// 웨이팅 리스트 해제
	public const string BTN_REENTER = "ReEnter";									// 다시 들어오기
	public const string BTN_LEAVE_TOURNAMENT = "LeaveTournament";					// 토너먼트 나가기
	public const string BTN_SKIP = "Skip";											// 스킵
	
	// 0.2	Raise List Button
	public const string BTN_NEWHAND = "NewHand";									// 다음 핸드 시작
	public const string BTN_FOLDNOW = "FoldNow";									// 차례를 기다리지 않고 바로 폴드

	// 1.4 UI 버튼 정의
	// 클라이언트(게임뷰)에서 버튼별 액션을 판단.
	// Play Action
	public const string BTN_ACTION_NONE = "None";									// 참가자 액션 해당 없음
	public const string BTN_ACTION_SBLIND = "SmallBlind";							// 스몰 블라인드 액션 
	public const string BTN_ACTION_BBLIND = "BigBlind";								// 빅 블라인드 액션
	public const string BTN_ACTION_POSTBLIND = "PostBlind";							// 블라인드 포스팅
	public const string BTN_ACTION_POSTDEAD = "PostDead";							// 데드 블라인드 포스팅
	public const string BTN_ACTION_BRINGIN = "BringIn";								// 브링인
	public const string BTN_ACTION_CHECK = "Check";									// 체크 액션
	public const string BTN_ACTION_BET = "Bet";										// 베팅 액션
	public const string BTN_ACTION_DOUBLE_BET = "DoubleBet";						// 2배 베팅 액션
	public const string BTN_ACTION_DOUBLE_RAISE = "DoubleRaiseTo";					// 2배 레이즈 액션
	public const string BTN_ACTION_POSTANTE = "PostAnte";							// 앤티
	public const string BTN_ACTION_CALL = "Call";									// 콜
	public const string BTN_ACTION_RAISE = "RaiseTo";								// 레이즈
	public const string BTN_ACTION_FOLD = "Fold";									// 폴드
	public const string BTN_ACTION_ALLIN = "AllIn";									// 올인
	public const string BTN_ACTION_ALLIN_RAISE = "AllInRaise";						// 올인 레이즈
	public const string BTN_ACTION_ALLIN_BET = "AllInBet";							// 올인 베팅
	public const string BTN_ACTION_SHOW_CARDS = "ShowCards";						// 핸드 보기 액션
	public const string BTN_ACTION_MUCKCARDS = "MuckCards";							// 카드 보이지 않는 액션
	public const string BTN_ACTION_NO_SHOW_CARDS = "NoShowCards";					// 쇼다운 SHOW 미실행
	public const string BTN_ACTION_SIT_OUT = "SitOut";								// 잠시 핸드 기다리기
	public const string BTN_ACTION_WAIT_FOR_BBLIND = "WaitForBigBlind";				// 빅 블라인드 대기
	public const string BTN_ACTION_DRAWCARDS = "DrawCards";							// 드로 포커 (카드 교체 액션)
	public const string BTN_ACTION_FOLD_SHOW = "FoldAndShow";						// 폴드 + 쇼 ( 폴드시, 핸드 보여주기 )
	public const string BTN_ACTION_FOLD_STAY = "FoldAndStay";						// 폴드 + 대기 ( 폴드시, 다음 핸드 대기 )
	/// <summary>
	/// Same value as BTN_ACTION_MUCKCARDS, so a comparison on the text cannot tell the two apart.
	/// </summary>
	public const string BTN_ACTION_MUCK_ONE_CARD = "MuckCards";						// 멕 하나의 카드

	public const string BTN_ACTION_CAP = "Cap";										// 캡
	public const string BTN_ACTION_RUN_IT_ONCE = "RunItOnce";						// Run It Once 버튼 클릭시
	public const string BTN_ACTION_RUN_IT_TWICE = "RunItTwice";						// Run It Twice 버튼 클릭시
	public const string BTN_ACTION_PLAY_IT_SAFE = "PlayItSafe";						// Play It Safe 버튼 클릭시
	public const string BTN_ACTION_NO_PLAY_IT_SAFE = "NoPlayItSafe";				// No Play It Safe 버튼 클릭시
	

	// 0.2	Raise List Button
	public const string BTN_EFFECT_SPLASH_THE_POT = "SplashThePot";					// 스플래시 더 팟 효과
	
	
	/* PreAction 플래그 */
	public const int FLAG_PREACTION_WAITFORBBIG_FOR_PAD                  = 0x10 + 0x1;
	
	/// <summary>
	/// Single bit flags that can be combined; the combined values below are sums of distinct bits,
	/// so they equal the bitwise OR.
	/// </summary>
	public const int FLAG_PREACTION_FOLD                               = 0x1;
	public const int FLAG_PREACTION_CHECK                              = 0x2;
	public const int FLAG_PREACTION_BET                                = 0x4;
	public const int FLAG_PREACTION_CALL                               = 0x8;
	public const int FLAG_PREACTION_RAISE                              = 0x10;
	public const int FLAG_PREACTION_CALLANY                            = 0x20;
	public const int FLAG_PREACTION_RAISEANY                           = 0x40;
	public const int FLAG_PREACTION_AUTOREBUY                          = 0x80;
	/// <summary>
	/// 0x3, which has both the FOLD and CHECK bits set.
	/// </summary>
	public const int FLAG_PREACTION_FOLDCHECK                          = 0x2 + 0x1;
	public const int FLAG_PREACTION_CHECKCALL                          = 0x20 + 0x2;
	public const int FLAG_PREACTION_BETRAISE                           = 0x40 + 0x4;
	
	/* 게임 옵션 */
	public const int FLAG_PREACTION_WAITFORBBIG			= 0x1;							// 빅 블라인드 대기
	public const int FLAG_PREACTION_SITOUTBBIG			= 0x2;							// BB 이후 싯아웃
	/// <summary>
	/// 0x3 is a distinct option here, not WAITFORBBIG combined with SITOUTBBIG.
	/// </summary>
	public const int FLAG_PREACTION_SITOUT_HAND			= 0x3;							// 다음 핸드 싯아웃
	
	public const int FLAG_PREACTION_FOLD_ANY			= 0x4;							// 폴드 혹은 체크
	public const int FLAG_PREACTION_AUTO_POST			= 0x5;							// 자동 블라인더 지불
	public const int FLAG_PREACTION_AUTO_REBUY			= 0x6;							// 리바이
	public const int FLAG_PREACTION_AUTO_MUCK			= 0x7;							// 자동 Muck 설정
	public const int FLAG_PREACTION_AUTO_DOUBLEREBUY	= 0x8;							// 더블리바이
	public const int FLAG_PREACTION_AUTO_ADDON			= 0x9;							// 애드예약
	/// <summary>
	/// The numbering continues in decimal; 10 and 11 follow 0x9.
	/// </summary>
	public const int FLAG_PREACTION_VENOM_CARD			= 10;							// 베놈카드
	public const int FLAG_PREACTION_RUN_IT_TWICE 		= 11;							// 런 잇 트와이스
	
	
	/* Error */
	public const int SYS_ERROR 			= 0;											//시스템 에러
	public const int SYS_NORMAL 		= 1;											//시스템 정상
	public const int SYS_APPCACHEDOWN 	= 2;											//시스템 앱캐시 다운

	/* PlayType */
	public const string PLAY_TYPE_SCHEDULED = "Scheduled";							// 토너먼트 토너먼트
	public const string PLAY_TYPE_SNG 		= "SitGo";								// 토너먼트 SNG
	public const string PLAY_TYPE_CASH 		= "Cash";								// 캐쉬
	
	/* game_type*/
	public const string GAME_TYPE_HOLDEM 		= "Holdem";							//홀덤
	public const string GAME_TYPE_OMAHA 		= "Omaha";							//오마하
	/// <summary>
	/// The game type text includes spaces and a slash and is compared exactly, so it must match the
	/// server's value character for character.
	/// </summary>
	public const string GAME_TYPE_OMAHA_HL 		= "Omaha H/L";						//오마하 하이로우 
	public const string GAME_TYPE_5OMAHA 		= "5Card Omaha";					//5카드 오마하
	public const string GAME_TYPE_5OMAHA_HL 	= "5Card Omaha H/L";				//5카드 오마하 하이로우
	public const string GAME_TYPE_7STUD 		= "7Stud";							//7스터드
	public const string GAME_TYPE_7STUD_HL 		= "7Stud H/L";						//7스터드 하이 로우

	/* RoundType */
	public const string CO_ROUNDTYPE_NOROUND 		= "NoRound";
	public const string CO_ROUNDTYPE_FORCEDBET 		= "ForcedBet";
	public const string CO_ROUNDTYPE_FIRSTBET 		= "FirstBet";
	public const string CO_ROUNDTYPE_SECONDBET 		= "SecondBet";
	public const string CO_ROUNDTYPE_THIRDBET 		= "ThirdBet";
	public const string CO_ROUNDTYPE_FOURTHBET 		= "FourthBet";
	public const string CO_ROUNDTYPE_FIFTHBET 		= "FifthBet";
	public const string CO_ROUNDTYPE_SHOWDOWN 		= "Showdown";

	/* Table 상태값 */
	public const string TABLESTATETYPE_OPEN_TO_ALLPLAYERS 				= "OpenToAllPlayers";					// 모든 사람이 입장 가능 
	public const string TABLESTATETYPE_OPEN_TO_ONLYINVITEDPLAYERS		= "OpenToOnlyInvitedPlayers" ;			// 초대받은 사람만 입장 가능  
	public const string TABLESTATETYPE_OPEN_TO_ONLYWAITINGPLAYERS		= "OpenToOnlyWaitingPlayers" ;			// 대기자만 입장 가능  
	public const string TABLESTATETYPE_CLOSED_TO_ALLPLAYERS				= "ClosedToAllPlayers" ;					// 모든 사람 입장 불가

	public const string TABLESTATETYPE_ENTRANCE_WAITING					= "EntranceWaiting" ;					// 입장 대기
	public const string TABLESTATETYPE_ROUND_UP_WAITING					= "RoundupWaiting" ;						// 라운드업 대기
	public const string TABLESTATETYPE_HAND_FOR_HAND_READY				= "HandForHandReady";			// Hand For Hand 예약
	
	public const string TABLESTATETYPE_HAND_FOR_HAND					= "HandForHand" ;						// 핸드 포 핸드 진행
	public const string TABLESTATETYPE_HAND_FOR_HAND_WAITING			= "HandForHandWaiting" ;				// 핸드 포 핸드 대기
	
	public const string TABLESTATETYPE_BREAK_TIME_READY					= "BreakTimeReady" ;					// 브레이크 타임 준비
	public const string TABLESTATETYPE_BREAK_TIME						= "BreakTime";							// 브레이크 타임
	
	public const string TABLESTATETYPE_REBUY_WAITING					= "RebuyWaiting";						// 리바이 대기
	
	public const string TABLESTATETYPE_ADD_ON_WAITING					= "AddonWaiting";						// 애드온 대기
	public const string TABLESTATETYPE_COMPLETED						= "Completed";							// 종료
	public const string TABLESTATETYPE_RESERVED_FOR_CAN_CELLATION		= "ReservedForCancellation";			// 취소 예약
	

	/* CoreDefinition */
	public const string COREDEF_HAND_ROYALFLUSH	= "RoyalFlush";												//로얄플러쉬 
	public const string COREDEF_HAND_STRAIGHTFLUSH = "StraightFlush";										//스트레이트플러쉬 
	public const string COREDEF_HAND_FOURCARD = "FourOfAKind";												//포카드 
	public const string COREDEF_HAND_FULLHOUSE = "FullHouse";												//풀하우스 
	public const string COREDEF_HAND_FLUSH = "Flush";														//플러쉬 
	public const string COREDEF_HAND_STRAIGHT = "Straight";													//스트레이트 
	public const string COREDEF_HAND_THREECARD = "ThreeOfAKind";											//트리플 
	public const string COREDEF_HAND_TWOPAIR = "TwoPair";													//투페어 
	public const string COREDEF_HAND_ONEPAIR = "OnePair";													//원페어 
	/// <summary>
	/// "None" is also the value of BTN_ACTION_NONE; the two are separate constants that happen to
	/// share the text.
	/// </summary>
	public const string COREDEF_HAND_NONE = "None";															//하이패 
	public const string COREDEF_HAND_KICKER	= "Kicker";	
	public const string COREDEF_HAND_HIGHWIN = "HighCard";													//하이카드 
	public const string COREDEF_HAND_LOWCARD = "LowCard";													//로우카드 
	public const string COREDEF_HAND_FIVELOWCARD = "FiveLowCards";											//파이브로우카드 
	public const string COREDEF_HAND_EIGHTHI = "EightHi";													//8하이 
	public const string COREDEF_HAND_SEVENHI = "SevenHi";													//7하이 
	public const string COREDEF_HAND_SIXHI = "SixHi";														//6하이 
	public const string COREDEF_HAND_FIVEHI = "FiveHi";														//5하이 
	public const string COREDEF_HAND_ONECARD = "OneCard";													//원카드 
	public const string COREDEF_HAND_TWOCARDS = "TwoCards";													//투카드 
	/// <summary>
	/// The value is "Three", not "ThreeCards", and it is distinct from COREDEF_HAND_THREECARD.
	/// </summary>
	public const string COREDEF_HAND_THREECARDS = "Three";													//쓰리 
	
	/// <summary>
	/// Result codes for comparing two hands.
	/// </summary>
	public const int COREDEF_PK_NO_WINNER = 0;
	public const int COREDEF_PK_SAME_CARD = 1;
	public const int COREDEF_PK_FIRST_WIN = 2;
	public const int COREDEF_PK_SECOND_WIN = 3;

	/* Card String Valid Type */
	public const int CARDSTRING_SINGLE = 0;													//싱글 
	public const int CARDSTRING_MULTI = 1;													//여러장 
	public const int CARDSTRING_DIGIT = 2;													//숫자 
	
	/* Bet Layout */																		//베팅 레이아웃 
	public const string POT 			= "pot";
	/// <summary>
	/// Bet layout keys; the text is case sensitive, as in "threeQuartersPot".
	/// </summary>
	public const string HALF_POT 		= "halfpot";
	public const string THREE_QUARTERS_POT 		= "threeQuartersPot";
	public const string ONE_QUARTERS_POT 		= "oneQuartersPot";
	public const string MIN 			= "min";
	public const string ALLIN 			= "allin";
	public const string CAP 			= "cap";
	
	/* Table 삭제 사유 */
	public const string TABLE_DELETION_REASON_GAME_CANCELLATION = "GameCancellation";
	public const string TABLE_DELETION_REASON_TABLE_BALANCING = "TableBalancing";
		
	/*** PK Hand ***/	
	public static string PKHAND_STRING(int channel, string x){
		
		string returnStr = "";
		
		if(x == COREDEF_HAND_LOWCARD)
			returnStr = Format.ToString(Global.@global.langGameView["pokerrule"]["ch-lowcard"]);
		else {
			// gView[channel] must exist with a gameModel unless x is LowCard, which returns before
			// this line.
			if(lib_pokerrule.pokerrule.isHighLow(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) {
				returnStr = Format.ToString(Global.@global.langGameView["pokerrule"]["ch-highcard"])+" ";
			}
			
			if (x == COREDEF_HAND_ROYALFLUSH)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-royalflush"]);
			else if (x == COREDEF_HAND_STRAIGHTFLUSH)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-straightflush"]);
			else if (x == COREDEF_HAND_FOURCARD)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-fourcard"]);
			else if (x == COREDEF_HAND_FULLHOUSE)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-fullhouse"]);
			else if (x == COREDEF_HAND_FLUSH)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-flush"]);
			else if (x == COREDEF_HAND_STRAIGHT)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-straight"]);
			else if (x == COREDEF_HAND_THREECARD)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-threecard"]);
			else if (x == COREDEF_HAND_TWOPAIR)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-twopair"]);
			else if (x == COREDEF_HAND_ONEPAIR)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-onepair"]);
			else if (x == COREDEF_HAND_KICKER)
				returnStr += Format.ToString(Global.@global.langGameView["pokerrule"]["ch-kicker"]);
			else
				returnStr = "";
		}
		
		return returnStr;
	}
}
