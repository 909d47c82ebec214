using System;

namespace Brasatro.Talsavio.Licensing.Licensevalidation
{
    public class LicensingException : Exception
    {
    }
}
