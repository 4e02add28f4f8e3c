/*
 * Checks two things. The value types' data property hands out a copy and accepts only an array of
 * the exact length. NativeAPI.AutoRelease runs its deleters once, in the order they were added.
 */
using System;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    public class MathTests
    {
        [Fact]
        public void DataIsACopyAndTakesOnlyItsOwnLength()
        {
            var v = new Vector3f(1, 2, 3);
            v.data[0] = 9;
            Assert.Equal(1f, v.x);
            // A wrong length throws and leaves the old values in place, as the next line checks.
            Assert.Throws<ArgumentException>(() => v.data = new float[] { 4, 5 });
            Assert.Equal(new float[] { 1, 2, 3 }, v.data);
            v.data = new float[] { 4, 5, 6 };
            Assert.Equal(6f, v.z);

            var i = new Vector4i(1, 2, 3, 4);
            Assert.Throws<ArgumentException>(() => i.data = new[] { 1, 2, 3 });
            Assert.Equal(new[] { 1, 2, 3, 4 }, i.data);

            var m = new Matrix44f();
            Assert.Throws<ArgumentException>(() => m.data = new float[17]);
            // Null fails with NullReferenceException, not ArgumentException.
            Assert.Throws<NullReferenceException>(() => m.data = null);
            var values = new float[16];
            values[15] = 7;
            m.data = values;
            Assert.Equal(7f, m.data_15);
        }

        [Fact]
        public void AutoReleaseRunsEachDeleterOnceInOrderAndSkipsEmptyHandles()
        {
            var ran = new System.Collections.Generic.List<string>();
            var release = new NativeAPI.AutoRelease();
            release.Add(() => ran.Add("first"));
            // A zero handle is handed back, but its deleter never runs.
            Assert.Equal(IntPtr.Zero, release.Add(IntPtr.Zero, p => ran.Add("zero")));
            Assert.Equal((IntPtr)5, release.Add((IntPtr)5, p => ran.Add("handle " + p)));
            release.Dispose();
            // The second Dispose runs nothing again.
            release.Dispose();
            Assert.Equal(new[] { "first", "handle 5" }, ran);
        }
    }
}
