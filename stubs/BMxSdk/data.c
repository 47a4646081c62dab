/* Stand-in for the tuner SDK: the reader of the device data file (see data.h). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "data.h"

typedef struct { char *section; char *key; char *value; int index; } entry_t;

static entry_t *entries;
static int entry_count;

static char *trim(char *s)
{
    char *end;
    while (*s == ' ' || *s == '\t') s++;
    end = s + strlen(s);
    while (end > s && (end[-1] == '\n' || end[-1] == '\r' || end[-1] == ' ' || end[-1] == '\t')) *--end = 0;
    return s;
}

int bmx_data_load(void)
{
    const char *path = getenv("BMXSDK_DATA");
    char line[4096], section[256] = "";
    int i, index = -1;
    FILE *f;
    for (i = 0; i < entry_count; i++) {
        free(entries[i].section); free(entries[i].key); free(entries[i].value);
    }
    free(entries);
    entries = NULL;
    entry_count = 0;
    f = fopen(path != NULL && *path ? path : "bmxsdk.data", "r");
    if (f == NULL) return 0;
    while (fgets(line, sizeof line, f) != NULL) {
        char *s = trim(line), *eq;
        if (*s == '#' || *s == 0) continue;
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close != NULL) *close = 0;
            snprintf(section, sizeof section, "%s", s + 1);
            index = bmx_data_count(section);
            /* an empty record still counts: keep a marker entry */
            entries = realloc(entries, sizeof(entry_t) * (entry_count + 1));
            entries[entry_count++] = (entry_t){ strdup(section), strdup(""), strdup(""), index };
            continue;
        }
        eq = strchr(s, '=');
        if (eq == NULL || index < 0) continue;
        *eq = 0;
        entries = realloc(entries, sizeof(entry_t) * (entry_count + 1));
        entries[entry_count++] = (entry_t){ strdup(section), strdup(trim(s)), strdup(trim(eq + 1)), index };
    }
    fclose(f);
    return 1;
}

int bmx_data_count(const char *section)
{
    int i, count = 0;
    for (i = 0; i < entry_count; i++)
        if (entries[i].key[0] == 0 && strcmp(entries[i].section, section) == 0) count++;
    return count;
}

const char *bmx_data_get(const char *section, int index, const char *key)
{
    int i;
    for (i = 0; i < entry_count; i++)
        if (entries[i].index == index && key[0] != 0 && strcmp(entries[i].key, key) == 0
            && strcmp(entries[i].section, section) == 0)
            return entries[i].value;
    return NULL;
}

long long bmx_data_num(const char *section, int index, const char *key, long long fallback)
{
    const char *value = bmx_data_get(section, index, key);
    return value != NULL && *value ? strtoll(value, NULL, 0) : fallback;
}
