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

		int lenght = other.GetLength(0);
		tileArray = new TempTile[lenght, lenght];
		for (int i = 0; i < lenght; i++)
			for (int j = 0; j < lenght; j++) {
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
