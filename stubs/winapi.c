/*
 * Stand-in for the Windows API (user32, kernel32, dwmapi) that the forms call through
 * DllImport, so that WhiteCapture runs under Mono on an X display. It is not Windows: it holds
 * only the functions the program calls, each doing on X what the program needs of it.
 * The build puts this one library beside the exe as libuser32.so, libkernel32.so and
 * libdwmapi.so, the names under which Mono looks up those DllImports.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/cursorfont.h>
#include <X11/keysym.h>
#include <ctype.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define WM_CLOSE 0x0010
#define WM_HOTKEY 0x0312

/* ---------- kernel32: GetPrivateProfileString ---------- */

static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Looks the key up in the INI file; returns a copy of the value, or NULL when the file, the
   section or the key is missing. */
static char *ini_value(const char *section, const char *key, const char *file)
{
    char path[4096], line[4096], *value = NULL;
    int in_section = 0;
    snprintf(path, sizeof path, "%s", file);
    for (char *p = path; *p; p++)
        if (*p == '\\') *p = '/';
    FILE *f = fopen(path, "r");
    if (!f) return NULL;
    while (!value && fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq;
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end) *end = 0;
            in_section = strcasecmp(trim(s + 1), section) == 0;
        } else if (in_section && (eq = strchr(s, '='))) {
            *eq = 0;
            if (strcasecmp(trim(s), key) == 0) value = strdup(trim(eq + 1));
        }
    }
    fclose(f);
    return value;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char *value = section && key && file ? ini_value(section, key, file) : NULL;
    const char *src = value ? value : def ? def : "";
    int n = 0;
    if (size <= 0) return 0;
    while (src[n] && n < size - 1) { ret[n] = src[n]; n++; }
    ret[n] = 0;
    free(value);
    return n;
}

static char *utf8_from_utf16(const uint16_t *s)
{
    size_t n = 0;
    if (!s) return NULL;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *o++ = c;
        else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 63); *o++ = 0x80 | (c & 63); }
        else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | (c >> 12 & 63); *o++ = 0x80 | (c >> 6 & 63); *o++ = 0x80 | (c & 63); }
    }
    *o = 0;
    return out;
}

int GetPrivateProfileStringW(const uint16_t *section, const uint16_t *key, const uint16_t *def,
                             uint16_t *ret, int size, const uint16_t *file)
{
    char *s = utf8_from_utf16(section), *k = utf8_from_utf16(key), *f = utf8_from_utf16(file);
    char *value = s && k && f ? ini_value(s, k, f) : NULL;
    int n = 0;
    free(s); free(k); free(f);
    if (size <= 0) { free(value); return 0; }
    if (!value) {
        while (def && def[n] && n < size - 1) { ret[n] = def[n]; n++; }
    } else {
        for (const unsigned char *p = (const unsigned char *)value; *p;) {
            uint32_t c = *p++;
            int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
            c &= more ? 0x3F >> more : 0x7F;
            while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 63);
            if (c >= 0x10000) {
                if (n + 2 > size - 1) break;
                ret[n++] = 0xD800 + ((c - 0x10000) >> 10);
                ret[n++] = 0xDC00 + ((c - 0x10000) & 0x3FF);
            } else {
                if (n + 1 > size - 1) break;
                ret[n++] = c;
            }
        }
    }
    ret[n] = 0;
    free(value);
    return n;
}

/* ---------- the X connection of the stand-in ---------- */

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int (*mono_error_handler)(Display *, XErrorEvent *);
static int x_error;

static int on_error(Display *d, XErrorEvent *e)
{
    if (d != dpy) return mono_error_handler ? mono_error_handler(d, e) : 0;
    x_error = e->error_code;
    return 0;
}

/* Runs the requests made so far; returns the first error they gave, 0 when none. */
static int x_sync(void)
{
    x_error = 0;
    mono_error_handler = XSetErrorHandler(on_error);
    XSync(dpy, False);
    XSetErrorHandler(mono_error_handler);
    return x_error;
}

/* ---------- user32: hot keys, messages ---------- */

struct hotkey { Window hwnd; int id; KeyCode code; unsigned int mods, lparam; };
static struct hotkey hotkeys[64];
static int hotkey_count;
static const unsigned int lock_masks[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

static Window closed[256]; /* windows already sent WM_CLOSE, skipped by FindWindow */
static int closed_count;

/* Posts a message to a Mono window: Mono's X11 driver reads this ClientMessage as PostMessage. */
static void post(Window hwnd, long msg, long wparam, long lparam)
{
    XEvent ev;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = hwnd;
    ev.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = hwnd;
    ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = wparam;
    ev.xclient.data.l[3] = lparam;
    XSendEvent(dpy, hwnd, False, NoEventMask, &ev);
    XFlush(dpy);
}

static void grab(const struct hotkey *h, int on)
{
    for (int i = 0; i < 4; i++) {
        if (on)
            XGrabKey(dpy, h->code, h->mods | lock_masks[i], DefaultRootWindow(dpy), False,
                     GrabModeAsync, GrabModeAsync);
        else
            XUngrabKey(dpy, h->code, h->mods | lock_masks[i], DefaultRootWindow(dpy));
    }
}

static void remove_hotkey(int i)
{
    grab(&hotkeys[i], 0);
    hotkeys[i] = hotkeys[--hotkey_count];
    XFlush(dpy);
}

static void *event_loop(void *arg)
{
    struct pollfd fd = { ConnectionNumber(dpy), POLLIN, 0 };
    (void)arg;
    for (;;) {
        pthread_mutex_lock(&lock);
        while (XPending(dpy)) {
            XEvent ev;
            XNextEvent(dpy, &ev);
            unsigned int state = ev.xkey.state & (ControlMask | ShiftMask | Mod1Mask);
            for (int i = hotkey_count - 1; i >= 0; i--) {
                struct hotkey *h = &hotkeys[i];
                if (ev.type == KeyPress && h->code == ev.xkey.keycode && h->mods == state)
                    post(h->hwnd, WM_HOTKEY, h->id, h->lparam);
                else if (ev.type == DestroyNotify && h->hwnd == ev.xdestroywindow.window)
                    remove_hotkey(i);
            }
        }
        pthread_mutex_unlock(&lock);
        poll(&fd, 1, 100);
    }
    return NULL;
}

/* Opens the stand-in's own X connection and starts its event thread; returns 0 with no display.
   Called with the lock held. */
static int connected(void)
{
    pthread_t thread;
    if (dpy) return 1;
    if (!(dpy = XOpenDisplay(NULL))) return 0;
    pthread_create(&thread, NULL, event_loop, NULL);
    return 1;
}

static KeySym keysym_of(unsigned int vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + (vk - 0x70);
    switch (vk) {
    case 0x1B: return XK_Escape;
    case 0x2C: return XK_Print;
    case 0x20: return XK_space;
    case 0x0D: return XK_Return;
    case 0x09: return XK_Tab;
    case 0x2D: return XK_Insert;
    case 0x2E: return XK_Delete;
    case 0x24: return XK_Home;
    case 0x23: return XK_End;
    case 0x21: return XK_Prior;
    case 0x22: return XK_Next;
    case 0x13: return XK_Pause;
    }
    return NoSymbol;
}

int RegisterHotKey(Window hwnd, int id, unsigned int modifiers, unsigned int vk)
{
    struct hotkey h = { hwnd, id, 0, 0, (vk << 16) | (modifiers & 7) };
    int ok = 0;
    pthread_mutex_lock(&lock);
    KeySym sym = keysym_of(vk);
    if (connected() && sym != NoSymbol && (h.code = XKeysymToKeycode(dpy, sym)) != 0
        && hotkey_count < 64) {
        h.mods = (modifiers & 1 ? Mod1Mask : 0) | (modifiers & 2 ? ControlMask : 0)
               | (modifiers & 4 ? ShiftMask : 0);
        ok = 1;
        for (int i = 0; i < hotkey_count; i++)
            if ((hotkeys[i].hwnd == hwnd && hotkeys[i].id == id)
                || (hotkeys[i].code == h.code && hotkeys[i].mods == h.mods))
                ok = 0;
        if (ok) {
            grab(&h, 1);
            XSelectInput(dpy, hwnd, StructureNotifyMask);
            if (x_sync()) {
                grab(&h, 0);
                x_sync();
                ok = 0;
            } else {
                hotkeys[hotkey_count++] = h;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int UnregisterHotKey(Window hwnd, int id)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < hotkey_count; i++)
        if (hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            remove_hotkey(i);
            ok = 1;
            break;
        }
    pthread_mutex_unlock(&lock);
    return ok;
}

long SendMessage(Window hwnd, unsigned int msg, int wparam, int lparam)
{
    pthread_mutex_lock(&lock);
    if (connected()) {
        post(hwnd, msg, wparam, lparam);
        if (msg == WM_CLOSE) closed[closed_count++ % 256] = hwnd;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

/* ---------- user32: windows ---------- */

/* A Mono form's top-level X window holds its client window, the form's Handle, as its only
   child. */
static Window form_handle(Window top)
{
    Window root, parent, *children = NULL, handle = top;
    unsigned int n = 0;
    if (XQueryTree(dpy, top, &root, &parent, &children, &n) && n == 1) handle = children[0];
    if (children) XFree(children);
    return handle;
}

Window GetForegroundWindow(void)
{
    Window root, child = 0;
    int rx, ry, wx, wy;
    unsigned int mask;
    pthread_mutex_lock(&lock);
    if (connected()) {
        XQueryPointer(dpy, DefaultRootWindow(dpy), &root, &child, &rx, &ry, &wx, &wy, &mask);
        if (child) child = form_handle(child);
    }
    pthread_mutex_unlock(&lock);
    return child;
}

/* A form's rectangle is that of its top-level X window, which may clip the client window. */
long GetWindowRect(Window hwnd, int *rect)
{
    XWindowAttributes a;
    Window root, parent, child, *children = NULL;
    unsigned int n;
    int x = 0, y = 0, ok = 0;
    pthread_mutex_lock(&lock);
    if (connected()) {
        mono_error_handler = XSetErrorHandler(on_error);
        x_error = 0;
        if (XQueryTree(dpy, hwnd, &root, &parent, &children, &n) && parent != root
            && form_handle(parent) == hwnd)
            hwnd = parent;
        if (children) XFree(children);
        ok = XGetWindowAttributes(dpy, hwnd, &a)
             && XTranslateCoordinates(dpy, hwnd, DefaultRootWindow(dpy), 0, 0, &x, &y, &child);
        XSetErrorHandler(mono_error_handler);
        ok = ok && !x_error;
    }
    pthread_mutex_unlock(&lock);
    if (!ok) return 0;
    rect[0] = x;
    rect[1] = y;
    rect[2] = x + a.width;
    rect[3] = y + a.height;
    return 1;
}

Window FindWindow(const char *class_name, const char *title)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int n = 0;
    (void)class_name;
    pthread_mutex_lock(&lock);
    if (title && connected()
        && XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &children, &n)) {
        Atom utf8 = XInternAtom(dpy, "UTF8_STRING", False);
        Atom net_wm_name = XInternAtom(dpy, "_NET_WM_NAME", False);
        for (unsigned int i = 0; i < n && !found; i++) {
            XTextProperty name;
            if (!XGetTextProperty(dpy, children[i], &name, net_wm_name) || name.encoding != utf8) {
                if (name.value) XFree(name.value);
                name.value = NULL;
                if (!XGetWMName(dpy, children[i], &name)) continue;
            }
            if (name.value && strcmp((const char *)name.value, title) == 0) {
                Window handle = form_handle(children[i]);
                int skip = 0;
                for (int k = 0; k < closed_count && k < 256; k++)
                    if (closed[k] == handle) skip = 1;
                if (!skip) found = handle;
            }
            if (name.value) XFree(name.value);
        }
        if (children) XFree(children);
    }
    pthread_mutex_unlock(&lock);
    return found;
}

/* X has no window styles: the value is kept for each window. */
static struct { Window hwnd; long value; } styles[256];
static int style_count;

int GetWindowLong(Window hwnd, int index)
{
    (void)index;
    for (int i = 0; i < style_count; i++)
        if (styles[i].hwnd == hwnd) return (int)styles[i].value;
    return 0;
}

int SetWindowLong(Window hwnd, int index, int value)
{
    int before = GetWindowLong(hwnd, index), i = 0;
    while (i < style_count && styles[i].hwnd != hwnd) i++;
    if (i == style_count) {
        if (style_count == 256) return before;
        style_count++;
    }
    styles[i].hwnd = hwnd;
    styles[i].value = value;
    return before;
}

Cursor LoadCursorFromFile(const char *file)
{
    Cursor cursor = 0;
    FILE *f = file ? fopen(file, "rb") : NULL;
    if (!f) return 0;
    fclose(f);
    pthread_mutex_lock(&lock);
    if (connected()) {
        cursor = XCreateFontCursor(dpy, XC_crosshair);
        XFlush(dpy);
    }
    pthread_mutex_unlock(&lock);
    return cursor;
}

/* ---------- user32: system settings ---------- */

static int mouse_speed = 10;

int SystemParametersInfo(int action, int param, intptr_t pv, int winini)
{
    (void)param; (void)winini;
    if (action == 112) { *(int *)pv = mouse_speed; return 1; } /* SPI_GETMOUSESPEED */
    if (action == 113) { mouse_speed = (int)pv; return 1; }   /* SPI_SETMOUSESPEED */
    return 0;
}

int GetSystemMetrics(int index)
{
    (void)index; /* SM_XVIRTUALSCREEN, SM_YVIRTUALSCREEN: the virtual screen starts at 0, 0 */
    return 0;
}

/* ---------- dwmapi ---------- */

int DwmIsCompositionEnabled(int *enabled)
{
    *enabled = 0; /* no compositor on this X display */
    return 0;
}
