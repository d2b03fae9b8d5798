using UnityEngine;

public class HexBlockRandomData {

    // Colour slot of each of the six shapes, in GetRandomBlockInfo's index order.
    static int[] shapeColors = { 0, 1, 2, 3, 4, 5 };

    /// <summary>
    /// Deals the shapes new colours; a new game or reset calls it, so colours vary between games.
    /// </summary>
    public static void RandomShapeColors()
    {
        // Any of the palette's colours may go to a shape, no two shapes sharing one where the
        // palette has room.
        int numColors = Mathf.Max(ThemeModeController.tileColors.Length, shapeColors.Length);
        int[] deck = new int[numColors];
        for (int i = 0; i < numColors; i++)
        {
            deck[i] = i;
        }
        for (int i = 0; i < shapeColors.Length; i++)
        {
            int j = Random.Range(i, numColors);
            int tmp = deck[i];
            deck[i] = deck[j];
            deck[j] = tmp;
            shapeColors[i] = deck[i];
        }
    }

    public static BlockInfo GetRandomBlockInfo(bool isSmall)
    {
        // Values 0 to 5 map onto the six shapes; 0 falls through to the default BlockOne.
        int randIndex = Random.Range(0, 6);
        //
        if(isSmall == true)
        {
            // Small requests always give the single-tile block.
            randIndex = 0;
        }
        //
        BlockInfo resBlockInfo = null;
        //
        switch (randIndex)
        {
            case 1:
                resBlockInfo = new BlockC();
                break;
            case 2:
                resBlockInfo = new BlockI();
                break;
            case 3:
                resBlockInfo = new BlockL();
                break;
            case 4:
                resBlockInfo = new BlockLF();
                break;
            case 5:
                resBlockInfo = new BlockT();
                break;
            default:
                resBlockInfo = new BlockOne();
                break;
        }
        //
        resBlockInfo.shapeIndex = shapeColors[randIndex] % ThemeModeController.tileColors.Length; //shape color
        return resBlockInfo;
    }
}
