using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DiskMate.Tests
{
    // Shared controls (src/ItemList.cs, src/NetUi.cs PcSeg): scroll sources, the flat bar, the check box, N-item segments.
    public class ControlsTests : IDisposable
    {
        readonly Form form = new Form { ClientSize = new Size(400, 300) };

        public ControlsTests() { TestEnv.Dir("controls"); }

        public void Dispose() { form.Close(); form.Dispose(); }

        void ShowForm() { form.Show(); Application.DoEvents(); }

        class ProbeList : ItemList
        {
            public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        class ProbeSeg : PcSeg
        {
            public void Down(int x) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0)); }
        }

        [Fact]
        public void PanelSourceScrollsWithinContentAndBarFollowsIt()
        {
            Panel host = new Panel { Bounds = new Rectangle(0, 0, 200, 150) };
            ScrollPanel sp = new ScrollPanel { AutoScroll = true, Bounds = new Rectangle(0, 0, 200 + SystemInformation.VerticalScrollBarWidth, 150) };
            Control body = new Control { Bounds = new Rectangle(0, 0, 150, 100) };
            sp.Controls.Add(body);
            host.Controls.Add(sp);
            form.Controls.Add(host);
            var src = new PanelSource(sp);
            var bar = new FlatScrollbar(host, src);
            ShowForm();
            Assert.Same(host, bar.Parent);
            Assert.Equal(0, src.Maximum());
            Assert.False(bar.Visible);          // nothing to scroll: no bar

            body.Height = 600;
            Application.DoEvents();
            bar.Sync();
            int max = src.Maximum();
            Assert.Equal(sp.DisplayRectangle.Height - sp.ClientSize.Height, max);
            Assert.True(max >= 600 - 150);
            Assert.True(bar.Visible);
            Assert.Equal(new Rectangle(200 - Theme.P(10), 0, Theme.P(10), 150), bar.Bounds);

            src.ScrollTo(max + 500);
            Assert.Equal(max, src.Position());  // clamped at the bottom
            src.ScrollTo(-40);
            Assert.Equal(0, src.Position());

            host.Width = 260;                    // the bar keeps to the right edge
            Assert.Equal(260 - Theme.P(10), bar.Left);
        }

        [Fact]
        public void ListViewSourceCountsRowsAndClampsScrolling()
        {
            ListView lv = new ListView { View = View.Details, Bounds = new Rectangle(0, 0, 300, 200) };
            lv.Columns.Add("a", 200);
            form.Controls.Add(lv);
            ShowForm();
            var src = new ListViewSource(lv);
            Assert.Equal(0, src.Maximum());
            src.ScrollTo(3);                     // no rows: nothing happens
            for (int i = 0; i < 60; i++) lv.Items.Add("row " + i);
            Application.DoEvents();
            int rowH = lv.Items[0].Bounds.Height, page = src.Page();
            Assert.Equal((lv.ClientSize.Height - lv.TopItem.Bounds.Top) / rowH, page);
            Assert.Equal(60 - page, src.Maximum());
            src.ScrollTo(1000);
            Application.DoEvents();
            Assert.Equal(src.Maximum(), src.Position());
            src.ScrollTo(-3);
            Application.DoEvents();
            Assert.Equal(0, src.Position());
        }

        [Fact]
        public void ClickInTheBoxTogglesTheItemAndRaisesCheckedChanged()
        {
            var list = new ProbeList { Bounds = new Rectangle(0, 0, 380, 280) };
            form.Controls.Add(list);
            var a = new CleanItem { Name = "a", Size = 10 };
            var b = new CleanItem { Name = "b", Size = 20, Checked = true };
            foreach (CleanItem it in new[] { a, b })
                list.Items.Add(new ListViewItem(new[] { it.Name, "", Theme.Fmt(it.Size), "" }) { Tag = it, ImageIndex = 0 });
            int raised = 0;
            list.CheckedChanged += delegate { raised++; };
            ShowForm();
            Rectangle r0 = list.Items[0].Bounds, r1 = list.Items[1].Bounds;
            Assert.True(r0.Height >= Theme.P(40));   // row height comes from the image list

            list.Down(r0.X + Theme.P(18), r0.Y + r0.Height / 2);
            Assert.True(a.Checked);
            list.Down(r1.X + Theme.P(18), r1.Y + r1.Height / 2);
            Assert.False(b.Checked);
            Assert.Equal(2, raised);

            list.Down(r0.X + Theme.P(200), r0.Y + r0.Height / 2);   // on the name: selects, no toggle
            Assert.True(a.Checked);
            Assert.Equal(2, raised);
        }

        [Fact]
        public void PcSegTakesOnlyIndicesOfItsItems()
        {
            var seg = new ProbeSeg { Items = new[] { "100 MB", "200 MB", "500 MB", "1 GB" }, Bounds = new Rectangle(0, 0, 400, 38) };
            form.Controls.Add(seg);
            int changed = 0;
            seg.SelectedChanged += delegate { changed++; };
            seg.Selected = 3;
            Assert.Equal(3, seg.Selected);
            seg.Selected = 4;
            seg.Selected = -1;
            Assert.Equal(3, seg.Selected);
            Assert.Equal(1, changed);

            seg.Down(150);                       // second quarter
            Assert.Equal(1, seg.Selected);
            seg.Down(1000);                      // beyond the edge: last item
            Assert.Equal(3, seg.Selected);
            Assert.Equal(3, changed);
        }
    }
}
