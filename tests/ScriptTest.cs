/*
 * Base for the script tests: each instance gets its own temporary folder, published through
 * UNITY_PERSISTENT_DATA_PATH, starts with SongLibrary's static lists emptied, and deletes that
 * folder when xUnit disposes it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

//腳本保有靜態狀態:測試依序執行,每個測試從新的persistentDataPath開始
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class ScriptTest : IDisposable {
	protected readonly string DataPath = Directory.CreateTempSubdirectory("persistent-").FullName;

	protected ScriptTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		SongLibrary.AlbumLib.Clear();
		SongLibrary.GetAlbumLibTexture.Clear();
		SongLibrary.AlbumLibTexture.Clear();
		SongLibrary.AlbumLibSongCount.Clear();
		SongLibrary.AlbumNameList.Clear();
		SongLibrary.AlbumPictureList.Clear();
		SongLibrary.AlbumTextures.Clear();
	}

	public void Dispose()
	{
		Directory.Delete(DataPath, true);
	}

	//一張真的JPG圖
	protected static byte[] Picture()
	{
		return new Texture2D(4, 4).EncodeToJPG();
	}
}
