/*
 * Plays game sounds through one AudioSource per clip found under Resources/Audio/Default, keyed by
 * clip name. Callers pass integer mode codes, which clipNames maps to clip names, and preference
 * keys map to modes through clipNumberForPreference, filled in the constructor. Awake keeps one
 * persistent instance and builds the sources before the mode table. onPreferenceSet can swap a
 * source's clip for one from another folder and sets per-sound and master volumes. The remaining
 * methods play, stop, loop, pause, mute or read the source behind a mode.
 */
using System.Collections.Generic;
using static Kpoker;
using UnityEngine;

// name 		: mode
// ------------ : ---------
// beast-points : 18
// begin-turn   : 8,
// blitz-new-table : 300,
// bomb-pot     : 21,
// button-action: 17,
// check        : 0,
// chip-gather  : 3,
// chips        : 14,
// fold         : 7,
// new-pot-card : 5,
// new-user-card: 6,
// time-bank-countdown : 15
// user-turn    : 16
// winning-DON  : 172
// winning-a-pot: 22
// Mb_Bg        : 27
// TableCoin    : 28
// Safe         : 29
// Coin         : 30
// PlayerCoin   : 31
// PlayerMb     : 32

public class lib_sound : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; later instances destroy their GameObject.
	/// </summary>
	public static lib_sound sound;
	/// <summary>
	/// One AudioPlayer per clip in Audio/Default; a later clip with the same name replaces the
	/// earlier entry.
	/// </summary>
	public Dictionary<string, AudioPlayer> clips;
	/// <summary>
	/// Several modes share a clip name, e.g. 1, 2 and 10-14 all play "Bet", and 8 and 16 both play
	/// "YourTurn", so they share one source and its volume.
	/// </summary>
	public Dictionary<int, string> clipNames;
	/// <summary>
	/// A separate source for PlayOneShot, so one-shot clips never replace the clip held by a mode's
	/// source.
	/// </summary>
	public AudioSource audioSourceForOneShot;

	// Modes from the table above under the names their callers use: all-in is the all-in animation
	// sound, final table the tournament theme (winning-DON), the bet-type names play the Bet clip.
	public enum SOUND { HOLDEM_CHECK = 0, HOLDEM_BET = 1, HOLDEM_RAISE = 2, HOLDEM_FOLD = 7, POT_BET = 14, COMMON_ALLIN = 24, FINAL_TABLE = 172 }
	/// <summary>
	/// bombPotDealer maps to "Animation_Bombpot" and playItSafe to "PlayItSafeSound" in clipNames.
	/// </summary>
	public enum Sound { bombPotDealer = 21, playItSafe = 23 }

	public class AudioPlayer
	{
		public AudioSource audioSource;

		/// <summary>
		/// Adds a new AudioSource to the singleton's GameObject, so lib_sound.sound must already be
		/// set; Awake assigns it before initializeAudioClips.
		/// </summary>
		public AudioPlayer(AudioClip clip)
		{
			this.audioSource = lib_sound.sound.gameObject.AddComponent<AudioSource>();
			this.audioSource.clip = clip;
		}

		public AudioClip getClip()
		{
			return this.audioSource.clip;
		}

		public void setClip(AudioClip clip)
		{
			this.audioSource.clip = clip;
		}
	}


	private void Awake()
	{
		if (sound)
		{
			Destroy(this.transform.gameObject);
		}
		else
		{
			// Keeps the sound object across scene loads.
			DontDestroyOnLoad(this.transform.gameObject);
			sound = this;

			initializeAudioClips();
		}
		
		audioSourceForOneShot = sound.gameObject.AddComponent<AudioSource>();
	}

	private void initializeAudioClips()
	{
		void bindAudioSources()
		{
			// bindAudioSources must run before bindClipNames because it creates both dictionaries.
			clips = new Dictionary<string, AudioPlayer>();
			clipNames = new Dictionary<int, string>();

			var defaultAudioClips = Resources.LoadAll<AudioClip>("Audio/Default");
		
			foreach (var clip in defaultAudioClips)
			{
				clips[clip.name] = new AudioPlayer(clip);
			}
		}

		void bindClipNames()
		{
			clipNames[0] = "Check";

			clipNames[1] = "Bet";
			clipNames[12] = "Bet";
			clipNames[13] = "Bet";
			clipNames[10] = "Bet";
			clipNames[11] = "Bet";
			clipNames[2] = "Bet";
			clipNames[14] = "Bet";
		    
		    
			clipNames[3] = "ChipsToPlayer";
			clipNames[15] = "TimeBank";
			clipNames[5] = "ShowCards";
			clipNames[9] = "silent";
			clipNames[6] = "DealingCard";
			clipNames[7] = "FoldingCard";
			clipNames[16] = "YourTurn";
			clipNames[8] = "YourTurn";
			clipNames[100] = "JackpotBeep";
			clipNames[102] = "JackpotBeep2";
			clipNames[101] = "JackpotLast";
			clipNames[174] = "Slot-Machine-Mechanism";
			clipNames[175] = "Slots-Win";
			clipNames[176] = "Slot-Machine-Stop";
			clipNames[17] = "ButtonAction";
			clipNames[18] = "BeastPoints";
			clipNames[300] = "BlitzSeat";
			clipNames[19] = "AtmItm1";
			clipNames[20] = "AtmItm2";
			clipNames[21] = "Animation_Bombpot";
			clipNames[22] = "WinningAPot";
			clipNames[23] = "PlayItSafeSound";
			clipNames[172] = "donwin";
			clipNames[24] = "AllInAnimation";
			clipNames[25] = "impact";
			clipNames[26] = "suspense";
            clipNames[27] = "Mb_Bg";
            clipNames[28] = "TableCoin";
            clipNames[29] = "Safe";
            clipNames[30] = "Coin";
            clipNames[31] = "PlayerCoin";
            clipNames[32] = "PlayerMb";
        }
		
		bindAudioSources();
		bindClipNames();
	}
	public void onPreferenceSet(JSONObject _preference)
	{
		if (!Global.global.isNextPahseAccount())
		{
			return;
		}
		
		var masterVolume = Format.ToFloat(_preference["sounds"]["master-volume"]);
		var allSounds = _preference["sounds"]["sound-list-v2"];

		// Volumes are first reset to full, then the per-sound values are set as fractions (0-1).
		// The master value is then applied to every source afterward.
		foreach (var player in clips) setVolumeByAudioSource(player.Value.audioSource, 1f); // volume을 잡은 상태에서 clip을 변경해도 이때부터 변경된 clip에 volume이 set됨, 조작은 내부에서만 일어나기 때문에 밖에서 알 필요 없음
		
		foreach (var command in clipNumberForPreference)
		{
			// Throws if a preference key's mode has no name, or, on the next line, if that name
			// has no clip in Audio/Default, since clips holds only those.
			var clipName = clipNames[command.Value];
			var clipType = "Default";
			var volume = 100f;
			
			if (allSounds.HasField(command.Key))
			{
				clipType = Format.ToString(allSounds[command.Key]["target"]);
				volume = Format.ToFloat(allSounds[command.Key]["volume"]);
			}
			// The folder comes from the preference's target, falling back to Default at volume 100
			// when the sound list lacks the key.
			var clip = Resources.Load<AudioClip>("Audio/"+clipType+"/"+clipName);
			clips[clipName].setClip(clip);
			// Stored as a fraction: a preference of 50 sets 0.5, which setAllVolumes then scales
			// by master, e.g. 0.5 * 80 / 100 = 0.4.
			setVolume(command.Value, volume / 100);
		}

		setAllVolumes(masterVolume);

		void setAllVolumes(float volume)
		{
			foreach (var player in clips)
			{
				var audioSource = player.Value.audioSource;
				setVolumeByAudioSource(audioSource, getVolumeByAudioSource(audioSource) * volume / 100);
			}
		}
	}
	
	public void playSound(int channel, int mode)
	{
		// kpoker comes from the static import of Kpoker; the channel must equal the game currently
		// shown.
		var onPlayingRoom = channel == kpoker.gameChannel;
		// The mystery bounty background still plays when its channel is not the game in view.
		// Every other mode plays only for the current game channel.
		var notMysteryBountyBackground = mode != inc_mode.SOUND_MYSTERY_BOUNTY_BACKGROUND;

		if (onPlayingRoom == false && notMysteryBountyBackground == true)
		{
			return;
		}
		
		// The all-in suspense loops, and it resumes from its paused position instead of
		// restarting. It starts fresh only when its time is 0.
		if (mode == inc_mode.SOUND_ALL_IN_SUSPENSE)
		{
			if (!isSoundLooping(inc_mode.SOUND_ALL_IN_SUSPENSE))
				loopSound(inc_mode.SOUND_ALL_IN_SUSPENSE);
			
			if (getSoundTime(inc_mode.SOUND_ALL_IN_SUSPENSE) == 0)
				clips[clipNames[mode]].audioSource.Play();
			else
				clips[clipNames[mode]].audioSource.UnPause();
		}
		else
			clips[clipNames[mode]].audioSource.Play();
	}

	public void stopSound(int mode)
	{
		// The forced-stop code stops the all-in suspense.
		if (mode == inc_mode.SOUND_ALL_IN_SUSPENSE_FOR_FORCED_STOP)
		{
			clips[clipNames[inc_mode.SOUND_ALL_IN_SUSPENSE]].audioSource.Stop();
		}
		else
		{
		    clips[clipNames[mode]].audioSource.Stop();
		}
	}

	/// <summary>
	/// Maps a preference key to its mode, then to the clip name; any failed lookup returns null.
	/// </summary>
	public string getAudioClipNameByKey(string key)
	{
		try
		{
			return clipNames[clipNumberForPreference[key]]; // AudioClip 이름 이라; 참고로 "Audio/Default/" 폴더 안의 이름 중 하나에서 찾아와 넣어짐
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// These per-mode accessors index both dictionaries directly, so an unmapped mode throws
	/// KeyNotFoundException.
	/// </summary>
	public void muteSound(int mode)
	{
		clips[clipNames[mode]].audioSource.mute = true;
	}

	public void unmuteSound(int mode)
	{
		clips[clipNames[mode]].audioSource.mute = false;
	}

	public void loopSound(int mode)
	{
		clips[clipNames[mode]].audioSource.loop = true;
	}
	public void unloopSound(int mode)
	{

		clips[clipNames[mode]].audioSource.loop = false;
	}
	public bool isSoundLooping(int mode)
	{

		return clips[clipNames[mode]].audioSource.loop;
	}

	public void pauseSound(int mode)
	{
		clips[clipNames[mode]].audioSource.Pause();
	}

	public void unpauseSound(int mode)
	{
		clips[clipNames[mode]].audioSource.UnPause();
	}

	public float getVolume(int mode)
	{
		return clips[clipNames[mode]].audioSource.volume;
	}

	public void setVolume(int mode, float volume)
	{
		clips[clipNames[mode]].audioSource.volume = volume;
	}

	public float getVolumeByAudioSource(AudioSource _audioSource)
	{
		return _audioSource.volume;
	}

	public void setVolumeByAudioSource(AudioSource _audioSource, float volume)
	{
		_audioSource.volume = volume;
	}
	
	/// <summary>
	/// Plays on the shared one-shot source; calls overlap instead of cutting each other off.
	/// </summary>
	public void playSoundOneShot(AudioClip clip)
	{
		audioSourceForOneShot.PlayOneShot(clip);
	}

	public void playSoundOneShot(AudioClip clip, float volume)
	{
		audioSourceForOneShot.PlayOneShot(clip, volume);
	}

	public bool isSoundPlaying(int mode)
	{
		return (clips[clipNames[mode]].audioSource.isPlaying);
	}

	public float getSoundTime(int mode)
	{
		return (clips[clipNames[mode]].audioSource.time);
	}

	public void setSoundTime(int mode, float time)
	{
		clips[clipNames[mode]].audioSource.time = time;
	}
	public float getSoundLength(int mode)
	{
		return clips[clipNames[mode]].audioSource.clip.length;
	}

	/// <summary>
	/// Builds the preference-key to mode table when the component is created, before Awake runs;
	/// Dictionary.Add throws on a duplicate key.
	/// </summary>
	public lib_sound()
	{
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		dictionary.Add("beast-points", 18);
		dictionary.Add("begin-turn", 8);
		dictionary.Add("blitz-new-table", 300);
		dictionary.Add("bomb-pot", 21);
		dictionary.Add("button-action", 17);
		dictionary.Add("check", 0);
		dictionary.Add("chip-gather", 3);
		dictionary.Add("chips", 14);
		dictionary.Add("fold", 7);
		dictionary.Add("new-pot-card", 5);
		dictionary.Add("new-user-card", 6);
		dictionary.Add("slot-machine-spin", 174);
		dictionary.Add("slot-machine-win", 175);
		dictionary.Add("time-bank-countdown", 15);
		dictionary.Add("user-turn", 16);
		dictionary.Add("winning-DON", 172);
		dictionary.Add("winning-a-pot", 22);
        dictionary.Add("Mb_Bg", 27);
        dictionary.Add("TableCoin", 28);
        dictionary.Add("Safe", 29);
        dictionary.Add("Coin", 30);
        dictionary.Add("PlayerCoin", 31);
        dictionary.Add("PlayerMb", 32);
        clipNumberForPreference = dictionary;
	}

	/// <summary>
	/// Its keys are the field names looked up in the preference's "sound-list-v2" object.
	/// </summary>
	private Dictionary<string, int> clipNumberForPreference;
}
