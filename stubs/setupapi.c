/*
 * Stand-in for Windows' SetupAPI (setupapi.dll), for running the program where there is none.
 * Mono loads it as libsetupapi.so. The devices are read from a plain text table named by the
 * environment variable SETUPAPI_DEVICES: one device a line, its class, hardware id and friendly
 * name separated by tabs; blank lines and lines starting with # are skipped. A device belongs to
 * an enumerator when its hardware id starts with that name and a backslash.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_DEVICES 256

typedef struct {
    uint32_t cbSize;
    uint8_t classGuid[16];
    uint32_t devInst;
    uint32_t reserved;
} SP_DEVINFO_DATA;

enum { SPDRP_HARDWAREID = 0x01, SPDRP_CLASS = 0x07, SPDRP_FRIENDLYNAME = 0x0C };

static char devices[MAX_DEVICES][3][256];
static int device_count;
/* SP_DEVINFO_DATA comes by value, so the device SetupDiEnumDeviceInfo named last is kept here. */
static int current_device = -1;

/* The handle is the table's address, a pointer as on Windows (beyond 32 bits in a 64-bit
 * process). */
#define HANDLE ((intptr_t)devices)

/* Returns the handle, or -1 when the table cannot be read. */
intptr_t SetupDiGetClassDevs(const void *class_guid, const char *enumerator, intptr_t hwnd_parent, uint32_t flags)
{
    const char *path = getenv("SETUPAPI_DEVICES");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[800];
    size_t prefix = enumerator ? strlen(enumerator) : 0;

    if (!f)
        return -1;
    device_count = 0;
    current_device = -1;
    while (device_count < MAX_DEVICES && fgets(line, sizeof line, f)) {
        char *fields[3];
        int n = 0;
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '\0' || line[0] == '#')
            continue;
        for (char *p = strtok(line, "\t"); p && n < 3; p = strtok(NULL, "\t"))
            fields[n++] = p;
        if (n < 3)
            continue;
        if (prefix && (strncasecmp(fields[1], enumerator, prefix) != 0 || fields[1][prefix] != '\\'))
            continue;
        for (int i = 0; i < 3; i++)
            snprintf(devices[device_count][i], sizeof devices[0][0], "%s", fields[i]);
        device_count++;
    }
    fclose(f);
    return HANDLE;
}

int SetupDiEnumDeviceInfo(intptr_t set, uint32_t index, SP_DEVINFO_DATA data)
{
    if (set != HANDLE || index >= (uint32_t)device_count)
        return 0;
    current_device = (int)index;
    return 1;
}

int SetupDiGetDeviceRegistryProperty(intptr_t set, SP_DEVINFO_DATA data, uint32_t property, uint32_t reg_type,
                                     char *buffer, uint32_t size, intptr_t required)
{
    int field;

    if (set != HANDLE || current_device < 0 || size == 0)
        return 0;
    switch (property) {
    case SPDRP_CLASS: field = 0; break;
    case SPDRP_HARDWAREID: field = 1; break;
    case SPDRP_FRIENDLYNAME: field = 2; break;
    default: return 0;
    }
    snprintf(buffer, size, "%s", devices[current_device][field]);
    return 1;
}

int SetupDiDestroyDeviceInfoList(intptr_t set)
{
    if (set != HANDLE)
        return 0;
    device_count = 0;
    current_device = -1;
    return 1;
}
