/*
 * A plain data record for an available update: version, download address, expected hash, notes,
 * date, size and source.
 */
namespace DiskMate {
    public class UpdateInfo {
        public string Version   = "";
        public string Url       = "";
        public string Sha256    = "";
        public string Notes     = "";
        public string Date      = "";
        public long   Size;
        public string Source    = "";
    }
}
