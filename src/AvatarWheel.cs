/*
 * Lets a seated player choose an avatar from a wheel. An avatar code is split into a set number
 * (the tens) and a face within that set (the units). showAvatarWheelView records the seat and any
 * pro-player list, then shows the wheel. Face clicks and the left/right arrows change avatarNum
 * and faceCategoryNum, and _updateAvatarForWheel redraws the wheel after each change. Clicking the
 * centre face makes _updateAvatar put the two numbers back together into selectedAvatarNum, show
 * it at the seat's PlayerArea and send it to the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using ElRaccoone.Promises;

public class AvatarWheel : MonoBehaviour
{
    public Transform wheel;
    public RectTransform wheelPanel;
    public RectTransform avatar;
    /// <summary>
    /// The face slots hold sprites 0 to 4. Hiding always touches the first MAX_FACE_NUM entries,
    /// while filling indexes one slot per sprite loaded for a set.
    /// </summary>
    public RectTransform[] faces;

    private int seatNumber;
    private int positionNumber;
    /// <summary>
    /// -1 means no channel has been pushed through onChannel, so getId asks the parent gameModel
    /// each time instead.
    /// </summary>
    private int channel = -1;

    /// <summary>
    /// Each entry's "avatar" field holds a full avatar code. Dividing it by 10 gives the set number
    /// that the arrows step through.
    /// </summary>
    private List<JSONObject> proPlayerAvatar;

    private bool isProPlayer;
    /// <summary>
    /// selectedAvatarNum is the full code to save, avatarNum is the set on the wheel (0 is the
    /// default set), and faceCategoryNum is the face from 1 to 5.
    /// </summary>
    private int selectedAvatarNum;
    private int avatarNum;
    private int faceCategoryNum;
    /// <summary>
    /// True when the set on the wheel differs from the set of Global.global.avatar. _updateAvatar
    /// writes it into the preferences.
    /// </summary>
    private bool modifiedProPlayerAvatar;

    private const int MAX_FACE_NUM = 5;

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
    /// The pro-player list is taken only when it is non-null and non-empty. In that case the arrows
    /// also pass through the pro-player sets after set 49.
    /// </summary>
    public void showAvatarWheelView(bool isShow, int avatarNum, int seatNumber, int positionNumber, List<JSONObject> proPlayer)
    {
        this.seatNumber = seatNumber;
        this.positionNumber = positionNumber;
        setAvatar(avatarNum, seatNumber);

        if (proPlayer != null && proPlayer.Count > 0)
        {
            isProPlayer = true;
            proPlayerAvatar = proPlayer;
        }

        wheelPanel.gameObject.SetActive(true);
    }

    public void hideAvatarWheelView()
    {
        wheelPanel.gameObject.SetActive(false);

        for (int i = 0; i < MAX_FACE_NUM; i++)
        {
            faces[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// face is the 1-based face within the current set. With set 3 on the wheel, clicking face 2
    /// passes 32 to setAvatar, which decodes it straight back to set 3, face 2.
    /// </summary>
    public void OnFaceClicked(int face)
    {
        setAvatar(_getAvatarRealNumber(face));
    }

    /// <summary>
    /// The choice is saved before the wheel is hidden, so the save reads the set and face still on
    /// display.
    /// </summary>
    public void OnCenterFaceClicked()
    {
        _updateAvatar();
        hideAvatarWheelView();
    }

    public void OnPanelClicked()
    {
        hideAvatarWheelView();
    }

    public void setPos()
    {

    }

    /// <summary>
    /// Splits a code into set and face. Codes below 11 mean the default set 0, and faceCategoryNum
    /// is left as it was. For 37 the set is 3 and the face 7; that face is out of 1 to 5, so it
    /// becomes 1. For 40 the face is 0, which also becomes 1.
    /// </summary>
    private void setAvatar(int avatarNum, int seatNumber = -1)
    {
        selectedAvatarNum = avatarNum;

        if (avatarNum < 11)
        {
            avatarNum = 0;
            this.avatarNum = avatarNum;
        }
        else
        {
            this.avatarNum = avatarNum / 10;
            faceCategoryNum = avatarNum % 10;

            if (faceCategoryNum > 5 || faceCategoryNum == 0)
            {
                faceCategoryNum = 1;
            }
        }

        _updateAvatarForWheel();
    }

    /// <summary>
    /// Set 0 hides every face and shows one default wheel sprite at normal size. Any other set
    /// loads every sprite under Avatar{n}, puts them in the face slots in load order, and shows the
    /// chosen face enlarged in the centre.
    /// </summary>
    private void _updateAvatarForWheel()
    {
        if (avatarNum == 0)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>("DynamicImg/SelectAvatar/Avatar_Wheel");

            for (int i = 4; i >= 0; i--)
            {
                faces[i].gameObject.SetActive(false);
            }

            avatar.GetComponent<Image>().sprite = lib_util.GetSpriteByName(sprites, "Avatar_Wheel_1");
            avatar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("DynamicImg/SelectAvatar/Avatar{0}", avatarNum.ToString());

            Sprite[] sprites = Resources.LoadAll<Sprite>(sb.ToString());

            // faceCategoryNum - 1 indexes the same loaded array, so the set's folder needs at
            // least that many sprites.
            for (int i = sprites.Length - 1; i >= 0; i--)
            {
                faces[i].GetComponent<Image>().sprite = sprites[i];
                faces[i].gameObject.SetActive(true);
            }

            avatar.GetComponent<Image>().sprite = sprites[faceCategoryNum - 1];
            avatar.transform.localScale = new Vector3(1.6f, 1.6f, 1.0f);
        }
    }

    /// <summary>
    /// Picking another set always resets the face to 1. Any direction other than "left" or "right"
    /// keeps the set but still redraws the wheel. The modified flag is recomputed only while the
    /// stored preference is absent or false.
    /// </summary>
    public void changeAvatar(string direction)
    {
        faceCategoryNum = 1;

        if (direction == "right")
        {
            avatarNum = _getNextRightAvatar(avatarNum);
        }
        else if (direction == "left")
        {
            avatarNum = _getNextLeftAvater(avatarNum);
        }

        if (Global.global.preference.HasField("modifiedProPlayerAvatar") == false
            || Format.ToBool(Global.global.preference["modifiedProPlayerAvatar"]) == false)
        {
            modifiedProPlayerAvatar = _getModifiedProPlayerAvatar();
        }

        _updateAvatarForWheel();
    }

    /// <summary>
    /// Wraps around the sets. Without pro players, left from 0 goes to 49. With pro-player avatars
    /// 601 and 612, left from 0 goes to set 61, from 61 to 60, and from 60 (index -1) to 49. Other
    /// sets step down by one.
    /// </summary>
    private int _getNextLeftAvater(int currentAvatar)
    {
        if (currentAvatar == 0)
        {
            if (isProPlayer == true)
            {
                return Format.ToInt(proPlayerAvatar[proPlayerAvatar.Count - 1]["avatar"]) / 10;
            }

            return 49;
        }

        // This tests the list itself, not isProPlayer, so the list is searched whenever one has
        // been stored.
        if (proPlayerAvatar != null && lib_util.util.IsContainAvatarInProPlayerList(currentAvatar, proPlayerAvatar) == true)
        {
            int targetIndex = _getPrevProPlayerAvatarIndex(currentAvatar, proPlayerAvatar);

            if (targetIndex > -1)
            {
                return Format.ToInt(proPlayerAvatar[targetIndex]["avatar"]) / 10;
            }

            return 49;
        }

        return --currentAvatar;
    }

    /// <summary>
    /// This is the mirror of the left step. From 49 it goes to the first pro-player set, or to 0
    /// without pro players. From the last pro-player set the next index equals Count, so it returns
    /// 0.
    /// </summary>
    private int _getNextRightAvatar(int currentAvatar)
    {
        if (currentAvatar == 49)
        {
            if (isProPlayer == true)
            {
                return Format.ToInt(proPlayerAvatar[0]["avatar"]) / 10;
            }

            return 0;
        }

        if (proPlayerAvatar != null && lib_util.util.IsContainAvatarInProPlayerList(currentAvatar, proPlayerAvatar) == true)
        {
            int targetIndex = _getNextProPlayerAvatarIndex(currentAvatar, proPlayerAvatar);

            if (targetIndex < proPlayerAvatar.Count)
            {
                return Format.ToInt(proPlayerAvatar[targetIndex]["avatar"]) / 10;
            }

            return 0;
        }

        return ++currentAvatar;
    }

    /// <summary>
    /// The result is true when the wheel's set differs from the set of the account's current
    /// avatar. Int32.Parse throws if Global.global.avatar is not numeric.
    /// </summary>
    private bool _getModifiedProPlayerAvatar()
    {
        return (avatarNum == Int32.Parse((Int32.Parse(Global.global.avatar) / 10).ToString()) ? false : true);
    }

    private int _getPrevProPlayerAvatarIndex(int avatarNum, List<JSONObject> proPlayerList)
    {
        return (_getIndexOfAvatarInProPlayer(avatarNum, proPlayerList) - 1);
    }

    private int _getNextProPlayerAvatarIndex(int avatarNum, List<JSONObject> proPlayerList)
    {
        return (_getIndexOfAvatarInProPlayer(avatarNum, proPlayerList) + 1);
    }

    /// <summary>
    /// Scans from the end towards the start and overwrites on every match, so the lowest matching
    /// index wins. It returns -1 when no entry matches, and entries without an "avatar" field never
    /// match.
    /// </summary>
    private int _getIndexOfAvatarInProPlayer(int avatarNum, List<JSONObject> proPlayerList)
    {
        int result = -1;

        for (int i=proPlayerList.Count-1; i>=0; i--)
        {
            int v = -1;

            if (proPlayerList[i].HasField("avatar") == true)
            {
                v = Format.ToInt(proPlayerList[i]["avatar"]) / 10;
            }

            if (v == avatarNum)
            {
                result = i;
            }
        }

        return result;
    }

    /// <summary>
    /// Puts set and face back together, so set 3 with face 2 saves 32, and set 0 always saves 0.
    /// The preference-flag check then picks the path: while a pro-player list is present and the
    /// flag is unset, the flag is saved first. In that case the seat and profile change only after
    /// the preference save succeeds. Failures from both requests are caught and dropped.
    /// </summary>
    private void _updateAvatar()
    {
        if (_getAvatarRealNumber(faceCategoryNum) != selectedAvatarNum)
        {
            if (avatarNum == 0)
            {
                selectedAvatarNum = 0;
            }
            else
            {
                selectedAvatarNum = _getAvatarRealNumber(faceCategoryNum);
            }
        }

        bool tempModified = false;

        if (Global.global.preference.HasField("modifiedProPlayerAvatar") == true)
        {
            tempModified = Format.ToBool(Global.global.preference["modifiedProPlayerAvatar"]);
        }

        if (proPlayerAvatar != null && tempModified == false)
        {
            Global.global.preference.SetField("modifiedProPlayerAvatar", modifiedProPlayerAvatar);
            RestConfiguration.restConfiguration.setPreference(Global.global.preference)
                .Then(() =>
                {
                    // Finds this channel's game view and updates the PlayerArea at the recorded
                    // seat.
                    Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[seatNumber].GetComponent<PlayerArea>().SetAvatar(selectedAvatarNum.ToString(), false);
                    JSONObject setProfileData = new JSONObject();
                    setProfileData.AddField("avatar", selectedAvatarNum.ToString());
                    restAccount.raccount.SetProfile(setProfileData)
                        .Then(() =>
                        {

                        })
                        .Catch((rej) =>
                        {

                        });
                })
                .Catch((rej) =>
                {

                });
        }
        else
        {
            Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().player[seatNumber].GetComponent<PlayerArea>().SetAvatar(selectedAvatarNum.ToString(), false);
            JSONObject setProfileData = new JSONObject();
            setProfileData.AddField("avatar", selectedAvatarNum.ToString());
            restAccount.raccount.SetProfile(setProfileData)
                .Then(() =>
                {

                })
                .Catch((rej) =>
                {

                });
        }
    }

    /// <summary>
    /// Gives set * 10 + face, for example set 12 with face 3 gives 123.
    /// </summary>
    private int _getAvatarRealNumber(int idx)
    {
        return (avatarNum * 10) + idx;
    }
}
