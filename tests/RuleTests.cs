/*
 * Checks the rules beneath the UI: the level file's counts and decoded layouts, the solver's
 * shortest answers and its empty answer for a board with no way out, and the mapping of pack level
 * ids to difficulty and level. It also checks the cell map's move ranges, the encrypted pack files
 * and the test for storage error replies. The level tests and the pack id test start from
 * Engine.reset and build only the objects they need. The cell map test instead starts a whole
 * level through TestGame.startLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// the rules the game rests on: the level file, the solver, the pack level ids, the cell map, the pack files
public class RuleTests {
	/// <summary>
	/// Resets the engine, adds a LevelFileReader to a new object and then loads the scene with the
	/// reader already in it.
	/// </summary>
	static LevelFileReader levelFile() {
		Engine.reset();
		LevelFileReader reader = new GameObject("Reader").AddComponent<LevelFileReader>();
		Engine.loadScene();
		return reader;
	}

	/// <summary>
	/// Writes each block as id, H or V, length, @ row, column: 4V2@2,4 is block 4, vertical, two
	/// cells long, at row 2 and column 4.
	/// </summary>
	static string describe(ArrayList blocks) {
		return string.Join(" ", blocks.Cast<BlockData>().Select(b =>
			b.id + (b.blockDirection == BlockDirection.BlockDirectionHorizon ? "H" : "V") + b.width + "@" + b.posY + "," + b.posX));
	}

	[Fact]
	public void levelFileDecodesRowsAndColumnsAndSkipsToEachDifficulty() {
		LevelFileReader reader = levelFile();
		// Ten levels in all, split 4, 3 and 3 across easy, normal and hard.
		Assert.Equal(new[] { 10, 4, 3, 3 }, new[] { reader.totalMapCount, reader.easyMapCount, reader.normalMapCount, reader.hardMapCount });
		PuzzleData easy = reader.getPuzzleDataFromDifficultAndLevel(MapDifficult.MapDifficultEasy, 1);
		Assert.Equal(2, easy.best);
		Assert.Equal("1H2@0,1 0H2@2,0 2H2@4,4 3H2@5,0 4V2@2,4", describe(easy.blocks));
		// rows with two blocks, a long block in a row and in a column
		Assert.Equal("1H2@0,2 2H2@0,4 3H2@1,3 0H2@2,2 4H2@4,1 5V2@2,4 6V2@4,4 7V2@2,5 8V2@4,5",
			describe(reader.getPuzzleDataFromDifficultAndLevel(MapDifficult.MapDifficultNormal, 1).blocks));
		PuzzleData hard = reader.getPuzzleDataFromDifficultAndLevel(MapDifficult.MapDifficultHard, 3);
		Assert.Equal(25, hard.best);
		// Hard level 3 holds twelve blocks, two of them three cells long (5H3 and 10V3), and has a
		// best of 25.
		Assert.Equal("1H2@0,0 2H2@1,0 0H2@2,2 3H2@3,3 4H2@4,0 5H3@5,0 6V2@2,0 7V2@2,1 8V2@3,2 9V2@4,3 10V3@0,4 11V3@1,5", describe(hard.blocks));
	}

	/// <summary>
	/// Copies each decoded BlockData into a BlockController with the same id, length, direction and
	/// cell, because initBlocks is given game objects.
	/// </summary>
	static ArrayList blockObjects(ArrayList blocks) {
		ArrayList objects = new ArrayList();
		foreach (BlockData data in blocks) {
			BlockController block = new GameObject("Block").AddComponent<BlockController>();
			block.id = data.id;
			block.width = data.width;
			block.blockDirection = data.blockDirection;
			block.posX = data.posX;
			block.posY = data.posY;
			objects.Add(block.gameObject);
		}
		return objects;
	}

	[Fact]
	public void solverFindsTheFewestMovesOrNone() {
		LevelFileReader reader = levelFile();
		PuzzleSolver solver = new GameObject("Solver").AddComponent<PuzzleSolver>();
		PuzzleData easy = reader.getPuzzleDataFromDifficultAndLevel(MapDifficult.MapDifficultEasy, 1);
		solver.initBlocks(blockObjects(easy.blocks));
		List<Move> moves = solver.solveBlocks();
		// Level 1 takes two moves: block 4 rises two rows out of row 2, then the target slides
		// four columns from column 0, so its two cells end at columns 4 and 5.
		Assert.Equal(new[] { "4 up 2", "0 right 4" }, moves.Select(m => m._blockId + " " + m._direction + " " + m._distance));
		foreach (MapDifficult difficult in new[] { MapDifficult.MapDifficultNormal, MapDifficult.MapDifficultHard }) {
			PuzzleData data = reader.getPuzzleDataFromDifficultAndLevel(difficult, 1);
			solver.initBlocks(blockObjects(data.blocks));
			// For the first normal and hard levels only the count is checked, and it equals the
			// best stored in the file.
			Assert.Equal(data.best, solver.solveBlocks().Count);
		}

		// two long blocks fill the exit column for good
		ArrayList blocked = new ArrayList();
		blocked.Add(new BlockData { id = 0, width = 2, blockDirection = BlockDirection.BlockDirectionHorizon, posX = 0, posY = 2 });
		// The target sits in row 2, and the two vertical blocks of three fill rows 0 to 2 and 3 to
		// 5 of column 5, so neither can move and the target never reaches column 5.
		blocked.Add(new BlockData { id = 1, width = 3, blockDirection = BlockDirection.BlockDirectionVertical, posX = 5, posY = 0 });
		blocked.Add(new BlockData { id = 2, width = 3, blockDirection = BlockDirection.BlockDirectionVertical, posX = 5, posY = 3 });
		solver.initBlocks(blockObjects(blocked));
		Assert.Empty(solver.solveBlocks());
	}

	[Fact]
	public void packLevelIdsMapToDifficultyAndLevel() {
		Engine.reset();
		PackageDataController controller = new GameObject("Packs").AddComponent<PackageDataController>();
		// Worked mapping: 2400 is easy level 2400, 2401 is normal level 1, 4725 is normal level
		// 4725 - 2400 = 2325, and 4726 is hard level 1.
		controller.packages = new List<PackageData> { new PackageData { levels = new List<int> { 2400, 2401, 4725, 4726 } } };
		// Positions in the pack are 1-based: i runs from 1 to 4 over the four ids of pack 1.
		string[] mapped = Enumerable.Range(1, 4).Select(i => controller.getDifficultWithPackage(1, i) + " " + controller.getLevelWithPackage(1, i)).ToArray();
		Assert.Equal(new[] { "MapDifficultEasy 2400", "MapDifficultNormal 1", "MapDifficultNormal 2325", "MapDifficultHard 1" }, mapped);
	}

	[Fact]
	public void cellMapLimitsEachBlockToFreeCells() {
		GameScene scene = TestGame.startLevel();
		CellMapController cellMap = scene.game.cellMapController;
		// level 1: the target can reach column 2 before block 4; block 4 can rise to row 0 and not go down
		Assert.Equal(new Vector2(0, 2), cellMap.getBlockMoveRange(0));
		Assert.Equal(new Vector2(0, 2), cellMap.getBlockMoveRange(4));
		Assert.Equal(new Vector2(0, 4), cellMap.getBlockMoveRange(3));
		BlockController block = scene.game.curMapDataController.getBlockWithId(4);
		// resetBlockCell brings the map up to date with the new posY; the target then reaches
		// column 4, and -1 marks a cell that no block holds.
		block.posY = 0;
		cellMap.resetBlockCell(block);
		Assert.Equal(new Vector2(0, 4), cellMap.getBlockMoveRange(0));
		Assert.Equal(-1, cellMap.cellMap[3, 4]);
	}

	[Fact]
	public void packFilesRoundTripThroughTheGameKey() {
		string text = File.ReadAllText(Application.streamingAssetsPath + "/PackageData/1.txt");
		// The .bytes pack file decrypts with Scenes.packageKey to exactly the .txt file beside it.
		Assert.Equal(text, GameSaveDataController.AESDecrypt(File.ReadAllText(Application.streamingAssetsPath + "/PackageData/1.bytes"), Scenes.packageKey));
		// Encrypting and then decrypting returns the same text, non-ASCII letters included.
		Assert.Equal("pack ü", GameSaveDataController.AESDecrypt(GameSaveDataController.AESEncrypt("pack ü", Scenes.packageKey), Scenes.packageKey));
	}

	[Fact]
	public void storageErrorRepliesAreRecognised() {
		// A reply with msg, code and id fields counts as an error; the update server's
		// versions.json does not.
		Assert.True(UpYunHeadersMaker.isErrorResult("{\"msg\":\"not found\",\"code\":\"40400001\",\"id\":\"x\"}"));
		Assert.False(UpYunHeadersMaker.isErrorResult(File.ReadAllText(FolderServer.updateServerFolder() + "/versions.json")));
	}
}
