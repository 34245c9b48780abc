/*
 * Runs the level screen for the save's current pack and level. refreshScene clones the map data
 * template under the board, builds its blocks and fills the cell map, and it runs again whenever
 * the screen is enabled. Update turns mouse press, hold and release into block drags. recordMove
 * and addMove are the public hooks for counting and undoing moves, and gameWin writes stars and
 * best to the save and opens the win layer. Hints show the first move of PuzzleSolver's solution
 * for the board as it stands, paid for with a saved hint count or a watched video.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// The game screen: loads the current level, takes the player's drags, counts and undoes moves,
/// shows hints and saves the result when the target block leaves.
/// </summary>
public class GameController : MonoBehaviour {
	/// <summary>
	/// mapData and hintItem are templates. A fresh copy of mapData is made per level load, and a
	/// fresh copy of hintItem per hint.
	/// </summary>
	public GameObject mainObject;
	public Transform board;
	public GameObject mapData;
	public GameObject hintItem;

	public SaveDataManager saveDataManager;
	public PackageDataController packageDataController;
	public LevelFileReader fileReader;
	public TextureLoader textureLoader;
	public CellMapController cellMapController;
	public PuzzleSolver puzzleSolver;
	public SoundManager soundManager;
	public WinLayerController winLayerController;
	public PauseMenuController pauseMenuController;

	public GameObject retryObject;
	public GameObject tutorialObject;
	public GameObject vidioObject;
	public Button[] layerButtons;
	public Text levelText;
	public Text moveText;
	public Text bestText;

	/// <summary>
	/// isHinting keeps the hint following the board: addMove shows a new hint after every move
	/// while it is set.
	/// </summary>
	public bool isGameWin;
	public bool isHinting;
	public bool isTutorialHinting;
	public bool isPause;

	public MapDataController curMapDataController;
	public PuzzleData curPuzzleData;

	private GameObject curMapData;
	private GameObject backGround;
	private GameObject hintObject;
	private int moveCount;
	/// <summary>
	/// The undo stack holds one record per move with the block's starting cell. refreshScene clears
	/// it, so undo never crosses a level load.
	/// </summary>
	private List<MoveRecord> moves = new List<MoveRecord>();
	private bool isLayerEnabled = true;
	private BlockController touchBlock;
	/// <summary>
	/// This is the world point where the press began. Drags pass the offset from it, not the
	/// absolute point.
	/// </summary>
	private Vector2 touchPoint;

	class MoveRecord {
		public BlockController block;
		public Vector2 from;
	}

	/// <summary>
	/// The level and the background are reloaded each time the Game screen becomes active,
	/// including when it is reopened from another screen.
	/// </summary>
	void OnEnable() {
		refreshScene(false, true);
	}

	// Update is called once per frame
	void Update () {
		// While paused, disabled or won, any drag in progress is dropped, so releasing later does
		// not finish a stale move.
		if (isPause || !isLayerEnabled || isGameWin) {
			touchBlock = null;
			return;
		}
		Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// The chain is else-if, so the press frame only picks the block. Holding and releasing act
		// on later frames, and a press off every block leaves touchBlock null and does nothing.
		if (Input.GetMouseButtonDown(0)) {
			touchBlock = curMapDataController.getBlockWithPos(point);
			touchPoint = point;
		} else if (touchBlock != null && Input.GetMouseButton(0)) {
			// The block gets the offset from the press point. For example, a press at (1,1) held
			// at (3,1) gives (2,0).
			touchBlock.moveToPosition(point - touchPoint);
		} else if (touchBlock != null && Input.GetMouseButtonUp(0)) {
			touchBlock.moveEndPosition(point - touchPoint);
			touchBlock = null;
		}
	}

	/// <summary>
	/// Returns milliseconds since the Unix epoch in UTC.
	/// </summary>
	public static long GetTimeStamp() {
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	/// <summary>
	/// Loads the save's current level onto the board; isRefreshBack also rebuilds the theme background.
	/// </summary>
	public void refreshScene(bool isRefresh, bool isRefreshBack) {
		if (isRefreshBack) {
			if (backGround != null) {
				// The old background is destroyed before a new one is made, so only one theme
				// background sits under mainObject.
				Destroy(backGround);
			}
			backGround = Instantiate(textureLoader.GameBack, mainObject.transform);
		}
		int packageId = saveDataManager.myData.curPackage;
		int levelId = saveDataManager.myData.curLevel;
		// The pack controller maps this pack's level number to a difficulty and a level within it.
		// The file reader loads the puzzle from that pair.
		curPuzzleData = fileReader.getPuzzleDataFromDifficultAndLevel(packageDataController.getDifficultWithPackage(packageId, levelId),
			packageDataController.getLevelWithPackage(packageId, levelId));

		// The hint is cleared before the old blocks go, since a hint object refers to a block of
		// the old map.
		overHint();
		if (curMapData != null) {
			// The blocks are destroyed one by one as well as the map data object. initBlocks is
			// given board, not the map data copy, as the blocks' parent.
			foreach (GameObject block in curMapDataController.blocks) {
				Destroy(block);
			}
			Destroy(curMapData);
		}
		curMapData = Instantiate(mapData, board, false);
		curMapDataController = curMapData.GetComponent<MapDataController>();
		curMapDataController.best = curPuzzleData.best;
		curMapDataController.level = curPuzzleData.level;
		curMapDataController.difficult = curPuzzleData.difficult;
		curMapDataController.initBlocks(curPuzzleData.blocks, board);
		cellMapController.resetCellMap();
		cellMapController.initMapWithData(curPuzzleData.blocks);

		moveCount = 0;
		moves.Clear();
		isGameWin = false;
		isPause = false;
		levelText.text = "" + levelId;
		moveText.text = "" + moveCount;
		bestText.text = "" + curPuzzleData.best;

		// Every load counts, including OnEnable and level changes. Only refresh() passes
		// isRefresh, which also adds to useRefreshCount.
		saveDataManager.myData.levelInCount++;
		if (isRefresh) {
			saveDataManager.myData.useRefreshCount++;
		}
		saveDataManager.save();

		// The tutorial panel covers the board until its OK button starts the free hint.
		tutorialObject.SetActive(!saveDataManager.myData.isGuideOver);
		// Until the guide is over, the board and the six layer buttons stay disabled. Only the
		// tutorial's OK button can enable them.
		setLayerEnabled(saveDataManager.myData.isGuideOver);
	}

	/// <summary>
	/// Only the block and its starting cell are kept, which is what returnItemCB needs to put it
	/// back.
	/// </summary>
	public void recordMove(BlockController block, Vector2 from, Vector2 to) {
		MoveRecord record = new MoveRecord();
		record.block = block;
		record.from = from;
		moves.Add(record);
	}

	public void addMove() {
		moveCount++;
		moveText.text = "" + moveCount;
		if (isHinting && !isGameWin) {
			showHint();
		}
	}

	public void setLayerEnabled(bool isEnabled) {
		isLayerEnabled = isEnabled;
		foreach (Button button in layerButtons) {
			button.enabled = isEnabled;
		}
	}

	public void gameWin() {
		// With best 10, a win in 10 moves or fewer gives 3 stars, up to 20 gives 2, and 21 or more
		// gives 1.
		int starCount = moveCount <= curPuzzleData.best ? 3 : (moveCount <= curPuzzleData.best * 2 ? 2 : 1);
		// curPackage and curLevel are 1-based, while the save's lists are 0-based.
		PackageDataInfo packageInfo = saveDataManager.myData.packageList[saveDataManager.myData.curPackage - 1];
		LevelDataInfo levelInfo = packageInfo.levelList[saveDataManager.myData.curLevel - 1];
		// A best of 0 marks a level never cleared. Any win replaces it, after which only a lower
		// count does.
		if (levelInfo.best == 0 || moveCount < levelInfo.best) {
			levelInfo.best = moveCount;
		}
		levelInfo.starCount = Mathf.Max(levelInfo.starCount, starCount);
		// The pack's totals are recounted from all its levels, so replaying a level never counts
		// twice.
		packageInfo.starCount = 0;
		packageInfo.clearCount = 0;
		foreach (LevelDataInfo info in packageInfo.levelList) {
			packageInfo.starCount += info.starCount;
			if (info.best > 0) {
				packageInfo.clearCount++;
			}
		}
		saveDataManager.myData.isGuideOver = true;
		saveDataManager.save();

		winLayerController.moveCount = moveCount;
		winLayerController.best = levelInfo.best;
		winLayerController.starCount = starCount;
		winLayerController.gameObject.SetActive(true);
	}

	public void nextLevel() {
		changeLevel(1);
	}

	public void perviousLevel() {
		changeLevel(-1);
	}

	private void changeLevel(int step) {
		int level = saveDataManager.myData.curLevel + step;
		// A step past either end of the pack does nothing: no sound, no save, no reload.
		if (level < 1 || level > packageDataController.packages[saveDataManager.myData.curPackage - 1].levelCount) {
			return;
		}
		soundManager.playButtonSound();
		saveDataManager.myData.curLevel = level;
		saveDataManager.save();
		refreshScene(false, false);
	}

	public void hint() {
		// A second press while a hint shows does nothing. When no hints are left, the video offer
		// opens instead.
		if (isHinting) {
			return;
		}
		soundManager.playButtonSound();
		if (saveDataManager.myData.hintCount > 0) {
			saveDataManager.myData.hintCount--;
			saveDataManager.save();
			isHinting = true;
			showHint();
		} else {
			vidioObject.SetActive(true);
		}
	}

	// marks the solver's next move from the board as it stands
	private void showHint() {
		if (hintObject != null) {
			Destroy(hintObject);
		}
		puzzleSolver.initBlocks(curMapDataController.blocks);
		// The solver is reloaded with the current blocks, so the hint is the first move from the
		// position the player has reached.
		Move move = puzzleSolver.solveBlocks()[0];
		hintObject = Instantiate(hintItem, board, false);
		hintObject.GetComponent<HintItemController>().initWithMove(move, curMapDataController.getBlockWithId(move._blockId));
	}

	public void overHint() {
		if (hintObject != null) {
			Destroy(hintObject);
			hintObject = null;
		}
		isHinting = false;
		isTutorialHinting = false;
	}

	public void goMenu() {
		soundManager.playButtonSound();
		isPause = true;
		setLayerEnabled(false);
		pauseMenuController.gameObject.SetActive(true);
	}

	public void refresh() {
		soundManager.playButtonSound();
		refreshScene(true, false);
		retryObject.SetActive(false);
	}

	public void returnItemCB() {
		// With nothing to undo, the call returns before playing a sound.
		if (moves.Count == 0) {
			return;
		}
		soundManager.playButtonSound();
		MoveRecord record = moves[moves.Count - 1];
		moves.RemoveAt(moves.Count - 1);
		// The stored Vector2 holds whole cell numbers, so the casts give back the block's starting
		// cell.
		record.block.posX = (int)record.from.x;
		record.block.posY = (int)record.from.y;
		// The cell map is updated before the tween, so the board's occupancy is right while the
		// block is still moving back.
		cellMapController.resetBlockCell(record.block);
		record.block.resetPositionITween();
		moveCount--;
		moveText.text = "" + moveCount;
		saveDataManager.myData.returnCount++;
		saveDataManager.save();
	}

	/// <summary>
	/// The tutorial's hint is free and leaves hintCount untouched. isTutorialHinting marks it until
	/// overHint clears both flags.
	/// </summary>
	public void okItemCB() {
		soundManager.playButtonSound();
		tutorialObject.SetActive(false);
		setLayerEnabled(true);
		isHinting = true;
		isTutorialHinting = true;
		showHint();
	}

	public void startShowVidio() {
		// The flag is cleared before the call, so further presses do nothing until the video
		// object reports a new video loaded.
		if (Application.platform == RuntimePlatform.Android && VidioAndroid.isVedioLoadOver) {
			VidioAndroid.isVedioLoadOver = false;
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("showVidio");
		}
	}

	// the Android activity sends this when the player has watched a video
	public void vidioShowOver() {
		// One watched video adds exactly one hint to the save and closes the offer. The player
		// must then press hint again to spend it.
		saveDataManager.myData.hintCount++;
		saveDataManager.save();
		vidioObject.SetActive(false);
	}
}
