/*
 * Draws one block of a small map preview as a UI image and places it on a six-by-six grid of
 * 13-unit cells centred on the parent. Callers set id, width, direction and grid position first,
 * then call initSprite, which picks the texture and then moves the block.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallMapBlockController : MonoBehaviour {
    public Texture2D horizon2;
    public Texture2D horizon3;
    public Texture2D vertical2;
    public Texture2D vertical3;
    public Texture2D roleTexture;

	private float cellWidth = 13;
    private Texture2D curTexture;
	
    public int id;
    public int width;
    public BlockDirection blockDirection; 
    public int posX;
    public int posY;
	// Use this for initialization
	void Awake () {
	
	}
	void Start(){

	}
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Id 0 always gets the role texture; other blocks choose by direction, and any width other
    /// than 2 falls to the length-3 texture.
    /// </summary>
    public  void initSprite(){
        if (id == 0) {
            curTexture = roleTexture;
        } else if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            if (width == 2) {
                curTexture = horizon2;
            } else {
                curTexture = horizon3;
            }
        } else {
            if (width == 2) {
                curTexture = vertical2;
            } else {
                curTexture = vertical3;
            }
        }
        Image image = GetComponent<Image> ();
        image.sprite = Sprite.Create (curTexture, new Rect (0, 0, curTexture.width, curTexture.height), new Vector2 (0.5f, 0.5f));
          image.SetNativeSize ();
        resetPosition();
    }
    private void resetPosition(){
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            GetComponent<RectTransform>().anchoredPosition3D = getHorizonPosition(posX,posY);
        } else {
            GetComponent<RectTransform>().anchoredPosition3D = getVerticalPosition(posX,posY);
        }
    }

    /// <summary>
    /// The grid origin is the top-left corner with y growing downward, and the centre is offset by
    /// half the block length along x. Example: posX 1, posY 2, width 3 gives x = -39 + 13 + 19.5 =
    /// -6.5 and y = 39 - 26 - 6.5 = 6.5.
    /// </summary>
    private Vector3 getHorizonPosition(int posX, int posY){
        return new Vector3 (-cellWidth * 3 + cellWidth * posX + cellWidth * width / 2f,
                               cellWidth * 3 - cellWidth * posY - cellWidth / 2f, 90);
	}
	
    private Vector3 getVerticalPosition(int posX, int posY){
        return new Vector3 (-cellWidth * 3 + cellWidth * posX + cellWidth / 2f,
                               cellWidth * 3 - cellWidth * posY - cellWidth * width / 2f, 90);
    }
}
