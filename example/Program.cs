// Does the Unity player's part for the scripts: sets the phone's activity over the library file given as the first
// argument, adds the managers to GameObjects named after them, and runs SongLibrary and AndroidToolManager's jobs.
using System;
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
