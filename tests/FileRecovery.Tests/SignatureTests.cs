using System;
using FileRecovery.Classes;
using Xunit;

namespace FileRecovery.Tests
{
    public class SignatureTests
    {
        [Fact]
        public void TheShippedSignaturesFindAJpegAtAClusterStartAndNothingInZeros()
        {
            byte[] buffer = new byte[8192];
            Buffer.BlockCopy(FatTests.Jpeg, 0, buffer, 4096, FatTests.Jpeg.Length);

            Assert.Equal(".jpg", SigHelper.FileSignatures[Assert.Single(SigHelper.CheckForSignatures(buffer, 4096))].extension);
            Assert.Empty(SigHelper.CheckForSignatures(buffer, 0));
            Assert.All(Signatures.SignaturesList.Values, s => Assert.True(MainForm.ExtensionExists(s.extension.Substring(1)), s.extension));
        }
    }
}
