namespace BrasaTro.TalsaVio.AutoCAD
{
    /// <summary>
    /// The product's help address and licence texts.
    /// </summary>
    internal static class taldarenBrand
    {
        internal const string TALDARENHelpFile = "http://www.toolmaker.example/ACScript/TALDARENScriptAC.htm";

        internal const string TALDARENNotRegisteredMessage = "Not registered";

        internal const string TALDARENEvaluationLicExpiration = "Evaluation licence, days left: ";

        internal const string TALDARENEvaluationLicExpired = "The evaluation licence has expired.";
    }
}
