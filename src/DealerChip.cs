/*
 * Places the dealer chip sprite beside the dealer's seat and plays a pulse on it. setDealer places
 * the chip, and onFinishedFrameAnimation starts the pulse. While the pulse runs, Update grows the
 * chip from 1.0 to 1.4 and shrinks it back, a little every frame. After two full grow-and-shrink
 * cycles, scalingIndex reaches 4 and the animation stops and resets.
 */
using UnityEngine;
using UnityEngine.UI;

public class DealerChip : MonoBehaviour
{
    private Vector2 target;

    public Transform playView;
    private float movePerDistance;
    private bool isMove;
    private int channel = -1;
    /// <summary>
    /// Scale change per second, multiplied by Time.deltaTime each frame. At 0.7 one grow from 1.0
    /// to 1.4 takes about 0.57 seconds.
    /// </summary>
    private readonly float scalingGap = 0.7f;
    private readonly float targetToScaleUp = 1.4f;
    private readonly float targetToScaleDown = 1.0f;
    private bool isScalingAnimationRunning;
    /// <summary>
    /// An even value means growing and an odd value means shrinking. Each reached limit adds one.
    /// </summary>
    private byte scalingIndex;

    public int getId()
    {
        if (channel < 0)
        {
            return GetComponentInParent<gameModel>().channel;
        }
        else
        {
            return channel;
        }
    }

    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    /// <summary>
    /// Returns without change if the seat or the game view is missing. The chip counts as the
    /// player's own when that seat's area is at position 0 and its playerNum equals the model's
    /// mySeat. inc_position uses that to choose the chip offset from the avatar box.
    /// </summary>
    public void setDealer(int seatNumber) // seatNumber:플레이어의 자리정보
    {
        if (playView.GetComponent<PlayView>().player[seatNumber] == null || Kpoker.kpoker.gView[getId()] == null)
        {
            return;
        }
            

        bool mine = (playView.GetComponent<PlayView>().player[seatNumber].GetComponent<PlayerArea>().positionNum == 0
            && playView.GetComponent<PlayView>().player[seatNumber].GetComponent<PlayerArea>().playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat);

        GetComponent<SpriteRenderer>().enabled = true;

        // 딜러의 위치 설정
        target = inc_position.getDealerChipPosition((Vector2)playView.GetComponent<PlayView>().player[seatNumber].GetComponent<PlayerArea>().avatarBox.position, playView.GetComponent<PlayView>().player[seatNumber].GetComponent<PlayerArea>().directionPosition, mine);

        this.transform.position = target;
    }

    public void setDealerHidden(bool isHidden)
    {
        GetComponent<SpriteRenderer>().enabled = !isHidden;
    }

    public void onFinishedFrameAnimation()
    {
        isScalingAnimationRunning = true;
    }

    public void stopDealerChipScalingAnimation()
    {
        scalingIndex = 0;
        isScalingAnimationRunning = false;
    }

    /// <summary>
    /// The step is scaled by frame time, so the pulse speed does not depend on frame rate. Each
    /// limit is snapped exactly so the next phase starts from 1.4 or 1.0.
    /// </summary>
    private void dealerScaleAnimation()
    {
        Vector2 currDealerChipSize = transform.localScale;
        if (scalingIndex % 2 == 0)
        {
            Vector2 toDealerChipScaleSizeTemp = new Vector2(currDealerChipSize.x + (scalingGap * Time.deltaTime), currDealerChipSize.y + (scalingGap * Time.deltaTime));
            transform.localScale = toDealerChipScaleSizeTemp;
            if (toDealerChipScaleSizeTemp.x >= targetToScaleUp)
            {
                transform.localScale = new Vector2(targetToScaleUp, targetToScaleUp);
                scalingIndex++;
                return;
            }
        }
        else
        {
            Vector2 toDealerChipScaleSizeTemp = new Vector2(currDealerChipSize.x - (scalingGap * Time.deltaTime), currDealerChipSize.y - (scalingGap * Time.deltaTime));
            transform.localScale = toDealerChipScaleSizeTemp;
            if (toDealerChipScaleSizeTemp.x <= targetToScaleDown)
            {
                transform.localScale = new Vector2(targetToScaleDown, targetToScaleDown);
                scalingIndex++;
            }
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The stop check runs before the step. After the fourth limit the index goes back to 0 and
        // the running flag is cleared, so the pulse can start again later.
        if (scalingIndex == 4)
        {
            stopDealerChipScalingAnimation();
        }
        if (isScalingAnimationRunning == true)
        {
            dealerScaleAnimation();
        }
    }

    /// <summary>
    /// Clears the move flag and the pulse state.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        void initializeAnimationVariables()
        {
            isMove = false;
        }

        initializeAnimationVariables();
        stopDealerChipScalingAnimation();
    }
}
