/*
 * Drives IOSAudioPlayerManager with .wav files generated in the per-test folder: loading, playing,
 * pausing, seeking, volume, rate, level, fades, the finish and decode-error callbacks, and
 * closing. Players are picked by an optional id, the default one taking none, and several can play
 * at once. Timing checks sleep on the real clock, so their ranges are wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Player = IOSAudioPlayerManager;

public class IOSAudioPlayerManagerTests : ScriptTest {
	/// <summary>
	/// A GameObject with this name hosts the fade coroutines started below.
	/// </summary>
	static readonly IOSAudioPlayerManager Manager = new GameObject("IOSAudioPlayerManager").AddComponent<IOSAudioPlayerManager>();

	//16位元單聲道8000Hz的.wav
	string Wave(float seconds)
	{
		string path = Path.Combine(DataPath, seconds + ".wav");
		// For 3 s: 24000 frames and 48000 data bytes, so the RIFF size is 48036 and the byte rate
		// 8000 × 2 = 16000.
		int frames = (int)(8000 * seconds);
		using BinaryWriter wav = new BinaryWriter(File.Create(path));
		wav.Write("RIFF"u8);
		wav.Write(36 + frames * 2);
		wav.Write("WAVEfmt "u8);
		wav.Write(16);
		wav.Write((short)1);
		wav.Write((short)1);
		wav.Write(8000);
		wav.Write(16000);
		wav.Write((short)2);
		wav.Write((short)16);
		wav.Write("data"u8);
		wav.Write(frames * 2);
		for (int i = 0; i < frames; i++)
			wav.Write((short)(Math.Sin(i * 0.3) * 16000));
		return path;
	}

	[Fact]
	public void Players_PlayPauseResumeAndStopSideBySide()
	{
		Player._InputSongPath(Wave(3));
		Player._InputSongPath(Wave(3), 1);
		Assert.True(Player._prepareToPlay());
		Assert.True(Player._prepareToPlay(1));
		Assert.False(Player._playing());

		Player._Play();
		Assert.True(Player._playing());
		Assert.False(Player._playing(1));
		Player._Play(1);
		Player._Pause();
		Assert.False(Player._playing());
		Assert.True(Player._playing(1));
		// A second _Pause resumes the player rather than keeping it paused.
		Player._Pause();
		Assert.True(Player._playing());

		Player._Stop();
		Player._Stop(1);
		Assert.False(Player._playing());
		Assert.False(Player._playing(1));
		Assert.Equal(0, Player._currentTime());
	}

	[Fact]
	public void Time_RunsWhilePlayingAndMoves()
	{
		Player._InputSongPath(Wave(3));
		Assert.Equal(3f, Player._duration(), 3);

		Player._Play();
		Thread.Sleep(200);
		Assert.InRange(Player._currentTime(), 0.2f, 1.5f);
		Player._SetCurrentTime(2f);
		Assert.InRange(Player._currentTime(), 2f, 2.9f);
		Player._Pause();
		float paused = Player._currentTime();
		Thread.Sleep(50);
		Assert.Equal(paused, Player._currentTime());
		Player._Pause();
		// _Play after the resume is expected to start again from near zero, not from the paused
		// time.
		Player._Play();
		Assert.InRange(Player._currentTime(), 0f, 0.5f);
		Player._Stop();
	}

	[Fact]
	public void VolumeRateAndPower_FollowTheSettings()
	{
		Player._InputSongPath(Wave(3), 2);
		Assert.Equal(1f, Player._GetVolume(2));
		// -160 is the level read while nothing plays.
		Assert.Equal(-160f, Player._avePower(2));

		Player._Play(2);
		float loud = Player._avePower(2);
		Assert.InRange(loud, -20f, 0f);
		Player._SetVolume(0.1f, 2);
		Assert.Equal(0.1f, Player._GetVolume(2));
		// Volume 0.1 is 20·log10(0.1) = -20 dB, so the level should drop by about 20.
		Assert.InRange(Player._avePower(2), loud - 21, loud - 19);

		Player._SetRate(2f, 2);
		float start = Player._currentTime(2);
		Thread.Sleep(200);
		// At rate 2, 200 ms of sleep should move the song about 0.4 s.
		Assert.InRange(Player._currentTime(2) - start, 0.4f, 1.5f);
		Player._Stop(2);
		Assert.Equal(-160f, Player._avePower(2));
	}

	[Fact]
	public void Fades_ReachTheTargetAndFadeOutStops()
	{
		Player._InputSongPath(Wave(3));
		Player._InputSongPath(Wave(3), 3);
		Player._Play();
		Player._Play(3);

		Manager.StartCoroutine(Player.VolumeTo(0.5f, 0.4f));
		// The first argument is the volume reached; the optional last one picks the player.
		Manager.StartCoroutine(Player.VolumeTo(0.2f, 0.2f, 3));
		Assert.Equal(0.5f, Player._GetVolume(), 3);
		Assert.Equal(0.2f, Player._GetVolume(3), 3);

		Manager.StartCoroutine(Player.VolumeFadeOut(0f, 0.4f));
		Manager.StartCoroutine(Player.VolumeFadeOut(0f, 0.2f, 3));
		Assert.Equal(0f, Player._GetVolume());
		Assert.False(Player._playing());
		Assert.False(Player._playing(3));
	}

	[Fact]
	public void FinishPlaying_ReachesOnFinishPlayingOnce()
	{
		List<string> finished = new List<string>();
		Player.OnFinishPlaying = id => finished.Add(id);
		Player._InputSongPath(Wave(0.2f), 4);

		Player._Play(4);
		Thread.Sleep(300);

		Assert.False(Player._playing(4));
		// _playing is asked twice, yet OnFinishPlaying must have been called only once, with the
		// id as a string.
		Assert.False(Player._playing(4));
		Assert.Equal(new[] { "4" }, finished);
	}

	[Fact]
	public void DecodeError_ReachesOnDecodeError()
	{
		string notWave = Path.Combine(DataPath, "song.mp3");
		File.WriteAllText(notWave, "not a wave");
		List<string> errors = new List<string>();
		Player.OnDecodeError = id => errors.Add(id);

		Player._InputSongPath(notWave, 5);
		Player._InputSongPath(Path.Combine(DataPath, "missing.wav"));

		// The default player is reported as "-1".
		Assert.Equal(new[] { "5", "-1" }, errors);
		Assert.False(Player._prepareToPlay(5));
	}

	[Fact]
	public void Close_UnloadsTheBuiltInOrEveryPlayingPlayer()
	{
		Player._InputSongPath(Wave(3));
		Player._InputSongPath(Wave(3), 6);
		Player._InputSongPath(Wave(3), 7);
		Player._Play(6);

		Player._CloseAllAudioPlayer();
		// Only player 6, which is playing, is unloaded; 7 was loaded but never played, and the
		// default player is left for _CloseBasicPlayer.
		Assert.False(Player._prepareToPlay(6));
		Assert.True(Player._prepareToPlay(7));
		Assert.True(Player._prepareToPlay());

		Player._CloseBasicPlayer();
		Assert.False(Player._prepareToPlay());
		Assert.Equal(0f, Player._duration());
	}
}
