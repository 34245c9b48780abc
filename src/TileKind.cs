/*
 * Names the three tile kinds: empty, wall and prisoner.
 */
using UnityEngine;

internal enum TileKind {
	empty,
	wall,
	prisoner
}
