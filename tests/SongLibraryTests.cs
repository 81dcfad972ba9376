/*
 * Tests SongLibrary's album store: adding albums from bytes or a texture, reading pictures back,
 * restoring names and picture flags kept in PlayerPrefs and in AlbumPicNN.jpg files in the
 * per-test folder, and clearing them. A GameObject named SongLibrary hosts the coroutines.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SongLibraryTests : ScriptTest {
	static readonly SongLibrary Host = new GameObject("SongLibrary").AddComponent<SongLibrary>();

	string SavedPicture(int index)
	{
		// Index 1 gives AlbumPic01.jpg.
		return Path.Combine(DataPath, "AlbumPic" + index.ToString("00") + ".jpg");
	}

	[Fact]
	public void AddAlbum_SavesNewAlbumsAndMissingPictures()
	{
		// The return codes, as these lines trace them: 3 for a new album with a picture, 2 for a
		// new album without one, 1 when a picture is added to a known album, 0 when nothing
		// changes, -1 for an empty name.
		Assert.Equal(3, SongLibrary.AddAlbum("Blue", Picture()));
		Assert.Equal(2, SongLibrary.AddAlbum("Red", null));
		Assert.False(File.Exists(SavedPicture(1)));
		// Red gets its picture now, so AlbumPic01.jpg appears and AlbumPicture_1 becomes 1.
		Assert.Equal(1, SongLibrary.AddAlbum("Red", Picture()));
		Assert.Equal(0, SongLibrary.AddAlbum("Blue", Picture()));
		Assert.Equal(-1, SongLibrary.AddAlbum("", Picture()));

		Assert.Equal(new[] { "Blue", "Red" }, SongLibrary.AlbumNameList);
		Assert.Equal("Red", PlayerPrefs.GetString("AlbumName_1", ""));
		Assert.Equal(1, PlayerPrefs.GetInt("AlbumPicture_1", 0));
		Assert.True(File.Exists(SavedPicture(0)));
		Assert.True(File.Exists(SavedPicture(1)));
	}

	[Fact]
	public void AddAlbum_Pic_SavesTheTexture()
	{
		Texture2D texture = new Texture2D(8, 8);
		Assert.Equal(3, SongLibrary.AddAlbum_Pic("Blue", texture));
		Assert.Equal(2, SongLibrary.AddAlbum_Pic("Red", null));
		Assert.Equal(1, SongLibrary.AddAlbum_Pic("Red", texture));
		// A second texture for Red, which already has one, changes nothing and returns 0.
		Assert.Equal(0, SongLibrary.AddAlbum_Pic("Red", texture));
		Assert.Equal(-1, SongLibrary.AddAlbum_Pic("", texture));

		// The stored texture is the object passed in, and the file holds its JPG encoding.
		Assert.Same(texture, SongLibrary.GetAlbumPicture("Red"));
		Assert.Equal(texture.EncodeToJPG(), File.ReadAllBytes(SavedPicture(1)));
		Assert.Equal(1, PlayerPrefs.GetInt("AlbumPicture_1", 0));
	}

	[Fact]
	public void AddAlbum2_KeepsAlbumsInMemoryOnly()
	{
		Assert.Equal(3, SongLibrary.AddAlbum2("Blue", Picture()));
		Assert.Equal(2, SongLibrary.AddAlbum2("Red", null));
		Assert.Equal(1, SongLibrary.AddAlbum2("Red", Picture()));
		Assert.Equal(-1, SongLibrary.AddAlbum2("", null));

		Assert.NotNull(SongLibrary.GetAlbumPicture("Red"));
		Assert.Equal("", PlayerPrefs.GetString("AlbumName_0", ""));
		// Unlike AddAlbum, nothing is written to PlayerPrefs or to the folder.
		Assert.Empty(Directory.GetFiles(DataPath));
	}

	[Fact]
	public void GetAlbumPicture_GivesTheAlbumsTextureOrNull()
	{
		SongLibrary.AddAlbum("Blue", Picture());
		SongLibrary.AddAlbum("Red", null);

		// The loaded picture encodes to the same bytes as the saved file.
		Assert.Equal(File.ReadAllBytes(SavedPicture(0)), SongLibrary.GetAlbumPicture("Blue").EncodeToJPG());
		Assert.Null(SongLibrary.GetAlbumPicture("Red"));
		Assert.Null(SongLibrary.GetAlbumPicture("Green"));
	}

	[Fact]
	public void AlbumInitial_BringsBackSavedNamesAndPictureFlags()
	{
		SongLibrary.AddAlbum("Blue", Picture());
		SongLibrary.AddAlbum("Red", null);
		// Emptying the lists leaves only PlayerPrefs and the files for AlbumInitial to read.
		SongLibrary.AlbumNameList.Clear();
		SongLibrary.AlbumPictureList.Clear();

		SongLibrary.AlbumInitial();

		Assert.Equal(new[] { "Blue", "Red" }, SongLibrary.AlbumNameList);
		Assert.Equal(new[] { true, false }, SongLibrary.AlbumPictureList);
	}

	[Fact]
	public void AlbumTexturesInitial_BringsBackNamesAndPictures()
	{
		SongLibrary.AddAlbum("Blue", Picture());
		SongLibrary.AddAlbum("Red", null);
		SongLibrary.AddAlbum("Green", Picture());
		// Green was saved with a picture, but its file is gone, so its flag comes back false and
		// its texture null.
		File.Delete(SavedPicture(2));
		SongLibrary.AlbumNameList.Clear();
		SongLibrary.AlbumPictureList.Clear();
		SongLibrary.AlbumTextures.Clear();
		List<float> progress = new List<float>();
		bool ended = false;
		SongLibrary.OnGetAlbumProgress = per => progress.Add(per);
		SongLibrary.OnGetAlbumListEnd = () => ended = true;

		Host.StartCoroutine(SongLibrary.AlbumTexturesInitial());

		Assert.Equal(new[] { "Blue", "Red", "Green" }, SongLibrary.AlbumNameList);
		Assert.Equal(new[] { true, false, false }, SongLibrary.AlbumPictureList);
		Assert.NotNull(SongLibrary.AlbumTextures[0]);
		Assert.Null(SongLibrary.AlbumTextures[1]);
		Assert.Null(SongLibrary.AlbumTextures[2]);
		// One progress report per album, carrying its index.
		Assert.Equal(new float[] { 0, 1, 2 }, progress);
		Assert.True(ended);
	}

	[Fact]
	public void GetAlbumPictures_LoadsEachSavedPicture()
	{
		SongLibrary.AddAlbum("Blue", Picture());
		SongLibrary.AddAlbum("Red", null);
		List<Texture2D> pictures = null;
		SongLibrary.OnGetAlbumListPictureEnd = list => pictures = list;

		Host.StartCoroutine(SongLibrary.GetAlbumPictures());

		Assert.Equal(2, pictures.Count);
		Assert.NotNull(pictures[0]);
		// One entry per album, null where no picture was saved.
		Assert.Null(pictures[1]);
	}

	[Fact]
	public void RestAlbumDate_RemovesKeysPicturesAndLists()
	{
		SongLibrary.AddAlbum("Blue", Picture());
		SongLibrary.AddAlbum("Red", null);

		SongLibrary.RestAlbumDate();

		Assert.Equal("", PlayerPrefs.GetString("AlbumName_0", ""));
		// The default -1 comes back, so the key is gone, not just set to 0.
		Assert.Equal(-1, PlayerPrefs.GetInt("AlbumPicture_1", -1));
		Assert.False(File.Exists(SavedPicture(0)));
		Assert.Empty(SongLibrary.AlbumNameList);
		Assert.Empty(SongLibrary.AlbumPictureList);
		Assert.Empty(SongLibrary.AlbumTextures);
	}
}
