/*
 * Plain data holder for one cleanable entry found by a scan; strings default to empty and Targets
 * to an empty array so readers need no null checks.
 */
using System.Security.Principal;
using System.Windows.Forms;

namespace DiskMate
{
    // 扫描出的一条可清理项。
    public class CleanItem
    {
        public string Key = "";
        public string CatKey = "";
        public string Name = "";
        public string Category = "";
        public string[] Targets = new string[0];
        public string Note = "";
        public string Kind = "dir";
        public int Count;
        public long Size;
        public int Risk;
        public string Impact = "";
        public string Advice = "";
        public bool Checked;
    }
}
