/*
 * Drives the menus through TestGame's clicks and toggles on a fresh save, then checks what each
 * screen shows and what the save records. Each test starts its own run. State carries from step to
 * step through the save data in scene.saveDataManager.myData, which the tests set directly before
 * a click to choose levels, stars or flags. The first and fourth tests check that the main menu
 * and pause menu music toggles stay in step through that save, including across a restart on the
 * same persistentDataPath. The others cover the pack screen's counters and lock, the level list's
 * buttons, and the win screen's replay, next and menu paths.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Xunit;

// the menus and screens
public class ScreenTests {
	[Fact]
	public void mainMenuOpensTheScreensAndKeepsTheAudioSettings() {
		GameScene scene = TestGame.start();
		// TestGame records each method name passed to the Android activity, so this checks that
		// the awake call went out at launch.
		Assert.Contains("awakeEvent", TestGame.activityCalls);
		Assert.True(TestGame.shown("MainBack(Clone)"));
		Assert.True(scene.musicManager.backGround.isPlaying);

		TestGame.toggle("Music");
		// Muting swaps the icons: the musicOn image is disabled and musicOff is enabled.
		Assert.True(scene.musicManager.backGround.mute);
		Assert.False(scene.mainMenu.musicOn.enabled);
		Assert.True(scene.mainMenu.musicOff.enabled);
		TestGame.toggle("Sound");
		Assert.False(scene.mainMenu.soundOn.enabled);
		// Both toggles write through to the save data, which is what a later run reads back.
		Assert.False(scene.saveDataManager.myData.isMusicOn);
		Assert.False(scene.saveDataManager.myData.isSoundOn);

		TestGame.click("Levels");
		Assert.True(TestGame.shown("Packages"));
		Assert.False(TestGame.shown("MainMenu"));
		TestGame.click("PackageBack");
		// Setting curLevel before Start chooses which level opens, so the level text then reads 3.
		scene.saveDataManager.myData.curLevel = 3;
		TestGame.click("Start");
		Assert.True(TestGame.shown("Game"));
		Assert.Equal("3", TestGame.text("LevelText"));

		// the next start shows the saved state: one tap turns music on again
		scene = TestGame.restart(Application.persistentDataPath);
		TestGame.toggle("Music");
		Assert.True(scene.saveDataManager.myData.isMusicOn);
		Assert.True(scene.mainMenu.musicOn.enabled);
	}

	[Fact]
	public void packScreenShowsStarsAndUnlocksWithEnoughStars() {
		GameScene scene = TestGame.start();
		TestGame.click("Levels");
		// A fresh save shows zero on each counter; the 3 needed by StarNeed is the star count set
		// further down to open the lock.
		Assert.Equal("0/12", TestGame.text("StarText"));
		Assert.Equal("0/4", TestGame.text("ClearText"));
		Assert.Equal("0/3", TestGame.text("StarNeed"));
		Assert.Equal("PackageButtons/packageItemBack2", TestGame.artName("LockedItem(Clone)"));
		// No lock animation plays while the star count is short.
		Assert.Null(GameObject.Find("Lock").GetComponent<Animation>().playing);

		// Tapping a locked pack without enough stars leaves it shown and starts no update.
		TestGame.click("LockedItem(Clone)");
		Assert.True(TestGame.shown("LockedItem(Clone)"));
		Assert.False(TestGame.shown("PackageUpdate"));

		// enough stars, and the content update has run before: the lock opens
		scene.saveDataManager.myData.packageList[0].starCount = 3;
		scene.saveDataManager.myData.isGameUpdateAwake = true;
		TestGame.click("PackageBack");
		TestGame.click("Levels");
		// The lock animation starts only after the pack screen is reopened, so the test leaves and
		// enters again once stars and the update flag are set.
		Assert.Equal("jiesuo", GameObject.Find("Lock").GetComponent<Animation>().playing);
		TestGame.click("LockedItem(Clone)");
		Assert.False(TestGame.shown("LockedItem(Clone)"));
		Assert.False(scene.saveDataManager.myData.packageList[1].isLocked);

		// nth = 2 picks the second pack button, and both curPackage and the title art follow that
		// index.
		TestGame.click("PackageButton(Clone)", 2);
		Assert.Equal(2, scene.saveDataManager.myData.curPackage);
		Assert.True(TestGame.shown("LevelScreen"));
		Assert.Equal("Theme/Theme1/levelTitle2", TestGame.artName("Title"));
	}

	[Fact]
	public void levelScreenShowsEachLevelAndOpensIt() {
		GameScene scene = TestGame.start();
		// isGuideOver skips the tutorial, so opening a level goes straight into play.
		scene.saveDataManager.myData.isGuideOver = true;
		scene.saveDataManager.myData.packageList[0].levelList[1].best = 5;
		scene.saveDataManager.myData.packageList[0].levelList[1].starCount = 2;
		TestGame.click("Levels");
		TestGame.click("PackageButton(Clone)");
		LevelButtonController[] buttons = GameObject.Find("LevelList").GetComponentsInChildren<LevelButtonController>();
		Assert.Equal(4, buttons.Length);
		LevelButtonController second = buttons[1];
		Assert.Equal("2", second.levelText.text);
		Assert.Equal("5", second.bestText.text);
		// The best of 5 and two of three stars set on levelList[1] show on the second button.
		Assert.Equal(new[] { true, true, false }, second.stars.Select(star => star.gameObject.activeSelf));
		// level 2 of the level file holds six blocks
		Assert.Equal(6, second.smallMapBack.GetComponentsInChildren<SmallMapBlockController>().Length);

		// nth = 2 opens level 2 and closes the level screen.
		TestGame.click("LevelButton(Clone)", 2);
		Assert.Equal(2, scene.saveDataManager.myData.curLevel);
		Assert.Equal("2", TestGame.text("LevelText"));
		Assert.False(TestGame.shown("LevelScreen"));
	}

	[Fact]
	public void pauseMenuResumesLeavesAndSwitchesAudio() {
		GameScene scene = TestGame.startLevel();
		TestGame.click("Menu");
		Assert.True(scene.game.isPause);
		Assert.StartsWith("Theme/Theme1/pauseBack", TestGame.artName("PauseBack"));
		// While the pause menu is open the Hint button is disabled, until Resume turns it back on.
		Assert.False(GameObject.Find("Hint").GetComponent<Button>().enabled);
		// The pause toggle mutes and writes isMusicOn, the same save field the main menu toggle
		// uses.
		TestGame.toggle("PauseMusic");
		Assert.True(scene.musicManager.backGround.mute);
		Assert.False(scene.saveDataManager.myData.isMusicOn);
		TestGame.click("Resume");
		Assert.False(TestGame.shown("Pause"));
		Assert.False(scene.game.isPause);
		Assert.True(GameObject.Find("Hint").GetComponent<Button>().enabled);

		TestGame.click("Menu");
		TestGame.click("PauseLevels");
		Assert.True(TestGame.shown("Packages"));
		Assert.False(TestGame.shown("Game"));
		TestGame.click("PackageBack");
		TestGame.click("Start");
		// Leaving through the pack screen and starting again clears the pause flag.
		Assert.False(scene.game.isPause);
		TestGame.click("Menu");
		TestGame.click("Exit");
		Assert.True(TestGame.shown("MainMenu"));
		Assert.False(TestGame.shown("Game"));

		// each menu's toggle follows what the other saved: one tap always switches
		TestGame.toggle("Music");
		Assert.True(scene.saveDataManager.myData.isMusicOn);
		TestGame.click("Start");
		TestGame.click("Menu");
		TestGame.toggle("PauseMusic");
		Assert.False(scene.saveDataManager.myData.isMusicOn);
	}

	[Fact]
	public void winScreenShowsTheResultAndMovesOn() {
		GameScene scene = TestGame.startLevel();
		// play runs the solver's moves and returns their count, which the win screen shows as the
		// move total.
		int moves = TestGame.play(scene);
		Assert.True(TestGame.shown("Win"));
		Assert.Equal("" + moves, TestGame.text("WinMoves"));
		Assert.Equal("2", TestGame.text("WinBest"));
		Assert.True(TestGame.shown("WinStar3"));

		// Refresh replays the same level with the move counter back at 0.
		TestGame.click("WinRefresh");
		Assert.False(TestGame.shown("Win"));
		Assert.Equal("0", TestGame.text("MoveText"));
		TestGame.play(scene);
		// Next after level 1 opens level 2.
		TestGame.click("WinNext");
		Assert.Equal("2", TestGame.text("LevelText"));
		TestGame.play(scene);
		TestGame.click("WinMenu");
		Assert.True(TestGame.shown("LevelScreen"));
		Assert.False(TestGame.shown("Game"));

		// after the pack's last level, next opens the pack screen
		TestGame.click("LevelButton(Clone)", 4);
		TestGame.play(scene);
		TestGame.click("WinNext");
		Assert.True(TestGame.shown("Packages"));
		Assert.Equal(4, scene.saveDataManager.myData.curLevel);
	}
}
