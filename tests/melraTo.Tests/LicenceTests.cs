using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using Brasatro.Talsavio.Licensing.AutoCAD.melraTo;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>What a user without a registered licence gets.</summary>
    public class LicenceTests
    {
        [Fact]
        public void UnregisteredUserGetsNoLicenceAndTheLimitedMode()
        {
            Assert.False(InitializeLicense.Load());
            Assert.False(InitializeLicense.IsLicenseValid);
            Assert.False(InitializeLicense.IsEvaluationLicense);
            Assert.False(InitializeLicense.EvaluationExpired);
            // The command's activation check blocks only a licence whose activations are used up.
            Assert.NotEqual(InitializeLicense.MaxActivations, InitializeLicense.CurrentActivationCount);

            string answer;
            Assert.False(InitializeLicense.Register("ABCD-EFGH-1234", out answer));
            Assert.Contains("refused", answer);
            Assert.False(InitializeLicense.Load());
            Assert.False(new InternalLicenseValidation().IsLicenseValid);
            Assert.False(new FileCollection().IsLicenced);
        }
    }
}
