/*
 * Stand-in for user32.dll, which cannot be had on this machine: only the three calls the suite
 * makes (RegisterWindowMessage, FindWindow, PostMessage), built as libuser32.so for Mono.
 *
 * The windows are the X windows that Mono's WinForms creates on the display: a window's caption
 * is the X name of a top-level window whose first child is the window's handle, and Mono's X11
 * driver turns a ClientMessage of type _SWF_PostMessageAtom into a posted window message.
 * Without a display, FindWindow finds nothing and PostMessage posts nothing.
 */
#include <X11/Xlib.h>
#include <string.h>

/* Registered messages lie in 0xC000..0xFFFF; the same name gives the same id in every process. */
unsigned int RegisterWindowMessage(const char *name)
{
    unsigned int hash = 2166136261u;

    if (name == NULL)
        return 0;
    for (; *name != '\0'; name++)
    {
        hash ^= (unsigned char)*name;
        hash *= 16777619u;
    }
    return 0xC000u + hash % 0x4000u;
}

/* A window may go away while it is looked at; such errors are not fatal here. */
static int ignore_error(Display *display, XErrorEvent *error)
{
    return 0;
}

/* Searches from the top of the stacking order down, so the newest of two windows is found. */
static Window find_named(Display *display, Window parent, const char *name)
{
    Window root, up, *children = NULL, found = 0;
    unsigned int count, i;

    if (!XQueryTree(display, parent, &root, &up, &children, &count))
        return 0;
    for (i = count; i-- > 0 && found == 0;)
    {
        char *window_name = NULL;

        if (XFetchName(display, children[i], &window_name) && window_name != NULL)
        {
            if (strcmp(window_name, name) == 0)
            {
                Window inner_root, inner_up, *inner = NULL;
                unsigned int inner_count;

                if (XQueryTree(display, children[i], &inner_root, &inner_up, &inner, &inner_count) && inner_count > 0)
                    found = inner[0];
                if (inner != NULL)
                    XFree(inner);
            }
            XFree(window_name);
        }
        if (found == 0)
            found = find_named(display, children[i], name);
    }
    if (children != NULL)
        XFree(children);
    return found;
}

void *FindWindow(const char *class_name, const char *window_name)
{
    Display *display;
    XErrorHandler previous;
    Window found;

    if (window_name == NULL || (display = XOpenDisplay(NULL)) == NULL)
        return NULL;
    previous = XSetErrorHandler(ignore_error);
    found = find_named(display, DefaultRootWindow(display), window_name);
    XSync(display, False);
    XSetErrorHandler(previous);
    XCloseDisplay(display);
    return (void *)found;
}

int PostMessage(void *window, unsigned int message, void *w_param, void *l_param)
{
    Display *display;
    XErrorHandler previous;
    XEvent event;
    Status sent;

    if (window == NULL || (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)window;
    event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)window;
    event.xclient.data.l[1] = (long)message;
    event.xclient.data.l[2] = (long)w_param;
    event.xclient.data.l[3] = (long)l_param;
    previous = XSetErrorHandler(ignore_error);
    sent = XSendEvent(display, (Window)window, False, NoEventMask, &event);
    XSync(display, False);
    XSetErrorHandler(previous);
    XCloseDisplay(display);
    return sent != 0;
}
