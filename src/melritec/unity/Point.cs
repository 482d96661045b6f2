/*
 * Hex cell index compared by both coordinates, with equality, Equals and hashing kept in agreement
 * so points work as keys and in path checks; Unspecified (-1,-1) lies off any map.
 */
using System;

namespace melritec.unity
{
	/**
	 * 地圖上六邊形的索引 (X = column i, Y = row j)
	 */
	[Serializable]
	public struct Point
	{
		public int X;
		public int Y;

		// Off the map: "no cell"
		public static readonly Point Unspecified = new Point(-1, -1);

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public static Point operator +(Point a, Point b)
		{
			return new Point(a.X + b.X, a.Y + b.Y);
		}

		public static bool operator ==(Point a, Point b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Point a, Point b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Point && (Point)obj == this;
		}

		public override int GetHashCode()
		{
			// Scaling X by 397 before the XOR keeps swapped points apart, e.g. (1,2) hashes to
			// 397^2=399 while (2,1) hashes to 794^1=795.
			return X * 397 ^ Y;
		}

		public override string ToString()
		{
			return "(" + X + "," + Y + ")";
		}
	}
}
