using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CommonUiAvatarWheelPopup : MonoBehaviour
{
	public delegate void CallbackAvatarWheelPopup(JSONObject obj, List<JSONObject> proPlayerAvatar);

	//아바타 휠 팝업 관련 기능을 수행합니다.
	public static CommonUiAvatarWheelPopup popup;
	public RectTransform wheelPanel;
	public Transform wheel;
	public RectTransform avatar;
	public RectTransform[] faces;

	int seatNumber;
	int positionNumber;
	int channel = -1;
	List<JSONObject> proPlayerAvatar = null;
	bool isProPlayer = false;
	int selectedAvatarNum = 0;
	int avatarNum;
	int faceCategoryNum;
	bool modifiedProPlayerAvatar = false;

	// 서버에 정의되어진 표정 수
	const int MAX_FACE_NUM = 5;

	CallbackAvatarWheelPopup avatarWheelPopupCallback = null;

	void Awake ()
	{
		// Last instance to wake becomes the shared popup.
		popup = this;

	}

	public void showAvatarWheelView(bool isShow, int avatarNum, int seatNumber, int positionNumber, List<JSONObject> proPlayer, CallbackAvatarWheelPopup _callback)
	{
		this.seatNumber = seatNumber;
		this.positionNumber = positionNumber;
		this.setAvatar(avatarNum, seatNumber);

		// Pro player state is only ever set, never cleared, so a later call without a list keeps
		// the previous one.
		if (proPlayer != null && proPlayer.Count > 0) {
			this.isProPlayer = true;
			this.proPlayerAvatar = proPlayer;
		}

		this.wheelPanel.gameObject.SetActive(true);

		// A null callback keeps the previously registered one.
		if (_callback != null) {
			this.avatarWheelPopupCallback = _callback;	
		}
	}

	public void hideAvatarWheelView()
	{
		wheelPanel.gameObject.SetActive(false);

		for(int i = 0; i < MAX_FACE_NUM; i++)
		{
			faces[i].gameObject.SetActive(false);
		}
	}
	
	public void OnFaceClicked(int face)
	{
		this.setAvatar(_getAvatarRealNumber(face));
	}

	public void OnCenterFaceClicked()
	{
		this._updateAvatar();
		hideAvatarWheelView();
	}

	public void OnPanelClicked()
	{
		hideAvatarWheelView();
	}

	public void setPos()
	{

	}

	void setAvatar(int avatarNum, int seatNumber = -1)
	{
		selectedAvatarNum = avatarNum;

		// 기본 프로필 중 '텍스트'인 이미지만 따로 분리
		if (avatarNum < 11)
		{
			avatarNum = 0;
			this.avatarNum = avatarNum;
		}
		else
		{
			this.avatarNum = avatarNum / 10;
			this.faceCategoryNum = avatarNum % 10;
			// Face 0 or above MAX_FACE_NUM falls back to face 1.
			if (faceCategoryNum > MAX_FACE_NUM || faceCategoryNum == 0)
				faceCategoryNum = 1;
		}

		this._updateAvatarForWheel();
	}

	void _updateAvatarForWheel()
	{

		if (avatarNum == 0)
		{
			Sprite[] textSprites = Resources.LoadAll<Sprite>("DynamicImg/SelectAvatar/Avatar_Wheel");

			// 텍스트는 얼굴이 5개가 될 수 없으니 일단 다 안보이게 한다.
			for (int i = MAX_FACE_NUM - 1; i >= 0; i--)
			{
				faces[i].gameObject.SetActive(false);
			}

			avatar.GetComponent<Image>().sprite = lib_util.GetSpriteByName(textSprites, "Avatar_Wheel_1");
			avatar.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			return;
		}

		StringBuilder sbAvatarPath = new StringBuilder();
		sbAvatarPath.AppendFormat("DynamicImg/SelectAvatar/Avatar{0}", avatarNum.ToString());
		Sprite[] faceSprites = Resources.LoadAll<Sprite>(sbAvatarPath.ToString());

		// Face slots are filled from the loaded sprites, so the sprite count must not exceed
		// faces.Length.
		for (int i = faceSprites.Length - 1; i >= 0; i--) {
			faces[i].GetComponent<Image>().sprite = faceSprites[i];
			faces[i].gameObject.SetActive(true);
		}

		// faceCategoryNum is 1-based, hence the minus one.
		avatar.GetComponent<Image>().sprite = faceSprites[faceCategoryNum - 1];
		avatar.localScale = new Vector3(1.6f, 1.6f, 1.0f);

	}

	/// <summary>
	///	해당 아바타의 버튼을 눌렀을때 좌/우 방향에 따른 계산 처리를 해주는 대리 함수
	/// </summary>
	/// <param name="direction">Direction.</param>
	public void changeAvatar(string direction) {

		this.faceCategoryNum = 1;
	
		if (direction == "right") {
			this.avatarNum = this._getNextRightAvatar(this.avatarNum);

		} else if (direction == "left") {
			this.avatarNum = this._getNextLeftAvater(this.avatarNum);
		}

		// Once the preference flag is true, the local flag is left as it was.
		if (Global.global.preference.HasField("modifiedProPlayerAvatar")
			&& Format.ToBool(Global.global.preference["modifiedProPlayerAvatar"]) == true) {
			
		} else {
			this.modifiedProPlayerAvatar = this._getModifiedProPlayerAvatar();
		}

		this._updateAvatarForWheel();
	}

	/// <summary>
	/// Gets the next avater.
	/// </summary>
	/// <returns>The next avater.</returns>
	/// <param name="currentAvatar">Current avatar.</param>
	int _getNextLeftAvater(int currentAvatar) {
		// 마지막 아바타 번호라면 맨 처음 아바타 번호로 잡아준다.
		if (currentAvatar == 0) {
			if (this.isProPlayer) {
				return Format.ToInt(this.proPlayerAvatar[this.proPlayerAvatar.Count-1]["avatar"]) / 10;
			}
			// normal user
			return 49;
		}

		// 만약 프로플레이어 아바타일 경우 앞의 아바타로 잡아준다.
		if (this.proPlayerAvatar != null && lib_util.util.IsContainAvatarInProPlayerList(currentAvatar, this.proPlayerAvatar)) {
			int beforAvatarIndex = _getPrevProPlayerAvatarIndex(currentAvatar, this.proPlayerAvatar);
			if (beforAvatarIndex > -1) {
				return Format.ToInt(this.proPlayerAvatar[beforAvatarIndex]["avatar"]) / 10;
			}
			// normal user
			return 49;	//여기로 오는 경우는 없음.
		}

		// From normal avatar 1 this gives 0, the text avatar.
		return --currentAvatar;
	}

	/// <summary>
	/// Gets the next right avatar.
	/// </summary>
	/// <returns>The next right avatar.</returns>
	/// <param name="currentAvatar">Current avatar.</param>
	int _getNextRightAvatar(int currentAvatar) {
		// 프로필에 49가 마지막이라면 맨 처음 아바타 번호로 잡아준다.
		if (currentAvatar == 49) {
			if (this.isProPlayer) {
				return Format.ToInt(this.proPlayerAvatar[0]["avatar"]) / 10;
			}
			// normal user
			return 0;
		}

		// 만약 프로플레이어 아바타일 경우 다음의 아바타로 잡아준다.
		if (this.proPlayerAvatar != null && lib_util.util.IsContainAvatarInProPlayerList(currentAvatar, this.proPlayerAvatar)) {
			int nextAvatarIndex = _getNextProPlayerAvatarIndex(currentAvatar, this.proPlayerAvatar);
			if (nextAvatarIndex < this.proPlayerAvatar.Count) {
				return Format.ToInt(this.proPlayerAvatar[nextAvatarIndex]["avatar"]) / 10;
			}
			// normal user
			return 0; // 여기로 오는 경우는 없음
		}
			
		return ++currentAvatar;
	}
		
	/// <summary>
	/// Gets the modified pro player avatar.
	/// </summary>
	/// <returns><c>true</c>, if modified pro player avatar was gotten, <c>false</c> otherwise.</returns>
	bool _getModifiedProPlayerAvatar() {
		
		// True when the shown avatar differs from the stored one's tens part, e.g. stored "235"
		// gives 23.
		if (this.avatarNum != int.Parse((int.Parse(Global.global.avatar) / 10).ToString())) {
			return true;
		}
			
		return false;
	}
		

	int _getPrevProPlayerAvatarIndex(int avatarNum, List<JSONObject> proPlayerList) {
		return this._getIndexOfAvatarInProPlayer(avatarNum, proPlayerList) - 1;
	}

	int _getNextProPlayerAvatarIndex(int avatarNum, List<JSONObject> proPlayerList) {
		return this._getIndexOfAvatarInProPlayer(avatarNum, proPlayerList) + 1;
	}

	int _getIndexOfAvatarInProPlayer(int avatarNum, List<JSONObject> proPlayerList) {
		int resultIndex = -1; 
		// Scans backwards while overwriting, so the lowest matching index wins; -1 when none
		// matches.
		for (int i = proPlayerList.Count-1; i >= 0; i--) {
			int tmpAvatarNum = -1;
			if (proPlayerList[i].HasField("avatar")) {
				tmpAvatarNum = Format.ToInt(proPlayerList[i]["avatar"]) / 10;
			}

			if (tmpAvatarNum == avatarNum) {
				resultIndex = i;
			}
		}

		return resultIndex;
	}

	void _updateAvatar() {
		// Text avatar is stored as 0 with no face.
		if ((this.avatarNum * 10) + this.faceCategoryNum != this.selectedAvatarNum) {
			// 텍스트는 표정 없이 설정 되었으니까 설정
			if (this.avatarNum == 0) {
				this.selectedAvatarNum = 0;
			}
			else {
				this.selectedAvatarNum = (this.avatarNum * 10) + this.faceCategoryNum;
			}
		}
	
		bool preferenceModifiedProPlayerAvatar = false;
		if (Global.global.preference.HasField("modifiedProPlayerAvatar")) {
			preferenceModifiedProPlayerAvatar = Format.ToBool(Global.global.preference["modifiedProPlayerAvatar"]);
		}
			
		if (this.avatarWheelPopupCallback != null) {
			JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
			obj.AddField("preference_modifiedProPlayerAvatar", preferenceModifiedProPlayerAvatar);
			obj.AddField("modifiedProPlayerAvatar", this.modifiedProPlayerAvatar);
			obj.AddField("seatNumber", this.seatNumber);
			obj.AddField("selectedAvatarNum", this.selectedAvatarNum.ToString());

			avatarWheelPopupCallback(obj, this.proPlayerAvatar);
		}
	}

	// 선택된 아바타 섹터 인낵스와 보여지고 있는 아바타를 계산 후
	// 이미지로 나타낼 실제 넘버를 리턴
	int _getAvatarRealNumber(int idx)
	{
		// Wheel slot idx becomes the face digit, e.g. avatar 23 slot 4 gives 234.
		return avatarNum * 10 + idx;
	}

	public bool getHidden()
	{
		return !wheelPanel.gameObject.activeSelf;
	}
}
