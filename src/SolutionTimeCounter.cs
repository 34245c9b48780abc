/*
 * Times the puzzle solver over a run of global level numbers, one level per frame, and writes the
 * results to a text file. Each Update maps index to a difficulty and a level inside it, builds and
 * solves that map, appends a line to str and advances index. Once index passes overIndex, the text
 * is logged and written to timeData.txt under the persistent data path, and the object is
 * destroyed.
 */
using UnityEngine;
using System.IO;

public class SolutionTimeCounter : MonoBehaviour {
	public LevelFileReader fileReader;
	public GameObject mapData;

	public PuzzleSolver puzzleSolver;
	public CellMapController cellMapController;

	private MapDataController curMapDataController;
	private PuzzleData curPuzzleData;
	private GameObject curMapData;
	// Use this for initialization
	public string str = string.Empty;

	/// <summary>
	/// First and last global level numbers to time, both inclusive; the defaults cover 201 to 300.
	/// </summary>
	public int index = 201;
	public int overIndex = 300;

	void Start () {
		Debug.Log (str);
	}
	
	// Update is called once per frame
	void Update () {
		if (index > overIndex) {
						Debug.Log (str);
			Destroy(gameObject);
			StreamWriter sw = File.CreateText(Application.persistentDataPath + "/timeData.txt");
			sw.Write(str);
			sw.Close();
						return;
				}

		str += getTimeString (getDifficultWithlevel (index), getLevelWithLevel (index));
		index++;
	}

	/// <summary>
	/// Each line reports the global index, not the mapped level; a null move list gets a marker in
	/// place of the stamp difference. The map instance and its blocks are destroyed after solving.
	/// </summary>
	private string getTimeString(MapDifficult difficult, int level){
		//一关的难度
		curPuzzleData = fileReader.getPuzzleDataFromDifficultAndLevel (
			difficult, level);
		curMapData = Instantiate (mapData);
		curMapDataController = curMapData.GetComponent<MapDataController> ();
		
		curMapDataController.best = curPuzzleData.best;
		curMapDataController.level = curPuzzleData.level;
		curMapDataController.difficult = curPuzzleData.difficult;
		
		curMapDataController.initBlocks (curPuzzleData.blocks, gameObject.transform);
		puzzleSolver.initBlocks (curMapDataController.blocks);	

		long startTime = GameController.GetTimeStamp ();
		System.Collections.Generic.List<Move> movesList = puzzleSolver.solveBlocks ();
		long endTime = GameController.GetTimeStamp ();
		string restr;
		if (movesList == null) {
						restr = "难度:"+difficult+", 关卡号:" + index + ", 用时: 超长\n";
				}else{
					restr = "难度:"+difficult+", 关卡号:" + index + ", 用时: " + (endTime-startTime) + "\n";
				}
		foreach (GameObject blockObj in curMapDataController.blocks) {
						Destroy (blockObj);
				}
		Destroy (curMapData);
		return restr;
	}

	/// <summary>
	/// Numbers above 4725 are hard and numbers above 2400 are normal, with that offset subtracted,
	/// so 2500 becomes normal level 100; the rest stay easy and unchanged.
	/// </summary>
	public int getLevelWithLevel(int level){
		if (level > 4725) {
			level = level - 4725;
		} else if (level > 2400) {
			level = level - 2400;
		}
		return level;
	}
	public MapDifficult getDifficultWithlevel(int level){
		if (level > 4725) {
			return MapDifficult.MapDifficultHard;
		} else if (level > 2400) {
			return MapDifficult.MapDifficultNormal;
		}

		return MapDifficult.MapDifficultEasy;
	}
}
