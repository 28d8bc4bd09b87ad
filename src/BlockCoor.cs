/*
 * Immutable row and column pair locating a cell of the battle board.
 */
using UnityEngine;

public class BlockCoor
{
	public BlockCoor(int r, int c) {
		row = r;
		col = c;
	}

	public int row{ get; private set; }

	public int col{ get; private set; }
}
