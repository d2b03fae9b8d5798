/*
 * Cube hex coordinates with fractional parts, used to interpolate between two Hex cells and round
 * back to whole cells along a line.
 */
using System;
using System.Collections.Generic;

public struct FractionalHex
{
	public readonly double q;
	public readonly double r;
	public readonly double s;

	public FractionalHex(double q, double r, double s)
	{
		this.q = q;
		this.r = r;
		this.s = s;
	}

	public static Hex HexRound(FractionalHex h)
	{
		int q = (int)(Math.Round(h.q));
		int r = (int)(Math.Round(h.r));
		int s = (int)(Math.Round(h.s));
		double q_diff = Math.Abs(q - h.q);
		double r_diff = Math.Abs(r - h.r);
		double s_diff = Math.Abs(s - h.s);
		// Rounding can break q + r + s = 0, so the component that moved most is rebuilt from the
		// other two. Example: (0.6, -0.3, -0.3) rounds to (1, 0, 0), and q, with the largest error
		// of 0.4, becomes 0.
		if (q_diff > r_diff && q_diff > s_diff)
		{
			q = -r - s;
		}
		else
		if (r_diff > s_diff)
		{
			r = -q - s;
		}
		else
		{
			s = -q - r;
		}
		return new Hex(q, r, s);
	}

	public static FractionalHex HexLerp(Hex a, Hex b, double t)
	{
		return new FractionalHex(a.q + (b.q - a.q) * t, a.r + (b.r - a.r) * t, a.s + (b.s - a.s) * t);
	}

	public static List<Hex> HexLinedraw(Hex a, Hex b)
	{
		int N = Hex.Distance(a, b);
		List<Hex> results = new List<Hex> { };
		// Max(N,1) avoids dividing by zero when a equals b; the loop yields N + 1 cells, including
		// both ends.
		double step = 1.0 / Math.Max(N, 1);
		for (int i = 0; i <= N; i++)
		{
			results.Add(HexRound(HexLerp(a, b, step * i)));
		}
		return results;
	}
}
