/* Stand-in for gdi32.dll's GetDeviceCaps as PrintCF.GetPixels calls it: HORZSIZE (4) and HORZRES (8)
   are the X display's (DISPLAY) width in millimetres and pixels; the device context
   is not looked at. Other indexes, or no display, give 0. */
#include <X11/Xlib.h>

#define HORZSIZE 4
#define HORZRES 8

int GetDeviceCaps(void *hdc, int index)
{
    Display *display = XOpenDisplay(NULL);
    int value = 0;
    if (display == NULL)
        return 0;
    if (index == HORZSIZE)
        value = DisplayWidthMM(display, DefaultScreen(display));
    else if (index == HORZRES)
        value = DisplayWidth(display, DefaultScreen(display));
    XCloseDisplay(display);
    return value;
}
