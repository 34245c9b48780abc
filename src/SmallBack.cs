/*
 * Puts randomly chosen images on four UI images, taking each from the matching texture list held
 * by the shared texture loader. A new pick is made when the component starts and again each time
 * it is re-enabled, so a reopened screen can show a different combination.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallBack : MonoBehaviour {

	// Use this for initialization
	public TextureLoader textureLoader;
	public Image topBack;
	public Image smallBack1;
	public Image smallBack2;
	public Image smallBack3;

	/// <summary>
	/// Set in Start; Unity runs OnEnable before the first Start, so this guard keeps that first
	/// enable from refreshing a second time.
	/// </summary>
	private bool isStart;
	void Start () {
		isStart = true;
		refreshSmallBack ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable(){
		if (isStart) {
			refreshSmallBack();
		}
	}

    void refreshSmallBack(){
        Texture2D texture = TextureLoader.getRandTextureFromArray (textureLoader.topBack);
        topBack.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
        topBack.SetNativeSize ();
        Texture2D texture1 = TextureLoader.getRandTextureFromArray (textureLoader.smallBack1);
        smallBack1.sprite = Sprite.Create (texture1, new Rect (0, 0, texture1.width, texture1.height), new Vector2 (0.5f, 0.5f));
        smallBack1.SetNativeSize ();
        Texture2D texture2 = TextureLoader.getRandTextureFromArray (textureLoader.smallBack2);
        smallBack2.sprite = Sprite.Create (texture2, new Rect (0, 0, texture2.width, texture2.height), new Vector2 (0.5f, 0.5f));
        smallBack2.SetNativeSize ();
        Texture2D texture3 = TextureLoader.getRandTextureFromArray (textureLoader.smallBack3);
        smallBack3.sprite = Sprite.Create (texture3, new Rect (0, 0, texture3.width, texture3.height), new Vector2 (0.5f, 0.5f));
        smallBack3.SetNativeSize ();
    }
}
