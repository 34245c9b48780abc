/*
 * Fills one level-select button. It shows the level number and best value as text, turns on as
 * many of the three star images as the rating, and draws a miniature board with one prefab
 * instance per block description, each placed under the small map background.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelButtonController : MonoBehaviour
{
    public Image smallMapBack;
    public Image[] stars;
    public Text levelText;
    public Text bestText;
    public GameObject SmallMapBlock;
    public ArrayList blocks;
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
    /// <summary>
    /// 初始化LevelButton关卡场景信息
    /// </summary>
    /// <param name="best">最佳时间.</param>
    /// <param name="starCount">星级评分</param>
    /// <param name="blocks">地图信息</param>
    public void initLevelButton(int levelId, int best, int starCount, ArrayList blocks)
    {
        levelText.text = "" + levelId;
        bestText.text = "" + best;
        // Exactly three star images are handled, so stars must hold at least three. With starCount
        // 2, stars 0 and 1 show and star 2 hides; 0 or less hides all three, and 3 or more shows
        // all three.
        for(int i = 0; i < 3; i++)
        {
            stars[i].gameObject.SetActive(i < starCount);
        }
        initBlocks(blocks);

    }

    private void initBlocks(ArrayList blocks)
    {
        // The list holds the created GameObjects and is replaced with a new list on each call.
        this.blocks = new ArrayList();
        //根据blocks信息添加显示积木
        for(int i = 0; i < blocks.Count; i++)
        {
            // Passing false places the copy by its local layout relative to the background rather
            // than keeping its world position.
            GameObject blockObj = Instantiate(SmallMapBlock, smallMapBack.transform, false); 
            SmallMapBlockController block = blockObj.GetComponent<SmallMapBlockController>();
            block.id = ((BlockData)blocks[i]).id;
            block.width = ((BlockData)blocks[i]).width;
            block.blockDirection = ((BlockData)blocks[i]).blockDirection;
            block.posX = ((BlockData)blocks[i]).posX;
            block.posY = ((BlockData)blocks[i]).posY;
            block.name = "Block" + block.id;
            block.initSprite();
            this.blocks.Add(blockObj);
        }
    }
   
}
