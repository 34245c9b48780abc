using System.Collections.Generic;

/// <summary>
/// Holds the player's settings and progress. packageList has no initializer, so it stays null until
/// it is assigned.
/// </summary>
public class SaveData {
	public bool isSoundOn = true;	//if the sound is on
	public bool isMusicOn = true;	//if the music is on
	public int curPackage = 1;			//the current package id
	public int curLevel = 1;			//the current loaded level
	public int hintCount = 3;			//the count of an hint item has left
	public bool isGuideOver = false;	//if user have finished the guide
	public bool isGameUpdateAwake = false;//flag if the game is updated
	public int returnCount = 0;         //return count
	public int levelInCount = 0;        //game level load count
    public int useRefreshCount = 0;     //restart times
    public List<PackageDataInfo> packageList;
}
