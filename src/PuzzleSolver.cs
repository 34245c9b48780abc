/*
 * Solves a sliding-block board on a 6x6 grid by breadth-first search and returns the move list
 * that frees block 0. initBlocks snapshots the block controllers into Block records. solveBlocks
 * renders each state to a Board whose code identifies it, skips states already seen and records
 * the move that reached each state. Once block 0's row is clear to the right edge, it walks those
 * moves backwards to build the answer. Blocks must keep the same order across states, since the
 * code depends on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

class Block
{
	public int _id;
	public int _y;
	public int _x;
	public bool _isHorizontal;
	public TileKind _kind;
	public int _length;
	public Block(int id, int y, int x, bool isHorizontal, TileKind kind, int length)
	{
		_id = id;
		_y = y;
		_x = x;
		_isHorizontal = isHorizontal;
		_kind = kind;
		_length = length;
	}

	/// <summary>
	/// Packs id into the low bits, y from bit 8 and x from bit 16: id 3, y 2, x 4 gives 3 | 512 |
	/// 262144 = 262659.
	/// </summary>
	public int hash()
	{
		return _id | _y << 8 | _x << 16;
	}
}

class Board
{
	public TileKind[] _data;
	public int[] _hashes;
	public int code;
	public Board() 
	{
		_data = new TileKind[6 * 6];
		// One hash slot per block; unused slots stay 0 and still feed the code.
		_hashes = new int[18];
	}

	public TileKind getData(int y, int x)
	{
		return _data[y * 6 + x];
	}

	public void setData(int y, int x, TileKind tk)
	{
		_data[y * 6 + x] = tk;
	}

	public override bool Equals(Object obj)
	{
		if (obj == null) return false;
		if (this.GetType() != obj.GetType()) return false;
		// Equality is by code alone, so two boards with the same code count as equal.
		return obj.GetHashCode() == this.GetHashCode();
	}

	public override int GetHashCode()
	{
		return code;
	}
}

class BoardAndLevel
{
	public int level;
	public Board board;
	public int code;
	
	public BoardAndLevel(Board board, int level)
	{	
		this.board = board;
		this.level = level;
		// Combines the board code with a search level so the same board can be keyed per level.
		code = board.code * 314159 + level;
	}
	
	public override bool Equals(Object obj)
	{
		if (obj == null) return false;
		if (this.GetType() != obj.GetType()) return false;
		return obj.GetHashCode() == this.GetHashCode();
	}
	
	public override int GetHashCode()
	{
		return code;
	}
}

class DepthAndMoveAndState
{
	public int depth;
	public Move move;
	public List<Block> state;
	public DepthAndMoveAndState(int depth, Move move, List<Block> state)
	{	
		this.depth = depth;
		this.move = move;
		this.state = state;
	}
}



public class Move {
	public Direction _direction;
	public int _blockId;
	public int _distance;
	public Move(int blockId, Direction direction, int distance)
	{
		_blockId = blockId;
		_direction = direction;
		_distance = distance;
	}


}

public class PuzzleSolver : MonoBehaviour {

	private List<Block> blocks;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void initBlocks(ArrayList bArray)
	{
		blocks = resetBlocks(bArray);
	}

	
	delegate void CommonBodyDelegate(Direction direction, int distance);
	Board renderBlocks(List<Block> blocks)
	{
		byte tailHashIndex = 0;
		Board board = new Board();
		for (int i = 0; i < blocks.Count; i++)
		{
			Block block = blocks[i];
			if(block._isHorizontal){
				for(int j = 0; j < block._length; j++)
				{
					// Block 0 is drawn as the prisoner, every other block as wall.
					board.setData(block._y, block._x + j, block._id == 0 ? TileKind.prisoner : TileKind.wall);
				}
			}else{
				for(int j = 0; j < block._length; j++)
				{
					board.setData(block._y + j, block._x, block._id == 0 ? TileKind.prisoner : TileKind.wall);
				}
			}
			board._hashes[tailHashIndex++] = block.hash();		
		}
		
		// Folds all 18 slots, starting from 18, as code = code * 314159 + hash, so block order
		// changes the code.
		int code = board._hashes.Length;
		for (int i = 0; i < board._hashes.Length; i++)
			code = code * 314159 + board._hashes[i];
		
		board.code = code;
		return board;
	}
	
	
	public List<Move> solveBlocks()
	{
		List<Move> result = new List<Move>();
		Dictionary<BoardAndLevel, Move> map = new Dictionary<BoardAndLevel, Move>();
		int maxLevel = 0;
		BoardAndLevel boardAndLevel = new BoardAndLevel(renderBlocks(blocks), maxLevel);
		// The move with block id -1 marks the start and ends the backward walk.
		map.Add(boardAndLevel, new Move(-1, Direction.left, 1));
		Dictionary<int, Board> visited = new Dictionary<int, Board>();
		List<DepthAndMoveAndState> queue = new List<DepthAndMoveAndState>();
		queue.Add(new DepthAndMoveAndState(1, new Move(-1, Direction.left, 0), blocks));
		
		while (queue.Count != 0)
		{
			DepthAndMoveAndState dmas = queue[0];
			
			int level = dmas.depth;
			Move lastMove = dmas.move;
			List<Block> lastState = dmas.state;
			// Taking from the front of the list makes this a breadth-first search, so the first
			// solved state found is reached in the fewest moves.
			queue.RemoveAt(0);
			
			if (level > maxLevel)
			{
				maxLevel = level;
			}
			Board boardKey = renderBlocks(lastState);
			Board isVisited = null;
			visited.TryGetValue(boardKey.code, out isVisited);
			if (isVisited != null)
			{
				continue;
			}
			visited.Add(boardKey.code, boardKey);
			BoardAndLevel bal = new BoardAndLevel(boardKey, maxLevel);
			map.Add(bal, lastMove);

			//chk result
			Block prisoner = lastState.Find(delegate(Block obj){
				return obj._kind == TileKind.prisoner;
			});
			bool isSolved = true;
			// Solved when every cell to the right of the prisoner in its row is empty.
			for (int i = prisoner._x + prisoner._length; i < 6; i++)
			{
				isSolved = isSolved && boardKey.getData(prisoner._y, i) == TileKind.empty;
				if (!isSolved) break;
			}
			if (isSolved)
			{
				Block target = lastState.Find(delegate(Block obj){
					return obj._id == 0;
				});
				// The final move slides block 0 to the right edge: x 1 and length 2 give distance
				// 6 - 1 - 2 = 3.
				Move endMove = new Move(0, Direction.right, 6 - target._x - target._length);
				result.Add(endMove);
				Move itMove = map[new BoardAndLevel(boardKey, level)];
				while(itMove != null)
				{
					if (itMove._blockId == -1)
						break;
					
					Move move = new Move(itMove._blockId, itMove._direction, itMove._distance);
					result.Insert(0, move);
					Block block = lastState.Find(delegate(Block obj){
						return obj._id == itMove._blockId;
					});
					
					// Undoes each recorded move on lastState by moving the block the opposite way,
					// then re-renders to look up the move that led to the earlier board;
					// prepending keeps the result in play order.
					switch (itMove._direction)
					{
					case Direction.left:
						block._x += itMove._distance;
						break;
					case Direction.right:
						block._x -= itMove._distance;
						break;
					case Direction.up:
						block._y += itMove._distance;
						break;
					case Direction.down:
						block._y -= itMove._distance;
						break;
					}
					
					boardKey = renderBlocks(lastState);
					level--;
					itMove = map[new BoardAndLevel(boardKey, level)];
				}
				
				break;
			}



			//查询所有的下一步方案
			for (int index = 0; index < lastState.Count; index++)
			{
				Block block = lastState[index];

				// Copies lastState after the block has been shifted in place, so the copy holds
				// the moved position; boards not yet seen are queued one level deeper.
				CommonBodyDelegate body = delegate(Direction direction, int distance) {
					List<Block> nextState = copyBlocks(lastState);
					Board chkVisited = renderBlocks(nextState);
					Board isBoardVisited = null;
					visited.TryGetValue(chkVisited.code, out isBoardVisited);
					if (isBoardVisited == null)
					{
						queue.Add(new DepthAndMoveAndState(level + 1, new Move(block._id, direction, distance), nextState));

					}
				};
				
				if (block._isHorizontal)
				{
					int origin = block._x;
					for(int left = 1; left < 6; left++)
					{
						int newX = origin - left;
						if(newX >= 0 && boardKey.getData(block._y, newX) == TileKind.empty)
						{
							block._x = newX;
							body(Direction.left, left);
						}else
						{
							break;
						}
					}
					
					for(int right = 1; right < 6; right++)
					{
						// Checks the cell just past the block's right end: origin 2 and length 2
						// test x 4 for a one-cell move.
						int newX = origin + right - 1 + block._length;
						if(newX < 6 && boardKey.getData(block._y, newX) == TileKind.empty)
						{
							block._x = origin + right;
							body(Direction.right, right);
						}else
						{
							break;
						}
					}
					// Restores the block so later blocks expand from the unmodified state.
					block._x = origin;
				}else
				{
					int origin = block._y;
					for(int up = 1; up < 6; up++)
					{
						int newY = origin - up;
						if(newY >= 0 && boardKey.getData(newY, block._x) == TileKind.empty)
						{
							block._y = newY;
							body(Direction.up, up);
						}else
						{
							break;
						}
					}
					
					for(int down = 1; down < 6; down++)
					{
						// Checks the cell just below the block's lower end.
						int newY = origin + down -1 + block._length;
						if(newY < 6 && boardKey.getData(newY, block._x) == TileKind.empty)
						{
							block._y = origin + down;
							body(Direction.down, down);
						}else
						{
							break;
						}
					}
					block._y = origin;
				}
			}
		}
		return result;
	}


	private List<Block> resetBlocks(ArrayList bArray)
	{
		List<Block> blocks = new List<Block>();
		
		for (int i = 0; i < bArray.Count; i++)
		{
			BlockController blc = ((GameObject)bArray[i]).GetComponent<BlockController>();
			TileKind tk = blc.id == 0 ? TileKind.prisoner : TileKind.wall;
			// posY and posX become the record's y and x, and a horizontal direction sets
			// _isHorizontal.
			Block block = new Block(blc.id, blc.posY, blc.posX, blc.blockDirection == BlockDirection.BlockDirectionHorizon, tk, blc.width);
			blocks.Add(block);
		}
		return blocks;
	}
	/// <summary>
	/// Deep copy, so queued states do not share Block objects with the state being expanded.
	/// </summary>
	private List<Block> copyBlocks(List<Block> blocks)
	{
		List<Block> newBlocks = new List<Block>();
		for (int i = 0; i < blocks.Count; i++)
		{
			Block block = new Block(blocks[i]._id, blocks[i]._y, blocks[i]._x, blocks[i]._isHorizontal, blocks[i]._kind, blocks[i]._length);
			newBlocks.Add(block);
		}
		return newBlocks;
	}
	
}
