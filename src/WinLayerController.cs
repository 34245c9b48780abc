/*
 * Shows the level-complete screen: a random background from the texture loader, up to three stars,
 * the move count and the puzzle's best, with buttons to return to the level list, replay or
 * advance. Unity calls OnEnable before Start, so Start draws the first showing and OnEnable
 * redraws later re-activations.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLayerController : MonoBehaviour {
	public TextureLoader textureLoader;
	public Image backImage;
	public GameObject[] stars;
	public Text moveText;
	public Text bestText;
	public Button menuButton;
	public Button refreshButton;
	public Button nextButton;
	public SaveDataManager saveData;
	public GameController gameController;
	public LevelLayerController levelLayerController;
	public PackageLayerController packageLayerController;
	public PackageDataController packageDataController;
	public SoundManager soundManager;

	public int moveCount;
	public int best;
	public int starCount;
	private bool isStart;
	void Awake() {
		menuButton.onClick.AddListener(() => {
			this.menuCB();
		});
		refreshButton.onClick.AddListener(() => {
			this.refreshCB();
		});
		nextButton.onClick.AddListener(() => {
			this.nextCB();
		});
	}
	void Start () {
		isStart = true;
		soundManager.playWinSound();
		refreshLayer();
	}

	void Update () {
	}

	void OnEnable() {
		if (isStart) {
			// Frees the sprite the previous refreshLayer built with Sprite.Create, since every
			// showing creates a new one.
			Destroy(backImage.sprite);
			soundManager.playWinSound();
			refreshLayer();
		}
	}

	void refreshLayer() {
		var texture = TextureLoader.getRandTextureFromArray(textureLoader.winBack);
		backImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		backImage.SetNativeSize();
		for (var i = 0; i < 3; i++) {
			// Stars whose index is below starCount are shown, e.g. starCount 2 shows stars 0 and
			// 1.
			stars[i].gameObject.SetActive(i < starCount);
		}
		moveText.text = string.Empty + moveCount;
		// Reads the best from the current puzzle data, not from the best field.
		bestText.text = string.Empty + gameController.curPuzzleData.best;
	}

	private void menuCB() {
		soundManager.playButtonSound();
		levelLayerController.gameObject.SetActive(true);
		gameController.mainObject.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	private void refreshCB() {
		soundManager.playButtonSound();
		gameController.refreshScene(true, false);
		gameObject.SetActive(false);
	}

	private void nextCB() {
		soundManager.playButtonSound();
		// curPackage is treated as 1-based here. In a 20-level package, curLevel 20 returns to the
		// package layer, while curLevel 7 becomes 8 and is saved before the scene reloads.
		if (saveData.myData.curLevel >= packageDataController.packages[saveData.myData.curPackage - 1].levelCount) {
			packageLayerController.gameObject.SetActive(true);
			gameController.mainObject.gameObject.SetActive(false);
			gameObject.SetActive(false);
		} else {
			saveData.myData.curLevel ++;
			saveData.save();
			gameController.refreshScene(false, false);
			gameObject.SetActive(false);
		}
	}
}
