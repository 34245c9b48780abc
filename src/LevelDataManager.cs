/*
 * Plain saved-progress records for levels and packages; package records start locked.
 */
using System.Collections.Generic;

public class LevelDataInfo{
	public int best;
	public int starCount;
}

public class PackageDataInfo{
	public int starCount;
	public int clearCount;
	public List<LevelDataInfo> levelList;
	public bool isLocked=true;
}
