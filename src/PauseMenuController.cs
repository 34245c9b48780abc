/*
 * Runs the pause overlay: each time it is shown it picks a random background and reapplies the
 * saved music and sound settings. Resume restarts play in place, while the level and exit buttons
 * hide the game's main object and open the package layer or the main menu. The toggles apply and
 * persist the music and sound settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuController : MonoBehaviour {
	public TextureLoader textureLoader;
	//暂停菜单背景图
	public Image backImage;
	//继续按钮
	public Button resumeButton;
	//图包按钮
	public Button levelButton;
	//退出按钮
	public Button exitButton;
	//音乐开关
	public Toggle musicToggle;
	//音效开关
	public Toggle soundToggle;
	//音乐开关图片
	public Image musicOn;
	public Image musicOff;
	//音效开关图片
	public Image soundOn;
	public Image soundOff;

	public SaveDataManager saveDataManager;

	//游戏控制类
	public GameController gameController;
	//图片包关卡选择菜单
	public PackageLayerController packageLayerController;
	//主菜单
	public MainMenuController mainMenuController;
	//音效设置
	public SoundManager soundManager;

	public MusicManager musicManager;

	/// <summary>
	/// Set in Start so that OnEnable, which runs before Start on the first activation, only
	/// reapplies settings on later showings.
	/// </summary>
	private bool isStart;

	void Awake() {
	}

	// Use this for initialization
	void Start () {
		isStart = true;

		resumeButton.onClick.AddListener (
			delegate(){
				resumeCB();
			}
		);

		levelButton.onClick.AddListener (
			delegate(){
				levelCB();
			}
		);

		exitButton.onClick.AddListener (
			delegate(){
				exitCB();
			}
		);
		

		musicToggle.onValueChanged.AddListener (
			delegate(bool isOn) 
			{
				musicCB(isOn);
			}
		);
		
		soundToggle.onValueChanged.AddListener (
			delegate(bool isOn) 
			{
				soundCB(isOn);
			}
		);




		//设置暂停背景图片
		Texture2D t2d = TextureLoader.getRandTextureFromArray(textureLoader.pauseBack);
		backImage.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
		backImage.SetNativeSize();

		
		// Applying the saved values also saves them again.
		musicCB(saveDataManager.myData.isMusicOn);
		
		soundCB(saveDataManager.myData.isSoundOn);

	}

	// Update is called once per frame
	void Update () {
	}

	void OnEnable()
	{
		if (isStart)
		{

			//设置暂停背景图片
			Texture2D t2d = TextureLoader.getRandTextureFromArray(textureLoader.pauseBack);
			backImage.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
			backImage.SetNativeSize();
			
			
			musicCB(saveDataManager.myData.isMusicOn);
			
			soundCB(saveDataManager.myData.isSoundOn);
		}
	}
	
	void resumeCB()
	{
		soundManager.playButtonSound ();
		// Clears the pause flag and re-enables game input before the overlay hides.
		gameController.isPause = false;
		gameController.setLayerEnabled (true);
		this.gameObject.SetActive (false);
	}
	
	void levelCB()
	{
		soundManager.playButtonSound ();
		gameController.mainObject.gameObject.SetActive (false);
		this.gameObject.SetActive (false);
		packageLayerController.gameObject.SetActive (true);
	}
	
	
	void exitCB()
	{
		soundManager.playButtonSound ();
		gameController.mainObject.gameObject.SetActive (false);
		this.gameObject.SetActive (false);
		mainMenuController.gameObject.SetActive (true);
	}

	void musicCB(bool isOn)
	{
		musicManager.setMusicEnabled (isOn);
		// Setting isOn to a different value raises onValueChanged, which calls musicCB again with
		// the same value; that second call changes nothing further.
		musicToggle.isOn = isOn;
		musicOn.enabled = isOn;
		musicOff.enabled = !isOn;
		
		// Saved on every call, including each time the overlay is shown.
		saveDataManager.myData.isMusicOn = isOn;
		saveDataManager.save ();
	}

	void soundCB(bool isOn)
	{
		soundManager.setSoundEnabled (isOn);
		soundToggle.isOn = isOn;
		soundOn.enabled = isOn;
		// Exactly one of the on and off images is visible.
		soundOff.enabled = !isOn;
		
		saveDataManager.myData.isSoundOn = isOn;
		saveDataManager.save ();
	}
}
