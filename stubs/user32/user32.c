/*
 * Stand-in for the Windows host API user32: the entry points that the code calls and that Mono
 * does not emulate on Linux.
 * Built with gcc by user32.targets into libuser32stub.so, which only the <dllentry> lines in
 * AuxControls.dll.config and Inspective.exe.config reach (a libuser32.so would catch every user32
 * import).
 * Mono's windows are X11 windows and their ids are the control handles, so WindowFromPoint and
 * SendMessage ask the X server (libX11, loaded when first needed): the main window's mouse wheel
 * filter can then hand the wheel to the control under the pointer, as on Windows. Text boxes keep
 * scroll position 0, and the scroll bar stays as the toolkit shows it.
 */

#include <dlfcn.h>
#include <string.h>

typedef struct { int x, y; } POINT;

/* The parts of Xlib used here. */
typedef unsigned long XID;
typedef struct {
	int type;
	unsigned long serial;
	int send_event;
	void *display;
	XID window;
	XID message_type;
	int format;
	long l[5];
} XClientMessageEvent;
typedef union { XClientMessageEvent xclient; long pad[24]; } XEvent;

static void *display;
static XID (*pDefaultRootWindow)(void *);
static int (*pQueryPointer)(void *, XID, XID *, XID *, int *, int *, int *, int *, unsigned int *);
static XID (*pInternAtom)(void *, const char *, int);
static int (*pSendEvent)(void *, XID, int, long, XEvent *);
static int (*pFlush)(void *);

/* Opens a second connection to the display that Mono draws on (DISPLAY). */
static int OpenDisplay(void)
{
	if (display)
		return 1;
	void *x11 = dlopen("libX11.so.6", RTLD_NOW);
	void *(*pOpenDisplay)(const char *) = x11 ? dlsym(x11, "XOpenDisplay") : 0;
	if (!pOpenDisplay)
		return 0;
	pDefaultRootWindow = dlsym(x11, "XDefaultRootWindow");
	pQueryPointer = dlsym(x11, "XQueryPointer");
	pInternAtom = dlsym(x11, "XInternAtom");
	pSendEvent = dlsym(x11, "XSendEvent");
	pFlush = dlsym(x11, "XFlush");
	display = pOpenDisplay(0);
	return display != 0;
}

/*
 * The innermost window under the mouse pointer. Mono gives the wheel message the coordinates of
 * the window that received it, not screen coordinates, so pt is not used: the pointer is where the
 * caller took pt from.
 */
void *WindowFromPoint(POINT pt)
{
	XID window, root, child;
	int rootX, rootY, x, y;
	unsigned int mask;
	if (!OpenDisplay())
		return 0;
	window = pDefaultRootWindow(display);
	while (pQueryPointer(display, window, &root, &child, &rootX, &rootY, &x, &y, &mask) && child)
		window = child;
	return (void *)window;
}

/*
 * Hands the message to Mono's message queue of the window, as Mono's own PostMessage does (a
 * client message of type _SWF_PostMessageAtom), and returns 0 at once.
 */
long SendMessage(void *hWnd, int msg, void *wParam, void *lParam)
{
	XEvent event;
	if (!OpenDisplay())
		return 0;
	memset(&event, 0, sizeof event);
	event.xclient.type = 33; /* ClientMessage */
	event.xclient.window = (XID)hWnd;
	event.xclient.message_type = pInternAtom(display, "_SWF_PostMessageAtom", 0);
	event.xclient.format = 32;
	event.xclient.l[0] = (long)hWnd;
	event.xclient.l[1] = msg;
	event.xclient.l[2] = (int)(long)wParam; /* WPARAM and LPARAM as the 32 bits that callers fill */
	event.xclient.l[3] = (int)(long)lParam;
	pSendEvent(display, (XID)hWnd, 0, 0, &event);
	pFlush(display);
	return 0;
}

/* Scroll position of a bar of the window: always the top. */
int GetScrollPos(void *hWnd, int nBar)
{
	return 0;
}

/* Returns the previous position (0); the toolkit's scroll bar is not moved. */
int SetScrollPos(void *hWnd, int nBar, int nPos, int bRedraw)
{
	return 0;
}

/* FALSE: the scroll bar is left as it is. */
int ShowScrollBar(void *hWnd, int wBar, int bShow)
{
	return 0;
}
