using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DiskMate.Tests
{
    public class ThemeTests
    {
        public class Tinted : Control { public Color Accent; }

        [Fact]
        public void P_RoundsHalfAwayFromZero()
        {
            FieldInfo f = typeof(Theme).GetField("scale", BindingFlags.NonPublic | BindingFlags.Static);
            object old = f.GetValue(null);
            try
            {
                f.SetValue(null, 1.25f);
                Assert.Equal(3, Theme.P(2));      // 2.5 → 3, not banker's 2
                Assert.Equal(-3, Theme.P(-2));
                Assert.Equal(new Size(5, 10), Theme.Sz(4, 8));
            }
            finally { f.SetValue(null, old); }
        }

        [Fact]
        public void Fmt_Uses1024StepsAndOneDecimal()
        {
            Assert.Equal("1023 B", Theme.Fmt(1023));
            Assert.Equal("1.0 KB", Theme.Fmt(1024));
            Assert.Equal("388.6 GB", Theme.Fmt(417253785190L));
            Assert.Equal("2.0 TB", Theme.Fmt(2L << 40));
        }

        [Fact]
        public void Round_ClampsRadiusToHalfTheShortSide()
        {
            var r = new Rectangle(10, 10, 40, 20);
            using (GraphicsPath p = Theme.Round(r, 50)) Assert.Equal(new RectangleF(10, 10, 40, 20), p.GetBounds());
            using (GraphicsPath p = Theme.Round(r, 0)) Assert.Equal(4, p.PointCount);
        }

        [Fact]
        public void SwitchPalette_MapsEveryColourAndRoundTrips()
        {
            Color bg = Theme.Bg, text = Theme.Text;
            var map = Theme.SwitchPalette(true);
            try
            {
                Assert.True(Theme.Dark);
                Assert.Equal(18, map.Count);
                Assert.Equal(Color.FromArgb(17, 20, 27), Theme.Bg);
                Assert.Equal(Theme.Text, map[text]);
            }
            finally { Theme.SwitchPalette(false); }
            Assert.False(Theme.Dark);
            Assert.Equal(bg, Theme.Bg);
            Assert.Equal(text, Theme.Text);
        }

        [Fact]
        public void Repaint_ReplacesMappedColoursAndPublicColourFields()
        {
            var root = new Panel { BackColor = Theme.Surface };
            var lbl = new Label { ForeColor = Theme.Text, BackColor = Color.Red };
            var tile = new Tinted { Accent = Theme.Primary };
            root.Controls.Add(lbl);
            lbl.Controls.Add(tile);
            try
            {
                Theme.Repaint(root, Theme.SwitchPalette(true));
                Assert.Equal(Theme.Surface, root.BackColor);
                Assert.Equal(Theme.Text, lbl.ForeColor);
                Assert.Equal(Color.Red, lbl.BackColor);   // literal colours stay
                Assert.Equal(Theme.Primary, tile.Accent);
            }
            finally { Theme.SwitchPalette(false); root.Dispose(); }
        }

        [Fact]
        public void IconPainter_UnknownOrEmptyNameDrawsNothing()
        {
            using (var bmp = new Bitmap(40, 40))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                foreach (string n in new[] { null, "", "nope" })
                    IconPainter.Draw(g, new RectangleF(0, 0, 40, 40), n, Color.Black);
                Assert.Equal(0, Dark(bmp));
                IconPainter.Draw(g, new RectangleF(0, 0, 40, 40), "check", Color.Black);
                Assert.True(Dark(bmp) > 20);
            }
        }

        static int Dark(Bitmap b)
        {
            int n = 0;
            for (int x = 0; x < b.Width; x++)
                for (int y = 0; y < b.Height; y++)
                    if (b.GetPixel(x, y).R < 128) n++;
            return n;
        }
    }
}
