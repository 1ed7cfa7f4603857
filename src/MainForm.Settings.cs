using System.Drawing;
using System.Windows.Forms;

namespace DiskMate
{
    // 软件设置（第 9 页）：页面骨架与字段；各项在 BuildSettingsItems 里
    public partial class MainForm : Form
    {
        Panel pageSet;
        CardPanel setCard;
        PcSwitch swAuto, swTray, swAnim;
        PcSeg segKeep, segLog, segDel, segTheme;
        Label setPath, setFoot;
        FlatButton saveSetBtn;
        Timer setTipTimer;

        void BuildSettingsPage()
        {
            pageSet = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false, AutoScroll = true };
            content.Controls.Add(pageSet);
            setCard = new CardPanel { Radius = Theme.P(18), Size = new Size(Theme.P(1040), Theme.P(640)) };
            pageSet.Controls.Add(setCard);
            BuildSettingsItems();
            pageSet.Resize += delegate { CenterSetCard(); };
            CenterSetCard();
        }
    }
}
