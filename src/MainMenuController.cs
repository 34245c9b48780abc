/*
 * Runs the main menu. Awake caps the frame rate at 60 and, on Android, notifies the activity.
 * Start wires the buttons and toggles, creates the background, restores the saved music and sound
 * settings, and may open the update panel with menu input turned off. Later activations rebuild
 * the background and restore the settings again. The music and sound handlers keep the toggle,
 * icons, manager and saved flag in step and save on each call.
 */
using UnityEngine;
using UnityEngine.UI;
public class MainMenuController : MonoBehaviour
{
    public TextureLoader textureLoader;
    public Button startButton;
    public Button levelButton;
    public Toggle musicToggle;
    public Toggle soundToggle;
    public Image musicOn;
    public Image musicOff;
    public Image soundOn;
    public Image soundOff;
    public GameObject backGround;

    public SaveDataManager saveDataManager;
    public PackageDataController packageController;
    public GameController gameController;
    public PackageLayerController packageLayerController;
    public UpdateController updateController;
    public SoundManager soundManager;
    public MusicManager musicManager;

    private bool isStart = false;

    void Awake()
    {
		Application.targetFrameRate = 60;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Runs only on Android, where it calls awakeEvent on the current Unity activity
            // through JNI.
            AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("awakeEvent");
        }
    }
    // Use this for initialization
    void Start ()
    {
        isStart = true;
        startButton.onClick.AddListener(() => {
            startCB();
        });

        levelButton.onClick.AddListener(() => {
            levelCB();
        });

        musicToggle.onValueChanged.AddListener((isOn) => {
            musicCB(isOn);
        });

        soundToggle.onValueChanged.AddListener((isOn) => {
            soundCB(isOn);
        });
        backGround = Instantiate(textureLoader.MainBack,this.gameObject.transform);
        // Applying the saved states sets the toggles, the icons and the managers, and it saves again.
        musicCB(saveDataManager.myData.isMusicOn);
        soundCB(saveDataManager.myData.isSoundOn);

        // While an update runs, the menu's buttons and toggles stop responding and the update
        // panel is shown over them.
        if (saveDataManager.myData.isGameUpdateAwake)
        {
            setLayerEnabled(false);
            updateController.gameObject.SetActive(true);
            updateController.startUpdate();
        }
        if (saveDataManager.myData.isMusicOn)
        {
            musicManager.playBackGround();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void setLayerEnabled(bool isEnabled)
    {
        // Only the components are disabled, not their objects, so the controls stay visible but
        // ignore input.
        startButton.enabled = isEnabled;
        levelButton.enabled = isEnabled;
        musicToggle.enabled = isEnabled;
        soundToggle.enabled = isEnabled;
    }
    void OnEnable()
    {
        // The first OnEnable comes before Start, so this refresh is left to Start until isStart is
        // set.
        if (isStart)
        {
            Destroy(backGround);
            backGround = Instantiate(textureLoader.MainBack, this.gameObject.transform);
            musicCB(saveDataManager.myData.isMusicOn);
            soundCB(saveDataManager.myData.isSoundOn);
        }
    }

    void startCB()
    {
        soundManager.playButtonSound();
        gameController.mainObject.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }
    void levelCB()
    {
        soundManager.playButtonSound();
        packageLayerController.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }
    void musicCB(bool isOn)
    {
        musicManager.setMusicEnabled(isOn);
        // Setting isOn raises onValueChanged only when the value changes. A restored setting may
        // therefore run this method once more, with the same value, before it returns.
        musicToggle.isOn = isOn;
        musicOn.enabled = isOn;
        musicOff.enabled = !isOn;
        saveDataManager.myData.isMusicOn = isOn;
        // Saves on every call, including when Start or OnEnable only restore the stored value.
        saveDataManager.save();
    }
    void soundCB(bool isOn)
    {
        soundManager.setSoundEnabled(isOn);
        soundToggle.isOn = isOn;
        soundOn.enabled = isOn;
        soundOff.enabled = !isOn;
        saveDataManager.myData.isSoundOn = isOn;
        saveDataManager.save();
    }
}
