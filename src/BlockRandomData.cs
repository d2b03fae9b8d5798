/*
 * Holds the catalogue of puzzle pieces as 0/1 grids and hands out a random, randomly turned piece
 * for the current game mode. A lazily created shared instance builds every table once in its
 * constructor, and the static helpers reach it through GetSharedInstance. GetRandomShapeData picks
 * the table from GameController.gameMode: Hard uses the merged normal-plus-hard list, DoubleCross
 * first draws a difficulty tier, and any other mode uses the weighted normal list. It then chooses
 * an entry, sets the colour index and passes the grid through GetRotatedMatrix with a random turn.
 * GetRandomColor separately picks one of the nine palette colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockRandomData
{
    /// <summary>
    /// Created on the first GetSharedInstance call and kept for the rest of the run, so the tables
    /// are built only once.
    /// </summary>
    static BlockRandomData sharedInstance;

    /// <summary>
    /// Normal-mode pieces. GetRandIndexShapeData returns positions into this array, so reordering
    /// or adding entries changes which shape each weight applies to.
    /// </summary>
    public BlockData[] shapeData;
    public BlockData[] shapeDataBig;
    public BlockData[] shapeDataSmall;
    /// <summary>
    /// Starts as the 21 hard-only shapes and is replaced in the constructor by a 30-entry array
    /// with the nine normal shapes in front.
    /// </summary>
    public BlockData[] shapeDataHard;

    /// <summary>
    /// The three DoubleCross tiers are chosen per piece by GetShapeDataDoubleCross. For a small
    /// piece the first entry of the drawn tier is used, which in the easy tier is the three-row
    /// zigzag.
    /// </summary>
    public BlockData[] shapeDataDoubleCrossEasy;
    public BlockData[] shapeDataDoubleCrossNormal;
    public BlockData[] shapeDataDoubleCrossHard;

    /// <summary>
    /// Nine palette colours, converted from hex strings once at construction; GetRandomColor
    /// indexes into this array.
    /// </summary>
    public Color[] shapeColors;
    public ArrayList randomShapeColors;

    /// <summary>
    /// Lazily creates the single instance on first use; every static helper here goes through this
    /// call.
    /// </summary>
    public static BlockRandomData GetSharedInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new BlockRandomData();
        }
        return sharedInstance;
    }

    /// <summary>
    /// Builds every shape table. Each BlockData pairs a grid with a second number;
    /// GetRandomShapeData reads an entry's blockColor when VersionConfig.CHANGE_SKIN is set. In
    /// each grid 1 is a filled cell and 0 an empty one, and the first index is the row as written
    /// in the initializer.
    /// </summary>
    public BlockRandomData()
    {
        // Shape color by hex
        shapeColors = new Color[9]
        {
            Utilities.hexToColor("29d5b1"),
            Utilities.hexToColor("48bee1"),
            Utilities.hexToColor("e36459"),
            Utilities.hexToColor("92dc61"),
            Utilities.hexToColor("ee6983"),
            Utilities.hexToColor("44cb89"),
            Utilities.hexToColor("f49554"),
            Utilities.hexToColor("ffc651"),
            Utilities.hexToColor("7b8ed2")
        };

        // Shape data small
        shapeDataSmall = new BlockData[]
       {
            new BlockData ( new int[,]
                     {
                        {1}
                     },7),
       };

        // Shape data normal
        shapeData = new BlockData[] 
    {
                 // 1
                 new BlockData ( new int[,]
                     {
                        {1}
                     },7),

                 // 2
                 new BlockData ( new int[,]
                    {
                        {1,1}
                    },8),

                 // 3
                 new BlockData ( new int[,]
                    {
                        {1,1,1}
                    },6),

                 // 4
                 new BlockData ( new int[,]
                    {
                        {1,1,1,1}
                    },2),

                 // 5
                 new BlockData ( new int[,]
                    {
                        {1,1,1,1,1}
                    },8),

                 // 6
                 new BlockData ( new int[,]
                    {
                        {1,1},
                        {1,0},
                    },5),

                 // 7
                 new BlockData ( new int[,]
                    {
                        {1,1,1},
                        {1,0,0},
                        {1,0,0},
                    },1),

                 // 8
                 new BlockData ( new int[,]
                    {
                        {1,1,1},
                        {1,1,1},
                        {1,1,1},
                    },2),
                // 9
                   new BlockData ( new int[,]
                     {
                        {1,1},
                        {1,1},
                     },1),
   };

        // Several of these shapes have cells that touch only diagonally or are separated by an
        // empty cell. For example, entry 2 is two cells with a gap between them.
        shapeDataHard = new BlockData[]{
                         // 1
                 new BlockData ( new int[,]
                     {
                        {0,1},
                        {1,0},
                     },3),

                 // 2
                 new BlockData ( new int[,]
                    {
                        {1},
                        {0},
                        {1}
                    },4),

                 // 3
                 new BlockData ( new int[,]
                    {
                        {1,1},
                        {0,0},
                        {1,1},
                    },5),

                // 4
                 new BlockData ( new int[,]
                    {
                        {1,1,1},
                        {1,0,0},
                    },4),

                 // 5
                 new BlockData ( new int[,]
                    {
                        {1,0,0},
                        {1,1,1},
                    },4),
                // 6
                 new BlockData ( new int[,]
                    {
                        {0,1,0},
                        {1,0,1},
                        {0,1,0},
                    },6),
                 // 7
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {1,0},
                    },3),
                 // 8
                 new BlockData ( new int[,]
                    {
                        {0,1},
                        {1,1},
                        {1,0},
                    },0),

                 // 9
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {0,1},
                    },0),

                 // 10
                 new BlockData ( new int[,]
                    {
                        {0,1},
                        {0,1},
                        {1,1},
                        {1,0},
                    },0),

                 // 11
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {0,1},
                        {0,1},
                    },0),

                // 12
                 new BlockData ( new int[,]
                    {
                        {0,1,0},
                        {1,1,1},
                        {0,1,0},
                    },7),

                // 13
                 new BlockData ( new int[,]
                    {
                        {1,0,0},
                        {1,1,1},
                        {1,0,0},
                    },0),

                // 14
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {1,1},
                    },1),

                 // 15
                 new BlockData ( new int[,]
                    {
                        {1,1},
                        {1,1},
                        {1,0},
                    },1),

                // 16
                 new BlockData ( new int[,]
                    {
                        {0,1,0},
                        {0,1,1},
                        {1,1,0},
                    },0),

                // 17
                 new BlockData ( new int[,]
                    {
                        {1,1,0},
                        {0,1,1},
                        {0,1,0},
                    },0),

                 // 18
                 new BlockData ( new int[,]
                    {
                        {0,1,1},
                        {1,1,0},
                        {0,1,0},
                    },0),

                     // 19
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {1,0},
                        {1,0}
                    },1),
                 // 20
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,0},
                        {1,1},
                        {1,0}
                    },1),

                // 21
                 new BlockData ( new int[,]
                    {
                        {1,1},
                        {1,0},
                        {1,1},
                    },1),
   };

        // Hard mode also draws from the normal shapes
        List<BlockData> hardShapes = new List<BlockData>(shapeData);
        // Order matters. The normal shapes go first, so index 0 of the merged array is still the
        // single cell that small pieces get in Hard mode. A uniform draw over the 30 entries then
        // gives each shape a 1 in 30 chance.
        hardShapes.AddRange(shapeDataHard);
        shapeDataHard = hardShapes.ToArray();

        // Double cross
        shapeDataDoubleCrossEasy = new BlockData[]
      {
                 // 1
                 new BlockData ( new int[,]
                    {
                        {0,1},
                        {1,1},
                        {1,0},
                    },0),

                // 2
                 new BlockData ( new int[,]
                     {
                        {1,0},
                        {1,1},
                        {0,1},
                     },0),

                     // 3
                 new BlockData ( new int[,]
                    {
                        {1,1,1},
                        {1,0,0},
                    },0),

                 // 4
                 new BlockData ( new int[,]
                    {
                        {1,0,0},
                        {1,1,1},
                    },0),

                 // 5
                 new BlockData ( new int[,]
                     {
                        {1,1},
                        {1,1},
                     },0),
                 // 6
                 new BlockData ( new int[,]
                     {
                        {1,0},
                        {1,1},
                        {1,0},
                     },0),
                 // 7
                 new BlockData ( new int[,]
                     {
                        {1,1,1},
                     },0),

      };

        // Picked 4 times in 20; for a small piece its index 0 is the four-cell line.
        shapeDataDoubleCrossNormal = new BlockData[]{
                 // 1
                 new BlockData ( new int[,]
                    {
                        {1,1,1,1},
                    },0),

                 // 2
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {1,1},
                    },0),

                 // 3
                 new BlockData ( new int[,]
                    {
                        {1,1},
                        {1,1},
                        {1,0},
                    },0),
        };

        // Picked once in 20; for a small piece its index 0 is a four-row shape.
        shapeDataDoubleCrossHard = new BlockData[]{
                 // 1
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {1,0},
                        {1,0},
                    },0),

                 // 2
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,0},
                        {1,1},
                        {1,0},
                    },0),

                 // 3
                 new BlockData ( new int[,]
                    {
                        {0,1},
                        {0,1},
                        {1,1},
                        {1,0},
                    },0),

                 // 4
                 new BlockData ( new int[,]
                    {
                        {1,0},
                        {1,1},
                        {0,1},
                        {0,1},
                    },0),

                 // 5
                 new BlockData ( new int[,]
                    {
                        {1,0,0},
                        {1,1,1},
                        {1,0,0},
                    },0),

                 // 6
                 new BlockData ( new int[,]
                    {
                        {0,1,0},
                        {0,1,1},
                        {1,1,0},
                    },0),

                 // 7
                 new BlockData ( new int[,]
                    {
                        {0,1,1},
                        {1,1,0},
                        {0,1,0},
                    },0),

                 // 8
                 new BlockData ( new int[,]
                    {
                        {0,1,0},
                        {1,1,1},
                        {0,1,0},
                    },0),

        };

        randomShapeColors = new ArrayList();
    }

     /// <summary>
     /// Draws uniformly from the nine palette colours. Unity's integer Random.Range excludes its
     /// upper bound, so the index runs from 0 to Length-1.
     /// </summary>
     public static Color GetRandomColor()
    {
        var numColors = GetSharedInstance().shapeColors.Length;
        return GetSharedInstance().shapeColors[Random.Range(0, numColors)];
    }

    /// <summary>
    /// Returns the grid of a new piece and, through colorIdx, a colour index. When isSmall is true
    /// the index stays 0, so the piece is the first entry of the chosen table. That is the single
    /// cell in Normal and Hard mode, or the first shape of whichever DoubleCross tier was drawn.
    /// </summary>
    public static int[,] GetRandomShapeData (bool isSmall, out int colorIdx)
    {
        BlockData[] currDatas = null;
        int idx = 0;
        // The mode picks both the table and how the index is chosen: uniform in Hard and
        // DoubleCross, weighted in any other mode.
        if (GameController.gameMode == GameController.GameMode.Hard)
        {
            currDatas = GetSharedInstance().shapeDataHard;
            if (!isSmall)
            {
                idx = Random.Range(0, currDatas.Length);
            }
        }
        else if(GameController.gameMode == GameController.GameMode.DoubleCross)
        {
            // The tier is drawn before isSmall is checked, so even small pieces consume a random
            // number and may come from any tier.
            currDatas = GetSharedInstance().GetShapeDataDoubleCross();

            if (!isSmall)
            {
                idx = Random.Range(0, currDatas.Length);
            }
        }
        else
        {
            currDatas = GetSharedInstance().shapeData;
            if (!isSmall)
            {
                // Normal mode uses weighted indices rather than a uniform draw, giving values 0 to
                // 8 that always fall inside shapeData.
                idx = GetRandIndexShapeData();
            }
        }

        // idx always lies inside currDatas, because each branch either draws below its own table's
        // length or leaves 0, and no table is empty.
        int[,] matrix = currDatas[idx].matrix;

        // colorIdx defaults to 0. DoubleCross draws 0, 1 or 2 regardless of the shape. In other
        // modes the entry's own blockColor is used only when VersionConfig.CHANGE_SKIN is true.
        colorIdx = 0;
        if (GameController.gameMode == GameController.GameMode.DoubleCross)
        {
            colorIdx = Random.Range(0, 3);
        }
        else if (VersionConfig.CHANGE_SKIN)
        {
            colorIdx = currDatas[idx].blockColor;

        }

        // Random.Range(0,4) yields 0 to 3, the only codes GetRotatedMatrix handles, so the result
        // is never null here. A draw of 0 returns the table's stored array itself, so that result
        // shares storage with the shape table.
        return GetRotatedMatrix(Random.Range(0,4), matrix);
    }

    /// <summary>
    /// Turns a grid by a code: 0 leaves it unchanged, 1 is a half turn, and 2 and 3 are quarter
    /// turns in opposite directions. cols is the length of the first dimension (written rows in the
    /// initializers) and rows the length of the second. The 2 and 3 cases therefore swap the
    /// dimensions. Any other code returns null.
    /// </summary>
    public static int[,] GetRotatedMatrix(int rotate, int[,] matrix)
    {
        int[,] newMatrix = null;

        int cols = matrix.GetLength(0);
        int rows = matrix.GetLength(1);

        if (rotate == 0)
        {
            // No copy is made here: the caller receives the same array it passed in.
            return matrix;
        }
        else if (rotate == 1)
        {
            // Rotate 180
            newMatrix = new int[cols, rows];

            for (int x = 0; x < newMatrix.GetLength(0); x++)
            {
                for (int y = 0; y < newMatrix.GetLength(1); y++)
                {
                    // Reads from the opposite corner and keeps the grid's dimensions. Example:
                    // {1,1,1},{1,0,0} becomes {0,0,1},{1,1,1}.
                    newMatrix[x, y] = matrix[cols - 1 - x, rows - 1 - y];
                }
            }
        }

        else if (rotate == 2)
        {
            // Rotate 90
            newMatrix = new int[rows, cols];

            for (int x = 0; x < newMatrix.GetLength(0); x++)
            {
                for (int y = 0; y < newMatrix.GetLength(1); y++)
                {
                    // Output row x is input column rows-1-x, read top to bottom. Example: the 2x3
                    // grid {1,1,1},{1,0,0} becomes the 3x2 grid {1,0},{1,0},{1,1}.
                    newMatrix[x, y] = matrix[y, rows - 1 - x];
                }
            }
        }
        else if (rotate == 3)
        {
            // Rotate 270
            newMatrix = new int[rows, cols];

            for (int x = 0; x < newMatrix.GetLength(0); x++)
            {
                for (int y = 0; y < newMatrix.GetLength(1); y++)
                {
                    // Output row x is input column x, read bottom to top. The same 2x3 example
                    // becomes {1,1},{0,1},{0,1}, the reverse turn of case 2.
                    newMatrix[x, y] = matrix[cols - 1 - y, x];
                }
            }
        }

        return newMatrix;
    }

    /// <summary>
    /// Picks one DoubleCross tier per call. Random.Range(0,20) gives 0 to 19, so 0 to 14 select
    /// easy (75%), 15 to 18 select normal (20%) and only 19 selects hard (5%).
    /// </summary>
    BlockData[] GetShapeDataDoubleCross()
    {
        var idx = Random.Range(0, 20);
        if (idx < 15)
        {
            return shapeDataDoubleCrossEasy;
        }
        else if (idx >= 15 && idx < 19)
        {
            return shapeDataDoubleCrossNormal;
        }
        else
        {
            return shapeDataDoubleCrossHard;
        }
    }

    /// <summary>
    /// Weighted pick of a normal-shape index. The 31 equally likely draws (0 to 30) map onto
    /// shapeData positions, so a shape's chance is its number of case labels over 31. Index 5 has 8
    /// labels, indices 1, 2, 3 and 6 have 4 each, indices 0, 4 and 8 have 2 each, and index 7 has
    /// 1. For example, the three-cell corner at index 5 comes up 8/31, about 26%, while the full
    /// 3x3 block at index 7 comes up 1/31.
    /// </summary>
    static int GetRandIndexShapeData()
    {
        var idx = Random.Range(0, 31);

        switch (idx)
        {
            case 0:
            case 19:
                return 0;
            case 1:
            case 30:
                return 8;
            case 2:
            case 10:
                return 4;
            case 3:
            case 4:
            case 20:
            case 21:
                return 1;
            case 5:
            case 6:
            case 22:
            case 23:
                return 2;
            case 7:
            case 8:
            case 28:
            case 29:
                return 3;
            case 9:
                return 7;
            case 11:
            case 12:
            case 13:
            case 14:
            case 24:
            case 25:
            case 26:
            case 27:
                return 5;
            case 15:
            case 16:
            case 17:
            case 18:
                return 6;
        }

        // Not reached for draws 0 to 30, since every value has a case; it satisfies the compiler's
        // rule that all paths return a value.
        return 0;
    }
}
