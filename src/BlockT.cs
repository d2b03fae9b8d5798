/// <summary>
/// The three-armed piece: the centre cell and every other neighbour around it.
/// </summary>
public class BlockT : BlockInfo
{
    public BlockT()
    {
        N = 1;
        points = new Hex[]
        {
            new Hex(0,0,0),
            new Hex(1,0,-1),
            new Hex(-1,1,0),
            new Hex(0,-1,1)
        };

        RandomRotation();
    }
}
