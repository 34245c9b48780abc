/*
 * Drives one background AudioSource and switches among numbered tracks: track 1 comes from
 * Resources, higher tracks from an asset bundle under persistent data. Start counts the bundled
 * tracks so changeMusic can pick among them.
 */
using UnityEngine;
using System.IO;

public class MusicManager : MonoBehaviour {
	
	public AudioSource backGround;
	
	public int musicCount = 1;
	public int curMusic = 1;

	// Use this for initialization
	void Start () {
		refreshBackGround();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void setMusicEnabled(bool isEnabled)
	{
		// Disabling only mutes, so playback carries on silently; enabling also starts playback if
		// it is stopped.
		backGround.mute = !isEnabled;
		if (isEnabled)
		{
			playBackGround();
		}
	}
	
	public void playBackGround()
	{
		if (!backGround.isPlaying)
		{
			backGround.Play();
		}
	}
	
	public void refreshBackGround()
	{
		string musicFilePath = Application.persistentDataPath + "/music/music";
		if(!File.Exists(musicFilePath)){
			return;
		}

		AssetBundle bundle = AssetBundle.LoadFromFile(musicFilePath);
		musicCount = 1;
		// Counts consecutive names from backGround2 upward and stops at the first gap: a bundle
		// with tracks 2, 3 and 5 gives musicCount 3.
		while(true){
			bool hasMusic = bundle.Contains("Assets/Resources/Music/backGround"+(musicCount+1)+".mp3");
			if(hasMusic){
				musicCount++;
			}else{
				break;
			}
		}

		bundle.Unload(false);
	}
	
	public void changeMusic()
	{
		// Random.Range with ints excludes the upper bound, so this yields 1 to musicCount.
		int nextMusic = Random.Range(0, musicCount) + 1;
		if (curMusic == nextMusic)
		{
			return;
		}
		
		if(nextMusic == 1){
			backGround.clip = Resources.Load("Music/backGround"+nextMusic) as AudioClip;
		}else{
			string musicFilePath = Application.persistentDataPath + "/music/music";
			if(!File.Exists(musicFilePath)){
				return;
			}

			AssetBundle bundle = AssetBundle.LoadFromFile(musicFilePath);
			backGround.clip = bundle.LoadAsset<AudioClip>("Assets/Resources/Music/backGround"+nextMusic+".mp3");
			bundle.Unload(false);
		}

		backGround.Play();
		curMusic = nextMusic;
	}
	
}
