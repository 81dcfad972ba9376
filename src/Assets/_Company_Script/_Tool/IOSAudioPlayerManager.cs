/*
 * Wraps native iOS audio player functions, bound through __Internal imports, as static C# methods.
 * Each operation has two overloads: without an ID it targets the built-in player by passing -1,
 * and with an ID it targets one player of the multi-player mode. The fade coroutines change the
 * volume in 0.2-second steps. Two private methods pass native end-of-playback and decode-error
 * notices on to static delegates.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;

public class IOSAudioPlayerManager : MonoBehaviour {
	
	//播音器播完時事件
	public delegate void PlayingEndEvent(string PlayerID);
	/// <summary>
	/// Static, so handlers can subscribe without a reference to this component; both relay methods
	/// check for null before invoking.
	/// </summary>
	public static PlayingEndEvent OnFinishPlaying=null;
	//播音器解碼錯誤時事件
	public static PlayingEndEvent OnDecodeError;
	
	//是否使用內定播放器
	private static  bool UseBasicPlayer;
	
	//原生播放器(ID為-1時是內建播放器)
	[DllImport("__Internal")] private static extern void AudioPlayer_InputSongPath(string path, int ID);
	/// <summary>
	/// "__Internal" binds these imports to functions linked into the iOS app itself, so the
	/// wrappers only work in an iOS build.
	/// </summary>
	[DllImport("__Internal")] private static extern void AudioPlayer_Play(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_Stop(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_Pause(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_Close(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_CloseAll();
	[DllImport("__Internal")] private static extern bool AudioPlayer_Playing(int ID);
	[DllImport("__Internal")] private static extern bool AudioPlayer_PrepareToPlay(int ID);
	[DllImport("__Internal")] private static extern float AudioPlayer_Duration(int ID);
	[DllImport("__Internal")] private static extern float AudioPlayer_CurrentTime(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_SetCurrentTime(float time, int ID);
	[DllImport("__Internal")] private static extern float AudioPlayer_AvePower(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_SetVolume(float V, int ID);
	[DllImport("__Internal")] private static extern float AudioPlayer_GetVolume(int ID);
	[DllImport("__Internal")] private static extern void AudioPlayer_SetRate(float rate, int ID);
	
	/// <summary>
	/// Kept across scene loads so that FinishPlaying and DecodeError stay on a live object.
	/// </summary>
	void Start (){
			//加以設定成不跨場景銷毀
			DontDestroyOnLoad(this.gameObject);
	}
	
	//***********************************設定輸入路徑***********************************
		
		//最基本播放清除內定播放器，進入多重播放器模式(無播放,只是設定檔輸入)
		 public static void _InputSongPath(string path)
		{
			Debug.Log("path:_  "+path);
			AudioPlayer_InputSongPath(path, -1);
		}
		
		//依播放器目前模式(播放器進入多重模式)(無播放,只是設定檔輸入)
		 public static void _InputSongPath(string path,int ID)
		{
			Debug.Log("path:_  "+path);
			AudioPlayer_InputSongPath(path, ID);
		}
	
	//***********************************內建播放模式***********************************
		
		//內建播放器播放
		 public static void _Play()
		{
			AudioPlayer_Play(-1);
		}
		
		//內建播放器播放(播放多重播放器中某個ID的內容,如果ID播放中會自動暫停重播)
		 public static void _Play(int ID)
		{
			AudioPlayer_Play(ID);
		}

		//內建播放器停止
		 public static void _Stop()
		{
			AudioPlayer_Stop(-1);
		}
		//內建播放器停止(播放多重播放器中某個ID的內容)
		 public static void _Stop(int ID)
		{
			AudioPlayer_Stop(ID);
		}

		//內建播放器暫停播放/重新播放
		 public static void _Pause()
		{
			AudioPlayer_Pause(-1);
		}
		
		//內建播放器暫停播放/重新播放(播放多重播放器中某個ID的內容)
		 public static void _Pause(int ID)
		{
			AudioPlayer_Pause(ID);
		}

		//內建播放器關閉
		 public static void _CloseBasicPlayer()
		{
			AudioPlayer_Close(-1);
		}
		
		//關閉還在播放中的播放器
		 public static void _CloseAllAudioPlayer()
		{
			// Closes every player, while _CloseBasicPlayer above closes only the built-in one.
			AudioPlayer_CloseAll();
		}

		//內建播放器判斷是否還在播放中
		 public static bool _playing()
		{
			return AudioPlayer_Playing(-1);
		}
		
		//內建播放器播判斷是否還在播放中(播放多重播放器中某個ID的內容)
		 public static bool _playing(int ID)
		{
			return AudioPlayer_Playing(ID);
		}
		
		
		//內建播放器取得是否能進行播放
		 public static bool _prepareToPlay()
		{
			return AudioPlayer_PrepareToPlay(-1);
		}
		
		//內建播放器播取得是否能進行播放(播放多重播放器中某個ID的內容)
		 public static bool _prepareToPlay(int ID)
		{
			return AudioPlayer_PrepareToPlay(ID);
		}

		//內建播放器取得播放器時間
		 public static float _duration()
		{
			return AudioPlayer_Duration(-1);
		}

		//內建播放器播取得播放器時間(播放多重播放器中某個ID的內容)
		 public static float _duration(int ID)
		{
			return AudioPlayer_Duration(ID);
		}
		//目前播放器播放到第幾秒
		 public static float _currentTime()
		{
			return AudioPlayer_CurrentTime(-1);
		}
		
		//目前播放器播放到第幾秒(播放多重播放器中某個ID的內容)
		 public static float _currentTime(int ID)
		{
			return AudioPlayer_CurrentTime(ID);
		}
		
		//設定目前播放到那個時間
		 public static void _SetCurrentTime(float time )
		{
			AudioPlayer_SetCurrentTime(time, -1);
		}
		//設定目前播放到那個時間(播放多重播放器中某個ID的內容)
		 public static void _SetCurrentTime(float time ,int ID )
		{
			AudioPlayer_SetCurrentTime(time, ID);
		}

		//內建播放器取得聲音，-160為最小聲，0大聲
		 public static float _avePower()
		{
			// Returns average power on the -160 to 0 scale, not the 0–1 volume used by _SetVolume.
			return AudioPlayer_AvePower(-1);
		}
		
		//內建播放器取得聲音，-160為最小聲，0大聲(播放多重播放器中某個ID的內容)
		 public static float _avePower(int ID)
		{
			return AudioPlayer_AvePower(ID);
		}

		//內建播放器設定音量(0~1)
		 public static void _SetVolume(float V)
		{
			AudioPlayer_SetVolume(V, -1);
		}
		//內建播放器設定音量(播放多重播放器中某個ID的內容)(0~1)
		 public static void _SetVolume(float V,int ID)
		{
			AudioPlayer_SetVolume(V, ID);
		}

		//內建播放器取得音量
		 public static float _GetVolume()
		{
			return AudioPlayer_GetVolume(-1);
		}
		//內建播放器取得音量(播放多重播放器中某個ID的內容)
		 public static float _GetVolume(int ID)
		{
			return AudioPlayer_GetVolume(ID);
		}

		//內建播放中速度0.5-2.0
		 public static void _SetRate(float rate)
		{
			AudioPlayer_SetRate(rate, -1);
		}
		//內建播放器設定速度(播放多重播放器中某個ID的內容)(0.5-2.0)
		 public static void _SetRate(float rate,int ID)
		{
			AudioPlayer_SetRate(rate, ID);
		}
		
		
		//設定內建播放器漸入音樂
		public static IEnumerator VolumeTo(float Volume,float time)
		{
			// Count is the number of 0.2-second steps. For time 1.1, start 0.2 and target 1.0:
			// Count is 5 and each step adds 0.16, giving 0.36, 0.52, 0.68, 0.84 and 1.0; the
			// leftover 0.1 s is dropped. A time under 0.2 gives Count 0, so no step runs.
			int Count=(int)(time/0.2f);
			// The start volume is read once, so any volume change made during the fade is
			// overwritten at the next step.
			float StartVolume=_GetVolume();
			float AddVolume=(Volume-StartVolume)/Count;
			for(int i=0;i<Count;i++)
			{
				float Value= StartVolume +( AddVolume *(i+1));
				// Clamping keeps every step inside 0–1, even for a target outside that range.
				Value = Mathf.Clamp(Value,0,1);
				_SetVolume(Value);
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		//設定內建播放器漸出音樂(要給予漸出的目標音量時間與時間長度)
		public static IEnumerator VolumeFadeOut(float Volume,float time)
		{
			// Steps the same way as VolumeTo. _Stop runs after the last step, or at once when time
			// is under 0.2 and no step runs.
			int Count=(int)(time/0.2f);
			float StartVolume=_GetVolume();
			float AddVolume=(Volume-StartVolume)/Count;
			for(int i=0;i<Count;i++)
			{
				float Value= StartVolume +( AddVolume *(i+1));
				Value = Mathf.Clamp(Value,0,1);
				_SetVolume(Value);
				yield return new WaitForSeconds(0.2f);
			}
			
			//漸出之後關閉音樂
			_Stop();
		}
		
		
		//設定播放器漸入音樂(播放多重播放器中某個ID的內容)
		public static IEnumerator VolumeTo(float Volume,float time,int ID)
		{
			// Same stepping as the built-in fade, but it reads and sets the volume of player ID.
			int Count=(int)(time/0.2f);
			float StartVolume=_GetVolume(ID);
			float AddVolume=(Volume-StartVolume)/Count;
			for(int i=0;i<Count;i++)
			{
				float Value= StartVolume +( AddVolume *(i+1));
				Value = Mathf.Clamp(Value,0,1);
				_SetVolume(Value,ID);
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		//設定播放器漸出音樂(要給予漸出的目標音量時間與時間長度)(播放多重播放器中某個ID的內容)
		public static IEnumerator VolumeFadeOut(float Volume,float time,int ID)
		{
			// Fades player ID and then stops only that player.
			int Count=(int)(time/0.2f);
			float StartVolume=_GetVolume(ID);
			float AddVolume=(Volume-StartVolume)/Count;
			for(int i=0;i<Count;i++)
			{
				float Value= StartVolume +( AddVolume *(i+1));
				Value = Mathf.Clamp(Value,0,1);
				_SetVolume(Value,ID);
				yield return new WaitForSeconds(0.2f);
			}
			
			//漸出之後關閉音樂
			_Stop(ID);
		}


		
		
		
	
	
	
	//***********************************Delegate***********************************

		
	
	
	//音樂播放完時事件
	void FinishPlaying(string PlayerID)
	{
		// PlayerID arrives as text, not as the int IDs the wrappers take, so handlers must parse
		// it before comparing.
		Debug.Log("UNITY:PlayerID-"+PlayerID);
		//通知播放完成
		if(OnFinishPlaying != null)
		{
			OnFinishPlaying(PlayerID);
		}
	}
	
	//音樂播放解析錯誤事件
	void DecodeError(string PlayerID)
	{
		// The player that failed to decode is passed on as text, the same way as in FinishPlaying.
		Debug.Log("UNITY:DecodeError PlayerID-"+PlayerID);
		//通知解碼錯誤
		if(OnDecodeError != null)
		{
			OnDecodeError(PlayerID);
		}
	}
}
