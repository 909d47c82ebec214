using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using BrasaTro.TalsaVio.AutoCAD.Addins.Windows;
using LicenseValidation;

namespace Brasatro.Talsavio.Licensing.AutoCAD.melraTo
{
    /// <summary>
    /// The plug-in's licence, as the licence server judges its key. Until the server accepts a
    /// key the licence is not valid, and the editor works in its limited mode.
    /// </summary>
    public static class InitializeLicense
    {
        private const string ProductName = "melraTo";

        private static LicenseServerClient _server;
        private static string _licenseKey;

        private static LicenseServerClient Server
        {
            get
            {
                if (_server == null)
                    _server = new LicenseServerClient();
                return _server;
            }
        }

        public static Assembly HostAssembly
        {
            get { return typeof(InitializeLicense).Assembly; }
        }

        public static bool IsLicenseValid { get; private set; }

        /// <summary>No evaluation licence exists, so there is none to run out.</summary>
        public static bool IsEvaluationLicense
        {
            get { return false; }
        }

        public static bool EvaluationExpired
        {
            get { return false; }
        }

        public static string EvaluationLicenseMessage
        {
            get { return string.Empty; }
        }

        /// <summary>A floating licence comes from a licence server's pool; no key here is one.</summary>
        public static bool IsFloatingLicense
        {
            get { return false; }
        }

        public static string FloatingLicenseMessage
        {
            get { return string.Empty; }
        }

        public static string LicenseServer
        {
            get { return string.Empty; }
        }

        /// <summary>Activations used by the licence; none without one.</summary>
        public static int CurrentActivationCount
        {
            get { return 0; }
        }

        /// <summary>Activations the licence allows; -1 while there is no licence to allow any.</summary>
        public static int MaxActivations
        {
            get { return -1; }
        }

        /// <summary>What the licence tells of its holder.</summary>
        public static Dictionary<string, object> UserData { get; } = new Dictionary<string, object> { { "AcADECompanyName", string.Empty } };

        /// <summary>Title of the register window.</summary>
        public static string WindowTitle { get; set; }

        /// <summary>
        /// Asks the licence server about the key registered in this session, if any, and returns
        /// whether the licence is valid.
        /// </summary>
        public static bool Load()
        {
            string message;
            IsLicenseValid = _licenseKey != null && Server.Validate(ProductName, _licenseKey, out message);
            return IsLicenseValid;
        }

        /// <summary>
        /// Sends a licence key to the licence server and keeps it when the server accepts it.
        /// </summary>
        internal static bool Register(string licenseKey, out string message)
        {
            if (!Server.Validate(ProductName, licenseKey, out message))
                return false;
            _licenseKey = licenseKey;
            IsLicenseValid = true;
            return true;
        }

        public static acAboutBox ShowAboutWindow()
        {
            acAboutBox about = new acAboutBox();
            about.Version = HostAssembly.GetName().Version.ToString();
            return about;
        }

        /// <summary>
        /// Returns the register window, whose Register button sends the key typed to the licence
        /// server and shows its answer. With closeOnRegistration, an accepted key closes it.
        /// </summary>
        public static Window ShowRegisterWindow(bool closeOnRegistration)
        {
            return RegisterWindow.Open(WindowTitle, closeOnRegistration);
        }

        public static void DisableRegistrationEvents()
        {
            RegisterWindow.Unhook();
        }

        public static void Dispose()
        {
            if (_server != null)
                _server.Dispose();
            _server = null;
            IsLicenseValid = false;
        }
    }
}
