using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One level pack: its number, the stars needed to unlock it, and its level ids.
/// </summary>
public class PackageData{
	public int index;
	public int levelCount;
	public int unLockStar;
	public List<int> levels;

	public PackageData () {
	
	}
	
}
