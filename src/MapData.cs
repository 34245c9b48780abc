/*
 * Plain records for one block's placement, and for one puzzle's level, difficulty, best value and
 * blocks.
 */
using System.Collections;

public class BlockData
{
    public int id;
    public int width;
    public BlockDirection blockDirection;
    public int posX;
    public int posY;
}


public class PuzzleData
{
    public int best;
    public int level;
    public MapDifficult difficult;
    public ArrayList blocks;
}
