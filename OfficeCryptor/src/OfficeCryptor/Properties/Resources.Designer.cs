namespace OfficeCryptor.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan = new ResourceManager("OfficeCryptor.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap _24x24_encrypt
        {
            get { return (Bitmap)resourceMan.GetObject("_24x24_encrypt"); }
        }

        internal static Bitmap icon_clear_2424
        {
            get { return (Bitmap)resourceMan.GetObject("icon_clear_2424"); }
        }

        internal static Bitmap _16x16_info1
        {
            get { return (Bitmap)resourceMan.GetObject("_16x16_info1"); }
        }
    }
}
