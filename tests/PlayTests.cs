/*
 * Plays levels through the scene helpers and checks what the player sees and what the save data
 * keeps: block positions after drags, the move counter, best runs and stars, the level buttons,
 * undo and restart, hints and the video offer, the tutorial, and muted sound. Each test starts its
 * own scene with TestGame.start or TestGame.startLevel. It then alternates taps, drags or slides
 * with Engine.runFrames, and asserts on the shown objects, their texts and the fields of
 * saveDataManager.myData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Xunit;

// playing a level
public class PlayTests {
	[Fact]
	public void playingALevelSavesBestAndStars() {
		GameScene scene = TestGame.startLevel();
		Assert.Equal(5, scene.game.curMapDataController.blocks.Count);
		Assert.True(TestGame.shown("GameBack(Clone)"));
		Assert.StartsWith("Theme/Theme1/", TestGame.artName("TopBack"));
		// block 4 stands in the target's way at column 4, rows 2 and 3: it can't go down onto block 2
		BlockController block = scene.game.curMapDataController.getBlockWithId(4);
		Program.drag(block.transform.position, (Vector2)block.transform.position + new Vector2(0, -2));
		Engine.runFrames(30);
		// The block cannot move, so posY stays at 2 and the counter stays at 0: a drag that leaves
		// the block in place is not counted.
		Assert.Equal(2, block.posY);
		Assert.Equal("0", TestGame.text("MoveText"));

		// a partial drag snaps to the nearest cell and counts one move
		Program.drag(block.transform.position, (Vector2)block.transform.position + new Vector2(0, 0.8f));
		Engine.runFrames(30);
		// A drag of 0.8 of a unit upwards is rounded to a whole row, so posY goes from 2 to 1 and
		// the block rests at (1.5, 1).
		Assert.Equal(1, block.posY);
		Assert.Equal(new Vector3(1.5f, 1f, 0), block.transform.position);
		Assert.Equal("1", TestGame.text("MoveText"));

		// play reports only the moves it makes from here, so the saved best adds the one move
		// already made; that run is longer than the later best of 2, so it earns 2 stars, and the
		// pack's star and clear counts follow its one cleared level.
		int moves = TestGame.play(scene);
		Assert.True(scene.game.isGameWin);
		LevelDataInfo level = scene.saveDataManager.myData.packageList[0].levelList[0];
		Assert.Equal(1 + moves, level.best);
		Assert.Equal(2, level.starCount);
		Assert.Equal(2, scene.saveDataManager.myData.packageList[0].starCount);
		Assert.Equal(1, scene.saveDataManager.myData.packageList[0].clearCount);

		// a better run raises the stars and the best; a worse one lowers neither
		TestGame.click("WinRefresh");
		// Played from a fresh start the run takes two moves, so best drops to 2 and the stars rise
		// to 3.
		TestGame.play(scene);
		Assert.Equal(2, level.best);
		Assert.Equal(3, level.starCount);
		TestGame.click("WinRefresh");
		block = scene.game.curMapDataController.getBlockWithId(4);
		// Three one-row drags (up, down, up) leave block 4 one row higher and add three moves, so
		// the next win earns only one star.
		for (int i = 0; i < 3; i++) {
			Program.drag(block.transform.position, (Vector2)block.transform.position + new Vector2(0, i % 2 == 0 ? 1 : -1));
			Engine.runFrames(30);
		}
		TestGame.play(scene);
		Assert.True(TestGame.shown("WinStar1"));
		Assert.False(TestGame.shown("WinStar2"));
		Assert.Equal(2, level.best);
		// The pack's count stays at 3 although this run showed one star, so it follows the level's
		// best stars, not the latest run.
		Assert.Equal(3, scene.saveDataManager.myData.packageList[0].starCount);
	}

	[Fact]
	public void gameButtonsChangeRestartAndUndo() {
		GameScene scene = TestGame.startLevel();
		// On the first level Previous leaves the number at 1.
		TestGame.click("Previous");
		Assert.Equal("1", TestGame.text("LevelText"));
		TestGame.click("Next");
		Assert.Equal("2", TestGame.text("LevelText"));
		Assert.Equal(2, scene.saveDataManager.myData.curLevel);
		// Three more taps from level 2 end on 4, not 5, so one of them leaves the level unchanged.
		TestGame.click("Next");
		TestGame.click("Next");
		TestGame.click("Next");
		Assert.Equal("4", TestGame.text("LevelText"));

		// An undo with nothing to take back is not counted: returnCount stays at 0.
		TestGame.click("Return");
		Assert.Equal(0, scene.saveDataManager.myData.returnCount);
		// The solver's first move names a block that can move; its start position is kept so the
		// undo can be checked.
		List<Move> moves = TestGame.solve(scene);
		BlockController block = scene.game.curMapDataController.getBlockWithId(moves[0]._blockId);
		Vector3 start = block.transform.position;
		TestGame.slide(scene, moves[0]);
		Assert.Equal("1", TestGame.text("MoveText"));
		TestGame.click("Return");
		Assert.Equal("0", TestGame.text("MoveText"));
		Assert.Equal(start, block.transform.position);
		Assert.Equal(1, scene.saveDataManager.myData.returnCount);
		// After the undo the solver still needs as many moves as before, so the layout is as it
		// was.
		Assert.Equal(moves.Count, TestGame.solve(scene).Count);

		TestGame.slide(scene, moves[0]);
		TestGame.click("Refresh");
		// Refresh resets the counter to 0 and is counted in useRefreshCount; the block, looked up
		// again by id, stands at its start.
		Assert.Equal("0", TestGame.text("MoveText"));
		Assert.Equal(1, scene.saveDataManager.myData.useRefreshCount);
		Assert.Equal(start, scene.game.curMapDataController.getBlockWithId(moves[0]._blockId).transform.position);
	}

	[Fact]
	public void hintMarksTheNextMoveAndEndsInTheRetryPanel() {
		GameScene scene = TestGame.startLevel();
		TestGame.click("Hint");
		// One hint tap leaves 2 in hintCount.
		Assert.Equal(2, scene.saveDataManager.myData.hintCount);
		// level 1: block 4 goes up two cells, the marker stands where it ends
		Assert.Equal(new Vector3(1.5f, 2f, 0), GameObject.Find("HintBack").transform.position);
		TestGame.slide(scene, TestGame.solve(scene)[0]);
		// After the first move the marker moves on to where the next move, the target's slide,
		// ends.
		Assert.Equal(new Vector3(2f, 0.5f, 0), GameObject.Find("HintBack").transform.position);
		// Finishing after a hint opens RetryPanel with the tint-over sound instead of Win, removes
		// the hint item and saves no best.
		TestGame.play(scene);
		Assert.True(TestGame.shown("RetryPanel"));
		Assert.True(scene.soundManager.tintOverSound.isPlaying);
		Assert.False(TestGame.shown("Win"));
		Assert.False(TestGame.shown("HintItem(Clone)"));
		Assert.Equal(0, scene.saveDataManager.myData.packageList[0].levelList[0].best);
		TestGame.click("Retry");
		Assert.False(TestGame.shown("RetryPanel"));
		Assert.False(scene.game.isGameWin);
		// Retry clears the won state, and the Hint button is enabled.
		Assert.True(GameObject.Find("Hint").GetComponent<Button>().enabled);

		// with no hints left, a watched video gives one
		scene.saveDataManager.myData.hintCount = 0;
		// With hintCount at 0, Hint shows the VideoOffer panel instead of a hint item; Video sends
		// showVidio to the activity, after which hintCount is 1 and the offer is gone.
		TestGame.click("Hint");
		Assert.False(TestGame.shown("HintItem(Clone)"));
		Assert.True(TestGame.shown("VideoOffer"));
		TestGame.click("Video");
		Assert.Contains("showVidio", TestGame.activityCalls);
		Assert.Equal(1, scene.saveDataManager.myData.hintCount);
		Assert.False(TestGame.shown("VideoOffer"));

		// the activity loads the next video: a second run-out, a second video, a second hint
		TestGame.click("Hint");
		TestGame.click("Refresh");
		TestGame.click("Hint");
		TestGame.click("Video");
		// The count ends at 1, not 2, so the Hint tap before the restart used up the hint the
		// first video gave.
		Assert.Equal(1, scene.saveDataManager.myData.hintCount);
		Assert.False(TestGame.shown("VideoOffer"));
	}

	[Fact]
	public void tutorialHintEndsInAWin() {
		GameScene scene = TestGame.start();
		TestGame.click("Start");
		Assert.True(TestGame.shown("Tutorial"));
		// While the tutorial shows, the Hint button is disabled.
		Assert.False(GameObject.Find("Hint").GetComponent<Button>().enabled);
		TestGame.click("TutorialOK");
		// TutorialOK shows a hint while hintCount still reads 3.
		Assert.True(TestGame.shown("HintItem(Clone)"));
		Assert.Equal(3, scene.saveDataManager.myData.hintCount);
		TestGame.play(scene);
		Assert.True(TestGame.shown("Win"));
		// Winning the tutorial level sets isGuideOver, and the next level opens without the
		// tutorial.
		Assert.True(scene.saveDataManager.myData.isGuideOver);
		TestGame.click("WinNext");
		Assert.False(TestGame.shown("Tutorial"));
	}

	[Fact]
	public void soundEffectsAreSilentWhileSoundIsOff() {
		GameScene scene = TestGame.start();
		SoundManager sound = scene.soundManager;
		// With the guide marked done, Start goes straight into play; for a new save the tutorial
		// test shows Start opening the tutorial.
		scene.saveDataManager.myData.isGuideOver = true;
		// The first toggle turns sound off, so after a whole won level none of the three sounds is
		// playing.
		TestGame.toggle("Sound");
		TestGame.click("Start");
		TestGame.play(scene);
		Assert.True(TestGame.shown("Win"));
		Assert.False(sound.buttonSound.isPlaying || sound.moveSound.isPlaying || sound.winSound.isPlaying);

		TestGame.click("WinMenu");
		TestGame.click("LevelBack");
		TestGame.click("PackageBack");
		// Back at the menu through the win, level and pack screens, the second toggle turns sound
		// on, and the same run leaves all three sounds playing.
		TestGame.toggle("Sound");
		TestGame.click("Start");
		TestGame.play(scene);
		Assert.True(sound.buttonSound.isPlaying && sound.moveSound.isPlaying && sound.winSound.isPlaying);
	}
}
