/*
 * On Android, Start calls refreshVidioLoad on the current Unity activity; videoLoadOver, when
 * invoked, logs a message and sets the static isVedioLoadOver flag to true.
 */
using UnityEngine;

public class VidioAndroid : MonoBehaviour {

	public static bool isVedioLoadOver = false;

	// Use this for initialization
	void Start () {
		if (Application.platform == RuntimePlatform.Android) {
			var jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var obj = jclass.GetStatic<AndroidJavaObject>("currentActivity");
			obj.Call("refreshVidioLoad");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void videoLoadOver() {
		Debug.Log("unity ! accept ! vidio ! load ! over !");
		VidioAndroid.isVedioLoadOver = true;
	}
}
