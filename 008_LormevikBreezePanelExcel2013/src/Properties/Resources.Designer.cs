namespace Lormevik.BreezePanel.Excel2013.Properties {
    /// <summary>
    /// The add-in's resources. The image is missing from the sources: a blank placeholder stands in its place.
    /// </summary>
    internal class Resources {
        internal static System.Drawing.Bitmap QPB_Icon_64x64px_B {
            get { return new System.Drawing.Bitmap(64, 64); }
        }
    }
}
