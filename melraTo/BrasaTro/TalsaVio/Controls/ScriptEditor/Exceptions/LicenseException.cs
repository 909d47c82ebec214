/*
 * Exception with no message, identified only by its type.
 */
using System;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions
{
    public class LicenseException : Exception
    {
        public LicenseException():base()
        { }
    }
}
