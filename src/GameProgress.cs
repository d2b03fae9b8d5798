/*
 * Captures a running game, on either the square or the hex board, as plain serializable objects
 * that ProgressData stores per mode. GetGameProgress copies the score, bomb count and flags and
 * converts each occupied board cell to TileData. GetGameProgressBlockListOnly reuses a stored
 * snapshot and refreshes only the pending blocks. In each class, SaveBlockList turns the block
 * pieces into data records.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable because ProgressData holds these objects in its binary save file, so TileData and
/// the block record types are written along with them.
/// </summary>
[System.Serializable]
public class GameProgress1010
{
    public TileData[,] matrix;

    public BlockData[] blockList;

    public int pointsScored, bombGenerateCount;

    public bool didUseHat, didWatchAd;

    public static GameProgress1010 GetGameProgress(GameController gameController)
    {
        GameProgress1010 ret = new GameProgress1010();
        Board board = gameController.board.GetComponent<Board>();
        ret.pointsScored = gameController.pointsScored;
        ret.bombGenerateCount = board.bombGenerateCount;
        ret.didUseHat = gameController.didUseHat;
        ret.didWatchAd = gameController.didWatchAd;

        GameObject[,] matrix = board.matrixFill;
        // The array has the same dimensions as the board; cells whose GameObject is null stay
        // null, which marks them as empty.
        TileData[,] tileDataArr = new TileData[matrix.GetLength(0), matrix.GetLength(1)];

        for (int x = 0; x < matrix.GetLength(0); x++)
        {
            for (int y = 0; y < matrix.GetLength(1); y++)
            {
                if (matrix[x, y] != null)
                {
                    tileDataArr[x, y] = TileData.GetTileData(matrix[x, y]);
                }
            }
        }

        ret.matrix = tileDataArr;

        ret.SaveBlockList(gameController.blockListMono);

        return ret;
    }
    public static GameProgress1010 GetGameProgressBlockListOnly(GameController gameController)
    {
        // Takes the stored object for the static current game mode, so the block list below is
        // replaced on that shared instance in place. DailyMode or a mode that was never saved
        // gives null and falls back to a full capture.
        GameProgress1010 ret = ProgressData.GetGameProgress1010(GameController.gameMode);
        if (ret == null)
        {
            return GetGameProgress(gameController);
        }

        ret.SaveBlockList(gameController.blockListMono);

        return ret;
    }

    public void SaveBlockList(BlockList bList)
    {
        List<BlockData> blList = new List<BlockData>();

        // Null slots are skipped, so the array is compacted: with three slots where the middle one
        // is used up, two entries are stored and their original positions are lost.
        foreach (GameObject block in bList.listBlocks)
        {
            if (block != null)
            {
                BlockData bData = new BlockData();
                Block b = block.GetComponent<Block>();

                bData.matrix = b.renderMatrix;
                bData.blockColor = b.shapeIndex;
                blList.Add(bData);
            }
        }

        blockList = blList.ToArray();
    }
}

[System.Serializable]
public class GameProgressHex
{
    public TileData[,] matrix;

    public BlockDataHex[] blockList;

    public int pointsScored, bombGenerateCount;

    public bool didUseHat, didWatchAd;

    public static GameProgressHex GetGameProgress(GameControllerHex gameController)
    {
        GameProgressHex ret = new GameProgressHex();
        BoardHex board = gameController.board.GetComponent<BoardHex>();
        ret.pointsScored = gameController.pointsScored;
        ret.bombGenerateCount = board.bombGenerateCount;
        ret.didUseHat = gameController.didUseHat;
        ret.didWatchAd = gameController.didWatchAd;

        GameObject[,] matrix = board.hexMatrixFill;
        TileData[,] tileDataArr = new TileData[matrix.GetLength(0), matrix.GetLength(1)];

        for (int x = 0; x < matrix.GetLength(0); x++)
        {
            for (int y = 0; y < matrix.GetLength(1); y++)
            {
                if (matrix[x, y] != null)
                {
                    tileDataArr[x, y] = TileData.GetTileDataHex(matrix[x, y]);
                }
            }
        }

        ret.matrix = tileDataArr;

        ret.SaveBlockList(gameController.blockList.GetComponent<BlockListHex>());

        return ret;
    }
    public static GameProgressHex GetGameProgressBlockListOnly(GameControllerHex gameController)
    {
        // If the controller returns null, a full snapshot is taken instead.
        GameProgressHex ret = gameController.GetGameProgress();
        if (ret == null)
        {
            return GetGameProgress(gameController);
        }

        ret.SaveBlockList(gameController.blockList.GetComponent<BlockListHex>());

        return ret;
    }

    public void SaveBlockList(BlockListHex bList)
    {
        List<BlockDataHex> blList = new List<BlockDataHex>();

        foreach (GameObject block in bList.listBlocks)
        {
            if (block != null)
            {
                BlockDataHex bData = new BlockDataHex();
                BlockHex b = block.GetComponent<BlockHex>();

                // Hex blocks are stored by the N and points values of their blockInfo rather than
                // by a render matrix.
                bData.N = b.blockInfo.N;
                bData.points = b.blockInfo.points;
                bData.blockColor = b.shapeIndex;
                blList.Add(bData);
            }
        }

        blockList = blList.ToArray();
    }
}
