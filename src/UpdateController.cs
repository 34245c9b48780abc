/*
 * Brings locally stored game content up to date with a remote server, then hands control back to
 * the menu layer that opened it. startUpdate reads the stored version record and fetches the
 * remote one, and getDifferentFiles compares them to build the queues and flags of what to fetch.
 * Downloads run as a chain of coroutines in a fixed order: data files, the package item bundle,
 * music, then theme packages. Each step either skips ahead or downloads and calls the next. A
 * failed request shows the error menu and stops the chain, and retry restarts from the version
 * check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System.IO;

public class UpdateController : MonoBehaviour {
	public string nativeUrl = "http://192.168.1.21:8889/phpd/file/Unblock";
	public string upyunUrl = "http://update-bucket.example/Unblock";
	public string operatorName = "YOUR_OPERATOR";
	public string password = "YOUR_PASSWORD";
	public string methodName = "GET";
	public string bucketName = "YOUR_BUCKET";

	public bool isDebug;
	public bool isMainMenu = true;
	public string url = string.Empty;
	public string versionFile = string.Empty;
	public string dataFilePath = string.Empty;
	public string packageItemPath = string.Empty;
	public string packagesPath = string.Empty;
	public string musicPath = string.Empty;

	public GameObject errorMenu;
	public Button errorButton;
	public Button cancelButton;
	public MainMenuController mainMenuController;
	public PackageLayerController packageLayerController;
	public MusicManager musicManager;
	public Text processText;
	public Text stateText;
	public bool isUpdateOver;
	/// <summary>
	/// Twice the package count of a version record; it stays 2 until a record is read.
	/// </summary>
	public int packageCount = 2;
	public PackageDataController packageDataController;
	public TextureLoader textureLoader;
	public SaveDataManager saveData;
	public SoundManager soundManager;

	private bool isPackageItemNeedUpdate;
	private bool isMusicNeedUpdate;
	/// <summary>
	/// Remote file numbers still to fetch; each download takes the head and removes it, so the
	/// front is the one in progress.
	/// </summary>
	private List<int> updateDatas;
	private List<int> updatePackages;
	/// <summary>
	/// The request in flight; Update shows its progress while it is non-null, and each successful
	/// step clears it.
	/// </summary>
	private WWW wwwObject;
	private Versions downloadVersion;
	/// <summary>
	/// Assigned only in checkVersionFile; cancel uses it to restore the stored package count.
	/// </summary>
	private Versions localVersion;
	public string platformPath = string.Empty;
	void Awake() {
		url = isDebug ? nativeUrl : upyunUrl;
		// Other platforms leave platformPath empty, so their bundle downloads use the path without
		// a platform folder.
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.OSXDashboardPlayer:
			platformPath = "/OSX";
			break;
		case RuntimePlatform.Android:
			platformPath = "/Android";
			break;
		case RuntimePlatform.IPhonePlayer:
			platformPath = "/Iphone";
			break;
		}
		errorButton.onClick.AddListener(() => {
			this.tryAgain();
		});
		cancelButton.onClick.AddListener(() => {
			this.cancel();
		});
		// Reads any stored version record at startup so package data matches what is already on
		// disk before an update runs; this copy is local and does not set the field.
		Versions localVersion = null;
		var filePath = Application.persistentDataPath + versionFile;
		if (File.Exists(filePath)) {
			var sReader = File.OpenText(filePath);
			var dataString = sReader.ReadToEnd();
			sReader.Close();
			localVersion = JsonMapper.ToObject<Versions>(dataString);
			packageCount = localVersion.packageCount * 2;
			packageDataController.refreshPackageData(packageCount);
		}
	}
	void Start () {
	}

	void Update () {
		if (wwwObject != null) {
			// Floors progress to a whole percent, e.g. 0.456 shows "45".
			processText.text = string.Empty + Mathf.FloorToInt(wwwObject.progress * 100);
		}
	}

	public void startUpdate() {
		StartCoroutine(checkVersionFile());
	}

	private void tryAgain() {
		soundManager.playButtonSound();
		errorMenu.SetActive(false);
		startUpdate();
	}
	private void cancel() {
		soundManager.playButtonSound();
		errorMenu.SetActive(false);
		// Restores package data to the stored record's count, or to 2 when no record has been
		// read.
		packageDataController.refreshPackageData(localVersion == null ? 2 : localVersion.packageCount * 2);
		gameObject.SetActive(false);
		if (isMainMenu) {
			mainMenuController.setLayerEnabled(true);
		} else {
			packageLayerController.setLayerEnabled(true);
		}
	}
	private IEnumerator checkVersionFile() {
		Versions localVersion = null;
		var filePath = Application.persistentDataPath + versionFile;
		if (File.Exists(filePath)) {
			var sReader = File.OpenText(filePath);
			var dataString = sReader.ReadToEnd();
			sReader.Close();
			localVersion = JsonMapper.ToObject<Versions>(dataString);
			// Kept in the field so cancel can restore the stored package count.
			this.localVersion = localVersion;
		}

		stateText.text = "Version checking...";
		wwwObject = new WWW(url + versionFile);
		yield return wwwObject;
		// A transport error, an empty body and a body flagged by isErrorResult all count as
		// failure.
		if (!string.IsNullOrEmpty(wwwObject.error) || string.IsNullOrEmpty(wwwObject.text) || UpYunHeadersMaker.isErrorResult(wwwObject.text)) {
			Debug.Log(wwwObject.error);
			errorMenu.SetActive(true);
			yield break;
		}

		var version = JsonMapper.ToObject<Versions>(wwwObject.text);
		wwwObject = null;
		// Held until updateOver, which saves it as the new local record.
		downloadVersion = version;
		getDifferentFiles(version, localVersion);
	}

	private void getDifferentFiles(Versions newVersion, Versions localVersion) {
		// Matching version ids skip every per-file comparison and finish at once.
		if (localVersion != null && newVersion.versionId == localVersion.versionId) {
			updateOver();
			return;
		}
		updateDatas = new List<int>();
		// Data entries number (packageCount - 1) * 2 and entry i maps to remote file i + 3; with
		// packageCount 3, entries 0 to 3 are checked and a newer entry 1 queues file 4. Entries
		// missing from a shorter local record count as version 0.
		for (var i = 0; i < (newVersion.packageCount - 1) * 2; i++) {
			var datVersion = newVersion.packageDataVersions[i].version;
			var locDatVersion = 0;
			if (localVersion != null && localVersion.packageDataVersions.Count > i) {
				locDatVersion = localVersion.packageDataVersions[i].version;
			}
			if (locDatVersion < datVersion) {
				updateDatas.Add(i + 3);
			}
		}
		updatePackages = new List<int>();
		// Package entry i maps to theme i + 2; with packageCount 3, entries 0 and 1 cover themes 2
		// and 3.
		for (var i = 0; i < newVersion.packageCount - 1; i++) {
			var pacVersion = newVersion.packageVersions[i].version;
			var locPacVersion = 0;
			if (localVersion != null && localVersion.packageVersions.Count > i) {
				locPacVersion = localVersion.packageVersions[i].version;
			}
			if (locPacVersion < pacVersion) {
				updatePackages.Add(i + 2);
			}
		}
		var pacitVersion = newVersion.packageItemVersion;
		var locPacitVersion = localVersion != null ? localVersion.packageItemVersion : 0;
		isPackageItemNeedUpdate = locPacitVersion < pacitVersion;

		var musVersion = newVersion.musicVersion;
		var locMusVersion = localVersion != null ? localVersion.musicVersion : 0;
		isMusicNeedUpdate = locMusVersion < musVersion;
		// With nothing newer, finishing still runs updateOver so the remote record is saved.
		if (updateDatas.Count == 0 && updatePackages.Count == 0 && !isPackageItemNeedUpdate && !isMusicNeedUpdate) {
			updateOver();
			return;
		}
		stateText.text = "version checking over";
		updateFiles();
	}

	private void updateFiles() {
		// Each update method starts its step's download, or falls through to the next step when
		// nothing is pending for it.
		updateDataFile();
	}

	private void updateDataFile() {
		if (updateDatas.Count == 0) {
			updatePackageItemFile();
			return;
		}
		stateText.text = "Download Data..."; 
		StartCoroutine(downloadDataFile());
	}

	private void updatePackageItemFile() {
		if (!isPackageItemNeedUpdate) {
			updateMusicFile();
			return;
		}
		stateText.text = "Download PackageItem...";
		StartCoroutine(downloadPackageItemFile());
	}

	private void updateMusicFile() {
		if (!isMusicNeedUpdate) {
			updatePackageFile();
			return;
		}
		stateText.text = "Download Music...";
		StartCoroutine(downloadMusicFile());
	}

	private void updatePackageFile() {
		if (updatePackages.Count == 0) {
			updateOver();
			return;
		}
		stateText.text = "Download Packages...";
		StartCoroutine(downloadPackages());
	}

	private IEnumerator downloadDataFile() {
		var index = updateDatas[0];
		// File n is fetched from url + dataFilePath + "/n.bytes" and saved under the same relative
		// path in persistent storage.
		var filePath = url + dataFilePath + "/" + index + ".bytes";
		stateText.text = "Download Data " + index + "...";
		wwwObject = new WWW(filePath);
		yield return wwwObject;
		// Data files are checked by their text, while the binary downloads below check
		// bytesDownloaded instead.
		if (!string.IsNullOrEmpty(wwwObject.error) || string.IsNullOrEmpty(wwwObject.text)) {
			Debug.Log(wwwObject.error);
			errorMenu.SetActive(true);
			yield break;
		}

		if (!Directory.Exists(Application.persistentDataPath + dataFilePath)) {
			Directory.CreateDirectory(Application.persistentDataPath + dataFilePath);
		}
		saveFile(Application.persistentDataPath + dataFilePath + "/" + index + ".bytes", wwwObject.text);
		wwwObject = null;
		
		updateDatas.RemoveAt(0);
		if (updateDatas.Count == 0) {
			// Package data is refreshed once, after the last data file, using the new record's
			// count.
			packageDataController.refreshPackageData(downloadVersion.packageCount * 2);
			updatePackageItemFile();
		} else {
			// Repeats by starting a fresh coroutine for the new head of the queue.
			updateDataFile();
		}
		
	}

	private IEnumerator downloadPackageItemFile() {
		stateText.text = "Download PackageItem...";
		// platformPath selects the bundle on the server, but the saved copy is stored without the
		// platform folder.
		var filePath = url + packageItemPath + platformPath + "/packageitems";
		wwwObject = new WWW(filePath);
		yield return wwwObject;
		if (!string.IsNullOrEmpty(wwwObject.error) || wwwObject.bytesDownloaded == 0) {
			Debug.Log(wwwObject.error);
			errorMenu.SetActive(true);
			yield break;
		}

		if (!Directory.Exists(Application.persistentDataPath + packageItemPath)) {
			Directory.CreateDirectory(Application.persistentDataPath + packageItemPath);
		}
		saveFile(Application.persistentDataPath + packageItemPath + "/packageitems", wwwObject.bytes);
		wwwObject = null;
		isPackageItemNeedUpdate = false;
		textureLoader.refreshPackageItemBack();
		updateMusicFile();
	}

	private IEnumerator downloadMusicFile() {
		stateText.text = "Download Music...";
		// Like the package item bundle, the server path includes platformPath and the saved path
		// does not.
		var filePath = url + musicPath + platformPath + "/music";
		wwwObject = new WWW(filePath);
		yield return wwwObject;
		if (!string.IsNullOrEmpty(wwwObject.error) || wwwObject.bytesDownloaded == 0) {
			Debug.Log(wwwObject.error);
			errorMenu.SetActive(true);
			yield break;
		}

		if (!Directory.Exists(Application.persistentDataPath + musicPath)) {
			Directory.CreateDirectory(Application.persistentDataPath + musicPath);
		}
		saveFile(Application.persistentDataPath + musicPath + "/music", wwwObject.bytes);
		wwwObject = null;
		isMusicNeedUpdate = false;
		musicManager.refreshBackGround();
		updatePackageFile();
	}

	private IEnumerator downloadPackages() {
		int index = updatePackages[0];
		stateText.text = "Download Package" + index + "...";
		// The saved copy keeps the theme number but drops platformPath, e.g. theme 2 is saved as
		// packagesPath + "/theme2".
		var filePath = url + packagesPath + platformPath + "/theme" + index;
		wwwObject = new WWW(filePath);
		yield return wwwObject;
		if (!string.IsNullOrEmpty(wwwObject.error) || wwwObject.bytesDownloaded == 0) {
			Debug.Log(wwwObject.error);
			errorMenu.SetActive(true);
			yield break;
		}

		if (!Directory.Exists(Application.persistentDataPath + packagesPath)) {
			Directory.CreateDirectory(Application.persistentDataPath + packagesPath);
		}
		saveFile(Application.persistentDataPath + packagesPath + "/theme" + index, wwwObject.bytes);
		wwwObject = null;
		
		updatePackages.RemoveAt(0);
		if (updatePackages.Count == 0) {
			// After the last theme, pictures for the saved current package are reloaded before
			// finishing.
			textureLoader.refreshPics(saveData.myData.curPackage);
			updateOver();
		} else {
			updatePackageFile();
		}
	}

	private void updateOver() {
		// The record is written last, so an interrupted run leaves the old versionId on disk and
		// the next check compares the files again.
		saveFile(Application.persistentDataPath + versionFile, JsonMapper.ToJson(downloadVersion));
		packageCount = downloadVersion.packageCount * 2;
		gameObject.SetActive(false);
		// Control returns to whichever layer opened the updater, and only the package layer is
		// also told that the update finished.
		if (isMainMenu) {
			mainMenuController.setLayerEnabled(true);
		} else {
			packageLayerController.setLayerEnabled(true);
			packageLayerController.updateOver();
		}
	}

	private void saveFile(string path, string content) {
		// File.CreateText replaces any existing file at the path.
		var sWriter = File.CreateText(path);
		sWriter.Write(content);
		sWriter.Close();
	}

	private void saveFile(string path, byte[] bytes) {
		File.WriteAllBytes(path, bytes);
	}
}
