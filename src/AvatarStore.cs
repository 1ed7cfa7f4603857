/*
 * Keeps one avatar image on disk and hands it to painting code, caching the decoded copy by file
 * write time. Save center-crops any readable image to a Side-by-Side PNG and writes it to the
 * first of three candidate folders that accepts the write. It remembers that path in chosen, so
 * FilePath, Load and Clear use it from then on. With no remembered path, FilePath picks the
 * existing candidate file written most recently. Load, Save and Clear share the cached, stamp and
 * loaded fields, and Save and Clear reset them so the next Load reads the file again.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace DiskMate
{
    // 个人头像的本机持久化。图片居中裁成正方形后以 PNG 保存。
    internal static class AvatarStore
    {
        /// <summary>
        /// Edge length in pixels of every saved avatar; Save scales the square crop to exactly this
        /// size.
        /// </summary>
        public const int Side = 256;

        /// <summary>
        /// Decoded copy returned by Load; the same instance is reused across calls until the file's
        /// write time changes or Save or Clear drop it.
        /// </summary>
        private static Image cached;
        /// <summary>
        /// UTC write time of the file that cached was read from; Load compares it with the current
        /// write time to notice a replaced file.
        /// </summary>
        private static DateTime stamp;
        /// <summary>
        /// True after any Load attempt and false after Save or Clear; Load only reuses cached while
        /// this is true.
        /// </summary>
        private static bool loaded;
        /// <summary>
        /// Path of the last successful Save; while set, FilePath returns it without searching. It
        /// stays null until a Save succeeds and is set back to null when all three writes fail.
        /// </summary>
        private static string chosen;

        // 用户的文档目录，取不到时拼出用户目录下的 Documents。
        public static string Dir
        {
            get
            {
                string p = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Falls back to a Documents folder under the user profile when the Personal folder
                // lookup returns nothing.
                if (string.IsNullOrEmpty(p))
                {
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
                }
                return p;
            }
        }

        // 依次查找三个候选目录里已有的头像文件（后面的更新时取后面的），都没有时返回文档目录下的路径。
        public static string FilePath
        {
            get
            {
                // After a Save in this process, the written path wins even if another candidate
                // file is newer.
                if (chosen != null)
                {
                    return chosen;
                }
                string doc = Path.Combine(Dir, "TZ网维系统-avatar.png");
                string local = Path.Combine(AltDir, "avatar.png");
                string data = Path.Combine(DataDir, "avatar.png");
                // Example: if the document-folder file exists but the local-app-data copy has a
                // later write time, this branch is skipped and the local copy is returned, unless
                // the data-folder copy is newer still.
                if (File.Exists(doc) && !Newer(local, doc) && !Newer(data, doc))
                {
                    return doc;
                }
                if (File.Exists(local) && !Newer(data, local))
                {
                    return local;
                }
                if (File.Exists(data))
                {
                    return data;
                }
                // No candidate exists, so the document-folder path is returned although it does
                // not exist yet; Load then reports no avatar.
                return doc;
            }
        }

        /// <summary>
        /// True only when a exists and was written later than b; callers only pass a b they have
        /// already found to exist.
        /// </summary>
        private static bool Newer(string a, string b)
        {
            return File.Exists(a) && File.GetLastWriteTimeUtc(a) > File.GetLastWriteTimeUtc(b);
        }

        // 用于「打开保存文件夹」按钮，先看实际存到哪了。
        public static string SavedDir
        {
            // Follows FilePath, so after a Save it shows the folder that accepted the write, and
            // otherwise the folder holding the newest copy.
            get { return Path.GetDirectoryName(FilePath); }
        }

        // 文档目录不可写时的退路。
        private static string AltDir
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TZ网维系统");
            }
        }

        private static string DataDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); }
        }

        public static bool Has
        {
            get
            {
                try
                {
                    // Goes through Load, so checking also decodes and caches the image; any
                    // exception counts as no avatar.
                    return Load() != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        // 用文件流读图再 Clone 出 Bitmap，流立释放；
        // 直接 Image.FromFile 会把文件长期锁住，改来改去会报“文件被占用”。
        public static Image Load()
        {
            try
            {
                string p = FilePath;
                // A missing file clears the cache so a deleted avatar stops being painted.
                if (!File.Exists(p))
                {
                    cached = null;
                    loaded = true;
                    return null;
                }
                DateTime t = File.GetLastWriteTimeUtc(p);
                // Cache hit only when the same file has not been rewritten since it was decoded.
                if (loaded && cached != null && t == stamp)
                {
                    return cached;
                }
                // Reading all bytes first means no file handle stays open while the image is
                // decoded.
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(p)))
                using (Image src = Image.FromStream(ms))
                {
                    // Copying into a new Bitmap detaches the pixels from the stream, so both the
                    // stream and src can be disposed here.
                    cached = new Bitmap(src);
                }
                stamp = t;
                loaded = true;
                return cached;
            }
            catch
            {
                // Undecodable data leaves cached null, so the next call tries to read the file
                // again.
                cached = null;
                loaded = true;
                return null;
            }
        }

        public static string Save(string source)
        {
            // Returns a message for the user on failure and null on success.
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
            {
                return I18n.T("me.avatar.bad", "头像读取失败，请换一张图片");
            }
            try
            {
                byte[] bytes;
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(source)))
                using (Image src = Image.FromStream(ms))
                using (Bitmap dst = new Bitmap(Side, Side))
                {
                    using (Graphics g = Graphics.FromImage(dst))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        // White background so transparent parts of the source come out white in
                        // the PNG.
                        g.Clear(Color.White);
                        // Worked example: a 400x300 source gives side 300, sx 50 and sy 0, so the
                        // middle 300x300 square is scaled to 256x256.
                        int side = Math.Min(src.Width, src.Height);
                        int sx = (src.Width - side) / 2;
                        int sy = (src.Height - side) / 2;
                        g.DrawImage(src, new Rectangle(0, 0, Side, Side), new Rectangle(sx, sy, side, side), GraphicsUnit.Pixel);
                    }
                    using (MemoryStream output = new MemoryStream())
                    {
                        dst.Save(output, ImageFormat.Png);
                        bytes = output.ToArray();
                    }
                }
                // 优先写文档目录；
                // 文档目录不可写（权限/杀软）再退本地应用数据目录，再退软件目录。
                string docFile = Path.Combine(Dir, "TZ网维系统-avatar.png");
                string altFile = Path.Combine(AltDir, "avatar.png");
                string dataFile = Path.Combine(DataDir, "avatar.png");
                // Tried in order: document folder, then local app data, then the data folder next
                // to the program; the first successful write is remembered.
                if (TryWrite(docFile, bytes))
                {
                    chosen = docFile;
                }
                else if (TryWrite(altFile, bytes))
                {
                    chosen = altFile;
                }
                else if (TryWrite(dataFile, bytes))
                {
                    chosen = dataFile;
                }
                else
                {
                    // Clearing chosen sends FilePath back to searching the candidate folders.
                    chosen = null;
                    return "头像保存失败，请检查目录权限";
                }
                // Forces the next Load to decode the new file even if its write time equals the
                // old stamp.
                loaded = false;
                cached = null;
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("avatar save failed: " + ex.Message + Environment.NewLine + ex.StackTrace);
                return I18n.T("me.avatar.bad", "头像保存失败，请换一张图片") + " (" + ex.Message + ")";
            }
        }

        private static bool TryWrite(string path, byte[] bytes)
        {
            try
            {
                // Creates the parent folder first; any failure is logged and reported as false so
                // Save can try the next candidate.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("avatar write failed [" + path + "]: " + ex.Message);
                return false;
            }
        }

        // 删不掉时返回 false，缓存照旧。
        public static bool Clear()
        {
            try
            {
                // Deletes only the file FilePath currently resolves to; copies in other candidate
                // folders remain, and when no saved path is remembered a later lookup can find one
                // of them.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch
            {
                return false;
            }
            loaded = false;
            cached = null;
            return true;
        }

        // 画到一个圆角矩形里，alpha 控制不透明度。
        public static void PaintRounded(Graphics graphics, Rectangle box, int radius, int alpha, Color border)
        {
            // With no avatar nothing is drawn, not even the border.
            Image img = Load();
            if (img == null)
            {
                return;
            }
            using (GraphicsPath path = Theme.Round(box, radius))
            {
                // The saved state lets the clip be undone before the border is stroked, so the
                // outline is not cut off.
                GraphicsState state = graphics.Save();
                graphics.SetClip(path);
                // 等比放大铺满盒子，超出部分裁掉（居中铺底）。
                float rateX = (float)box.Width / img.Width;
                float rateY = (float)box.Height / img.Height;
                // The larger ratio makes the image cover the box. Example: box 100x60 with a
                // 256x256 image gives rateX 0.39 and rateY 0.23, so scale 0.39 and a 100x100 dest
                // at y minus 20; 20 pixels are clipped top and bottom.
                float scale = Math.Max(rateX, rateY);
                int w = (int)(img.Width * scale);
                int h = (int)(img.Height * scale);
                Rectangle dest = new Rectangle(
                    box.X + (box.Width - w) / 2,
                    box.Y + (box.Height - h) / 2,
                    w, h);
                using (ImageAttributes attrs = new ImageAttributes())
                {
                    ColorMatrix matrix = new ColorMatrix();
                    // Matrix33 multiplies each pixel's alpha; alpha is clamped to 0..1, so 128
                    // gives about 0.5 and values outside 0..255 saturate.
                    matrix.Matrix33 = Math.Max(0F, Math.Min(1F, alpha / 255F));
                    attrs.SetColorMatrix(matrix);
                    graphics.DrawImage(img, dest, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attrs);
                }
                graphics.Restore(state);
            }
            Theme.StrokeRound(graphics, box, radius, border);
        }

        // 矢量相机图标，线条风格，任何分辨率下都干净清晰。
        public static void PaintCamera(Graphics graphics, RectangleF box, Color color)
        {
            // Stroke width grows with the box height but never drops below 1.1 pixels.
            float thick = Math.Max(1.1F, box.Height / 9F);
            using (Pen pen = new Pen(color, thick))
            {
                pen.LineJoin = LineJoin.Round;
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                // 机身与顶部凸块
                RectangleF body = new RectangleF(box.X + box.Width * 0.08F, box.Y + box.Height * 0.30F, box.Width * 0.84F, box.Height * 0.50F);
                float r = box.Width * 0.18F;
                using (GraphicsPath path = new GraphicsPath())
                {
                    // The outline starts at the top-left corner arc, runs along the top edge with
                    // a raised bump between 34% and 70% of the body width (12% of the box height
                    // tall), then goes round the remaining rounded corners.
                    path.AddArc(body.X, body.Y, r, r, 180, 90);
                    path.AddLine(body.X + r, body.Y, body.X + body.Width * 0.34F, body.Y);
                    path.AddLine(body.X + body.Width * 0.34F, body.Y, body.X + body.Width * 0.42F, body.Y - box.Height * 0.12F);
                    path.AddLine(body.X + body.Width * 0.42F, body.Y - box.Height * 0.12F, body.X + body.Width * 0.62F, body.Y - box.Height * 0.12F);
                    path.AddLine(body.X + body.Width * 0.62F, body.Y - box.Height * 0.12F, body.X + body.Width * 0.70F, body.Y);
                    path.AddLine(body.X + body.Width * 0.70F, body.Y, body.Right - r, body.Y);
                    path.AddArc(body.Right - r, body.Y, r, r, 270, 90);
                    path.AddArc(body.Right - r, body.Bottom - r, r, r, 0, 90);
                    path.AddArc(body.X, body.Bottom - r, r, r, 90, 90);
                    path.CloseFigure();
                    graphics.DrawPath(pen, path);
                }
                // 镜头
                float ro = box.Width * 0.24F;
                // The lens diameter is 24% of the box width, centered horizontally in the box and
                // vertically in the body.
                graphics.DrawEllipse(pen, box.X + (box.Width - ro) / 2F, body.Y + (body.Height - ro) / 2F, ro, ro);
            }
        }
    }
}
