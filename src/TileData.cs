/*
 * Serializable snapshot of a tile's shape index, bomb and dot counts and ice flag, filled from a
 * Tile or TileHex component by the static factories.
 */
using System;
using UnityEngine;
[Serializable]
public class TileData
{
    public int shapeColorName;
    public int bombCount = 0;
    public int dotCount = 0;
    public bool isIce;

    public TileData() { }

    public bool IsIce()
    {
        return isIce;
    }

    public TileData(int colorName) {
        shapeColorName = colorName;
    }
    public static TileData GetTileData(GameObject tile)
    {
        TileData data = new TileData();
        Tile tileScript = tile.GetComponent<Tile>();
        data.shapeColorName = tileScript.shapeIndex;
        data.bombCount = tileScript.bombCount;
        data.dotCount = tileScript.myNumDots;
        // Ice comes from the GameObject's tag, not from the Tile component; any other tag gives
        // false.
        data.isIce = tile.tag == "TileIce";
        return data;
    }
    public static TileData GetTileDataHex(GameObject tile)
    {
        // Only bomb count and shape index are copied, so dotCount stays 0 and isIce false.
        TileData data = new TileData();
        TileHex tileScript = tile.GetComponent<TileHex>();
        data.bombCount = tileScript.bombCount;
        data.shapeColorName = tileScript.shapeIndex;
        return data;
    }
}
