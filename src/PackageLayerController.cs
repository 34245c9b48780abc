/*
 * Builds the package selection list: one scroll item per loaded package, in package order, showing
 * either lock progress or star and clear progress from the save data. Tapping an unlocked package
 * stores it as current and opens the level layer. Tapping a locked one whose star requirement is
 * met unlocks it, either after the update controller finishes (updateOver) or after a short lock
 * animation (playOpenLock), and both paths end in unLockOver. isUnLocking blocks back and package
 * taps from the start of an unlock until unLockOver.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class PackageLayerController : MonoBehaviour {
	public TextureLoader textureLoader;
	public PackageDataController packageDataController;
	public SaveDataManager saveData;
	public MainMenuController mainMenuController;
	public Button backButton;//返回按钮
	public GameObject scrollViewContent;//滑动视图面板
	public GameObject PackageButton;//图包按钮Prefab
	public GameObject LockedItem;//图包锁定按钮Prefab
	public ScrollRect scrollRect;//滑动视图

	public LevelLayerController levelLayerController;

	/// <summary>
	/// Indexed like packages, so item i-1 belongs to package index i; unLockOver keeps this by
	/// inserting at the same position.
	/// </summary>
	private ArrayList packageItemList;//图包集合 每项是一个包
	/// <summary>
	/// Set in Start so that OnEnable, which runs before Start on first activation, rebuilds only on
	/// later re-activations.
	/// </summary>
	private bool isStart;

	public GameObject backGround;

	public SoundManager soundManager;

	public UpdateController updateController;

	public MusicManager musicManager;

	bool isUnLocking = false;//是否在解锁状态

	int waitUnlockItemId;

	void Awake() {

		backButton.onClick.AddListener (
			delegate() {
				backCB();
			}
		);


		packageItemList = new ArrayList ();
	}

	// Use this for initialization
	void Start () {
		isStart = true;
		initPackageLayer ();
		backGround = Instantiate (textureLoader.MainBack, this.gameObject.transform);
	}

	void Update () {
	}

	void OnEnable()
	{
		if (isStart)
		{
			// The background is recreated from MainBack each time, and the items are rebuilt so
			// they show current save progress.
			Destroy (backGround);
			backGround = Instantiate (textureLoader.MainBack, this.gameObject.transform);
			refreshLayer ();
		}
	}

	void backCB()
	{
		if (isUnLocking)
		{
			return;
		}
		soundManager.playButtonSound ();
		this.gameObject.SetActive (false);
		mainMenuController.gameObject.SetActive (true);
	}

	//初始化图包选项
	public void initPackageLayer()
	{
		int count = packageDataController.packages.Count;
		for (int i = 0; i < count; i++)
		{
			PackageData pData = packageDataController.packages[i];

			// Requires the save's packageList to have at least as many entries as packages.
			bool isLocked = saveData.myData.packageList[i].isLocked;
			GameObject item;
			if (isLocked)
			{
				item = Instantiate (LockedItem, scrollViewContent.transform, false);
				Text text = item.GetComponentInChildren<Text>();
				text.text = "" + saveData.getAllStar() + "/" + pData.unLockStar;
				if (pData.unLockStar <= saveData.getAllStar())
				{
					// Plays the ready-to-unlock animation when the total stars already meet the
					// requirement.
					item.GetComponentInChildren<Animation>().Play("jiesuo");
				}
			}else{
				item = Instantiate (PackageButton, scrollViewContent.transform, false);
				foreach (Text text in item.GetComponentsInChildren<Text>())
				{
					if (text.name == "StarText")
					{
						text.text = "" + saveData.myData.packageList[i].starCount + "/" + pData.levelCount * 3;
					}else if (text.name == "ClearText")
					{
						text.text = "" + saveData.myData.packageList[i].clearCount + "/" + pData.levelCount;
					}
				}
			}
			item.GetComponent<Image>().sprite = Sprite.Create(textureLoader.packageItemBack[i],new Rect(0, 0, textureLoader.packageItemBack[i].width, textureLoader.packageItemBack[i].height), new Vector2(0.5f,0.5f));
			
			Button btn = item.GetComponent<Button>();
			btn.onClick.AddListener(
				delegate(){
					// pData is declared inside the loop, so each delegate captures its own
					// package.
					packageButtonCB(pData.index);
				}
			);
			
			packageItemList.Add(item);
		}
		
		// 滚动视图内容设置大小 确保能放下所有的包
		RectTransform rt = scrollViewContent.GetComponent<RectTransform>();
		// Each item is 145 high with 10 between items: 3 packages give 3*145 + 2*10 = 455. The
		// offset scrolls to the current package, e.g. curPackage 3 gives 310.
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, 145 * count + (count - 1) * 10);
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, (saveData.myData.curPackage - 1) * (145 + 10));
	}
	
	//图包点击时的处理
	void packageButtonCB(int itemId)
	{
		if (isUnLocking)
		{
			return;
		}
		soundManager.playButtonSound ();
		PackageData pData = packageDataController.packages[itemId - 1];

		bool isLocked = saveData.myData.packageList[itemId - 1].isLocked;
		if (isLocked)
		{
			int allStar = saveData.getAllStar ();
			int unlockStar = pData.unLockStar;
			// With too few stars nothing happens beyond the button sound.
			if (allStar >= unlockStar)
			{
				isUnLocking = true;
				if (!saveData.myData.isGameUpdateAwake)
				{
					// Remembered so updateOver can unlock this item once the update finishes.
					waitUnlockItemId = itemId;
					this.updateController.gameObject.SetActive (true);
					updateController.startUpdate();
				}else{
					StartCoroutine(playOpenLock(itemId));
				}
			}
		}else{
			textureLoader.refreshPics (itemId);
			saveData.myData.curPackage = itemId;
			saveData.save ();
			this.gameObject.SetActive (false);
			levelLayerController.gameObject.SetActive(true);
			musicManager.changeMusic();
		}
	}

	public void updateOver()
	{
		// Recorded and saved so later unlocks go straight to the animation path.
		saveData.myData.isGameUpdateAwake = true;
		saveData.save ();
		unLockOver(waitUnlockItemId);
		refreshLayer ();
	}
	
	IEnumerator playOpenLock(int itemId)
	{
		GameObject item = (GameObject)packageItemList[itemId - 1];
		Animation animation = item.GetComponentInChildren<Animation> ();
		animation.Stop ("jiesuo");
		animation.Play ("openLock");
		
		// Lets the openLock animation play before the locked item is replaced.
		yield return new WaitForSeconds(0.4f);
		unLockOver (itemId);
	}
	
	void refreshLayer()
	{
		if (packageItemList.Count > 0)
		{
			foreach (GameObject go in packageItemList)
			{
				Destroy(go);
			}
			packageItemList.Clear();
		}
		initPackageLayer ();
	}
	
	public void unLockOver(int itemId)
	{
		//删除以前的
		GameObject lockItem = (GameObject)packageItemList[itemId - 1];
		packageItemList.Remove (lockItem);
		Destroy(lockItem);


		//加入进度
		PackageData pData = packageDataController.packages[itemId - 1];
		GameObject item = Instantiate (PackageButton, scrollViewContent.transform, false);
		foreach (Text text in item.GetComponentsInChildren<Text>())
		{
			if (text.name == "StarText")
			{
				text.text = "" + saveData.myData.packageList[itemId - 1].starCount + "/" + pData.levelCount * 3;
			}else if (text.name == "ClearText")
			{
				text.text = "" + saveData.myData.packageList[itemId - 1].clearCount + "/" + pData.levelCount;
			}
		}
		item.GetComponent<Image>().sprite = Sprite.Create(textureLoader.packageItemBack[itemId - 1],new Rect(0, 0, textureLoader.packageItemBack[itemId - 1].width, textureLoader.packageItemBack[itemId - 1].height), new Vector2(0.5f,0.5f));

		Button btn = item.GetComponent<Button>();
		btn.onClick.AddListener(
			delegate(){
				packageButtonCB(pData.index);
			}
		);
		packageItemList.Insert (itemId - 1, item);
		// Moving every item out and back re-adds them under the content in list order, so the new
		// button, created at the end, takes the replaced item's place.
		foreach (GameObject go in packageItemList)
		{
			go.transform.SetParent(this.transform);
		}
		foreach (GameObject go in packageItemList)
		{
			go.transform.SetParent(scrollViewContent.transform);
		}

		
		//更新存档
		saveData.myData.packageList[itemId - 1].isLocked = false;
		saveData.save ();

		isUnLocking = false;
	}
	
	
	public void setLayerEnabled(bool isEnabled)
	{
		// Disabling also sets isUnLocking, so backCB and packageButtonCB return early; enabling
		// clears it.
		isUnLocking = !isEnabled;
		backButton.enabled = isEnabled;
		scrollRect.enabled = isEnabled;
		foreach (GameObject item in packageItemList)
		{
			item.GetComponent<Button>().enabled = isEnabled;
		}
	}
}
