/*
 * Loads a binary level file from streaming assets when the component wakes, reads its header of
 * four big-endian counts, and extracts one map as PuzzleData on request. Awake builds the path and
 * calls getLevelFileData, which reads the bytes. parseFileData then fills the difficulty counts
 * that getPuzzleDataFromDifficultAndLevel uses to skip earlier difficulties. That lookup walks the
 * groups after the header and unpacks the chosen six-byte record into twelve 4-bit cells.
 * initMapBlocks then turns those cells into horizontal and vertical BlockData entries.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class LevelFileReader : MonoBehaviour
{
    

    public string filePath;

    /// <summary>
    /// Holds the whole file once it is loaded. Every lookup parses from the start of this array
    /// with a fresh reader.
    /// </summary>
    byte[] data;

    /// <summary>
    /// Set only after the bytes are read and the header is parsed. Both steps are synchronous, so
    /// the flag is already true when Awake returns.
    /// </summary>
    public bool isDataReady;

    /// <summary>
    /// Read from the first header field; the code shown never uses it.
    /// </summary>
    public int totalMapCount;//地图总数

    //地图各个难度数量
    public int easyMapCount;
    /// <summary>
    /// These counts come from the header. Easy and normal are summed in the lookup to find where
    /// each difficulty's groups start.
    /// </summary>
    public int normalMapCount;
    public int hardMapCount;

    public ArrayList mapArray = new ArrayList();

    /// <summary>
    /// Gives the meaning of one 4-bit cell of a map record. 0 gives no block. 1–5 give one width-2
    /// block at offset value−1, and 6–9 give one width-3 block at offset value−6. 10–12 give two
    /// width-2 blocks at 0 and at 2, 3 or 4. 13 gives blocks at 1 and 3, 14 at 1 and 4, and 15 at 2
    /// and 4.
    /// </summary>
    public enum PuzzleMap
    {
        PuzzleMapNoStrip = 0x0,
        PuzzleMapSingleSmallStrip0 = 0x1,
        PuzzleMapSingleSmallStrip1 = 0x2,
        PuzzleMapSingleSmallStrip2 = 0x3,
        PuzzleMapSingleSmallStrip3 = 0x4,
        PuzzleMapSingleSmallStrip4 = 0x5,
        PuzzleMapSingleBigStrip0 = 0x6,
        PuzzleMapSingleBigStrip1 = 0x7,
        PuzzleMapSingleBigStrip2 = 0x8,
        PuzzleMapSingleBigStrip3 = 0x9,
        PuzzleMapDoubleSmallStrip02 = 0xa,
        PuzzleMapDoubleSmallStrip03 = 0xb,
        PuzzleMapDoubleSmallStrip04 = 0xc,
        PuzzleMapDoubleSmallStrip13 = 0xd,
        PuzzleMapDoubleSmallStrip14 = 0xe,
        PuzzleMapDoubleSmallStrip24 = 0xf,
    }

    void Awake()
    {
        // Loading happens in Awake, so the bytes and counts are set before this component's own
        // Start runs.
        filePath = Path.Combine(Application.streamingAssetsPath, "LevelData/data.bytes");
        getLevelFileData();
  
    }
	// Use this for initialization
	void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

    /// <summary>
    /// 文件读取获取map文件。
    /// </summary>
    private void getLevelFileData()
    {
        
        // Where streamingAssetsPath is a URL rather than a file path (on Android, for example),
        // File cannot open it. In that case WWW fetches the bytes and this loop blocks the frame
        // until the download reports done.
        if(filePath.Contains("://"))  //网页  
        {  
            WWW www = new WWW(filePath);  
            while(!www.isDone)
            {
                
            }
            data = www.bytes;
          
        }
        else //单机  
        {
            data = File.ReadAllBytes (filePath);
        }
        // The header must be parsed before isDataReady is raised, because lookups depend on the
        // difficulty counts.
        parseFileData();
        isDataReady = true;
    }
    /// <summary>
    /// 读取文件中特定的地图信息，返回PuzzleData
    /// </summary>
    /// <returns>The puzzle data.</returns>
    /// <param name="difficult">Map difficulty.</param>
    /// <param name="level">Level within the difficulty.</param>
    public PuzzleData getPuzzleDataFromDifficultAndLevel(MapDifficult difficult, int level)
    {
        MemoryStream stream = new MemoryStream(data);
        // The first 16 bytes are the four big-endian counts that parseFileData reads; the lookup
        // skips them. Each call uses its own stream, so calls share no position and can come in
        // any order, but data must already be loaded.
        BinaryReader reader = new BinaryReader(stream);
        //跳过参数numMaps
        reader.ReadBytes(16);
        // step is the number of maps belonging to earlier difficulties: 0 for easy, easyMapCount
        // for normal, and easy plus normal for hard.
        int step = 0;
        int stepCount = 0;
        if (difficult != MapDifficult.MapDifficultEasy)
        {
            switch (difficult)
            {
                case MapDifficult.MapDifficultNormal:
                    step += easyMapCount;
                    break;
                case MapDifficult.MapDifficultHard:
                    step += easyMapCount;
                    step += normalMapCount;
                    break;
            }
            // After the header the file is a run of groups, each one value byte, one count byte,
            // then count six-byte records. Whole groups are skipped until the running total
            // reaches step. Both branches skip the same bytes, and the loop ends after the group
            // that brings stepCount to or past step. Example: easyMapCount 10 with groups of 4 and
            // 6 gives totals 4 then 10, so the normal difficulty starts at the third group.
            while (stepCount < step)
            {
                reader.ReadByte();
                byte mapCount = reader.ReadByte();
                stepCount += mapCount;
                if (stepCount == step)
                {
                    reader.ReadBytes(mapCount * 6);
                    break;
                }
                else
                {
                    reader.ReadBytes(mapCount * 6);
                }
            }
        }
        // Each group's count is subtracted from curLevel; the group in which it drops to zero or
        // below holds the level. curLevel is then restored to the 1-based position inside that
        // group. Example: counts 3 and 4, level 5. The first group gives 5−3=2 and skips 18 bytes.
        // The second gives 2−4=−2, which is restored to 2. best is then the second group's value
        // byte and the second record of that group is read.
        int best = 0;
        int curLevel = level;
        // A level beyond the last group runs the reader to the end of data, and ReadByte then
        // throws EndOfStreamException.
        while (curLevel > 0)
        {
            best = reader.ReadByte();
            byte mapCount = reader.ReadByte();
            curLevel -= mapCount;
            if (curLevel <= 0)
            {
                curLevel += mapCount;
                break;
            }
            int skipCount = mapCount * 6;
            if (skipCount != 0)
            {
                reader.ReadBytes(skipCount);
            }
        }
        // Moves to the wanted record inside the group. A level of 0 or less never enters the loop
        // above, so this count is negative and ReadBytes throws ArgumentOutOfRangeException.
        int skip = (curLevel - 1) * 6;
        if (skip != 0)
        {
            reader.ReadBytes(skip);
        }
        // One record is 6 bytes, that is 12 cells. Cells 0–5 describe rows and cells 6–11 describe
        // columns.
        byte[] mapByte = reader.ReadBytes(6);
        int[] retData = new int[12];
        //解码：一个byte代表两个积木信息
        for (int i = 0; i < 12; i+=2)
        {
            // The high nibble comes first, so a byte of 0x3A yields the cells 3 and then 10.
            retData[i] = mapByte[i / 2] >> 4;
            retData[i + 1] = mapByte[i / 2] & 15;
        }
        PuzzleData puzzleData = new PuzzleData();
        puzzleData.best = best;
        puzzleData.level = level;

        puzzleData.difficult = difficult;
        initMapBlocks(puzzleData, retData);
        stream.Close();
        reader.Close();
        return puzzleData;
            
    }
    /// <summary>
    /// 初始化Puzzlemap信息。
    /// </summary>
    private void parseFileData()
    {

        // Reads only the 16-byte header: the total first, then three per-difficulty counts.
        MemoryStream stream = new MemoryStream (data);
        BinaryReader reader = new BinaryReader (stream);
        totalMapCount = getBigEndianInt32 (reader);
        for(int i = 0; i < 3; i++)
        {
            int mapCount = getBigEndianInt32 (reader);
            // The loop index is cast to MapDifficult, so which field receives each count depends
            // on that enum's numeric values.
            switch ((MapDifficult)i)
            {
                case MapDifficult.MapDifficultEasy:
                    easyMapCount = mapCount;
                    break;
                case MapDifficult.MapDifficultNormal:
                    normalMapCount = mapCount;
                    break;
                case MapDifficult.MapDifficultHard:
                    hardMapCount = mapCount;
                    break;
            }
        }

    }

    /// <summary>
    /// The file stores integers most-significant byte first. The bytes are reversed for
    /// BitConverter, which then reads them in host order. On a little-endian host, 00 00 01 2C
    /// becomes 2C 01 00 00, which reads as 300.
    /// </summary>
    private int getBigEndianInt32(BinaryReader br)
    {
        byte[] buffer = br.ReadBytes (4);
        System.Array.Reverse(buffer);
        return System.BitConverter.ToInt32 (buffer, 0);
    }

    /// <summary>
    /// Compares index with each count in turn and falls back to easy when none is larger.
    /// </summary>
    private MapDifficult getDifficultFromIndex(int index)
    {
        if(index < easyMapCount)
        {
            return MapDifficult.MapDifficultEasy;
        }
        else if(index < normalMapCount)
        {
            return MapDifficult.MapDifficultNormal;
        }
        else if(index < hardMapCount)
        {
            return MapDifficult.MapDifficultHard;
        }
        return MapDifficult.MapDifficultEasy;//越界保护
    }
   
    /// <summary>
    /// Cells 0–5 are rows (posY is the cell index) and hold horizontal blocks; cells 6–11 are
    /// columns (posX is index−6) and hold vertical blocks. Offsets follow the table on PuzzleMap. A
    /// width-2 block starts at most at 4 and a width-3 block at most at 3, so every block ends
    /// inside cells 0–5.
    /// </summary>
    private void initMapBlocks(PuzzleData mapData, int[] blockData)
    {
        mapData.blocks = new ArrayList();
        // Ids count up from 1 in the order blocks are added, rows before columns. The block given
        // id 0 does not advance the counter.
        int idCount = 1;
        //机关块从右往左第1-6个
        for (int i = 0; i < 6; ++i)
        {
            switch (blockData[i])
            {
                case (int)PuzzleMap.PuzzleMapNoStrip:
                    break;
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip0:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip1:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip2:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip3:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip4:
                    // Only in row 2 does the single small block get id 0 instead of the next id.
                    // Its width, direction and offset match the other rows. Example: value 3 in
                    // row 1 gives posX 2, covering x 2–3.
                    BlockData block5 = new BlockData();
                    //第3行固定填充En
                    if (i != 2)
                    {
                        block5.id = idCount++;
                        block5.width = 2;
                        block5.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block5.posX = blockData[i] - 1;
                        block5.posY = i;
                    }
                    else
                    {
                        block5.id = 0;
                        block5.width = 2;
                        block5.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block5.posX = blockData[i] - 1;
                        block5.posY = i;
                    }
                    mapData.blocks.Add(block5);
                    break;
                case (int)PuzzleMap.PuzzleMapSingleBigStrip0:
                case (int)PuzzleMap.PuzzleMapSingleBigStrip1:
                case (int)PuzzleMap.PuzzleMapSingleBigStrip2:
                case (int)PuzzleMap.PuzzleMapSingleBigStrip3:
                    // Big blocks take the next id in every row, including row 2. Example: value 8
                    // in row 4 gives posX 2 and width 3, covering x 2–4.
                    BlockData block6 = new BlockData();
                    block6.id = idCount++;
                    block6.width = 3;
                    block6.blockDirection = BlockDirection.BlockDirectionHorizon;
                    block6.posX = blockData[i] - 6;
                    block6.posY = i;
                    mapData.blocks.Add(block6);
                    break;
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip02:
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip03:
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip04:
                    // The first block is always at 0 and the second at 2+(value−10); value 11 puts
                    // it at 3. In row 2 the second block gets id 0.
                    BlockData block7 = new BlockData();
                    BlockData block8 = new BlockData();
                    if (i != 2)
                    {
                        block7.id = idCount++;
                        block7.width = 2;
                        block7.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block7.posX = 0;
                        block7.posY = i;
                        block8.id = idCount++;
                        block8.width = 2;
                        block8.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block8.posX = 2 + (blockData[i] - 10);
                        block8.posY = i;
                    }
                    else
                    {
                        block7.id = idCount++;
                        block7.width = 2;
                        block7.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block7.posX = 0;
                        block7.posY = i;
                        block8.id = 0;
                        block8.width = 2;
                        block8.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block8.posX = 2 + (blockData[i] - 10);
                        block8.posY = i;
                    }
                    mapData.blocks.Add(block7);
                    mapData.blocks.Add(block8);
                    break;
                // These fixed pairs follow the same rule: in row 2 the second block of the pair
                // gets id 0 and the first still takes the next id.
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip13:
                    BlockData block10 = new BlockData();
                    BlockData block11 = new BlockData();
                    if (i != 2)
                    {
                        block10.id = idCount++;
                        block10.width = 2;
                        block10.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block10.posX = 1;
                        block10.posY = i;
                        block11.id = idCount++;
                        block11.width = 2;
                        block11.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block11.posX = 3;
                        block11.posY = i;
                    }
                    else
                    {
                        block10.id = idCount++;
                        block10.width = 2;
                        block10.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block10.posX = 1;
                        block10.posY = i;
                        block11.id =0;
                        block11.width = 2;
                        block11.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block11.posX = 3;
                        block11.posY = i;
                    }
                    mapData.blocks.Add(block10);
                    mapData.blocks.Add(block11);
                    break;
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip14:
                    BlockData block12 = new BlockData();
                    BlockData block13 = new BlockData();
                    if (i != 2)
                    {
                        block12.id = idCount++;
                        block12.width = 2;
                        block12.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block12.posX = 1;
                        block12.posY = i;
                        block13.id = idCount++;
                        block13.width = 2;
                        block13.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block13.posX = 4;
                        block13.posY = i;
                    }
                    else
                    {
                        block12.id = idCount++;
                        block12.width = 2;
                        block12.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block12.posX = 1;
                        block12.posY = i;
                        block13.id = 0;
                        block13.width = 2;
                        block13.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block13.posX =4;
                        block13.posY = i;
                    }
                    mapData.blocks.Add(block12);
                    mapData.blocks.Add(block13);
                    break;
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip24:
                    BlockData block14 = new BlockData();
                    BlockData block15 = new BlockData();
                    if (i != 2)
                    {
                        block14.id = idCount++;
                        block14.width = 2;
                        block14.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block14.posX = 2;
                        block14.posY = i;
                        block15.id = idCount++;
                        block15.width = 2;
                        block15.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block15.posX = 4;
                        block15.posY = i;
                    }
                    else
                    {
                        block14.id = idCount++;
                        block14.width = 2;
                        block14.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block14.posX = 2;
                        block14.posY = i;
                        block15.id = 0;
                        block15.width = 2;
                        block15.blockDirection = BlockDirection.BlockDirectionHorizon;
                        block15.posX = 4;
                        block15.posY = i;
                    }
                    mapData.blocks.Add(block14);
                    mapData.blocks.Add(block15);
                    break;
            }
        }
        //垂直方向
        for (int i = 6; i < 12; ++i)
        {
            switch (blockData[i])
            {
                case (int)PuzzleMap.PuzzleMapNoStrip:
                    break;
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip0:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip1:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip2:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip3:
                case (int)PuzzleMap.PuzzleMapSingleSmallStrip4:
                    // Column cells have no id-0 case, so every vertical block takes the next id.
                    // Example: cell 8 with value 2 gives posX 2 and posY 1.
                    BlockData block = new BlockData();
                    block.id = idCount++;
                    block.width = 2;
                    block.blockDirection = BlockDirection.BlockDirectionVertical;
                    block.posX = i - 6;
                    block.posY = blockData[i] - 1;
                    mapData.blocks.Add(block);
                    break;
                case (int)PuzzleMap.PuzzleMapSingleBigStrip0:
                case (int)PuzzleMap.PuzzleMapSingleBigStrip1:
                case (int)PuzzleMap.PuzzleMapSingleBigStrip2:
                case (int)PuzzleMap.PuzzleMapSingleBigStrip3:				
                    BlockData block6 = new BlockData();
                    block6.id = idCount++;
                    block6.width = 3;
                    block6.blockDirection = BlockDirection.BlockDirectionVertical;
                    block6.posX = i - 6;
                    block6.posY = blockData[i] - 6;
                    mapData.blocks.Add(block6);
                    break;
                // The vertical pair lies in column i−6 at rows 0 and 2+(value−10); value 12 puts
                // the second block at row 4.
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip02:
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip03:
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip04:
                    BlockData block7 = new BlockData();
                    BlockData block8 = new BlockData();
                    block7.id = idCount++;
                    block7.width = 2;
                    block7.blockDirection = BlockDirection.BlockDirectionVertical;
                    block7.posX = i - 6;
                    block7.posY = 0;
                    block8.id = idCount++;
                    block8.width = 2;
                    block8.blockDirection = BlockDirection.BlockDirectionVertical;
                    block8.posX = i - 6;
                    block8.posY = 2 + (blockData[i] - 10);
                    mapData.blocks.Add(block7);
                    mapData.blocks.Add(block8);
                    break;
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip13:
                    BlockData block10 = new BlockData();
                    BlockData block11 = new BlockData();
                    block10.id = idCount++;
                    block10.width = 2;
                    block10.blockDirection = BlockDirection.BlockDirectionVertical;
                    block10.posX = i - 6;
                    block10.posY = 1;
                    block11.id = idCount++;
                    block11.width = 2;
                    block11.blockDirection = BlockDirection.BlockDirectionVertical;
                    block11.posX = i - 6;
                    block11.posY = 3;
                    mapData.blocks.Add(block10);
                    mapData.blocks.Add(block11);
                    break;
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip14:
                    BlockData block12 = new BlockData();
                    BlockData block13 = new BlockData();
                    block12.id = idCount++;
                    block12.width = 2;
                    block12.blockDirection = BlockDirection.BlockDirectionVertical;
                    block12.posX = i - 6;
                    block12.posY = 1;
                    block13.id = idCount++;
                    block13.width = 2;
                    block13.blockDirection = BlockDirection.BlockDirectionVertical;
                    block13.posX = i - 6;
                    block13.posY = 4;
                    mapData.blocks.Add(block12);
                    mapData.blocks.Add(block13);
                    break;
                case (int)PuzzleMap.PuzzleMapDoubleSmallStrip24:
                    BlockData block14 = new BlockData();
                    BlockData block15 = new BlockData();
                    block14.id = idCount++;
                    block14.width = 2;
                    block14.blockDirection = BlockDirection.BlockDirectionVertical;
                    block14.posX = i - 6;
                    block14.posY = 2;
                    block15.id = idCount++;
                    block15.width = 2;
                    block15.blockDirection = BlockDirection.BlockDirectionVertical;
                    block15.posX = i - 6;
                    block15.posY =4;
                    mapData.blocks.Add(block14);
                    mapData.blocks.Add(block15);
                    break;
            }
        }

    }



  
}
