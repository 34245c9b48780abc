using UnityEngine;

internal enum TileKind {
	empty,
	block,
	prisoner
}
