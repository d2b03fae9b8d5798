using UnityEngine;

public class HexBlockRandomData {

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
        resBlockInfo.shapeIndex = randIndex % ThemeModeController.tileColors.Length; //shape color
        return resBlockInfo;
    }
}
