/* Stands in for the few Windows DLL functions that DiskMate calls on its main paths and that Mono
 * does not provide on Linux: kernel32 GlobalMemoryStatusEx / GetTickCount64 (home page, Hardware.cs),
 * user32 SendMessageW (Native.SetCue: the input hint; the page paints its own, so this does nothing),
 * psapi EmptyWorkingSet (game fix "trim memory": Linux has no per-process trim, so it only succeeds).
 * Built by stubs/build.sh into libdiskmate-native.so and mapped by the <dllmap> lines of dllmap.xml
 * in the Mono config copy that MONO_CONFIG points at. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef struct {
    uint32_t Length, MemoryLoad;
    uint64_t TotalPhys, AvailPhys, TotalPageFile, AvailPageFile, TotalVirtual, AvailVirtual, AvailExtendedVirtual;
} MEMORYSTATUSEX;

/* Reads MemTotal, MemAvailable, SwapTotal, SwapFree (kB) from /proc/meminfo. */
int GlobalMemoryStatusEx(MEMORYSTATUSEX *st)
{
    char key[64];
    unsigned long long kb, total = 0, avail = 0, swapTotal = 0, swapFree = 0;
    FILE *f = fopen("/proc/meminfo", "r");
    if (!f || !st) { if (f) fclose(f); return 0; }
    while (fscanf(f, "%63s %llu kB\n", key, &kb) == 2) {
        if (!strcmp(key, "MemTotal:")) total = kb;
        else if (!strcmp(key, "MemAvailable:")) avail = kb;
        else if (!strcmp(key, "SwapTotal:")) swapTotal = kb;
        else if (!strcmp(key, "SwapFree:")) swapFree = kb;
    }
    fclose(f);
    if (total == 0) return 0;
    st->TotalPhys = total * 1024; st->AvailPhys = avail * 1024;
    st->TotalPageFile = (total + swapTotal) * 1024; st->AvailPageFile = (avail + swapFree) * 1024;
    st->TotalVirtual = st->TotalPhys; st->AvailVirtual = st->AvailPhys; st->AvailExtendedVirtual = 0;
    st->MemoryLoad = (uint32_t)((200 * (total - avail) + total) / (2 * total));  /* round(100*(total-avail)/total) */
    return 1;
}

/* Milliseconds since boot. */
uint64_t GetTickCount64(void)
{
    struct timespec ts;
    if (clock_gettime(CLOCK_BOOTTIME, &ts) != 0) clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u;
}

/* No window messages here: every message is "not handled". */
intptr_t SendMessageW(void *hwnd, int msg, intptr_t wParam, void *lParam)
{
    (void)hwnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}

/* Nothing to trim per process on Linux: report success. */
int EmptyWorkingSet(void *process)
{
    (void)process;
    return 1;
}
