/*
 * Defines small four-float vector and four-by-four matrix value types whose components can be read
 * and written by integer index as well as by field name. Matrix keeps its rows as four Vector
 * fields and routes a row and column lookup through the Vector indexer.
 */
using System;

namespace ZalviDor.BattleCore
{
    public struct Vector
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Any index outside 0 to 3, negatives included, throws IndexOutOfRangeException instead of
        /// wrapping or clamping.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    public struct Matrix
    {
        public Vector vx;
        public Vector vy;
        public Vector vz;
        public Vector vw;

        /// <summary>
        /// Vector is a struct, so this getter returns a copy of the row: changing a field of the
        /// result leaves the matrix unchanged, and a whole row has to be written back through the
        /// setter.
        /// </summary>
        public Vector this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return vx;
                    case 1: return vy;
                    case 2: return vz;
                    case 3: return vw;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: vx = value; break;
                    case 1: vy = value; break;
                    case 2: vz = value; break;
                    case 3: vw = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The setter writes into the row field itself, so m[2, 3] = 1 selects vz and sets vz.w in
        /// place. An out-of-range row throws here, while a bad column throws from the Vector
        /// indexer.
        /// </summary>
        public float this[int row, int col]
        {
            get
            {
                switch (row)
                {
                    case 0: return vx[col];
                    case 1: return vy[col];
                    case 2: return vz[col];
                    case 3: return vw[col];
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (row)
                {
                    case 0: vx[col] = value; break;
                    case 1: vy[col] = value; break;
                    case 2: vz[col] = value; break;
                    case 3: vw[col] = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }
}
