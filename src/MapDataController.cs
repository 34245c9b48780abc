/*
 * Spawns one block object per block description under a given parent and keeps them in a list that
 * is searched linearly, by touch position or by id. initBlocks must run before either lookup,
 * otherwise both return null.
 */
using UnityEngine;
using System.Collections;

public class MapDataController : MonoBehaviour {
	public GameObject Block;
	public int best;
	public int level;
	public MapDifficult difficult;
	
	/// <summary>
	/// Holds GameObjects, not BlockControllers, and the lookups cast each entry back to GameObject.
	/// initBlocks appends without clearing, so a second call keeps the earlier blocks too.
	/// </summary>
	public ArrayList blocks = new ArrayList();


	// Use this for initialization
	void Awake()
	{
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void initBlocks(ArrayList blockData, Transform parent)
	{
		for (int i = 0; i < blockData.Count; i++)
		{
			GameObject obj = Instantiate(Block);
			BlockController blockController = obj.GetComponent<BlockController>();
			blockController.id = ((BlockData)blockData[i]).id;
			blockController.width = ((BlockData)blockData[i]).width; 
			blockController.blockDirection = ((BlockData)blockData[i]).blockDirection;
			blockController.posX = ((BlockData)blockData[i]).posX;
			blockController.posY = ((BlockData)blockData[i]).posY;
			blockController.transform.parent = parent;
			blockController.name = "Block" + blockController.id;
			blockController.initSprite();
			blocks.Add(obj);
		}
	}


	/// <summary>
	/// Returns the first block, in creation order, whose isTouchBlock accepts the position, or null
	/// when none does.
	/// </summary>
	public BlockController getBlockWithPos(Vector2 pos)
	{
		BlockController block = null;
		
		for (int j = 0; j < blocks.Count; j++)
		{
			if (((GameObject)blocks[j]).GetComponent<BlockController>().isTouchBlock(pos))
			{
				block = ((GameObject)blocks[j]).GetComponent<BlockController>();
				break;
			}
		}
		
		return block;
	}
	
	
	public BlockController getBlockWithId(int id)
	{
		BlockController block = null;
		
		for (int j = 0; j < blocks.Count; j++)
		{
			if (((GameObject)blocks[j]).GetComponent<BlockController>().id == id)
			{
				block = ((GameObject)blocks[j]).GetComponent<BlockController>();
				break;
			}
		}
		
		return block;

	}
}
