/*
 * Holds the themed art used across the game: background prefabs, a level title texture, lists of
 * alternative textures for dialogs, blocks and backgrounds, and target prefabs. Awake fills them
 * for the saved current package and then builds the package button backgrounds. Packages 1 and 2
 * use built-in resources. Higher packages load from a downloaded asset bundle per theme, where
 * each list grows through numbered asset names until a number is missing. Other components read
 * these lists and pick entries with the static random helpers.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class TextureLoader : MonoBehaviour {
    public SaveDataManager saveData;

    public GameObject GameBack;
    public GameObject MainBack;
    public GameObject LevelBack;

    public Texture2D levelTitle;
    public List<Texture2D> pauseBack;
    public List<Texture2D> winBack;
    public List<Texture2D> packageItemBack;

    public List<Texture2D> h2;
    public List<Texture2D> h3;
    public List<Texture2D> v2;
    public List<Texture2D> v3;

    public List<Texture2D> topBack;
    public List<Texture2D> smallBack1;
    public List<Texture2D> smallBack2;
    public List<Texture2D> smallBack3;

    public List<GameObject> targetObj;
	// Use this for initialization
	void Awake () {
		// saveData.myData must already hold the loaded save at this point, because its current
		// package decides which art is read.
		refreshPics (saveData.myData.curPackage);
        refreshPackageItemBack ();
	}

    void Start(){
    }
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The cut at 2 sets the source: packages 1 and 2 are read from Resources, and 3 and above from
	/// a bundle file.
	/// </summary>
	public void refreshPics(int packageId){
		if (packageId <= 2) {
            initPicsFromResources(packageId);
		} else {
            refreshPicsFromBundle(packageId);
		}
	}
    /// <summary>
    /// Every list is rebuilt with fixed counts from the Theme1 folder, so both built-in packages
    /// share all art except the title, whose suffix is packageId; package 2 loads levelTitle2. A
    /// missing or mistyped resource is added as null, since the as cast yields null.
    /// </summary>
    private void initPicsFromResources(int packageId){
        GameBack = Resources.Load ("Theme/Theme1/GameBack") as GameObject;
        LevelBack = Resources.Load ("Theme/Theme1/leveBack") as GameObject;
        levelTitle = Resources.Load ("Theme/Theme1/levelTitle" + packageId) as Texture2D;
        pauseBack = new List<Texture2D> ();
        pauseBack.Add(Resources.Load ("Theme/Theme1/pauseBack1") as Texture2D);
        pauseBack.Add(Resources.Load ("Theme/Theme1/pauseBack2") as Texture2D);

        winBack = new List<Texture2D> ();
        winBack.Add(Resources.Load ("Theme/Theme1/winBack1") as Texture2D);
        winBack.Add(Resources.Load ("Theme/Theme1/winBack2") as Texture2D);

        h2 = new List<Texture2D> ();
        h2.Add(Resources.Load ("Theme/Theme1/h2-1") as Texture2D);
        h2.Add(Resources.Load ("Theme/Theme1/h2-2") as Texture2D);

        h3 = new List<Texture2D> ();
        h3.Add(Resources.Load ("Theme/Theme1/h3-1") as Texture2D);
        h3.Add(Resources.Load ("Theme/Theme1/h3-2") as Texture2D);

        v2 = new List<Texture2D> ();
        v2.Add(Resources.Load ("Theme/Theme1/v2-1") as Texture2D);
        v2.Add(Resources.Load ("Theme/Theme1/v2-2") as Texture2D);
        v2.Add(Resources.Load ("Theme/Theme1/v2-3") as Texture2D);
        v2.Add(Resources.Load ("Theme/Theme1/v2-4") as Texture2D);

        v3 = new List<Texture2D> ();
        v3.Add(Resources.Load ("Theme/Theme1/v3-1") as Texture2D);
        v3.Add(Resources.Load ("Theme/Theme1/v3-2") as Texture2D);

        targetObj = new List<GameObject> ();
        targetObj.Add(Resources.Load ("Theme/Theme1/target-1") as GameObject);
        targetObj.Add(Resources.Load ("Theme/Theme1/target-2") as GameObject);

        topBack = new List<Texture2D> ();
        topBack.Add(Resources.Load ("Theme/Theme1/topback1") as Texture2D);
        topBack.Add(Resources.Load ("Theme/Theme1/topback2") as Texture2D);

        smallBack1 = new List<Texture2D> ();
        smallBack1.Add(Resources.Load ("Theme/Theme1/smallBack1-1") as Texture2D);
        smallBack1.Add(Resources.Load ("Theme/Theme1/smallBack1-2") as Texture2D);
        smallBack1.Add(Resources.Load ("Theme/Theme1/smallBack1-3") as Texture2D);
        smallBack1.Add(Resources.Load ("Theme/Theme1/smallBack1-4") as Texture2D);

        smallBack2 = new List<Texture2D> ();
        smallBack2.Add(Resources.Load ("Theme/Theme1/smallBack2-1") as Texture2D);
        smallBack2.Add(Resources.Load ("Theme/Theme1/smallBack2-2") as Texture2D);
        smallBack2.Add(Resources.Load ("Theme/Theme1/smallBack2-3") as Texture2D);
        smallBack2.Add(Resources.Load ("Theme/Theme1/smallBack2-4") as Texture2D);

        smallBack3 = new List<Texture2D> ();
        smallBack3.Add(Resources.Load ("Theme/Theme1/smallBack3-1") as Texture2D);
        smallBack3.Add(Resources.Load ("Theme/Theme1/smallBack3-2") as Texture2D);
        smallBack3.Add(Resources.Load ("Theme/Theme1/smallBack3-3") as Texture2D);
        smallBack3.Add(Resources.Load ("Theme/Theme1/smallBack3-4") as Texture2D);
    }
    
    private void refreshPicsFromBundle(int packageId){
        // Two packages share one theme bundle: packages 3 and 4 map to theme 2, and 5 and 6 to
        // theme 3; odd packages take title 1 and even ones title 2.
        int themeId = (packageId + 1)/2;
        string packagePath = Application.persistentDataPath + "/packages/theme" + themeId;
        // Without the downloaded bundle the method returns early and every field keeps its earlier
        // value, so the previous package's art stays in use.
        if (!File.Exists(packagePath)) {
            return;
        }
        AssetBundle bundle = AssetBundle.LoadFromFile(packagePath);
        GameBack = bundle.LoadAsset<GameObject>("Assets/Resources/Theme/Theme" + themeId + "/gameBack.prefab");
        LevelBack = bundle.LoadAsset<GameObject>("Assets/Resources/Theme/Theme" + themeId + "/leveBack.prefab");
        levelTitle = bundle.LoadAsset<Texture2D>("Assets/Resources/Theme/Theme" + themeId +"/levelTitle"+ (packageId%2 == 1? 1 : 2) +".png");
        
        pauseBack = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, pauseBack, themeId, "pauseBack");
        
        winBack = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, winBack, themeId, "winBack");
        
        h2 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, h2, themeId, "h2-");
        
        h3 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, h3, themeId, "h3-");
        
        v2 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, v2, themeId, "v2-");
        
        v3 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, v3, themeId, "v3-");
        
        targetObj = new List<GameObject> ();
        initGameObjectArrayFromBundle(bundle, targetObj, themeId, "target");
        
        topBack = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, topBack, themeId, "topback");
        
        smallBack1 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, smallBack1, themeId, "smallBack1-");
        
        smallBack2 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, smallBack2, themeId, "smallBack2-");
        
        smallBack3 = new List<Texture2D> ();
        initTextureArrayFromBundle(bundle, smallBack3, themeId, "smallBack3-");
        // Unloading with false frees the bundle but keeps the loaded textures and prefabs, which
        // the lists still reference.
        bundle.Unload(false);
    }

    /// <summary>
    /// The list is rebuilt on each call, so repeated calls add no duplicates. The two built-in
    /// backgrounds come first, then bundle entries numbered from 3, so index 0 holds
    /// packageItemBack1.
    /// </summary>
    public void refreshPackageItemBack(){
        packageItemBack = new List<Texture2D> ();
        packageItemBack.Add(Resources.Load ("PackageButtons/packageItemBack1") as Texture2D);
        packageItemBack.Add(Resources.Load ("PackageButtons/packageItemBack2") as Texture2D);

        string packageitemPath = Application.persistentDataPath + "/packageItems/packageitems";
        if (!File.Exists(packageitemPath)) {
            return;
        }
        AssetBundle bundle = AssetBundle.LoadFromFile(packageitemPath);
        if (bundle != null) {
            int i = 3;
            while(true){
                Texture2D texture = bundle.LoadAsset<Texture2D>("Assets/Resources/PackageButtons/packageItemBack" + i+ ".png");
                if (texture == null) {
                    break;
                }
                packageItemBack.Add(texture);
                i++;
            }
            bundle.Unload(false);
        }
    }
    /// <summary>
    /// Appends arrayName plus 1, 2, 3 and so on, stopping at the first number missing from the
    /// bundle; a gap ends the list, so assets after it are never loaded. Example: pauseBack1 and
    /// pauseBack2 present with pauseBack3 absent gives two entries.
    /// </summary>
    private void initTextureArrayFromBundle(AssetBundle bundle, List<Texture2D> tArray, int themeId, string arrayName){
        int i = 1;
        while (true) {
            Texture2D texture = bundle.LoadAsset<Texture2D>("Assets/Resources/Theme/Theme" + themeId + "/" + arrayName+ i + ".png");
            if (texture != null) {
                tArray.Add(texture);
                i++;
            }else{
                break;
            }
        }
    }

    /// <summary>
    /// Counts the same way as for textures, but names carry a dash before the number and a prefab
    /// extension, as in target-1.prefab.
    /// </summary>
    private void initGameObjectArrayFromBundle(AssetBundle bundle, List<GameObject> tArray, int themeId, string arrayName){
        int i = 1;
        while (true) {
            GameObject prefab = bundle.LoadAsset<GameObject>("Assets/Resources/Theme/Theme" + themeId + "/" + arrayName+ "-" + i + ".prefab");
            if (prefab != null) {
                tArray.Add(prefab);
                i++;
            }else{
                break;
            }
        }
    }
    /// <summary>
    /// The integer Random.Range excludes its upper bound, so each index from 0 to Count - 1 is
    /// equally likely; the list must be non-empty, or the indexing throws.
    /// </summary>
    public static Texture2D getRandTextureFromArray(List<Texture2D> tArray){
		int index = Random.Range (0, tArray.Count);
		return tArray [index];
	}
	/// <summary>
	/// The same pick for prefab lists, sharing the name through overloading.
	/// </summary>
	public static GameObject getRandTextureFromArray(List<GameObject> tArray){
		int index = Random.Range (0, tArray.Count);
		return tArray [index];
	}
}
