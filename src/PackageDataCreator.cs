/*
 * Encrypts plain-text package files in StreamingAssets into the .bytes files that
 * PackageDataController decrypts with the same key, once in Awake. With firstIndex 3 and
 * packageCount 2 it converts 3.txt and 4.txt, overwriting existing output.
 */
using UnityEngine;
using System.IO;

public class PackageDataCreator : MonoBehaviour {
	public string key;
	public int packageCount;
	public int firstIndex = 1;

	void Awake () {
		Debug.Log("包数据加密工具 开始工作！");
		for (int i = firstIndex; i < firstIndex + packageCount; i++)
		{
			string relativePath = "PackageData/"+i+".txt";
			string bytesRelativePath = "PackageData/"+i+".bytes";
			string dataPath = Path.Combine(Application.streamingAssetsPath, relativePath);
			string bytesDataPath = Path.Combine(Application.streamingAssetsPath, bytesRelativePath);
			
			string data = File.ReadAllText(dataPath);
			data = GameSaveDataController.AESEncrypt(data, key);
			
			StreamWriter sw = File.CreateText(bytesDataPath);
			sw.Write(data);
			sw.Close();
		}
	}
	
	void Start (){
	}

	void Update () 
	{
	}
}
