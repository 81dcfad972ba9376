// Does the Unity player's part for the scripts: sets the phone's activity over the library file given as the first
// argument, adds the managers to GameObjects named after them, runs SongLibrary and AndroidToolManager's jobs, and plays
// the .wav given as the second argument on the iOS player.
using System;
using System.Threading;
using com.unity3d.player;
using UnityEngine;

UnityPlayer.currentActivity = new MusicLibraryActivity(args[0]);
AndroidToolManager tool = new GameObject("AndroidToolManager").AddComponent<AndroidToolManager>();
new GameObject("IOSAudioPlayerManager").AddComponent<IOSAudioPlayerManager>();
new GameObject("IOSStoreManager").AddComponent<IOSStoreManager>();

SongLibrary.AlbumInitial();
tool.StartCoroutine(tool.GetAlbumList());
for (int i = 0; i < SongLibrary.AlbumLib.Count; i++)
	Console.WriteLine("Album " + i + ": " + SongLibrary.AlbumLib[i] + ", " + SongLibrary.AlbumLibSongCount[i] + " songs");

tool.StartCoroutine(tool.GetSongList(30));
foreach (SongTrack track in tool.SongTracks)
	Console.WriteLine(track.Songname + " - " + track.Artist + " (" + track.Album + ", " + track.SongTime + " s, " + track.Url + "), album picture " + track.AlbumTextureId);

//第二個參數的.wav以內建播放器播放
if (args.Length > 1)
{
	IOSAudioPlayerManager.OnFinishPlaying = id => Console.WriteLine("FinishPlaying, player " + id);
	IOSAudioPlayerManager._InputSongPath(args[1]);
	IOSAudioPlayerManager._Play();
	Console.WriteLine("Duration " + IOSAudioPlayerManager._duration() + " s");
	Thread.Sleep(300);
	Console.WriteLine("Current time " + IOSAudioPlayerManager._currentTime() + " s");
	while (IOSAudioPlayerManager._playing())
		Thread.Sleep(100);
}
