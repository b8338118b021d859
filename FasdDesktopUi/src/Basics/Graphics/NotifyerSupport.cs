/*
 * Tray icon support: named icon sets are loaded from the program's embedded resources (an .ico
 * with its sizes, or every image whose resource name starts with the set's name), and the
 * registered NotifyIcon shows one set, optionally with an overlay set drawn on top of it (scaled
 * by the overlay's size map and placed by the alignment), in the size of the tray's small icons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LORDALIX.Logging;

namespace LORDALIX.Graphics
{
    /// <summary>
    /// All state is static and guarded by lockObject: a set must be loaded under its name and a
    /// NotifyIcon registered before SetNotifyIcon shows anything, otherwise it returns without a
    /// change.
    /// </summary>
    public static class NotifyerSupport
    {
        /// <summary>
        /// BottomRight puts the overlay's corner on the icon's bottom right corner, CenterCenter
        /// centres it; GetOverlayPosition handles only these two.
        /// </summary>
        public enum enumIconAlignment
        {
            BottomRight,
            CenterCenter
        }

        /// <summary>
        /// Images keep their load order and are not sorted; GetImage sorts them on each call.
        /// </summary>
        public class cIconSet
        {
            /// <summary>
            /// The size of an overlay relative to the icon it is drawn on (1 = the full icon).
            /// </summary>
            public float SizeFactor { get; private set; } = 1f;

            public List<Bitmap> Images { get; } = new List<Bitmap>();

            /// <summary>
            /// Only stores the factor, which SetNotifyIcon multiplies by the tray size: 16 px with
            /// 0.5 gives an 8 px overlay.
            /// </summary>
            public void CreateSizeMap(float sizeFactor)
            {
                SizeFactor = sizeFactor;
            }

            /// <summary>
            /// The smallest image at least as large as the size asked for, else the largest one.
            /// </summary>
            public Bitmap GetImage(int size)
            {
                // Only Width is compared. With widths 16, 32 and 48, a request for 20 gives 32 and
                // one for 64 gives 48; an empty set gives null.
                return Images.OrderBy(image => image.Width).FirstOrDefault(image => image.Width >= size)
                    ?? Images.OrderBy(image => image.Width).LastOrDefault();
            }
        }

        /// <summary>
        /// The sizes asked of each .ico; a size the file lacks is skipped by the width check below.
        /// </summary>
        private static readonly int[] iconSizes = { 16, 20, 24, 32, 40, 48, 64 };
        /// <summary>
        /// Keyed by set name, so loading a name again replaces its set.
        /// </summary>
        private static readonly Dictionary<string, cIconSet> iconSets = new Dictionary<string, cIconSet>();
        private static readonly object lockObject = new object();
        private static NotifyIcon notifyControl;
        /// <summary>
        /// The HICON behind the shown tray icon; Icon.FromHandle does not own it, so it is
        /// destroyed here when replaced.
        /// </summary>
        private static IntPtr currentIconHandle = IntPtr.Zero;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// resourceName matches itself or any name that continues it after a dot, ignoring case:
        /// "App.Tray" takes "App.Tray.ico" and "App.Tray.Busy.png" but not "App.TrayBusy.png".
        /// Nothing is registered when no image loads.
        /// </summary>
        public static cIconSet LoadSetFromResource(string name, string resourceName, bool isoverlay = false)
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // GetEntryAssembly can be null, for example when the code is hosted from unmanaged
                // code.
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                var resourceNames = assembly.GetManifestResourceNames()
                    .Where(resource => resource.Equals(resourceName, StringComparison.OrdinalIgnoreCase)
                        || resource.StartsWith(resourceName + ".", StringComparison.OrdinalIgnoreCase));

                var iconSet = new cIconSet();
                foreach (string resource in resourceNames)
                {
                    using (Stream stream = assembly.GetManifestResourceStream(resource))
                    {
                        if (stream == null)
                            continue;
                        if (resource.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
                        {
                            // Copied once so it can be rewound for each size asked of the Icon
                            // constructor.
                            var data = new MemoryStream();
                            stream.CopyTo(data);
                            foreach (int size in iconSizes)
                            {
                                data.Position = 0;
                                using (var icon = new Icon(data, size, size))
                                {
                                    // The constructor returns the closest size in the file, so an
                                    // .ico holding 16 and 32 px adds just those two bitmaps
                                    // instead of seven.
                                    if (icon.Width == size)
                                        iconSet.Images.Add(icon.ToBitmap());
                                }
                            }
                        }
                        else
                        {
                            iconSet.Images.Add(new Bitmap(stream));
                        }
                    }
                }

                if (iconSet.Images.Count == 0)
                {
                    cLogManager.LogEntry($"No icon resource found for '{resourceName}'", LogLevels.Warning);
                    return null;
                }

                // Locked because SetNotifyIcon may read the dictionary from another thread.
                lock (lockObject)
                    iconSets[name] = iconSet;
                return iconSet;
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }

        public static void RegisterNotifyControl(NotifyIcon notifyIcon)
        {
            lock (lockObject)
                notifyControl = notifyIcon;
        }

        public static void SetNotifyIcon(string setName, string overlayName = null, enumIconAlignment alignment = enumIconAlignment.BottomRight)
        {
            try
            {
                lock (lockObject)
                {
                    if (notifyControl == null || setName == null || !iconSets.TryGetValue(setName, out cIconSet iconSet))
                        return;

                    // The tray's small icon size, for example 16 px at 96 DPI; base and overlay
                    // are drawn into a bitmap of this size.
                    int size = SystemInformation.SmallIconSize.Width;
                    Bitmap baseImage = iconSet.GetImage(size);
                    if (baseImage == null)
                        return;

                    using (var bitmap = new Bitmap(size, size))
                    {
                        using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                        {
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.DrawImage(baseImage, 0, 0, size, size);

                            // An unknown overlay name leaves the base image alone.
                            if (overlayName != null && iconSets.TryGetValue(overlayName, out cIconSet overlaySet))
                            {
                                // Math.Max keeps the overlay at least 1 px even for a zero or
                                // negative SizeFactor.
                                int overlaySize = Math.Max(1, (int)Math.Round(size * overlaySet.SizeFactor));
                                Bitmap overlayImage = overlaySet.GetImage(overlaySize);
                                if (overlayImage != null)
                                {
                                    Point position = GetOverlayPosition(size, overlaySize, alignment);
                                    graphics.DrawImage(overlayImage, position.X, position.Y, overlaySize, overlaySize);
                                }
                            }
                        }

                        // GetHicon makes a new handle each call; the new icon is set before the
                        // old handle is destroyed, so the tray never holds a destroyed handle.
                        IntPtr iconHandle = bitmap.GetHicon();
                        notifyControl.Icon = Icon.FromHandle(iconHandle);
                        if (currentIconHandle != IntPtr.Zero)
                            DestroyIcon(currentIconHandle);
                        currentIconHandle = iconHandle;
                    }
                }
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
        }

        private static Point GetOverlayPosition(int size, int overlaySize, enumIconAlignment alignment)
        {
            // With size 16 and overlay 8, far is 8, placing the overlay at (8, 8); CenterCenter
            // halves it to (4, 4).
            int far = size - overlaySize;
            if (alignment == enumIconAlignment.CenterCenter)
                far /= 2;
            return new Point(far, far);
        }
    }
}
