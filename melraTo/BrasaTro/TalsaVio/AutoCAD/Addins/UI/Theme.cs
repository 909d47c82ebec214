/*
 * Names two themes, Dark and Light, with explicit values 0 and 1.
 */
using System.Windows;
using System.Windows.Controls;
using LicenseValidation;

namespace BrasaTro.TalsaVio.AutoCAD.Addins.UI
{
    public enum Theme { Dark = 0, Light = 1 }
}
