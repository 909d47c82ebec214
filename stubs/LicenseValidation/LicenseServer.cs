// Stand-in for the licence server that the plug-in's licensing asks to validate a licence key.
// A licence server is not rebuilt here: this one refuses every key, every time.
using System;

namespace LicenseValidation
{
    public sealed class LicenseServerClient : IDisposable
    {
        public bool Validate(string productName, string licenseKey, out string message)
        {
            message = "The licence server refused the licence key for " + productName + ".";
            return false;
        }

        public void Dispose()
        {
        }
    }
}
