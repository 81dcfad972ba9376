/* Stand-in for the app's native iOS player (AVAudioPlayer), one player per ID, -1 for the built-in one.
   It reads PCM .wav files (8 or 16 bit); time runs with the clock while playing. A player that reaches its end
   stops and sends FinishPlaying, noticed at the next call into the stand-in. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

void UnitySendMessage(const char *gameObject, const char *methodName, const char *message);

typedef struct {
	int id, loaded, playing;
	float *samples;
	long frames, sampleRate;
	double position, since; /* seconds played when last started, and the clock then */
	float volume, rate;
} Player;

static Player *players;
static int playerCount;

static double Now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

static double Duration(Player *p)
{
	return p->loaded ? (double)p->frames / p->sampleRate : 0;
}

static double Current(Player *p)
{
	return p->playing ? p->position + (Now() - p->since) * p->rate : p->position;
}

static void Send(const char *methodName, int id)
{
	char text[16];
	snprintf(text, sizeof text, "%d", id);
	UnitySendMessage("IOSAudioPlayerManager", methodName, text);
}

/* players that reached their end stop and say so, once */
static void Poll(void)
{
	for (int i = 0; i < playerCount; i++) {
		if (players[i].playing && Current(&players[i]) >= Duration(&players[i])) {
			players[i].playing = 0;
			players[i].position = 0;
			Send("FinishPlaying", players[i].id);
		}
	}
}

static Player *Find(int id)
{
	Poll();
	for (int i = 0; i < playerCount; i++)
		if (players[i].id == id)
			return &players[i];
	players = realloc(players, (playerCount + 1) * sizeof *players);
	memset(&players[playerCount], 0, sizeof *players);
	players[playerCount].id = id;
	return &players[playerCount++];
}

static void Unload(Player *p)
{
	free(p->samples);
	int id = p->id;
	memset(p, 0, sizeof *p);
	p->id = id;
}

static unsigned Read16(const unsigned char *b) { return b[0] | b[1] << 8; }
static unsigned long Read32(const unsigned char *b) { return Read16(b) | (unsigned long)Read16(b + 2) << 16; }

/* reads a PCM .wav into mono samples */
static int Load(Player *p, const char *path)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return 0;
	fseek(f, 0, SEEK_END);
	long size = ftell(f);
	unsigned char *wav = malloc(size > 0 ? size : 1);
	rewind(f);
	size = fread(wav, 1, size, f);
	fclose(f);
	unsigned format = 0, channels = 0, bits = 0;
	unsigned long rate = 0, dataSize = 0, length = 0;
	unsigned char *data = NULL;
	if (size >= 12 && !memcmp(wav, "RIFF", 4) && !memcmp(wav + 8, "WAVE", 4)) {
		for (long at = 12; at + 8 <= size; at += 8 + length + (length & 1)) {
			length = Read32(wav + at + 4);
			if (!memcmp(wav + at, "fmt ", 4) && length >= 16 && at + 24 <= size) {
				format = Read16(wav + at + 8);
				channels = Read16(wav + at + 10);
				rate = Read32(wav + at + 12);
				bits = Read16(wav + at + 22);
			} else if (!memcmp(wav + at, "data", 4)) {
				data = wav + at + 8;
				dataSize = length < (unsigned long)(size - at - 8) ? length : (unsigned long)(size - at - 8);
			}
		}
	}
	int ok = format == 1 && channels > 0 && rate > 0 && (bits == 8 || bits == 16) && data;
	if (ok) {
		unsigned frameSize = channels * bits / 8;
		p->frames = dataSize / frameSize;
		p->samples = malloc((p->frames ? p->frames : 1) * sizeof(float));
		for (long i = 0; i < p->frames; i++) {
			float sum = 0;
			for (unsigned c = 0; c < channels; c++) {
				unsigned char *s = data + i * frameSize + c * bits / 8;
				sum += bits == 8 ? (s[0] - 128) / 128.0f : (short)Read16(s) / 32768.0f;
			}
			p->samples[i] = sum / channels;
		}
		p->sampleRate = rate;
		p->loaded = 1;
		p->volume = 1;
		p->rate = 1;
	}
	free(wav);
	return ok;
}

void AudioPlayer_InputSongPath(const char *path, int id)
{
	Player *p = Find(id);
	Unload(p);
	if (!Load(p, path))
		Send("DecodeError", id);
}

/* plays, from the start when already playing */
void AudioPlayer_Play(int id)
{
	Player *p = Find(id);
	if (!p->loaded)
		return;
	if (p->playing)
		p->position = 0;
	p->playing = 1;
	p->since = Now();
}

void AudioPlayer_Stop(int id)
{
	Player *p = Find(id);
	p->playing = 0;
	p->position = 0;
}

/* pauses when playing, else plays on */
void AudioPlayer_Pause(int id)
{
	Player *p = Find(id);
	if (p->playing) {
		p->position = Current(p);
		p->playing = 0;
	} else if (p->loaded) {
		p->playing = 1;
		p->since = Now();
	}
}

void AudioPlayer_Close(int id)
{
	Unload(Find(id));
}

void AudioPlayer_CloseAll(void)
{
	Poll();
	for (int i = 0; i < playerCount; i++)
		if (players[i].playing)
			Unload(&players[i]);
}

int AudioPlayer_Playing(int id) { return Find(id)->playing; }
int AudioPlayer_PrepareToPlay(int id) { return Find(id)->loaded; }
float AudioPlayer_Duration(int id) { return Duration(Find(id)); }
float AudioPlayer_CurrentTime(int id) { return Current(Find(id)); }
float AudioPlayer_GetVolume(int id) { return Find(id)->volume; }

void AudioPlayer_SetCurrentTime(float time, int id)
{
	Player *p = Find(id);
	if (p->loaded) {
		p->position = time;
		p->since = Now();
	}
}

/* the level in dB of the samples at the current time (a 50 ms window), times the volume */
float AudioPlayer_AvePower(int id)
{
	Player *p = Find(id);
	if (!p->playing)
		return -160;
	long start = (long)(Current(p) * p->sampleRate), count = p->sampleRate / 20 + 1;
	double sum = 0;
	for (long i = start; i < start + count && i < p->frames; i++)
		sum += p->samples[i] * p->samples[i];
	double level = sqrt(sum / count) * p->volume;
	return level > 1e-8 ? (float)(20 * log10(level)) : -160;
}

void AudioPlayer_SetVolume(float volume, int id)
{
	Player *p = Find(id);
	if (p->loaded)
		p->volume = volume < 0 ? 0 : volume > 1 ? 1 : volume;
}

void AudioPlayer_SetRate(float rate, int id)
{
	Player *p = Find(id);
	if (!p->loaded)
		return;
	p->position = Current(p);
	p->since = Now();
	p->rate = rate < 0.5f ? 0.5f : rate > 2 ? 2 : rate;
}
