/*
 * Shows one button per level of the current package, each with the player's best value, stars and
 * a block preview. A tap switches to the game, and the back button returns to the package list.
 * Start builds the list the first time; OnEnable rebuilds it on later activations and reads
 * curPackage again, so a changed package is shown. A level button stores the chosen level in the
 * save data before the game view opens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelLayerController : MonoBehaviour
{
    public TextureLoader textureLoader;
    public PackageDataController packageDataController;
    public SaveDataManager saveDataManager;
    public LevelFileReader fileReader;
    public GameObject LevelButton;
    public GameObject scrollViewContent;
    public Button backButton;
    public PackageLayerController packageLayerController;
    public SaveDataManager saveData;
    public GameController gameController;
    public int packageId;
    private ArrayList levelButtons;
    private bool isStart = false;
    public GameObject backGround;
    public Image title;

    public SoundManager soundManager;
    void Awake()
    {
        // Awake runs once, so repeated enabling of the layer never adds extra back listeners.
        backButton.onClick.AddListener(() => {
            backCB();
        });
    }
	// Use this for initialization
	void Start ()
    {
        isStart = true;
        packageId = saveDataManager.myData.curPackage;
        levelButtons = new ArrayList();
        //加载当前package内关卡信息
        initLevels();
        backGround = Instantiate(textureLoader.LevelBack, this.gameObject.transform);
        title.sprite = Sprite.Create(textureLoader.levelTitle,
            new Rect(0, 0,
            textureLoader.levelTitle.width, textureLoader.levelTitle.height),
            new Vector2(0.5f, 0.5f));
        title.SetNativeSize();
       
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
    void OnEnable()
    {
        // On the first activation OnEnable runs before Start, while levelButtons is still null.
        // The isStart check leaves that first build to Start.
        if (isStart)
        {
            refreshLayer();
        }
    }
    void refreshLayer()
    {
        packageId = saveDataManager.myData.curPackage;
        // Old buttons are destroyed and the list is cleared before rebuilding so no button is
        // duplicated. The background and title are then rebuilt from textureLoader the same way
        // Start does.
        foreach (GameObject button in levelButtons)
        {
            Destroy(button);
        }
        levelButtons.Clear();
        initLevels();
        Destroy(backGround);
        backGround = Instantiate(textureLoader.LevelBack, this.gameObject.transform);
        title.sprite = Sprite.Create(textureLoader.levelTitle,
            new Rect(0, 0,
            textureLoader.levelTitle.width, textureLoader.levelTitle.height),
            new Vector2(0.5f, 0.5f));
        title.SetNativeSize();
    }

    void initLevels()
    {
        // packageId is 1-based, so the package list is indexed with packageId−1.
        int levelCount = packageDataController.packages[packageId - 1].levelCount;
        for (int i = 0; i < levelCount; i++)
        {
            GameObject levelButton = Instantiate(LevelButton,scrollViewContent.transform, false);
            levelButtons.Add(levelButton);
            initLevelButton(levelButton, i);
            Button button = levelButton.GetComponent<Button>();
            // A separate copy per iteration is needed: a C# for loop shares one i across
            // iterations, so capturing i would give every button the final value.
            int levelId = i + 1;
            button.onClick.AddListener(() => {
                levelButtonCB(levelId);
            });
        }
        RectTransform rect = scrollViewContent.GetComponent<RectTransform>();
        // The content height is 108 per button plus a 10 gap between neighbours; 5 levels give
        // 540+40=580.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, 108 * levelCount + (levelCount - 1) * 10);
    }
    void initLevelButton(GameObject levelButton, int index)
    {

        LevelButtonController levelButtonController = levelButton.GetComponent<LevelButtonController>();
        // index is 0-based in the save lists, while the level shown and the package lookups use
        // index+1.
        int best = saveDataManager.myData.packageList[packageId-1].levelList[index].best;
        int starCount = saveDataManager.myData.packageList[packageId-1].levelList[index].starCount;
        // The package's level number is converted into a difficulty and a level within that
        // difficulty, which is how the file reader counts.
        ArrayList blocks = fileReader.getPuzzleDataFromDifficultAndLevel(packageDataController.getDifficultWithPackage(packageId, index+1), packageDataController.getLevelWithPackage(packageId, index + 1)).blocks;
        levelButtonController.initLevelButton(index+1, best, starCount, blocks);
    }

    void backCB()
    {
        soundManager.playButtonSound();
        this.gameObject.SetActive(false);
        packageLayerController.gameObject.SetActive(true);
    }
    void levelButtonCB(int levelId)
    {
        soundManager.playButtonSound();
        // The chosen level is written and saved before this layer hides and the game view is
        // shown.
        saveData.myData.curLevel = levelId;
        saveData.save();
        this.gameObject.SetActive(false);
        gameController.mainObject.gameObject.SetActive(true);
    }
}
