/*
 * Stand-in (README.md, stubs/win32) for kernel32's SetErrorMode and the INI calls
 * GetPrivateProfileString / WritePrivateProfileString, which read and write real INI files
 * ([section] lines, key=value lines; section and key names compare case-insensitively). Under
 * Mono the strings are UTF-8 (LPStr), so the INI files are UTF-8.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static unsigned error_mode;

unsigned SetErrorMode(unsigned mode)
{
    unsigned old = error_mode;
    error_mode = mode;
    return old;
}

/* The whole file, or an empty string; *crlf tells whether its lines end in \r\n. */
static char *read_all(const char *path, int *crlf)
{
    FILE *f = fopen(path, "rb");
    long n = 0;
    char *text;

    if (f != NULL) {
        fseek(f, 0, SEEK_END);
        n = ftell(f);
        fseek(f, 0, SEEK_SET);
    }
    text = calloc(n + 1, 1);
    if (f != NULL) {
        n = (long)fread(text, 1, n, f);
        fclose(f);
    }
    text[n] = 0;
    *crlf = strstr(text, "\r\n") != NULL;
    return text;
}

/* Trims spaces, tabs and \r at both ends of [*start, end) and returns the new length. */
static size_t trim(const char **start, const char *end)
{
    while (*start < end && (**start == ' ' || **start == '\t'))
        (*start)++;
    while (end > *start && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r'))
        end--;
    return (size_t)(end - *start);
}

static int same(const char *a, size_t n, const char *b)
{
    return strlen(b) == n && strncasecmp(a, b, n) == 0;
}

/*
 * Finds section and key in text. Sets *section_end to the end of the section's last line (NULL
 * if there is no such section) and returns the start of the key's line (NULL if there is none).
 */
static const char *find(const char *text, const char *section, const char *key, const char **section_end)
{
    const char *line = text, *found = NULL;
    int in_section = 0;

    *section_end = NULL;
    while (*line) {
        const char *end = strchr(line, '\n');
        const char *p = line;
        size_t n;

        if (end == NULL)
            end = line + strlen(line);
        n = trim(&p, end);
        if (n > 0 && p[0] == '[') {
            const char *name = p + 1, *close = memchr(p, ']', n);
            in_section = close != NULL && same(name, trim(&name, close), section);
        } else if (in_section) {
            const char *eq = memchr(p, '=', n);
            const char *name = p;
            if (eq != NULL && found == NULL && same(name, trim(&name, eq), key))
                found = line;
        }
        if (in_section)
            *section_end = *end ? end + 1 : end;
        line = *end ? end + 1 : end;
    }
    return found;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *path)
{
    int crlf;
    char *text = read_all(path, &crlf);
    const char *section_end, *line = find(text, section, key, &section_end);
    const char *value = def ? def : "";
    size_t n = strlen(value);

    if (line != NULL) {
        const char *end = strchr(line, '\n');
        value = strchr(line, '=') + 1;
        n = trim(&value, end ? end : value + strlen(value));
        if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) {
            value++;
            n -= 2;
        }
    }
    if (size <= 0) {
        free(text);
        return 0;
    }
    if (n > (size_t)size - 1)
        n = (size_t)size - 1;
    memcpy(buffer, value, n);
    buffer[n] = 0;
    free(text);
    return (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    int crlf;
    char *text = read_all(path, &crlf);
    const char *section_end, *line = find(text, section, key, &section_end);
    const char *nl = crlf ? "\r\n" : "\n";
    FILE *f = fopen(path, "wb");

    if (f == NULL) {
        free(text);
        return 0;
    }
    if (line != NULL) {
        const char *end = strchr(line, '\n');
        fwrite(text, 1, line - text, f);
        fprintf(f, "%s=%s%s", key, value ? value : "", nl);
        fputs(end ? end + 1 : "", f);
    } else if (section_end != NULL) {
        fwrite(text, 1, section_end - text, f);
        if (section_end > text && section_end[-1] != '\n')
            fputs(nl, f);
        fprintf(f, "%s=%s%s", key, value ? value : "", nl);
        fputs(section_end, f);
    } else {
        fputs(text, f);
        if (*text && text[strlen(text) - 1] != '\n')
            fputs(nl, f);
        fprintf(f, "[%s]%s%s=%s%s", section, nl, key, value ? value : "", nl);
    }
    fclose(f);
    free(text);
    return 1;
}
