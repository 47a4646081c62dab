/* Stands in for Windows' shcore.dll: GetDpiForMonitor, reading the monitor's effective DPI from the
   user32 stand-in (libuser32.so in the same folder), which keeps the monitors. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define E_INVALIDARG ((int32_t)0x80070057)
#define E_FAIL ((int32_t)0x80004005)

static int32_t (*monitor_dpi)(void *hmonitor, uint32_t *dpi_x, uint32_t *dpi_y);

int32_t GetDpiForMonitor(void *hmonitor, int32_t dpi_type, uint32_t *dpi_x, uint32_t *dpi_y)
{
    if (!monitor_dpi) {
        Dl_info self;
        char path[4096];
        if (!dladdr((void *)GetDpiForMonitor, &self) || !self.dli_fname) return E_FAIL;
        const char *slash = strrchr(self.dli_fname, '/');
        snprintf(path, sizeof path, "%.*slibuser32.so", slash ? (int)(slash - self.dli_fname + 1) : 0, self.dli_fname);
        void *user32 = dlopen(path, RTLD_LAZY);
        if (!user32 || !(monitor_dpi = (int32_t (*)(void *, uint32_t *, uint32_t *))dlsym(user32, "stub_monitor_dpi")))
            return E_FAIL;
    }
    /* Effective (0), angular (1) and raw (2) DPI: the stand-in's monitors have one DPI for all. */
    if (dpi_type < 0 || dpi_type > 2 || !dpi_x || !dpi_y) return E_INVALIDARG;
    return monitor_dpi(hmonitor, dpi_x, dpi_y) ? 0 : E_INVALIDARG;
}
