/*
 * Lists the repeat modes Default, None, One and All.
 */
using UnityEngine;

public enum MusicRepeatMode
{
	Default , None , One , All
}
