// Stand-in for the app's Android activity (its Java plug-in over Android's music library), called by AndroidJavaObject.
// The library is a text file, one song a line, tab-separated: album, title, artist, file path, type, seconds,
// album picture file (relative to the list; may be empty). Albums are the distinct album names in order of first
// appearance; an album's id is its index there. The file is read again at each call, as the phone's library is.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using com.unity3d.player;

public class MusicLibraryActivity {
	readonly string listPath;

	public MusicLibraryActivity(string listPath)
	{
		this.listPath = Path.GetFullPath(listPath);
	}

	string[][] Songs
	{
		get { return File.ReadLines(listPath).Where(line => line.Length > 0).Select(line => line.Split('\t')).ToArray(); }
	}

	static string[] Albums(string[][] songs)
	{
		return songs.Select(song => song[0]).Where(album => album.Length > 0).Distinct().ToArray();
	}

	void Send(string methodName, string message)
	{
		UnityPlayer.UnitySendMessage("AndroidToolManager", methodName, message);
	}

	public void HelloWorld(string a, string b)
	{
		Send("Message", a + " " + b);
	}

	//返回鍵被按下
	public void onBackPressed()
	{
		Send("BackKeyDownEvent", "");
	}

	public int getSongCount()
	{
		return Songs.Length;
	}

	public int getAlbumCount()
	{
		return Albums(Songs).Length;
	}

	public int getSongCount_Album(int album)
	{
		return AlbumSongs(album).Length;
	}

	//專輯的歌曲,沒有該專輯時送出ExceptionMessage
	string[][] AlbumSongs(int album)
	{
		string[][] songs = Songs;
		string[] albums = Albums(songs);
		if (album >= 0 && album < albums.Length)
			return songs.Where(song => song[0] == albums[album]).ToArray();
		Send("ExceptionMessage", "No album " + album);
		return new string[0][];
	}

	T[] Range<S, T>(S[] items, int start, int end, Func<S, T> field)
	{
		if (start >= 0 && start <= end && end <= items.Length)
			return items[start..end].Select(field).ToArray();
		Send("ExceptionMessage", "No items " + start + " to " + end + " of " + items.Length);
		return new T[0];
	}

	static float Seconds(string[] song)
	{
		return float.Parse(song[5], CultureInfo.InvariantCulture);
	}

	public string[] getAlbumNameList_C(int start, int end) { return Range(Albums(Songs), start, end, album => album); }
	public string[] getAlbumList_Album_C(int album, int start, int end) { return Range(AlbumSongs(album), start, end, song => song[0]); }
	public string[] getTitleList_Album_C(int album, int start, int end) { return Range(AlbumSongs(album), start, end, song => song[1]); }
	public string[] getArtistList_Album_C(int album, int start, int end) { return Range(AlbumSongs(album), start, end, song => song[2]); }
	public string[] getUrlList_Album_C(int album, int start, int end) { return Range(AlbumSongs(album), start, end, song => song[3]); }
	public string[] getTypeList_Album_C(int album, int start, int end) { return Range(AlbumSongs(album), start, end, song => song[4]); }
	public float[] getTimeList_Album_C(int album, int start, int end) { return Range(AlbumSongs(album), start, end, Seconds); }

	public string[] getAlbumList() { return Songs.Select(song => song[0]).ToArray(); }
	public string[] getTitleList() { return Songs.Select(song => song[1]).ToArray(); }
	public string[] getArtistList() { return Songs.Select(song => song[2]).ToArray(); }
	public string[] getUrlList() { return Songs.Select(song => song[3]).ToArray(); }
	public string[] getTypeList() { return Songs.Select(song => song[4]).ToArray(); }
	public float[] getTimeList() { return Songs.Select(Seconds).ToArray(); }

	//歌曲的專輯圖片,沒有時為空陣列
	byte[] Photo(string[] song)
	{
		if (song.Length > 6 && song[6].Length > 0)
			return File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(listPath), song[6]));
		return new byte[0];
	}

	public byte[] getPhoto(int song)
	{
		return Range(Songs, song, song + 1, Photo).FirstOrDefault() ?? new byte[0];
	}

	public byte[] getPhoto_Album(int album)
	{
		return getPhoto_Album_limit(album, int.MaxValue);
	}

	public byte[] getPhoto_Album_limit(int album, int limit)
	{
		return AlbumSongs(album).Take(limit).Select(Photo).FirstOrDefault(photo => photo.Length > 0) ?? new byte[0];
	}
}
