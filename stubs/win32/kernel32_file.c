/*
 * Stand-in (README.md, stubs/win32) for kernel32's file calls: CreateFile, WriteFile, CloseHandle.
 * A mailslot name \\.\mailslot\NAME opens, for appending, the file NAME in the folder named by
 * the setting WIN32_STUB_MAILSLOT_DIR (a file descriptor as handle): that file is the reading end
 * of the mailslot (FoodShop's, for FoodShop's mailslot). Any other name opens that path, under
 * Mono through Mono's own file opening (kernel32_mono.c) so that a FileStream takes the handle.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

intptr_t MonoFileHandle(const char *path); /* kernel32_mono.c: a handle Mono's FileStream takes */

intptr_t CreateFile(const char *name, unsigned access, unsigned share, void *security,
                    unsigned creation, unsigned flags, void *template_file)
{
    char path[4096];
    const char *slot = strstr(name, "mailslot\\");
    int fd;

    if (slot != NULL) {
        const char *dir = getenv("WIN32_STUB_MAILSLOT_DIR");
        snprintf(path, sizeof path, "%s/%s", dir ? dir : ".", slot + strlen("mailslot\\"));
        fd = open(path, O_WRONLY | O_APPEND | O_CREAT, 0644);
    } else {
        intptr_t handle = MonoFileHandle(name);
        if (handle != -2)
            return handle;
        fd = open(name, O_WRONLY | O_CREAT, 0644);
    }
    return fd < 0 ? (intptr_t)-1 : (intptr_t)fd;
}

int WriteFile(intptr_t handle, const void *buffer, unsigned count, unsigned *written, void *overlapped)
{
    ssize_t n = write((int)handle, buffer, count);
    if (written != NULL)
        *written = n < 0 ? 0 : (unsigned)n;
    return n >= 0;
}

int CloseHandle(intptr_t handle)
{
    return close((int)handle) == 0;
}
