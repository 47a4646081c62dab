/* Stands in for Windows' gdi32.dll as Ixtevik.Common calls it: display device contexts (CreateDC,
   GetDeviceCaps, DeleteDC) reporting the system DPI, 96 until a caller sets another. */
#include <stdint.h>

enum { LOGPIXELSX = 88, LOGPIXELSY = 90, MAX = 32 };

static int32_t system_dpi_x = 96, system_dpi_y = 96;
static int dc_open[MAX];   /* HDC = index + 1 */

static int dc_index(void *hdc)
{
    intptr_t i = (intptr_t)hdc - 1;
    return i >= 0 && i < MAX && dc_open[i] ? (int)i : -1;
}

/* Only the display driver ("DISPLAY", any case) is known here. */
void *CreateDCW(const uint16_t *driver, const uint16_t *device, const uint16_t *output, const void *devmode)
{
    static const char display[] = "DISPLAY";
    (void)device; (void)output; (void)devmode;
    for (int i = 0; i < 8; i++) {
        uint16_t c = driver ? driver[i] : 0;
        if ((c >= 'a' && c <= 'z' ? c - 32 : c) != (uint16_t)display[i]) return 0;
    }
    for (int i = 0; i < MAX; i++)
        if (!dc_open[i]) { dc_open[i] = 1; return (void *)(intptr_t)(i + 1); }
    return 0;
}

int32_t GetDeviceCaps(void *hdc, int32_t index)
{
    if (dc_index(hdc) < 0) return 0;
    return index == LOGPIXELSX ? system_dpi_x : index == LOGPIXELSY ? system_dpi_y : 0;
}

int32_t DeleteDC(void *hdc)
{
    int i = dc_index(hdc);
    if (i < 0) return 0;
    dc_open[i] = 0;
    return 1;
}

/* The user signs in with another system DPI; how many display DCs are open. */
void stub_set_system_dpi(int32_t dpi_x, int32_t dpi_y) { system_dpi_x = dpi_x; system_dpi_y = dpi_y; }

int32_t stub_open_dcs(void)
{
    int n = 0;
    for (int i = 0; i < MAX; i++) n += dc_open[i];
    return n;
}
