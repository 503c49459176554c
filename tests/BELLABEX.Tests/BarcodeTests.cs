/*
 * Checks that each eight-digit code is recognised as zero-system UPC-E and expands to the given
 * twelve-digit UPC-A, check digit included.
 */
using Shared.Helpers.Barcodes;
using Xunit;

namespace BELLABEX.Tests
{
    public class BarcodeTests
    {
        [Theory]
        [InlineData("01234565", "012345000065")]
        [InlineData("04252614", "042100005264")]
        [InlineData("01234133", "012300000413")]
        public void ExpandUPCE0_GivesTheUPCAWithItsCheckDigit(string upce, string upca)
        {
            Assert.True(Barcode.IsUPCE0(upce));
            Assert.Equal(upca, Barcode.ExpandUPCE0(upce));
        }
    }
}
