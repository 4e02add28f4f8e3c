/*
 * Plain value-type vectors with two to four int or float components. Each exposes its components
 * both as public fields and as a data array property. The getter builds a fresh array on every
 * call, so editing the returned array leaves the struct unchanged. The setter accepts only an
 * array with exactly the component count; any other length throws ArgumentException and null
 * throws NullReferenceException. Being structs, they copy on assignment, so setting data on a copy
 * leaves the original unchanged.
 */
using System;

namespace GallaRex.LibNFT {
    public struct Vector2i
    {
        public int x;
        public int y;

        /// <summary>
        /// The order is x then y. A three-element array throws before anything is written.
        /// </summary>
        public int[] data {
            get {
                return new int[] { x, y };
            }
            set {
                if (value.Length != 2)
                    throw new ArgumentException();
                x = value[0];
                y = value[1];
            }
        }

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector2f
    {
        public float x;
        public float y;

        /// <summary>
        /// Same contract as Vector2i.data, with float components.
        /// </summary>
        public float[] data {
            get {
                return new float[] { x, y };
            }
            set {
                if (value.Length != 2)
                    throw new ArgumentException();
                x = value[0];
                y = value[1];
            }
        }

        public Vector2f(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3i
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// The length check comes before any write, so a bad array leaves x, y and z untouched.
        /// </summary>
        public int[] data {
            get {
                return new int[] { x, y, z };
            }
            set {
                if (value.Length != 3)
                    throw new ArgumentException();
                x = value[0];
                y = value[1];
                z = value[2];
            }
        }

        public Vector3i(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector3f
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// The order is x, y, z, matching the constructor's parameters.
        /// </summary>
        public float[] data {
            get {
                return new float[] { x, y, z };
            }
            set {
                if (value.Length != 3)
                    throw new ArgumentException();
                x = value[0];
                y = value[1];
                z = value[2];
            }
        }

        public Vector3f(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector4i
    {
        public int x;
        public int y;
        public int z;
        public int w;

        /// <summary>
        /// The order is x, y, z, w; any length other than four throws.
        /// </summary>
        public int[] data {
            get {
                return new int[] { x, y, z, w };
            }
            set {
                if (value.Length != 4)
                    throw new ArgumentException();
                x = value[0];
                y = value[1];
                z = value[2];
                w = value[3];
            }
        }

        public Vector4i(int x, int y, int z, int w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Vector4f
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// The getter's fresh array means repeated reads allocate every time.
        /// </summary>
        public float[] data {
            get {
                return new float[] { x, y, z, w };
            }
            set {
                if (value.Length != 4)
                    throw new ArgumentException();
                x = value[0];
                y = value[1];
                z = value[2];
                w = value[3];
            }
        }

        public Vector4f(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
