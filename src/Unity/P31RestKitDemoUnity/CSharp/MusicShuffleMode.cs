/*
 * Lists the shuffle modes Default, Off, Songs and Albums.
 */
using UnityEngine;

public enum MusicShuffleMode
{
	Default , Off , Songs , Albums
}
