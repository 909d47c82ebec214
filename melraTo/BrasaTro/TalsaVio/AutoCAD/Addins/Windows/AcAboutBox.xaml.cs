/*
 * A WPF about-box window whose read-only properties expose the static InitializeLicense state and
 * the ELUA script resource to its display. LicenseType sorts the licence into Evaluation, Floating
 * or none, and the usage label and value pairs follow that choice. The register button opens the
 * licence notice. On load the version label is refreshed from its binding, or set directly when
 * that fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AutoCadMenu;
using Brasatro.Talsavio.Licensing.AutoCAD.melraTo;
using System.Windows.Forms;

namespace BrasaTro.TalsaVio.AutoCAD.Addins.Windows
{
    /// <summary>
    /// Interaction logic for acAboutBox.xaml
    /// </summary>
    public partial class acAboutBox : Window
    {
        public acAboutBox()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Version has no change notification, so the Loaded handler pushes it into VersionLabel
        /// itself.
        /// </summary>
        public string Version { get; set; }            

        public string ELUA { get { return ScriptResources.ELUA; } }

        public string LicenseUsageLabel
        {
            get
            {
                // A valid non-evaluation licence that is not floating gets an empty label, so no
                // usage line shows.
                if (LicenseType == "Evaluation")
                    return "Days to trial expiration:";
                else
                {
                    if (InitializeLicense.IsFloatingLicense)
                        return "Usage rights left in this month:";
                    else
                        return string.Empty;
                }
            }
        }

        public string LicenseUsageValue
        {
            get
            {
                //If its trial days to expiration, else is floating lic months left
                if (LicenseType == "Evaluation")
                    return InitializeLicense.EvaluationLicenseMessage;
                else
                {
                    if (InitializeLicense.IsFloatingLicense)
                        return InitializeLicense.FloatingLicenseMessage;
                    else
                        return string.Empty;
                }
            }
        }

        public string LicenseServer { get { return InitializeLicense.LicenseServer; } }

        public string CompanyName { get { return InitializeLicense.UserData["AcADECompanyName"].ToString(); } }

        public string LicenseType
        {
            get
            {
                // Validity is checked first, so an invalid licence returns the error text whatever
                // the evaluation flag says.
                if(InitializeLicense.IsLicenseValid && InitializeLicense.IsEvaluationLicense)
                    return "Evaluation";

                if(InitializeLicense.IsLicenseValid && !InitializeLicense.IsEvaluationLicense)
                    return "Floating";

                return "NO VALID LICENCE FOUND";

            }
        }

        private void btRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the notice is shown by its message rather than leaving the
                // click handler.
                melraTo_MyCommands.ShowLicenseNotice();                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void wnACAboutBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetBindingExpression returns null when Content has no binding, so UpdateTarget
                // throws and the catch assigns Version directly.
                VersionLabel.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            }
            catch
            {
                VersionLabel.Content = Version;
            }
        }
    }

}
