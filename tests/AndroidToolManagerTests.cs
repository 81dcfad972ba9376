/*
 * Runs AndroidToolManager against a MusicLibraryActivity that reads a tab-separated text library,
 * and checks counts, message routing, album lists, song lists and the paging of long lists. One
 * manager and one activity serve all tests. Each test's constructor rewrites the library and
 * clears the manager's SongTracks, and ScriptTest empties SongLibrary's lists. Coroutines are
 * started and their results are read right after StartCoroutine returns, so the tests count on
 * each coroutine having run to its end inside that call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.unity3d.player;
using UnityEngine;
using Xunit;

public class AndroidToolManagerTests : ScriptTest {
	static readonly string Folder = Directory.CreateTempSubdirectory("library-").FullName;
	static readonly string List = Path.Combine(Folder, "library.txt");
	static readonly MusicLibraryActivity Activity = new MusicLibraryActivity(List);
	/// <summary>
	/// Static fields initialize in text order, so Activity exists before Start assigns it to
	/// currentActivity; with Tool above Activity, the scripts would start with a null activity.
	/// </summary>
	static readonly AndroidToolManager Tool = Start();

	//如同Android:先有currentActivity,再啟動腳本
	static AndroidToolManager Start()
	{
		UnityPlayer.currentActivity = Activity;
		return new GameObject("AndroidToolManager").AddComponent<AndroidToolManager>();
	}

	public AndroidToolManagerTests()
	{
		Tool.SongTracks.Clear();
		File.WriteAllBytes(Path.Combine(Folder, "blue.jpg"), Picture());
		// Six songs: Blue holds Sea (with blue.jpg) and Sky (.WAV); Red holds Short (10 s), Rain
		// (.ogg, type 3) and Fire (no picture field at all); Loose has an empty album, which the
		// activity leaves out of the album list.
		Write("Blue\tSea\tAnn\t/music/sea.mp3\t2\t200\tblue.jpg",
			"Blue\tSky\tAnn\t/music/sky.WAV\t2\t180\t",
			"Red\tShort\tBob\t/music/short.mp3\t2\t10\t",
			"Red\tRain\tBob\t/music/rain.ogg\t3\t240\t",
			"\tLoose\tCid\t/music/loose.mp3\t2\t150\t",
			"Red\tFire\tBob\t/music/fire.mp3\t2\t120");
	}

	static void Write(params string[] songs)
	{
		File.WriteAllLines(List, songs);
	}

	[Fact]
	public void Messages_ReachTheirEvents()
	{
		List<string> messages = new List<string>();
		List<string> exceptions = new List<string>();
		int backKeys = 0;
		AndroidToolManager.OnMessageEvent = text => messages.Add(text);
		AndroidToolManager.OnExceptionMessage = text => exceptions.Add(text);
		AndroidToolManager.OnBackKeyDownEvent = () => backKeys++;

		Tool.HelloWorld();
		Activity.onBackPressed();
		// There is no album 7, so the activity sends ExceptionMessage to the AndroidToolManager
		// GameObject and returns zero songs.
		Assert.Equal(0, Tool.getSongCount_Album(7));

		Assert.Equal(new[] { "Hello World" }, messages);
		Assert.Equal(1, backKeys);
		Assert.Single(exceptions);
	}

	[Fact]
	public void Counts_ComeFromTheLibrary()
	{
		Assert.Equal(6, Tool.getSongCount());
		// Loose's empty album name is not counted, so six songs give two albums.
		Assert.Equal(2, Tool.getAlbumCount());
		Assert.Equal(2, Tool.getSongCount_Album(0));
		Assert.Equal(3, Tool.getSongCount_Album(1));
	}

	[Fact]
	public void GetAlbumList_RebuildsTheAlbumLists()
	{
		bool ended = false;
		AndroidToolManager.OnGetAlbumListEnd = () => ended = true;

		Tool.StartCoroutine(Tool.GetAlbumList());

		Assert.Equal(new[] { "Blue", "Red" }, SongLibrary.AlbumLib);
		Assert.Equal(new[] { 2, 3 }, SongLibrary.AlbumLibSongCount);
		Assert.Equal(new Texture2D[] { null, null }, SongLibrary.AlbumLibTexture);
		Assert.Equal(new[] { false, false }, SongLibrary.GetAlbumLibTexture);
		Assert.True(ended);

		// Green is new and Wave joins Blue, so the second run must rebuild the lists rather than
		// append to them: Blue 3, Red 3, Green 1.
		File.AppendAllLines(List, new[] { "Green\tLeaf\tDan\t/music/leaf.mp3\t2\t90", "Blue\tWave\tAnn\t/music/wave.mp3\t2\t60" });
		Tool.StartCoroutine(Tool.GetAlbumList());

		Assert.Equal(new[] { "Blue", "Red", "Green" }, SongLibrary.AlbumLib);
		Assert.Equal(new[] { 3, 3, 1 }, SongLibrary.AlbumLibSongCount);
		Assert.Equal(3, SongLibrary.AlbumLibTexture.Count);
		Assert.Equal(3, SongLibrary.GetAlbumLibTexture.Count);
	}

	[Fact]
	public void GetAlbumList_O_SavesNewAlbumsWithPictures()
	{
		Tool.StartCoroutine(Tool.GetAlbumList_O());
		// Running twice must not duplicate the saved names; only Blue has a picture, saved as
		// AlbumPic00.jpg.
		Tool.StartCoroutine(Tool.GetAlbumList_O());

		Assert.Equal(new[] { "Blue", "Red" }, SongLibrary.AlbumLib);
		Assert.Equal(new[] { 2, 3 }, SongLibrary.AlbumLibSongCount);
		Assert.Equal(new[] { "Blue", "Red" }, SongLibrary.AlbumNameList);
		Assert.Equal(new[] { true, false }, SongLibrary.AlbumPictureList);
		Assert.True(File.Exists(Path.Combine(DataPath, "AlbumPic00.jpg")));
	}

	[Fact]
	public void GetAlbumSongList_ListsTheAlbumsPlayableSongs()
	{
		Tool.StartCoroutine(Tool.GetAlbumList());
		bool ended = false;
		AndroidToolManager.OnGetSongListEnd = () => ended = true;

		Tool.StartCoroutine(Tool.GetAlbumSongList(30, 1));

		// Of Red's three songs the test expects only Fire, not Short (10 s) or Rain (.ogg, type
		// 3).
		Assert.Equal(new[] { "Fire" }, Tool.SongTracks.Select(track => track.Songname));
		Assert.Equal(1, Tool.SongTracks[0].AlbumTextureId);
		Assert.Null(SongLibrary.AlbumLibTexture[1]);
		Assert.True(ended);

		Tool.StartCoroutine(Tool.GetAlbumSongList(30, 0));

		Assert.Equal(new[] { "Sea", "Sky" }, Tool.SongTracks.Select(track => track.Songname));
		Assert.Equal(new[] { "mp3", "wav" }, Tool.SongTracks.Select(track => track.FileExtension));
		Assert.NotNull(SongLibrary.AlbumLibTexture[0]);

		ended = false;
		// There is no album 5: the list from the previous call stays and OnGetSongListEnd still
		// fires.
		Tool.StartCoroutine(Tool.GetAlbumSongList(30, 5));

		Assert.Equal(2, Tool.SongTracks.Count);
		Assert.True(ended);
	}

	[Fact]
	public void GetAlbumTexture_LoadsTheAlbumsPicture()
	{
		Tool.StartCoroutine(Tool.GetAlbumList());

		Tool.StartCoroutine(Tool.GetAlbumTexture(0));
		Tool.StartCoroutine(Tool.GetAlbumTexture(1));

		Assert.NotNull(SongLibrary.AlbumLibTexture[0]);
		Assert.Null(SongLibrary.AlbumLibTexture[1]);
	}

	[Fact]
	public void GetSongList_ListsPlayableSongsAndSavesTheirAlbums()
	{
		List<float> progress = new List<float>();
		bool ended = false;
		AndroidToolManager.OnGetSongProgress = per => progress.Add(per);
		AndroidToolManager.OnGetSongListEnd = () => ended = true;

		Tool.StartCoroutine(Tool.GetSongList(30));

		Assert.Equal(new[] { "Sea", "Sky", "Loose", "Fire" }, Tool.SongTracks.Select(track => track.Songname));
		// Texture ids follow the album index, Blue 0 and Red 1; Loose, which has no album, gets
		// -2.
		Assert.Equal(new[] { 0, 0, -2, 1 }, Tool.SongTracks.Select(track => track.AlbumTextureId));
		Assert.Equal(new[] { "Blue", "Red" }, SongLibrary.AlbumNameList);
		Assert.Equal(new[] { true, false }, SongLibrary.AlbumPictureList);
		Assert.Single(progress);
		Assert.True(ended);
	}

	[Fact]
	public void AlbumsAndSongsOver200_AreReadInPages()
	{
		// 205 songs in one album plus 200 one-song albums, so both album 0's song list and the
		// album list (201 names) run past 200; the last entries, A199 and Song204, show that the
		// final page is read.
		Write(Enumerable.Range(0, 205).Select(i => "Big\tSong" + i + "\tAnn\t/music/" + i + ".mp3\t2\t100")
			.Concat(Enumerable.Range(0, 200).Select(i => "A" + i + "\tSolo\tBob\t/music/a" + i + ".mp3\t2\t100")).ToArray());
		List<float> progress = new List<float>();
		AndroidToolManager.OnGetAlbumProgress = per => progress.Add(per);

		Tool.StartCoroutine(Tool.GetAlbumList());
		Tool.StartCoroutine(Tool.GetAlbumSongList(0, 0));

		Assert.Equal(201, SongLibrary.AlbumLib.Count);
		Assert.Equal("A199", SongLibrary.AlbumLib[200]);
		Assert.Equal(205, SongLibrary.AlbumLibSongCount[0]);
		Assert.Equal(40, progress.Count);
		Assert.Equal(205, Tool.SongTracks.Count);
		Assert.Equal("Song204", Tool.SongTracks[204].Songname);
	}
}
