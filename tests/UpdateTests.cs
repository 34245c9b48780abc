/*
 * Serves update folders over local HTTP with FolderServer and checks what the content update
 * downloads and how failure is handled. In the first test, tapping the locked pack with 9 stars
 * runs the update. The update adds packs 3 and 4, writes versions.json under persistentDataPath,
 * sets isGameUpdateAwake and unlocks pack 2. Later restarts on the same save check the main menu's
 * update and a newer versions.json built in a temp folder. The second test starts with an address
 * no server answers, then switches scene.packageUpdate.url to an error reply and finally to the
 * update folder, using the error menu's Cancel and TryAgain.
 */
using UnityEngine;
using System.IO;
using Xunit;

// the content update against the update server's stand-in, and the art and music it brings
public class UpdateTests {
	[Fact]
	public void unlockingPackTwoDownloadsPacksArtAndMusic() {
		using FolderServer server = new FolderServer(FolderServer.updateServerFolder());
		// The game gets the server's URL, so its update check reaches the served folder.
		GameScene scene = TestGame.start(server.url);
		// 9 stars is enough for pack 2 now and for pack 3 further down.
		scene.saveDataManager.myData.packageList[0].starCount = 9;
		TestGame.click("Levels");
		TestGame.click("LockedItem(Clone)");
		// The download runs over frames, so three seconds pass before the checks.
		Engine.runSeconds(3);
		Assert.False(TestGame.shown("PackageUpdate"));
		Assert.Equal(4, scene.packageDataController.packages.Count);
		// packages[3] is pack 4, which comes only from the download.
		Assert.Equal(12, scene.packageDataController.packages[3].unLockStar);
		Assert.True(File.Exists(Application.persistentDataPath + "/versions.json"));
		Assert.True(scene.saveDataManager.myData.isGameUpdateAwake);
		Assert.False(scene.saveDataManager.myData.packageList[1].isLocked);
		Assert.True(scene.saveDataManager.myData.packageList[2].isLocked);
		Assert.Equal("PackageButtons/packageItemBack3", TestGame.artName("LockedItem(Clone)"));
		// Packs 3 and 4 both stay locked; nth = 2 reaches the second locked item.
		Assert.Equal("PackageButtons/packageItemBack4", TestGame.artName("LockedItem(Clone)", 2));
		Assert.Equal(2, scene.musicManager.musicCount);

		// pack 3 opens with enough stars and plays on the downloaded theme
		TestGame.click("LockedItem(Clone)");
		// The earlier tap unlocked pack 3, and nth = 3 opens it.
		TestGame.click("PackageButton(Clone)", 3);
		Assert.Equal("Theme/Theme2/levelTitle1", TestGame.artName("Title"));
		scene.saveDataManager.myData.isGuideOver = true;
		TestGame.click("LevelButton(Clone)");
		Assert.Equal("Theme/Theme2/topback1", TestGame.artName("TopBack"));
		// The level's block art comes from the downloaded Theme2.
		Assert.Equal("Theme/Theme2/h2-1", GameObject.Find("Block1").GetComponent<SpriteRenderer>().sprite.name);

		// the next start checks from the main menu and closes at once
		GameScene next = TestGame.restart(Application.persistentDataPath, server.url);
		Engine.runSeconds(2);
		// stateText keeps its checking message after the panel closes, and the start button is
		// enabled again.
		Assert.Equal("Version checking...", next.mainUpdate.stateText.text);
		Assert.False(TestGame.shown("MainUpdate"));
		Assert.True(next.mainMenu.startButton.enabled);
		// The same server has nothing newer, so four packs remain.
		Assert.Equal(4, next.packageDataController.packages.Count);

		// a newer version with a third theme brings packs 5 and 6 and that theme
		string folder = FolderServer.updateServerFolder();
		string newer = Path.Combine(Path.GetTempPath(), "blocks-newer-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(newer + "/dataFiles");
		Directory.CreateDirectory(newer + "/packages/Android");
		// Packs 5 and 6 copy the bytes of packs 3 and 4, and theme3 copies theme2, so only
		// versions.json is new content.
		File.Copy(folder + "/dataFiles/3.bytes", newer + "/dataFiles/5.bytes");
		File.Copy(folder + "/dataFiles/4.bytes", newer + "/dataFiles/6.bytes");
		File.Copy(folder + "/packages/Android/theme2", newer + "/packages/Android/theme3");
		// versionId 2, with data entries 3 to 6 and themes 2 and 3, leads the update to fetch
		// packs 5 and 6 and theme3, as the asserts show.
		File.WriteAllText(newer + "/versions.json", "{\"versionId\":2,\"packageCount\":3,\"packageItemVersion\":1,\"musicVersion\":1,"
			+ "\"packageVersions\":[{\"packageName\":\"theme2\",\"version\":1},{\"packageName\":\"theme3\",\"version\":1}],"
			+ "\"packageDataVersions\":[{\"packageName\":\"3\",\"version\":1},{\"packageName\":\"4\",\"version\":1},"
			+ "{\"packageName\":\"5\",\"version\":1},{\"packageName\":\"6\",\"version\":1}]}");
		using FolderServer newerServer = new FolderServer(newer);
		GameScene third = TestGame.restart(Application.persistentDataPath, newerServer.url);
		Engine.runSeconds(2);
		Assert.False(TestGame.shown("MainUpdate"));
		Assert.Equal(6, third.packageDataController.packages.Count);
		// Downloaded themes are saved under persistentDataPath/packages.
		Assert.True(File.Exists(Application.persistentDataPath + "/packages/theme3"));
	}

	[Fact]
	public void failedUpdateOffersTryAgainAndCancel() {
		// start uses TestGame.noServer, which no server here answers, so the update fails.
		GameScene scene = TestGame.start();
		scene.saveDataManager.myData.packageList[0].starCount = 3;
		TestGame.click("Levels");
		TestGame.click("LockedItem(Clone)");
		Engine.runSeconds(1);
		Assert.True(TestGame.shown("ErrorMenu"));
		TestGame.click("Cancel");
		Assert.False(TestGame.shown("PackageUpdate"));
		// Cancel closes the update and leaves pack 2 locked.
		Assert.True(scene.saveDataManager.myData.packageList[1].isLocked);

		// the pack screen takes taps again; a storage error reply opens the same menu
		string errorFolder = Path.Combine(Path.GetTempPath(), "blocks-error-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(errorFolder);
		// This versions.json holds a msg and code reply instead of version data.
		File.WriteAllText(errorFolder + "/versions.json", "{\"msg\":\"sign error\",\"code\":\"40100005\",\"id\":\"1\"}");
		using FolderServer storageError = new FolderServer(errorFolder);
		// Changing packageUpdate.url redirects the next check without a restart.
		scene.packageUpdate.url = storageError.url;
		// the next check shows no error menu until it fails
		EventSystem.click("LockedItem(Clone)");
		Assert.False(TestGame.shown("ErrorMenu"));
		Engine.runSeconds(1);
		Assert.True(TestGame.shown("ErrorMenu"));

		// try again once the update server runs
		using FolderServer server = new FolderServer(FolderServer.updateServerFolder());
		scene.packageUpdate.url = server.url;
		// TryAgain reruns the update against the new URL, and three seconds allow the download.
		TestGame.click("TryAgain");
		Engine.runSeconds(3);
		Assert.False(TestGame.shown("PackageUpdate"));
		Assert.False(scene.saveDataManager.myData.packageList[1].isLocked);
		// Back on the pack screen reaches the main menu, showing that taps work again after the
		// error.
		TestGame.click("PackageBack");
		Assert.True(TestGame.shown("MainMenu"));
	}
}
