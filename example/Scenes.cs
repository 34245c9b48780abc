// The start's part of the engine: builds the scenes that the engine would load from its scene files,
// with every object, component and inspector field that the game's scripts read and never set.
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The game scene's main objects, for the start and the tests.
/// </summary>
public class GameScene {
	/// <summary>
	/// buildGame sets every field before returning. The two UpdateController fields are separate
	/// overlays, one opened from the main menu and one from the pack list.
	/// </summary>
	public SaveDataManager saveDataManager;
	public PackageDataController packageDataController;
	public TextureLoader textureLoader;
	public MusicManager musicManager;
	public SoundManager soundManager;
	public MainMenuController mainMenu;
	public PackageLayerController packageLayer;
	public LevelLayerController levelLayer;
	public GameController game;
	public PauseMenuController pauseMenu;
	public WinLayerController winLayer;
	public UpdateController mainUpdate;
	public UpdateController packageUpdate;
}

/// <summary>
/// Each build method only creates and wires objects. Program calls Engine.loadScene after the
/// build, so all references are in place before the scene is loaded.
/// </summary>
public static class Scenes {
	// the key the pack files are written and read with
	public const string packageKey = "blockpuzzle-key1";
	/// <summary>
	/// The same value is handed to both update overlays by updateOverlay.
	/// </summary>
	public const string versionFile = "/versions.json";

	/// <summary>
	/// The game: main menu shown, every other screen hidden; updateUrl is the update server.
	/// </summary>
	public static GameScene buildGame(string updateUrl) {
		GameScene scene = new GameScene();
		// Setting Android here makes GameController.startShowVidio take its Android branch, which
		// reaches the activity handler Program registers.
		Application.platform = RuntimePlatform.Android;

		// All managers share one active root object. In this scene, GetComponent on it finds any
		// of them.
		GameObject managers = node("Managers", null);
		scene.saveDataManager = managers.AddComponent<SaveDataManager>();
		scene.packageDataController = managers.AddComponent<PackageDataController>();
		LevelFileReader fileReader = managers.AddComponent<LevelFileReader>();
		scene.textureLoader = managers.AddComponent<TextureLoader>();
		PuzzleSolver puzzleSolver = managers.AddComponent<PuzzleSolver>();
		scene.soundManager = managers.AddComponent<SoundManager>();
		scene.musicManager = managers.AddComponent<MusicManager>();
		// The name must stay as is, because Program.activity finds this object by name to send
		// videoLoadOver.
		node("VidioAndroid", null).AddComponent<VidioAndroid>();

		// The save manager and the pack controller refer to each other. resetSaveData reads the
		// pack list through this reference.
		scene.saveDataManager.packageDataController = scene.packageDataController;
		scene.packageDataController.saveDataManager = scene.saveDataManager;
		// The same key is used by buildEncrypt, so packs written by the encrypt tool can be read
		// by the game.
		scene.packageDataController.key = packageKey;
		scene.textureLoader.saveData = scene.saveDataManager;
		scene.textureLoader.MainBack = Resources.Load("Theme/MainBack") as GameObject;
		// audio names each child after the part of the resource path after its first slash, so
		// Sound/button makes a child called button.
		scene.soundManager.buttonSound = audio(managers, "Sound/button");
		scene.soundManager.moveSound = audio(managers, "Sound/move");
		scene.soundManager.winSound = audio(managers, "Sound/win");
		scene.soundManager.tintOverSound = audio(managers, "Sound/tintOver");
		scene.musicManager.backGround = audio(managers, "Music/backGround1");

		// Templates is a hidden root, so the objects under it stay out of play. GameController
		// clones mapData and hintItem from here instead.
		GameObject templates = hidden("Templates", null);
		GameObject mapData = mapTemplate(templates);

		GameObject smallMapBlock = node("SmallMapBlock", templates);
		smallMapBlock.AddComponent<Image>();
		SmallMapBlockController smallMap = smallMapBlock.AddComponent<SmallMapBlockController>();
		smallMap.horizon2 = art("SmallMap/horizon2");
		smallMap.horizon3 = art("SmallMap/horizon3");
		smallMap.vertical2 = art("SmallMap/vertical2");
		smallMap.vertical3 = art("SmallMap/vertical3");
		smallMap.roleTexture = art("SmallMap/role");
		// The level button template carries its own small map back, three stars and two texts.
		// Each clone brings its own copies.
		GameObject levelButton = button("LevelButton", templates).gameObject;
		LevelButtonController levelButtonController = levelButton.AddComponent<LevelButtonController>();
		levelButtonController.smallMapBack = node("SmallMapBack", levelButton).AddComponent<Image>();
		levelButtonController.stars = new Image[] { image("Star1", levelButton), image("Star2", levelButton), image("Star3", levelButton) };
		levelButtonController.levelText = text("LevelNumber", levelButton);
		levelButtonController.bestText = text("LevelBest", levelButton);
		levelButtonController.SmallMapBlock = smallMapBlock;

		GameObject packageButton = button("PackageButton", templates).gameObject;
		// StarText and ClearText are created only as named children, and no field here keeps them.
		text("StarText", packageButton);
		text("ClearText", packageButton);
		GameObject lockedItem = button("LockedItem", templates).gameObject;
		text("StarNeed", lockedItem);
		// The lock is given an Animation, which Program.screen reports while it is playing.
		node("Lock", lockedItem).AddComponent<Animation>();

		GameObject hintItem = node("HintItem", templates);
		HintItemController hint = hintItem.AddComponent<HintItemController>();
		hint.solutionItemShortTexture = art("Hint/solutionItemShort");
		hint.solutionItemLongTexture = art("Hint/solutionItemLong");
		hint.solutionMoveTexture = art("Hint/solutionMove");
		node("HintBack", hintItem).AddComponent<SpriteRenderer>();
		node("HintDirection", hintItem).AddComponent<SpriteRenderer>();

		// screens
		GameObject mainObject = node("MainMenu", null);
		// MainMenu is made with node, so it is the one screen active at start. Every screen made
		// through screen starts inactive.
		scene.mainMenu = mainObject.AddComponent<MainMenuController>();
		GameObject packageObject = screen("Packages");
		scene.packageLayer = packageObject.AddComponent<PackageLayerController>();
		GameObject levelObject = screen("LevelScreen");
		scene.levelLayer = levelObject.AddComponent<LevelLayerController>();
		// The screen must be named Game, because Program.activity finds it by that name to send
		// vidioShowOver.
		GameObject gameObject = screen("Game");
		GameObject board = node("Board", gameObject);
		CellMapController cellMapController = board.AddComponent<CellMapController>();
		// Game is still inactive here, so GameController's OnEnable, which runs refreshScene and
		// reads many fields set below, cannot run before the wiring is done.
		scene.game = gameObject.AddComponent<GameController>();
		UIController ui = gameObject.AddComponent<UIController>();
		GameObject pauseObject = screen("Pause");
		scene.pauseMenu = pauseObject.AddComponent<PauseMenuController>();
		GameObject winObject = screen("Win");
		scene.winLayer = winObject.AddComponent<WinLayerController>();
		// The overlays read scene.mainMenu and scene.packageLayer, so they must be built after
		// those two controllers are added above.
		scene.mainUpdate = updateOverlay("MainUpdate", updateUrl, true, scene);
		scene.packageUpdate = updateOverlay("PackageUpdate", updateUrl, false, scene);

		MainMenuController mainMenu = scene.mainMenu;
		mainMenu.textureLoader = scene.textureLoader;
		mainMenu.startButton = button("Start", mainObject);
		mainMenu.levelButton = button("Levels", mainObject);
		// The toggle helper also returns the On and Off images through the out fields, for example
		// MusicOn and MusicOff under Music.
		mainMenu.musicToggle = toggle("Music", mainObject, out mainMenu.musicOn, out mainMenu.musicOff);
		mainMenu.soundToggle = toggle("Sound", mainObject, out mainMenu.soundOn, out mainMenu.soundOff);
		mainMenu.saveDataManager = scene.saveDataManager;
		mainMenu.packageController = scene.packageDataController;
		mainMenu.gameController = scene.game;
		mainMenu.packageLayerController = scene.packageLayer;
		mainMenu.updateController = scene.mainUpdate;
		mainMenu.soundManager = scene.soundManager;
		mainMenu.musicManager = scene.musicManager;

		PackageLayerController packageLayer = scene.packageLayer;
		packageLayer.textureLoader = scene.textureLoader;
		packageLayer.packageDataController = scene.packageDataController;
		packageLayer.saveData = scene.saveDataManager;
		packageLayer.mainMenuController = mainMenu;
		packageLayer.backButton = button("PackageBack", packageObject);
		// The pack list sits under an object with a ScrollRect. The level list below nests under a
		// plain LevelScroll object instead.
		packageLayer.scrollRect = node("PackageScroll", packageObject).AddComponent<ScrollRect>();
		packageLayer.scrollViewContent = node("PackageList", packageLayer.scrollRect.gameObject);
		packageLayer.PackageButton = packageButton;
		packageLayer.LockedItem = lockedItem;
		packageLayer.levelLayerController = scene.levelLayer;
		packageLayer.soundManager = scene.soundManager;
		packageLayer.updateController = scene.packageUpdate;
		packageLayer.musicManager = scene.musicManager;

		LevelLayerController levelLayer = scene.levelLayer;
		levelLayer.textureLoader = scene.textureLoader;
		levelLayer.packageDataController = scene.packageDataController;
		levelLayer.saveDataManager = scene.saveDataManager;
		// Both fields point at the same manager.
		levelLayer.saveData = scene.saveDataManager;
		levelLayer.fileReader = fileReader;
		levelLayer.LevelButton = levelButton;
		levelLayer.title = image("Title", levelObject);
		levelLayer.scrollViewContent = node("LevelList", node("LevelScroll", levelObject));
		levelLayer.backButton = button("LevelBack", levelObject);
		levelLayer.packageLayerController = packageLayer;
		levelLayer.gameController = scene.game;
		levelLayer.soundManager = scene.soundManager;

		GameController game = scene.game;
		// refreshScene instantiates the theme background under this object, so it lives inside the
		// Game screen.
		game.mainObject = gameObject;
		game.board = board.transform;
		game.mapData = mapData;
		game.hintItem = hintItem;
		game.saveDataManager = scene.saveDataManager;
		game.packageDataController = scene.packageDataController;
		game.fileReader = fileReader;
		game.textureLoader = scene.textureLoader;
		game.cellMapController = cellMapController;
		game.puzzleSolver = puzzleSolver;
		game.soundManager = scene.soundManager;
		game.winLayerController = scene.winLayer;
		game.pauseMenuController = scene.pauseMenu;
		SmallBack smallBack = node("SmallBack", gameObject).AddComponent<SmallBack>();
		smallBack.textureLoader = scene.textureLoader;
		smallBack.topBack = image("TopBack", smallBack.gameObject);
		smallBack.smallBack1 = image("SmallBack1", smallBack.gameObject);
		smallBack.smallBack2 = image("SmallBack2", smallBack.gameObject);
		smallBack.smallBack3 = image("SmallBack3", smallBack.gameObject);
		game.levelText = text("LevelText", gameObject);
		game.moveText = text("MoveText", gameObject);
		game.bestText = text("BestText", gameObject);
		ui.gameController = game;
		ui.nextButton = button("Next", gameObject);
		ui.perviousButton = button("Previous", gameObject);
		ui.hintButton = button("Hint", gameObject);
		ui.menuButton = button("Menu", gameObject);
		ui.refreshButton = button("Refresh", gameObject);
		ui.returnButton = button("Return", gameObject);
		// setLayerEnabled only switches these six. The tutorial OK, retry and video buttons stay
		// usable while the board is locked.
		game.layerButtons = new Button[] { ui.nextButton, ui.perviousButton, ui.hintButton, ui.menuButton, ui.refreshButton, ui.returnButton };
		// These panels start hidden. refreshScene shows the tutorial only while the save's guide
		// flag is unset, and the retry and video panels are opened by other calls.
		game.tutorialObject = hidden("Tutorial", gameObject);
		ui.tutorialOKButton = button("TutorialOK", game.tutorialObject);
		game.retryObject = hidden("RetryPanel", gameObject);
		ui.retryButton2 = button("Retry", game.retryObject);
		game.vidioObject = hidden("VideoOffer", gameObject);
		ui.videoButton = button("Video", game.vidioObject);

		PauseMenuController pauseMenu = scene.pauseMenu;
		pauseMenu.textureLoader = scene.textureLoader;
		pauseMenu.backImage = image("PauseBack", pauseObject);
		pauseMenu.resumeButton = button("Resume", pauseObject);
		pauseMenu.levelButton = button("PauseLevels", pauseObject);
		pauseMenu.exitButton = button("Exit", pauseObject);
		pauseMenu.musicToggle = toggle("PauseMusic", pauseObject, out pauseMenu.musicOn, out pauseMenu.musicOff);
		pauseMenu.soundToggle = toggle("PauseSound", pauseObject, out pauseMenu.soundOn, out pauseMenu.soundOff);
		pauseMenu.saveDataManager = scene.saveDataManager;
		pauseMenu.gameController = game;
		pauseMenu.packageLayerController = packageLayer;
		pauseMenu.mainMenuController = mainMenu;
		pauseMenu.soundManager = scene.soundManager;
		pauseMenu.musicManager = scene.musicManager;

		WinLayerController winLayer = scene.winLayer;
		winLayer.textureLoader = scene.textureLoader;
		winLayer.backImage = image("WinBack", winObject);
		// The win stars are kept as whole objects rather than images, so the win layer can show or
		// hide each one.
		winLayer.stars = new GameObject[] { image("WinStar1", winObject).gameObject, image("WinStar2", winObject).gameObject, image("WinStar3", winObject).gameObject };
		winLayer.moveText = text("WinMoves", winObject);
		winLayer.bestText = text("WinBest", winObject);
		winLayer.menuButton = button("WinMenu", winObject);
		winLayer.refreshButton = button("WinRefresh", winObject);
		winLayer.nextButton = button("WinNext", winObject);
		winLayer.saveData = scene.saveDataManager;
		winLayer.gameController = game;
		winLayer.levelLayerController = levelLayer;
		winLayer.packageLayerController = packageLayer;
		winLayer.packageDataController = scene.packageDataController;
		winLayer.soundManager = scene.soundManager;
		return scene;
	}

	// one update overlay with its error menu; the downloads land where the game reads them
	static UpdateController updateOverlay(string name, string updateUrl, bool isMainMenu, GameScene scene) {
		// Each overlay is a hidden root of its own, with a progress text, a state text and a
		// hidden error menu.
		GameObject overlay = screen(name);
		UpdateController update = overlay.AddComponent<UpdateController>();
		// The URL comes from Program: the UPDATE_URL environment variable, or a local address when
		// it is unset.
		update.upyunUrl = updateUrl;
		update.isMainMenu = isMainMenu;
		update.versionFile = versionFile;
		update.dataFilePath = "/dataFiles";
		update.packageItemPath = "/packageItems";
		update.musicPath = "/music";
		update.packagesPath = "/packages";
		update.processText = text("Progress", overlay);
		update.stateText = text("State", overlay);
		// TryAgain and Cancel sit inside the error menu, so they stay out of sight until that menu
		// is activated.
		update.errorMenu = hidden("ErrorMenu", overlay);
		update.errorButton = button("TryAgain", update.errorMenu);
		update.cancelButton = button("Cancel", update.errorMenu);
		update.mainMenuController = scene.mainMenu;
		update.packageLayerController = scene.packageLayer;
		update.musicManager = scene.musicManager;
		update.packageDataController = scene.packageDataController;
		update.textureLoader = scene.textureLoader;
		update.saveData = scene.saveDataManager;
		update.soundManager = scene.soundManager;
		return update;
	}

	/// <summary>
	/// The pack data tool's scene: PackageData/N.txt to N.bytes for packs firstIndex on.
	/// </summary>
	public static PackageDataCreator buildEncrypt(int packageCount, int firstIndex) {
		// The encrypt scene is a single root object. Program runs one frame after loading it and
		// then exits.
		PackageDataCreator creator = node("PackageDataCreator", null).AddComponent<PackageDataCreator>();
		creator.key = packageKey;
		creator.packageCount = packageCount;
		creator.firstIndex = firstIndex;
		return creator;
	}

	/// <summary>
	/// The solver timing tool's scene, over the level numbers index to overIndex.
	/// </summary>
	public static SolutionTimeCounter buildTiming(int index, int overIndex) {
		// The timing scene builds only what the solver needs: no pack controller, screens or
		// sound, and the cell map lives on Managers rather than on a board.
		GameObject managers = node("Managers", null);
		SaveDataManager saveDataManager = managers.AddComponent<SaveDataManager>();
		TextureLoader textureLoader = managers.AddComponent<TextureLoader>();
		textureLoader.saveData = saveDataManager;
		GameObject templates = hidden("Templates", null);
		GameObject mapData = mapTemplate(templates);

		SolutionTimeCounter counter = node("SolutionTimeCounter", null).AddComponent<SolutionTimeCounter>();
		counter.fileReader = managers.AddComponent<LevelFileReader>();
		counter.puzzleSolver = managers.AddComponent<PuzzleSolver>();
		counter.cellMapController = managers.AddComponent<CellMapController>();
		counter.mapData = mapData;
		counter.index = index;
		counter.overIndex = overIndex;
		return counter;
	}

	// the level's map data with its block template
	static GameObject mapTemplate(GameObject templates) {
		// The game and timing scenes share this template. Every block has a cell width of 100, and
		// MapDataController builds its blocks from Block.
		GameObject block = node("Block", templates);
		block.AddComponent<SpriteRenderer>();
		block.AddComponent<BlockController>().cellWidth = 100;
		GameObject mapData = node("MapData", templates);
		mapData.AddComponent<MapDataController>().Block = block;
		return mapData;
	}

	/// <summary>
	/// The transform is parented without keeping world position, so the child keeps its local
	/// values. A null parent leaves the object at the root.
	/// </summary>
	static GameObject node(string name, GameObject parent) {
		GameObject obj = new GameObject(name);
		if (parent != null) {
			obj.transform.SetParent(parent.transform, false);
		}
		return obj;
	}

	static GameObject screen(string name) {
		return hidden(name, null);
	}

	/// <summary>
	/// Only the object itself is deactivated. Its children keep activeSelf true but are inactive in
	/// the hierarchy, and Program.describe skips the whole branch because it checks activeSelf on
	/// the hidden object first.
	/// </summary>
	static GameObject hidden(string name, GameObject parent) {
		GameObject obj = node(name, parent);
		obj.SetActive(false);
		return obj;
	}

	static Image image(string name, GameObject parent) {
		return node(name, parent).AddComponent<Image>();
	}

	static Text text(string name, GameObject parent) {
		return node(name, parent).AddComponent<Text>();
	}

	static Button button(string name, GameObject parent) {
		GameObject obj = node(name, parent);
		// Each button gets an Image beside it, which Program.describe reports as hidden or by its
		// sprite.
		obj.AddComponent<Image>();
		return obj.AddComponent<Button>();
	}

	static Toggle toggle(string name, GameObject parent, out Image on, out Image off) {
		GameObject obj = node(name, parent);
		Toggle toggle = obj.AddComponent<Toggle>();
		// Toggles start on, so music and sound read as on until a controller sets them from the
		// save.
		toggle.isOn = true;
		on = image(name + "On", obj);
		off = image(name + "Off", obj);
		return toggle;
	}

	static AudioSource audio(GameObject parent, string clip) {
		// With no slash, IndexOf returns -1 and the whole path becomes the name. A resource that
		// is missing or not a clip leaves clip null, and describe skips it.
		AudioSource source = node(clip.Substring(clip.IndexOf('/') + 1), parent).AddComponent<AudioSource>();
		source.clip = Resources.Load(clip) as AudioClip;
		return source;
	}

	static Texture2D art(string path) {
		// Gives null when the resource is missing or is not a Texture2D.
		return Resources.Load(path) as Texture2D;
	}
}
