/*
 * Captures the primary display into a bitmap sized by GetSystemMetrics and saves it as a PNG in
 * the user's Pictures folder. The file is named after the local time of the capture. Every
 * failure, from sizing through capture to save, is turned into false.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// Saves a picture of the primary screen to the user's Pictures folder.
    /// </summary>
    [Serializable]
    public class TakeScreenshotCommand : BaseExecutableRewasdUserCommand
    {
        /// <summary>
        /// GetSystemMetrics indices for the primary display's width and height in pixels.
        /// </summary>
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        public TakeScreenshotCommand(int id, string displayName, int displayNameStrId, string drawingResourcename)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
        }

        protected TakeScreenshotCommand()
        {
        }

        protected TakeScreenshotCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool Execute()
        {
            try
            {
                // Only the primary display is measured, so the copy starts at screen point (0, 0)
                // and other monitors are left out.
                int width = GetSystemMetrics(SM_CXSCREEN);
                int height = GetSystemMetrics(SM_CYSCREEN);
                // If the metrics call returns 0, the Bitmap constructor throws, which ends in the
                // catch as false.
                using (Bitmap bitmap = new Bitmap(width, height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(0, 0, 0, 0, bitmap.Size);
                    }
                    // The time part uses dashes instead of colons because colons are not allowed
                    // in Windows file names; two shots within the same second produce the same
                    // name.
                    string fileName = string.Format("Screenshot {0:yyyy-MM-dd HH-mm-ss}.png", DateTime.Now);
                    bitmap.Save(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName), ImageFormat.Png);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
