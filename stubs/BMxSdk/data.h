/* Stand-in for the tuner SDK's view of the network: what the devices report of themselves is
   read from a small data file, named by the environment variable BMXSDK_DATA
   (default: bmxsdk.data in the working directory). The file is INI-like: "[section]" lines
   start a record, "key=value" lines fill it, '#' starts a comment line. A section name may
   repeat (one [device] per device, one [content] per content ...). */
#ifndef BMXSDK_DATA_H
#define BMXSDK_DATA_H

/* Reads the data file again (call where a fresh view is wanted); 0 when it could not be read. */
int bmx_data_load(void);
/* Number of records named `section`. */
int bmx_data_count(const char *section);
/* Value of `key` in the index-th record named `section`, or NULL. */
const char *bmx_data_get(const char *section, int index, const char *key);
/* The same, as a number (strtoll, base 0), or `fallback` where the key is missing. */
long long bmx_data_num(const char *section, int index, const char *key, long long fallback);

#endif
