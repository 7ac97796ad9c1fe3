/*
 * Stand-in for the user32.dll and gdi32.dll entry points the program P/Invokes (Windows only),
 * built as libwin32host.so and mapped in for Mono by src/App.config. Plain behaviour:
 * - no other windows exist: FindWindow finds none; window calls that have no meaning here
 *   (ShowWindowAsync, SetForegroundWindow, ReleaseCapture) succeed, SendMessage returns 0;
 * - AddFontMemResourceEx counts the fonts in the data and hands out a fresh non-zero handle;
 * - the clipboard lives in this process's memory: Open/Empty/Set/Close keep (format, handle)
 *   pairs, taking ownership of the handles as Windows does; RegisterClipboardFormat gives each
 *   name its own id from 0xC000;
 * - DCs and bitmaps are small objects of this library; BitBlt copies pixels
 *   (as SRCCOPY) between two of its DCs and does nothing for DCs it did not make (e.g. GDI+'s).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef int BOOL;

enum { OBJ_DC = 1, OBJ_BITMAP };

struct gdiobj {
    int kind;
    int width, height;
    uint32_t *bits;          /* bitmap pixels */
    struct gdiobj *selected; /* bitmap selected into a DC */
    struct gdiobj *next;
};

static struct gdiobj *objects;

static struct gdiobj *new_obj(int kind)
{
    struct gdiobj *o = calloc(1, sizeof *o);
    if (!o)
        return NULL;
    o->kind = kind;
    o->next = objects;
    objects = o;
    return o;
}

static struct gdiobj *find_obj(void *h, int kind)
{
    struct gdiobj *o;
    for (o = objects; o; o = o->next)
        if (o == h && o->kind == kind)
            return o;
    return NULL;
}

static BOOL delete_obj(void *h, int kind)
{
    struct gdiobj **p, *o;
    for (p = &objects; *p; p = &(*p)->next) {
        if (*p == h && (*p)->kind == kind) {
            o = *p;
            *p = o->next;
            for (struct gdiobj *dc = objects; dc; dc = dc->next)
                if (dc->selected == o)
                    dc->selected = NULL;
            free(o->bits);
            free(o);
            return 1;
        }
    }
    return 0;
}

/* ---- user32: windows ---- */

void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    return NULL;
}

BOOL ShowWindowAsync(void *hWnd, int nCmdShow)
{
    return 1;
}

BOOL SetForegroundWindow(void *hWnd)
{
    return 1;
}

BOOL ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int Msg, int wParam, int lParam)
{
    return 0;
}

/* ---- user32: clipboard ---- */

#define MAX_FORMATS 64

static int clipboard_open;
static struct { unsigned format; void *data; } clip[MAX_FORMATS];
static int clip_count;
static char *format_names[MAX_FORMATS];
static int format_count;

static void release_clip_data(unsigned format, void *data)
{
    if (format == 2 /* CF_BITMAP */)
        delete_obj(data, OBJ_BITMAP);
    else
        free(data); /* global memory (Marshal.AllocHGlobal is malloc under Mono) */
}

BOOL OpenClipboard(void *hWndNewOwner)
{
    if (clipboard_open)
        return 0;
    clipboard_open = 1;
    return 1;
}

BOOL EmptyClipboard(void)
{
    if (!clipboard_open)
        return 0;
    for (int i = 0; i < clip_count; i++)
        release_clip_data(clip[i].format, clip[i].data);
    clip_count = 0;
    return 1;
}

unsigned RegisterClipboardFormat(const char *lpszFormatName)
{
    int i;
    if (!lpszFormatName || !*lpszFormatName)
        return 0;
    for (i = 0; i < format_count; i++)
        if (strcasecmp(format_names[i], lpszFormatName) == 0)
            return 0xC000 + i;
    if (format_count == MAX_FORMATS || !(format_names[format_count] = strdup(lpszFormatName)))
        return 0;
    return 0xC000 + format_count++;
}

void *SetClipboardData(unsigned uFormat, void *hMem)
{
    int i;
    if (!clipboard_open)
        return NULL;
    for (i = 0; i < clip_count && clip[i].format != uFormat; i++)
        ;
    if (i == MAX_FORMATS)
        return NULL;
    if (i < clip_count) {
        if (clip[i].data != hMem)
            release_clip_data(uFormat, clip[i].data);
    } else {
        clip_count++;
    }
    clip[i].format = uFormat;
    clip[i].data = hMem;
    return hMem;
}

BOOL CloseClipboard(void)
{
    if (!clipboard_open)
        return 0;
    clipboard_open = 0;
    return 1;
}

/* ---- gdi32 ---- */

static uintptr_t font_handles;

void *AddFontMemResourceEx(void *pbFont, uint32_t cbFont, void *pdv, uint32_t *pcFonts)
{
    const unsigned char *p = pbFont;
    uint32_t count = 1;
    if (!p || cbFont < 12 || !pcFonts)
        return NULL;
    /* A TrueType collection ("ttcf") says how many fonts it holds; any other font file is one. */
    if (memcmp(p, "ttcf", 4) == 0)
        count = (uint32_t)p[8] << 24 | (uint32_t)p[9] << 16 | (uint32_t)p[10] << 8 | p[11];
    *pcFonts = count;
    return (void *)++font_handles;
}

void *CreateCompatibleDC(void *hdc)
{
    return new_obj(OBJ_DC);
}

BOOL DeleteDC(void *hdc)
{
    return delete_obj(hdc, OBJ_DC);
}

void *CreateCompatibleBitmap(void *hdc, int nWidth, int nHeight)
{
    struct gdiobj *o;
    if (nWidth <= 0 || nHeight <= 0)
        return NULL;
    o = new_obj(OBJ_BITMAP);
    if (!o)
        return NULL;
    o->bits = calloc((size_t)nWidth * nHeight, sizeof(uint32_t));
    if (!o->bits) {
        delete_obj(o, OBJ_BITMAP);
        return NULL;
    }
    o->width = nWidth;
    o->height = nHeight;
    return o;
}

void *SelectObject(void *hdc, void *hgdiobj)
{
    struct gdiobj *dc = find_obj(hdc, OBJ_DC), *bmp = find_obj(hgdiobj, OBJ_BITMAP), *old;
    if (!dc || !bmp)
        return NULL;
    old = dc->selected;
    dc->selected = bmp;
    return old;
}

BOOL DeleteObject(void *hObject)
{
    return delete_obj(hObject, OBJ_BITMAP);
}

BOOL BitBlt(void *hdc, int x, int y, int cx, int cy, void *hdcSrc, int x1, int y1, uint32_t rop)
{
    struct gdiobj *dc = find_obj(hdc, OBJ_DC), *src = find_obj(hdcSrc, OBJ_DC);
    struct gdiobj *d, *s;
    if (!dc || !src || !dc->selected || !src->selected)
        return 1; /* a DC of another library: nothing this library can draw */
    d = dc->selected;
    s = src->selected;
    for (int j = 0; j < cy; j++)
        for (int i = 0; i < cx; i++)
            if (x + i >= 0 && x + i < d->width && y + j >= 0 && y + j < d->height &&
                x1 + i >= 0 && x1 + i < s->width && y1 + j >= 0 && y1 + j < s->height)
                d->bits[(y + j) * d->width + x + i] = s->bits[(y1 + j) * s->width + x1 + i];
    return 1;
}
