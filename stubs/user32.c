/* Stands in for Windows' user32.dll as Ixtevik.Common calls it: the clipboard (a bitmap handle), the
   clipboard viewer chain, SendMessage to window procedures, and the monitors (rectangles and DPI). */
#include <errno.h>
#include <stdint.h>

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { uint32_t size; RECT monitor, work; uint32_t flags; } MONITORINFO;
typedef struct { int32_t x, y; } POINT;
typedef intptr_t (*WNDPROC)(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam);
typedef int32_t (*MONITORENUMPROC)(void *hmonitor, void *hdc, RECT *rect, intptr_t data);

enum { CF_BITMAP = 2, WM_CHANGECBCHAIN = 0x030D, MAX = 32, MONITORINFOF_PRIMARY = 1 };
enum { ERROR_ACCESS_DENIED = 5, ERROR_INVALID_PARAMETER = 87, ERROR_INVALID_WINDOW_HANDLE = 1400,
       ERROR_INVALID_MONITOR_HANDLE = 1461, ERROR_CLIPBOARD_NOT_OPEN = 1418 };

static void *clipboard_bitmap, *clipboard_owner;  /* CF_BITMAP data; window that has it open */
static int clipboard_open;
static void *chain[MAX];                            /* viewer chain, first viewer first */
static int chain_count;
static struct { void *hwnd; WNDPROC proc; } windows[MAX];
static int window_count;
/* One 1920x1080 monitor at 96 DPI until a caller sets others. */
static struct { RECT rect; uint32_t dpi_x, dpi_y; } monitors[MAX] = { { { 0, 0, 1920, 1080 }, 96, 96 } };
static int monitor_count = 1;

/* ---- clipboard ---- */

int32_t OpenClipboard(void *hwnd)
{
    if (clipboard_open && clipboard_owner != hwnd) { errno = ERROR_ACCESS_DENIED; return 0; }
    clipboard_open = 1;
    clipboard_owner = hwnd;
    return 1;
}

int32_t CloseClipboard(void)
{
    if (!clipboard_open) { errno = ERROR_CLIPBOARD_NOT_OPEN; return 0; }
    clipboard_open = 0;
    return 1;
}

void *GetClipboardData(uint32_t format)
{
    if (!clipboard_open) { errno = ERROR_CLIPBOARD_NOT_OPEN; return 0; }
    return format == CF_BITMAP ? clipboard_bitmap : 0;
}

int32_t EmptyClipboard(void)
{
    if (!clipboard_open) { errno = ERROR_CLIPBOARD_NOT_OPEN; return 0; }
    clipboard_bitmap = 0;
    return 1;
}

/* Another program copies a bitmap (a bitmap handle, as Image.GetHbitmap makes it) to the clipboard. */
void stub_set_clipboard_bitmap(void *hbitmap) { clipboard_bitmap = hbitmap; }
void *stub_clipboard_bitmap(void) { return clipboard_bitmap; }

/* ---- windows and messages ---- */

/* Gives a window handle the procedure that SendMessage delivers to. */
void stub_set_window_proc(void *hwnd, WNDPROC proc)
{
    for (int i = 0; i < window_count; i++)
        if (windows[i].hwnd == hwnd) { windows[i].proc = proc; return; }
    if (window_count < MAX) { windows[window_count].hwnd = hwnd; windows[window_count++].proc = proc; }
}

intptr_t SendMessageW(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    for (int i = 0; i < window_count; i++)
        if (windows[i].hwnd == hwnd && windows[i].proc) return windows[i].proc(hwnd, msg, wparam, lparam);
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}

/* ---- clipboard viewer chain ---- */

/* Puts the window first in the chain and returns the viewer that was first (its next viewer). */
void *SetClipboardViewer(void *hwnd)
{
    if (chain_count == MAX) { errno = ERROR_INVALID_PARAMETER; return 0; }
    void *next = chain_count ? chain[0] : 0;
    for (int i = chain_count++; i > 0; i--) chain[i] = chain[i - 1];
    chain[0] = hwnd;
    return next;
}

/* Takes hwnd_remove out of the chain (its place goes to hwnd_next), then tells the first viewer. */
int32_t ChangeClipboardChain(void *hwnd_remove, void *hwnd_next)
{
    int i = 0;
    while (i < chain_count && chain[i] != hwnd_remove) i++;
    if (i == chain_count) { errno = ERROR_INVALID_WINDOW_HANDLE; return 0; }
    for (chain_count--; i < chain_count; i++) chain[i] = chain[i + 1];
    if (chain_count) SendMessageW(chain[0], WM_CHANGECBCHAIN, (intptr_t)hwnd_remove, (intptr_t)hwnd_next);
    return 1;
}

/* ---- monitors: handle = index + 1; the primary monitor has its top-left corner at (0,0) ---- */

static int monitor_index(void *hmonitor)
{
    intptr_t i = (intptr_t)hmonitor - 1;
    return i >= 0 && i < monitor_count ? (int)i : -1;
}

static int primary_index(void)
{
    for (int i = 0; i < monitor_count; i++)
        if (monitors[i].rect.left == 0 && monitors[i].rect.top == 0) return i;
    return monitor_count ? 0 : -1;
}

/* The monitor sharing most area with r; when none does, the flags pick none (0), the primary (1)
   or the nearest (2). */
static void *monitor_from_rect(RECT r, uint32_t flags)
{
    int64_t best_area = 0, best_dist = INT64_MAX;
    int best = -1, nearest = -1;
    for (int i = 0; i < monitor_count; i++) {
        RECT m = monitors[i].rect;
        int64_t w = (int64_t)(r.right < m.right ? r.right : m.right) - (r.left > m.left ? r.left : m.left);
        int64_t h = (int64_t)(r.bottom < m.bottom ? r.bottom : m.bottom) - (r.top > m.top ? r.top : m.top);
        if (w > 0 && h > 0 && w * h > best_area) { best_area = w * h; best = i; }
        int64_t dx = w < 0 ? -w : 0, dy = h < 0 ? -h : 0;
        if (dx * dx + dy * dy < best_dist) { best_dist = dx * dx + dy * dy; nearest = i; }
    }
    if (best < 0) best = flags == 2 ? nearest : flags == 1 ? primary_index() : -1;
    return (void *)(intptr_t)(best + 1);
}

void *MonitorFromRect(const RECT *rect, uint32_t flags)
{
    RECT r = *rect;
    if (r.right <= r.left) r.right = r.left + 1;   /* an empty rectangle counts as its corner point */
    if (r.bottom <= r.top) r.bottom = r.top + 1;
    return monitor_from_rect(r, flags);
}

void *MonitorFromPoint(POINT pt, uint32_t flags)
{
    RECT r = { pt.x, pt.y, pt.x + 1, pt.y + 1 };
    return monitor_from_rect(r, flags);
}

/* Calls proc for every monitor with its rectangle, until proc returns 0. */
int32_t EnumDisplayMonitors(void *hdc, const RECT *clip, MONITORENUMPROC proc, intptr_t data)
{
    (void)clip;
    for (int i = 0; i < monitor_count; i++) {
        RECT r = monitors[i].rect;
        if (!proc((void *)(intptr_t)(i + 1), hdc, &r, data)) return 0;
    }
    return 1;
}

int32_t GetMonitorInfoW(void *hmonitor, MONITORINFO *info)
{
    int i = monitor_index(hmonitor);
    if (i < 0) { errno = ERROR_INVALID_MONITOR_HANDLE; return 0; }
    if (info->size < sizeof(MONITORINFO)) { errno = ERROR_INVALID_PARAMETER; return 0; }
    info->monitor = info->work = monitors[i].rect;
    info->flags = i == primary_index() ? MONITORINFOF_PRIMARY : 0;
    return 1;
}

/* Effective DPI of a monitor, for the shcore stand-in's GetDpiForMonitor. */
int32_t stub_monitor_dpi(void *hmonitor, uint32_t *dpi_x, uint32_t *dpi_y)
{
    int i = monitor_index(hmonitor);
    if (i < 0) return 0;
    *dpi_x = monitors[i].dpi_x;
    *dpi_y = monitors[i].dpi_y;
    return 1;
}

/* The display settings change: remove all monitors, or add one; returns its handle. */
void stub_clear_monitors(void) { monitor_count = 0; }

void *stub_add_monitor(int32_t left, int32_t top, int32_t right, int32_t bottom, uint32_t dpi_x, uint32_t dpi_y)
{
    if (monitor_count == MAX) return 0;
    monitors[monitor_count].rect = (RECT){ left, top, right, bottom };
    monitors[monitor_count].dpi_x = dpi_x;
    monitors[monitor_count].dpi_y = dpi_y;
    return (void *)(intptr_t)++monitor_count;
}
