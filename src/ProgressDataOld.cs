/*
 * Serializable data for saved state: a hex block stored as its points, a count and a color index,
 * and a record holding one progress object per mode, five for square play and four for hex.
 */
using UnityEngine;

[System.Serializable]
public class BlockDataHex
{
    public Hex[] points;
    public int N;
    public int blockColor;
}

[System.Serializable]
public class ProgressDataOld{

    private static ProgressDataOld sharedProgressData;

	public GameProgress1010 progressClassic;
	public GameProgress1010 progressBomb;
	public GameProgress1010 progressHard;
	public GameProgress1010 progressRotate;
	public GameProgress1010 progressDoubleCross;

	public GameProgressHex progressClassicHex;
	public GameProgressHex progressBombHex;
	public GameProgressHex progressHardHex;
	public GameProgressHex progressRotateHex;
}
