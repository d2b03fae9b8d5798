using System;
using UnityEngine;

/// <summary>
/// A cell in cube coordinates; q + r + s = 0. Serializable because saved hex hands hold points.
/// </summary>
[Serializable]
public struct Hex
{
    public readonly int q;
    public readonly int r;
    public readonly int s;

    public Hex(int q, int r, int s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    public static Hex Add(Hex a, Hex b)
    {
        return new Hex(a.q + b.q, a.r + b.r, a.s + b.s);
    }

    /// <summary>
    /// Steps between two cells; (0,0,0) to (2,-1,-1) is 2.
    /// </summary>
    public static int Distance(Hex a, Hex b)
    {
        return (Math.Abs(a.q - b.q) + Math.Abs(a.r - b.r) + Math.Abs(a.s - b.s)) / 2;
    }
}

/// <summary>
/// The forward matrix f turns (q, r) into (x, y) in units of the layout size; b is its inverse.
/// </summary>
public struct Orientation
{
    public readonly double f0;
    public readonly double f1;
    public readonly double f2;
    public readonly double f3;
    public readonly double b0;
    public readonly double b1;
    public readonly double b2;
    public readonly double b3;

    public Orientation(double f0, double f1, double f2, double f3, double b0, double b1, double b2, double b3)
    {
        this.f0 = f0;
        this.f1 = f1;
        this.f2 = f2;
        this.f3 = f3;
        this.b0 = b0;
        this.b1 = b1;
        this.b2 = b2;
        this.b3 = b3;
    }
}

/// <summary>
/// Maps cells to local positions. The size is half a tile's width (the inner radius), so
/// neighbours in a row sit 2 sizes apart and rows sqrt(3) sizes apart, i.e. 0.75 tile heights.
/// </summary>
public struct Layout
{
    public readonly Orientation orientation;
    public readonly Vector3 size;
    public readonly Vector3 origin;

    public Layout(Orientation orientation, Vector3 size, Vector3 origin)
    {
        this.orientation = orientation;
        this.size = size;
        this.origin = origin;
    }

    // Pointy top; +q goes right, +r goes up and half a cell right, so (q,r,s) -> (-s,-q,-r) turns
    // a shape 60 degrees clockwise.
    public static readonly Orientation pointy = new Orientation(2.0, 1.0, 0.0, Math.Sqrt(3.0),
        0.5, -1.0 / (2.0 * Math.Sqrt(3.0)), 0.0, 1.0 / Math.Sqrt(3.0));

    public static Vector3 HexToPixel(Layout layout, Hex h)
    {
        Orientation M = layout.orientation;
        double x = (M.f0 * h.q + M.f1 * h.r) * layout.size.x;
        double y = (M.f2 * h.q + M.f3 * h.r) * layout.size.y;
        return new Vector3((float)x + layout.origin.x, (float)y + layout.origin.y, 0);
    }

    public static FractionalHex PixelToHex(Layout layout, Vector3 p)
    {
        Orientation M = layout.orientation;
        double x = (p.x - layout.origin.x) / (double)layout.size.x;
        double y = (p.y - layout.origin.y) / (double)layout.size.y;
        double q = M.b0 * x + M.b1 * y;
        double r = M.b2 * x + M.b3 * y;
        return new FractionalHex(q, r, -q - r);
    }
}
