using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Lormevik.BreezePanel.Powerpoint2013.Properties
{
    [DebuggerNonUserCode, CompilerGenerated, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Lormevik.BreezePanel.Powerpoint2013.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap Background
        {
            get
            {
                object obj = ResourceManager.GetObject("Background", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }

        internal static System.Drawing.Bitmap Background_Updated
        {
            get
            {
                object obj = ResourceManager.GetObject("Background_Updated", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }

        internal static System.Drawing.Bitmap BackgroundNoValidation
        {
            get
            {
                object obj = ResourceManager.GetObject("BackgroundNoValidation", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }

        internal static System.Drawing.Bitmap loader
        {
            get
            {
                object obj = ResourceManager.GetObject("loader", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }

        internal static System.Drawing.Bitmap QPB_Icon_64x64px
        {
            get
            {
                object obj = ResourceManager.GetObject("QPB_Icon_64x64px", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }

        internal static System.Drawing.Bitmap QPB_Icon_64x64px_B
        {
            get
            {
                object obj = ResourceManager.GetObject("QPB_Icon_64x64px_B", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }

        internal static System.Drawing.Bitmap SignIn
        {
            get
            {
                object obj = ResourceManager.GetObject("SignIn", resourceCulture);
                return (System.Drawing.Bitmap) obj;
            }
        }
    }
}
