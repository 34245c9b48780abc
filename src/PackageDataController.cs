/*
 * Loads numbered, AES-encrypted JSON package files into the packages list in file order, and turns
 * package-relative level numbers into a global level and a difficulty. Files 1 and 2 come from
 * StreamingAssets, later ones from persistent data, and a read failure ends loading. Each load
 * rebuilds the list and then calls resetSaveData on the save manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using LitJson;

public class PackageDataController : MonoBehaviour {

	public int packageCount;
	public string key;
	public List<PackageData> packages;

	public SaveDataManager saveDataManager;

	// Use this for initialization
	void Awake()
	{
		// Loads only the first two packages at startup; the parameterless overload loads every
		// available file.
		refreshPackageData(2);
	}
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void refreshPackageData()
	{
		packageCount = 0;
		packages = new List<PackageData>();
		int i = 1;
		while(true){
			string dataPath;
			if(i<=2){
				dataPath = Path.Combine(Application.streamingAssetsPath, "PackageData/"+i+".bytes");
			}else{
				dataPath = Application.persistentDataPath + "/dataFiles/"+i+".bytes";
			}

			string dataStr;
			// Paths with a scheme, such as StreamingAssets on some platforms, cannot be read with
			// File, so WWW is polled until done, blocking the frame.
			if(dataPath.Contains("://")){
				WWW www = new WWW(dataPath);
				while(!www.isDone){}
				if(www.error != null){
					Debug.Log("error:"+www.error);
					break;
				}
				dataStr = www.text;
			}else{
				try{
					dataStr = File.ReadAllText(dataPath);
				}catch(Exception e){
					Debug.Log(e.ToString());
					break;
				}
			}
			
			dataStr = GameSaveDataController.AESDecrypt(dataStr, key);
			parsePackageData(dataStr);
			i++;
			packageCount++;
		}
		
		saveDataManager.resetSaveData();

	}


	/// <summary>
	/// Loads at most packageCount files, stopping earlier on a read failure. The parameter shadows
	/// the packageCount field, which this overload leaves unchanged.
	/// </summary>
	public void refreshPackageData(int packageCount)
	{
		packages = new List<PackageData>();
		int i = 1;
		while(true){
			string dataPath;
			if(i<=2){
				dataPath = Path.Combine(Application.streamingAssetsPath, "PackageData/"+i+".bytes");
			}else{
				dataPath = Application.persistentDataPath + "/dataFiles/"+i+".bytes";
			}

			string dataStr;
			if(dataPath.Contains("://")){
				WWW www = new WWW(dataPath);
				while(!www.isDone){}
				if(www.error != null){
					Debug.Log("error:"+www.error);
					break;
				}
				dataStr = www.text;
			}else{
				try{
					dataStr = File.ReadAllText(dataPath);
				}catch(Exception e){
					Debug.Log(e.ToString());
					break;
				}
			}
		
			dataStr = GameSaveDataController.AESDecrypt(dataStr, key);
			parsePackageData(dataStr);
			i++;
			if(i>packageCount){
				break;
			}
		}
		
		saveDataManager.resetSaveData();
		
	}


	private void parsePackageData(string dataStr)
	{
		JsonData json = JsonMapper.ToObject (dataStr);
		PackageData pData = new PackageData ();
		JsonData package = json ["package"];
		pData.index = (int)package ["index"];
		pData.unLockStar = (int)package ["unLockStar"];
		pData.levelCount = (int)package ["levelCount"];
		pData.levels = new List<int>();
		// Reads exactly levelCount entries from levels, so the array must have at least that many.
		for (int j = 0; j < pData.levelCount; j++)
		{
			pData.levels.Add((int)package ["levels"][j]);
		}
		packages.Add (pData);
	}

	/// <summary>
	/// Both indices are 1-based. Stored values above 4725 are hard and above 2400 normal, with that
	/// offset removed: 5000 gives level 275, 3000 gives 600, and 2400 stays 2400 as easy.
	/// </summary>
	public int getLevelWithPackage(int packageIndex, int packageLevel){
		int level = packages[packageIndex - 1].levels[packageLevel - 1];
		if (level > 4725)
		{
			level -= 4725;
		}else if (level > 2400)
		{
			level -= 2400;
		}
		
		return level;	
	}

	public MapDifficult getDifficultWithPackage(int packageIndex, int packageLevel){
		int level = packages[packageIndex - 1].levels[packageLevel - 1];
		if (level > 4725)
		{
			return MapDifficult.MapDifficultHard;
		}else if (level > 2400)
		{
			return MapDifficult.MapDifficultNormal;
		}
		return MapDifficult.MapDifficultEasy;
	}

}
