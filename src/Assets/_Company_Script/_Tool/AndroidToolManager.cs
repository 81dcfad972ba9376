/*
 * Bridges a Unity scene to the current Android activity through AndroidJavaObject calls. It reads
 * the device's music library and passes native notices on to static delegates. Start must run
 * first, because every call goes through Android_Tool. The album and song readers are coroutines
 * that fetch data in batches of up to 200 items and yield between native calls, so the work is
 * spread over frames. They fill the shared SongLibrary lists or this instance's SongTracks, report
 * progress at every fifth item, and finish by firing an end event after an end-of-frame wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AndroidToolManager : MonoBehaviour {
	
	/// <summary>
	/// Handle to the current Android activity, set in Start; it is null until then, so any native
	/// call made before Start throws a NullReferenceException.
	/// </summary>
	public AndroidJavaObject Android_Tool;
	
	//---------------Delegate事件---------------
	
	//訊息事件
	public delegate void MessageEvent(string text);
	/// <summary>
	/// These are static, so subscribers need no reference to this instance; each relay method below
	/// checks for null before invoking.
	/// </summary>
	public static 	MessageEvent 	OnMessageEvent;//收到一般訊息
	public static  MessageEvent 	OnExceptionMessage;//收到異常訊息
	
	//返回鍵點擊事件
	public delegate void SendEvent();
	public static 	SendEvent 	OnBackKeyDownEvent=null;
	
	//取得歌曲進度
	public delegate void ProgressEvent(float ProgressPer);
	/// <summary>
	/// Receives i*100/count at every fifth song; see the progress step inside GetAlbumSongList and
	/// GetSongList.
	/// </summary>
	public static 	ProgressEvent 	OnGetSongProgress;
	//取得歌曲(歌曲列表)(結束)
	public static SendEvent OnGetSongListEnd;
	
	//結果事件(一般化)
	public delegate void ResultEvent(string result,string resultMessage);
	
	//取得專輯進度
	public static 	ProgressEvent 	OnGetAlbumProgress;
	//取得專輯(結束)
	public static SendEvent OnGetAlbumListEnd;
	
	//取得Json(一般化)
	public delegate void JsonDataEvent(List<LitJson.JsonData> result);
	
	//---------------公用參數---------------
	
	//用於歌曲專輯取得歌曲名稱(要給予專輯ID)
	public List<SongTrack>	SongTracks	=	new List<SongTrack>();
	
	//=======================================
	void Start () 
	{
		//取得Android Jar 關連
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
		// UnityPlayer.currentActivity is the running activity, and its Java methods are what every
		// Call below invokes by name.
		Android_Tool =jc.GetStatic<AndroidJavaObject>("currentActivity");	
		//加以設定成不跨場景銷毀
		DontDestroyOnLoad(this.gameObject);
	}
	//=======================================	
	
	
	//**********************************************基本控制**********************************************
	
	//連線測試
	public void HelloWorld()
	{	
		// The two strings are passed to Java as two separate arguments, so the activity's
		// HelloWorld must take two strings.
		object[] obj = new object[2];  
    	obj[0] ="Hello"; 
    	obj[1] ="World";
    	Android_Tool.Call("HelloWorld" , obj  );

		
	 }
	
	//收到訊息:給定得訊息
	void Message(string text)
	{
		// Nothing in C# here calls this method; its single string parameter is the form a message
		// sent to this GameObject by name takes. It logs first, then forwards the text to
		// subscribers.
		print("OnMessage:"+text);
		//呼叫Delegate
		if(OnMessageEvent!=null)
		{
			OnMessageEvent(text);
		}
		
	}
	
	//收到返回按鍵事件
	void BackKeyDownEvent(string text)
	{
		//呼叫Delegate
		if(OnBackKeyDownEvent!=null)
		{
			// The text argument is ignored; only the fact that the back key was pressed is passed
			// on.
			OnBackKeyDownEvent();
		}
		
	}
	
	//收到異常訊息:給定得訊息
	void ExceptionMessage(string text)
	{
		//呼叫Delegate
		if(OnExceptionMessage!=null)
		{
			OnExceptionMessage(text);
		}
		
	}
	
	//**********************************************讀取歌曲**********************************************
	
	//取得歌曲數量
	public int getSongCount()
	{
		// Synchronous JNI call; the count it returns decides how many batches the list readers
		// request.
		return Android_Tool.Call<int>("getSongCount");
	}
	
	//取得專輯數量
	public int getAlbumCount()
	{
		return Android_Tool.Call<int>("getAlbumCount");
	}
	
	//取得專輯中歌曲數量(給專輯ID)
	public int getSongCount_Album(int AlbumId)
	{
		// AlbumId is the album's position in the native list, the same value the album readers
		// pass as their loop index i.
		return Android_Tool.Call<int>("getSongCount_Album",AlbumId);
	}
	
	//取得專輯名稱並建立專輯音樂庫(這支會更新成有圖片的)
	public IEnumerator GetAlbumList_O(){
		// Gathers all album names first, then rebuilds AlbumLib and AlbumLibSongCount. Any name
		// not yet in SongLibrary.AlbumNameList is registered together with its cover bytes.
		List<string> Album = new List<string>();
		//取得專輯的數量
		int AlbumCount	=	getAlbumCount();
		//取得數量
		int EndCount	=	0;
		// Reads names in windows of at most 200. With 450 albums the start/end pairs are 0–200,
		// 200–400 and 400–450, after which AlbumCount is -150 and the loop stops.
		while(AlbumCount > 0)
		{
			//歌曲開始數
			int StartCount=EndCount;
			if(AlbumCount>200)
			{
				EndCount	+=	200;
			}else{
				EndCount	+=	AlbumCount;
			}
			string[] newAlbumName = Android_Tool.Call<string[]>("getAlbumNameList_C",StartCount,EndCount);
			// Yielding a plain object resumes the coroutine on the next frame, so each batch costs
			// at least one frame; the native call has already completed by then.
			yield return newAlbumName;
			// A null batch is skipped, so Album holds only names that were actually returned.
			if(newAlbumName!=null)
			{
				Album.AddRange(newAlbumName);
			}
			AlbumCount	-=	200;
			if(AlbumCount <= 0)
			{
				break;
			}
		}
		//---------------取得album圖片集---------------
		SongLibrary.AlbumLib.Clear();
		SongLibrary.AlbumLibSongCount.Clear();
		
		// Album position i becomes the index of that album's entries in AlbumLib and
		// AlbumLibSongCount, which grow together and stay the same length.
		for(int i=0;i<Album.Count;i++)
		{
			//預設使用預設專輯ID(-1無、-2空白資料、其他為專輯ID)
			int UseAlbumIndex=-2;
			
			//判斷有無資料
			if(Album[i]==null){
				// -2 marks a missing name. A null name is turned into an empty string so AlbumLib
				// never stores null, and both null and empty names skip the cover lookup.
				UseAlbumIndex=-2;
				Album[i]=string.Empty;
			}
			else if(Album[i].Length==0){
				UseAlbumIndex=-2;
			}else{
				// IndexOf returns -1 only for a name not yet registered, and that is the only case
				// that fetches a cover.
				UseAlbumIndex=SongLibrary.AlbumNameList.IndexOf(Album[i]);
			}
			
			//不存在專輯表時做處理
			if (UseAlbumIndex==-1){
				//取得專輯圖片資料(取前200*200個像素的圖片)
				byte[] AlbumTextureData=null;
				// The cover is fetched by album position i; null or zero-length data is registered
				// with a null cover.
				AlbumTextureData    =  Android_Tool.Call<byte[]>("getPhoto_Album", i );
				yield return AlbumTextureData;
				if(AlbumTextureData	!=	null)
				{
					if(AlbumTextureData.Length	>	0)
					{
						SongLibrary.AddAlbum(Album[i], AlbumTextureData);
					}else{
						SongLibrary.AddAlbum(Album[i], null);
					}
				}else{
					SongLibrary.AddAlbum(Album[i], null);
				}
				
				//從給予圖片後設定ID
				UseAlbumIndex=SongLibrary.AlbumNameList.IndexOf(Album[i]);
			}

			//加入專輯歌曲資料庫
			SongLibrary.AlbumLib.Add(Album[i]);
			// The song count is requested with position i as the album id.
			SongLibrary.AlbumLibSongCount.Add(getSongCount_Album(i));

			// Progress fires at i = 4, 9, 14 and so on. With 20 albums the last report is
			// 19*100/20 = 95, so the end event, not a value of 100, marks completion.
			if(i%5==4)
			{
				//設定進度
				float Per=(i*100f)/Mathf.Clamp(Album.Count,1,Album.Count);
				GetAlbumProgress(Per);
			}
		}
		// With zero albums the loop never runs, the lists are left cleared, and the end event
		// still fires after this wait.
		yield return new WaitForEndOfFrame();
		//結束
		GetAlbumListEnd();		
	}
	
	//取得專輯名稱並建立專輯音樂庫(這支會更新成有圖片的)
	public IEnumerator GetAlbumList(){
		// Uses the same batched name read as GetAlbumList_O but fetches no covers. It resets four
		// parallel SongLibrary lists and gives each album a null texture and a false flag, which
		// leaves cover loading to GetAlbumTexture or GetAlbumSongList.
		List<string> Album = new List<string>();
		//取得專輯的數量
		int AlbumCount	=	getAlbumCount();
		//取得數量
		int EndCount	=	0;
		while(AlbumCount > 0)
		{
			//歌曲開始數
			int StartCount=EndCount;
			if(AlbumCount>200)
			{
				EndCount	+=	200;
			}else{
				EndCount	+=	AlbumCount;
			}
			string[] newAlbumName = Android_Tool.Call<string[]>("getAlbumNameList_C",StartCount,EndCount);
			yield return newAlbumName;
			Album.AddRange(newAlbumName);
			AlbumCount	-=	200;
			if(AlbumCount <= 0)
			{
				break;
			}
		}
		//---------------取得album圖片集---------------
		SongLibrary.AlbumLib.Clear();
		SongLibrary.AlbumLibSongCount.Clear();
		// These two lists are refilled below with one slot per album; later
		// AlbumLibTexture[AlbumId] lookups need that slot to exist, so this method must run before
		// them.
		SongLibrary.AlbumLibTexture.Clear();
		SongLibrary.GetAlbumLibTexture.Clear();
		
		for(int i=0;i<Album.Count;i++)
		{
			//加入專輯歌曲資料庫
			SongLibrary.AlbumLib.Add(Album[i]);
			SongLibrary.AlbumLibSongCount.Add(getSongCount_Album(i));
			SongLibrary.AlbumLibTexture.Add(null);//設定為空
			SongLibrary.GetAlbumLibTexture.Add(false);
			if(i%5==4)
			{
				//設定進度
				float Per=(i*100f)/Mathf.Clamp(Album.Count,1,Album.Count);
				GetAlbumProgress(Per);
			}
			
		}		
		yield return new WaitForEndOfFrame();
		//結束
		GetAlbumListEnd();		
	}
	
	
	
	//取得特定專輯的歌曲列表(要給專輯編號)(以專輯為取名編號)
	public IEnumerator GetAlbumSongList(float FilterTime,int AlbumId){
		
		// Six parallel column lists, where entry i of each must describe the same song; the length
		// checks below test this.
		List<string> Album = new List<string>();
		List<string> Songname = new List<string>();
		List<string> Artist = new List<string>();
		List<string> Url = new List<string>();
		List<string> SongType= new List<string>();
		List<float> SongTime= new List<float>();
	
		//取得數量    
		int SongCount	=	getSongCount_Album(AlbumId);
		int EndCount	=	0;
		while(SongCount > 0)
		{
			//歌曲開始數
			int StartCount=EndCount;
			if(SongCount>200)
			{
				EndCount	+=	200;
			}else{
				EndCount	+=	SongCount;
			}
			//取得已名稱
			string[] newAlbum      = Android_Tool.Call<string[]>("getAlbumList_Album_C", AlbumId ,StartCount,EndCount);
			yield return newAlbum;
			string[] newSongname   = Android_Tool.Call<string[]>("getTitleList_Album_C", AlbumId ,StartCount,EndCount);
			yield return newSongname;
			string[] newArtist     = Android_Tool.Call<string[]>("getArtistList_Album_C", AlbumId ,StartCount,EndCount);
			yield return newArtist;
			string[] newUrl        = Android_Tool.Call<string[]>("getUrlList_Album_C", AlbumId ,StartCount,EndCount);
			yield return newUrl;
			string[] newSongType   = Android_Tool.Call<string[]>("getTypeList_Album_C", AlbumId ,StartCount,EndCount);
			yield return newSongType;
			float[] newSongTime    = Android_Tool.Call<float[]>("getTimeList_Album_C", AlbumId ,StartCount,EndCount);
			yield return newSongTime;
			//函式結束
			Album.AddRange(newAlbum);
			Songname.AddRange(newSongname);
			Artist.AddRange(newArtist);
			Url.AddRange(newUrl);
			SongType.AddRange(newSongType);
			SongTime.AddRange(newSongTime);
			
			SongCount	-=	200;
			if(SongCount <= 0)
			{
				break;
			}
		}
		//---------------取得歌曲並依照專輯存取並於之後取得專輯圖片---------------
		//預設取得功能為True
		bool GetOK=true;
			
		//如果檢查不合法
		if(Songname.Count==0){GetOK=false; }
		// No songs at all, or any length mismatch, skips the whole build. SongTracks then keeps
		// its previous contents, while the end event still fires.
		if(Album.Count!=Songname.Count){GetOK=false; }
		if(Songname.Count!=SongTime.Count){GetOK=false; }
		if(SongTime.Count!=Artist.Count){GetOK=false; }
		if(Artist.Count!=Url.Count){GetOK=false; }
		if(Url.Count!=SongType.Count){GetOK=false;}
		
		//如果檢查合法
		if(GetOK){
			//取得專輯圖片(不存在才要更新,最多取5張)
			if(SongLibrary.AlbumLibTexture[AlbumId]	==	null)
			{
				//取得專輯圖片資料(取前200*200個像素的圖片)
				byte[] AlbumTextureData=null;
				// A cover is fetched only while the slot is still null, so an album with a loaded
				// cover costs no further native call.
				AlbumTextureData    =  Android_Tool.Call<byte[]>("getPhoto_Album_limit", AlbumId , 5 );
				yield return AlbumTextureData;
				// 128x128 is only the starting size, because LoadImage replaces the size and
				// pixels with the decoded image. Success is judged solely by LoadImage not
				// throwing.
				Texture2D photoTex = new Texture2D(128, 128);
				bool isGetAlbumPic=false;
				if(AlbumTextureData	!=	null)
				{
					if(AlbumTextureData.Length	>	0)
					{
						try{
							photoTex.LoadImage(AlbumTextureData);
							isGetAlbumPic=true;
						}catch (System.Exception)
						{
							isGetAlbumPic=false;
						} 
					}
				}
				// A failed or empty load leaves the slot null, so the next call for this album
				// tries the fetch again.
				if(isGetAlbumPic){
					SongLibrary.AlbumLibTexture[AlbumId] = photoTex;
				}else{
					SongLibrary.AlbumLibTexture[AlbumId] = null;
				}
				
			}		
			
			//資料都取得正確時,執行讀取與過濾(過濾時間與副檔名)
			SongTracks.Clear();
			//取得與列出歌曲資訊
			for(int i=0;i<Songname.Count;i++)
			{
				//過濾聲音時間
				if(SongTime[i]>FilterTime){
					// The extension is the last three characters of the path. "Track.MP3" gives
					// "mp3" and passes, while "a.flac" gives "lac" and is dropped.
					string Extension	=	Url[i].Substring(Url[i].Length-3,3);
					Extension			=	Extension.ToLower();//轉換成小寫
					//過濾檔案格式(mp3&wav格式)
					if(Extension=="mp3" || Extension=="wav"){
						//建立SongTrack實體
						SongTrack TrackData	=	new SongTrack();
						TrackData.Album				=	Album[i];
						TrackData.Songname			=	Songname[i];
						TrackData.Artist			=	Artist[i];
						TrackData.Url				=	Url[i];
						TrackData.SongType			=	SongType[i];
						TrackData.SongTime			=	SongTime[i];
						TrackData.FileExtension		=	Extension;	
						// Every track built in this call points at the same album slot, whether or
						// not a cover was loaded.
						TrackData.AlbumTextureId	=	AlbumId;//給予專輯ID
						//加入歌曲列表
						SongTracks.Add(TrackData);
					}
				}
				
				if(i%5==4)
				{
					//設定進度
					float Per=(i*100f)/Mathf.Clamp(Songname.Count,1,Songname.Count);
					GetSongProgress(Per);
				}
			}
		}	

		yield return new WaitForEndOfFrame();
		//結束
		GetSongListEnd();
	}
	
	
	//以取得專輯圖片
	public IEnumerator GetAlbumTexture(int AlbumId)
	{
		//取得專輯圖片(不存在才要更新,最多取5張)
		if(SongLibrary.AlbumLibTexture[AlbumId]	==	null)
		{
			//取得專輯圖片資料(取前200*200個像素的圖片)
			byte[] AlbumTextureData=null;
			// Same cover load as in GetAlbumSongList, usable on its own. It yields a frame only
			// when the slot is null and fires no event.
			AlbumTextureData    =  Android_Tool.Call<byte[]>("getPhoto_Album_limit", AlbumId , 5 );
			yield return AlbumTextureData;
			Texture2D photoTex = new Texture2D(128, 128);
			bool isGetAlbumPic=false;
			if(AlbumTextureData	!=	null)
			{
				if(AlbumTextureData.Length	>	0)
				{
					try{
						photoTex.LoadImage(AlbumTextureData);
						isGetAlbumPic=true;
					}catch (System.Exception)
					{
						isGetAlbumPic=false;
					} 
				}
			}
			if(isGetAlbumPic){
				SongLibrary.AlbumLibTexture[AlbumId] = photoTex;
			}else{
				SongLibrary.AlbumLibTexture[AlbumId] = null;
			}
		}
	}
	
	//取得完整歌曲列表(要給檔案最小的秒數)(以專輯為取名編號)
	public IEnumerator GetSongList(float FilterTime){
		//取得已名稱
          string[] Album         = Android_Tool.Call<string[]>("getAlbumList");
          // Reads the whole library with one native call per column and no batching. Each read is
          // followed by a plain yield and an end-of-frame wait, which spreads the six reads over
          // successive frames.
          yield return Album;//下課
		  yield return new WaitForEndOfFrame();
          string[] Songname      = Android_Tool.Call<string[]>("getTitleList");
          yield return Songname;//下課
		  yield return new WaitForEndOfFrame();
          float[] SongTime       = Android_Tool.Call<float[]>("getTimeList");
          yield return SongTime;//下課
		  yield return new WaitForEndOfFrame();
          string[] Artist        = Android_Tool.Call<string[]>("getArtistList");
          yield return Artist;//下課
		  yield return new WaitForEndOfFrame();
          string[] Url           = Android_Tool.Call<string[]>("getUrlList");
          yield return Url;//下課
		  yield return new WaitForEndOfFrame();
          string[] SongType      = Android_Tool.Call<string[]>("getTypeList");
          yield return SongType;//下課
		  yield return new WaitForEndOfFrame();
			
			//預設取得功能為True
			bool GetOK=true;
			
			//如果檢查不合法
			if(Songname.Length==0){GetOK=false; }
			// Lengths are compared in a chain, so all six columns must match; an empty title list
			// also fails the check.
			if(Album.Length!=Songname.Length){GetOK=false; }
			if(Songname.Length!=SongTime.Length){GetOK=false; }
			if(SongTime.Length!=Artist.Length){GetOK=false; }
			if(Artist.Length!=Url.Length){GetOK=false; }
			if(Url.Length!=SongType.Length){GetOK=false; }
			
			//如果檢查合法
			if(GetOK){
				//資料都取得正確時,執行讀取與過濾(過濾時間與副檔名)
				SongTracks.Clear();
				//取得與列出歌曲資訊
				for(int i=0;i<Songname.Length;i++)
				{
					//過濾聲音時間
					if(SongTime[i]>FilterTime){
						string Extension	=	Url[i].Substring(Url[i].Length-3,3);
						Extension			=	Extension.ToLower();//轉換成小寫
						//過濾檔案格式(mp3&wav格式)
						if(Extension=="mp3" || Extension=="wav"){
							//建立SongTrack實體
							SongTrack TrackData	=	new SongTrack();
							TrackData.Album			=	Album[i];
							TrackData.Songname		=	Songname[i];
							TrackData.Artist		=	Artist[i];
							TrackData.Url			=	Url[i];
							TrackData.SongType		=	SongType[i];
							TrackData.SongTime		=	SongTime[i];
							TrackData.FileExtension	=	Extension;						
							//判斷是否有相同專輯,因為每次Pic的取得都會有延遲時間,為避免重複迴圈導致過久不使用的部分
							int UseAlbumIndex=-2;
							//判斷有無資料
							if(TrackData.Album==null){
								// -2 marks a track with no album name; such tracks fetch no cover
								// and end up with AlbumTextureId -2.
								UseAlbumIndex=-2;
							}
							else if(TrackData.Album.Length==0){
								UseAlbumIndex=-2;
							}else{
								UseAlbumIndex=SongLibrary.AlbumNameList.IndexOf(TrackData.Album);
							}
							//判斷為不存在的專輯
							if(UseAlbumIndex==-1)
							{
								//取得專輯圖片資料
								byte[] AlbumTextureData=null;
								// Here the cover is fetched by song position i, because this path
								// walks the flat song list. The call happens only for album names
								// not yet in AlbumNameList.
								AlbumTextureData    =  Android_Tool.Call<byte[]>("getPhoto", i );
								yield return AlbumTextureData;
								if(AlbumTextureData	!=	null)
								{
									if(AlbumTextureData.Length	>	0)
									{
										SongLibrary.AddAlbum(TrackData.Album, AlbumTextureData);
									}else{
										SongLibrary.AddAlbum(TrackData.Album, null);
									}
								}else{
									SongLibrary.AddAlbum(TrackData.Album, null);
								}
								
								//從給予圖片後設定ID
								TrackData.AlbumTextureId = SongLibrary.AlbumNameList.IndexOf(TrackData.Album);
							}else{
								// A known album reuses its existing index without another native
								// call.
								TrackData.AlbumTextureId = UseAlbumIndex;
								
							}
							//加入歌曲列表
							SongTracks.Add(TrackData);
						}
					}
					
					// Same every-fifth-item progress rule as the album readers, computed over the
					// unfiltered song count.
					if(i%5==4)
					{
						//設定進度
						float Per=(i*100f)/Mathf.Clamp(Songname.Length,1,Songname.Length);
						GetSongProgress(Per);
					}
				}
			}	

			yield return new WaitForEndOfFrame();
			//結束
			GetSongListEnd();	
		
	}
	
	
	//***********************************Delegate***********************************
	
	
	//目前取得歌曲進度事件
	void GetSongProgress(float ProgressPer)
	{
		// Handlers run synchronously inside the calling coroutine's step.
		if(OnGetSongProgress!=null)
		{
			OnGetSongProgress(ProgressPer);
		}
	}
	//目前取得專輯進度事件
	void GetAlbumProgress(float ProgressPer)
	{
		if(OnGetAlbumProgress!=null)
		{
			OnGetAlbumProgress(ProgressPer);
		}
	}
	
	
	//讀取歌曲結束事件
	void GetSongListEnd(){
		if(OnGetSongListEnd != null)
		{
			OnGetSongListEnd();
		}
	}
	
	//讀取專輯結束事件
	void GetAlbumListEnd(){
		if(OnGetAlbumListEnd != null)
		{
			OnGetAlbumListEnd();
		}
	}
	
}
