/*
 * Runs up to four poker tables side by side in one scene and moves the main camera between them.
 * gView holds each table view by channel index, laid out 6 world units apart on x, and gameChannel
 * is the one in focus. A channel change can come from a bar button, a horizontal swipe or
 * changeChannel; it passes through MultiTableBarView and CtrUI into changeGameTable, which sets
 * isChannelChanging and a camera target. Update then animates the camera, and only when the
 * animation ends does it commit gameChannel, clear the flag and focus the new view. While the flag
 * is set, swipes, close requests and further channel changes are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class Kpoker : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used by this class and by MultiTable and MultiTableBarView to reach gView,
    /// gameChannel and isChannelChanging; if several instances wake, the last one wins.
    /// </summary>
    public static Kpoker kpoker;

    public List<JSONObject> channelList = new List<JSONObject>();
    public Transform gameView;
    public Transform tableInfoView;
    public Transform gViewPrefab;
    /// <summary>
    /// A null slot means no table is open on that channel, which is why nearly every method in
    /// these classes checks the slot before touching it.
    /// </summary>
    public Transform[] gView;
    /// <summary>
    /// Changes only when the camera animation finishes in Update, not when changeGameTable starts,
    /// so during a move it still names the table being left.
    /// </summary>
    public int gameChannel;
    public List<JSONObject> registeredGames = new List<JSONObject>();
    /// <summary>
    /// True from changeGameTable until the camera reaches its target; Swipe, swipeUpForCloseTable,
    /// changeChannel, MultiTable.OnClickTable and MultiTableBarView.moveChannel all return early
    /// while it is set.
    /// </summary>
    public bool isChannelChanging;

    public Transform multiTableBarView;
    public List<JSONObject> tryJoinWithJackpotChannel = new List<JSONObject>();

    public List<JSONObject> proPlayerList = new List<JSONObject>();

    // camera movement

    private bool isMovedCamera = false;
    private Vector2 targetCamera;
    private float movePerDistanceCamera;
    private float timePassedForCamera;
    /// <summary>
    /// Seconds for the current camera move, computed in changeGameTable and compared against
    /// timePassedForCamera in Update.
    /// </summary>
    private float cameraAniDuration = 0;
    // swipe function
    private Vector2 touchBeganPos;
    private Vector2 touchEndedPos;
    private Vector2 touchDif;
    /// <summary>
    /// Screen-pixel distance that a release must exceed on at least one axis to count as a swipe;
    /// shorter drags are ignored as taps.
    /// </summary>
    private float swipeSensitivity = 40;
    /// <summary>
    /// Holds the destination across frames so Update can commit it to gameChannel when the move
    /// ends; -1 until the first change.
    /// </summary>
    private int targetChannel = -1;

    void Awake()
    {
        kpoker = this;

        // Four slots, one per bar button in MultiTableBarView.table, with the scene's own view in
        // slot 0.
        gView = new Transform[4];
        gView[0] = gameView;
        // 10 is the order changeGameTable gives the focused table, and views added later get
        // channel + 1 (at most 4), so slot 0 draws above them.
        gView[0].GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 10;
        multiTableBarView.gameObject.SetActive(true);
        multiTableBarView.GetComponent<MultiTableBarView>().setTableColor(gameChannel);
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateViewWithReferenceResolution();

        UpdateProPlayerList();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Touches that begin over a UI element are skipped, so only a touch on the bare
                // table area switches the focused pad view back to option mode.
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    if (gView[gameChannel] != null)
                    {
                        gView[gameChannel].GetComponent<GameView>().padView.GetComponent<padViewController>().UpdateOptionMode(GameButton.BTN_OPTION_MODE.OPTION);
                    }
                }
            }
        }

        Swipe();

        if (isMovedCamera == true)
        {
            // The move ends 0.55 s early: with the 1.02 s duration set in changeGameTable, the
            // camera snaps to its target and the channel is committed once about 0.47 s have
            // passed.
            if (timePassedForCamera >= cameraAniDuration - 0.55f)
            {
                isMovedCamera = false;
                // targetCamera is a Vector2, so this sets z to 0; the assignment at the end of the
                // same frame restores z to -10.
                Camera.main.transform.position = targetCamera;

                gameChannel = targetChannel;
                isChannelChanging = false;

                // Every open table except the new focus is blurred, and then the new one is
                // focused, so exactly one view is in focus after a move.
                for (int i = 0; i < gView.Length; i++)
                {
                    if (gView[i] != null && i != gameChannel)
                    {
                        gView[i].GetComponent<GameView>().OnBlur();
                    }
                }

                gView[gameChannel].GetComponent<GameView>().OnFocus();
            }

            float timePosted;
            // The fraction t = elapsed / duration is applied to the camera's current position
            // rather than to the start point, so each frame covers a share of what is left and the
            // motion slows as it nears the target.
            timePosted = timePassedForCamera / cameraAniDuration;

            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, targetCamera, timePosted);
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, -10);

            timePassedForCamera += Time.deltaTime;
        }
    }

    void UpdateViewWithReferenceResolution()
    {
        // For a 1080 x 2400 screen the rate is 2400 / 1080 ≈ 2.22; if that is at least
        // Global.global.splitRate the camera shows a larger area (size 6), otherwise size 5.
        float rate = (float)Screen.height / (float)Screen.width;
        bool isRateLargerThanSplitRate = false;
        if (rate >= Global.global.splitRate)
        {
            isRateLargerThanSplitRate = true;
        }

        Camera.main.orthographicSize = isRateLargerThanSplitRate ? 6.0f : 5.0f;
    }

    // ### Swipe Function

    public void closeTable()
    {
        swipeUpForCloseTable();
    }

    public void swipeAndTouchUpForChannelMove(int _targetChannel)
    {
        // Clearing the bar's active table marks the move as manual, so MultiTableBarView's
        // automatic switching holds back until a turn is close to running out.
        multiTableBarView.GetComponent<MultiTableBarView>().activeTableToNull();
        multiTableBarView.GetComponent<MultiTableBarView>().moveChannel(_targetChannel);
    }

    void swipeUpForCloseTable()
    {
        if (isChannelChanging == true)
        {
            return;
        }

        // The channel is captured here so the popup's confirm callback closes the table that was
        // in focus when the popup opened, even if gameChannel has changed by the time it is
        // confirmed.
        int currentChannel = gameChannel;
        if (currentChannel < 0 || kpoker.gView[currentChannel] == null)
        {
            return;
        }

        string msg = Format.ToString(Global.global.langCommonMessage["GC-confirm-close-window"]);
        // Removes the two-character text backslash-r from the message text, not a carriage-return
        // character.
        msg = msg.Replace("\\r", "");
        // The first callback does nothing and the second closes the captured channel through
        // lib_path.path.closeWindow.
        kpoker.gView[currentChannel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(msg, 101, () => { }, () =>
        {
            lib_path.path.closeWindow(currentChannel);
        }, 0);
    }

    bool isSwipeArea()
    {
        // 유니티 기준으로 약정의 -1.8y ~ 4.9y를 제한함
        // 250522 스피드아이스, 스윕, 스톡 예측에서 scale 된 팝업 스와이프 닫힘 버그로 인한 동작 제한 임시 추가
        Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // touchBeganPos was stored in screen pixels, so it is converted here so that both ends of
        // the gesture are tested against the same world-space band.
        Vector3 touchBeganPosUnity = Camera.main.ScreenToWorldPoint(touchBeganPos);

        if (touchPos.y >= -1.8f && touchPos.y <= 4.9f && touchBeganPosUnity.y >= -1.8f && touchBeganPosUnity.y <= 4.9f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads one press-and-release per gesture through the mouse API and classifies it by its
    /// dominant axis: up asks to close the table, right and left move to the neighbour channel that
    /// CtrUI reports, and down does nothing.
    /// </summary>
    void Swipe()
    {
        if (isChannelChanging == true)
        {
            return;
        }

        // No gesture is handled when no table is open on the focused channel, so the popup lookups
        // below always have a view to search.
        if (kpoker.gView[kpoker.gameChannel] == null)
        {
            return;
        }

        Transform channelToCare;
        channelToCare = kpoker.gView[kpoker.gameChannel];

        // Any open buy-in, common or jackpot deal-making popup on the focused table blocks swipes,
        // so drags inside a popup never close the table or switch channels.
        if (channelToCare.GetComponentInChildren<CommonUiBuyInPopup>().isCompletelyOpened || channelToCare.GetComponentInChildren<CommonUiPopup>().isOpened || channelToCare.GetComponentInChildren<CommonUiJackpotDealMakingPopup>().isOpened)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            touchBeganPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            touchEndedPos = Input.mousePosition;
            touchDif = touchEndedPos - touchBeganPos;

            // Example: a drag of (10, 60) px passes the 40 px threshold, and because |y| > |x|
            // with y positive it counts as an upward swipe. A drag whose |x| equals |y| matches
            // none of the branches below.
            if (Mathf.Abs(touchDif.y) > swipeSensitivity || Mathf.Abs(touchDif.x) > swipeSensitivity)
            {
                if (touchDif.y > 0 && Mathf.Abs(touchDif.y) > Mathf.Abs(touchDif.x))   // swipe up
                {
                    // 250522 스피드아이스, 스윕, 스톡 예측에서 scale 된 팝업 스와이프 닫힘 버그로 인한 동작 제한 임시 추가
                    if (isSwipeArea() == false)
                        return;

                    swipeUpForCloseTable();
                    // swipe up
                }
                else if (touchDif.y < 0 && Mathf.Abs(touchDif.y) > Mathf.Abs(touchDif.x))
                {

                }
                else if (touchDif.x > 0 && Mathf.Abs(touchDif.y) < Mathf.Abs(touchDif.x))   // swipe right
                {
                    int upChannelNum;
                    // A right swipe asks CtrUI for the up channel; a negative result means there
                    // is none and the swipe is dropped.
                    upChannelNum = CtrUI.ctrUI.getUpChannel(gameChannel);
                    if (upChannelNum >= 0)
                    {
                        swipeAndTouchUpForChannelMove(upChannelNum);
                    }
                }
                else if (touchDif.x < 0 && Mathf.Abs(touchDif.y) < Mathf.Abs(touchDif.x))
                {
                    int downChannelNum;
                    // Example: a drag of (-50, 20) px is a left swipe, which asks CtrUI for the
                    // down channel and moves only if the result is 0 or more.
                    downChannelNum = CtrUI.ctrUI.getDownChannel(gameChannel);
                    if (downChannelNum >= 0)
                    {
                        swipeAndTouchUpForChannelMove(downChannelNum); // swipe left
                    }
                }
            }
        }
    }

    // ### add or remove Channel

    public void addGameView(int channel)
    {
        // Example: channel 2 is placed at local x = -0.15 + 12 = 11.85, y = -0.77; changeGameTable
        // uses the same formula when a slot is empty.
        gView[channel] = Instantiate(gViewPrefab);
        gView[channel].transform.parent = transform;
        gView[channel].transform.localPosition = new Vector2(-0.15f + (6 * channel), -0.77f);
        // Orders 1 to 4 keep a newly added view below the focused one, which holds 10.
        gView[channel].GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = channel + 1;
        gView[channel].GetComponent<GameView>().tableInfoView = tableInfoView;

        // Passes gameChannel rather than the new channel, so the highlight stays on the focused
        // table while the new table's button leaves its not-in-game colors.
        multiTableBarView.GetComponent<MultiTableBarView>().setTableColor(gameChannel);
    }

    public void removeGameView(int channel)
    {
        if (gView[channel] != null)
        {
            // Unity destroys the object at the end of the frame, but the slot is cleared at once,
            // so the null checks elsewhere treat the channel as closed right away.
            Destroy(gView[channel].gameObject);
            gView[channel] = null;
        }

        // With the slot now null, the bar button takes its not-in-game colors.
        multiTableBarView.GetComponent<MultiTableBarView>().setTableColorForRemovedTable(channel);
    }

    /// <summary>
    /// Appends to proPlayerList without clearing it first, so each call adds the whole set again.
    /// </summary>
    public void UpdateProPlayerList()
    {
        AddProPlayer("ProPlayer01", "100511");
        AddProPlayer("ProPlayer02", "100521");
        AddProPlayer("ProPlayer03", "100531");
        AddProPlayer("ProPlayer04", "100541");
        AddProPlayer("ProPlayer05", "100551");
        AddProPlayer("ProPlayer06", "100561");
        AddProPlayer("ProPlayer07", "100511");
        AddProPlayer("ProPlayer08", "100581");
        AddProPlayer("ProPlayer09", "100591");
        AddProPlayer("ProPlayer10", "100601");
        AddProPlayer("ProPlayer11", "100611");
        AddProPlayer("ProPlayer12", "100621");
        AddProPlayer("ProPlayer13", "100511");
        AddProPlayer("ProPlayer14", "100641");
        AddProPlayer("ProPlayer15", "100651");
        AddProPlayer("ProPlayer16", "100661");
        AddProPlayer("ProPlayer17", "100671");
        AddProPlayer("ProPlayer18", "100681");
        AddProPlayer("ProPlayer19", "100691");
        AddProPlayer("ProPlayer20", "100701");
        AddProPlayer("ProPlayer21", "100711");
        AddProPlayer("ProPlayer22", "100721");
        AddProPlayer("ProPlayer23", "100731");
        AddProPlayer("ProPlayer24", "100741");
        AddProPlayer("ProPlayer25", "100751");
        AddProPlayer("ProPlayer26", "100761");
        AddProPlayer("ProPlayer27", "100771");
        AddProPlayer("ProPlayer28", "100781");
        AddProPlayer("ProPlayer29", "100791");
        AddProPlayer("ProPlayer30", "100801");
        AddProPlayer("ProPlayer31", "100811");
        AddProPlayer("ProPlayer32", "100821");
        AddProPlayer("ProPlayer33", "100831");
        AddProPlayer("ProPlayer34", "100841");
        AddProPlayer("ProPlayer35", "100851");
        AddProPlayer("ProPlayer36", "100861");
        AddProPlayer("ProPlayer37", "100871");
        AddProPlayer("ProPlayer38", "100881");
        AddProPlayer("ProPlayer39", "100891");
        AddProPlayer("ProPlayer40", "100901");
        AddProPlayer("ProPlayer41", "100911");
        AddProPlayer("ProPlayer42", "100921");
        AddProPlayer("ProPlayer43", "100931");
        AddProPlayer("ProPlayer44", "100941");
        AddProPlayer("ProPlayer45", "100951");
        AddProPlayer("ProPlayer46", "100961");
        AddProPlayer("ProPlayer47", "100971");
        AddProPlayer("ProPlayer48", "100981");
        AddProPlayer("ProPlayer49", "100991");
        AddProPlayer("ProPlayer50", "101001");
        AddProPlayer("ProPlayer51", "101011");
        AddProPlayer("ProPlayer52", "101021");
        AddProPlayer("ProPlayer53", "101031");
        AddProPlayer("ProPlayer54", "101041");
        AddProPlayer("ProPlayer55", "101051");
        AddProPlayer("ProPlayer56", "101061");
        AddProPlayer("ProPlayer57", "101071");
        AddProPlayer("ProPlayer58", "101081");
        AddProPlayer("", "101091");
        AddProPlayer("ProPlayer59", "101101");
        AddProPlayer("ProPlayer60", "101111");
        AddProPlayer("ProPlayer61", "101121");
        AddProPlayer("ProPlayer62", "101131");
        AddProPlayer("ProPlayer63", "101141");
        AddProPlayer("ProPlayer64", "101151");
        AddProPlayer("ProPlayer65", "101161");
        AddProPlayer("ProPlayer66", "101171");
        AddProPlayer("ProPlayer67", "101181");
        AddProPlayer("ProPlayer68", "101191");
        AddProPlayer("ProPlayer69", "101201");
        AddProPlayer("ProPlayer70", "101211");
        AddProPlayer("ProPlayer71", "101221");
        AddProPlayer("ProPlayer72", "101231");
        AddProPlayer("ProPlayer73", "101241");
        AddProPlayer("ProPlayer74", "101251");
        AddProPlayer("ProPlayer75", "101251");
        AddProPlayer("ProPlayer76", "101251");
        AddProPlayer("ProPlayer77", "101251");
        AddProPlayer("ProPlayer78", "101251");
        AddProPlayer("ProPlayer79", "101251");
        AddProPlayer("ProPlayer80", "101251");
        AddProPlayer("ProPlayer81", "101251");
        AddProPlayer("ProPlayer82", "101251");
        AddProPlayer("PROPLAYER78", "101251");
        AddProPlayer("ProPlayer83", "101251");
        AddProPlayer("ProPlayer84", "101261");
        AddProPlayer("ProPlayer85", "101261");
        AddProPlayer("ProPlayer46", "101261");
        AddProPlayer("ProPlayer86", "101261");
        AddProPlayer("ProPlayer87", "101261");
        AddProPlayer("ProPlayer88", "101261");
        AddProPlayer("ProPlayer89", "101261");
        AddProPlayer("ProPlayer90", "101261");
        AddProPlayer("ProPlayer91", "101261");
        AddProPlayer("ProPlayer92", "101261");
        AddProPlayer("ProPlayer93", "101271");
        AddProPlayer("ProPlayer94", "101281");
        AddProPlayer("ProPlayer17", "101291");
        AddProPlayer("ProPlayer27", "101301");
    }

    /// <summary>
    /// Builds a JSON object with id and avatar fields; ids are not checked against entries already
    /// in the list.
    /// </summary>
    void AddProPlayer(string id, string avatar)
    {
        JSONObject playerObj = new JSONObject();

        playerObj.AddField("id", id);
        playerObj.AddField("avatar", avatar);

        proPlayerList.Add(playerObj);
    }

    public List<JSONObject> GetProPlayerList()
    {
        // Returns the field itself, so a caller that changes the list changes the one held here.
        return proPlayerList;
    }

    // ### multiTable method

    public void changeChannel(int channel)
    {
        // A change to the current channel, a change while another is in progress, or a change to
        // an empty slot is dropped before any bar or camera state is touched.
        if (gameChannel == channel)
        {
            return;
        }

        if (isChannelChanging == true)
        {
            return;
        }

        if (kpoker.gView[channel] == null)
        {
            return;
        }

        // The bar is recolored first so the highlight moves as soon as the request is accepted,
        // before the camera has moved.
        multiTableBarView.GetComponent<MultiTableBarView>().changeChannel(channel);
        changeGameTable(channel);
    }

    /* camera movement */
    public void changeGameTable(int channel)
    {
        // This local shadows the targetChannel field; it is copied into the field below so Update
        // can commit it when the move ends.
        int targetChannel = channel;
        if (gView[gameChannel] != null)
        {
            // The pad and common UI of the table being left are hidden at the start of the move.
            gView[gameChannel].GetComponent<GameView>().padView.gameObject.SetActive(false);
            gView[gameChannel].GetComponent<GameView>().commonUiRootPanel.gameObject.SetActive(false);

            if (gView[gameChannel].GetComponentInChildren<CommonUiAvatarWheelPopup>().getHidden() == false)
            {
                gView[gameChannel].GetComponentInChildren<CommonUiAvatarWheelPopup>().hideAvatarWheelView();
            }
        }

        isMovedCamera = true;
        isChannelChanging = true;

        Vector2 currentCamera;
        currentCamera = Camera.main.transform.position;

        float gameView_x_range;
        // The camera shifts by the x distance between the two views. If the current slot is empty,
        // its x is taken from the world position that addGameView would give that channel.
        // Example: with both views in place, moving from channel 0 to channel 2 gives 6 * 2 = 12
        // units.
        gameView_x_range = gView[targetChannel].transform.position.x -
        (gView[gameChannel] != null ? gView[gameChannel].transform.position.x : transform.TransformPoint(new Vector3(-0.15f + (6 * gameChannel), -0.77f, 0)).x);

        targetCamera = new Vector3(currentCamera.x + gameView_x_range,
        currentCamera.y,
        -10.0f);

        float distance = Vector3.Distance(currentCamera, targetCamera);
        // Dividing the distance by distance / 1.02 fixes the duration at 1.02 s whatever the
        // distance, so a move of 12 units takes as long as a move of 6.
        movePerDistanceCamera = distance / 1.02f;  // 1.02 is the seconds for animation
        cameraAniDuration = Vector3.Distance(currentCamera, targetCamera) / movePerDistanceCamera;
        timePassedForCamera = 0.0f;

        this.targetChannel = targetChannel;

        for (int i = 0; i < gView.Length; i++)
        {
            if (gView[i] != null)
            {
                if (i == targetChannel)
                {
                    // The target gets 10 and every other open view gets i + 2 (2 to 5), so the
                    // target draws above the others throughout the move.
                    gView[i].GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 10;
                }
                else
                {
                    gView[i].GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = i + 2;
                }
            }
        }
    }
}
