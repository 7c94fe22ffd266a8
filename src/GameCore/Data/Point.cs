using System;

namespace GameCore.Data
{
    /// <summary>
    /// A point or vector on the map plane: (x, y) is the world (x, -z). Angles are in degrees,
    /// counted from +x towards +y, so a 2D angle a faces the world yaw (eulerAngles.y) a + 90.
    /// Empty is a point that is not set.
    /// </summary>
    public struct Point
    {
        public static readonly Point Empty = new Point(float.NaN, float.NaN);

        public float x;
        public float y;

        public Point(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public bool empty
        {
            get { return float.IsNaN(x) || float.IsNaN(y); }
        }

        public float Length()
        {
            return (float)Math.Sqrt(x * x + y * y);
        }

        public float Distance(Point target)
        {
            return (target - this).Length();
        }

        public float Direction()
        {
            return (float)(Math.Atan2(y, x) * 180.0 / Math.PI);
        }

        public float Direction(Point target)
        {
            return (target - this).Direction();
        }

        /// <summary>
        /// Scales this point to the length and returns it, so both `p.SetLength(8)` and
        /// `p = p.SetLength(8)` work. A zero vector stays zero.
        /// </summary>
        public Point SetLength(float length)
        {
            var current = Length();
            if (current > 0f)
            {
                x *= length / current;
                y *= length / current;
            }
            return this;
        }

        public Point Rotate(float angle)
        {
            var rad = angle * Math.PI / 180.0;
            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);
            return new Point((float)(x * cos - y * sin), (float)(x * sin + y * cos));
        }

        public static Point FromAngle(float angle)
        {
            var rad = angle * Math.PI / 180.0;
            return new Point((float)Math.Cos(rad), (float)Math.Sin(rad));
        }

        public static Point operator +(Point a, Point b) { return new Point(a.x + b.x, a.y + b.y); }
        public static Point operator -(Point a, Point b) { return new Point(a.x - b.x, a.y - b.y); }
        public static Point operator *(Point a, float k) { return new Point(a.x * k, a.y * k); }
        public static bool operator ==(Point a, Point b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Point && (Point)obj == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format("({0}, {1})", x, y); }
    }
}
