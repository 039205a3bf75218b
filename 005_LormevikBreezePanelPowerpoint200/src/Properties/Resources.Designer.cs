namespace Lormevik.BreezePanel.Powerpoint2007.Properties {
    /// <summary>
    /// The add-in's resources. The image is missing from the sources: a blank placeholder stands in its place.
    /// </summary>
    internal class Resources {
        internal static System.Drawing.Bitmap Background_Updated {
            get { return new System.Drawing.Bitmap(64, 64); }
        }
    }
}
