/*
 * Holds a 3D position or offset as three fixed-point fpInt32 components, so sim arithmetic stays
 * deterministic. Vectors add and subtract component by component and scale by one fpInt32.
 */
using GARLETOR;

namespace SimUtil
{
    public struct SimVector3
    {
        public fpInt32 x;
        public fpInt32 y;
        public fpInt32 z;

        /// <summary>
        /// A mutable static field rather than a constant, so ResetStaticVariables rebuilds it when
        /// statics are reset.
        /// </summary>
        public static SimVector3 zero = new SimVector3(0, 0, 0);

        /// <summary>
        /// Each int becomes an fpInt32 holding that whole number; (1, 2, 3) gives components 1, 2
        /// and 3.
        /// </summary>
        public SimVector3(int x, int y, int z)
        {
            this.x = new fpInt32(x);
            this.y = new fpInt32(y);
            this.z = new fpInt32(z);
        }

        public SimVector3(fpInt32 x, fpInt32 y, fpInt32 z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static void ResetStaticVariables()
        {
            zero = new SimVector3(0, 0, 0);
        }

        public static SimVector3 operator +(SimVector3 a, SimVector3 b)
        {
            return new SimVector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static SimVector3 operator -(SimVector3 a, SimVector3 b)
        {
            return new SimVector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>
        /// Scales every component by the same factor; (2, 0, -4) times 3 gives (6, 0, -12).
        /// </summary>
        public static SimVector3 operator *(SimVector3 a, fpInt32 scale)
        {
            return new SimVector3(a.x * scale, a.y * scale, a.z * scale);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", x, y, z);
        }
    }
}
