using Brasatro.Talsavio.Licensing.AutoCAD.melraTo;

namespace Brasatro.Talsavio.Licensing.Licensevalidation
{
    /// <summary>
    /// The licence check the editor's lists make before they take more drawings.
    /// </summary>
    public class InternalLicenseValidation
    {
        public bool IsLicenseValid
        {
            get { return InitializeLicense.IsLicenseValid; }
        }
    }
}
