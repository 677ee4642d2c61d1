/*
 * Stand-in for the three user32.dll calls that Program imports, on the X display: a window
 * handle is the X window id, and a window's title is its WM_NAME.
 */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

static Display *display;

/* A failed request (such as focusing a window that is not viewable) is ignored, as on Windows. */
static int ignore_error(Display *d, XErrorEvent *e)
{
    return 0;
}

static Display *open_display(void)
{
    if (!display) {
        display = XOpenDisplay(NULL);
        XSetErrorHandler(ignore_error);
    }
    return display;
}

static Window find_by_name(Window parent, const char *title)
{
    Window root, up, *children, found = 0;
    unsigned int count, i;
    char *name;

    if (XFetchName(display, parent, &name)) {
        int same = strcmp(name, title) == 0;
        XFree(name);
        if (same)
            return parent;
    }
    if (!XQueryTree(display, parent, &root, &up, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++)
        found = find_by_name(children[i], title);
    if (children)
        XFree(children);
    return found;
}

/* The class name is not looked at: Program passes none. */
void *FindWindow(const char *class_name, const char *title)
{
    if (!title || !open_display())
        return 0;
    return (void *)find_by_name(DefaultRootWindow(display), title);
}

/* Every show command maps and raises the window: Program asks only for SW_SHOWNORMAL. */
void *ShowWindow(void *hwnd, int show)
{
    if (!open_display())
        return 0;
    XMapRaised(display, (Window)hwnd);
    XSync(display, False);
    return 0;
}

int SetForegroundWindow(void *hwnd)
{
    if (!open_display())
        return 0;
    XRaiseWindow(display, (Window)hwnd);
    XSetInputFocus(display, (Window)hwnd, RevertToParent, CurrentTime);
    XSync(display, False);
    return 1;
}
