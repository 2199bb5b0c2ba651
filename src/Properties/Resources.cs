/*
 * Loads the warning image from the assembly's embedded resource stream on the first read and
 * returns that same Bitmap on every later read.
 */
using System.Drawing;

namespace Localization_Editor.Properties
{
    /// <summary>
    /// The program's embedded images; warning.png is a plain placeholder.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap _warning;

        internal static Bitmap warning
        {
            get
            {
                if (_warning == null)
                {
                    // The name must match the embedded resource's full name exactly, or no stream
                    // is found.
                    _warning = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Localization_Editor.Properties.warning.png"));
                }
                return _warning;
            }
        }
    }
}
