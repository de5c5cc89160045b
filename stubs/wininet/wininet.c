/*
 * Stand-in for Internet Explorer's cookie store (wininet.dll), built into libwininet.so so that
 * DaldeVia's [DllImport("wininet.dll")] finds it under Mono. InternetGetCookie answers from a
 * cookie jar: a text file of name=value lines, named by the environment variable
 * WININET_COOKIE_JAR. The URL is not consulted: the jar holds the cookies of the broker's site.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259

/* Reads the jar into out: the named cookie as "name=value", or every cookie joined by "; ". */
static size_t read_cookies(const char *name, char *out, size_t capacity)
{
    const char *path = getenv("WININET_COOKIE_JAR");
    FILE *jar = path ? fopen(path, "r") : NULL;
    char line[4096];
    size_t length = 0;

    out[0] = '\0';
    if (!jar)
        return 0;
    while (fgets(line, sizeof line, jar)) {
        line[strcspn(line, "\r\n")] = '\0';
        char *equals = strchr(line, '=');
        if (!equals)
            continue;
        if (name && (strlen(name) != (size_t)(equals - line) || strncmp(line, name, equals - line) != 0))
            continue;
        size_t needed = length + (length ? 2 : 0) + strlen(line);
        if (needed + 1 > capacity)
            break;
        if (length)
            strcat(out, "; ");
        strcat(out, line);
        length = needed;
        if (name)
            break;
    }
    fclose(jar);
    return length;
}

/*
 * lpdwSize holds the buffer size in characters. On success the cookie text is copied and
 * lpdwSize receives its length; when the buffer is missing or too small the call fails and
 * lpdwSize receives the size needed, terminating null included.
 */
int InternetGetCookie(const char *url, const char *name, char *data, unsigned int *size)
{
    char cookies[65536];
    size_t length = read_cookies(name, cookies, sizeof cookies);
    (void)url;

    if (length == 0) {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    if (data == NULL || *size < length + 1) {
        *size = (unsigned int)(length + 1);
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    memcpy(data, cookies, length + 1);
    *size = (unsigned int)length;
    return 1;
}
