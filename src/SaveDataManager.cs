using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// Loads the player's save from persistentDataPath in Awake and writes it back on save().
/// </summary>
public class SaveDataManager : MonoBehaviour {
	public SaveData myData;
	public PackageDataController packageDataController;

	void Awake() {
		string filePath = getFilePath();
		if (File.Exists(filePath)) {
			myData = JsonMapper.ToObject<SaveData>(File.ReadAllText(filePath));
		} else {
			myData = new SaveData();
		}
	}

	public void save() {
		File.WriteAllText(getFilePath(), JsonMapper.ToJson(myData));
	}

	/// <summary>
	/// Keeps the entries the save has and adds one for each newly loaded pack; the first pack starts unlocked.
	/// </summary>
	public void resetSaveData() {
		if (myData.packageList == null) {
			myData.packageList = new List<PackageDataInfo>();
		}
		for (int i = myData.packageList.Count; i < packageDataController.packages.Count; i++) {
			PackageDataInfo info = new PackageDataInfo();
			info.levelList = new List<LevelDataInfo>();
			for (int j = 0; j < packageDataController.packages[i].levelCount; j++) {
				info.levelList.Add(new LevelDataInfo());
			}
			info.isLocked = i != 0;
			myData.packageList.Add(info);
		}
	}

	public int getAllStar() {
		int allStar = 0;
		foreach (PackageDataInfo info in myData.packageList) {
			allStar += info.starCount;
		}
		return allStar;
	}

	private string getFilePath() {
		Directory.CreateDirectory(Application.persistentDataPath);
		return Application.persistentDataPath + "/saveData.json";
	}
}
