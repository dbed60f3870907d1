#!/usr/bin/env python3
"""
Stand-in (README.md, stubs/foodshop) for FoodShop's sending side: the window messages FoodShop posts
to mivaNix's form, such as 2524 (UM_AUTO_RECEIPT_FILTER_SETTING), 2925 (UM_SET_DEFAULT_FILTER_ITEM)
and 2924 (UM_EXIT_HHD). Under Mono a posted window message is an X ClientMessage
"_SWF_PostMessageAtom" sent to the form's top-level window, carrying the form's handle (its client
window, the top-level's first child) and the message. Usage: post_message.py MESSAGE [WINDOW...];
without windows it posts to each top-level window titled as mivaNix's form (Mono leaves an earlier
one of that title behind when it makes the window anew), reading each window's name with xdotool,
whose search would match the title's bytes as Latin-1. DISPLAY names mivaNix's X display.
"""
import ctypes
import subprocess
import sys

TITLE = "영수증 설정"
CLIENT_MESSAGE = 33

x11 = ctypes.CDLL("libX11.so.6")
x11.XOpenDisplay.restype = ctypes.c_void_p
x11.XOpenDisplay.argtypes = [ctypes.c_char_p]
x11.XInternAtom.restype = ctypes.c_ulong
x11.XInternAtom.argtypes = [ctypes.c_void_p, ctypes.c_char_p, ctypes.c_int]
x11.XQueryTree.argtypes = [ctypes.c_void_p, ctypes.c_ulong, ctypes.POINTER(ctypes.c_ulong), ctypes.POINTER(ctypes.c_ulong),
                           ctypes.POINTER(ctypes.POINTER(ctypes.c_ulong)), ctypes.POINTER(ctypes.c_uint)]
x11.XFree.argtypes = [ctypes.c_void_p]
x11.XSendEvent.argtypes = [ctypes.c_void_p, ctypes.c_ulong, ctypes.c_int, ctypes.c_long, ctypes.c_void_p]
x11.XFlush.argtypes = [ctypes.c_void_p]
x11.XCloseDisplay.argtypes = [ctypes.c_void_p]
# a window that has gone since it was listed (BadWindow) is passed over, not the end of the program
IGNORE_ERRORS = ctypes.CFUNCTYPE(ctypes.c_int, ctypes.c_void_p, ctypes.c_void_p)(lambda display, error: 0)
x11.XSetErrorHandler(IGNORE_ERRORS)


def post(display, window, message):
    root, parent, children, count = ctypes.c_ulong(), ctypes.c_ulong(), ctypes.POINTER(ctypes.c_ulong)(), ctypes.c_uint()
    if not x11.XQueryTree(display, window, ctypes.byref(root), ctypes.byref(parent), ctypes.byref(children), ctypes.byref(count)) or count.value == 0:
        return
    client = children[0]
    x11.XFree(children)
    # XClientMessageEvent as 24 longs: type, serial, send_event, display, window, message_type, format, data.l[5]
    event = (ctypes.c_long * 24)()
    event[0], event[4], event[5], event[6] = CLIENT_MESSAGE, window, x11.XInternAtom(display, b"_SWF_PostMessageAtom", 0), 32
    event[7], event[8] = client, message
    x11.XSendEvent(display, window, 0, 0, event)


def xdotool(*args):
    return subprocess.run(("xdotool",) + args, capture_output=True, text=True).stdout.strip()


def main(args):
    message = int(args[0])
    windows = args[1:] or [w for w in xdotool("search", "--maxdepth", "1", "--name", ".").split() if xdotool("getwindowname", w) == TITLE]
    display = x11.XOpenDisplay(None)
    for window in windows:
        post(display, int(window), message)
    x11.XFlush(display)
    x11.XCloseDisplay(display)


if __name__ == "__main__":
    main(sys.argv[1:])
