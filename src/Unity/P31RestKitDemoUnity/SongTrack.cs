using UnityEngine;

public class SongTrack : MonoBehaviour {
	
	public string Album;
    /// <summary>
    /// Track fields are plain public strings, left null until assigned.
    /// </summary>
    public string Songname;
    public string Artist;
    public string Url;
	public string SongType;//歌曲類型-1 MOD-2 mp3-3 other
	
	//歌曲秒數
	public float SongTime = 0;
	
	//影集圖編號
	public int AlbumTextureId = -2; // -2:尚未讀取歸屬影集  -1:無影集  0~:影集編號
	
	//副檔名
	public string FileExtension;
}
