using UnityEngine;

/// <summary>
/// One block on the 6×6 board. posX and posY are the cell of its left or top end, and id 0 is the
/// target block.
/// </summary>
public class BlockController : MonoBehaviour {

    // texture loader instance
    [HideInInspector]
    public TextureLoader textureLoader;

    // id
    public int id;
    // width
    // only 2 or 3
    public int width;
    // direction
    public BlockDirection blockDirection;
    
    // position
    public int posX;
    public int posY;
    // cell width
    public int cellWidth;

    // cell map controller instance
    [HideInInspector]
    public CellMapController cellMapController;

    // game controller instance
    [HideInInspector]
    public GameController gameController;

    // sprite
    [HideInInspector]
    public SpriteRenderer sprite;
    // current texture
    [HideInInspector]
    public Texture2D curTexture;

    // target object instance
    [HideInInspector]
    public GameObject targetObj;
    // particle system
    [HideInInspector]
    public ParticleSystem particle;

    /// <summary>
    /// Each lookup is by type, so the scene needs exactly one of each.
    /// </summary>
    void Awake() {
        textureLoader = GameObject.FindObjectOfType<TextureLoader>();
        cellMapController = GameObject.FindObjectOfType<CellMapController>();
        gameController = GameObject.FindObjectOfType<GameController>();
        sprite = GetComponent<SpriteRenderer>();
    }

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

    #region init functions

    // init block texture
    public void initSprite() {
        // The target block shows an instantiated prefab instead of a sprite, so curTexture stays
        // unset for it.
        if (id == 0) {
            targetObj = Instantiate(TextureLoader.getRandTextureFromArray(textureLoader.targetObj), gameObject.transform, false);
            particle = targetObj.GetComponentInChildren<ParticleSystem>(true);
            resetPosition();
            return;
        }
        // Any width other than 2 gets the length-3 textures.
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            if (width == 2) {
                curTexture = TextureLoader.getRandTextureFromArray(textureLoader.h2);
            } else {
                curTexture = TextureLoader.getRandTextureFromArray(textureLoader.h3);
            }
        }
        else {
            if (width == 2) {
                curTexture = TextureLoader.getRandTextureFromArray(textureLoader.v2);
            } else {
                curTexture = TextureLoader.getRandTextureFromArray(textureLoader.v3);
            }
        }
        // The pivot is the texture's centre, matching the centre positions below.
        sprite.sprite = Sprite.Create(curTexture, new Rect(0, 0, curTexture.width, curTexture.height), new Vector2(0.5f, 0.5f));
        resetPosition();
    }

    // reset world position immediately
    public void resetPosition() {
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            transform.position = getHorizonPosition(posX, posY);
        }
        else {
            transform.position = getVerticalPosition(posX, posY);
        }
    }

    // move back to the cell position with a tween
    public void resetPositionITween() {
        Vector3 targetPos;
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            targetPos = getHorizonPosition(posX, posY);
        }
        else {
            targetPos = getVerticalPosition(posX, posY);
        }

        // When the block is already in place no tween runs, and resetPositionOver is called
        // directly so the move sound still plays.
        if (transform.position != targetPos) {
            iTween.MoveTo(gameObject,
                iTween.Hash("position", targetPos,
                    "easetype", iTween.EaseType.easeOutExpo,
                    "time", 0.2f,
                    "oncomplete", "resetPositionOver"
                )
            );
        }
        else {
            resetPositionOver();
        }
    }

    private void resetPositionOver() {
        gameController.soundManager.playMoveSound();
    }

    #endregion

    #region get functions

    // block info functions

    private Vector3 getHorizonPosition(int posX, int posY) {
        // The board's left and top edges are 3 cells from the origin, and this returns the block's
        // centre. E.g. cellWidth 100, width 2, posX 1, posY 2 gives x (-300+100+100)/100 = -1 and
        // y (300-200-50)/100 = 0.5.
        return new Vector3((-cellWidth * 3 + cellWidth * posX + cellWidth * width / 2f) / 100, (cellWidth * 3 - cellWidth * posY - cellWidth / 2f) / 100, 0);
    }
    private Vector3 getVerticalPosition(int posX, int posY) {
        return new Vector3((-cellWidth * 3 + cellWidth * posX + cellWidth / 2f) / 100, (cellWidth * 3 - cellWidth * posY - cellWidth * width/2f) / 100, 0);
    }

    // world rect

    private Rect getBlockRect() {
        Vector2 pos;
        Rect rect;
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            pos = getHorizonPosition(posX, posY);
            // Half a size in world units is the cell size over 200.
            rect = new Rect(pos.x - cellWidth * width / 200f, pos.y - cellWidth / 200f, cellWidth * width / 100f, cellWidth / 100f);
        }
        else {
            pos = getVerticalPosition(posX, posY);
            rect = new Rect(pos.x - cellWidth / 200f, pos.y - cellWidth * width / 200f, cellWidth / 100f, cellWidth * width / 100f);
        }

        return rect;
    }

    #endregion

    #region touch functions

    // is touch in self rect
    public bool isTouchBlock(Vector2 pos) {
        return getBlockRect().Contains(pos);
    }

    #endregion

    #region move functions

    // move to the position
    public void moveToPosition(Vector2 pos) {
        // pos is the drag offset from the press point and is added to the block's cell position,
        // not to where it is drawn.
        Vector2 range = getMoveRange();
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            Vector2 originPosition = getHorizonPosition(posX, posY);
            float curX = originPosition.x + pos.x;
            curX = Mathf.Max(range.x, curX);
            curX = Mathf.Min(range.y, curX);
            transform.position = new Vector2(curX, originPosition.y);
        }
        else {
            Vector2 originPosition = getVerticalPosition(posX, posY);
            float curY = originPosition.y + pos.y;
            curY = Mathf.Max(range.x, curY);
            curY = Mathf.Min(range.y, curY);
            transform.position = new Vector2(originPosition.x, curY);
        }

        // Only the target block checks for a win, on every drag frame.
        if (id == 0) {
            checkIsWin();
        }
    }

    // move to the end position
    public void moveEndPosition(Vector2 pos) {
        moveToPosition(pos);

        // moveToPosition may have just won; the win animation now moves the block, so it is not
        // snapped back or counted here.
        if (gameController.isGameWin) {
            return;
        }

        // The block settles on the nearest cell to where it was dropped.
        Vector2 targetCellPos = getCellPosByPosition();

        // The move is recorded before posX and posY change, so "from" holds the old cell.
        if (posX != (int)targetCellPos.x||
            posY != (int)targetCellPos.y) {
            // record
            gameController.recordMove(this, new Vector2(posX, posY), targetCellPos);

            posX = (int)targetCellPos.x;
            posY = (int)targetCellPos.y;
            // This runs after posX and posY are set: it clears the block's old cells along its
            // line and fills the new ones.
            cellMapController.resetBlockCell(this);
            // addMove may re-solve for the next hint, which reads the updated cells.
            gameController.addMove();
        }
        resetPositionITween();
    }

    // check is win
    private void checkIsWin() {
        // win
        if (getCellPosByPosition().x == 4) {
            // For a width-2 block, an x of 4 puts its right end in column 5, the last. Setting
            // isGameWin makes GameController.Update drop the drag from the next frame, so the win
            // fires once.
            gameController.isGameWin = true;
            if (particle != null) { particle.gameObject.SetActive(true); particle.Play(); }

            playWinTargetMove();
            // moveEndPosition returns before its own addMove after a win, so the winning drag is
            // counted here.
            gameController.addMove();
        }
    }

    // play win target block move animation
    private void playWinTargetMove() {
        // A tutorial hint is ended here, so its win reaches gameWin.
        if (gameController.isHinting && gameController.isTutorialHinting) {
            gameController.overHint();
        }

        // Four world units right, i.e. four cells at cellWidth 100.
        Vector3 targetPos = new Vector3(transform.position.x + 4, transform.position.y, transform.position.z);

        iTween.MoveTo(gameObject,
            iTween.Hash("position", targetPos,
                "easetype", iTween.EaseType.linear,
                "time", 1.5f,
                "oncomplete", "playWinTargetMoveOver"
            )
        );
    }

    // win target block move animation over
    private void playWinTargetMoveOver() {
        // A win reached under a bought hint is not saved; it shows the retry panel instead.
        if (gameController.isHinting && !gameController.isTutorialHinting) {
            gameController.setLayerEnabled(false);
            gameController.retryObject.SetActive(true);
            gameController.soundManager.playTintOver();

            gameController.overHint();
        }
        else {
            gameController.gameWin();
        }
    }

    #endregion

    #region helpers

    // get block move range
    private Vector2 getMoveRange() {
        // range is the lowest and highest start cell the block can reach.
        Vector2 range = cellMapController.getBlockMoveRange(id);

        Vector2 worldRange;
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            worldRange = new Vector2((-cellWidth * 3 + cellWidth * range.x + cellWidth * width / 2f) / 100,
                (-cellWidth * 3 + cellWidth * range.y + cellWidth * width / 2f) / 100);
        }
        else {
            // Row numbers grow downward while world y grows upward, so the highest row gives the
            // lower world bound.
            worldRange = new Vector2((cellWidth * 3 - cellWidth * range.y - cellWidth * width / 2f) / 100,
                (cellWidth * 3 - cellWidth * range.x - cellWidth * width / 2f) / 100);
        }
        return worldRange;
    }

    // get cell position from current block world position
    private Vector2 getCellPosByPosition() {
        float x, y;
        if (blockDirection == BlockDirection.BlockDirectionHorizon) {
            // This inverts getHorizonPosition and rounds to the nearest cell.
            x = (transform.position.x * 100 + cellWidth * 3 - cellWidth * width / 2f) / cellWidth;
            y = posY;
            x = Mathf.Round(x);
        } else {
            x = posX;
            y = -(transform.position.y * 100 - cellWidth * 3 + cellWidth * width / 2f) / cellWidth;
            y = Mathf.Round(y);
        }

        return new Vector2(x, y);
    }

    #endregion

}
