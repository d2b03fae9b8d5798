/*
 * A serializable pair of a block's integer cell matrix and its integer color.
 */
using System;
using UnityEngine;

[Serializable]
public class BlockData
{
    public int[,] matrix;

    public int blockColor;

    public BlockData()
    {

    }

    public BlockData(int[,] mtx, int bColor)
    {
        matrix = mtx;
        blockColor = bColor;
    }
}
