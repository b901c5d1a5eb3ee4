using UnityEngine;

/// <summary>
/// Static seat layout tables and lookups; every table is indexed [seat, axis], where axis 0 is x,
/// axis 1 is y, and seat 0 is the local player's own seat at the bottom.
/// </summary>
public class inc_position : MonoBehaviour {

	// 좌석의 위치정보
	// 내 화면 기준 상대적인 좌표로 계산함.
	
	// 2인 좌석 위치 
	public static float[,] POS_2SEAT_PLAYER_AREA = {
		{0.00f, -2.40f}, 	// 0
		{-1.35f, 4.40f}, 	// 1(12시)
	};

	// 3인 좌석 위치 
	public static float[,] POS_3SEAT_PLAYER_AREA = {
		{0.00f, -2.40f}, 	// 0
		{-1.68f, 1.75f}, 	// 7시 방향
		{1.68f, 1.75f}, 	// 5시 방향
	};
	
	// 4인 좌석 위치
	public static float[,] POS_4SEAT_PLAYER_AREA = {
		{0.00f, -2.40f}, 	// 0
		{-1.68f, 1.75f}, 	// 7시 방향
		{-1.35f, 4.40f}, 	// 12시 방향
		{1.68f, 1.75f}, 	// 5시 방향
	};
	
	// 6인 좌석 위치
	public static float[,] POS_6SEAT_PLAYER_AREA = {
		{0.00f, -2.40f}, 	// 0
		{-1.68f, -0.90f}, 	// 8시 방향
		{-1.68f, 1.75f}, 	// 7시 방향
		{-1.35f, 4.40f}, 	// 12시 방향
		{1.68f, 1.75f}, 	// 5시 방향
		{1.68f, -0.90f}, 	// 4시 방향
	};

	// 8인 좌석 위치
	public static float[,] POS_8SEAT_PLAYER_AREA = {
		{0.00f, -2.40f	}, 	// 0
		{-1.68f, -0.90f	}, 	// 8시 방향
		{-1.68f, 1.75f	}, 	// 7시 방향
		{-1.68f, 3.30f	}, 	// 9시 방향
		{-1.35f, 4.40f	}, 	// 12시 방향
		{1.68f, 3.30f	}, 	// 3시 방향
		{1.68f, 1.75f	}, 	// 5시 방향
		{1.68f, -0.90f	}, 	// 4시 방향
	};

	// 9인 좌석 위치
	public static float[,] POS_9SEAT_PLAYER_AREA = {
		{0.00f, -2.40f	}, 	// 0
		{-1.68f, -0.90f	}, 	// 8시 방향
		{-1.68f, 1.75f	}, 	// 7시 방향
		{-1.68f, 3.30f	}, 	// 9시 방향
		{-1.35f, 4.40f	}, 	// 12시 방향
		{1.35f, 4.40f	}, 	// 12시 방향
		{1.68f, 3.30f	}, 	// 3시 방향
		{1.68f, 1.75f	}, 	// 5시 방향
		{1.68f, -0.90f	}, 	// 4시 방향
	};

	/* ================================================================================ */

	// 2인 좌석 플레이어 네임 박스 위치 
	public static float[,] POS_2SEAT_PLAYER_NOTE = {
		{0.00f, 0.00f}, 		// 0
		{100.00f, 250.00f}, 	// 1(12시)
	};

	// 3인 좌석 플레이어 네임 박스 위치 
	public static float[,] POS_3SEAT_PLAYER_NOTE = {
		{0.00f, 0.00f}, 	// 0
		{-75.00f, 150.00f}, 	// 7시 방향
		{80.00f, 150.00f}, 	// 5시 방향
	};
	
	// 4인 좌석 플레이어 네임 박스 위치 
	public static float[,] POS_4SEAT_PLAYER_NOTE = {
		{0.00f, 0.00f}, 		// 0
		{-75.00f, 150.00f}, 	// 7시 방향
		{100.00f, 250.00f}, 	// 12시 방향
		{80.00f, 150.00f}, 		// 5시 방향
	};
	
	// 6인 좌석 플레이어 네임 박스 위치 
	public static float[,] POS_6SEAT_PLAYER_NOTE = {
		{0.00f, 0.00f}, 		// 0
		{-90.00f, -20.00f}, 	// 8시 방향
		{-75.00f, 150.00f}, 	// 7시 방향
		{100.00f, 250.00f}, 	// 12시 방향
		{80.00f, 150.00f}, 		// 5시 방향
		{90.00f, 0.00f}, 		// 4시 방향
	};

	// 8인 좌석 플레이어 네임 박스 위치 
	public static float[,] POS_8SEAT_PLAYER_NOTE = {
		{0.00f, 0.00f		}, 	// 0
		{-90.00f, -20.00f	}, 	// 8시 방향
		{-75.00f, 150.00f	}, 	// 7시 방향
		{-75.00f, 300.00f	}, 	// 9시 방향
		{100.00f, 250.00f	}, 	// 12시 방향
		{80.00f, 350.00f	}, 	// 3시 방향
		{80.00f, 150.00f	}, 	// 5시 방향
		{90.00f, 0.00f		}, 	// 4시 방향
	};

	// 9인 좌석 플레이어 네임 박스 위치 
	public static float[,] POS_9SEAT_PLAYER_NOTE = {
		{0.00f, 0.00f		}, 	// 0
		{-90.00f, -20.00f	}, 	// 8시 방향
		{-75.00f, 150.00f	}, 	// 7시 방향
		{-75.00f, 300.00f	}, 	// 9시 방향
		{100.00f, 250.00f	}, 	// 12시 방향
		{-100.00f, 250.00f	}, 	// 12시 방향 (손패 연출시, 딜러 위치가 좌,우 결정하는데 11시방향 이미지가 없어서 우선 12시방향 이미지와 위치만 달리하여 사용함) 
		{80.00f, 350.00f	}, 	// 3시 방향
		{80.00f, 150.00f	}, 	// 5시 방향
		{90.00f, 0.00f		}, 	// 4시 방향
	};

	/* ================================================================================ */

	// 2인 좌석 visible 손패, more 버튼 위치 
	public static float[,] POS_2SEAT_FOLD_SHOW_CARD = {
		{0.00f, 0.80f}, 		// 0
		{0.40f, -0.80f}, 	// 1(12시)
	};

	// 3인 좌석 visible 손패, more 버튼 위치 
	public static float[,] POS_3SEAT_FOLD_SHOW_CARD = {
		{0.00f, 0.80f}, 	// 0
		{0.80f, 0.00f}, 	// 7시 방향
		{-0.80f, 0.00f}, 	// 5시 방향
	};
	
	// 4인 좌석 visible 손패, more 버튼 위치 
	public static float[,] POS_4SEAT_FOLD_SHOW_CARD = {
		{0.00f, 0.80f}, 		// 0
		{0.80f, 0.00f}, 	// 7시 방향
		{0.40f, -0.80f}, 	// 12시 방향
		{-0.80f, 0.00f}, 		// 5시 방향
	};
	
	// 6인 좌석 visible 손패, more 버튼 위치 
	public static float[,] POS_6SEAT_FOLD_SHOW_CARD = {
		{0.00f, 0.80f}, 		// 0
		{0.80f, 0.00f}, 	// 8시 방향
		{0.80f, 0.00f}, 	// 7시 방향
		{0.40f, -0.80f}, 	// 12시 방향
		{-0.80f, 0.00f}, 		// 5시 방향
		{-0.80f, 0.00f}, 		// 4시 방향
	};

	// 8인 visible 손패, more 버튼 위치 
	public static float[,] POS_8SEAT_FOLD_SHOW_CARD = {
		{0.00f, 0.80f		}, 	// 0
		{0.80f, 0.00f	}, 	// 8시 방향
		{0.80f, 0.00f	}, 	// 7시 방향
		{0.80f, 0.00f	}, 	// 9시 방향
		{0.40f, -0.80f	}, 	// 12시 방향
		{-0.80f, 0.00f	}, 	// 3시 방향
		{-0.80f, 0.00f	}, 	// 5시 방향
		{-0.80f, 0.00f	}, 	// 4시 방향
	};

	// 9인 visible 손패, more 버튼 위치 
	public static float[,] POS_9SEAT_FOLD_SHOW_CARD = {
		{0.00f, 0.80f		}, 	// 0
		{0.80f, 0.00f	}, 	// 8시 방향
		{0.80f, 0.00f	}, 	// 7시 방향
		{0.80f, 0.00f	}, 	// 9시 방향
		{0.40f, -0.80f	}, 	// 12시 방향
		{-0.40f, -0.80f	}, 	// 12시 방향 (손패 연출시, 딜러 위치가 좌,우 결정하는데 11시방향 이미지가 없어서 우선 12시방향 이미지와 위치만 달리하여 사용함) 
		{-0.80f, 0.00f	}, 	// 3시 방향
		{-0.80f, 0.00f	}, 	// 5시 방향
		{-0.80f, 0.00f	}, 	// 4시 방향
	};
	
    /* ================================================================================ */

    // 2인 좌석 pko bounty box 위치 
    public static float[,] POS_2SEAT_PKO_BOX = {
		{0.65f, -0.25f}, 		// 0
		{0.84f, -0.19f}, 	// 1(12시)
    };

    // 3인 좌석 pko bounty box 위치 
    public static float[,] POS_3SEAT_PKO_BOX = {
		{0.65f, -0.25f}, 	// 0
		{0.0f, -0.7f}, 	// 7시 방향
		{0.0f, -0.7f}, 	// 5시 방향
    };

    // 4인 좌석 pko bounty box  위치 
    public static float[,] POS_4SEAT_PKO_BOX = {
		{0.65f, -0.25f}, 		// 0
		{0.0f, -0.7f}, 	// 7시 방향
		{0.84f, -0.19f}, 	// 12시 방향
		{0.0f, -0.7f}, 		// 5시 방향
    };

    // 6인 좌석 PKO BOX 위치 
    public static float[,] POS_6SEAT_PKO_BOX = {
		{0.65f, -0.25f}, 		// 0
		{0.0f, -0.7f}, 	// 8시 방향
		{0.0f, -0.7f}, 	// 7시 방향
		{0.84f, -0.19f}, 	// 12시 방향
		{0.0f, -0.7f}, 		// 5시 방향
		{0.0f, -0.7f}, 		// 4시 방향
    };

    // 8인 PKO BOX 위치 
    public static float[,] POS_8SEAT_PKO_BOX = {
		{0.65f, -0.25f		}, 	// 0
		{0.0f, -0.7f	}, 	// 8시 방향
		{0.0f, -0.7f	}, 	// 7시 방향
		{0.16f, -0.7f	}, 	// 9시 방향
		{0.84f, -0.19f	}, 	// 12시 방향
		{-0.16f, -0.7f	}, 	// 3시 방향
		{0.0f, -0.7f	}, 	// 5시 방향
		{0.0f, -0.7f	}, 	// 4시 방향
    };

    // 9인 PKO BOX 위치 
    public static float[,] POS_9SEAT_PKO_BOX = {
		{0.65f, -0.25f		}, 	// 0
		{0.0f, -0.7f	}, 	// 8시 방향
		{0.0f, -0.7f	}, 	// 7시 방향
		{0.16f, -0.7f	}, 	// 9시 방향
		{0.84f, -0.19f	}, 	// 12시 방향
		{-0.8f, -0.19f	}, 	// 12시 방향
		{-0.16f, -0.7f	}, 	// 3시 방향
		{0.0f, -0.7f	}, 	// 5시 방향
		{0.0f, -0.7f	}, 	// 4시 방향
    };
	
    /* ================================================================================ */
    // === 타이틀 내 등수별 상금내역
    // 좌석에 표시되는 포지션 정보
    public static float[,] POS_MYSTERY_BOUNTY_PRIZE = {
        {-0.78f, 0.26f},
        {0.78f, 0.26f},
    };

    // === 테이블 할당 및 현재 게임 정보 내 등수별 상금내역
    // 현재 게임 정보내 포지션 정보
    public static float[,] POS_MYSTERY_BOUNTY_TABLE_INFO_PRIZE = {
        {-112.0f, 0.0f},
        {112.0f, 0.0f},
    };


    /// <summary>
    /// One row of five angles in degrees, one per board card, used when the board is shown for a
    /// splash-the-pot effect; the column order must match the board card order.
    /// </summary>
    public static float[,] POS_BOARDCARD_ANGLE_FOR_SPLASHPOT = {
		{-10f, 11f, 2f, -5f, 12f}
	};

    /// <summary>
    /// One row of five values paired by column with the angles above, so both rows must keep five
    /// entries.
    /// </summary>
    public static float[,] POS_BOARDCARD_FOR_SPLASHPOT = {
		{0.15f, 0.25f, 0.3f, 0.3f, 0.1f}
	};
	

	/* ================================================================================ */
	// 제일 위에 좌석 인가?
	public static bool isTopPositionSeats(int maxSeat, int seat) {
		// 9인 top seat : 4, 5 번 좌석 
		if((maxSeat == 9 && (seat == 4 || seat == 5)) 
			|| (maxSeat == 8 && seat == 4) 
			|| (maxSeat == 6 && seat == 3) 
			|| (maxSeat == 4 && seat == 2) 
			|| (maxSeat == 2 && seat == 1)
		)
			return true;

		// Any seat count other than 2, 4, 6, 8 or 9, including 3, has no top seat.
		return false;
	}
	
	// 좌석별 플레이어 어리어 위치 정보 
	public static Vector2 getPlayerAreaPosition(int maxSeat, int seat) {
		// These stay 0 when maxSeat is not 2, 3, 4, 6, 8 or 9, so an unsupported table size puts
		// every seat at the origin instead of failing.
		float posX = 0.00f;	
		float posY = 0.00f;

		if (maxSeat == 2) {

			// Seat must be below maxSeat or the array index throws IndexOutOfRangeException; for
			// example, seat 2 at a 2 seat table is out of range.
			posX = POS_2SEAT_PLAYER_AREA[seat, 0];
			posY = POS_2SEAT_PLAYER_AREA[seat, 1];

		} else if(maxSeat == 3) {

			posX = POS_3SEAT_PLAYER_AREA[seat, 0];
			posY = POS_3SEAT_PLAYER_AREA[seat, 1];

		} else if(maxSeat == 4) {

			posX = POS_4SEAT_PLAYER_AREA[seat, 0];
			posY = POS_4SEAT_PLAYER_AREA[seat, 1];

		} else if(maxSeat == 6) {

			posX = POS_6SEAT_PLAYER_AREA[seat, 0];
			posY = POS_6SEAT_PLAYER_AREA[seat, 1];

		} else if(maxSeat == 8) {

			posX = POS_8SEAT_PLAYER_AREA[seat, 0];
			posY = POS_8SEAT_PLAYER_AREA[seat, 1];

		} else if(maxSeat == 9) {

			posX = POS_9SEAT_PLAYER_AREA[seat, 0];
			posY = POS_9SEAT_PLAYER_AREA[seat, 1];
		}
		
		return new Vector2(posX, posY);
	}

	// 딜러칩 위치 Vector2 
	public static Vector2 getDealerChipPosition(Vector2 centerTarget, string directionPosition, bool isMySeat6Seat = false) {
		float posX = 0.00f;
		float posY = 0.00f;
		
		// The 6 seat own seat case is checked first and wins over directionPosition, so LEFT or
		// RIGHT is ignored when it is set.
		if(isMySeat6Seat) {
			posX = centerTarget.x - 0.67f;
			posY = centerTarget.y + 0.6f;
		} else if (directionPosition == "LEFT") {
			// LEFT and RIGHT mirror each other in x only; any string other than exactly "LEFT",
			// null included, takes the right hand offset.
			posX = centerTarget.x - 0.32f;
			posY = centerTarget.y + 0.3f;
		} else {
			posX = centerTarget.x + 0.32f;
			posY = centerTarget.y + 0.3f;
		}

		return new Vector2(posX, posY);
	}

	// 폴더와 쇼카드 메세지 박스 위치 좌표 
	public static Vector2 getFoldAndShowCardPosition(int maxSeat, int seat) {
		float posX = 0.00f;	
		float posY = 0.00f;

		if (maxSeat == 2) {

			// Seat must be below maxSeat or the index throws; any other maxSeat returns (0, 0).
			posX = POS_2SEAT_FOLD_SHOW_CARD[seat, 0];
			posY = POS_2SEAT_FOLD_SHOW_CARD[seat, 1];

		} else if(maxSeat == 3) {

			posX = POS_3SEAT_FOLD_SHOW_CARD[seat, 0];
			posY = POS_3SEAT_FOLD_SHOW_CARD[seat, 1];

		} else if(maxSeat == 4) {

			posX = POS_4SEAT_FOLD_SHOW_CARD[seat, 0];
			posY = POS_4SEAT_FOLD_SHOW_CARD[seat, 1];

		} else if(maxSeat == 6) {

			posX = POS_6SEAT_FOLD_SHOW_CARD[seat, 0];
			posY = POS_6SEAT_FOLD_SHOW_CARD[seat, 1];

		} else if(maxSeat == 8) {

			posX = POS_8SEAT_FOLD_SHOW_CARD[seat, 0];
			posY = POS_8SEAT_FOLD_SHOW_CARD[seat, 1];

		} else if(maxSeat == 9) {

			posX = POS_9SEAT_FOLD_SHOW_CARD[seat, 0];
			posY = POS_9SEAT_FOLD_SHOW_CARD[seat, 1];
		}
		
		return new Vector2(posX, posY);
	}

	// 배팅 금액 위치 정보
	public static Vector2 getBettingAmountLocalPosition(string directionPosition) {
		// The offset points away from the side named, so a LEFT seat gets a positive x; anything
		// other than "LEFT" is treated as right.
		if(directionPosition == "LEFT"){
			return new Vector2 (0.3f, 0.7f);
		} else {
			return new Vector2 (-0.3f, 0.7f);
		}
	}

	//플레이어 박스의 위치 정보. Local Position
	public static Vector2 getPlayerBoxLocalPosition(int maxSeat, int seat) {
		float posX = 0.00f;	
		float posY = 0.00f;
		
		// The 8 seat case (seat 4) matches here first, so its repeat in the next condition is
		// never reached for that seat.
		if((maxSeat == 9 && seat  == 4) || (maxSeat == 8 && seat  == 4) || (maxSeat == 6 && seat  == 3) || (maxSeat == 4 && seat  == 2) || (maxSeat == 2 && seat  == 1))
		{
			posX = 0.84f;	
			posY = 0.15f;			
		}
		else if(maxSeat == 9 && seat  == 5 || (maxSeat == 8 && seat  == 4))
		{
			posX = -0.84f;	
			posY = 0.15f;			
		}
		else 
		{
			// Default for every seat that is not at the top: the box sits below the seat.
			posX = 0.0f;
			posY = -0.37f;			
		}
		return new Vector2(posX, posY);
	}
	
	/// <summary>
	/// Converts a local offset to world space relative to the channel's game view; with no view it
	/// returns the offset unchanged, so the caller gets a position relative to the origin. Channel
	/// must be a valid index into gView.
	/// </summary>
	public static Vector2 getPositionWithGameView(int channel, float posX, float posY) {
		
		if(Kpoker.kpoker.gView[channel] != null) {
			return new Vector2(Kpoker.kpoker.gView[channel].transform.position.x + posX
				, Kpoker.kpoker.gView[channel].transform.position.y + posY 
			);		
		} else {
			return new Vector2 (posX, posY);
		}
		
	}

/// <summary>
/// Unlike the lookups above, these are separate ifs, not else ifs; only one can match, so the
/// result is the same. These offsets are about a hundred times larger than the player area ones, so
/// they are in a different unit space.
/// </summary>
public static Vector2 getPlayerNotePosition(int maxSeat, int seat){
		float posX = 0.00f;	
		float posY = 0.00f;

		
		if (maxSeat == 2) {
			
			posX = POS_2SEAT_PLAYER_NOTE[seat, 0];
			posY = POS_2SEAT_PLAYER_NOTE[seat, 1];
			
		}
		if(maxSeat == 3) {
			
			posX = POS_3SEAT_PLAYER_NOTE[seat, 0];
			posY = POS_3SEAT_PLAYER_NOTE[seat, 1];
			
		}
		if(maxSeat == 4) {
			
			posX = POS_4SEAT_PLAYER_NOTE[seat, 0];
			posY = POS_4SEAT_PLAYER_NOTE[seat, 1];
			
		}
		if(maxSeat == 6) {
			
			posX = POS_6SEAT_PLAYER_NOTE[seat, 0];
			posY = POS_6SEAT_PLAYER_NOTE[seat, 1];
			
		}
		if(maxSeat == 8) {
			
			posX = POS_8SEAT_PLAYER_NOTE[seat, 0];
			posY = POS_8SEAT_PLAYER_NOTE[seat, 1];
			
		}
		if(maxSeat == 9) {
			
			posX = POS_9SEAT_PLAYER_NOTE[seat, 0];
			posY = POS_9SEAT_PLAYER_NOTE[seat, 1];
			
		}
		return new Vector2(posX, posY);
	}

    /// <summary>
    /// Same lookup pattern as the name box lookup; maxSeat outside the supported sizes returns (0,
    /// 0).
    /// </summary>
    public static Vector2 getPkoBoxPos(int maxSeat, int seat) {
        float posX = 0.0f;
        float posY = 0.0f;
		if (maxSeat == 2) {
			
			posX = POS_2SEAT_PKO_BOX[seat, 0];
			posY = POS_2SEAT_PKO_BOX[seat, 1];
			
		}
		if(maxSeat == 3) {
			
			posX = POS_3SEAT_PKO_BOX[seat, 0];
			posY = POS_3SEAT_PKO_BOX[seat, 1];
			
		}
		if(maxSeat == 4) {
			
			posX = POS_4SEAT_PKO_BOX[seat, 0];
			posY = POS_4SEAT_PKO_BOX[seat, 1];
			
		}
		if(maxSeat == 6) {
			
			posX = POS_6SEAT_PKO_BOX[seat, 0];
			posY = POS_6SEAT_PKO_BOX[seat, 1];
			
		}
		if(maxSeat == 8) {
			
			posX = POS_8SEAT_PKO_BOX[seat, 0];
			posY = POS_8SEAT_PKO_BOX[seat, 1];
			
		}
		if(maxSeat == 9) {
			
			posX = POS_9SEAT_PKO_BOX[seat, 0];
			posY = POS_9SEAT_PKO_BOX[seat, 1];
			
		}
        
        return new Vector2(posX, posY);
    }

	/* ============================================================================= */
	// 카드 각도 정보
	public static float getDegree(int channel, int cardCount, bool isOpenedCard, int cardLength = 0) {
		// Angle in degrees for one card in a fanned hand; cardCount is the card's index from the
		// left, and the angles fall evenly from positive to negative across the hand.
		float returnVal = 0f;
		
		// gView[channel] must exist and carry a gameModel, or this throws; there is no null check
		// here.
		if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) { // 텍사스 홀덤 
			if(cardCount == 0) {
				returnVal = 23f;
			}	else {
				// Hold'em has only two cards, so any index other than 0 takes the second card's
				// angle.
				returnVal = -23f;
			}
		}	else if (lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) { // 오마하
			if(cardCount == 0) {
				returnVal = 30f;
			}	else if(cardCount == 1) {
				returnVal = 10f;
			}	else if(cardCount == 2) {
				returnVal = -10f;
			}	else {
				returnVal = -30f;
			}
		}	else if (lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) { // 5카드
			if(cardCount == 0) {
				returnVal = 30f;
			}	else if(cardCount == 1) {
				returnVal = 15f;
			}	else if(cardCount == 2) {
				returnVal = 0f;
			} else if(cardCount == 3) {
				returnVal = -15f;
			}	else {
				returnVal = -30f;
			}
			
		}
		else if (lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) { // 7카드
			
			if(cardLength == 3) {
				if(cardCount == 0) {
					returnVal = 30f;
				}	else if(cardCount == 1) {
					returnVal = 0f;
				}	else {
					returnVal = -30f;
				}
			} else if(cardLength == 4) {
				if(cardCount == 0) {
					returnVal = 30f;
				}	else if(cardCount == 1) {
					returnVal = 10f;
				}	else if(cardCount == 2) {
					returnVal = -10f;
				}	else {
					returnVal = -30f;
				}
			} else if(cardLength == 5) {
				if(cardCount == 0) {
					returnVal = 30f;
				}	else if(cardCount == 1) {
					returnVal = 15f;
				}	else if(cardCount == 2) {
					returnVal = 0f;
				} else if(cardCount == 3) {
					returnVal = -15f;
				}	else {
					returnVal = -30f;
				}
			} else if(cardLength == 6) {
				if(cardCount == 0) {
					returnVal = 30f;
				}	else if(cardCount == 1) {
					returnVal = 18f;
				} else if(cardCount == 2) {
					returnVal = 6f;
				} else if(cardCount == 3) {
					returnVal = -6f;
				}  else if(cardCount == 4) {
					returnVal = -18f;
				}	else {
					returnVal = -30f;
				}
			} else { // 카드 타입이 불확실 할 경우, 기본 각도 주기
				
				// Fallback for any other length, 7 included: 10 degree steps, from 30 for index 0
				// down to -30 for index 6 and above.
				if(cardCount == 0) {
					returnVal = 30f;
				}	else if(cardCount == 1) {
					returnVal = 20f;
				}	else if(cardCount == 2) {
					returnVal = 10f;
				}	else if(cardCount == 3) {
					returnVal = 0f;
				}  else if(cardCount == 4) {
					returnVal = -10f;
				}  else if(cardCount == 5) {
					returnVal = -20f;
				}	else {
					returnVal = -30f;
				}
				
			}
			
		} else {
			// Any other game type leaves the cards unrotated.
			returnVal = 0;
		}
		
		
		// 카드의 각도는 open상태가 아닐때 반대로 정보를 가진다. 
		if(isOpenedCard == false) {
			// A face down card is mirrored, so it gets the negated angle; 0 stays 0.
			returnVal *= -1f;
		}

		return returnVal;
	}

	/* ============================================================================= */
	/* ======== 카드 위치 보정값 (Base 객체 이동) ========= */
	public static JSONObject getCardTargetExtraPos(int channel, int cardIndex, int cardLength = 2){
		// Returns a JSON object with moveX and moveY; game types other than Hold'em and Omaha get
		// 0, 0. cardLength is not read here.
		JSONObject extraPos = new JSONObject();
		float posX = 0.00f;
		float posY = 0.00f;
		
		if (lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) { // 텍사스 홀덤 
			if(cardIndex == 0) {
				posX = 0.05f;
				posY = 0.00f;
			}	else {
				posX = -0.05f;
				posY = 0.03f;
			}
		} else if (lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType)) { // 오마하

			if(cardIndex == 0) {
				posX = 0.06f;
			} else if(cardIndex == 1) {
				posX = 0.02f;
			} else if(cardIndex == 2) {
				posX = -0.02f;
			} else {
				posX = -0.06f;
			}
		}
		
		extraPos.AddField("moveX", posX);
		extraPos.AddField("moveY", posY);
		
		return extraPos;
	}
}
