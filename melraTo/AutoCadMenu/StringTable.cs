/*
 * Holds static strings, each fetched once from StringTable2.GetString by its numeric key, so
 * callers read a field instead of repeating the lookup. Each field depends only on its own key, so
 * the order of the fields and the region around some of them have no effect on the values.
 */
namespace AutoCadMenu
{
    class StringTable
    {
        public StringTable()
        {

        }
        #region Tokenization Variables
        /// <summary>
        /// With no static constructor, these initializers run once, no later than the first read of
        /// any static field here, and in the order they are written.
        /// </summary>
        internal static string ResourceText9694 = StringTable2.GetString(9694);
        internal static string ResourceText9826 = StringTable2.GetString(9826);
        internal static string ResourceText9895 = StringTable2.GetString(9895);

        #endregion

        internal static string ResourceText10177 = StringTable2.GetString(10177);
        internal static string ResourceText10208 = StringTable2.GetString(10208);
        internal static string ResourceText10267 = StringTable2.GetString(10267);
        internal static string ResourceText10338 = StringTable2.GetString(10338);
        internal static string ResourceText8959 = StringTable2.GetString(8959);
        internal static string ResourceText10351 = StringTable2.GetString(10351);
        internal static string ResourceText10362 = StringTable2.GetString(10362);
        internal static string ResourceText10425 = StringTable2.GetString(10425);
        internal static string ResourceText10498 = StringTable2.GetString(10498);
        internal static string ResourceText10507 = StringTable2.GetString(10507);

        internal static string ResourceText10568 = StringTable2.GetString(10568);


    }
}
