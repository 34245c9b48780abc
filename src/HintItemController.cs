/*
 * Builds the on-screen hint for one solution move of a block. initWithMove gives the child sprites
 * named HintBack and HintDirection their textures and rotations, and starts a looping arrow
 * animation. It then calls resetPosition last, which places the whole marker at the block's
 * position shifted by the move. Because the arrow is a child, its offset set earlier moves along
 * with the marker.
 */
using UnityEngine;

public class HintItemController : MonoBehaviour {
	public Texture2D solutionItemShortTexture;
	public Texture2D solutionItemLongTexture;
	public Texture2D solutionMoveTexture;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void initWithMove(Move move, BlockController block){
		SpriteRenderer[] spriteRenderer = GetComponentsInChildren<SpriteRenderer>();

		foreach (SpriteRenderer renderer in spriteRenderer){
			Texture2D texture;
			if(renderer.name == "HintBack"){
				// A block of width 2 gets the short back texture and any other width gets the long
				// one. Horizontal blocks turn it 90 degrees.
				texture = (block.width == 2) ? solutionItemShortTexture : solutionItemLongTexture;
				renderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));

				if(block.blockDirection == BlockDirection.BlockDirectionHorizon){
					renderer.transform.Rotate(new Vector3(0f, 0f, 90f));
				}
			}else if(renderer.name == "HintDirection"){
				texture = solutionMoveTexture;
				renderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));

				initMoveAction(renderer, move, block);
			}
		}

		resetPosition(move, block);
	}

	/// <summary>
	/// Rotates the arrow so that its local x axis points along the move. It then shifts the arrow
	/// opposite to the move by the move length, so the arrow starts at the block's current spot
	/// while the marker itself sits at the destination.
	/// </summary>
	private void initMoveAction(SpriteRenderer sprite, Move move, BlockController block){
		switch(move._direction){
		case Direction.left:{
			sprite.transform.Rotate(new Vector3(0f, 0f, 180f));
			// The length is distance times cellWidth over 100; for example, a distance of 2 with a
			// cellWidth of 100 gives 2 units.
			sprite.transform.position = new Vector3(sprite.transform.position.x + move._distance * block.cellWidth/100, 
			                                  sprite.transform.position.y, 0f);
		}
			break;
		case Direction.right:
			sprite.transform.position = new Vector3(sprite.transform.position.x - move._distance * block.cellWidth/100, 
			                                  sprite.transform.position.y, 0f);
			break;
		case Direction.up:{
			sprite.transform.Rotate(new Vector3(0f, 0f, 90f));
			sprite.transform.position = new Vector3(sprite.transform.position.x, 
			                                  sprite.transform.position.y - move._distance * block.cellWidth/100, 0f);
		}
			break;
		case Direction.down:{
			sprite.transform.Rotate(new Vector3(0f, 0f, 270f));
			sprite.transform.position = new Vector3(sprite.transform.position.x, 
			                                  sprite.transform.position.y + move._distance * block.cellWidth/100, 0f);
		}
			break;
		}

		// Loops the arrow forward along its local x by the move length every 1.4 seconds, sweeping
		// it toward the destination.
		spriteMoveRepeat(sprite.gameObject, move._distance * block.cellWidth/100);
	}

	private void resetPosition(Move move, BlockController block){
		// The marker is anchored to where the block sits after block.resetPosition has run.
		block.resetPosition();
		transform.position = block.transform.position;

		switch(move._direction){
		case Direction.left:
			transform.position = new Vector3(transform.position.x - block.cellWidth * move._distance/100, transform.position.y, 0f);
			break;
		case Direction.right:
			transform.position = new Vector3(transform.position.x + block.cellWidth * move._distance/100, transform.position.y, 0f);
			break;
		case Direction.up:
			transform.position = new Vector3(transform.position.x, transform.position.y + block.cellWidth * move._distance/100, 0f);
			break;
		case Direction.down:
			transform.position = new Vector3(transform.position.x, transform.position.y - block.cellWidth * move._distance/100, 0f);
			break;
		}
	}

	private void spriteMoveRepeat(GameObject obj, float dis){
		iTween.MoveBy (obj, iTween.Hash("x", dis, "easetype", iTween.EaseType.linear, "time", 1.4f, "looptype", iTween.LoopType.loop));
	}
}
