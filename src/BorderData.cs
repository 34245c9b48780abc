/*
 * Enumerates border kinds (none, white, black) and four movement directions.
 */
using UnityEngine;

internal enum BorderKind {
	notBorder,
	white,
	black
}


public enum Direction {
	left,
	right,
	up,
	down
}
