/*
 * Keeps albums in memory in index-aligned static lists (name, has-picture flag, texture) and
 * stores them as PlayerPrefs keys AlbumName_i and AlbumPicture_i plus one JPEG file AlbumPicNN.jpg
 * per album under persistentDataPath. Loading walks indices from 0 until the first missing name,
 * either reading names and flags only or, as a coroutine, also reading the picture files. AddAlbum
 * and AddAlbum_Pic append a new album or attach a picture to one that has none and save the
 * change, while AddAlbum2 does the same in memory only. The coroutines report progress and results
 * through the static delegates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SongLibrary : MonoBehaviour {
	//專輯Lib
	public static List<string> AlbumLib = new List<string>(); 
	public static  List<bool> GetAlbumLibTexture = new List<bool>();
	public static List<Texture2D> AlbumLibTexture = new List<Texture2D>();
	public static List<int> AlbumLibSongCount = new List<int>();
	
	//內存內容
	public static List<string> AlbumNameList = new List<string>(); 
	public static List<bool> AlbumPictureList = new List<bool>();
	public static List<Texture2D> AlbumTextures = new List<Texture2D>();
	
	
	public delegate void GetListEndEvent();
	/// 取得影集清單完成
	public static GetListEndEvent OnGetAlbumListEnd = null;
	
	/// <summary>
	/// AlbumTexturesInitial passes the index of the album just handled, so three albums give 0, 1
	/// and 2.
	/// </summary>
	public delegate void ProgressEvent(float ProgressPer);
	/// 取得影集清單進程
	public static ProgressEvent OnGetAlbumProgress = null;
	
	public delegate void GetTexturesEvent (List<Texture2D> AlbumListPictures);
	/// 載入影集图清單完成
	public static GetTexturesEvent OnGetAlbumListPictureEnd = null;
	

	/// <summary>
	/// Fills names and flags without loading textures, so GetAlbumPicture returns null for albums
	/// beyond AlbumTextures. Reading stops at the first index with no stored name: with
	/// AlbumName_0, AlbumName_1 and AlbumName_3 set, only two albums load.
	/// </summary>
	public static void AlbumInitial()
	{
		int i=0;
		for(; ;)
		{
			if (PlayerPrefs.GetString("AlbumName_" + i.ToString() , string.Empty ) == string.Empty)
				break;

			AlbumNameList.Add(PlayerPrefs.GetString("AlbumName_" + i.ToString() , string.Empty ));
			// A stored 0 and a missing key both mean no picture.
			if (PlayerPrefs.GetInt("AlbumPicture_" + i.ToString() , 0) == 0)
			{
				AlbumPictureList.Add(false);
			}
			else
			{
				AlbumPictureList.Add(true);
			}
			i++;
		}		
	}
	
	/// <summary>
	/// Coroutine, so it must run through StartCoroutine. It loads each flagged picture from disk,
	/// appends to the lists, calls OnGetAlbumProgress after each album, and calls OnGetAlbumListEnd
	/// once at the end.
	/// </summary>
	public static IEnumerator AlbumTexturesInitial()
	{
		int i=0;
		for(; ;)
		{
			if (PlayerPrefs.GetString("AlbumName_" + i.ToString() , string.Empty ) == string.Empty)
				break;
			AlbumNameList.Add(PlayerPrefs.GetString("AlbumName_" + i.ToString() , string.Empty ));
			
			if (PlayerPrefs.GetInt("AlbumPicture_" + i.ToString() , 0) == 0)
			{
				AlbumTextures.Add(null);
				AlbumPictureList.Add(false);
			}
			else
			{
				// Index 7 gives AlbumPic07.jpg, and index 123 gives AlbumPic123.jpg.
				string savepath = Application.persistentDataPath + "/AlbumPic" + i.ToString("00") + ".jpg"; 
				bool LoadingOK = false;
				
				//是否存在
				if (File.Exists(savepath))
				{
					FileInfo f = new FileInfo(savepath);
					if (f.Length > 0)
					{
						WWW Androidwww = new WWW("file://" + savepath);
						// The yield is outside the try because C# does not allow yield return
						// inside a try block that has a catch clause.
						yield return Androidwww;
						try
						{
							if (!string.IsNullOrEmpty(Androidwww.error))
							{
								Debug.Log(Androidwww.error);
							}else
							{
								Texture2D Picture = Androidwww.texture;
								if (Picture != null)
								{
									AlbumTextures.Add (Picture);
									LoadingOK = true;
								}else
								{
									LoadingOK = false;
								}
							}
						}catch(Exception e)
						{
							LoadingOK = false;
						}
						Androidwww.Dispose();
					}
				}
				// A missing, empty or unreadable file clears the flag in memory and adds a null
				// texture, so the lists stay aligned. The stored PlayerPrefs flag stays 1.
				if (LoadingOK)
				{
					AlbumPictureList.Add(true);
				}else
				{
					AlbumTextures.Add(null);
					AlbumPictureList.Add(false);
				}
			}			
			GetAlbumProgress( i );
			i++;
		}		
		GetAlbumListEnd();
	}


	private static void GetAlbumListEnd( )
	{
		// The null check lets loading finish when nothing has subscribed.
		if(OnGetAlbumListEnd != null ) OnGetAlbumListEnd( ); 
	}
	
	private static void GetAlbumProgress( float ProgressPer )
	{
		if(OnGetAlbumProgress != null ) OnGetAlbumProgress( ProgressPer ); 
	}
	

	#region 讀取/寫入
	
	/// <summary>
	/// Returns -1 for an empty name, 3 for a new album whose picture was saved, 2 for a new album
	/// without a picture, 1 when a picture is added to an existing album that had none, and 0
	/// otherwise. Example: with three albums stored, a new name with valid JPEG bytes writes
	/// AlbumName_3, AlbumPicture_3 = 1 and AlbumPic03.jpg, then returns 3.
	/// </summary>
	public static int AddAlbum(string AlbumName , byte[] albumPicData)
	{
		int returnValue = 0;
		
		if (AlbumName != string.Empty)
		{
			int index = AlbumNameList.IndexOf( AlbumName );
			
			if (index == -1)//沒有的專輯
			{
				//新增專輯
				bool SaveOk = false;
				
				if (albumPicData != null && albumPicData.Length > 0)
				{
					try
					{
						Texture2D picone = new Texture2D(128, 128);
						picone.LoadImage(albumPicData);//jpg
						
						// AlbumNameList.Count is read before the name is added, so it equals the
						// new album's index. SaveAlbumPicture also places the texture at that
						// slot.
						SaveOk = SaveAlbumPicture( AlbumNameList.Count ,  picone );
						
					}catch(UnityException)
					{
						SaveOk = false;
					}catch (Exception)
					{
						SaveOk = false;
					}
				}
				//名稱
				PlayerPrefs.SetString("AlbumName_" + AlbumNameList.Count.ToString() , AlbumName );
				AlbumNameList.Add(AlbumName);
			
				//圖片
				if (SaveOk)
				{
					// Using AlbumPictureList.Count as the key index relies on it equalling the
					// name count before the add.
					PlayerPrefs.SetInt("AlbumPicture_" + AlbumPictureList.Count.ToString() , 1);
					AlbumPictureList.Add(true);
					returnValue = 3;
				}else
				{
					PlayerPrefs.SetInt("AlbumPicture_" + AlbumPictureList.Count.ToString() , 0);
					AlbumPictureList.Add(false);
					AlbumTextures.Add(null);
					returnValue = 2;
				}
				
				// Writes the new keys to disk at once instead of waiting for the application to
				// quit.
				PlayerPrefs.Save();
				
			}else
			{
				if (index < AlbumPictureList.Count)
				{
					if (albumPicData == null )
					{
						returnValue = 0;
					}else
					{
						// An album that already has a picture keeps it, and empty data is refused;
						// both return 0.
						if (AlbumPictureList[index] || albumPicData.Length <= 0)//是否已存在圖片
						{
							returnValue = 0;
						}else
						{
							Texture2D picone = new Texture2D(128, 128);
							picone.LoadImage(albumPicData);
							
							if (SaveAlbumPicture( index , picone ))
							{
								AlbumPictureList[index] = true;
								PlayerPrefs.SetInt("AlbumPicture_" + index.ToString() , 1);
								PlayerPrefs.Save();
								returnValue = 1;
							}else
							{
								Debug.Log( "SAVE Fail" );
								returnValue = 0;
							}
						}
					}
				}else
				{
					returnValue = 0;
					Debug.Log("AlbumPictureList & AlbumNameList 數量不符");
				}
			}
			
		}else
		{
			returnValue = -1;
		}
		
		return returnValue;
		
	}
	
	/// <summary>
	/// Same decisions and return codes as AddAlbum, but nothing is written to PlayerPrefs or disk.
	/// As a result, AlbumInitial and AlbumTexturesInitial never see albums added here.
	/// </summary>
	public static int AddAlbum2(string AlbumName , byte[] albumPicData)
	{
		int returnValue = 0;
		
		if (AlbumName != string.Empty)
		{
			int index = AlbumNameList.IndexOf( AlbumName );
			
			if (index == -1)//沒有的專輯
			{
				//新增專輯
				bool SaveOk = false;
				
				if (albumPicData != null && albumPicData.Length > 0)
				{
					try
					{
						Texture2D picone = new Texture2D(128, 128);
						picone.LoadImage(albumPicData);//jpg
						
						AlbumTextures.Add (picone);
						SaveOk = true;
						
					}catch (Exception)
					{
						SaveOk = false;
					}
				}

				AlbumNameList.Add(AlbumName);
	
				if (SaveOk)
				{
					AlbumPictureList.Add(true);
					returnValue = 3;
				}else
				{
					AlbumPictureList.Add(false);
					AlbumTextures.Add(null);
					returnValue = 2;
				}
				
			}
			else
			{
				if (index < AlbumPictureList.Count)
				{
					if (albumPicData == null )
					{
						returnValue = 0;
					}else
					{
						if (AlbumPictureList[index] || albumPicData.Length <= 0)//是否已存在圖片
						{
							returnValue = 0;
						}else
						{
							Texture2D picone = new Texture2D(128, 128);
							picone.LoadImage(albumPicData);
							
							// The slot is replaced only if AlbumTextures already reaches this
							// index, which may not hold after AlbumInitial alone.
							if (index < AlbumTextures.Count)
							{
								AlbumTextures[index] = picone;
								AlbumPictureList[index] = true;
								returnValue = 1;
							}else
							{
								Debug.Log( "SAVE Fail" );
								returnValue = 0;
							}
						}
					}
				}else
				{
					returnValue = 0;
					Debug.Log("AlbumPictureList & AlbumNameList 數量不符");
				}
			}
			
		}else
		{
			returnValue = -1;
		}
		
		return returnValue;
		
	}
	
	/// <summary>
	/// Same return codes as AddAlbum, but saves the given Texture2D without decoding. A null
	/// texture gives 2 for a new album and 0 for an existing one.
	/// </summary>
	public static int AddAlbum_Pic(string AlbumName , Texture2D albumPic)
	{
		int returnValue = 0;
		
		if (AlbumName != string.Empty)
		{
			int index = AlbumNameList.IndexOf( AlbumName );
			
			if (index < 0 )//沒有的專輯
			{
				//新增專輯
				bool SaveOk = false;
				
				if (albumPic != null )
				{
					SaveOk = SaveAlbumPicture( AlbumNameList.Count ,  albumPic );
				}
				//名稱
				PlayerPrefs.SetString("AlbumName_" + AlbumNameList.Count.ToString() , AlbumName );
				AlbumNameList.Add(AlbumName);
				
				//圖片
				if (SaveOk)
				{
					PlayerPrefs.SetInt("AlbumPicture_" + AlbumPictureList.Count.ToString() , 1);
					AlbumPictureList.Add(true);
					returnValue = 3;
				}else
				{
					PlayerPrefs.SetInt("AlbumPicture_" + AlbumPictureList.Count.ToString() , 0);
					AlbumPictureList.Add(false);
					AlbumTextures.Add(null);
					returnValue = 2;
				}
				
				PlayerPrefs.Save();
				
			}
			else
			{
				if (index < AlbumPictureList.Count)
				{
					if (albumPic == null )
					{
						returnValue = 0;
					}else
					{
						if (AlbumPictureList[index] )//是否已存在圖片
						{
							returnValue = 0;
						}else
						{
							if (SaveAlbumPicture( index , albumPic ))
							{
								AlbumPictureList[index] = true;
								PlayerPrefs.SetInt("AlbumPicture_" + index.ToString() , 1);
								PlayerPrefs.Save();
								returnValue = 1;
							}else
							{
								returnValue = 0;
								Debug.Log( "SAVE Fail" );
							}
						}
					}
				}else
				{
					returnValue = 0;
					Debug.Log("AlbumPictureList & AlbumNameList 數量不符");
				}
			}
			
		}else
		{
			returnValue = -1;
		}
		
		return returnValue;
		
	}
	
	//取得圖片(背景模式)
	public static Texture2D GetAlbumPicture(string AlbumName)
	{
		// Returns the in-memory texture only when the name is known, its flag is set and both
		// lists reach the index. It never reads disk.
		int index = 0;
		bool UseTexture = false;
		index =  AlbumNameList.IndexOf( AlbumName );
		
		if (index >= 0 && index < AlbumPictureList.Count && index < AlbumTextures.Count)
		{
			if (AlbumPictureList[index])
			{
				UseTexture = true;
			}
		}
		if (UseTexture)
			return AlbumTextures[index];
		else
			return null;
	}
	
	
	//取得圖片列表(IENumor)
	public static IEnumerator GetAlbumPictures( )
	{
		// Coroutine that reads each flagged picture from disk, not from AlbumTextures. It builds
		// one entry per AlbumPictureList entry and passes the list to OnGetAlbumListPictureEnd.
		List<Texture2D>Pictures = new List<Texture2D>();
		
		for(int i = 0 ; i < AlbumPictureList.Count ; i ++ )
		{
			if (!AlbumPictureList[i])
			{
				Pictures.Add(null);
			}else
			{
				string savepath = Application.persistentDataPath + "/AlbumPic" + i.ToString("00") + ".jpg"; 
				bool LoadingOK = false;
				
				//是否存在
				if (File.Exists(savepath))
				{
					FileInfo f = new FileInfo(savepath);
					if (f.Length > 0)
					{
						WWW Androidwww = new WWW("file://" + savepath);
						yield return Androidwww;
						try
						{
							if (!string.IsNullOrEmpty(Androidwww.error))
							{
								Debug.Log(Androidwww.error);
							}else
							{
								Texture2D Picture = Androidwww.texture;
								Pictures.Add (Picture);
								LoadingOK = true;
							}
						}catch(Exception e)
						{
							LoadingOK = false;
						}
						Androidwww.Dispose();
					}
				}
				// Adds null for a missing, empty or failed file, so the result keeps one entry per
				// album.
				if (!LoadingOK)
				{
					Pictures.Add (null);
				}
			}

		}
		
		GetAlbumListPictureEnd( Pictures ); 
	}
	
	
	private static void GetAlbumListPictureEnd( List<Texture2D> Pictures )
	{
		if (OnGetAlbumListPictureEnd != null ) OnGetAlbumListPictureEnd( Pictures ); 
	}
	
	#endregion
	
	
	/// <summary>
	/// Sets slot index of AlbumTextures, appending when the list is shorter, then overwrites
	/// AlbumPicNN.jpg with the JPEG encoding. Returns false if any step throws, even if the slot
	/// was already set.
	/// </summary>
	private static bool SaveAlbumPicture ( int index , Texture2D photoTex)
	{
		bool returnValue = false;
		string savepath = Application.persistentDataPath + "/AlbumPic" + index.ToString("00") + ".jpg"; 
		try
		{
			//新增背景影集圖示
			if (index < AlbumTextures.Count )
			{
				AlbumTextures[index] = photoTex;
			}else
			{
				AlbumTextures.Add( photoTex );
			}
			
			byte[] bytes = photoTex.EncodeToJPG( );
			
			//是否存在
			if (File.Exists(savepath))
			{
				File.Delete(savepath);
			}
			
			File.WriteAllBytes( savepath , bytes); 
			returnValue = true;
		}catch (Exception)
		{
			returnValue = false;
			Debug.Log( "儲存失敗" );
		}
		
		return returnValue;		
	}
	
	
	/// <summary>
	/// Deletes both the .jpg and the .png file for the index. The result reflects the last deletion
	/// tried and is false when neither file exists.
	/// </summary>
	private static bool DelAlbumPicture (int index )
	{
		bool returnValue = false;
		string savepath = Application.persistentDataPath + "/AlbumPic" + index.ToString("00") + ".jpg"; 
		
		//是否存在先刪除
		if (File.Exists(savepath))
		{
			try
			{
				File.Delete(savepath);
				returnValue = true;
			}catch (Exception)
			{
				returnValue = false;
				Debug.Log( "刪除失敗" );
			}
		}
		
		//WP8 儲存png格式
		string savepath2 = Application.persistentDataPath + "/AlbumPic" + index.ToString("00") + ".png"; 
		
		//是否存在先刪除
		if (File.Exists(savepath2))
		{
			try
			{
				File.Delete(savepath2);
				returnValue = true;
			}catch (Exception)
			{
				returnValue = false;
				Debug.Log( "刪除失敗" );
			}
		}
		return returnValue;
	}


	/// <summary>
	/// Deletes keys and files from index 0 up to the first index with no stored name, then empties
	/// the three lists. Albums stored past a gap keep their keys and files.
	/// </summary>
	public static void RestAlbumDate()
	{
		int i = 0;
		for(; ;)
		{
			if (PlayerPrefs.GetString("AlbumName_" + i.ToString() , string.Empty ) == string.Empty)
				break;
			PlayerPrefs.DeleteKey("AlbumName_" + i.ToString() );
			PlayerPrefs.DeleteKey("AlbumPicture_" + i.ToString() );
			DelAlbumPicture( i );
			i ++;
		}
		AlbumNameList.Clear();
		AlbumPictureList.Clear();
		AlbumTextures.Clear();
	}
}
