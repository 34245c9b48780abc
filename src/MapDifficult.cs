using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif
public enum MapDifficult {
	MapDifficultEasy,
	MapDifficultNormal,
	MapDifficultHard
}
