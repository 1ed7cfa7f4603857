using System;

namespace DiskMate
{
    // pnputil /enum-drivers 列出的一个驱动包。
    public class DriverPkg
    {
        public string Inf, Original, RawVersion;
        public DateTime Date = DateTime.MinValue;
        public Version Ver = new Version(0, 0, 0, 0);
    }
}
