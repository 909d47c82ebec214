// Stand-in for AutoCAD's InfoCenter: a balloon is written to standard output.
using System;

namespace Autodesk.Internal.InfoCenter
{
    public class ResultItem
    {
        public string Category { get; set; }

        public string Title { get; set; }

        public Uri Uri { get; set; }

        public bool IsFavorite { get; set; }

        public bool IsNew { get; set; }
    }
}

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class InfoCenterManager
    {
        public PaletteManager PaletteManager { get; } = new PaletteManager();
    }

    public class PaletteManager
    {
        public void ShowBalloon(Autodesk.Internal.InfoCenter.ResultItem item)
        {
            Console.WriteLine("[" + item.Category + "] " + item.Title + " (" + item.Uri + ")");
        }
    }
}
