/*
 * Holds the interface text for ten languages in a table that maps a language code to a key-to-text
 * dictionary, builds it once on first use, and resolves keys for the current language with
 * fallbacks. Ensure fills the table in a fixed order: the inline base blobs through Add, then
 * LangData.LoadMore, then row arrays and MergeBlob calls that write key by key, so a later write
 * to the same key wins. T and F read from the table for the language in the public Lang field. Set
 * checks a code against the order list, writes it into the settings text through Save and raises
 * Changed, while LoadSaved reads the saved code back at start-up without raising anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DiskMate
{
    /// <summary>
    /// SYLAREX 运行时多语言。词条按点号分命名空间，缺失时依次回退到英文、简体中文、键名本身。
    /// 切换语言后发 Changed，窗口据此自行重绘。
    /// </summary>
    internal static class I18n
    {
        /// <summary>
        /// Hands out the same array that Set and LoadSaved check codes against, so its ten entries,
        /// in this order, are exactly the codes either method will accept. Any code outside it is
        /// turned into zh-CN by both methods.
        /// </summary>
        public static string[] Codes
        {
            get { return order; }
        }

        /// <summary>
        /// Maps each code in order to that language's own name for itself, so each label reads the
        /// same whatever Lang currently is. It does not go through T, so it works before Ensure has
        /// built the table and does not depend on any entry in it. The match is exact and
        /// case-sensitive: 'EN-US' matches no case and comes back unchanged from the default
        /// branch.
        /// </summary>
        public static string NativeName(string code)
        {
            switch (code)
            {
                case "zh-CN": return "简体中文";
                case "zh-TW": return "繁體中文";
                case "en-US": return "English";
                case "ja-JP": return "日本語";
                case "ko-KR": return "한국어";
                case "de-DE": return "Deutsch";
                case "fr-FR": return "Français";
                case "es-ES": return "Español";
                case "pt-BR": return "Português";
                case "ru-RU": return "Русский";
                // Any code not listed comes back as given. A null code also ends up here, because
                // a C# switch on a null string matches no case, so the result is null.
                default: return code;
            }
        }

        /// <summary>标题栏那两个字够用。</summary>
        public static string ShortName(string code)
        {
            // Keeps only the part before the first dash, and only when the dash is not the first
            // character. 'pt-BR' gives 'PT', 'en' with no dash gives 'EN', and '-x' gives '-X'
            // because a dash at index 0 fails the dash > 0 test. Both Chinese codes shorten to
            // 'ZH', so this label alone cannot tell zh-CN from zh-TW. A null code throws here,
            // because IndexOf is called on it.
            int dash = code.IndexOf('-');
            // ToUpperInvariant makes the casing independent of the thread culture. A code such as
            // 'it' becomes 'IT' even on a machine whose culture would turn a lower-case i into a
            // dotted capital.
            return dash > 0 ? code.Substring(0, dash).ToUpperInvariant() : code.ToUpperInvariant();
        }

        /// <summary>
        /// Builds the path of a settings.ini inside an application-named folder under the per-user
        /// local application data folder. The path is recomputed on every read, and nothing here
        /// checks that the folder or the file exists.
        /// </summary>
        internal static string SettingsPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYLAREX", "settings.ini");
            }
        }

        /// <summary>
        /// Uses the same folder and file names as SettingsPath, but under the roaming application
        /// data folder instead of the local one. LoadSaved and Save do not read either property;
        /// they go through AppSettings.ActivePath.
        /// </summary>
        internal static string FallbackSettingsPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SYLAREX", "settings.ini");
            }
        }

        /// <summary>当前语言。</summary>
        public static string Lang = "zh-CN";
        /// <summary>
        /// Whitelist of language codes. Array.IndexOf on a string array compares with ordinal,
        /// case-sensitive equality, so Set and LoadSaved reject 'en-us' even though the table
        /// lookups ignore case. Codes returns this array, so its element order is the order callers
        /// see.
        /// </summary>
        static readonly string[] order = new string[] { "zh-CN", "zh-TW", "en-US", "ja-JP", "ko-KR", "de-DE", "fr-FR", "es-ES", "pt-BR", "ru-RU" };
        /// <summary>
        /// Stays null until Ensure runs. After that it maps a language code to that language's
        /// key-to-text dictionary. Both levels use OrdinalIgnoreCase, so 'EN-US' and 'App.Title'
        /// find the same entries as 'en-US' and 'app.title'. Lookup, Add, MergeBlob and the row
        /// loops all dereference it directly, so they rely on Ensure having run first, which T and
        /// Set make sure of.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> data;

        /// <summary>
        /// Raised only by Set, after the new code has been assigned to Lang and passed to Save. The
        /// sender is null and the arguments are EventArgs.Empty. Handlers run synchronously on the
        /// thread that called Set, and LoadSaved or a direct write to Lang never raises it.
        /// </summary>
        public static event EventHandler Changed;

        // ===================================================================
        // 词条表：按行内联，key|value
        // ===================================================================
        static void Ensure()
        {
            // Makes the build happen once per process; every later call returns here after one
            // null check. The outer dictionary is created before any entries are loaded, because
            // Add, MergeBlob and the row loops all write into data and assume it already exists.
            if (data != null) return;
            data = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            // Loads the Simplified Chinese base table from one verbatim string of key|value lines.
            // The string opens with a line break, which Add drops as an empty line. This table is
            // the last one T consults, so a key defined only here still shows its Chinese text in
            // any language that lacks the key and has no en-US entry for it.
            Add("zh-CN", @"
app.title|SYLAREX · C 盘清理助手
app.tagline|C 盘清理助手

nav.clean|清理体检
nav.big|大文件
nav.game|游戏优化
nav.log|日志
nav.pc|电脑优化

page.pc.sub|先扫描可优化项，勾选后逐条执行：电源、更新、防火墙与安全策略一次调好
pc.title|电脑优化
pc.sub|从系统层面继续挖：自启、服务、计划任务、驱动与运行库
pc.planTitle|计划放进来
pc.plan1|开机自启管理：谁在偷跑一目了然
pc.plan2|服务精简：关掉用不上的后台服务
pc.plan3|计划任务清理：清掉软件偷偷留下的任务
pc.plan4|驱动与运行库体检：缺什么一次补齐
pc.plan5|启动耗时排行：看看到底是谁拖慢了开机
pc.soon|施工中
pc.foot|这一页先占个位，等你定了要哪几项就开始做

page.clean.sub|先扫描、再勾选：扫描只统计文件大小，不删除任何内容
page.big.sub|列出磁盘上的超大文件，双击可在资源管理器中定位，只展示不删除
page.game.sub|给游戏腾出 CPU、内存与网络，一键优化
page.log.sub|你在这里的每一次点击、页面切换与执行结果都会记录，按类型分色，同时写入本地日志文件

welcome.title|先扫描，再决定删什么
welcome.desc|扫描会把 C 盘上可清理的缓存、临时文件和旧驱动逐项列出，并标注每一项的风险等级与删除后果。没有你的勾选，一个文件都不会删。
welcome.features|只统计数据  ·  标注风险与后果  ·  勾选后才清理  ·  全程写入日志
welcome.start|开始扫描
welcome.hint|扫描只读取文件大小，不会删除、移动或修改任何内容 · 按 F5 也可以开始

scan.title|正在扫描 C 盘
scan.preparing|准备中…
scan.current|正在统计：{0}
scan.cancel|取消扫描
scan.cancelling|正在停止…
scan.cancelled|已取消扫描，未产生任何修改
scan.done|扫描完成：发现 {0} 项可清理内容，合计 {1}
scan.failed|扫描失败：{0}

work.title|正在清理
work.preparing|准备中…
work.current|正在清理：{0}
work.hint|清理过程不要关闭程序，结束后会显示释放了多少空间

clean.title|确认清理这 {0} 项？
clean.sub|预计释放 {0} · 删除后无法撤销，请确认下列内容
clean.stay|再看看
clean.go|开始清理
clean.warnHigh|其中 {0} 项高风险：删除后无法通过任何方式恢复。
clean.warnMid|其中 {0} 项中风险：删除有副作用，请确认已看过说明。
clean.allLow|全部为低风险项，只包含缓存与临时文件。
clean.tip|清理过程会写入日志，可在「日志」页查看每一项的结果。

sel.none|未勾选任何项目
sel.some|已选 {0} 项 · {1}
btn.selectLow|全选低风险
btn.selectNone|取消全选
btn.clean|清理选中项
btn.cleanN|清理选中项（{0}）
btn.rescan|重新扫描

search.ph|搜索清理项

col.name|清理项目
col.cat|类别
col.size|大小
col.risk|风险

empty.none|没有可清理的内容
empty.filter|没有匹配的项目，换个关键词或取消筛选试试

det.title|项目详情
det.impact|删除后果
det.advice|建议
det.path|位置
det.add|加入清理
det.remove|取消选择此项
det.open|打开所在文件夹
det.nothing|未选择项目
det.hint|在左侧点选任意一项，这里会显示它会删掉什么、有什么后果。

stat.total|可清理总量
stat.low|低风险
stat.mid|中风险
stat.high|高风险
stat.items|{0} 个清理项
stat.count|{0} 项
risk.low|低风险
risk.mid|中风险
risk.high|高风险

big.btn|扫描大文件
big.scanning|扫描中…
big.idle|还没有扫描。点击「扫描大文件」列出占用空间最大的文件。
big.progress|正在扫描… 已检查 {0:N0} 个文件，命中 {1} 个
big.done|检查了 {0:N0} 个文件 · 命中 {1} 个（大于 {2}）
big.cancel|扫描已取消
big.open|打开位置
big.colsize|大小
big.colpath|路径
big.th100|100 MB 以上
big.th200|200 MB 以上
big.th500|500 MB 以上
big.th1g|1 GB 以上

log.copy|复制全部
log.open|打开日志目录
log.clear|清空显示
log.copied|日志已复制到剪贴板

toast.cleanDone|清理完成：释放 {0}，磁盘可用空间增加 {1}
toast.pickNone|还没有勾选任何项目，先在列表里点选要清理的内容
toast.lang|界面语言已切换

admin.chipYes|管理员
admin.chipNo|受限权限
admin.yes|已获得管理员权限
admin.no|普通权限（部分项目需管理员）

lastScan.none|本次未扫描
lastScan.prefix|上次扫描 {0}

lang.label|语言

cat.temp|临时
cat.dev|开发
cat.app|应用
cat.browser|浏览器
cat.sys|系统

step.temp-user|用户临时文件
step.temp-win|系统临时文件
step.pkg|包管理器缓存
step.dev|Python / .NET / Java 缓存
step.crash|崩溃转储与错误报告
step.updaters|更新器残留安装包
step.chrome|Chrome 缓存
step.edge|Edge 缓存
step.gfx|图形与缩略图缓存
step.sys|系统预读取与字体缓存
step.recycle|回收站
step.hiber|休眠文件
step.drivers|旧驱动包（较慢）

item.temp-user.name|用户临时文件
item.temp-user.impact|只删除临时文件，程序下次运行时会自动重建，不涉及任何个人数据。
item.temp-user.advice|放心删，建议每次都勾上。

item.temp-win.name|系统临时文件
item.temp-win.impact|Windows 临时目录，系统重启或程序运行时会自动重建。
item.temp-win.advice|放心删。

item.npm.name|npm 缓存
item.npm.impact|删除的只是包缓存。下次安装依赖会重新下载，耗时变长，不影响已装好的项目。
item.npm.advice|放心删；网络不好时建议保留。

item.yarn.name|Yarn 缓存
item.yarn.impact|只是依赖包缓存，重新安装时会重新下载。
item.yarn.advice|放心删。

item.pnpm.name|pnpm 缓存
item.pnpm.impact|只是依赖包缓存，重新安装时会重新下载。
item.pnpm.advice|放心删。

item.pip.name|pip 缓存
item.pip.impact|Python 包下载缓存，重新安装依赖时重新下载。
item.pip.advice|放心删。

item.nuget.name|NuGet 包缓存
item.nuget.impact|.NET 包缓存，还原项目时会重新下载。
item.nuget.advice|放心删；离线环境保留。

item.gradle.name|Gradle 缓存
item.gradle.impact|Java 构建缓存，下次构建会重新下载。
item.gradle.advice|放心删；经常构建的项目可保留。

item.npminstall.name|npm tarball 缓存
item.npminstall.impact|脚手架下载的包压缩包，再次安装时会重新拉取。
item.npminstall.advice|放心删。

item.crash.name|崩溃转储
item.crash.impact|程序崩溃时生成的转储文件，只在排查崩溃问题时有价值。
item.crash.advice|放心删，除非你正在排查某个软件的崩溃。

item.updaters.name|更新器残留安装包
item.updaters.impact|各类软件下载的安装包，安装完成后就不再使用。
item.updaters.advice|放心删。

item.thumb.name|缩略图 / 图标缓存
item.thumb.impact|缩略图和图标缓存，资源管理器会按需重建，首次打开图片文件夹会稍慢。
item.thumb.advice|放心删。

item.d3d.name|DirectX 着色器缓存
item.d3d.impact|显卡着色器缓存，游戏或图形程序重启后会重新生成。
item.d3d.advice|放心删；删后首次进游戏可能稍慢。

item.prefetch.name|预读取文件（Prefetch）
item.prefetch.impact|系统预读取记录，删除后常用程序首次启动会慢一点，之后自动重建。
item.prefetch.advice|可以删，但收益通常不大。

item.fontcache.name|字体缓存
item.fontcache.impact|字体缓存，系统会按需重建，个别软件首次显示字体可能稍慢。
item.fontcache.advice|放心删。

item.chrome.name|Chrome 缓存
item.chrome.impact|清除网页缓存。书签、密码、登录状态不受影响；离线网页和部分图片需要重新加载。
item.chrome.advice|先完全退出浏览器再清，否则被占用的文件会被跳过。

item.edge.name|Edge 缓存
item.edge.impact|清除网页缓存。书签、密码、登录状态不受影响；离线网页需要重新加载。
item.edge.advice|先完全退出浏览器再清。

item.drivers.name|旧驱动包（{0} 个重复版本）
item.drivers.impact|删除同型号驱动的历史版本，每个驱动保留最新版。删除后无法回滚，正在使用的驱动会被系统拒绝删除。
item.drivers.advice|空间紧张时清。清完建议重启一次，确认显示和声音正常。

item.hiber.name|休眠文件 hiberfil.sys
item.hiber.impact|关闭休眠后不能使用「休眠」，同时「快速启动」失效，开机慢几秒。
item.hiber.advice|不用休眠的机器可以关，随时能再打开。

item.recycle.name|回收站
item.recycle.impact|回收站里的文件将被永久删除，无法通过任何方式恢复。
item.recycle.advice|清空前先打开回收站，确认里面没有你还在找的文件。

nav.home|首页
page.home.sub|CPU、内存、显卡与网络状态的实时监控，每秒刷新
home.cpu|CPU 占用
home.mem|内存占用
home.gpu|显卡占用
home.net|网络延迟
home.cpu.sub|{0} 个逻辑核心
home.mem.sub|已用 {0} / {1} GB
home.gpu.sub|显存 {0} / {1} GB
home.net.sub|{0} · 丢包 {1}%
home.gpu.na|未检测到显卡计数器
home.gpu.wait|正在读取显卡状态…
home.net.na|网络不可达

info.os|操作系统
info.cpu|处理器
info.mem|内存
info.gpu|显卡
info.disk|存储
info.net|主机与网络
info.k.name|名称
info.k.ver|版本
info.k.build|内部版本
info.k.arch|架构
info.k.model|型号
info.k.cores|核心
info.k.clock|主频
info.k.board|主板
info.k.total|总容量
info.k.used|已用
info.k.free|可用
info.k.vram|显存
info.k.driver|驱动
info.k.host|主机名
info.k.ip|IP 地址
info.k.uptime|运行时长
info.v.arch64|64 位
info.v.arch32|32 位

nav.cache|缓存清理
nav.start|启动管理
nav.act|系统激活
page.act.sub|先扫描本机信息，再检测授权状态；确认后才允许激活
page.start.sub|管理开机自启动项：勾选后一键关闭或恢复，也可以自定义添加一条
page.cache.sub|一键执行数据清理与卡顿清理脚本，每一行输出都会实时显示在下方
cache.btn.data|数据清理
cache.btn.lag|卡顿清理
cache.btn.ip|WinIP 配置
cache.btn.dns|DNS 解析缓存
cache.idle|点上面按钮开始，输出实时打印
cache.running|正在执行：{0}
cache.done|执行结束，退出码 {0}
cache.doneShort|已执行：{0}（退出码 {1}）
cache.failed|脚本准备失败
cache.msg.data|当前数据清理已完成
cache.msg.lag|当前卡顿清理已完成
");
            // Traditional Chinese base table. T never uses it as a fallback, so its entries matter
            // only while Lang is zh-TW. Because Add replaces a code's whole dictionary, these
            // three base calls have to come before anything that writes individual keys for zh-CN,
            // zh-TW or en-US; otherwise those keys would be wiped out.
            Add("zh-TW", @"
app.title|SYLAREX · C 槽清理助手
app.tagline|C 槽清理助手

nav.clean|清理健檢
nav.big|大檔案
nav.game|遊戲優化
nav.log|日誌
nav.pc|電腦優化

page.pc.sub|先掃描可優化項，勾選後逐條執行：電源、更新、防火牆與安全策略一次調好
pc.title|電腦優化
pc.sub|從系統層面繼續挖：自啟、服務、計畫任務、驅動與執行階段
pc.planTitle|計畫放進來
pc.plan1|開機自啟管理：誰在偷跑一目瞭然
pc.plan2|服務精簡：關掉用不上的背景服務
pc.plan3|計畫任務清理：清掉軟體偷偷留下的任務
pc.plan4|驅動與執行階段健檢：缺什麼一次補齊
pc.plan5|啟動耗時排行：看看到底是誰拖慢了開機
pc.soon|施工中
pc.foot|這一頁先佔個位，等你定了要哪幾項就開始做

page.clean.sub|先掃描、再勾選：掃描只統計檔案大小，不刪除任何內容
page.big.sub|列出磁碟上的超大檔案，雙擊可在檔案總管中定位，只顯示不刪除
page.game.sub|為遊戲騰出 CPU、記憶體與網路，一鍵優化
page.log.sub|你在這裡的每一次點擊、頁面切換與執行結果都會記錄，依類型分色，同時寫入本機日誌檔

welcome.title|先掃描，再決定刪什麼
welcome.desc|掃描會把 C 槽上可清理的快取、暫存檔和舊驅動逐項列出，並標註每一項的風險等級與刪除後果。沒有你的勾選，一個檔案都不會刪。
welcome.features|只統計資料  ·  標註風險與後果  ·  勾選後才清理  ·  全程寫入日誌
welcome.start|開始掃描
welcome.hint|掃描只讀取檔案大小，不會刪除、移動或修改任何內容 · 按 F5 也可以開始

scan.title|正在掃描 C 槽
scan.preparing|準備中…
scan.current|正在統計：{0}
scan.cancel|取消掃描
scan.cancelling|正在停止…
scan.cancelled|已取消掃描，未產生任何修改
scan.done|掃描完成：發現 {0} 項可清理內容，合計 {1}
scan.failed|掃描失敗：{0}

work.title|正在清理
work.preparing|準備中…
work.current|正在清理：{0}
work.hint|清理過程請勿關閉程式，結束後會顯示釋放多少空間

clean.title|確認清理這 {0} 項？
clean.sub|預計釋放 {0} · 刪除後無法復原，請確認下列內容
clean.stay|再看看
clean.go|開始清理
clean.warnHigh|其中 {0} 項高風險：刪除後無法透過任何方式復原。
clean.warnMid|其中 {0} 項中風險：刪除有副作用，請確認已看過說明。
clean.allLow|全部為低風險項目，只包含快取與暫存檔。
clean.tip|清理過程會寫入日誌，可在「日誌」頁查看每一項的結果。

sel.none|未勾選任何項目
sel.some|已選 {0} 項 · {1}
btn.selectLow|全選低風險
btn.selectNone|取消全選
btn.clean|清理選取項目
btn.cleanN|清理選取項目（{0}）
btn.rescan|重新掃描

search.ph|搜尋清理項目

col.name|清理項目
col.cat|類別
col.size|大小
col.risk|風險

empty.none|沒有可清理的內容
empty.filter|沒有符合的項目，換個關鍵字或取消篩選試試

det.title|項目詳情
det.impact|刪除後果
det.advice|建議
det.path|位置
det.add|加入清理
det.remove|取消選取此項
det.open|開啟所在資料夾
det.nothing|未選擇項目
det.hint|在左側點選任一項，這裡會顯示它會刪掉什麼、有什麼後果。

stat.total|可清理總量
stat.low|低風險
stat.mid|中風險
stat.high|高風險
stat.items|{0} 個清理項目
stat.count|{0} 項
risk.low|低風險
risk.mid|中風險
risk.high|高風險

big.btn|掃描大檔案
big.scanning|掃描中…
big.idle|還沒有掃描。點擊「掃描大檔案」列出占用空間最大的檔案。
big.progress|正在掃描… 已檢查 {0:N0} 個檔案，命中 {1} 個
big.done|檢查了 {0:N0} 個檔案，找到 {1} 個大於 {2} 的檔案（只顯示，不刪除）
big.cancel|掃描已取消
big.open|開啟位置
big.colsize|大小
big.colpath|路徑
big.th100|100 MB 以上
big.th200|200 MB 以上
big.th500|500 MB 以上
big.th1g|1 GB 以上

log.copy|複製全部
log.open|開啟日誌資料夾
log.clear|清空顯示
log.copied|日誌已複製到剪貼簿

toast.cleanDone|清理完成：釋放 {0}，磁碟可用空間增加 {1}
toast.pickNone|還沒有勾選任何項目，先在列表裡點選要清理的內容
toast.lang|介面語言已切換

admin.chipYes|管理員
admin.chipNo|受限權限
admin.yes|已取得管理員權限
admin.no|一般權限（部分項目需管理員）

lastScan.none|本次未掃描
lastScan.prefix|上次掃描 {0}

lang.label|語言

cat.temp|暫存
cat.dev|開發
cat.app|應用程式
cat.browser|瀏覽器
cat.sys|系統

step.temp-user|使用者暫存檔
step.temp-win|系統暫存檔
step.pkg|套件管理器快取
step.dev|Python / .NET / Java 快取
step.crash|當機傾印與錯誤報告
step.updaters|更新器殘留安裝檔
step.chrome|Chrome 快取
step.edge|Edge 快取
step.gfx|圖形與縮圖快取
step.sys|系統預讀與字型快取
step.recycle|資源回收筒
step.hiber|休眠檔案
step.drivers|舊驅動套件（較慢）

item.temp-user.name|使用者暫存檔
item.temp-user.impact|只刪除暫存檔，程式下次執行時會自動重建，不涉及任何個人資料。
item.temp-user.advice|放心刪，建議每次都勾選。

item.temp-win.name|系統暫存檔
item.temp-win.impact|Windows 暫存目錄，系統重新啟動時會自動重建。
item.temp-win.advice|放心刪。

item.npm.name|npm 快取
item.npm.impact|刪除的只是套件快取，下次安裝相依套件會重新下載，不影響已安裝的專案。
item.npm.advice|放心刪；網路不好時建議保留。

item.yarn.name|Yarn 快取
item.yarn.impact|只是相依套件快取，重新安裝時會重新下載。
item.yarn.advice|放心刪。

item.pnpm.name|pnpm 快取
item.pnpm.impact|只是相依套件快取，重新安裝時會重新下載。
item.pnpm.advice|放心刪。

item.pip.name|pip 快取
item.pip.impact|Python 套件下載快取，重新安裝時會再下載。
item.pip.advice|放心刪。

item.nuget.name|NuGet 套件快取
item.nuget.impact|.NET 套件快取，還原專案時會重新下載。
item.nuget.advice|放心刪；離線環境建議保留。

item.gradle.name|Gradle 快取
item.gradle.impact|Java 建置快取，下次建置會重新下載。
item.gradle.advice|放心刪；經常建置的專案可保留。

item.npminstall.name|npm tarball 快取
item.npminstall.impact| scaff 下載的套件壓縮檔，再次安裝時會重新取得。
item.npminstall.advice|放心刪。

item.crash.name|當機傾印
item.crash.impact|程式當機時產生的傾印檔，只在排查當機問題時有價值。
item.crash.advice|放心刪，除非你正在排查某個軟體的當機。

item.updaters.name|更新器殘留安裝檔
item.updaters.impact|各軟體下載的安裝檔，安裝完成後就不再使用。
item.updaters.advice|放心刪。

item.thumb.name|縮圖 / 圖示快取
item.thumb.impact|縮圖與圖示快取，檔案總管會視需要重建，首次開啟圖片資料夾會稍慢。
item.thumb.advice|放心刪。

item.d3d.name|DirectX 著色器快取
item.d3d.impact|顯示卡著色器快取，遊戲或繪圖程式重新啟動後會重建。
item.d3d.advice|放心刪；刪後首次進遊戲可能稍慢。

item.prefetch.name|預讀檔案（Prefetch）
item.prefetch.impact|系統預讀記錄，刪除後常用程式首次啟動會慢一點，之後自動重建。
item.prefetch.advice|可以刪，但效益通常不大。

item.fontcache.name|字型快取
item.fontcache.impact|字型快取，系統會視需要重建，個別軟體首次顯示字型可能稍慢。
item.fontcache.advice|放心刪。

item.chrome.name|Chrome 快取
item.chrome.impact|清除網頁快取。書籤、密碼、登入狀態不受影響；離線網頁需重新載入。
item.chrome.advice|先完全關閉瀏覽器再清，否則被占用的檔案會被略過。

item.edge.name|Edge 快取
item.edge.impact|清除網頁快取。書籤、密碼、登入狀態不受影響；離線網頁需重新載入。
item.edge.advice|先完全關閉瀏覽器再清。

item.drivers.name|舊驅動套件（{0} 個重複版本）
item.drivers.impact|刪除同型號驅動的歷史版本，每個驅動保留最新版。刪除後無法回復，正在使用的驅動會被系統拒絕。
item.drivers.advice|空間吃緊時清。清完建議重新開機，確認顯示與音效正常。

item.hiber.name|休眠檔案 hiberfil.sys
item.hiber.impact|關閉休眠後無法使用「休眠」，同時「快速啟動」失效，開機會慢幾秒。
item.hiber.advice|不用休眠的機器可以關，隨時能再開啟。

item.recycle.name|資源回收筒
item.recycle.impact|資源回收筒裡的檔案將被永久刪除，無法透過任何方式復原。
item.recycle.advice|清空前先開啟資源回收筒，確認裡面沒有你還在找的檔案。

nav.home|首頁
page.home.sub|CPU、記憶體、顯示卡與網路狀態的即時監控，每秒更新
home.cpu|CPU 使用率
home.mem|記憶體使用率
home.gpu|顯示卡使用率
home.net|網路延遲
home.cpu.sub|{0} 個邏輯核心
home.mem.sub|已用 {0} / {1} GB
home.gpu.sub|顯示記憶體 {0} / {1} GB
home.net.sub|{0} · 遺失 {1}%
home.gpu.na|未偵測到顯示卡計數器
home.gpu.wait|正在讀取顯示卡狀態…
home.net.na|網路無法連線

info.os|作業系統
info.cpu|處理器
info.mem|記憶體
info.gpu|顯示卡
info.disk|儲存
info.net|主機與網路
info.k.name|名稱
info.k.ver|版本
info.k.build|內部版本
info.k.arch|架構
info.k.model|型號
info.k.cores|核心
info.k.clock|時脈
info.k.board|主機板
info.k.total|總容量
info.k.used|已用
info.k.free|可用
info.k.vram|顯示記憶體
info.k.driver|驅動程式
info.k.host|主機名稱
info.k.ip|IP 位址
info.k.uptime|運行時間
info.v.arch64|64 位元
info.v.arch32|32 位元

nav.cache|快取清理
nav.start|啟動管理
nav.act|系統啟用
page.act.sub|先掃描本機資訊，再檢測授權狀態；確認後才允許啟用
page.start.sub|管理開機自啟動項：勾選後一鍵關閉或恢復，也可以自訂新增一條
page.cache.sub|一鍵執行資料清理與卡頓清理腳本，每一行輸出都會即時顯示在下方
cache.btn.data|資料清理
cache.btn.lag|卡頓清理
cache.btn.ip|WinIP 設定
cache.btn.dns|DNS 解析快取
cache.idle|點上面按鈕開始，輸出即時列印
cache.running|正在執行：{0}
cache.done|執行結束，退出碼 {0}
cache.doneShort|已執行：{0}（退出碼 {1}）
cache.failed|腳本準備失敗
cache.msg.data|目前資料清理已完成
cache.msg.lag|目前卡頓清理已完成
");
            // English base table, which T tries second for every other language. Inside this
            // verbatim string a doubled quote stands for one quote character, so big.idle holds
            // the button name in ordinary double quotes. Values keep everything after the first
            // bar unchanged, including spaces and the {0:N0} format items that F fills later.
            Add("en-US", @"
app.title|SYLAREX · C: Drive Cleanup
app.tagline|C: drive cleanup tool

nav.clean|Scan & Clean
nav.big|Large Files
nav.game|Game boost
nav.log|Log
nav.pc|PC tuning

page.pc.sub|Startup apps, services, drivers and scheduled tasks - this page is still being built
pc.title|PC tuning
pc.sub|Digging deeper into the system: startup, services, tasks, drivers and runtimes
pc.planTitle|Planned here
pc.plan1|Startup manager: see what sneaks in at boot
pc.plan2|Service slimming: turn off background services you never use
pc.plan3|Scheduled tasks: clear tasks apps leave behind
pc.plan4|Driver and runtime check: fill in what is missing
pc.plan5|Boot time ranking: find out what really slows the boot
pc.soon|In progress
pc.foot|Placeholder for now. Tell me which modules you want and I will build them.

page.clean.sub|Scan first, then choose what to remove. Scanning only measures size, never deletes.
page.big.sub|Lists the biggest files on disk. Double-click to reveal in Explorer. Display only, no deletion.
page.game.sub|Free up CPU, memory and network for gaming, in one click
page.log.sub|Full record of every scan and cleanup, mirrored to a local log file.

welcome.title|Scan first, decide later
welcome.desc|A scan lists the caches, temp files and old drivers on your C: drive one by one, with a risk level and the exact consequence of deleting each one. Nothing is removed until you tick it.
welcome.features|Measures only  ·  Risk and consequences  ·  Clean only what you pick  ·  Everything logged
welcome.start|Start scan
welcome.hint|Scanning only reads file sizes. Nothing is deleted, moved or modified. F5 also works.

scan.title|Scanning C: drive
scan.preparing|Preparing…
scan.current|Measuring: {0}
scan.cancel|Cancel scan
scan.cancelling|Stopping…
scan.cancelled|Scan cancelled. Nothing was changed.
scan.done|Scan complete: {0} items, {1} in total
scan.failed|Scan failed: {0}

work.title|Cleaning
work.preparing|Preparing…
work.current|Cleaning: {0}
work.hint|Keep this window open. You will see how much space was freed when it finishes.

clean.title|Clean these {0} items?
clean.sub|About {0} will be freed · Deleting cannot be undone, please review the list
clean.stay|Go back
clean.go|Start cleanup
clean.warnHigh|{0} of them are high risk: deleted data cannot be recovered in any way.
clean.warnMid|{0} of them are medium risk: deletion has side effects. Please read the notes.
clean.allLow|All items are low risk: caches and temporary files only.
clean.tip|Every step is written to the log, which you can review on the Log page.

sel.none|Nothing selected
sel.some|{0} selected · {1}
btn.selectLow|Select low risk
btn.selectNone|Clear selection
btn.clean|Clean selected
btn.cleanN|Clean selected ({0})
btn.rescan|Rescan

search.ph|Search items

col.name|Item
col.cat|Category
col.size|Size
col.risk|Risk

empty.none|Nothing to clean
empty.filter|No matching items. Try another keyword or clear the filter.

det.title|Item details
det.impact|What happens
det.advice|Advice
det.path|Location
det.add|Add to cleanup
det.remove|Remove from cleanup
det.open|Open
det.nothing|No item selected
det.hint|Pick any item on the left to see what it deletes and what the consequences are.

stat.total|Cleanable
stat.low|Low risk
stat.mid|Medium risk
stat.high|High risk
stat.items|{0} items
stat.count|{0} items
risk.low|Low risk
risk.mid|Medium risk
risk.high|High risk

big.btn|Scan large files
big.scanning|Scanning…
big.idle|Not scanned yet. Click ""Scan large files"" to list the biggest files.
big.progress|Scanning… {0:N0} files checked, {1} found
big.done|Checked {0:N0} files, found {1} larger than {2} (display only, nothing deleted)
big.cancel|Scan cancelled
big.open|Reveal
big.colsize|Size
big.colpath|Path
big.th100|Larger than 100 MB
big.th200|Larger than 200 MB
big.th500|Larger than 500 MB
big.th1g|Larger than 1 GB

log.copy|Copy all
log.open|Open logs
log.clear|Clear view
log.copied|Log copied to clipboard

toast.cleanDone|Cleanup finished: {0} freed, {1} more free space
toast.pickNone|Nothing is selected yet. Tick the items you want to clean first.
toast.lang|Interface language changed

admin.chipYes|Admin
admin.chipNo|Limited
admin.yes|Running as administrator
admin.no|Standard user (some items need admin)

lastScan.none|Not scanned yet
lastScan.prefix|Last scan {0}

lang.label|Language

cat.temp|Temp
cat.dev|Dev
cat.app|Apps
cat.browser|Browser
cat.sys|System

step.temp-user|User temp files
step.temp-win|System temp files
step.pkg|Package manager caches
step.dev|Python / .NET / Java caches
step.crash|Crash dumps and reports
step.updaters|Leftover installers
step.chrome|Chrome cache
step.edge|Edge cache
step.gfx|Graphics and thumbnail caches
step.sys|Prefetch and font cache
step.recycle|Recycle Bin
step.hiber|Hibernation file
step.drivers|Old driver packages (slow)

item.temp-user.name|User temp files
item.temp-user.impact|Only temporary files are removed. Programs recreate them on the next run; no personal data is involved.
item.temp-user.advice|Safe to delete, tick it every time.

item.temp-win.name|System temp files
item.temp-win.impact|Windows temp folder. Windows recreates these files automatically.
item.temp-win.advice|Safe to delete.

item.npm.name|npm cache
item.npm.impact|Only package caches. Dependencies are re-downloaded next time, which is slower but does not break installed projects.
item.npm.advice|Safe to delete; keep it on a poor connection.

item.yarn.name|Yarn cache
item.yarn.impact|Dependency cache only, re-downloaded on the next install.
item.yarn.advice|Safe to delete.

item.pnpm.name|pnpm cache
item.pnpm.impact|Dependency cache only, re-downloaded on the next install.
item.pnpm.advice|Safe to delete.

item.pip.name|pip cache
item.pip.impact|Downloaded Python packages, fetched again on the next install.
item.pip.advice|Safe to delete.

item.nuget.name|NuGet package cache
item.nuget.impact|.NET package cache, restored again when building.
item.nuget.advice|Safe to delete; keep it for offline work.

item.gradle.name|Gradle cache
item.gradle.impact|Java build cache, downloaded again on the next build.
item.gradle.advice|Safe to delete; keep it for frequent builds.

item.npminstall.name|npm tarball cache
item.npminstall.impact|Archived packages downloaded by scaffolding tools, fetched again when needed.
item.npminstall.advice|Safe to delete.

item.crash.name|Crash dumps
item.crash.impact|Dumps created when programs crash. Only useful while diagnosing a crash.
item.crash.advice|Safe to delete unless you are debugging a crash right now.

item.updaters.name|Leftover installers
item.updaters.impact|Installers downloaded by applications and never needed again.
item.updaters.advice|Safe to delete.

item.thumb.name|Thumbnail and icon cache
item.thumb.impact|Rebuilt on demand by Explorer; the first open of a photo folder may be slightly slower.
item.thumb.advice|Safe to delete.

item.d3d.name|DirectX shader cache
item.d3d.impact|GPU shader cache, regenerated when games or graphics apps restart.
item.d3d.advice|Safe to delete; the first game launch may be slower.

item.prefetch.name|Prefetch data
item.prefetch.impact|Startup hints for frequently used programs. The first launch after deletion is slower, then it rebuilds itself.
item.prefetch.advice|Can be deleted, but the gain is usually small.

item.fontcache.name|Font cache
item.fontcache.impact|System font cache, rebuilt on demand. Some apps may be briefly slower to draw text.
item.fontcache.advice|Safe to delete.

item.chrome.name|Chrome cache
item.chrome.impact|Web cache only. Bookmarks, passwords and sign-in state are untouched; offline pages need a reload.
item.chrome.advice|Close Chrome completely first, otherwise locked files are skipped.

item.edge.name|Edge cache
item.edge.impact|Web cache only. Bookmarks, passwords and sign-in state are untouched; offline pages need a reload.
item.edge.advice|Close Edge completely first.

item.drivers.name|Old driver packages ({0} duplicates)
item.drivers.impact|Removes older versions of the same driver and keeps the newest one. This cannot be rolled back; drivers in use are refused by Windows.
item.drivers.advice|Clean when space is tight, then reboot once to confirm display and audio.

item.hiber.name|Hibernation file hiberfil.sys
item.hiber.impact|Disables Hibernate and Fast Startup, so booting takes a few seconds longer.
item.hiber.advice|Fine on desktops that never hibernate; reversible at any time.

item.recycle.name|Recycle Bin
item.recycle.impact|Files in the Recycle Bin are deleted permanently and cannot be recovered.
item.recycle.advice|Open the Recycle Bin first and make sure nothing there is still needed.

nav.home|Home
page.home.sub|Live CPU, memory, GPU and network status, refreshed every second
home.cpu|CPU Usage
home.mem|Memory Usage
home.gpu|GPU Usage
home.net|Latency
home.cpu.sub|{0} logical cores
home.mem.sub|Used {0} / {1} GB
home.gpu.sub|VRAM {0} / {1} GB
home.net.sub|{0} · {1}% loss
home.gpu.na|GPU counters unavailable
home.gpu.wait|Reading GPU…
home.net.na|Unreachable

info.os|Operating System
info.cpu|Processor
info.mem|Memory
info.gpu|Graphics
info.disk|Storage
info.net|Host & Network
info.k.name|Name
info.k.ver|Version
info.k.build|Build
info.k.arch|Arch
info.k.model|Model
info.k.cores|Cores
info.k.clock|Clock
info.k.board|Board
info.k.total|Total
info.k.used|Used
info.k.free|Free
info.k.vram|VRAM
info.k.driver|Driver
info.k.host|Host
info.k.ip|IP address
info.k.uptime|Uptime
info.v.arch64|64-bit
info.v.arch32|32-bit

nav.cache|Cache Cleanup
nav.start|Startup
nav.act|Activation
page.act.sub|Scan the machine, check licence status, then activate
page.start.sub|Manage startup items: tick to disable, restore, or add your own
page.cache.sub|Run the data-cleanup and lag-cleanup scripts; every output line is printed below in real time
cache.btn.data|Data Cleanup
cache.btn.lag|Lag Cleanup
cache.btn.ip|WinIP config
cache.btn.dns|DNS cache
cache.idle|Click a button above; output shows below
cache.running|Running: {0}
cache.done|Finished, exit code {0}
cache.doneShort|Done: {0} (exit code {1})
cache.failed|Failed to prepare script
cache.msg.data|Data cleanup has finished
cache.msg.lag|Lag cleanup has finished
");
            // Passes the whole table, and the Add method as a delegate, to LangData.LoadMore. Add
            // replaces a language's dictionary outright, so any Add call made there for zh-CN,
            // zh-TW or en-US would discard the base entries loaded above for that code. The
            // helpers that follow run afterwards and write key by key, so they add to or overwrite
            // whatever the tables hold at that point.
            LangData.LoadMore(data, Add);
            // AddCommon runs first among the layered helpers and creates a dictionary for any code
            // in order that has none yet. From here on every one of the ten codes has a table,
            // even if nothing else supplied one, and common.cancel and common.gotit are set in all
            // of them.
            AddCommon();
            // AddUpdate, AddDonate and AddDrive, like AddCommon, assign from row arrays instead of
            // going through the blob parser. Their values are stored exactly as written, so
            // embedded line breaks or bars stay part of the text.
            AddUpdate();
            AddDonate();
            AddDrive();
            // From AddSettings to the end of the list, every helper goes through MergeBlob, which
            // creates missing dictionaries and overwrites existing keys one at a time. Their order
            // only matters where two helpers set the same key in the same language.
            AddSettings();
            AddSplash();
            AddVersion();
            AddCard();
            AddMe();
            AddMember();
            AddTier();
            AddProfile();
            AddUpgrade();
            // AddAvatar runs after AddUpgrade, and both write me.avatar.pick, me.avatar.filter,
            // me.avatar.bad and me.avatar.saved for zh-CN. With this order the AddAvatar values
            // are the ones kept; for these four keys the two sets of text are identical.
            AddAvatar();
            AddLock();
            AddExit();
            // AddAuth comes last and writes only auth.* keys. auth.err.oldpass and auth.err.save
            // come from AddProfile instead, and the two key sets do not overlap, so the order
            // between these helpers does not change any text.
            AddAuth();
        }

        /// <summary>
        /// 磁盘占用行的词条。
        /// </summary>
        static void AddDrive()
        {
            // Each row is a language code, a key and the text. The {0} items are filled by F. Only
            // zh-CN, zh-TW and en-US are given, so for the other seven codes T returns the en-US
            // text, unless that language's table already holds these keys from LangData.LoadMore.
            string[,] rows = new string[,]
            {
                { "zh-CN", "drive.free",  "{0} 可用" },
                { "zh-CN", "drive.total", "总容量 {0}" },
                { "zh-CN", "drive.none",  "{0}: 不可用" },
                { "zh-TW", "drive.free",  "{0} 可用" },
                { "zh-TW", "drive.total", "總容量 {0}" },
                { "zh-TW", "drive.none",  "{0}: 不可用" },
                { "en-US", "drive.free",  "{0} free" },
                { "en-US", "drive.total", "Total {0}" },
                { "en-US", "drive.none",  "{0}: unavailable" },
            };
            // GetLength(0) is the number of rows in the two-dimensional array, nine here;
            // GetLength(1) would be the three columns. Each row looks up its language's
            // dictionary, or creates one with the same case-insensitive comparer, and then assigns
            // the text. A key already present is overwritten instead of raising the error that
            // Dictionary.Add would raise.
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                Dictionary<string, string> dict;
                if (!data.TryGetValue(rows[i, 0], out dict))
                {
                    dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    data[rows[i, 0]] = dict;
                }
                // Indexer assignment replaces silently. For the en-US row of drive.free the table
                // ends with '{0} free', and F("drive.free", "12.3 GB") turns that into '12.3 GB
                // free'.
                dict[rows[i, 1]] = rows[i, 2];
            }
        }

        /// <summary>
        /// Fourteen rows per language for the donate.* and contact.* dialog texts, 42 rows in all,
        /// again only for zh-CN, zh-TW and en-US. They are loaded with the same
        /// get-or-create-then-assign loop as AddDrive. Because the text is stored as written, a
        /// value here could contain a bar or a line break without being split.
        /// </summary>
        static void AddDonate()
        {
            string[,] rows = new string[,]
            {
                { "zh-CN", "donate.btn",       "赞助支持" },
                { "zh-CN", "donate.title",     "支持 SYLAREX" },
                { "zh-CN", "donate.sub",       "SYLAREX 一直免费、无广告、不收集任何数据。如果它帮你腾出了空间，可以请作者喝杯咖啡。" },
                { "zh-CN", "donate.alipay",    "支付宝" },
                { "zh-CN", "donate.weixin",    "微信" },
                { "zh-CN", "donate.scanHint",  "扫码即可，金额随意；点图片可放大，关闭本窗口不影响使用" },
                { "zh-CN", "donate.kofi",      "海外 · 用 Ko-fi" },
                { "zh-CN", "donate.kofiHint",  "中国大陆以外可用 Ko-fi 赞助：" },
                { "zh-CN", "donate.close",     "关闭" },
                { "zh-CN", "contact.btn",      "联系我们" },
                { "zh-CN", "contact.title",    "联系我们" },
                { "zh-CN", "contact.sub",      "扫码添加作者微信，问题反馈、功能建议都可以直接说。" },
                { "zh-CN", "contact.hint",     "点图片可放大，用微信「扫一扫」识别" },
                { "zh-CN", "contact.close",    "关闭" },
                { "zh-TW", "donate.btn",       "贊助支持" },
                { "zh-TW", "donate.title",     "支持 SYLAREX" },
                { "zh-TW", "donate.sub",       "SYLAREX 一直免費、無廣告、不收集任何資料。如果它幫你騰出了空間，可以請作者喝杯咖啡。" },
                { "zh-TW", "donate.alipay",    "支付寶" },
                { "zh-TW", "donate.weixin",    "微信" },
                { "zh-TW", "donate.scanHint",  "掃碼即可，金額隨意；點圖片可放大，關閉本視窗不影響使用" },
                { "zh-TW", "donate.kofi",      "海外 · 用 Ko-fi" },
                { "zh-TW", "donate.kofiHint",  "中國大陸以外可用 Ko-fi 贊助：" },
                { "zh-TW", "donate.close",     "關閉" },
                { "zh-TW", "contact.btn",      "聯絡我們" },
                { "zh-TW", "contact.title",    "聯絡我們" },
                { "zh-TW", "contact.sub",      "掃碼加入作者微信，問題回報、功能建議都可以直接說。" },
                { "zh-TW", "contact.hint",     "點圖片可放大，用微信「掃一掃」辨識" },
                { "zh-TW", "contact.close",    "關閉" },
                { "en-US", "donate.btn",       "Support" },
                { "en-US", "donate.title",     "Support SYLAREX" },
                { "en-US", "donate.sub",       "SYLAREX is free, ad-free and collects no data. If it freed up some space for you, you can buy the author a coffee." },
                { "en-US", "donate.alipay",    "Alipay" },
                { "en-US", "donate.weixin",    "WeChat" },
                { "en-US", "donate.scanHint",  "Scan to donate any amount; click an image to zoom" },
                { "en-US", "donate.kofi",      "Buy me a coffee" },
                { "en-US", "donate.kofiHint",  "Ko-fi opens in your browser:" },
                { "en-US", "donate.close",     "Close" },
                { "en-US", "contact.btn",      "Contact" },
                { "en-US", "contact.title",    "Contact us" },
                { "en-US", "contact.sub",      "Scan to add the author on WeChat for bug reports and feature requests." },
                { "en-US", "contact.hint",     "Click the image to zoom, then scan it in WeChat" },
                { "en-US", "contact.close",    "Close" },
            };
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                Dictionary<string, string> dict;
                if (!data.TryGetValue(rows[i, 0], out dict))
                {
                    dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    data[rows[i, 0]] = dict;
                }
                // Last write wins here as well: if one language listed the same key in two rows,
                // the later row's text would be the one kept.
                dict[rows[i, 1]] = rows[i, 2];
            }
        }

        /// <summary>
        /// Twenty update.* rows for each of the three languages. The notesSample values contain \n
        /// escapes, which become real line breaks inside a single value because these rows bypass
        /// the line-splitting parser. Passed through MergeBlob, the same text would be cut at each
        /// break, and the numbered lines after the first, having no bar, would be dropped.
        /// </summary>
        static void AddUpdate()
        {
            string[,] rows = new string[,]
            {
                { "zh-CN", "update.btn",          "v{0} · 检查更新" },
                { "zh-CN", "update.check",        "检查更新" },
                { "zh-CN", "update.notesSample",  "1. 新增应用内更新：左下角一键检查、下载、校验、替换\n2. 修复窄窗口下详情面板压住按钮的问题\n3. 新增 10 种界面语言" },
                { "zh-CN", "update.notConfigured","未配置更新地址（AppInfo.ManifestUrl），改了就能用" },
                { "zh-CN", "update.availableBtn", "更新到 v{0}" },
                { "zh-CN", "update.checking",     "正在检查更新…" },
                { "zh-CN", "update.uptodate",     "已是最新版本 {0}" },
                { "zh-CN", "update.failed",       "检查更新失败：{0}" },
                { "zh-CN", "update.banner",       "发现新版本 {0}，点左下角版本按钮查看" },
                { "zh-CN", "update.newTitle",     "发现新版本 v{0}" },
                { "zh-CN", "update.currentTo",    "当前版本 {0} → 最新版本 {1}" },
                { "zh-CN", "update.notes",        "更新内容" },
                { "zh-CN", "update.later",        "稍后" },
                { "zh-CN", "update.install",      "下载并安装" },
                { "zh-CN", "update.downloading0", "正在下载…" },
                { "zh-CN", "update.downloading",  "正在下载… {0}%（{1} / {2}）" },
                { "zh-CN", "update.verifying",    "正在校验文件…" },
                { "zh-CN", "update.installing",   "正在启动更新程序，SYLAREX 即将重启…" },
                { "zh-CN", "update.downloadFailed","下载失败：{0}" },
                { "zh-CN", "update.hashFailed",   "校验失败（{0}），文件可能不完整，请重试" },
                { "zh-TW", "update.btn",          "v{0} · 檢查更新" },
                { "zh-TW", "update.check",        "檢查更新" },
                { "zh-TW", "update.notesSample",  "1. 新增應用程式內更新\n2. 修正窄視窗下版面重疊\n3. 新增 10 種介面語言" },
                { "zh-TW", "update.notConfigured","尚未設定更新網址（AppInfo.ManifestUrl）" },
                { "zh-TW", "update.availableBtn", "更新至 v{0}" },
                { "zh-TW", "update.checking",     "正在檢查更新…" },
                { "zh-TW", "update.uptodate",     "已是最新版本 {0}" },
                { "zh-TW", "update.failed",       "檢查更新失敗：{0}" },
                { "zh-TW", "update.banner",       "發現新版本 {0}，點左下角版本按鈕查看" },
                { "zh-TW", "update.newTitle",     "發現新版本 v{0}" },
                { "zh-TW", "update.currentTo",    "目前版本 {0} → 最新版本 {1}" },
                { "zh-TW", "update.notes",        "更新內容" },
                { "zh-TW", "update.later",        "稍後" },
                { "zh-TW", "update.install",      "下載並安裝" },
                { "zh-TW", "update.downloading0", "正在下載…" },
                { "zh-TW", "update.downloading",  "正在下載… {0}%（{1} / {2}）" },
                { "zh-TW", "update.verifying",    "正在驗證檔案…" },
                { "zh-TW", "update.installing",   "正在啟動更新程式，SYLAREX 即將重新啟動…" },
                { "zh-TW", "update.downloadFailed","下載失敗：{0}" },
                { "zh-TW", "update.hashFailed",   "驗證失敗（{0}），檔案可能不完整，請重試" },
                { "en-US", "update.btn",          "v{0} · Check for updates" },
                { "en-US", "update.check",        "Check for updates" },
                { "en-US", "update.notesSample",  "1. In-app updates: check, download, verify and swap in one click\n2. Fixed detail panel overlapping buttons on short windows\n3. Added 10 interface languages" },
                { "en-US", "update.notConfigured","No update URL configured (AppInfo.ManifestUrl)" },
                { "en-US", "update.availableBtn", "Update to v{0}" },
                { "en-US", "update.checking",     "Checking for updates…" },
                { "en-US", "update.uptodate",     "You are on the latest version {0}" },
                { "en-US", "update.failed",       "Update check failed: {0}" },
                { "en-US", "update.banner",       "Version {0} is available — click the version button at the bottom left" },
                { "en-US", "update.newTitle",     "Version {0} available" },
                { "en-US", "update.currentTo",    "Current {0} → latest {1}" },
                { "en-US", "update.notes",        "What's new" },
                { "en-US", "update.later",        "Later" },
                { "en-US", "update.install",      "Download and install" },
                { "en-US", "update.downloading0", "Downloading…" },
                { "en-US", "update.downloading",  "Downloading… {0}% ({1} / {2})" },
                { "en-US", "update.verifying",    "Verifying file…" },
                { "en-US", "update.installing",   "Starting the updater, SYLAREX will restart…" },
                { "en-US", "update.downloadFailed","Download failed: {0}" },
                { "en-US", "update.hashFailed",   "Verification failed ({0}); the file may be incomplete, please retry" },
            };
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                Dictionary<string, string> dict;
                if (!data.TryGetValue(rows[i, 0], out dict))
                {
                    dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    data[rows[i, 0]] = dict;
                }
                // update.downloading has three placeholders, so F("update.downloading", 45, "9
                // MB", "20 MB") gives 'Downloading… 45% (9 MB / 20 MB)' in en-US. With fewer
                // arguments than placeholders, string.Format throws and F returns the unformatted
                // text.
                dict[rows[i, 1]] = rows[i, 2];
            }
        }

        /// <summary>
        /// 「取消」和「知道了」：各小窗口共享的词条。
        /// </summary>
        static void AddCommon()
        {
            // The columns differ from the other row tables: each row is the language code, then
            // the text for common.cancel, then the text for common.gotit, and the loop supplies
            // the key names. All ten codes of order appear, in the same order.
            string[,] rows = new string[,]
            {
                { "zh-CN", "取消", "知道了" },
                { "zh-TW", "取消", "知道了" },
                { "en-US", "Cancel",  "Got it" },
                { "ja-JP", "キャンセル", "了解" },
                { "ko-KR", "취소", "확인" },
                { "de-DE", "Abbrechen", "Verstanden" },
                { "fr-FR", "Annuler", "Compris" },
                { "es-ES", "Cancelar", "Entendido" },
                { "pt-BR", "Cancelar", "Entendi" },
                { "ru-RU", "Отмена", "Понятно" },
            };
            // Get-or-create again, so this is the point where a code that nothing else has loaded
            // still gets a dictionary. Both keys are assigned in every listed language,
            // overwriting anything LangData.LoadMore or the base blobs placed under common.cancel
            // or common.gotit.
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                Dictionary<string, string> dict;
                if (!data.TryGetValue(rows[i, 0], out dict))
                {
                    dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    data[rows[i, 0]] = dict;
                }
                dict["common.cancel"] = rows[i, 1];
                dict["common.gotit"] = rows[i, 2];
            }
        }

        /// <summary>
        /// Parses one blob into a fresh dictionary and stores it under the code, replacing any
        /// dictionary already there. That is why key-level merges for the same code must come after
        /// it. A line counts as an entry only if, after leading whitespace is removed, it is not
        /// empty, does not start with '#', and has a bar after at least one character.
        /// </summary>
        static void Add(string code, string blob)
        {
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Carriage returns are removed before splitting on line feeds. A blob typed with
            // Windows line endings therefore yields the same entries as one with bare line feeds,
            // and no value ends with a stray carriage return.
            foreach (var raw in blob.Replace("\r", "").Split('\n'))
            {
                string line = raw.TrimStart();
                // A '#' at the start marks a comment line. A key that itself begins with '#'
                // therefore cannot be written in this format.
                if (line.Length == 0 || line[0] == '#') continue;
                int bar = line.IndexOf('|');
                // IndexOf returns -1 when there is no bar and 0 when the line begins with one;
                // both cases are skipped, so every entry has a non-empty key. '|orphan' and 'just
                // text' are dropped, while 'a.b|x|y' gives key 'a.b' and value 'x|y', because only
                // the first bar splits the line.
                if (bar <= 0) continue;
                // Only the key is trimmed, and the value is taken as is, so a trailing space after
                // a colon survives. 'key|' stores an empty string, which T returns as a found
                // value without falling back. If one blob repeats a key, the last value is kept.
                dict[line.Substring(0, bar).Trim()] = line.Substring(bar + 1);
            }
            data[code] = dict;
        }

        /// <summary>
        /// Returns null both when the language has no dictionary and when the key is absent from
        /// it. The loaders only ever store literals or Substring results, so null never appears as
        /// a stored value, and T can read null as missing.
        /// </summary>
        static string Lookup(string code, string key)
        {
            Dictionary<string, string> dict;
            if (!data.TryGetValue(code, out dict)) return null;
            string v;
            return dict.TryGetValue(key, out v) ? v : null;
        }

        /// <summary>取词条。缺 → 英文 → 简体中文 → 返回 fallback 或键名本身。</summary>
        public static string T(string key)
        {
            // Same as T(key, null): when no table has the key, the key itself is returned, so a
            // missing entry appears on screen as its dotted key name, for example 'drive.free'.
            return T(key, null);
        }

        /// <summary>
        /// Ensure runs on every call, which makes T the entry point that brings the table into
        /// existence; after the first call this costs one null check. With Lang 'de-DE' and
        /// drive.free absent from the de-DE table, the en-US text '{0} free' is returned. With Lang
        /// 'en-US' and a key present only in zh-CN, the Chinese text comes back.
        /// </summary>
        public static string T(string key, string fallback)
        {
            Ensure();
            // Lang is used as given. A code with no dictionary simply misses, and the fallbacks
            // apply. A null Lang throws here, because Dictionary.TryGetValue rejects a null key.
            var v = Lookup(Lang, key);
            if (v != null) return v;
            // Skips a second en-US lookup when Lang is already English. The comparison ignores
            // case, to match how the table itself treats codes.
            if (!Lang.Equals("en-US", StringComparison.OrdinalIgnoreCase))
            {
                v = Lookup("en-US", key);
                if (v != null) return v;
            }
            v = Lookup("zh-CN", key);
            if (v != null) return v;
            // A non-null fallback from the caller is returned as given; only when it is null does
            // the key itself come back.
            return fallback ?? key;
        }

        /// <summary>带 {0} 的词条。</summary>
        public static string F(string key, params object[] args)
        {
            // Gets the text through T, so the same fallbacks apply. It then fills placeholders
            // with string.Format under the thread's current culture, not Lang, so '{0:N0}' in
            // big.progress renders 12345 as '12,345' under an English culture and may use another
            // separator under a different one. With en-US text, F("scan.done", 12, "3.4 GB") gives
            // 'Scan complete: 12 items, 3.4 GB in total'.
            var fmt = T(key);
            // Any exception from formatting returns the raw text with its braces, so a bad
            // translation does not break the caller. That covers an unbalanced brace or fewer
            // arguments than placeholders. A missing key comes back as the key, which has no
            // braces and formats to itself.
            try { return string.Format(fmt, args); } catch { return fmt; }
        }

        /// <summary>切换并持久化，发 Changed。</summary>
        public static void Set(string code)
        {
            // Builds the table here if no lookup has done so yet, so that work is finished before
            // Changed fires rather than inside the first handler's call to T. It plays no part in
            // checking the code.
            Ensure();
            // Codes outside order, including differently cased ones such as 'en-us' and a null
            // code, are replaced by zh-CN rather than rejected. Set("it-IT") therefore switches to
            // Simplified Chinese, saves lang=zh-CN and still raises Changed.
            if (Array.IndexOf(order, code) < 0) code = "zh-CN";
            Lang = code;
            // Save runs before the event, so when handlers run, the new code is already in Lang
            // and has been passed on to AppSettings.TrySaveRaw. An exception escaping that call
            // would stop Changed from being raised.
            Save(code);
            // The null check lets Set run when nothing has subscribed. Each subscriber is then
            // called in turn with a null sender.
            if (Changed != null) Changed(null, EventArgs.Empty);
        }

        /// <summary>启动时读取已保存的语言，不发 Changed。</summary>
        public static void LoadSaved()
        {
            // Reads the settings text as UTF-8, one line at a time, and takes the trimmed value
            // after the first '=' on lines whose trimmed key is exactly 'lang'. The loop does not
            // stop at the first match, so with two lang lines the last one wins. A missing file
            // leaves Lang untouched, and any exception is swallowed, leaving Lang at whatever it
            // held at that moment.
            try
            {
                string path = AppSettings.ActivePath;
                if (!File.Exists(path)) return;
                foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    // eq <= 0 skips lines with no '=' and lines that start with one. The key test
                    // is case-sensitive after trimming, so ' lang = ja-JP ' matches and yields
                    // 'ja-JP', while 'Lang=ja-JP' is ignored.
                    if (eq <= 0 || line.Substring(0, eq).Trim() != "lang") continue;
                    string v = line.Substring(eq + 1).Trim();
                    // An unknown saved value becomes zh-CN, the same rule Set uses. No call to
                    // Ensure is made here, so restoring the language does not build the string
                    // table.
                    if (Array.IndexOf(order, v) < 0) v = "zh-CN";
                    Lang = v;
                }
            }
            catch { }
        }

        /// <summary>
        /// Rewrites the settings text with the lang line updated and every other non-blank line
        /// kept in its original order. Example: the lines 'theme=dark', '' and 'lang=en-US' with
        /// code ja-JP become 'theme=dark' and 'lang=ja-JP', joined with Environment.NewLine and
        /// ending with one more.
        /// </summary>
        static void Save(string code)
        {
            List<string> lines = new List<string>();
            bool replaced = false;
            try
            {
                string path = AppSettings.ActivePath;
                // A missing file is not treated as an error: lines stays empty, and the result is
                // just the single lang line.
                if (File.Exists(path))
                {
                    foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        int eq = line.IndexOf('=');
                        // Every matching line is replaced, so duplicate lang lines all carry the
                        // new code. Lines such as '=x' or 'language=x' fail the test and are
                        // copied unchanged, and blank or whitespace-only lines are dropped by the
                        // else branch.
                        if (eq > 0 && line.Substring(0, eq).Trim() == "lang")
                        {
                            lines.Add("lang=" + code);
                            replaced = true;
                        }
                        else if (line.Trim().Length > 0)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            catch { }
            // Read errors are swallowed above, so this step still runs. When no lang line was
            // seen, the new one goes first, ahead of all kept lines.
            if (!replaced) lines.Insert(0, "lang=" + code);
            // The whole file content is built as one string and handed to AppSettings.TrySaveRaw.
            // Save makes no use of any result from that call.
            AppSettings.TrySaveRaw(string.Join(Environment.NewLine, lines.ToArray()) + Environment.NewLine);
        }

        /// <summary>把一段词条文本并入语言表，同名条目会被覆盖。</summary>
        static void MergeBlob(string code, string blob)
        {
            // Unlike Add, writes key by key into the existing dictionary and creates one only when
            // the code has none, so several helpers can contribute to the same language without
            // erasing each other. It parses like Add, with one extra rule: lines beginning with
            // '//' are skipped as well.
            Dictionary<string, string> dict;
            if (!data.TryGetValue(code, out dict))
            {
                dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                data[code] = dict;
            }
            // The helpers below pass ordinary strings with \n escapes, which split into entries
            // here just as real line breaks in the verbatim blobs do.
            // 'tier.normal|Standard\ntier.vip|VIP' becomes two entries.
            foreach (var raw in blob.Replace("\r", "").Split('\n'))
            {
                string line = raw.TrimStart();
                if (line.Length == 0 || line[0] == '#') continue;
                // The check runs after TrimStart, so an indented '// note' line is skipped too. A
                // value containing '//' later in the line is unaffected, because only the start of
                // the line is tested.
                if (line.StartsWith("//")) continue;
                int bar = line.IndexOf('|');
                if (bar <= 0) continue;
                // Same split as Add: the key is trimmed and the value after the first bar is kept
                // as is, replacing any earlier text for that key in the language.
                dict[line.Substring(0, bar).Trim()] = line.Substring(bar + 1);
            }
        }

        // 启动 / 版本 / 账号卡 / 个人中心 / 会员解锁 / 退出告示 / 账号登录等文案。

        static void AddSplash()
        {
            // One splash.start entry for each of the ten codes in order. Each call is a one-entry
            // blob, so it adds or replaces a single key in that language's dictionary.
            MergeBlob("zh-CN", "splash.start|正在启动");
            MergeBlob("zh-TW", "splash.start|正在啟動");
            MergeBlob("en-US", "splash.start|Starting");
            MergeBlob("ja-JP", "splash.start|起動しています");
            MergeBlob("ko-KR", "splash.start|시작하는 중");
            MergeBlob("de-DE", "splash.start|Wird gestartet");
            MergeBlob("fr-FR", "splash.start|Démarrage");
            MergeBlob("es-ES", "splash.start|Iniciando");
            MergeBlob("pt-BR", "splash.start|Iniciando");
            MergeBlob("ru-RU", "splash.start|Запуск");
        }

        /// <summary>
        /// Five ver.* keys for each of the ten codes. ver.latest.prefix keeps its trailing space in
        /// the Latin, Cyrillic and Korean texts, for example 'New version: ', because values are
        /// not trimmed; the Chinese and Japanese texts end in a full-width colon with no space.
        /// </summary>
        static void AddVersion()
        {
            MergeBlob("zh-CN", "ver.title|版本更新\nver.new|新版本\nver.latest.prefix|最新版本：\nver.checking|正在检查…\nver.tip|点击查看更新说明");
            MergeBlob("zh-TW", "ver.title|版本更新\nver.new|新版本\nver.latest.prefix|最新版本：\nver.checking|正在檢查…\nver.tip|點擊查看更新說明");
            MergeBlob("en-US", "ver.title|Update\nver.new|NEW\nver.latest.prefix|New version: \nver.checking|Checking…\nver.tip|Click for release notes");
            MergeBlob("ja-JP", "ver.title|更新情報\nver.new|新版\nver.latest.prefix|最新版：\nver.checking|確認中…\nver.tip|クリックで更新内容を表示");
            MergeBlob("ko-KR", "ver.title|버전 업데이트\nver.new|신규\nver.latest.prefix|최신 버전: \nver.checking|확인 중…\nver.tip|클릭하여 업데이트 내용 보기");
            MergeBlob("de-DE", "ver.title|Update\nver.new|NEU\nver.latest.prefix|Neue Version: \nver.checking|Prüfe…\nver.tip|Klicken für Änderungen");
            MergeBlob("fr-FR", "ver.title|Mise à jour\nver.new|NOUVEAU\nver.latest.prefix|Nouvelle version : \nver.checking|Vérification…\nver.tip|Cliquez pour les notes");
            MergeBlob("es-ES", "ver.title|Actualización\nver.new|NUEVO\nver.latest.prefix|Nueva versión: \nver.checking|Comprobando…\nver.tip|Clic para ver notas");
            MergeBlob("pt-BR", "ver.title|Atualização\nver.new|NOVO\nver.latest.prefix|Nova versão: \nver.checking|Verificando…\nver.tip|Clique para ver as notas");
            MergeBlob("ru-RU", "ver.title|Обновление\nver.new|НОВОЕ\nver.latest.prefix|Новая версия: \nver.checking|Проверка…\nver.tip|Нажмите, чтобы увидеть описание");
        }

        /// <summary>
        /// account.guest.title, account.guest.sub and account.guest.btn for each of the ten codes.
        /// Every blob holds three entries separated by \n escapes, and none of the texts uses a
        /// placeholder.
        /// </summary>
        static void AddCard()
        {
            MergeBlob("zh-CN", "account.guest.title|未登录\naccount.guest.sub|登录 / 注册后同步许可证\naccount.guest.btn|登录");
            MergeBlob("zh-TW", "account.guest.title|未登入\naccount.guest.sub|登入 / 註冊後同步授權\naccount.guest.btn|登入");
            MergeBlob("en-US", "account.guest.title|Not signed in\naccount.guest.sub|Sign in to sync license\naccount.guest.btn|Sign in");
            MergeBlob("ja-JP", "account.guest.title|未ログイン\naccount.guest.sub|ログインでライセンス同期\naccount.guest.btn|ログイン");
            MergeBlob("ko-KR", "account.guest.title|로그인 안 됨\naccount.guest.sub|로그인하면 라이선스 동기화\naccount.guest.btn|로그인");
            MergeBlob("de-DE", "account.guest.title|Nicht angemeldet\naccount.guest.sub|Anmelden für Lizenz-Sync\naccount.guest.btn|Anmelden");
            MergeBlob("fr-FR", "account.guest.title|Non connecté\naccount.guest.sub|Connexion pour la licence\naccount.guest.btn|Connexion");
            MergeBlob("es-ES", "account.guest.title|Sin sesión\naccount.guest.sub|Entra para sincronizar\naccount.guest.btn|Entrar");
            MergeBlob("pt-BR", "account.guest.title|Sem sessão\naccount.guest.sub|Entre para sincronizar\naccount.guest.btn|Entrar");
            MergeBlob("ru-RU", "account.guest.title|Вход не выполнен\naccount.guest.sub|Войдите для синхронизации\naccount.guest.btn|Войти");
        }
        /// <summary>
        /// Seven me.vip.* keys for each of the ten codes, all plain text with no {0} items. T is
        /// enough to read them, and passing one through F would return the same text, because text
        /// without braces formats to itself.
        /// </summary>
        static void AddMember()
        {
            MergeBlob("zh-CN", "me.vip.title|会员开通\nme.vip.sub|输入许可证密钥，绑定后自动升级为 VIP 或 PRO\nme.vip.bind|绑定许可证\nme.vip.ok|许可证已绑定\nme.vip.same|该许可证已在当前账号生效\nme.vip.cur|当前等级\nme.vip.ph|粘贴许可证密钥，如 TZ-VIP-2026-8888");
            MergeBlob("zh-TW", "me.vip.title|會員開通\nme.vip.sub|輸入授權碼，綁定後自動升級為 VIP 或 PRO\nme.vip.bind|綁定授權碼\nme.vip.ok|授權碼已綁定\nme.vip.same|此授權碼已在目前帳號生效\nme.vip.cur|目前等級\nme.vip.ph|貼上授權碼，如 TZ-VIP-2026-8888");
            MergeBlob("en-US", "me.vip.title|Membership\nme.vip.sub|Enter a license key to unlock VIP or PRO\nme.vip.bind|Bind license\nme.vip.ok|License bound\nme.vip.same|This license is already active\nme.vip.cur|Current tier\nme.vip.ph|Paste a license key, e.g. TZ-VIP-2026-8888");
            MergeBlob("ja-JP", "me.vip.title|メンバーシップ\nme.vip.sub|ライセンスキーを入力すると VIP / PRO にアップグレード\nme.vip.bind|ライセンスを登録\nme.vip.ok|ライセンスを登録しました\nme.vip.same|このライセンスは既に有効です\nme.vip.cur|現在のランク\nme.vip.ph|ライセンスキーを貼り付け（例 TZ-VIP-2026-8888）");
            MergeBlob("ko-KR", "me.vip.title|멤버십\nme.vip.sub|라이선스 키를 입력하면 VIP 또는 PRO 로 업그레이드됩니다\nme.vip.bind|라이선스 등록\nme.vip.ok|라이선스가 등록되었습니다\nme.vip.same|이미 적용된 라이선스입니다\nme.vip.cur|현재 등급\nme.vip.ph|라이선스 키 붙여넣기, 예: TZ-VIP-2026-8888");
            MergeBlob("de-DE", "me.vip.title|Mitgliedschaft\nme.vip.sub|Lizenzschlüssel eingeben und VIP oder PRO freischalten\nme.vip.bind|Lizenz binden\nme.vip.ok|Lizenz gebunden\nme.vip.same|Diese Lizenz ist bereits aktiv\nme.vip.cur|Aktuelle Stufe\nme.vip.ph|Lizenzschlüssel einfügen, z. B. TZ-VIP-2026-8888");
            MergeBlob("fr-FR", "me.vip.title|Abonnement\nme.vip.sub|Saisissez une clé de licence pour débloquer VIP ou PRO\nme.vip.bind|Lier la licence\nme.vip.ok|Licence liée\nme.vip.same|Cette licence est déjà active\nme.vip.cur|Niveau actuel\nme.vip.ph|Collez une clé, ex. TZ-VIP-2026-8888");
            MergeBlob("es-ES", "me.vip.title|Membresía\nme.vip.sub|Introduce una clave de licencia para activar VIP o PRO\nme.vip.bind|Vincular licencia\nme.vip.ok|Licencia vinculada\nme.vip.same|Esta licencia ya está activa\nme.vip.cur|Nivel actual\nme.vip.ph|Pega una clave, ej. TZ-VIP-2026-8888");
            MergeBlob("pt-BR", "me.vip.title|Assinatura\nme.vip.sub|Informe uma chave de licença para liberar VIP ou PRO\nme.vip.bind|Vincular licença\nme.vip.ok|Licença vinculada\nme.vip.same|Esta licença já está ativa\nme.vip.cur|Nível atual\nme.vip.ph|Cole uma chave, ex. TZ-VIP-2026-8888");
            MergeBlob("ru-RU", "me.vip.title|Подписка\nme.vip.sub|Введите лицензионный ключ, чтобы получить VIP или PRO\nme.vip.bind|Привязать лицензию\nme.vip.ok|Лицензия привязана\nme.vip.same|Эта лицензия уже активна\nme.vip.cur|Текущий уровень\nme.vip.ph|Вставьте ключ, например TZ-VIP-2026-8888");
        }

        /// <summary>
        /// tier.normal is translated per language, while tier.vip and tier.pro hold the same Latin
        /// labels in all ten. Running these calls again would only rewrite the same three keys.
        /// </summary>
        static void AddTier()
        {
            MergeBlob("zh-CN", "tier.normal|普通用户\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("zh-TW", "tier.normal|一般使用者\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("en-US", "tier.normal|Standard\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("ja-JP", "tier.normal|一般ユーザー\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("ko-KR", "tier.normal|일반 사용자\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("de-DE", "tier.normal|Standard\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("fr-FR", "tier.normal|Standard\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("es-ES", "tier.normal|Estándar\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("pt-BR", "tier.normal|Padrão\ntier.vip|VIP\ntier.pro|PRO");
            MergeBlob("ru-RU", "tier.normal|Обычный\ntier.vip|VIP\ntier.pro|PRO");
        }

        /// <summary>
        /// Fourteen keys per language: twelve me.edit.* texts plus auth.err.oldpass and
        /// auth.err.save, which are set here and not in AddAuth. me.edit.cancel is a separate key
        /// from common.cancel, so the two can carry different text in the same language.
        /// </summary>
        static void AddProfile()
        {
            MergeBlob("zh-CN", "me.edit.nick|修改昵称\nme.edit.pass|修改密码\nme.edit.nickSub|昵称会显示在账号卡与个人中心\nme.edit.passSub|需要验证当前密码，新密码至少 6 位\nme.edit.nickPh|输入新的昵称\nme.edit.oldPassPh|请输入当前密码\nme.edit.newPassPh|至少 6 位\nme.edit.newPass2Ph|再次输入新密码\nme.edit.save|保存\nme.edit.cancel|取消\nme.edit.okNick|昵称已更新\nme.edit.okPass|密码已更新\nauth.err.oldpass|当前密码不正确\nauth.err.save|保存失败，请检查文件权限");
            MergeBlob("zh-TW", "me.edit.nick|修改暱稱\nme.edit.pass|修改密碼\nme.edit.nickSub|暱稱會顯示在帳號卡與個人中心\nme.edit.passSub|需要驗證目前密碼，新密碼至少 6 位\nme.edit.nickPh|輸入新的暱稱\nme.edit.oldPassPh|請輸入目前密碼\nme.edit.newPassPh|至少 6 位\nme.edit.newPass2Ph|再次輸入新密碼\nme.edit.save|儲存\nme.edit.cancel|取消\nme.edit.okNick|暱稱已更新\nme.edit.okPass|密碼已更新\nauth.err.oldpass|目前密碼不正確\nauth.err.save|儲存失敗，請檢查檔案權限");
            MergeBlob("en-US", "me.edit.nick|Change nickname\nme.edit.pass|Change password\nme.edit.nickSub|Shown on the account card and My center\nme.edit.passSub|Verify the current password; new one needs 6+ characters\nme.edit.nickPh|Enter a new nickname\nme.edit.oldPassPh|Enter current password\nme.edit.newPassPh|At least 6 characters\nme.edit.newPass2Ph|Repeat the new password\nme.edit.save|Save\nme.edit.cancel|Cancel\nme.edit.okNick|Nickname updated\nme.edit.okPass|Password updated\nauth.err.oldpass|Current password is incorrect\nauth.err.save|Save failed, check file permissions");
            MergeBlob("ja-JP", "me.edit.nick|ニックネーム変更\nme.edit.pass|パスワード変更\nme.edit.nickSub|アカウントカードとマイページに表示されます\nme.edit.passSub|現在のパスワードを確認します。新規は 6 文字以上\nme.edit.nickPh|新しいニックネーム\nme.edit.oldPassPh|現在のパスワード\nme.edit.newPassPh|6 文字以上\nme.edit.newPass2Ph|もう一度入力\nme.edit.save|保存\nme.edit.cancel|キャンセル\nme.edit.okNick|ニックネームを更新しました\nme.edit.okPass|パスワードを更新しました\nauth.err.oldpass|現在のパスワードが違います\nauth.err.save|保存に失敗しました。権限を確認してください");
            MergeBlob("ko-KR", "me.edit.nick|닉네임 변경\nme.edit.pass|비밀번호 변경\nme.edit.nickSub|계정 카드와 내 정보에 표시됩니다\nme.edit.passSub|현재 비밀번호 확인이 필요하며 새 비밀번호는 6자 이상\nme.edit.nickPh|새 닉네임 입력\nme.edit.oldPassPh|현재 비밀번호 입력\nme.edit.newPassPh|6자 이상\nme.edit.newPass2Ph|새 비밀번호 다시 입력\nme.edit.save|저장\nme.edit.cancel|취소\nme.edit.okNick|닉네임이 변경되었습니다\nme.edit.okPass|비밀번호가 변경되었습니다\nauth.err.oldpass|현재 비밀번호가 올바르지 않습니다\nauth.err.save|저장 실패, 파일 권한을 확인하세요");
            MergeBlob("de-DE", "me.edit.nick|Anzeigename ändern\nme.edit.pass|Passwort ändern\nme.edit.nickSub|Erscheint auf der Kontokarte und im Profil\nme.edit.passSub|Aktuelles Passwort prüfen, neues mit mindestens 6 Zeichen\nme.edit.nickPh|Neuer Anzeigename\nme.edit.oldPassPh|Aktuelles Passwort\nme.edit.newPassPh|Mindestens 6 Zeichen\nme.edit.newPass2Ph|Passwort wiederholen\nme.edit.save|Speichern\nme.edit.cancel|Abbrechen\nme.edit.okNick|Anzeigename aktualisiert\nme.edit.okPass|Passwort aktualisiert\nauth.err.oldpass|Aktuelles Passwort ist falsch\nauth.err.save|Speichern fehlgeschlagen, Dateirechte prüfen");
            MergeBlob("fr-FR", "me.edit.nick|Changer le pseudo\nme.edit.pass|Changer le mot de passe\nme.edit.nickSub|Visible sur la carte du compte et Mon espace\nme.edit.passSub|Vérifiez le mot de passe actuel, le nouveau doit faire 6 caractères\nme.edit.nickPh|Nouveau pseudo\nme.edit.oldPassPh|Mot de passe actuel\nme.edit.newPassPh|Au moins 6 caractères\nme.edit.newPass2Ph|Répéter le mot de passe\nme.edit.save|Enregistrer\nme.edit.cancel|Annuler\nme.edit.okNick|Pseudo mis à jour\nme.edit.okPass|Mot de passe mis à jour\nauth.err.oldpass|Le mot de passe actuel est incorrect\nauth.err.save|Échec de l enregistrement, vérifiez les droits");
            MergeBlob("es-ES", "me.edit.nick|Cambiar apodo\nme.edit.pass|Cambiar contraseña\nme.edit.nickSub|Se muestra en la tarjeta y en Mi centro\nme.edit.passSub|Verifica la contraseña actual; la nueva necesita 6 caracteres\nme.edit.nickPh|Nuevo apodo\nme.edit.oldPassPh|Contraseña actual\nme.edit.newPassPh|Mínimo 6 caracteres\nme.edit.newPass2Ph|Repite la nueva contraseña\nme.edit.save|Guardar\nme.edit.cancel|Cancelar\nme.edit.okNick|Apodo actualizado\nme.edit.okPass|Contraseña actualizada\nauth.err.oldpass|La contraseña actual no es correcta\nauth.err.save|No se pudo guardar, revisa los permisos");
            MergeBlob("pt-BR", "me.edit.nick|Alterar apelido\nme.edit.pass|Alterar senha\nme.edit.nickSub|Aparece no cartão da conta e na Minha central\nme.edit.passSub|Confirme a senha atual; a nova precisa de 6 caracteres\nme.edit.nickPh|Novo apelido\nme.edit.oldPassPh|Senha atual\nme.edit.newPassPh|Mínimo 6 caracteres\nme.edit.newPass2Ph|Repita a nova senha\nme.edit.save|Salvar\nme.edit.cancel|Cancelar\nme.edit.okNick|Apelido atualizado\nme.edit.okPass|Senha atualizada\nauth.err.oldpass|A senha atual está incorreta\nauth.err.save|Falha ao salvar, verifique as permissões");
            MergeBlob("ru-RU", "me.edit.nick|Изменить никнейм\nme.edit.pass|Изменить пароль\nme.edit.nickSub|Показывается на карточке и в профиле\nme.edit.passSub|Нужен текущий пароль, новый — не короче 6 символов\nme.edit.nickPh|Новый никнейм\nme.edit.oldPassPh|Текущий пароль\nme.edit.newPassPh|Не меньше 6 символов\nme.edit.newPass2Ph|Повторите пароль\nme.edit.save|Сохранить\nme.edit.cancel|Отмена\nme.edit.okNick|Никнейм обновлён\nme.edit.okPass|Пароль обновлён\nauth.err.oldpass|Текущий пароль неверен\nauth.err.save|Не удалось сохранить, проверьте права");
        }

        /// <summary>
        /// Fourteen me.* keys for each of the ten codes. Dots inside names such as me.sec.pass are
        /// only part of the key string; the parser looks at the bar alone, and the lookup treats
        /// 'me.sec' and 'me.sec.pass' as unrelated keys.
        /// </summary>
        static void AddMe()
        {
            MergeBlob("zh-CN", "me.title|个人中心\nme.sub|账号、许可证与设备信息\nme.license|许可证\nme.expire|到期时间\nme.device|绑定设备\nme.security|账号安全\nme.licenseCard|许可证与设备\nme.sec.pass|密码以 SHA-256 摘要保存，不存明文\nme.sec.session|登录状态仅保存在本机\nme.sec.mail|注册邮箱\nme.version|软件版本\nme.logout|退出登录\nme.home|返回首页\nme.note|退出后账号仍保留在本机，可随时重新登录");
            MergeBlob("zh-TW", "me.title|個人中心\nme.sub|帳號、授權與裝置資訊\nme.license|授權碼\nme.expire|到期時間\nme.device|綁定裝置\nme.security|帳號安全\nme.licenseCard|授權與裝置\nme.sec.pass|密碼以 SHA-256 摘要保存，不存明文\nme.sec.session|登入狀態僅保存在本機\nme.sec.mail|註冊信箱\nme.version|軟體版本\nme.logout|登出\nme.home|返回首頁\nme.note|登出後帳號仍保留在本機，可隨時重新登入");
            MergeBlob("en-US", "me.title|My center\nme.sub|Account, license and device\nme.license|License\nme.expire|Expires\nme.device|Bound device\nme.security|Account security\nme.licenseCard|License & device\nme.sec.pass|Password kept as a SHA-256 digest, never plain text\nme.sec.session|Sign-in state stays on this PC\nme.sec.mail|Registered mail\nme.version|Version\nme.logout|Sign out\nme.home|Back home\nme.note|The account stays on this PC after signing out");
            MergeBlob("ja-JP", "me.title|マイページ\nme.sub|アカウント・ライセンス・デバイス\nme.license|ライセンス\nme.expire|有効期限\nme.device|紐付けデバイス\nme.security|アカウント保護\nme.licenseCard|ライセンスとデバイス\nme.sec.pass|パスワードは SHA-256 ダイジェストで保存、平文は保持しません\nme.sec.session|ログイン状態はこの PC にのみ保存\nme.sec.mail|登録メール\nme.version|バージョン\nme.logout|ログアウト\nme.home|ホームへ戻る\nme.note|ログアウト後もアカウントはこの PC に残ります");
            MergeBlob("ko-KR", "me.title|내 정보\nme.sub|계정, 라이선스, 장치 정보\nme.license|라이선스\nme.expire|만료일\nme.device|연결된 장치\nme.security|계정 보안\nme.licenseCard|라이선스와 장치\nme.sec.pass|비밀번호는 SHA-256 다이제스트로 저장되며 평문은 보관하지 않습니다\nme.sec.session|로그인 상태는 이 PC에만 저장됩니다\nme.sec.mail|등록 메일\nme.version|버전\nme.logout|로그아웃\nme.home|홈으로\nme.note|로그아웃해도 계정은 이 PC에 남습니다");
            MergeBlob("de-DE", "me.title|Mein Bereich\nme.sub|Konto, Lizenz und Gerät\nme.license|Lizenz\nme.expire|Gültig bis\nme.device|Gebundenes Gerät\nme.security|Kontosicherheit\nme.licenseCard|Lizenz und Gerät\nme.sec.pass|Passwort als SHA-256-Digest gespeichert, nie im Klartext\nme.sec.session|Anmeldung bleibt auf diesem PC\nme.sec.mail|Registrierte Mail\nme.version|Version\nme.logout|Abmelden\nme.home|Zur Startseite\nme.note|Das Konto bleibt nach dem Abmelden auf diesem PC");
            MergeBlob("fr-FR", "me.title|Mon espace\nme.sub|Compte, licence et appareil\nme.license|Licence\nme.expire|Expire le\nme.device|Appareil lié\nme.security|Sécurité du compte\nme.licenseCard|Licence et appareil\nme.sec.pass|Mot de passe stocké en empreinte SHA-256, jamais en clair\nme.sec.session|La session reste sur ce PC\nme.sec.mail|Mail enregistré\nme.version|Version\nme.logout|Se déconnecter\nme.home|Retour à l accueil\nme.note|Le compte reste sur ce PC après déconnexion");
            MergeBlob("es-ES", "me.title|Mi centro\nme.sub|Cuenta, licencia y dispositivo\nme.license|Licencia\nme.expire|Caduca\nme.device|Dispositivo vinculado\nme.security|Seguridad de la cuenta\nme.licenseCard|Licencia y dispositivo\nme.sec.pass|Contraseña guardada como hash SHA-256, nunca en claro\nme.sec.session|La sesión permanece en este PC\nme.sec.mail|Mail registrado\nme.version|Versión\nme.logout|Salir\nme.home|Volver al inicio\nme.note|La cuenta permanece en este PC tras salir");
            MergeBlob("pt-BR", "me.title|Minha central\nme.sub|Conta, licença e dispositivo\nme.license|Licença\nme.expire|Expira em\nme.device|Dispositivo vinculado\nme.security|Segurança da conta\nme.licenseCard|Licença e dispositivo\nme.sec.pass|Senha guardada como hash SHA-256, nunca em texto puro\nme.sec.session|A sessão fica apenas neste PC\nme.sec.mail|Mail cadastrado\nme.version|Versão\nme.logout|Sair\nme.home|Voltar ao início\nme.note|A conta permanece neste PC após sair");
            MergeBlob("ru-RU", "me.title|Мой профиль\nme.sub|Аккаунт, лицензия и устройство\nme.license|Лицензия\nme.expire|Действует до\nme.device|Привязанное устройство\nme.security|Безопасность аккаунта\nme.licenseCard|Лицензия и устройство\nme.sec.pass|Пароль хранится как дайджест SHA-256, без открытого текста\nme.sec.session|Сессия хранится только на этом ПК\nme.sec.mail|Почта регистрации\nme.version|Версия\nme.logout|Выйти\nme.home|На главную\nme.note|Аккаунт остаётся на этом ПК после выхода");
        }

        /// <summary>
        /// The zh-CN call carries nine entries, including four me.avatar.* keys, while the other
        /// nine languages get five. me.vip.boundPre ends by opening a bracket and me.vip.boundSuf
        /// begins by closing it; in en-US they read 'Current tier [' and '] is bound to this
        /// account'.
        /// </summary>
        static void AddUpgrade()
        {
            MergeBlob("zh-CN", "me.levelLine|账号等级：\nme.vip.boundPre|当前【\nme.vip.boundSuf|】已绑定此账号\nme.vip.synced|等级已同步到账号卡与个人中心\nme.vip.okBtn|好\nme.avatar.pick|选择头像图片\nme.avatar.filter|图片文件\nme.avatar.bad|头像读取失败，请换一张图片\nme.avatar.saved|头像已更新，保存在文档目录");
            // zh-TW gets no me.avatar.* keys from this call; AddAvatar supplies them later in
            // Ensure.
            MergeBlob("zh-TW", "me.levelLine|帳號等級：\nme.vip.boundPre|目前【\nme.vip.boundSuf|】已綁定此帳號\nme.vip.synced|等級已同步到帳號卡與個人中心\nme.vip.okBtn|好");
            MergeBlob("en-US", "me.levelLine|Account level: \nme.vip.boundPre|Current tier [\nme.vip.boundSuf|] is bound to this account\nme.vip.synced|The tier is synced to the account card and My center\nme.vip.okBtn|OK");
            MergeBlob("ja-JP", "me.levelLine|アカウント等級：\nme.vip.boundPre|現在【\nme.vip.boundSuf|】をこのアカウントに紐付けました\nme.vip.synced|等級はアカウントカードとマイページに同期されました\nme.vip.okBtn|OK");
            MergeBlob("ko-KR", "me.levelLine|계정 등급: \nme.vip.boundPre|현재 【\nme.vip.boundSuf|】이(가) 이 계정에 연결되었습니다\nme.vip.synced|등급이 계정 카드와 내 정보에 동기화되었습니다\nme.vip.okBtn|확인");
            MergeBlob("de-DE", "me.levelLine|Kontostufe: \nme.vip.boundPre|Aktuelle Stufe [\nme.vip.boundSuf|] ist mit diesem Konto verbunden\nme.vip.synced|Die Stufe ist auf Kontokarte und Profil aktualisiert\nme.vip.okBtn|OK");
            MergeBlob("fr-FR", "me.levelLine|Niveau du compte : \nme.vip.boundPre|Niveau actuel [\nme.vip.boundSuf|] lié à ce compte\nme.vip.synced|Le niveau est synchronisé sur la carte et Mon espace\nme.vip.okBtn|OK");
            MergeBlob("es-ES", "me.levelLine|Nivel de cuenta: \nme.vip.boundPre|Nivel actual [\nme.vip.boundSuf|] vinculado a esta cuenta\nme.vip.synced|El nivel se sincronizó con la tarjeta y Mi centro\nme.vip.okBtn|OK");
            MergeBlob("pt-BR", "me.levelLine|Nível da conta: \nme.vip.boundPre|Nível atual [\nme.vip.boundSuf|] vinculado a esta conta\nme.vip.synced|O nível foi sincronizado no cartão e na Minha central\nme.vip.okBtn|OK");
            MergeBlob("ru-RU", "me.levelLine|Уровень аккаунта: \nme.vip.boundPre|Текущий [\nme.vip.boundSuf|] привязан к этому аккаунту\nme.vip.synced|Уровень обновлён на карточке и в профиле\nme.vip.okBtn|ОК");
        }

        /// <summary>
        /// Four me.avatar.* keys for each of the ten codes. me.avatar.filter holds only a
        /// descriptive word such as 'Image files', with no extension pattern in the text.
        /// </summary>
        static void AddAvatar()
        {
            MergeBlob("zh-CN", "me.avatar.pick|选择头像图片\nme.avatar.filter|图片文件\nme.avatar.bad|头像读取失败，请换一张图片\nme.avatar.saved|头像已更新，保存在文档目录");
            MergeBlob("zh-TW", "me.avatar.pick|選擇頭像圖片\nme.avatar.filter|圖片檔\nme.avatar.bad|頭像讀取失敗，請換一張圖片\nme.avatar.saved|頭像已更新，儲存在文件目錄");
            MergeBlob("en-US", "me.avatar.pick|Choose an avatar image\nme.avatar.filter|Image files\nme.avatar.bad|Could not read that image, try another\nme.avatar.saved|Avatar updated and saved to Documents");
            MergeBlob("ja-JP", "me.avatar.pick|アバター画像を選択\nme.avatar.filter|画像ファイル\nme.avatar.bad|画像を読み込めません。別の画像を選んでください\nme.avatar.saved|アバターを更新しました（ドキュメントに保存）");
            MergeBlob("ko-KR", "me.avatar.pick|아바타 이미지 선택\nme.avatar.filter|이미지 파일\nme.avatar.bad|이미지를 읽을 수 없습니다. 다른 이미지를 선택하세요\nme.avatar.saved|아바타가 업데이트되어 문서 폴더에 저장되었습니다");
            MergeBlob("de-DE", "me.avatar.pick|Profilbild wählen\nme.avatar.filter|Bilddateien\nme.avatar.bad|Bild konnte nicht gelesen werden, bitte ein anderes wählen\nme.avatar.saved|Profilbild aktualisiert und in Dokumente gespeichert");
            MergeBlob("fr-FR", "me.avatar.pick|Choisir une image de profil\nme.avatar.filter|Fichiers image\nme.avatar.bad|Image illisible, choisissez-en une autre\nme.avatar.saved|Photo mise à jour et enregistrée dans Documents");
            MergeBlob("es-ES", "me.avatar.pick|Elegir imagen de perfil\nme.avatar.filter|Archivos de imagen\nme.avatar.bad|No se pudo leer la imagen, prueba otra\nme.avatar.saved|Foto actualizada y guardada en Documentos");
            MergeBlob("pt-BR", "me.avatar.pick|Escolher imagem de perfil\nme.avatar.filter|Arquivos de imagem\nme.avatar.bad|Não foi possível ler a imagem, tente outra\nme.avatar.saved|Foto atualizada e salva em Documentos");
            MergeBlob("ru-RU", "me.avatar.pick|Выбрать изображение профиля\nme.avatar.filter|Файлы изображений\nme.avatar.bad|Не удалось прочитать изображение, выберите другое\nme.avatar.saved|Аватар обновлён и сохранён в «Документы»");
        }

        /// <summary>
        /// Seven lock.* keys per language. lock.needPre and lock.needSuf split one sentence into a
        /// part before and a part after a gap, and the split differs by language. en-US ends the
        /// prefix with 'Upgrade required: [', while ja-JP keeps only the opening bracket in the
        /// prefix and moves the verb into the suffix.
        /// </summary>
        static void AddLock()
        {
            MergeBlob("zh-CN", "lock.title|会员开通提示\nlock.needPre|请开通：【\nlock.needSuf|】\nlock.excl|会员专属\nlock.tip|绑定许可证即可解锁，等级立即生效\nlock.go|去开通\nlock.later|稍后");
            MergeBlob("zh-TW", "lock.title|會員開通提示\nlock.needPre|請開通：【\nlock.needSuf|】\nlock.excl|會員專屬\nlock.tip|綁定授權碼即可解鎖，等級立即生效\nlock.go|去開通\nlock.later|稍後");
            MergeBlob("en-US", "lock.title|Membership required\nlock.needPre|Upgrade required: [\nlock.needSuf|]\nlock.excl|members only\nlock.tip|Bind a license to unlock it right away\nlock.go|Upgrade\nlock.later|Later");
            MergeBlob("ja-JP", "lock.title|メンバーシップのご案内\nlock.needPre|【\nlock.needSuf|】へアップグレード\nlock.excl|会員限定\nlock.tip|ライセンスを登録するとすぐに使えます\nlock.go|アップグレード\nlock.later|あとで");
            MergeBlob("ko-KR", "lock.title|멤버십 안내\nlock.needPre|【\nlock.needSuf|】 업그레이드 필요\nlock.excl|회원 전용\nlock.tip|라이선스를 등록하면 즉시 사용할 수 있습니다\nlock.go|업그레이드\nlock.later|나중에");
            MergeBlob("de-DE", "lock.title|Mitgliedschaft nötig\nlock.needPre|Upgrade nötig: [\nlock.needSuf|]\nlock.excl|exklusiv für Mitglieder\nlock.tip|Lizenz binden und sofort freischalten\nlock.go|Upgrade\nlock.later|Später");
            MergeBlob("fr-FR", "lock.title|Abonnement requis\nlock.needPre|Mise à niveau requise : [\nlock.needSuf|]\nlock.excl|réservé aux membres\nlock.tip|Liez une licence pour la débloquer aussitôt\nlock.go|Mettre à niveau\nlock.later|Plus tard");
            MergeBlob("es-ES", "lock.title|Membresía requerida\nlock.needPre|Se requiere mejora: [\nlock.needSuf|]\nlock.excl|solo para miembros\nlock.tip|Vincula una licencia y se desbloquea al instante\nlock.go|Mejorar\nlock.later|Más tarde");
            MergeBlob("pt-BR", "lock.title|Assinatura necessária\nlock.needPre|Melhoria necessária: [\nlock.needSuf|]\nlock.excl|exclusivo para membros\nlock.tip|Vincule uma licença e libere na hora\nlock.go|Melhorar\nlock.later|Depois");
            MergeBlob("ru-RU", "lock.title|Нужна подписка\nlock.needPre|Требуется уровень [\nlock.needSuf|]\nlock.excl|только для участников\nlock.tip|Привяжите лицензию — доступ откроется сразу\nlock.go|Улучшить\nlock.later|Позже");
        }

        /// <summary>
        /// Nine exit.* keys for each of the ten codes. The zh-CN exit.tip mentions both the close
        /// button and Esc, while the other languages only describe restoring from the tray.
        /// </summary>
        static void AddExit()
        {
            MergeBlob("zh-CN", "exit.title|关闭 SYLAREX\nexit.sub|选择接下来要做什么，随时可以改主意\nexit.min|缩小\nexit.minSub|最小化到托盘\nexit.minSub2|后台继续运行\nexit.quit|退出\nexit.quitSub|结束所有任务\nexit.quitSub2|关闭并退出进程\nexit.tip|点右上角 × 或按 Esc 可取消 · 缩小后双击托盘图标还原");
            MergeBlob("zh-TW", "exit.title|關閉 SYLAREX\nexit.sub|選擇接下來要做什麼，隨時可以改變主意\nexit.min|縮小\nexit.minSub|最小化到系統匣\nexit.minSub2|背景繼續執行\nexit.quit|結束\nexit.quitSub|停止所有工作\nexit.quitSub2|關閉並結束程式\nexit.tip|縮小後可雙擊系統匣圖示還原");
            MergeBlob("en-US", "exit.title|Close SYLAREX\nexit.sub|Choose what happens next, you can change your mind\nexit.min|Minimize\nexit.minSub|Hide to tray\nexit.minSub2|Keep running\nexit.quit|Quit\nexit.quitSub|Stop all tasks\nexit.quitSub2|Close and exit\nexit.tip|Double-click the tray icon to restore the window");
            MergeBlob("ja-JP", "exit.title|SYLAREXを閉じますか\nexit.sub|次の動作を選んでください。あとで変更できます\nexit.min|最小化\nexit.minSub|トレイに格納\nexit.minSub2|バックグラウンドで継続\nexit.quit|終了\nexit.quitSub|すべての作業を停止\nexit.quitSub2|終了してアプリを閉じる\nexit.tip|最小化後はトレイアイコンのダブルクリックで復元できます");
            MergeBlob("ko-KR", "exit.title|SYLAREX 닫기\nexit.sub|다음 동작을 선택하세요. 언제든 바꿀 수 있습니다\nexit.min|최소화\nexit.minSub|트레이로 숨기기\nexit.minSub2|백그라운드로 실행\nexit.quit|종료\nexit.quitSub|모든 작업 중지\nexit.quitSub2|종료하고 앱 닫기\nexit.tip|최소화 후 트레이 아이콘을 두 번 클릭하면 복원됩니다");
            MergeBlob("de-DE", "exit.title|SYLAREX schließen\nexit.sub|Wählen Sie, was als Nächstes passiert\nexit.min|Minimieren\nexit.minSub|In den Infobereich\nexit.minSub2|Läuft weiter\nexit.quit|Beenden\nexit.quitSub|Alle Aufgaben stoppen\nexit.quitSub2|Beenden und schließen\nexit.tip|Nach dem Minimieren per Doppelklick auf das Symbol wiederherstellen");
            MergeBlob("fr-FR", "exit.title|Fermer SYLAREX\nexit.sub|Choisissez la suite, vous pouvez changer d avis\nexit.min|Réduire\nexit.minSub|Masquer dans la zone\nexit.minSub2|Continue en arrière-plan\nexit.quit|Quitter\nexit.quitSub|Arrêter toutes les tâches\nexit.quitSub2|Quitter et fermer\nexit.tip|Double-cliquez sur l icône pour restaurer la fenêtre");
            MergeBlob("es-ES", "exit.title|Cerrar SYLAREX\nexit.sub|Elige qué hacer ahora, puedes cambiar de idea\nexit.min|Minimizar\nexit.minSub|Ocultar en la bandeja\nexit.minSub2|Sigue en segundo plano\nexit.quit|Salir\nexit.quitSub|Detener todas las tareas\nexit.quitSub2|Salir y cerrar\nexit.tip|Haz doble clic en el icono de la bandeja para restaurar");
            MergeBlob("pt-BR", "exit.title|Fechar SYLAREX\nexit.sub|Escolha o que fazer agora, dá para mudar de ideia\nexit.min|Minimizar\nexit.minSub|Ocultar na bandeja\nexit.minSub2|Segue em segundo plano\nexit.quit|Sair\nexit.quitSub|Parar todas as tarefas\nexit.quitSub2|Sair e fechar\nexit.tip|Clique duas vezes no ícone da bandeja para restaurar");
            MergeBlob("ru-RU", "exit.title|Закрыть SYLAREX\nexit.sub|Выберите действие, решение можно изменить\nexit.min|Свернуть\nexit.minSub|Скрыть в трей\nexit.minSub2|Работает в фоне\nexit.quit|Выйти\nexit.quitSub|Остановить все задачи\nexit.quitSub2|Выйти и закрыть\nexit.tip|Двойной щелчок по значку в трее вернёт окно");
        }

        /// <summary>
        /// Each of the ten auth blobs writes only to its own language, so reordering the calls
        /// would change nothing. The verbatim strings start right after the opening quote, so their
        /// first line is already an entry rather than a blank.
        /// </summary>
        static void AddAuth()
        {
            // The zh-CN blob holds 45 auth.* entries. The X characters in auth.license.ph are
            // literal text, not format items, because only braces are special to string.Format.
            // auth.pass and auth.pass.ph are independent keys, despite one name extending the
            // other.
            MergeBlob("zh-CN",
@"auth.title|账号中心
auth.side.sub|账号中心 · 许可证管理
auth.tabLogin|登录
auth.tabReg|注册
auth.login.title|欢迎回来
auth.login.sub|用注册时的 QQ 邮箱和密码登录
auth.login.hint|登录状态与许可证保存在本机
auth.reg.title|创建账号
auth.reg.sub|QQ 邮箱注册，许可证绑定本机使用
auth.me.title|我的账号
auth.me.sub|账号信息与许可证状态
auth.me.hint|退出后账号仍保留在本机，可随时重新登录
auth.email|QQ 邮箱
auth.email.ph|例如 12345678@qq.com
auth.pass|密码
auth.pass.ph|请输入密码
auth.pass.new.ph|至少 6 位
auth.pass2|确认密码
auth.pass2.ph|再次输入密码
auth.nick|昵称
auth.nick.ph|显示在账号卡
auth.license|许可证
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|登录
auth.regBtn|注册并登录
auth.toReg|还没有账号？立即注册
auth.toLogin|已有账号？去登录
auth.working|请稍候…
auth.close|关闭
auth.logout|退出登录
auth.expire|到期时间
auth.expire.prefix|到期：
auth.f1|许可证绑定本机
auth.f2|设置随账号保存
auth.f3|重装后重新登录即恢复
auth.ok.login|登录成功
auth.ok.reg|注册成功，已自动登录
auth.err.empty|请填写邮箱和密码
auth.err.email|请填写正确的 QQ 邮箱
auth.err.pass|密码至少 6 位
auth.err.pass2|两次输入的密码不一致
auth.err.nick|昵称不能为空
auth.err.license|许可证格式不正确（至少 8 位）
auth.err.nomatch|邮箱或密码不正确
auth.err.nouser|本机还没有注册账号，请先注册");
            MergeBlob("zh-TW",
@"auth.title|帳號中心
auth.side.sub|帳號中心 · 授權管理
auth.tabLogin|登入
auth.tabReg|註冊
auth.login.title|歡迎回來
auth.login.sub|用註冊時的 QQ 信箱與密碼登入
auth.login.hint|登入狀態與授權保存在本機
auth.reg.title|建立帳號
auth.reg.sub|以 QQ 信箱註冊，授權綁定本機使用
auth.me.title|我的帳號
auth.me.sub|帳號資訊與授權狀態
auth.me.hint|登出後帳號仍保留在本機，可隨時重新登入
auth.email|QQ 信箱
auth.email.ph|例如 12345678@qq.com
auth.pass|密碼
auth.pass.ph|請輸入密碼
auth.pass.new.ph|至少 6 位
auth.pass2|確認密碼
auth.pass2.ph|再次輸入密碼
auth.nick|暱稱
auth.nick.ph|顯示在帳號卡
auth.license|授權碼
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|登入
auth.regBtn|註冊並登入
auth.toReg|還沒有帳號？立即註冊
auth.toLogin|已有帳號？去登入
auth.working|請稍候…
auth.close|關閉
auth.logout|登出
auth.expire|到期時間
auth.expire.prefix|到期：
auth.f1|授權綁定本機
auth.f2|設定隨帳號保存
auth.f3|重裝後重新登入即恢復
auth.ok.login|登入成功
auth.ok.reg|註冊成功，已自動登入
auth.err.empty|請填寫信箱和密碼
auth.err.email|請填寫正確的 QQ 信箱
auth.err.pass|密碼至少 6 位
auth.err.pass2|兩次輸入的密碼不一致
auth.err.nick|暱稱不能為空
auth.err.license|授權碼格式不正確（至少 8 位）
auth.err.nomatch|信箱或密碼不正確
auth.err.nouser|本機還沒有註冊帳號，請先註冊");
            // 'auth.expire.prefix|Expires: ' ends with a space that survives parsing, because the
            // value after the bar is never trimmed; the Chinese prefixes end with a full-width
            // colon instead.
            MergeBlob("en-US",
@"auth.title|Account center
auth.side.sub|Account · License
auth.tabLogin|Sign in
auth.tabReg|Sign up
auth.login.title|Welcome back
auth.login.sub|Sign in with the QQ mail you registered
auth.login.hint|Sign-in state and license stay on this PC
auth.reg.title|Create account
auth.reg.sub|Register with a QQ mail; the license binds this PC
auth.me.title|My account
auth.me.sub|Account info and license status
auth.me.hint|The account stays on this PC after sign-out
auth.email|QQ mail
auth.email.ph|e.g. 12345678@qq.com
auth.pass|Password
auth.pass.ph|Enter your password
auth.pass.new.ph|At least 6 characters
auth.pass2|Confirm password
auth.pass2.ph|Repeat the password
auth.nick|Nickname
auth.nick.ph|Shown on the account card
auth.license|License
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|Sign in
auth.regBtn|Sign up and sign in
auth.toReg|No account yet? Sign up now
auth.toLogin|Already registered? Sign in
auth.working|Please wait…
auth.close|Close
auth.logout|Sign out
auth.expire|Expires
auth.expire.prefix|Expires: 
auth.f1|License bound to this PC
auth.f2|Settings saved with the account
auth.f3|Restored after reinstalling
auth.ok.login|Signed in
auth.ok.reg|Registered and signed in
auth.err.empty|Enter your mail and password
auth.err.email|Enter a valid QQ mail address
auth.err.pass|Password needs at least 6 characters
auth.err.pass2|The two passwords do not match
auth.err.nick|Nickname cannot be empty
auth.err.license|License looks invalid (at least 8 characters)
auth.err.nomatch|Mail or password is incorrect
auth.err.nouser|No account on this PC yet, sign up first");
            MergeBlob("ja-JP",
@"auth.title|アカウントセンター
auth.side.sub|アカウント・ライセンス
auth.tabLogin|ログイン
auth.tabReg|新規登録
auth.login.title|おかえりなさい
auth.login.sub|登録した QQ メールとパスワードでログイン
auth.login.hint|ログイン状態とライセンスはこの PC に保存されます
auth.reg.title|アカウント作成
auth.reg.sub|QQ メールで登録し、ライセンスをこの PC に紐付けます
auth.me.title|マイアカウント
auth.me.sub|アカウント情報とライセンス状態
auth.me.hint|ログアウト後もアカウントはこの PC に残ります
auth.email|QQ メール
auth.email.ph|例 12345678@qq.com
auth.pass|パスワード
auth.pass.ph|パスワードを入力
auth.pass.new.ph|6 文字以上
auth.pass2|パスワード確認
auth.pass2.ph|もう一度入力
auth.nick|ニックネーム
auth.nick.ph|アカウントカードに表示
auth.license|ライセンス
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|ログイン
auth.regBtn|登録してログイン
auth.toReg|アカウントがありませんか？新規登録
auth.toLogin|登録済みですか？ログイン
auth.working|しばらくお待ちください…
auth.close|閉じる
auth.logout|ログアウト
auth.expire|有効期限
auth.expire.prefix|期限：
auth.f1|ライセンスはこの PC に紐付け
auth.f2|設定をアカウントに保存
auth.f3|再インストール後も復元
auth.ok.login|ログインしました
auth.ok.reg|登録が完了し、ログインしました
auth.err.empty|メールとパスワードを入力してください
auth.err.email|正しい QQ メールを入力してください
auth.err.pass|パスワードは 6 文字以上
auth.err.pass2|パスワードが一致しません
auth.err.nick|ニックネームは必須です
auth.err.license|ライセンス形式が正しくありません（8 文字以上）
auth.err.nomatch|メールまたはパスワードが違います
auth.err.nouser|この PC にはアカウントがありません。先に登録してください");
            MergeBlob("ko-KR",
@"auth.title|계정 센터
auth.side.sub|계정 · 라이선스
auth.tabLogin|로그인
auth.tabReg|회원가입
auth.login.title|다시 오신 것을 환영합니다
auth.login.sub|가입한 QQ 메일과 비밀번호로 로그인
auth.login.hint|로그인 상태와 라이선스는 이 PC에 저장됩니다
auth.reg.title|계정 만들기
auth.reg.sub|QQ 메일로 가입하고 라이선스를 이 PC에 연결합니다
auth.me.title|내 계정
auth.me.sub|계정 정보와 라이선스 상태
auth.me.hint|로그아웃해도 계정은 이 PC에 남습니다
auth.email|QQ 메일
auth.email.ph|예 12345678@qq.com
auth.pass|비밀번호
auth.pass.ph|비밀번호 입력
auth.pass.new.ph|6자 이상
auth.pass2|비밀번호 확인
auth.pass2.ph|한 번 더 입력
auth.nick|닉네임
auth.nick.ph|계정 카드에 표시
auth.license|라이선스
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|로그인
auth.regBtn|가입하고 로그인
auth.toReg|계정이 없으신가요? 지금 가입
auth.toLogin|이미 가입하셨나요? 로그인
auth.working|잠시만 기다려 주세요…
auth.close|닫기
auth.logout|로그아웃
auth.expire|만료일
auth.expire.prefix|만료: 
auth.f1|라이선스는 이 PC에 연결
auth.f2|설정을 계정에 저장
auth.f3|재설치 후 다시 로그인하면 복원
auth.ok.login|로그인했습니다
auth.ok.reg|가입 후 자동 로그인되었습니다
auth.err.empty|메일과 비밀번호를 입력하세요
auth.err.email|올바른 QQ 메일을 입력하세요
auth.err.pass|비밀번호는 6자 이상
auth.err.pass2|비밀번호가 일치하지 않습니다
auth.err.nick|닉네임을 입력하세요
auth.err.license|라이선스 형식이 올바르지 않습니다(8자 이상)
auth.err.nomatch|메일 또는 비밀번호가 틀렸습니다
auth.err.nouser|이 PC에 계정이 없습니다. 먼저 가입하세요");
            MergeBlob("de-DE",
@"auth.title|Kontocenter
auth.side.sub|Konto · Lizenz
auth.tabLogin|Anmelden
auth.tabReg|Registrieren
auth.login.title|Willkommen zurück
auth.login.sub|Mit der registrierten QQ-Mail und dem Passwort anmelden
auth.login.hint|Anmeldung und Lizenz bleiben auf diesem PC
auth.reg.title|Konto erstellen
auth.reg.sub|Mit QQ-Mail registrieren, Lizenz an diesen PC gebunden
auth.me.title|Mein Konto
auth.me.sub|Kontodaten und Lizenzstatus
auth.me.hint|Das Konto bleibt nach der Abmeldung auf diesem PC
auth.email|QQ-Mail
auth.email.ph|z.B. 12345678@qq.com
auth.pass|Passwort
auth.pass.ph|Passwort eingeben
auth.pass.new.ph|Mindestens 6 Zeichen
auth.pass2|Passwort bestätigen
auth.pass2.ph|Passwort wiederholen
auth.nick|Anzeigename
auth.nick.ph|Erscheint auf der Kontokarte
auth.license|Lizenz
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|Anmelden
auth.regBtn|Registrieren und anmelden
auth.toReg|Noch kein Konto? Jetzt registrieren
auth.toLogin|Schon registriert? Anmelden
auth.working|Bitte warten…
auth.close|Schließen
auth.logout|Abmelden
auth.expire|Gültig bis
auth.expire.prefix|Gültig bis: 
auth.f1|Lizenz an diesen PC gebunden
auth.f2|Einstellungen mit dem Konto
auth.f3|Nach Neuinstallation wiederhergestellt
auth.ok.login|Angemeldet
auth.ok.reg|Registriert und angemeldet
auth.err.empty|Mail und Passwort eingeben
auth.err.email|Bitte eine gültige QQ-Mail eingeben
auth.err.pass|Das Passwort braucht mindestens 6 Zeichen
auth.err.pass2|Die Passwörter stimmen nicht überein
auth.err.nick|Anzeigename darf nicht leer sein
auth.err.license|Lizenzformat ungültig (mindestens 8 Zeichen)
auth.err.nomatch|Mail oder Passwort ist falsch
auth.err.nouser|Kein Konto auf diesem PC, bitte zuerst registrieren");
            MergeBlob("fr-FR",
@"auth.title|Centre de compte
auth.side.sub|Compte · Licence
auth.tabLogin|Connexion
auth.tabReg|Inscription
auth.login.title|Bon retour
auth.login.sub|Connectez-vous avec votre QQ mail enregistré
auth.login.hint|La session et la licence restent sur ce PC
auth.reg.title|Créer un compte
auth.reg.sub|Inscrivez-vous avec un QQ mail, licence liée à ce PC
auth.me.title|Mon compte
auth.me.sub|Infos du compte et état de la licence
auth.me.hint|Le compte reste sur ce PC après déconnexion
auth.email|QQ mail
auth.email.ph|ex. 12345678@qq.com
auth.pass|Mot de passe
auth.pass.ph|Saisir le mot de passe
auth.pass.new.ph|Au moins 6 caractères
auth.pass2|Confirmer
auth.pass2.ph|Répéter le mot de passe
auth.nick|Pseudo
auth.nick.ph|Visible sur la carte du compte
auth.license|Licence
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|Se connecter
auth.regBtn|S inscrire et se connecter
auth.toReg|Pas de compte ? Inscrivez-vous
auth.toLogin|Déjà inscrit ? Connectez-vous
auth.working|Veuillez patienter…
auth.close|Fermer
auth.logout|Se déconnecter
auth.expire|Expire le
auth.expire.prefix|Expire : 
auth.f1|Licence liée à ce PC
auth.f2|Réglages liés au compte
auth.f3|Restaurés après réinstallation
auth.ok.login|Connecté
auth.ok.reg|Inscrit et connecté
auth.err.empty|Saisissez le mail et le mot de passe
auth.err.email|Saisissez un QQ mail valide
auth.err.pass|Le mot de passe doit faire 6 caractères
auth.err.pass2|Les mots de passe diffèrent
auth.err.nick|Le pseudo ne peut pas être vide
auth.err.license|Format de licence invalide (8 caractères min.)
auth.err.nomatch|Mail ou mot de passe incorrect
auth.err.nouser|Aucun compte sur ce PC, inscrivez-vous");
            MergeBlob("es-ES",
@"auth.title|Centro de cuenta
auth.side.sub|Cuenta · Licencia
auth.tabLogin|Entrar
auth.tabReg|Registro
auth.login.title|Bienvenido de nuevo
auth.login.sub|Entra con el QQ mail que registraste
auth.login.hint|La sesión y la licencia quedan en este PC
auth.reg.title|Crear cuenta
auth.reg.sub|Regístrate con QQ mail, licencia ligada a este PC
auth.me.title|Mi cuenta
auth.me.sub|Datos de la cuenta y estado de licencia
auth.me.hint|La cuenta permanece en este PC tras salir
auth.email|QQ mail
auth.email.ph|p. ej. 12345678@qq.com
auth.pass|Contraseña
auth.pass.ph|Escribe la contraseña
auth.pass.new.ph|Mínimo 6 caracteres
auth.pass2|Confirmar
auth.pass2.ph|Repite la contraseña
auth.nick|Apodo
auth.nick.ph|Se muestra en la tarjeta
auth.license|Licencia
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|Entrar
auth.regBtn|Registrarse y entrar
auth.toReg|¿Sin cuenta? Regístrate
auth.toLogin|¿Ya tienes cuenta? Entra
auth.working|Espera un momento…
auth.close|Cerrar
auth.logout|Salir
auth.expire|Caduca
auth.expire.prefix|Caduca: 
auth.f1|Licencia ligada a este PC
auth.f2|Ajustes guardados con la cuenta
auth.f3|Se restauran al reinstalar
auth.ok.login|Sesión iniciada
auth.ok.reg|Registrado y con sesión iniciada
auth.err.empty|Escribe el mail y la contraseña
auth.err.email|Escribe un QQ mail válido
auth.err.pass|La contraseña necesita 6 caracteres
auth.err.pass2|Las contraseñas no coinciden
auth.err.nick|El apodo no puede estar vacío
auth.err.license|Licencia no válida (mínimo 8 caracteres)
auth.err.nomatch|Mail o contraseña incorrectos
auth.err.nouser|No hay cuenta en este PC, regístrate primero");
            MergeBlob("pt-BR",
@"auth.title|Central da conta
auth.side.sub|Conta · Licença
auth.tabLogin|Entrar
auth.tabReg|Cadastro
auth.login.title|Bem-vindo de volta
auth.login.sub|Entre com o QQ mail que você cadastrou
auth.login.hint|Sessão e licença ficam neste PC
auth.reg.title|Criar conta
auth.reg.sub|Cadastre com QQ mail, licença vinculada a este PC
auth.me.title|Minha conta
auth.me.sub|Dados da conta e status da licença
auth.me.hint|A conta permanece neste PC após sair
auth.email|QQ mail
auth.email.ph|ex. 12345678@qq.com
auth.pass|Senha
auth.pass.ph|Digite a senha
auth.pass.new.ph|Mínimo 6 caracteres
auth.pass2|Confirmar
auth.pass2.ph|Repita a senha
auth.nick|Apelido
auth.nick.ph|Aparece no cartão da conta
auth.license|Licença
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|Entrar
auth.regBtn|Cadastrar e entrar
auth.toReg|Sem conta? Cadastre-se
auth.toLogin|Já tem conta? Entre
auth.working|Aguarde um instante…
auth.close|Fechar
auth.logout|Sair
auth.expire|Expira em
auth.expire.prefix|Expira: 
auth.f1|Licença vinculada a este PC
auth.f2|Ajustes salvos com a conta
auth.f3|Restaurados ao reinstalar
auth.ok.login|Sessão iniciada
auth.ok.reg|Cadastrado e conectado
auth.err.empty|Digite o mail e a senha
auth.err.email|Digite um QQ mail válido
auth.err.pass|A senha precisa de 6 caracteres
auth.err.pass2|As senhas não conferem
auth.err.nick|O apelido não pode ficar vazio
auth.err.license|Licença inválida (mínimo 8 caracteres)
auth.err.nomatch|Mail ou senha incorretos
auth.err.nouser|Nenhuma conta neste PC, cadastre-se primeiro");
            // Last auth blob. Like the others, it adds or overwrites keys in the ru-RU dictionary,
            // which AddCommon already created if nothing earlier did.
            MergeBlob("ru-RU",
@"auth.title|Центр аккаунта
auth.side.sub|Аккаунт · Лицензия
auth.tabLogin|Вход
auth.tabReg|Регистрация
auth.login.title|С возвращением
auth.login.sub|Войдите по QQ-почте, указанной при регистрации
auth.login.hint|Сессия и лицензия хранятся на этом ПК
auth.reg.title|Создать аккаунт
auth.reg.sub|Регистрация по QQ-почте, лицензия привязана к ПК
auth.me.title|Мой аккаунт
auth.me.sub|Данные аккаунта и статус лицензии
auth.me.hint|Аккаунт остаётся на этом ПК после выхода
auth.email|QQ-почта
auth.email.ph|напр. 12345678@qq.com
auth.pass|Пароль
auth.pass.ph|Введите пароль
auth.pass.new.ph|Не меньше 6 символов
auth.pass2|Повтор пароля
auth.pass2.ph|Введите пароль ещё раз
auth.nick|Никнейм
auth.nick.ph|Показывается на карточке
auth.license|Лицензия
auth.license.ph|TZ-XXXX-XXXX-XXXX
auth.loginBtn|Войти
auth.regBtn|Зарегистрироваться и войти
auth.toReg|Нет аккаунта? Зарегистрируйтесь
auth.toLogin|Уже зарегистрированы? Войдите
auth.working|Подождите…
auth.close|Закрыть
auth.logout|Выйти
auth.expire|Действует до
auth.expire.prefix|До: 
auth.f1|Лицензия привязана к ПК
auth.f2|Настройки сохраняются с аккаунтом
auth.f3|Восстанавливаются после переустановки
auth.ok.login|Вы вошли
auth.ok.reg|Регистрация завершена, вход выполнен
auth.err.empty|Введите почту и пароль
auth.err.email|Введите корректную QQ-почту
auth.err.pass|Пароль должен быть не короче 6 символов
auth.err.pass2|Пароли не совпадают
auth.err.nick|Никнейм не может быть пустым
auth.err.license|Неверный формат лицензии (минимум 8 символов)
auth.err.nomatch|Почта или пароль неверны
auth.err.nouser|На этом ПК нет аккаунта, сначала зарегистрируйтесь");
        }

        // ============================================================
        // 软件设置页词条（set.*）
        // ============================================================
        static void AddSettings()
        {
            // The zh-CN blob holds 47 set.* entries. set.sub names the settings folder through
            // %LOCALAPPDATA% as literal text: the backslashes stay single because the blob is
            // verbatim, and nothing here expands the variable. Choice labels such as set.keep5,
            // set.keep10 and set.days30 are separate fixed keys rather than one formatted key.
            MergeBlob("zh-CN",
@"set.title|软件设置
set.headerSub|常规 · 备份 · 清理 · 外观
set.sub|所有改动即时保存 · 配置存放于 %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|常规
set.autostart|开机自动启动
set.autostart.sub|登录 Windows 后自动运行，静默进入托盘
set.tray|启动后最小化到托盘
set.tray.sub|托盘图标双击可随时还原主界面
set.backup|备份与日志
set.backupDir|备份目录
set.change|更改目录
set.open|打开目录
set.resetDefault|恢复默认
set.keep|备份保留次数
set.keep5|5 次
set.keep10|10 次
set.keep20|20 次
set.forever|永久
set.logDays|日志保留天数
set.days7|7 天
set.days30|30 天
set.days90|90 天
set.clean|清理
set.delMode|删除方式
set.recycle|进回收站
set.delete|直接删除
set.delMode.sub|进回收站可反悔；直接删除释放更彻底
set.look|外观
set.theme|主题
set.theme.light|浅色
set.theme.dark|深色
set.theme.system|跟随系统
set.theme.sub|切换后立即生效，无需重启
set.anim|界面动效
set.anim.sub|关闭后取消滑块与开关缓动，低配机器更跟手
set.maint|维护
set.resetAll|恢复默认设置
set.openLogs|打开日志目录
set.resetAll.sub|恢复默认只重置本页设置，已生成的备份与日志文件不会被删除
set.foot|设置即时生效
set.save|保存设置
set.saved|已保存，下次启动生效
set.saveFail|保存失败，请以管理员身份运行
set.pickDir|选择启动项备份目录
set.confirm.title|恢复默认设置
set.confirm.body|开机自启、备份目录、保留次数、日志天数、删除方式、动效与主题都会回到出厂状态。
set.confirm.ok|恢复默认");
            MergeBlob("zh-TW",
@"set.title|軟體設定
set.headerSub|一般 · 備份 · 清理 · 外觀
set.sub|所有變更即時儲存 · 設定存放於 %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|一般
set.autostart|開機自動啟動
set.autostart.sub|登入 Windows 後自動執行，靜默進入系統匣
set.tray|啟動後最小化到系統匣
set.tray.sub|系統匣圖示雙擊可隨時還原主視窗
set.backup|備份與日誌
set.backupDir|備份目錄
set.change|變更目錄
set.open|開啟目錄
set.resetDefault|恢復預設
set.keep|備份保留次數
set.keep5|5 次
set.keep10|10 次
set.keep20|20 次
set.forever|永久
set.logDays|日誌保留天數
set.days7|7 天
set.days30|30 天
set.days90|90 天
set.clean|清理
set.delMode|刪除方式
set.recycle|進資源回收筒
set.delete|直接刪除
set.delMode.sub|進資源回收筒可復原；直接刪除釋放更徹底
set.look|外觀
set.theme|主題
set.theme.light|淺色
set.theme.dark|深色
set.theme.system|跟隨系統
set.theme.sub|切換後立即生效，無需重新啟動
set.anim|介面動效
set.anim.sub|關閉後取消滑桿與開關緩動，低規機器更跟手
set.maint|維護
set.resetAll|恢復預設設定
set.openLogs|開啟日誌目錄
set.resetAll.sub|恢復預設只重設本頁設定，已產生的備份與日誌檔不會被刪除
set.foot|設定即時生效
set.save|儲存設定
set.saved|已儲存，下次啟動生效
set.saveFail|儲存失敗，請以管理員身分執行
set.pickDir|選擇啟動項備份目錄
set.confirm.title|恢復預設設定
set.confirm.body|開機自啟、備份目錄、保留次數、日誌天數、刪除方式、動效與主題都會回到出廠狀態。
set.confirm.ok|恢復預設");
            // The English labels are shorter than the Chinese ones, for example set.days7 is '7
            // d'. Each value is still looked up under exactly the same key names as in every other
            // settings blob.
            MergeBlob("en-US",
@"set.title|Settings
set.headerSub|General · Backup · Cleanup · Appearance
set.sub|Every change is saved instantly · Stored in %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|General
set.autostart|Launch at startup
set.autostart.sub|Runs after Windows sign-in and goes straight to the tray
set.tray|Start minimized to tray
set.tray.sub|Double-click the tray icon to restore the main window anytime
set.backup|Backup and logs
set.backupDir|Backup folder
set.change|Change
set.open|Open
set.resetDefault|Reset
set.keep|Keep backups
set.keep5|5
set.keep10|10
set.keep20|20
set.forever|Forever
set.logDays|Keep logs
set.days7|7 d
set.days30|30 d
set.days90|90 d
set.clean|Cleanup
set.delMode|Deletion method
set.recycle|Recycle Bin
set.delete|Delete directly
set.delMode.sub|Recycle Bin is undoable; direct delete frees space for good
set.look|Appearance
set.theme|Theme
set.theme.light|Light
set.theme.dark|Dark
set.theme.system|System
set.theme.sub|Applies instantly, no restart needed
set.anim|Animations
set.anim.sub|Turns off slider and switch easing; snappier on low-end machines
set.maint|Maintenance
set.resetAll|Reset all settings
set.openLogs|Open logs
set.resetAll.sub|Reset only touches this page; existing backups and logs are kept
set.foot|Settings apply instantly
set.save|Save settings
set.saved|Saved · applied next launch
set.saveFail|Save failed, run as administrator
set.pickDir|Choose the startup backup folder
set.confirm.title|Reset all settings
set.confirm.body|Startup, backup folder, retention counts, log days, deletion method, animations and theme return to factory values.
set.confirm.ok|Reset");
            MergeBlob("ja-JP",
@"set.title|設定
set.headerSub|一般 · バックアップ · クリーニング · 外観
set.sub|変更はすぐに保存されます · 設定は %LOCALAPPDATA%\SYLAREX\settings.ini に保存
set.general|一般
set.autostart|スタートアップに登録
set.autostart.sub|Windows ログオン後に自動起動し、トレイに常駐します
set.tray|起動後はトレイに最小化
set.tray.sub|トレイアイコンをダブルクリックでいつでも復元
set.backup|バックアップとログ
set.backupDir|バックアップ先
set.change|変更
set.open|開く
set.resetDefault|既定に戻す
set.keep|バックアップ保持数
set.keep5|5 回
set.keep10|10 回
set.keep20|20 回
set.forever|無制限
set.logDays|ログ保持日数
set.days7|7 日
set.days30|30 日
set.days90|90 日
set.clean|クリーンアップ
set.delMode|削除方法
set.recycle|ごみ箱へ
set.delete|完全削除
set.delMode.sub|ごみ箱は取り消せます。完全削除はより確実に解放します
set.look|外観
set.theme|テーマ
set.theme.light|ライト
set.theme.dark|ダーク
set.theme.system|システムに合わせる
set.theme.sub|切り替えるとすぐ反映され、再起動は不要です
set.anim|アニメーション
set.anim.sub|オフでスライダーとスイッチの動きが止まり、低スペック機でも軽快です
set.maint|メンテナンス
set.resetAll|設定を初期化
set.openLogs|ログを開く
set.resetAll.sub|初期化するのはこのページの設定だけで、バックアップとログは削除されません
set.foot|設定はすぐに反映されます
set.save|設定を保存
set.saved|保存しました。次回起動時に反映
set.saveFail|保存に失敗しました。管理者として実行してください
set.pickDir|スタートアップ項目のバックアップ先を選択
set.confirm.title|設定を初期化
set.confirm.body|自動起動、バックアップ先、保持数、ログ日数、削除方法、アニメーション、テーマが初期値に戻ります。
set.confirm.ok|初期化");
            MergeBlob("ko-KR",
@"set.title|설정
set.headerSub|일반 · 백업 · 정리 · 모양
set.sub|모든 변경은 즉시 저장됩니다 · 설정 위치 %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|일반
set.autostart|시작 시 자동 실행
set.autostart.sub|Windows 로그인 후 자동 실행되어 트레이로 들어갑니다
set.tray|시작 후 트레이로 최소화
set.tray.sub|트레이 아이콘을 두 번 클릭하면 언제든 복원
set.backup|백업 및 로그
set.backupDir|백업 폴더
set.change|변경
set.open|열기
set.resetDefault|기본값
set.keep|백업 보관 개수
set.keep5|5회
set.keep10|10회
set.keep20|20회
set.forever|무제한
set.logDays|로그 보관 일수
set.days7|7일
set.days30|30일
set.days90|90일
set.clean|정리
set.delMode|삭제 방식
set.recycle|휴지통으로
set.delete|바로 삭제
set.delMode.sub|휴지통은 되돌릴 수 있고, 바로 삭제는 공간을 완전히 비웁니다
set.look|모양
set.theme|테마
set.theme.light|라이트
set.theme.dark|다크
set.theme.system|시스템 설정
set.theme.sub|전환하면 즉시 적용되며 다시 시작할 필요가 없습니다
set.anim|애니메이션
set.anim.sub|끄면 슬라이더와 스위치 애니메이션이 사라져 저사양 PC가 더 빠르게 반응합니다
set.maint|유지 관리
set.resetAll|기본 설정 복원
set.openLogs|로그 열기
set.resetAll.sub|초기화는 이 페이지 설정만 되돌리며, 기존 백업과 로그는 삭제되지 않습니다
set.foot|설정은 즉시 적용됩니다
set.save|설정 저장
set.saved|저장됨 · 다음 실행 시 적용
set.saveFail|저장 실패 · 관리자 권한으로 실행하세요
set.pickDir|시작 항목 백업 폴더 선택
set.confirm.title|기본 설정 복원
set.confirm.body|자동 실행, 백업 폴더, 보관 개수, 로그 일수, 삭제 방식, 애니메이션, 테마가 초기값으로 돌아갑니다.
set.confirm.ok|초기화");
            MergeBlob("de-DE",
@"set.title|Einstellungen
set.headerSub|Allgemein · Sicherung · Bereinigung · Darstellung
set.sub|Alle Änderungen werden sofort gespeichert · Ablage in %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|Allgemein
set.autostart|Beim Start ausführen
set.autostart.sub|Startet nach der Windows-Anmeldung und geht direkt ins Infobereich
set.tray|Minimiert in den Infobereich starten
set.tray.sub|Doppelklick auf das Symbol stellt das Fenster jederzeit wieder her
set.backup|Sicherung und Protokolle
set.backupDir|Sicherungsordner
set.change|Ändern
set.open|Öffnen
set.resetDefault|Zurücksetzen
set.keep|Sicherungen behalten
set.keep5|5×
set.keep10|10×
set.keep20|20×
set.forever|Dauerhaft
set.logDays|Protokolle behalten
set.days7|7 T
set.days30|30 T
set.days90|90 T
set.clean|Bereinigung
set.delMode|Löschmethode
set.recycle|In den Papierkorb
set.delete|Direkt löschen
set.delMode.sub|Papierkorb ist umkehrbar, direktes Löschen gibt den Platz endgültig frei
set.look|Darstellung
set.theme|Design
set.theme.light|Hell
set.theme.dark|Dunkel
set.theme.system|System
set.theme.sub|Wird sofort übernommen, kein Neustart nötig
set.anim|Animationen
set.anim.sub|Schaltet die Animation von Reglern und Schaltern ab, flüssiger auf schwacher Hardware
set.maint|Wartung
set.resetAll|Zurücksetzen
set.openLogs|Logs öffnen
set.resetAll.sub|Setzt nur diese Seite zurück; vorhandene Sicherungen und Protokolle bleiben
set.foot|Einstellungen gelten sofort
set.save|Einstellungen speichern
set.saved|Gespeichert · gilt beim nächsten Start
set.saveFail|Speichern fehlgeschlagen, als Administrator starten
set.pickDir|Sicherungsordner für Starteinträge wählen
set.confirm.title|Zurücksetzen
set.confirm.body|Autostart, Sicherungsordner, Aufbewahrung, Protokolltage, Löschmethode, Animationen und Design werden zurückgesetzt.
set.confirm.ok|Zurücksetzen");
            MergeBlob("fr-FR",
@"set.title|Paramètres
set.headerSub|Général · Sauvegarde · Nettoyage · Apparence
set.sub|Chaque changement est enregistré aussitôt · Fichier %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|Général
set.autostart|Lancer au démarrage
set.autostart.sub|Se lance après l ouverture de session et reste dans la zone de notification
set.tray|Démarrer réduit dans la zone de notification
set.tray.sub|Double-clic sur l icône pour rouvrir la fenêtre à tout moment
set.backup|Sauvegarde et journaux
set.backupDir|Dossier de sauvegarde
set.change|Changer
set.open|Ouvrir
set.resetDefault|Réinitialiser
set.keep|Nombre de sauvegardes
set.keep5|5
set.keep10|10
set.keep20|20
set.forever|Illimité
set.logDays|Durée des journaux
set.days7|7 j
set.days30|30 j
set.days90|90 j
set.clean|Nettoyage
set.delMode|Mode de suppression
set.recycle|Corbeille
set.delete|Supprimer direct
set.delMode.sub|La corbeille est réversible, la suppression directe libère vraiment l espace
set.look|Apparence
set.theme|Thème
set.theme.light|Clair
set.theme.dark|Sombre
set.theme.system|Système
set.theme.sub|Appliqué aussitôt, sans redémarrage
set.anim|Animations
set.anim.sub|Désactive les animations des curseurs et interrupteurs, plus réactif sur machine modeste
set.maint|Maintenance
set.resetAll|Tout réinitialiser
set.openLogs|Ouvrir les logs
set.resetAll.sub|La réinitialisation ne concerne que cette page; sauvegardes et journaux sont conservés
set.foot|Les réglages s appliquent aussitôt
set.save|Enregistrer les réglages
set.saved|Enregistré · actif au prochain démarrage
set.saveFail|Échec de l enregistrement, lancez en administrateur
set.pickDir|Choisir le dossier de sauvegarde des éléments de démarrage
set.confirm.title|Tout réinitialiser
set.confirm.body|Démarrage, dossier de sauvegarde, rétentions, jours de journaux, mode de suppression, animations et thème reviennent aux valeurs d usine.
set.confirm.ok|Réinitialiser");
            MergeBlob("es-ES",
@"set.title|Configuración
set.headerSub|General · Copia · Limpieza · Apariencia
set.sub|Cada cambio se guarda al instante · Archivo %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|General
set.autostart|Iniciar con Windows
set.autostart.sub|Se ejecuta al iniciar sesión y pasa a la bandeja
set.tray|Iniciar minimizado en la bandeja
set.tray.sub|Doble clic en el icono para restaurar la ventana
set.backup|Copia y registros
set.backupDir|Carpeta de copia
set.change|Cambiar
set.open|Abrir
set.resetDefault|Restablecer
set.keep|Copias a conservar
set.keep5|5
set.keep10|10
set.keep20|20
set.forever|Siempre
set.logDays|Días de registro
set.days7|7 d
set.days30|30 d
set.days90|90 d
set.clean|Limpieza
set.delMode|Método de borrado
set.recycle|Papelera
set.delete|Borrar directo
set.delMode.sub|La papelera se puede deshacer; el borrado directo libera del todo
set.look|Apariencia
set.theme|Tema
set.theme.light|Claro
set.theme.dark|Oscuro
set.theme.system|Sistema
set.theme.sub|Se aplica al instante, sin reiniciar
set.anim|Animaciones
set.anim.sub|Desactiva la animación de controles; más ágil en equipos modestos
set.maint|Mantenimiento
set.resetAll|Restablecer todo
set.openLogs|Abrir registros
set.resetAll.sub|Solo restablece esta página; las copias y registros se conservan
set.foot|Los ajustes se aplican al instante
set.save|Guardar ajustes
set.saved|Guardado · se aplica al reiniciar
set.saveFail|No se pudo guardar, ejecute como administrador
set.pickDir|Elegir la carpeta de copia de los elementos de inicio
set.confirm.title|Restablecer todo
set.confirm.body|Inicio, carpeta de copia, retenciones, días de registro, método de borrado, animaciones y tema vuelven a fábrica.
set.confirm.ok|Restablecer");
            MergeBlob("pt-BR",
@"set.title|Configurações
set.headerSub|Geral · Backup · Limpeza · Aparência
set.sub|Cada alteração é salva na hora · Arquivo %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|Geral
set.autostart|Iniciar com o Windows
set.autostart.sub|Executa após o logon e vai para a bandeja
set.tray|Iniciar minimizado na bandeja
set.tray.sub|Duplo clique no ícone para restaurar a janela
set.backup|Backup e registros
set.backupDir|Pasta de backup
set.change|Alterar
set.open|Abrir
set.resetDefault|Restaurar
set.keep|Backups a manter
set.keep5|5
set.keep10|10
set.keep20|20
set.forever|Sempre
set.logDays|Dias de log
set.days7|7 d
set.days30|30 d
set.days90|90 d
set.clean|Limpeza
set.delMode|Método de exclusão
set.recycle|Lixeira
set.delete|Excluir direto
set.delMode.sub|A lixeira é reversível; excluir direto libera de vez
set.look|Aparência
set.theme|Tema
set.theme.light|Claro
set.theme.dark|Escuro
set.theme.system|Sistema
set.theme.sub|Aplica na hora, sem reiniciar
set.anim|Animações
set.anim.sub|Desliga a animação dos controles; mais rápido em máquinas simples
set.maint|Manutenção
set.resetAll|Restaurar padrões
set.openLogs|Abrir logs
set.resetAll.sub|Só altera esta página; backups e logs são mantidos
set.foot|As configurações valem na hora
set.save|Salvar configurações
set.saved|Salvo · vale na próxima abertura
set.saveFail|Falha ao salvar, execute como administrador
set.pickDir|Escolher a pasta de backup dos itens de inicialização
set.confirm.title|Restaurar padrões
set.confirm.body|Inicialização, pasta de backup, retenções, dias de log, método de exclusão, animações e tema voltam ao padrão.
set.confirm.ok|Restaurar");
            // Last settings blob. The ten settings calls each target a different language, so
            // their order makes no difference; each adds or overwrites set.* keys in that
            // language's dictionary only.
            MergeBlob("ru-RU",
@"set.title|Настройки
set.headerSub|Общие · Копии · Очистка · Оформление
set.sub|Изменения сохраняются сразу · Файл %LOCALAPPDATA%\SYLAREX\settings.ini
set.general|Общие
set.autostart|Запускать при старте
set.autostart.sub|Запускается после входа в Windows и сворачивается в трей
set.tray|Запускать свёрнутым в трей
set.tray.sub|Двойной щелчок по значку возвращает окно
set.backup|Резервные копии и журналы
set.backupDir|Папка резервных копий
set.change|Изменить
set.open|Открыть
set.resetDefault|Сбросить
set.keep|Хранить копий
set.keep5|5
set.keep10|10
set.keep20|20
set.forever|Бессрочно
set.logDays|Хранить журналы
set.days7|7 дн
set.days30|30 дн
set.days90|90 дн
set.clean|Очистка
set.delMode|Способ удаления
set.recycle|В корзину
set.delete|Удалять сразу
set.delMode.sub|Корзина обратима, прямое удаление освобождает место окончательно
set.look|Оформление
set.theme|Тема
set.theme.light|Светлая
set.theme.dark|Тёмная
set.theme.system|Как в системе
set.theme.sub|Применяется сразу, без перезапуска
set.anim|Анимации
set.anim.sub|Отключает анимацию ползунков и переключателей, быстрее на слабых ПК
set.maint|Обслуживание
set.resetAll|Сброс настроек
set.openLogs|Открыть логи
set.resetAll.sub|Сбрасывает только эту страницу; копии и журналы сохраняются
set.foot|Настройки применяются сразу
set.save|Сохранить настройки
set.saved|Сохранено · применится при следующем запуске
set.saveFail|Не удалось сохранить, запустите от имени администратора
set.pickDir|Выберите папку для копий автозапуска
set.confirm.title|Сброс настроек
set.confirm.body|Автозапуск, папка копий, хранение, дни журналов, способ удаления, анимации и тема вернутся к заводским.
set.confirm.ok|Сбросить");
        }
    }
}
