/*
 * Stand-in (README.md, stubs/win32) for user32's SendMessageTimeout. The receiving window is
 * FoodShop's, which is not here: a WM_COPYDATA message is appended to the file named by the
 * setting WIN32_STUB_COPYDATA_FILE, one line a message: hwnd, dwData and the string, separated by
 * tabs, with \, \r and \n in the string written as \\, \r and \n. The message counts as handled.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define WM_COPYDATA 0x004A

typedef struct {
    intptr_t dwData;
    int cbData;
    const char *lpData;
} COPYDATASTRUCT;

intptr_t SendMessageTimeout(intptr_t hwnd, unsigned msg, intptr_t wparam, const COPYDATASTRUCT *data,
                            unsigned flags, unsigned timeout, uintptr_t *result)
{
    const char *path = getenv("WIN32_STUB_COPYDATA_FILE");
    FILE *f;
    const char *p;

    if (result != NULL)
        *result = 0;
    if (msg != WM_COPYDATA || path == NULL || (f = fopen(path, "ab")) == NULL)
        return 0;
    fprintf(f, "%ld\t%ld\t", (long)hwnd, (long)data->dwData);
    for (p = data->lpData ? data->lpData : ""; *p; p++) {
        if (*p == '\\')
            fputs("\\\\", f);
        else if (*p == '\n')
            fputs("\\n", f);
        else if (*p == '\r')
            fputs("\\r", f);
        else
            fputc(*p, f);
    }
    fputc('\n', f);
    fclose(f);
    if (result != NULL)
        *result = 1;
    return 1;
}
