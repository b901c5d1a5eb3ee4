using Assets.lib_slot.Scripts.View.Tribal;
using Assets.lib_sound;
using Assets.lib_tournament_page.Scripts.View.JackpotArea.TournamentRewardWinningNumber;
using ElRaccoone.Promises;
using static lib_sound;
using System;
using System.Numerics;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using static GameButton;

public class GameView : MonoBehaviour
{
    public Transform playerView;
    public Transform boardCardLayer;
    public Transform padView;
    public Transform tableInfoView;
    public Transform tableView;
    public Transform frameView;
    public Transform animationView;
    public RectTransform commonUiRootPanel;

    public DelayPacketQueue delayQueue = new DelayPacketQueue();

    int channel = -1;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    private async void playAllInSuspense()
    {
        // Seconds since allInSuspenseTimestamp, wrapped into a 6-second cycle and rounded to two
        // decimals. For example, 14000 ms elapsed gives 14, then 14 % 6 = 2, so 200 / 100 = 2.0 s.
        var musicTime= Convert.ToDouble(Math.Round(Convert.ToDecimal(
            (DateFormat.newDateGetTime() - Kpoker.kpoker.gView[GetComponent<gameModel>().channel].GetComponent<gameModel>().allInSuspenseTimestamp) / 1000
        ) % 6 * 100)/100);
        var adjusmentMusicTime = Convert.ToSingle(musicTime); 
        
        // NOTE 2024.08.13: 재생 시점 튐 문제 해결 위해, 0.02초 인터벌 부여
        sound.setVolume(inc_mode.SOUND_ALL_IN_SUSPENSE, 0);
        await Task.Delay(20);
        sound.setSoundTime(inc_mode.SOUND_ALL_IN_SUSPENSE, adjusmentMusicTime);
        sound.setVolume(inc_mode.SOUND_ALL_IN_SUSPENSE, 100);

        // Only starts the suspense when it is not already playing. A track that is still playing has
        // just been re-seeked above and is not restarted.
        if(!sound.isSoundPlaying(inc_mode.SOUND_ALL_IN_SUSPENSE))
        {
            sound.playSound(GetComponent<gameModel>().channel, inc_mode.SOUND_ALL_IN_SUSPENSE);
        }
    }
 
    /// <summary>
    /// Turns on the table's pad and common UI when the table gains focus, and resumes whichever
    /// music flags the gameModel has set.
    /// </summary>
    public void OnFocus()
    {
        padView.gameObject.SetActive(true);
        commonUiRootPanel.gameObject.SetActive(true);
        
        // Sound 27 is only unmuted here, because OnBlur mutes it rather than stopping it, so it
        // picks up where it is playing. A missing gameModel skips both music branches.
        if (GetComponent<gameModel>() != null && GetComponent<gameModel>().isMysteryBountyMusicOn)
        {
            sound.unmuteSound(inc_mode.SOUND_MYSTERY_BOUNTY_BACKGROUND);
        }

        if (GetComponent<gameModel>() != null && GetComponent<gameModel>().isAllInSuspenseMusicOn)
        {
            playAllInSuspense();
        }

        Kpoker.kpoker.tableInfoView.GetComponent<TableInfoViewController>().toggleXButton();

    }

    /// <summary>
    /// Turns off the table's pad and common UI and silences its music when the table loses focus.
    /// Being async void, it returns to the caller at the 20 ms wait before the suspense is stopped.
    /// </summary>
    public async void OnBlur()
    {
        padView.gameObject.SetActive(false);
        commonUiRootPanel.gameObject.SetActive(false);
        
        if (GetComponent<gameModel>() != null && GetComponent<gameModel>().isMysteryBountyMusicOn)
        {
            sound.muteSound(inc_mode.SOUND_MYSTERY_BOUNTY_BACKGROUND);
        }

        // The suspense is silenced first and stopped 20 ms later, so the stop itself is not heard.
        // When focus returns, playAllInSuspense resumes it at the position computed from the
        // timestamp, not where it stopped.
        if(sound.isSoundPlaying(inc_mode.SOUND_ALL_IN_SUSPENSE))
        {
            // NOTE 2024.08.13: 미세한 0.2초 간격으로, 베이스곡 소리가 튀는 문제 => 0.02초 지연으로 튀는 것 방지
            sound.setVolume(inc_mode.SOUND_ALL_IN_SUSPENSE, 0);
            await Task.Delay(20);

            sound.stopSound(inc_mode.SOUND_ALL_IN_SUSPENSE);
        }
    }

    public void initLayer()
    {
        boardCardLayer.GetComponent<BoardCardLayer>().initLayer();
        playerView.GetComponent<PlayView>().initLayer();
        tableView.GetComponent<tableView>().initLayer();
        Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<GameView>().padView.GetComponent<padViewController>();

    }
    
    /// <summary>
    /// Sends "onChannel" with the channel to every component on this object and its children that
    /// defines that method.
    /// </summary>
    public void broadcastOnChannel(int channel)
    {
        gameObject.BroadcastMessage("onChannel", channel);
    }

    //감쳐진 팝업들은 제외
    public void stopTimersAndAnimations()
    {
        // Stops running timers and animations on each sub-view and on the common UI popups found
        // under this object. GetComponentInChildren skips inactive children by default, so hidden
        // popups are left alone.
        GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().stopTimersAndAnimations();
        GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimersAndAnimations();
        GetComponent<GameView>().tableView.GetComponent<tableView>().stopTimersAndAnimations();
        GetComponent<GameView>().padView.GetComponent<padViewController>().stopTimersAndAnimations();
        GetComponent<GameView>().frameView.GetComponent<FrameView>().stopTimersAndAnimations();
        GetComponent<GameView>().animationView.GetComponent<AnimationView>().stopTimersAndAnimations();
        
        GetComponent<GameView>().GetComponentInChildren<CommonUiBubblePopup>()?.stopTimersAndAnimations();
        GetComponent<GameView>().GetComponentInChildren<CommonUiBuyInPopup>()?.stopTimersAndAnimations();
        GetComponent<GameView>().GetComponentInChildren<CommonUiJackpotDealMakingPopup>()?.stopTimersAndAnimations();
        GetComponent<GameView>().GetComponentInChildren<CommonUiLevelUpPopup>()?.stopTimersAndAnimations();
        GetComponent<GameView>().GetComponentInChildren<CommonUiPopup>()?.stopTimersAndAnimations();
        GetComponent<GameView>().GetComponentInChildren<CommonUiSystemWidePopup>()?.stopTimersAndAnimations();
        GetComponent<GameView>().GetComponentInChildren<CommonUiOpenSimilarPopup>()?.stopTimersAndAnimations();
		
		//All-In 애니메이션 제거
        CtrUIAniCombination.ctrUIAniCombination.clearSplashPotHandAnimation(channel);
    }

}
