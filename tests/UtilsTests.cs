using UnityEngine;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void MatrixRoundTripsThroughNFTMatrix44f()
        {
            var m = new Matrix4x4(new Vector4(1, 2, 3, 4), new Vector4(5, 6, 7, 8), new Vector4(9, 10, 11, 12), new Vector4(13, 14, 15, 16));
            var nft = m.ToNFTMatrix44f();
            Assert.Equal(new float[] { 1, 5, 9, 13, 2, 6, 10, 14, 3, 7, 11, 15, 4, 8, 12, 16 }, nft.data);
            Assert.Equal(m, nft.ToUnityMatrix4x4());
        }
    }
}
