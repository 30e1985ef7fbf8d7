/*
 * Plays and manages the game's background music, jingles, sound effects and character voices
 * through four AudioSources assigned in the inspector, taking volumes from the shared config. BGM
 * requests go through Play(BGM) into PlayBGM, which loads clips asynchronously through
 * ResourceManager and plays a clip only if it is still the most recent request. A one-shot BGM
 * leaves the remembered track untouched, and Update restores that track once the one-shot stops.
 * Sound effects are loaded on demand and kept in a name-keyed cache, and each name is limited to
 * one play per frame. During gameplay with asset bundles, effects come only from a path-keyed
 * cache that PreLoadSoundForNeed fills in advance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SoundManager : Singleton<SoundManager>
{
	#region 再生BGM

	/// <summary>
	/// The member name becomes the asset file name, for example Stg_Cave_D loads
	/// "Sound/BGM/Stg_Cave_D.wav", so renaming a member changes which file is loaded.
	/// </summary>
	public enum BGM
	{
		None,
		Title,
		Menu,
		Area,
		Town,
		Portal,
		Stg_Grass_D,	//草原
		Stg_Grass_N,	//草原
		Stg_Cave_D,		//洞窟
		Stg_Ruin_D,		//遺跡
		Stg_Mountain_D,	//火山
		Stg_Mountain_N,	//火山
		Stg_Castle_D,	//魔王城
		Stg_Tropical_D,	//熱帯
		Stg_Tropical_N,	//熱帯
		Stg_Factory_D,	//魔王城
		Stg_Factory_N,	//魔王城
		Stg_Forest_D,	//森
		Stg_Forest_N,	//森
		Stg_Boss_S,
		Stg_Boss_M,
		Stg_Boss_L,
		Stg_Boss_P,
		Talk_Life,
		Talk_Sad,
		Talk_Serious,
		Talk_Fun,
		Movie_L,
		Movie_S,
		Gacha_C,	//童話ガチャ
		Gacha_W,
		Intro,
		Gacha,
		Song,
		Song_Portal,
		Talk_Dark,
		Stg_Boss_D,
		Talk_Serious2,
		/// <summary>
		/// These explicit numbers equal the values the running count would give anyway
		/// (Talk_Serious2 is 37), so they only pin the numbering in place.
		/// </summary>
		Talk_Gag = 38,
		Talk_Kind =39,
		Talk_Climax = 40,
		Talk_Awake = 41,
		Talk_Iris = 42,

		Stg_Japan_D =43,	//日本
		Stg_Japan_N =44,	//日本
		Gacha_W_Ten = 45,	//LDガチャ
		Gacha_W_Five = 46,	//LDガチャ
		Music01 = 47,
		Music02,	Music03,	Music04,	Music05,	Music06,	Music07,	Music08,	Music09,	Music10,
		Town_Christmas = 57,//街・クリスマス
		Town_NewYear,	//街・お正月
		Music11,	Music12,	Music13,	Music14,	Music15,	Music16,	Music17,	Music18,	Music19,	Music20,
		Gacha11_C,	//童話ガチャ
		Song_LD_A,	//最新OP・LD
		Song_LD_Sabi,	//サビ繰り返しOP・LD
		Music21,	Music22,	Music23,	Music24,	Music25,	Music26,	Music27,	Music28,	Music29,	Music30,
		Music31,	Music32,	Music33,	Music34,	Music35,	Music36,	Music37,	Music38,	Music39,	Music40,
		World02,//LaBella-2
		Explore,//探索
		ExploreDeparture,//探索出発
		Music41,	Music42,	Music43,	Music44,	Music45,	Music46,	Music47,	Music48,	Music49,	Music50,
		Music51,	Music52,	Music53,	Music54,	Music55,	Music56,	Music57,	Music58,	Music59,	Music60,

		Music61,	Music62,	Music63,	Music64,	Music65,	Music66,	Music67,	Music68,	Music69,	Music70,
		Music71,	Music72,	Music73,	Music74,	Music75,	Music76,	Music77,	Music78,	Music79,	Music80,

		Max
	}

	/// <summary>
	/// Folder for sound effects, and also the key of the asset model whose bundle holds them.
	/// </summary>
	private const string SOUND_PATH = "Sound/SE";

	/// <summary>
	/// Paths added by PreLoadSoundInternal, cleared at the start of each PreLoadSoundForNeed.
	/// </summary>
	public List<string> m_DebugResourceKeys = new List<string>();
	/// <summary>
	/// Track that was current before m_LastBgmIndex last changed; updated only by non-one-shot
	/// requests for a different track.
	/// </summary>
	public BGM m_PrevBgmIndex{ get; private set; }		// 前回再生BGMのインデックス

	[SerializeField]private AudioSource m_AudioSourceBGM		= null;
	[SerializeField]private AudioSource m_AudioSourceJingle		= null;
	[SerializeField]private AudioSource m_AudioSourceSE			= null;
	[SerializeField]private AudioSource m_AudioSourceVoice		= null;
	/// <summary>
	/// Loop flag and callback of the last non-one-shot request, reused by ResumeBGM to replay that
	/// track.
	/// </summary>
	private System.Action m_LastBgmOnAction	= null;		// 前回再生BGMのコールバックアクション
	private bool m_LastBgmLoop				= false;	// 前回再生BGMのループOutか

	/// <summary>
	/// True while a one-shot BGM is the active request; cleared by StopBGM and by any non-one-shot
	/// PlayBGM.
	/// </summary>
	private bool m_isOneShotBgm				= false;
	/// <summary>
	/// True from a one-shot request until its load callback runs, so Update does not read the
	/// not-yet-started source as finished.
	/// </summary>
	private bool m_isOneShotBgmLoading		= false;
	/// <summary>
	/// Set by Play(BGM.None) and cleared by PlayBGM, so a load that finishes after a stop request
	/// is thrown away.
	/// </summary>
	private bool m_isBgmStopRequested		= false;
	/// <summary>
	/// Most recent non-one-shot track; pending load callbacks compare their path with it to drop
	/// stale results.
	/// </summary>
	public BGM m_LastBgmIndex{ get; private set; }		// 前回再生BGMのインデックス
	/// <summary>
	/// Path of the clip now on the BGM source, passed to ResourceManager.Unload when that clip is
	/// replaced.
	/// </summary>
	private string currentBGMFile = string.Empty;
	private string currentJingleFile = string.Empty;
	private bool isBGMVolumeResume = false;

	private bool IsMute
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Pushes the saved SE volume to NGUI at startup, since ChangeSEVolume is what sets
	/// NGUITools.soundVolume.
	/// </summary>
	void Start()
	{
		ChangeSEVolume(Singleton<GlobalDataManager>.I.m_Config.volumeSe);
	}

	System.Action callBackJingle;

	/// <summary>
	/// Sound-effect clips keyed by bare name (no folder, no extension); filled by PreCacheCommonSE
	/// and PlaySE, emptied by ClearAudioCache.
	/// </summary>
	Dictionary<string,AudioClip> cachedAudioClips = new Dictionary<string, AudioClip>();

	void Update()
	{
		// Resets the per-name play counts every frame, so the overlap limit in PlaySE counts plays
		// within a single frame.
		m_PlaySE.Clear();

		// A one-shot BGM that has finished loading and is no longer playing has ended, so the
		// remembered track is restarted with its loop flag and callback.
		if (m_isOneShotBgm && !m_isOneShotBgmLoading && !m_AudioSourceBGM.isPlaying)
		{
			ResumeBGM();
		}
	}


	/// <summary>
	/// The name must match a BGM member exactly; Enum.Parse throws on anything else, and that
	/// exception, like any thrown while starting playback, is caught and ignored, so nothing plays.
	/// </summary>
	public void Play(string bgmName, bool isLoop = true, System.Action onPlay = null, bool isOneShot = false)
	{
		BGM index;
		try
		{
			index = (BGM)Enum.Parse(typeof(BGM), bgmName);
			Play(index, isLoop, onPlay, isOneShot);
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>BGMセット再生</summary>
	/// <param name="index">BGMインデックスリスト</param>
	public void Play(BGM index, bool isLoop = true, System.Action onPlay = null, bool isOneShot =false)
	{
		// Cancels a fade started by StopBGM by name, so it cannot stop the source after the new
		// track begins.
		StopCoroutine("FadeOutBGM");
		if (index == BGM.None)
		{
			// Marks the stop so a BGM load still in progress will not start when it completes; the
			// callback runs right away even though nothing plays.
			m_isBgmStopRequested = true;
			StopBGM();
			if(onPlay != null) 
				onPlay();
		}
		else
		{
			PlayBGM(index, isLoop,onPlay,isOneShot);
		}
	}

	/// <summary>BGMパス取得</summary>
	public static string GetAssetPathBGM(BGM index)
	{
		// Formats the enum name, so BGM.Town gives "Sound/BGM/Town.wav"; the load callback
		// compares this string with its own path.
		return string.Format("Sound/BGM/{0}.wav", index);
	}

	/// <summary>かつて演奏していたBGMで演奏を再スタート</summary>
	public void ResumeBGM()
	{
		// Every defined member is zero or above, so this passes for all of them; with None
		// remembered, the call goes to Play(None) and simply stops the music.
		if(m_LastBgmIndex >= BGM.None)
			Play(m_LastBgmIndex, m_LastBgmLoop, m_LastBgmOnAction);
	}

	/// <summary>BGM停止</summary>
	/// <param name="time">フェードアウト時間</param>
	public void StopBGM(float time = 0f)
	{
		// Clearing the one-shot flag keeps Update from restarting the remembered track after an
		// explicit stop.
		m_isOneShotBgm = false;
		if (time <= 0f)
		{
			if (m_AudioSourceBGM != null)
			{
				m_AudioSourceBGM.Stop();
			}
		}
		else
		{
			// Started by name so that Play(BGM) can cancel it with StopCoroutine("FadeOutBGM").
			StartCoroutine("FadeOutBGM", time);
		}
	}

	private IEnumerator FadeOutBGM(float duration)
	{
		float currentTime = 0f;
		float waitTime = 0.02f;
		float firstVol = m_AudioSourceBGM.volume;
		// Time advances by the fixed timestep on each wait of about 0.02 s. The fade therefore
		// tracks real time only when those two are close. The volume ends near 0, then the source
		// is stopped and its volume restored.
		while (duration > currentTime)
		{
			// Example: duration 1 and firstVol 0.8 with a 0.02 fixed step give 0.784 on the first
			// pass, dropping by 0.016 per pass over about 50 passes.
			currentTime += Time.fixedDeltaTime;
			m_AudioSourceBGM.volume = Mathf.Clamp01(firstVol * (duration - currentTime) / duration);
			yield return new WaitForSeconds(waitTime);
		}
		m_AudioSourceBGM.Stop();
		m_AudioSourceBGM.volume = firstVol;
	}

	/// <summary>BGM再生</summary>
	private void PlayBGM(BGM index, bool isLoop, System.Action onPlay = null, bool isOneShot = false)
	{
		if (m_AudioSourceBGM == null)
			return;
		// A new play request cancels any earlier Play(None) stop, so this request's load will be
		// allowed to start.
		m_isBgmStopRequested = false;

		// Asking again for the track already current restarts it if stopped but does not reload it
		// or change its loop flag, and onPlay is not invoked on this path.
		if (m_LastBgmIndex == index && !isOneShot && !m_isOneShotBgm)
		{
			if (!m_AudioSourceBGM.isPlaying)
			{
				m_AudioSourceBGM.Play();
			}
			return;
		}

		// One-shot playback never loops and leaves m_LastBgmIndex, its loop flag and callback
		// alone, so ResumeBGM can return to the interrupted track.
		if (isOneShot)
		{
			isLoop = false;
			m_isOneShotBgm = true;
			m_isOneShotBgmLoading = true;
		}
		else
		{
			// m_PrevBgmIndex moves only when the track really changes, so repeating a request does
			// not overwrite it with the same value.
			if (m_LastBgmIndex != index)
			{
				m_PrevBgmIndex = m_LastBgmIndex;
				m_LastBgmIndex = index;
			}
			m_LastBgmLoop = isLoop;
			m_LastBgmOnAction = onPlay;
			m_isOneShotBgm = false;
			m_isOneShotBgmLoading = false;
		}

		// Runs when a clip is ready, synchronously for Title and from the ResourceManager callback
		// otherwise; it reads the shared flags at that moment, not at request time.
		System.Action<string, AudioClip> play = (path, source) =>
		{
			// The one-shot load has finished, so Update may now treat a silent source as the end
			// of the one-shot.
			if (isOneShot)
				m_isOneShotBgmLoading = false;
			// A Play(None) issued while this clip was loading wins, and the clip is not played.
			if (m_isBgmStopRequested)
				return;
			// 最後に要求されたBGMでなければ再生しない
			if (!m_isOneShotBgm && !GetAssetPathBGM(m_LastBgmIndex).Equals(path))
				return;

			// The previous clip is released both from Resources and from ResourceManager under its
			// stored path before the new one is assigned; reassigning the same clip releases
			// nothing.
			if (m_AudioSourceBGM.clip != null && m_AudioSourceBGM.clip != source)
			{
				Resources.UnloadAsset(m_AudioSourceBGM.clip);
				m_AudioSourceBGM.clip = null;
				Singleton<ResourceManager>.I.Unload(currentBGMFile, this);
			}
			// Recorded even when the loaded clip is null, so the next replacement unloads under
			// this path.
			currentBGMFile = path;

			if (source == null)
				return;

			m_AudioSourceBGM.transform.parent = transform;
			m_AudioSourceBGM.clip = source;
			m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
			m_AudioSourceBGM.loop = isLoop;
			// Priority 0 is the highest AudioSource priority, so music is the last thing dropped
			// when voices run short.
			m_AudioSourceBGM.priority = 0;
			m_AudioSourceBGM.Play();

			if (onPlay != null)
				onPlay();
		};

		// Title comes from Resources under "Sound/BGM/Title" with no extension, while the path
		// handed to the callback is still the ".wav" form so the stale check matches.
		if (index == BGM.Title)
		{
			// タイトルBGMはローカルから読み込む
			play(GetAssetPathBGM(index), Resources.Load("Sound/BGM/" + index) as AudioClip);
		}
		else
		{
			string path = GetAssetPathBGM(index);
			// The manager passes itself as owner, the same owner that UnloadImmediate releases.
			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (AssetModel asset) =>
			{
				play(path, asset.asset as AudioClip);
			}, true, false, true));
		}
	}

	public bool IsPlayingBGM()
	{
		if (m_AudioSourceBGM == null)
			return false;
		// A source that has never been given a clip counts as not playing.
		if (m_AudioSourceBGM.clip == null)
			return false;
		return m_AudioSourceBGM.isPlaying;
	}

	public void ChangeBGMVolume(float volume)
	{
		Singleton<GlobalDataManager>.I.m_Config.volumeBgm = volume;
		if (m_AudioSourceBGM != null)
		{
			m_AudioSourceBGM.volume = volume;
		}
	}

	/// <summary>
	/// Changes only the source volume, leaving the config value intact so ReopenVolumeAfterChat can
	/// restore it.
	/// </summary>
	public void CloseVolumeWhenChat()
	{
		if (m_AudioSourceBGM != null)
		{
			m_AudioSourceBGM.volume = 0f;
		}
	}

	public void ReopenVolumeAfterChat()
	{
		// Re-applies the stored config value, undoing CloseVolumeWhenChat without changing the
		// setting.
		ChangeBGMVolume(Singleton<GlobalDataManager>.I.m_Config.volumeBgm);
	}

	public void ChangeSEVolume(float volume)
	{
		Singleton<GlobalDataManager>.I.m_Config.volumeSe = volume;
		// Jingles read volumeSe when they start, so a change here reaches them only on their next
		// PlayJingle load.
		NGUITools.soundVolume = volume;
	}

	public void ChangeVoiceVolume(float volume)
	{
		// Only the config is written; every PlayVoice call reads this value when it plays, and a
		// value of 0 or less blocks voices and voice-type effects.
		Singleton<GlobalDataManager>.I.m_Config.volumeVoice = volume;
	}

	/// <summary>ジングル再生</summary>
	/// <param name="index">ジングルインデックス</param>
	public void Play(JINGLE index, bool isLoop = false)
	{
		// The member name is the file name inside "Sound/Jingle".
		PlayJingle(index.ToString(), isLoop);
	}
	public enum JINGLE
	{
		Missionstart,
		Missioncomplete,
		Victory,
		Missionfaild,
		Continue,
		Build_done,
		Build_lvup,
		Rankup,
		dummy1,
		Areaclear,
		Challenge,
		Levelup,
		Levelup_love,
		dummy3,
		Bossbattle,
		Continue_alone,
		Result_itemget,
		Awake,
	}

	/// <summary>SE再生</summary>
	/// <param name="index">SEインデックス</param>
	public bool Play(SE index, bool isLoop = false, float octa = 0)
	{
		PlaySE(index.ToString(), isLoop, octa);
		// Always returns false, whatever happens in PlaySE.
		return false;
	}

	/// <summary>SE再生</summary>
	/// <param name="seName">SE名</param>
	public bool PlaySE(string seName, bool isLoop = false, float octa = 0, bool forceSE = false)
	{
		float volumeSE = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		// "cancel" and "decide" are loaded from Resources rather than from the SE asset source,
		// and an overlap limit of 0 allows one play of a name per frame.
		PlaySE(seName, volumeSE, seName == "cancel" || seName == "decide", isLoop, octa, 0, forceSE);
		return false;
	}
	
	public enum SE
	{
		decide,
		cancel,
		ok_b,
		ok,
		cancel_a,
		cancel_b,
		set,
		off,
		sell,

		// 施設建設/強化
		build,
		trans,
		buildset,
		treasure,
		gacha,
		synthesis,
		smithing,
		equip,
		forge,
		strengthen,
		evolution,
		box,

		// SE_as
		tsubo,
		statue,
		sword_hit_small,
		sword_small,
		lance_hit_small,
		hammer_hit_small,
		bow_small,
		bow_hit_small,
		magic_small,
		magic_hit_small,
		sword_hit_large,
		glove_small,
		glove_hit_large,
		lance_hit_large,
		hammer_hit_large,
		bow_hit_large,
		magic_hit_large,
		buff,
		hammer_large,
		lance_small,
		hammer_small,
		stinger,
		sword_large,
		glove_large,
		lance_large,
		magic_large,
		damage,
		down,
		dead,
		poisonbreath,
		bone,
		firebreath,
		bubble,
		assault,
		bow_large,		
		skill_cam,
		skill_ch_mo1,
		skill_ch_mo2,
		skill_ch_mo3,
		ineffective,	// 無効

		guard,
		enm_death,

		se_as_000x0004,

		se_as_00010202,
		se_as_00010204,
		se_as_00010205, 
		se_as_00010206,
		se_as_00010207, 
		se_as_00010208,
		se_as_00010209, 
		se_as_00010210,
		se_as_00010211, 
		se_as_00010212, 
		se_as_00010213, 
		se_as_00010214, 
		se_as_00010215,
		se_as_00010216,
		se_as_00010217,
		se_as_00020204, 
		se_as_00020205,
		se_as_00020206,
		se_as_00020207, 
		se_as_00020208, 
		se_as_00020209,
		se_as_00020210, 
		se_as_00020211, 
		se_as_00020212,
		se_as_00020213, 
		se_as_00020214, 
		se_as_00020215,
		se_as_00020216, 
		se_as_00020217,
		se_as_00030204,
		se_as_00030205, 
		se_as_00030206, 
		se_as_00030207, 
		se_as_00030208,
		se_as_00030209,
		se_as_00030210, 
		se_as_00030211,
		se_as_00030212,
		se_as_00030213,
		se_as_00030214,
		se_as_00030215, 
		se_as_00030216,
		se_as_00030217, 
		se_as_00040204, 
		se_as_00040205, 
		se_as_00040206, 
		se_as_00040207,
		se_as_00040208,
		se_as_00040209,
		se_as_00040210, 
		se_as_00040211, 
		se_as_00040212, 
		se_as_00040213,
		se_as_00040214, 
		se_as_00040215, 
		se_as_00040216,
		se_as_00040217,
		se_as_00050203,
		se_as_00050204,
		se_as_00050205,
		se_as_00050206,
		se_as_00050207,
		se_as_00050208,
		se_as_00050209,
		se_as_00050210,
		se_as_00050211,
		se_as_00050212,
		se_as_00050213,
		se_as_00050214, 
		se_as_00050215,
		se_as_00050216,
		se_as_00050217,
		se_as_00060203,
		se_as_00060204,
		se_as_00060205,
		se_as_00060206,
		se_as_00060207,
		se_as_00060208,
		se_as_00060209,
		se_as_00060210,
		se_as_00060211,
		se_as_00060212,
		se_as_00060213,
		se_as_00060214,
		se_as_00060215,
		se_as_00060216,
		se_as_00060217,
		se_as_00060218,
		se_as_00060219,
		se_as_00060223_1,
		se_as_00060223_2,

		se_as_00010204_1,
		se_as_00010204_2,
		se_as_00010204_3,
		se_as_00010205_1,
		se_as_00010205_2,
		se_as_00010205_3,
		se_as_00010205_4,
		se_as_00010206_1,
		se_as_00010206_2,
		se_as_00010206_3,
		se_as_00010207_1,
		se_as_00010207_2,
		se_as_00010208_1,
		se_as_00010208_2,
		se_as_00010208_3,
		se_as_00010209_1,
		se_as_00010209_2,
		se_as_00010210_1,
		se_as_00010210_2,
		se_as_00010210_3,
		se_as_00010211_1,
		se_as_00010211_2,
		se_as_00010213_1,
		se_as_00010213_2,
		se_as_00010213_3,
		se_as_00010214_1,
		se_as_00010214_2,
		se_as_00010215_1,
		se_as_00010215_2,
		se_as_00010215_3,
		se_as_00010216_1,
		se_as_00010216_2,
		se_as_00010216_3,
		se_as_00010217_1,
		se_as_00010217_2,

		se_as_00020204_1,
		se_as_00020204_2,
		se_as_00020205_1,
		se_as_00020205_2,
		se_as_00020206_1,
		se_as_00020206_2,
		se_as_00020207_1,
		se_as_00020207_2,
		se_as_00020208_1,
		se_as_00020208_2,
		se_as_00020209_1,
		se_as_00020209_2,
		se_as_00020209_3,
		se_as_00020210_1,
		se_as_00020210_2,
		se_as_00020211_1,
		se_as_00020211_2,
		se_as_00020213_1,
		se_as_00020213_2,
		se_as_00020213_3,
		se_as_00020213_4,
		se_as_00020214_1,
		se_as_00020214_2,
		se_as_00020214_3,
		se_as_00020214_4,
		se_as_00020215_1,
		se_as_00020215_2,
		se_as_00020215_3,
		se_as_00020216_1,
		se_as_00020216_2,
		se_as_00020216_3,
		se_as_00020217_1,
		se_as_00020217_2,

		se_as_00030204_1,
		se_as_00030204_2,
		se_as_00030204_3,
		se_as_00030205_1,
		se_as_00030205_2,
		se_as_00030205_3,
		se_as_00030205_4,
		se_as_00030205_5,
		se_as_00030206_1,
		se_as_00030206_2,
		se_as_00030206_3,
		se_as_00030207_1,
		se_as_00030207_2,
		se_as_00030207_3,
		se_as_00030208_1,
		se_as_00030208_2,
		se_as_00030208_3,
		se_as_00030209_1,
		se_as_00030209_2,
		se_as_00030210_1,
		se_as_00030210_2,
		se_as_00030211_1,
		se_as_00030211_2,
		se_as_00030212_1,
		se_as_00030212_2,
		se_as_00030212_3,
		se_as_00030213_1,
		se_as_00030213_2,
		se_as_00030213_3,
		se_as_00030214_1,
		se_as_00030214_2,
		se_as_00030214_3,
		se_as_00030214_4,
		se_as_00030214_5,
		se_as_00030215_1,
		se_as_00030215_2,
		se_as_00030215_3,
		se_as_00030216_1,
		se_as_00030216_2,
		se_as_00030217_1,
		se_as_00030217_2,

		se_as_00040204_1,
		se_as_00040204_2,
		se_as_00040206_1,
		se_as_00040206_2,
		se_as_00040206_3,
		se_as_00040207_1,
		se_as_00040207_2,
		se_as_00040207_3,
		se_as_00040208_1,
		se_as_00040208_2,
		se_as_00040208_3,
		se_as_00040210_1,
		se_as_00040210_2,
		se_as_00040211_1,
		se_as_00040211_2,
		se_as_00040211_3,
		se_as_00040212_1,
		se_as_00040212_2,
		se_as_00040213_1,
		se_as_00040213_2,
		se_as_00040213_3,
		se_as_00040215_1,
		se_as_00040215_2,
		se_as_00040215_3,
		se_as_00040215_4,
		se_as_00040215_5,
		se_as_00040216_1,
		se_as_00040216_2,
		se_as_00040216_3,
		se_as_00040217_1,
		se_as_00040217_2,

		se_as_00050180_0, 
		se_as_00050180_1, 
		se_as_00050180_2,
		se_as_00050203_1,
		se_as_00050203_2,
		se_as_00050203_3,
		se_as_00050204_1,
		se_as_00050204_2,
		se_as_00050204_3,
		se_as_00050204_4,
		se_as_00050204_5,
		se_as_00050205_1,
		se_as_00050205_2,
		se_as_00050205_3,
		se_as_00050205_4,
		se_as_00050205_5,
		se_as_00050205_6,
		se_as_00050206_1,
		se_as_00050206_2,
		se_as_00050206_3,
		se_as_00050207_1,
		se_as_00050207_2,
		se_as_00050207_3,
		se_as_00050208_1,
		se_as_00050208_2,
		se_as_00050208_3,
		se_as_00050209_1,
		se_as_00050209_2,
		se_as_00050210_1,
		se_as_00050210_2,
		se_as_00050211_1,
		se_as_00050211_2,
		se_as_00050212_1,
		se_as_00050212_2,
		se_as_00050213_1,
		se_as_00050213_2,
		se_as_00050214_1,
		se_as_00050214_2,
		se_as_00050214_3,
		se_as_00050214_4,
		se_as_00050215_1,
		se_as_00050215_2,
		se_as_00050215_3,
		se_as_00050215_4,
		se_as_00050215_5,
		se_as_00050216_1,
		se_as_00050216_2,
		se_as_00050216_3,
		se_as_00050217_1,
		se_as_00050217_2,
		se_as_00050217_3,
		se_as_00060204_1,
		se_as_00060204_2,
		se_as_00060205_1,
		se_as_00060205_2,
		se_as_00060206_1,
		se_as_00060206_2,
		se_as_00060206_3,
		se_as_00060206_4,
		se_as_00060207_1,
		se_as_00060207_2,
		se_as_00060207_3,
		se_as_00060207_4,
		se_as_00060208_1,
		se_as_00060208_2,
		se_as_00060208_3,
		se_as_00060208_4,
		se_as_00060209_1,
		se_as_00060209_2,
		se_as_00060209_3,
		se_as_00060210_1,
		se_as_00060210_2,
		se_as_00060210_3,
		se_as_00060211_1,
		se_as_00060211_2,
		se_as_00060211_3,
		se_as_00060211_4,
		se_as_00060212_1,
		se_as_00060212_2,
		se_as_00060213_1,
		se_as_00060213_2,
		se_as_00060214_1,
		se_as_00060214_2,
		se_as_00060215_1,
		se_as_00060215_2,
		se_as_00060216_1,
		se_as_00060216_2,
		se_as_00060216_3,
		se_as_00060218_1,
		se_as_00060218_2,
		se_as_00060218_3,
		se_as_00060219_1,
		se_as_00060219_2,

		charagacha_dive,// SE_as
		charagacha_fall,// SE_as
		charagacha_ring,// SE_as
		charagacha_land,// SE_as
		charagacha_lowrare,// SE_as
		charagacha_highrare,// SE_as

		bukigacha_ball,// SE_as
		bukigacha_insert,// SE_as
		bukigacha_shake,// SE_as
		bukigacha_open,// SE_as

		bukigacha_lowrare,// SE_as
		bukigacha_highrare,// SE_as

		weapongacha,// SE_as

		se_as_11000100,
		se_as_11000101,
		se_as_11000102,
		se_as_11000200,
		se_as_11000201,
		se_as_11001100_1,
		se_as_11001100_2,
		se_as_11001101,
		se_as_11001101_1,
		se_as_11001101_2,
		se_as_11001102_1,
		se_as_11001102_2,
		se_as_11001102_3,
		se_as_11001200_1,
		se_as_11001200_2,
		se_as_11002100,
		se_as_11002100_1,
		se_as_11002100_2,
		se_as_11002101,
		se_as_11002102,
		se_as_11002102_1,
		se_as_11002102_2,
		se_as_11002200_1,
		se_as_11002200_2,
		se_as_11002200_3,
		se_as_11002202,
		se_as_11002202_e,
		se_as_11002202_s_1,
		se_as_11002202_s_2,
		se_as_11002202_s_3,
		se_as_11002202_s_4,
		se_as_11002203,
		se_as_11002203_1,
		se_as_11002203_2,
		se_as_11002208,
		se_as_11002208_1,
		se_as_11002208_2,
		se_as_11002209_1,
		se_as_11002209_2,
		se_as_11002209_3,
		se_as_11003100,
		se_as_11003100_1,
		se_as_11003100_2,
		se_as_11003101,
		se_as_11003101_1,
		se_as_11003101_2,

		se_as_12000200,
		se_as_12001011,
		se_as_12001011_1, 
		se_as_12001011_2,
		se_as_12001100_1,
		se_as_12001100_2,
		se_as_12001101_1,
		se_as_12001101_2,
		se_as_12001200_1,
		se_as_12001200_2,
		se_as_12001207_1,
		se_as_12001207_2,
		se_as_12001208_1,
		se_as_12001208_2,
		se_as_12001208_3,
		se_as_12001208_4,
		se_as_12001209_1,
		se_as_12001209_2,
		se_as_12001209_3,
		se_as_12001209_4,
		se_as_12003100,
		se_as_12003100_1,
		se_as_12003100_2,
		se_as_12003101_1,
		se_as_12003101_2,
		se_as_12003200,
		se_as_12003201,
		se_as_12003201_1,
		se_as_12003201_2,
		se_as_12003202,
		se_as_12003202_1,
		se_as_12003202_2,
		se_as_12003202_3,
		se_as_12003204,
		se_as_12003204_1,
		se_as_12003204_2,
		se_as_12003205,
		se_as_12003205_1,
		se_as_12003205_2,
		se_as_12003206,
		se_as_12003206_1,
		se_as_12003206_2,
		se_as_12003206_3,
		se_as_12009000_1,
		se_as_12009000_2,

		se_as_v_00000000,
		se_as_v_00000001,
		se_as_v_00000002,
		se_as_v_00000003,
		se_as_v_00000004,
		se_as_v_00000005,
		se_as_v_00000006,
		se_as_v_00000007,
		se_as_v_00000008,
		result_slide_card,
		result_star,
		fukidashi,
		text,
		count,
		get1,
		get2,
		HoshiTanukiDeath,
		wep_enhance,
		wep_evolv,
		se_cutscene_0000,
		se_cutscene_9999,
		foot,
		soul_open,
		recover,
		gold,
		gold_drop,
		lune_get,
		pichon,
		wall_close,
		wall_open,
		enemy_appear,

		weapongacha_five,
		weapongacha_ten,

		spo_001,
		spo_002,
		spo_003,
		spo_004,
		spo_005,
		spo_006,
		spo_007,
		spo_008,
		daily_bonus,
		Hourglass_count01,
		Hourglass_count02,
		Hourglass_count03,
		Hourglass,
		se_as_00070004_1,
		shield,//　シールド　ブロック出現　実装。効果音検索　ふきだしタップ　シールド出現音  開始音　追加
		shield_break,//　シールド　ブロック出現　実装。効果音検索　ふきだしタップ　シールド出現音  開始音　追加
		se_cutscene_1000,
		se_cutscene_1001,

		charagacha11_pass,
		charagacha11_ring,
		ElementSwitchFire,
		ElementSwitchThunder,
		ElementSwitchWater,
		MonitoringCameraSpawn,
		second_awake,
		
		se_cutscene_1002,
		se_cutscene_1003,
		se_cutscene_1004,
		se_cutscene_1005,
		se_cutscene_1006,
		se_cutscene_1007,
		se_cutscene_1008,
		se_cutscene_1009,
		enchant_speedUp,
		enchant_speedDown,
		classRoomDoor,
		kokubankeshi,
		fly,
		se_as_00010180_0,
		floor_switch_valid,
		fire_cannon_warp,
		explore_logo_monster,
		explore_logo_g_success,
		explore_logo_success,
		explore_logo_fail,
		ExploreCutMonster,
		ExploreCutSuccess,
		ExploreCutFail,
		recover_capsule,
		status_barrier,
		ExploreSE1,
		ExploreSE2,
		ExploreSE3,
		ExploreSE4,
		ExploreSE5,
		ExploreSE6,
		ExploreSE7,
		ExploreSE8,
		ExploreSE9,
		ExploreSE10,
		se_as_00060180_0,
		flagSwitch,
		FookShotHit,
		enterHotSprings,
		sitInHotSprings,
		standInHotSprings,
		se_as_00020180_0,
		glove_mental_upsage,
		just_guard,
		shield_lv_up,
		skill_ch_L_01,

		None = -1,
	}

	public static string GetAssetPathJingle(JINGLE index)
	{
		// Returns the same folder and name form PlayJingle loads from, without an extension.
		return string.Format("Sound/Jingle/{0}", index);
	}

	/// <summary>ジングル再生</summary>
	/// <param name="name">パス</param>
	private void PlayJingle(string name, bool isLoop)
	{
		if (currentJingleFile.Equals(name) && m_AudioSourceJingle != null)
		{
			if (!m_AudioSourceJingle.isPlaying)
			{
				m_AudioSourceJingle.Play();
			}
			return;
		}

		m_AudioSourceJingle.transform.parent = transform;
		string directory = "Sound/Jingle";
		string path = directory + "/" + name;
		// Loaded synchronously from Resources; the extension is left off because Resources paths
		// do not use one.
		m_AudioSourceJingle.clip = (AudioClip)Resources.Load(path, typeof(AudioClip));
		m_AudioSourceJingle.volume = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		m_AudioSourceJingle.loop = isLoop;
		// 128 is the AudioSource default priority, placing jingles between music (0) and looping
		// effects (256).
		m_AudioSourceJingle.priority = 128;
		m_AudioSourceJingle.Play();
	}
	public void StopJingle()
	{
		m_AudioSourceJingle.Stop();
	}

	private void OnCompleteJingle()
	{
	}

	/// <summary>SEパス取得</summary>
	public static string GetAssetPathSE(SE index)
	{
		return string.Format("Sound/SE/{0}.wav", index);
	}


	// ==============================
	// SEの同時発音により生じる過大出力を軽減するため
	// 同時に発音する同じSEの数に上限を設け、
	// これに抵触した場合はSE再生をしない
	// ==============================
	private Dictionary<string, int> m_PlaySE = new Dictionary<string, int>();	// ステップ開始時にクリアする
	/// <summary>
	/// Acts only as a cap: PlaySE takes the smaller of this and the caller's limit, which is 0 from
	/// every shown caller.
	/// </summary>
	public int m_GlobalOverlapLimit = 3;	// 最大同時発音数

	/// <summary>よく使うSEを事前にキャッシュする</summary>
	public void PreCacheCommonSE()
	{
		string directory = SOUND_PATH;
		// Twenty effects loaded ahead so frequent in-game sounds need no load when first played.
		SE[] commonSE =
		{
			SE.get1,
			SE.gold,
			SE.gold_drop,
			SE.foot,
			SE.pichon,
			SE.glove_small,
			SE.magic_small,
			SE.magic_hit_small,
			SE.sword_small,
			SE.sword_hit_small,
			SE.hammer_small,
			SE.hammer_hit_small,
			SE.bow_small,
			SE.bow_hit_small,
			SE.skill_cam,
			SE.damage,
			SE.down,
			SE.enm_death,
			SE.guard,
			SE.dead,
		};
		foreach (SE se in commonSE)
		{
			string seName = se.ToString();
			string path = directory + "/" + seName + ".wav";
			AudioClip clip = null;
			// Without asset bundles the clip comes from ResourceManager by full path; with them it
			// is read straight from the bundle held under the SE folder's asset model.
			if (false == NetworkManager.UseAssetBundle)
			{
				clip = Singleton<ResourceManager>.I.Load(path) as AudioClip;
			}
			else
			{
				var asset = Singleton<ResourceManager>.I.GetAssetModel(directory);
				clip = (AudioClip)asset.assetBundle.Load(path);
			}
			// Dictionary.Add throws on a name already present, so this must run before PlaySE has
			// cached any of these names and only once per ClearAudioCache.
			cachedAudioClips.Add(seName, clip);
		}
	}

	/// <summary>SEの同時発音数はoverlapLimit以下に制限する</summary>
	private GameObject PlaySE(string name, float volume, bool isLocal, bool isLoop, float octa = 0, int overlapLimit = 0, bool forceSE = false)
	{
		// SE音量が0なら再生しない
		if (volume <= 0f)
			return null;

		// ダウンロードしてなければ再生しない
		if (false == Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
			return null;
		if(forceSE == false)
		{
			if(Singleton<GlobalDataManager>.I.m_Config.volumeVoice <= 0 &&
				Singleton<GlobalDataManager>.I.m_Config.SE_VOICES.Contains(name))
			{
				// ボイス音量が0ならボイス系SEは再生しない
				return null;
			}
		}	
		// Example with the default 3: Min(0, 3) gives 0, so the first call in a frame stores count
		// 1 and plays, and a second call for that name sees 1 > 0 and returns.
		overlapLimit = Mathf.Min(overlapLimit, m_GlobalOverlapLimit);

		// SE同時発音数の決定
		if (m_PlaySE.ContainsKey(name) == true && m_PlaySE[name] > overlapLimit)
			return null;

		// 再生中SE管理
		if (m_PlaySE.ContainsKey(name) == false) { m_PlaySE.Add(name, 0); }
		// The count rises before any clip is found, so a request whose clip turns out null still
		// uses up that frame's slot.
		m_PlaySE[name] ++;

		AudioClip clip = null;
		string directory = SOUND_PATH;

		// A name stays cached even when its stored clip is null, so later calls skip loading until
		// ClearAudioCache runs.
		if(cachedAudioClips.ContainsKey(name))
		{
				clip = cachedAudioClips[name];
		}
		else
		{
			// Local effects come from Resources by folder and name with no extension; the other
			// branches use the full ".wav" path.
			if(isLocal)
			{
				clip = (AudioClip)Resources.Load(directory + "/" + name, typeof(AudioClip));
			}
			else
			{
				string path = directory + "/" + name + ".wav";
				if (false == NetworkManager.UseAssetBundle)
				{
					clip = (AudioClip)Singleton<ResourceManager>.I.Load(path);
				}
				else 
				{
					// After PreLoadSoundForNeed has set m_CreateFromStream, gameplay reads only
					// the preloaded cache, keyed by the same "Sound/SE/name.wav" path; a name not
					// preloaded gets no clip.
					if(Singleton<InGameManager>.IsValid() &&  m_CreateFromStream)
					{
						if(m_CacheSoundRes.ContainsKey(path))
						{
							clip = (AudioClip)m_CacheSoundRes[path];
						}
					}
					else
					{
						var asset = Singleton<ResourceManager>.I.GetAssetModel(directory);
						clip = (AudioClip)asset.assetBundle.Load(path);
					}
				}
			}
			// Whatever was found, null included, is remembered under the bare name.
			cachedAudioClips.Add(name,clip);
		}
		

		// Any new effect request stops a running loop first, since the single SE source carries
		// both loops and one-shots.
		if (m_AudioSourceSE.loop)
		{
			StopSELoop();
		}
		// octa is in semitones: 12 gives pitch 2 (one octave up), -12 gives 0.5, and 0 leaves
		// normal pitch.
		m_AudioSourceSE.pitch = Mathf.Pow(2f, octa / 12f);
		// A looping effect uses the source's own volume, not the volume argument, and priority 256
		// makes it the first sound dropped.
		if (isLoop)
		{
			m_AudioSourceSE.loop = true;
			m_AudioSourceSE.clip = clip;
			m_AudioSourceSE.priority = 256;
			m_AudioSourceSE.Play();
		}
		else
		{
			if (clip != null)
			{
				// One-shots do not replace the source's clip, so several can sound together and a
				// running loop is unaffected.
				m_AudioSourceSE.PlayOneShot(clip, volume);
			}
		}
		return null;
	}
	public void StopSELoop()
	{
		m_AudioSourceSE.Stop();
		m_AudioSourceSE.loop = false;
	}
	#endregion


	#region Voice
	public void ClearAudioCache()
	{
		// Only forgets the references; the clips themselves are not unloaded here.
		cachedAudioClips.Clear();
	}


	/// <summary>
	/// Lists effect names as plain strings; several have no SE member, so they can only be played
	/// through the string overload.
	/// </summary>
	public class PriorSoundTable
	{
		public string[] sound_InGame = 
		{
			"addScoreTimeAttack",
			"rocket_LockOn",
			"pitfall_falling",
			"pitfall",
			"charagacha_lowrare",
			"MonitoringCameraSpawn",
			"enchant_speedUp",
			"enchant_speedDown",
			"ElementSwitchFire",
			"ElementSwitchWater",
			"ElementSwitchThunder",
			"wall_close",
			"warp_start",
			"warp_goal",
			"rocket_burst_new",
			"damage",
			"dead",
			"se_as_00070004_1",
			"enm_death",
			"HoshiTanukiDeath",
			"bone",
			"guard",
			"se_as_11002202_e",
			"se_as_12001101_2",
			"se_as_12009000_1",
			"se_as_12001101_2",
			"se_as_00050180_0",
			"se_as_00050180_1",
			"se_as_00050180_2",
			"down",
			"recover",
			"gold",
			"get1",
			"get2",
			"lune_get",
			"spo_001",
			"spo_002",
			"spo_003",
			"spo_004",
			"spo_005",
			"spo_006",
			"spo_007",
			"spo_008",
			"treasure",
			"box",
			"shield_break",
			"shield",
			"skill_cam",
			"foot",
			"se_as_v_00000004",
			"gold_drop",
			"enemy_appear",
			"statue",

			"classRoomDoor",
			"Hourglass_count01",
			"Hourglass_count02",
			"Hourglass_count03",
			"kokubankeshi",

			"tsubo",
			"pichon",
			"wall_open",
			"ineffective",

			"sword_hit_small",
			"sword_small",
			"sword_large",
			"sword_hit_large",
			"glove_hit_small",
			"glove_small",
			"glove_large",
			"glove_hit_large",
			"lance_hit_small",
			"lance_small",
			"lance_large",
			"lance_hit_large",
			"hammer_small",
			"hammer_large",
			"hammer_hit_small",
			"hammer_hit_large",
			"bow_small",
			"bow_large",
			"bow_hit_small",
			"bow_hit_large",
			"magic_small",
			"magic_large",
			"magic_hit_small",
			"magic_hit_large",
		};
	}

	public enum VoiceType
	{
		Skill,	//スキル
		Start,	//初期
		Appear,	//出現
		Return,	//帰還
		Win,	//勝利
		Attack1,	//攻撃1
		Attack2,	//攻撃2
		Damage1,	//ダメージ1
		Damage2,	//ダメージ2
		Damage3,	//ダメージ3
		Die,	//死亡
		Happy,	//喜び
		Angry,	//怒り
		Sad,	//悲しみ
		Bath,	//お風呂
		Rest,	//休憩
		Greet1, //挨拶1
		Greet2, //挨拶2
		Greet3, //挨拶3
		Greet4, //挨拶4
		Greet5, //挨拶5
		Compose,
		Join, //自己紹介
		SelfIntro, //自己紹介
		EventVoice,//夏限定
		Skill2,	//技名
		Heal1,	//回復1
		Heal2,	//回復2
		DedicatedSkill,	//専用スキル
		DaildyRandom6,	//日替わりランダム6
		DaildyRandom7,	//日替わりランダム7
		Max,
	}

	public enum VoiceExtraType
	{
		OpeningPrologue,
	}

	public static string GetAssetVoicePath(int cardId, VoiceType type)
	{
		// The card id is padded to 8 digits and the file number is the type plus one, so card 1234
		// with Win (4) gives "Sound/Voice/Player/00001234/05.wav".
		return string.Format("Sound/Voice/Player/{0:00000000}/{1:00}.wav", cardId,(int)type +1);
	}
	public static string GetAssetVoicePath(VoiceExtraType type)
	{
		switch(type){
		case VoiceExtraType.OpeningPrologue:
			return string.Format("Sound/Voice/Opening/prolog.wav");
		}
		// Every VoiceExtraType member leads to the same prologue file.
		return string.Format("Sound/Voice/Opening/prolog.wav");
	}
	public static string[] GetAssetVoicePaths(int cardId)
	{
		// Types 0 to 22 run from Skill to Join, giving files 01 to 23; SelfIntro and the types
		// after it are not in the set.
		int length = 23;
		string[] paths = new string[length];
		for (int i = 0; i < length; i++)
		{
			paths[i] = GetAssetVoicePath(cardId, (VoiceType)i);
		}
		return paths;
	}

	//=== アセットの非同期読み込み ===============================
	public IEnumerator LoadAsyncVoiceSet(int cardId, System.Action<AssetsModel> oncomplete)
	{
		// Loads the whole set as one request with this manager as owner and waits for it, handing
		// the result to oncomplete.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(new List<string>(GetAssetVoicePaths(cardId)), this, oncomplete,true,false,true));
	}

	public IEnumerator LoadAsyncVoice(int cardId, VoiceType voiceType, System.Action<AssetModel> oncomplete)
	{
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(GetAssetVoicePath(cardId, voiceType), this, oncomplete, true,false,true));
	}

	public void UnloadImmediate()
	{
		// Releases everything ResourceManager holds for this owner, which includes BGM clips
		// loaded through PlayBGM as well as voices.
		Singleton<ResourceManager>.I.Unload(this);
	}

	public void PlayVoice(int cardId, VoiceType type)
	{
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad == false)
			return;

		float volumeVoice = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if (volumeVoice <= 0)
			return;

		PlayVoice(GetAssetVoicePath(cardId, type));
	}

	public void PlayVoice(VoiceExtraType type)
	{
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad == false)
			return;

		float volumeVoice = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if (volumeVoice <= 0)
			return;

		PlayVoice(GetAssetVoicePath(type));
	}

	public void PlayVoice(string path, AudioSource source = null)
	{
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad == false)
			return;

		float volumeVoice = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if (volumeVoice <= 0)
			return;

		// A synchronous load; the overloads above only build a path and call this after the same
		// checks.
		var clip = Singleton<ResourceManager>.I.Load(path) as AudioClip;
		PlayVoice(clip,source);
	}

	public void PlayVoice(AudioClip audioClip,AudioSource source = null)
	{
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad == false)
			return;

		float volumeVoice = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if(volumeVoice <= 0)
			return;

		// A caller-supplied source plays the voice in its own place, but still at the config voice
		// volume and priority 127.
		if(source != null){
			source.priority = 127;
			source.PlayOneShot(audioClip, volumeVoice);
			return;
		}

		// 127 is just above the default 128, so voices outrank jingles but not music.
		m_AudioSourceVoice.priority = 127;
		m_AudioSourceVoice.PlayOneShot(audioClip, volumeVoice);
	}
	public void StopVoice()
	{
		// Stop on the voice source also ends one-shots already playing on it.
		m_AudioSourceVoice.Stop();
	}
	#endregion

#region  Sound PreLOAD & Cache for InGame

	/// <summary>
	/// False while preloading and true after, which switches asset-bundle PlaySE during gameplay
	/// over to m_CacheSoundRes.
	/// </summary>
	bool m_CreateFromStream = false;
	/// <summary>
	/// Preloaded effect clips keyed by full path such as "Sound/SE/foot.wav", the same form PlaySE
	/// builds for its lookup.
	/// </summary>
	Dictionary<string,UnityEngine.Object> m_CacheSoundRes = new Dictionary<string, UnityEngine.Object>();
	public void PreLoadSoundForNeed(List<string> paths, System.Action onComplete)
	{

		//プライオリティの高いサウンドを先にロードして、キャッシュしておく
		m_CreateFromStream = false;
		m_DebugResourceKeys.Clear();
		// Sorts the caller's own list in place, so the caller sees the new order afterwards.
		paths.Sort();
		foreach(var path in paths)
		{
			var seSoundPath = "Sound/SE/" +  path + ".wav";
			// Skipping paths already cached keeps PreLoadSoundInternal's Dictionary.Add from
			// meeting a duplicate key.
			if(IsCacheSound(seSoundPath))continue;
			PreLoadSoundInternal(seSoundPath);

		}
		// Called only after every requested clip has been taken from the bundle into the cache.
		Singleton<ResourceManager>.I.UnloadSoundSEForSD();
		// Set after loading so that effects played during the preload still use the bundle
		// directly.
		m_CreateFromStream = true;
		if(onComplete != null)onComplete();
		Util.GCCollect();
	}

	public bool IsCacheSound(string path)
	{
		return m_CacheSoundRes.ContainsKey(path);
	}

	public void PreLoadSoundInternal(string path)
	{
		var asset = Singleton<ResourceManager>.I.GetAssetModel(SOUND_PATH);
		var loadedAudioClip = asset.assetBundle.Load(path);
		// A missing file is simply not cached, and PlaySE will find no clip for it later.
		if(loadedAudioClip == null)//ファイルが見つからない
		{
			return;
		}
		m_CacheSoundRes.Add(path, loadedAudioClip);
		m_DebugResourceKeys.Add(path);
	}

	public void UnloadCachedSounds()
	{
		foreach (var o in m_CacheSoundRes)
		{
			// The second argument allows destroying assets, which Unity requires when the objects
			// are loaded assets rather than scene instances.
			UnityEngine.Object.DestroyImmediate(o.Value, true);
		}
		m_CacheSoundRes.Clear();
		// The collection is put off by a coroutine so the destroyed clips can be released over the
		// next frames.
		StartCoroutine(CoroutineGC());
	}

	public IEnumerator CoroutineGC()
	{
		// Waits three frame ends before collecting, then one more before the coroutine ends.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
	}

#endregion
}
