/*
 * Serializable containers for save data, holding the board's tile numbers and the sound setting.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Prime31;

[Serializable]
class BoardTile
{
	public TempTile[,] tileArray;

	public void SetTiles(Tile[,] other)
	{

		// Only the first dimension is read, so the grid is taken as square. A 4x4 Tile grid
		// becomes a 4x4 TempTile grid holding each number.
		int length = other.GetLength(0);
		tileArray = new TempTile[length, length];
		for (int i = 0; i < length; i++)
			for (int j = 0; j < length; j++) {
				tileArray [i, j] = new TempTile ();
				tileArray [i, j].number = other [i, j].number;
			}
	}

}


[Serializable]
class TempTile
{
	
	public int number;
}

[Serializable]
class SoundInfo
{
	public bool soundOn;
}
