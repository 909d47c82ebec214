using System;

namespace Brasatro.Talsavio.Licensing.AutoCAD.melraTo
{
    #region Enumerations
    /// <summary>
    /// Enum that indicates a particular feature with a particular license validation
    /// </summary>
    public enum ApplicationFeatures
    {
        /// <summary>
        /// License validation is for a 30 day evaluation. License validation is done in full. 
        /// </summary>
        Evaluation = -1,
        /// <summary>
        /// License validation is for viewer-only. 
        /// </summary>
        Viewer = 0,
        /// <summary>
        /// License validation is for a standard feature. 
        /// </summary>
        Standard = 1,
        /// <summary>
        /// License validation is for a professional feature. 
        /// </summary>
        Professional = 2,
        /// <summary>
        /// license validation is for an enterprise feature. 
        /// </summary>
        Enterprise = 3,
        /// <summary>
        /// License validation is for a BIM feature. 
        /// </summary>
        BIM = 4
        
    };
    #endregion
}
