/*
 * Stand-in (README.md, stubs/baemin) for the Baemin PC program's app-to-app DLL that BaeminOrder
 * imports. Strings are UTF-16 (LPWStr), as the callbacks' marshalling has them. Settings:
 *   BAEMIN_STUB_ORDERS  the program's order source, a FIFO or a file; the program runs while it exists.
 *                       Each line written to it after InitializeService is one event, tab-separated:
 *                       ORDER no road-address address detail phone lat lon title quantity amount paytype memo
 *                       CHANGE no status        (the status-changed callback)
 *                       DISCONNECT              (the link drops: the disconnected callback)
 *   BAEMIN_STUB_KEY     the shop key it accepts (any other key: 401)
 *   BAEMIN_STUB_RECORD  the file where it records, one line each: INIT key result, FINALIZE,
 *                       NEW no callback-result, COMPLETED no, DELIVERY_STATUS no status rider text number
 */
#include <fcntl.h>
#include <stdarg.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef const uint16_t *wstr;
typedef int (*new_delivery_fn)(wstr, wstr, wstr, wstr, wstr, wstr, wstr, wstr, int, int, int, wstr);
typedef void (*status_changed_fn)(wstr, int);
typedef void (*disconnected_fn)(void);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static new_delivery_fn on_new_delivery;
static status_changed_fn on_status_changed;
static disconnected_fn on_disconnected;
static pthread_t reader;
static int reader_started, generation;

static const char *setting(const char *name)
{
    const char *v = getenv(name);
    return v ? v : "";
}

static void to_utf8(wstr s, char *out, size_t size)
{
    size_t n = 0;
    for (; s && *s && n + 4 < size; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | c >> 18; out[n++] = 0x80 | (c >> 12 & 0x3F); out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

static uint16_t *to_utf16(const char *s)
{
    uint16_t *out = calloc(strlen(s) + 1, sizeof(uint16_t)), *p = out;
    const unsigned char *u = (const unsigned char *)s;
    while (*u) {
        uint32_t c = *u++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        for (; more > 0 && (*u & 0xC0) == 0x80; more--)
            c = c << 6 | (*u++ & 0x3F);
        if (c >= 0x10000) { *p++ = 0xD800 + ((c - 0x10000) >> 10); *p++ = 0xDC00 + (c & 0x3FF); }
        else *p++ = (uint16_t)c;
    }
    return out;
}

static void record(const char *format, ...)
{
    va_list args;
    FILE *f = fopen(setting("BAEMIN_STUB_RECORD"), "a");
    if (f == NULL)
        return;
    va_start(args, format);
    vfprintf(f, format, args);
    va_end(args);
    fputc('\n', f);
    fclose(f);
}

/* One line of the order source: split on tabs and hand it to the registered callback. */
static void deliver(char *line)
{
    char *field[13] = { 0 };
    int n = 0;
    for (char *p = line; n < 13; n++) {
        field[n] = p;
        p = strchr(p, '\t');
        if (p == NULL) { n++; break; }
        *p++ = 0;
    }
    if (strcmp(field[0], "ORDER") == 0 && n == 13 && on_new_delivery) {
        uint16_t *w[13];
        for (int i = 1; i < 13; i++)
            w[i] = to_utf16(field[i]);
        int ok = on_new_delivery(w[1], w[2], w[3], w[4], w[5], w[6], w[7], w[8], atoi(field[9]), atoi(field[10]), atoi(field[11]), w[12]);
        record("NEW\t%s\t%d", field[1], ok ? 1 : 0);
        for (int i = 1; i < 13; i++)
            free(w[i]);
    } else if (strcmp(field[0], "CHANGE") == 0 && n == 3 && on_status_changed) {
        uint16_t *no = to_utf16(field[1]);
        on_status_changed(no, atoi(field[2]));
        free(no);
    } else if (strcmp(field[0], "DISCONNECT") == 0 && on_disconnected) {
        pthread_mutex_lock(&lock);
        generation++;
        pthread_mutex_unlock(&lock);
        on_disconnected();
    }
}

/* Follows the order source from where InitializeService opened it while its generation lasts. */
static void *follow(void *arg)
{
    int mine = (int)((intptr_t)arg >> 32), fd = (int)((intptr_t)arg & 0xFFFFFFFF);
    size_t len = 0;
    char buf[16384];
    while (1) {
        pthread_mutex_lock(&lock);
        int live = mine == generation;
        pthread_mutex_unlock(&lock);
        if (!live)
            break;
        ssize_t got = read(fd, buf + len, sizeof buf - 1 - len);
        if (got <= 0) {
            usleep(50000);
            continue;
        }
        len += (size_t)got;
        buf[len] = 0;
        char *start = buf, *end;
        while ((end = strchr(start, '\n')) != NULL) {
            *end = 0;
            if (end > start && end[-1] == '\r')
                end[-1] = 0;
            if (*start)
                deliver(start);
            start = end + 1;
        }
        len -= (size_t)(start - buf);
        memmove(buf, start, len);
    }
    close(fd);
    return NULL;
}

static void stop_reader(void)
{
    pthread_mutex_lock(&lock);
    int had = reader_started;
    pthread_t th = reader;
    reader_started = 0;
    generation++;
    pthread_mutex_unlock(&lock);
    if (had && pthread_equal(th, pthread_self()))
        pthread_detach(th);
    else if (had)
        pthread_join(th, NULL);
}

int IsBaeminRunning(void)
{
    return access(setting("BAEMIN_STUB_ORDERS"), F_OK) == 0;
}

int RegisterNewDeliveryFunction(new_delivery_fn fn) { on_new_delivery = fn; return fn != NULL; }
int RegisterStatusChangedFunction(status_changed_fn fn) { on_status_changed = fn; return fn != NULL; }
int RegisterDisconnectedFunction(disconnected_fn fn) { on_disconnected = fn; return fn != NULL; }

int InitializeService(wstr key)
{
    char k[1024];
    int result;
    to_utf8(key, k, sizeof k);
    stop_reader();
    if (!IsBaeminRunning())
        result = -99;
    else if (strcmp(k, setting("BAEMIN_STUB_KEY")) != 0 || !*k)
        result = 401;
    else {
        /* a file is followed from its end, a FIFO as it comes */
        int fd = open(setting("BAEMIN_STUB_ORDERS"), O_RDONLY | O_NONBLOCK);
        lseek(fd, 0, SEEK_END);
        pthread_mutex_lock(&lock);
        intptr_t arg = ((intptr_t)generation << 32) | fd;
        reader_started = pthread_create(&reader, NULL, follow, (void *)arg) == 0;
        pthread_mutex_unlock(&lock);
        result = reader_started ? 0 : -1;
    }
    record("INIT\t%s\t%d", k, result);
    return result;
}

int FinalizeService(void)
{
    stop_reader();
    record("FINALIZE");
    return 0;
}

static int connected(void)
{
    pthread_mutex_lock(&lock);
    int c = reader_started;
    pthread_mutex_unlock(&lock);
    return c;
}

int SetDeliveryCompleted(wstr order_no)
{
    char no[1024];
    if (!connected())
        return -1;
    to_utf8(order_no, no, sizeof no);
    record("COMPLETED\t%s", no);
    return 0;
}

int UpDateDeliveryStatus(wstr order_code, int status, wstr rider_code, wstr text, int number)
{
    char no[1024], rider[1024], t[4096];
    if (!connected())
        return -1;
    to_utf8(order_code, no, sizeof no);
    to_utf8(rider_code, rider, sizeof rider);
    to_utf8(text, t, sizeof t);
    record("DELIVERY_STATUS\t%s\t%d\t%s\t%s\t%d", no, status, rider, t, number);
    return 0;
}
