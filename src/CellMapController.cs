using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// cellMap is indexed [row, column], that is [posY, posX].
/// </summary>
public class CellMapController : MonoBehaviour {

    // game controller instance
    [HideInInspector]
    public GameController gameController;

    
    // content: block id, -1 when empty
    public int[,] cellMap = new int[6, 6];

	// Use this for initialization
    void Awake() {
        gameController = GameObject.FindObjectOfType<GameController>();
        // A new int array holds 0, which is the target's id, so every cell must become -1 before
        // use.
        resetCellMap();
    }
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    #region init functions

    // reset cell map
    public void resetCellMap() {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                cellMap[i, j] = -1;
            }
        }
    }

    /// <summary>
    /// Inits the map with data.
    /// </summary>
    /// <param name="blocks">blocks data.</param>
    public void initMapWithData(ArrayList blocks) {
        // Only occupied cells are written, so the map must be reset first; where blocks overlap,
        // the later one wins.
        for (int i = 0; i < blocks.Count; i++) {
            BlockData block = (BlockData)blocks[i];
            for (int j = 0; j < block.width; j++) {
                if (block.blockDirection == BlockDirection.BlockDirectionHorizon) {
                    cellMap[block.posY, block.posX + j] = block.id;
                } else {
                    cellMap[block.posY + j, block.posX] = block.id;
                }
            }
        }
    }

    #endregion

    #region pos functions

    // get block move range
    public Vector2 getBlockMoveRange(int blockId) {
        MapDataController mapController = gameController.curMapDataController;
        // blockId must belong to a block of the current map data.
        BlockController blockController = mapController.getBlockWithId(blockId);
        Vector2[] posArray = getBlockCellPosArray(blockController);
        
        return getBlockMoveRangeWithPosArray(blockController, posArray);
    }

    // reset cell map
    public void resetBlockCell(BlockController block) {
        // reset origin block data
        for (int i = 0; i < 6; i++) {
            // Every cell of this id on the block's row or column is cleared. Blocks only move
            // along that line, so their old cells are always there.
            if (block.blockDirection == BlockDirection.BlockDirectionHorizon) {
                if (cellMap[block.posY, i] == block.id) {
                    cellMap[block.posY, i] = -1;
                }
            }
            else {
                if (cellMap[i, block.posX] == block.id) {
                    cellMap[i, block.posX] = -1;
                }
            }
        }

        // reset map data
        for (int j = 0; j < block.width; j++) {
            if (block.blockDirection == BlockDirection.BlockDirectionHorizon) {
                cellMap[block.posY, block.posX + j] = block.id;
            }
            else {
                cellMap[block.posY + j, block.posX] = block.id;
            }
        }
    }

    // get block cell pos array
    private Vector2[] getBlockCellPosArray(BlockController block) {
        Vector2[] posArray = new Vector2[block.width];
        if (block.blockDirection == BlockDirection.BlockDirectionHorizon) {
            for (int i = 0; i < block.width; i++) {
                posArray[i] = new Vector2(block.posX + i, block.posY);
            }
        }
        else {
            for (int i = 0; i < block.width; i++) {
                posArray[i] = new Vector2(block.posX, block.posY + i);
            }
        }
        return posArray;
    }

    // get block move range with blocking positions
    private Vector2 getBlockMoveRangeWithPosArray(BlockController block, Vector2[] posArray) {
        // Returns the lowest and highest start cell. E.g. a row of -1,-1,5,5,-1,-1 with block 5 at
        // x 2, width 2, gives (0, 4).
        int canMoveLeft = 0;
        int canMoveRight = 0;
        // move left
        if (block.blockDirection == BlockDirection.BlockDirectionHorizon) {
            // base pos
            canMoveLeft = (int)posArray[0].x;
            canMoveRight = (int)posArray[0].x;

            // ahead
            for (int i = (int)posArray[0].x; i >= 0; i--) {
                if (i - 1 >= 0) {
                    int tId = cellMap[block.posY, i - 1];
                    if (tId != -1) {
                        break;
                    }
                    canMoveLeft--;
                }
                else {
                    break;
                }
            }

            // The highest start is 6 - width, so the block's far end stays inside the board.
            for (int i = (int)posArray[0].x; i <= 6 - block.width; i++) {
                if (i + block.width < 6) {
                    int tId = cellMap[block.posY, i + block.width];
                    if (tId != -1) {
                        break;
                    }
                    canMoveRight++;
                }
                else {
                    break;
                }
            }
        }
        else {
            // base pos
            canMoveLeft = (int)posArray[0].y;
            canMoveRight = (int)posArray[0].y;

            // ahead
            for (int i = (int)posArray[0].y; i >= 0; i--) {
                if (i - 1 >= 0) {
                    int tId = cellMap[i - 1, block.posX];
                    if (tId != -1) {
                        break;
                    }
                    canMoveLeft--;
                }
                else {
                    break;
                }
            }

            for (int i = (int)posArray[0].y; i <= 6 - block.width; i++) {
                if (i + block.width < 6) {
                    int tId = cellMap[i + block.width, block.posX];
                    if (tId != -1) {
                        break;
                    }
                    canMoveRight++;
                }
                else {
                    break;
                }
            }
        }

        return new Vector2(canMoveLeft, canMoveRight);
    }

    #endregion

    #region helpers

    /// <summary>
    /// Prints one board row per line, for debugging.
    /// </summary>
    void printCellMap() {
        string printStr = "Cell map content:";
        for (int i = 0; i < 6; i++) {
            printStr = printStr + "\n";
            for (int j = 0; j < 6; j++) {
                printStr = printStr + cellMap[i, j] + ",\t";
            }
        }
        Debug.Log(printStr);
    }

    #endregion
}
