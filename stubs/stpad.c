/*
 * Stand-in for an ST family signature pad and the Windows HID stack under it. This is not the
 * pad: it is a small library that exports, under their plain names, the hid.dll, setupapi.dll
 * and kernel32.dll functions that STHID and STFamilyDevice call, so that the library's own code
 * runs on a machine with no pad and no Windows. Obvodex.STFamily.dll.config maps those DLL names
 * here for Mono.
 *
 * It simulates one pad, set up by environment variables:
 *   STPAD_PRODUCT  USB product ID, in decimal (default 512, the ST1500U; vendor is 0x18FB)
 *   STPAD_LOG      file that every feature report sent to the pad is appended to, one line a
 *                  report, its bytes in hex
 *   STPAD_PEN      pen file, read from the start each time the pad is opened for reading: one
 *                  input packet a line, "region X Y pen" (pen 1 down, 0 up); lines that are not
 *                  four numbers are skipped. When the file is used up, no packet comes.
 * Feature reports sent are kept and handed back on a read of the same ID. GetDisplayInfo and
 * GetVersionInfo answer with the pad's own values, and a display settings report (0x66) with
 * 0x80 in its last byte puts the pad's default settings in place.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define PAD_VENDOR 0x18FB
#define PAD_REGIONS 10
#define PAD_CAPTION_LENGTH 8
#define INPUT_REPORT_LENGTH 8
#define MAX_REPORT_LENGTH 0x801
#define SET_HANDLE 0x30000
#define DEVICE_HANDLE_BASE 0x10000
#define EVENT_HANDLE_BASE 0x20000
#define MAX_EVENTS 64
#define FILE_FLAG_OVERLAPPED 0x40000000u
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 258

typedef struct { int32_t size; int16_t vendor; int16_t product; int16_t version; } hid_attributes;
typedef struct { int32_t internal, internal_high, offset, offset_high, event; } overlapped;

static const uint8_t hid_guid[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11,
                                      0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
static const uint8_t default_settings[7] = { 0x66, 80, 50, 50, 50, 50, 0 };
static const uint16_t kernel_version[4] = { 1, 4, 0, 2 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint8_t reports[256][MAX_REPORT_LENGTH];
static int report_lengths[256];
static int events_used[MAX_EVENTS], events_signalled[MAX_EVENTS];
static int next_device_handle = DEVICE_HANDLE_BASE;
static FILE *pen_file;

static int product(void)
{
    const char *setting = getenv("STPAD_PRODUCT");
    return setting ? atoi(setting) : 512;
}

static void device_path(char *path, size_t size)
{
    snprintf(path, size, "\\\\?\\hid#vid_%04x&pid_%04x#stpad", PAD_VENDOR, product());
}

static void keep_report(const uint8_t *report, int length)
{
    if (length > MAX_REPORT_LENGTH) length = MAX_REPORT_LENGTH;
    memcpy(reports[report[0]], report, length);
    report_lengths[report[0]] = length;
}

/* ---- setupapi.dll ---- */

intptr_t SetupDiGetClassDevs(void *guid, const char *enumerator, int parent, int flags)
{
    return SET_HANDLE;
}

int SetupDiEnumDeviceInterfaces(intptr_t set, int info, void *guid, int index, uint8_t *data)
{
    if (set != SET_HANDLE || index != 0) return 0;
    memcpy(data + 4, hid_guid, 16);
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(intptr_t set, void *data, uint8_t *detail, int size,
                                    int *required, uint8_t *info)
{
    char path[128];
    device_path(path, sizeof path);
    *required = 4 + (int)strlen(path) + 1;
    if (detail == NULL || size < *required) return 0;
    strcpy((char *)detail + 4, path);
    if (info != NULL) *(int32_t *)(info + 20) = 1;  /* DevInst, after cbSize and ClassGuid */
    return 1;
}

int SetupDiDestroyDeviceInfoList(intptr_t set)
{
    return set == SET_HANDLE;
}

/* ---- kernel32.dll ---- */

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
                    int disposition, uint32_t flags, int template_file)
{
    char path[128];
    intptr_t handle;
    device_path(path, sizeof path);
    if (name == NULL || strcmp(name, path) != 0) return -1;
    pthread_mutex_lock(&lock);
    handle = next_device_handle++;
    if (flags & FILE_FLAG_OVERLAPPED) {
        const char *pen = getenv("STPAD_PEN");
        if (pen_file) fclose(pen_file);
        pen_file = pen ? fopen(pen, "r") : NULL;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

int CreateEvent(void *security, int manual_reset, int initial_state, const char *name)
{
    int handle = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_EVENTS && handle == 0; i++) {
        if (!events_used[i]) {
            events_used[i] = 1;
            events_signalled[i] = initial_state;
            handle = EVENT_HANDLE_BASE + i;
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

int CloseHandle(intptr_t handle)
{
    int slot = (int)(handle - EVENT_HANDLE_BASE);
    pthread_mutex_lock(&lock);
    if (slot >= 0 && slot < MAX_EVENTS) events_used[slot] = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* A packet is handed over at once and signals the event; with none left the read stays pending. */
int ReadFile(intptr_t handle, uint8_t *buffer, int length, int *read, overlapped *request)
{
    char line[256];
    int region, x, y, pen, done = 0;
    int slot = request->event - EVENT_HANDLE_BASE;
    pthread_mutex_lock(&lock);
    while (!done && pen_file && fgets(line, sizeof line, pen_file)) {
        if (sscanf(line, "%d %d %d %d", &region, &x, &y, &pen) == 4 && length >= 7) {
            memset(buffer, 0, length);
            buffer[0] = 1;
            buffer[1] = (uint8_t)region;
            buffer[2] = x & 0xFF; buffer[3] = (x >> 8) & 0xFF;
            buffer[4] = y & 0xFF; buffer[5] = (y >> 8) & 0xFF;
            buffer[6] = (uint8_t)pen;
            *read = length;
            if (slot >= 0 && slot < MAX_EVENTS) events_signalled[slot] = 1;
            done = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return done;
}

int WaitForSingleObject(int handle, int milliseconds)
{
    int slot = handle - EVENT_HANDLE_BASE, result = WAIT_TIMEOUT;
    for (int attempt = 0; attempt < 2 && result == WAIT_TIMEOUT; attempt++) {
        if (attempt == 1) usleep(milliseconds * 1000);
        pthread_mutex_lock(&lock);
        if (slot >= 0 && slot < MAX_EVENTS && events_signalled[slot]) {
            events_signalled[slot] = 0;
            result = WAIT_OBJECT_0;
        }
        pthread_mutex_unlock(&lock);
    }
    return result;
}

int CancelIo(intptr_t handle)
{
    return 1;
}

/* ---- hid.dll ---- */

void HidD_GetHidGuid(uint8_t *guid)
{
    memcpy(guid, hid_guid, 16);
}

int HidD_GetAttributes(intptr_t handle, hid_attributes *attributes)
{
    attributes->vendor = PAD_VENDOR;
    attributes->product = (int16_t)product();
    attributes->version = 0x0100;
    return 1;
}

int HidD_GetPreparsedData(intptr_t handle, intptr_t *data)
{
    *data = handle;
    return 1;
}

int HidD_FreePreparsedData(intptr_t data)
{
    return 1;
}

/* Fills the capabilities (32 shorts): usage page 13, usage 0, no value caps. */
int HidP_GetCaps(intptr_t data, int16_t *capabilities)
{
    memset(capabilities, 0, 32 * sizeof(int16_t));
    capabilities[1] = 13;                   /* UsagePage */
    capabilities[2] = INPUT_REPORT_LENGTH;  /* InputReportByteLength */
    return 0x110000;                        /* HIDP_STATUS_SUCCESS */
}

int HidD_SetFeature(intptr_t handle, const uint8_t *report, int length)
{
    const char *log = getenv("STPAD_LOG");
    if (handle < DEVICE_HANDLE_BASE || handle >= next_device_handle) return 0;
    pthread_mutex_lock(&lock);
    if (log) {
        FILE *file = fopen(log, "a");
        if (file) {
            for (int i = 0; i < length; i++) fprintf(file, i ? " %02X" : "%02X", report[i]);
            fputc('\n', file);
            fclose(file);
        }
    }
    if (report[0] == 0x66 && length == 7 && report[6] == 0x80)
        keep_report(default_settings, 7);
    else
        keep_report(report, length);
    pthread_mutex_unlock(&lock);
    return 1;
}

int HidD_GetFeature(intptr_t handle, uint8_t *report, int length)
{
    uint8_t id = report[0];
    if (handle < DEVICE_HANDLE_BASE || handle >= next_device_handle) return 0;
    pthread_mutex_lock(&lock);
    if (report_lengths[0x66] == 0) keep_report(default_settings, 7);
    memset(report + 1, 0, length - 1);
    if (id == 100 && length > 2) {           /* GetDisplayInfo */
        report[1] = PAD_REGIONS;
        report[2] = PAD_CAPTION_LENGTH;
    } else if (id == 22 && length >= 9) {    /* GetVersionInfo */
        for (int i = 0; i < 4; i++) {
            report[1 + 2 * i] = kernel_version[i] & 0xFF;
            report[2 + 2 * i] = kernel_version[i] >> 8;
        }
    } else if (report_lengths[id] > 0) {
        memcpy(report + 1, reports[id] + 1,
               (report_lengths[id] < length ? report_lengths[id] : length) - 1);
    }
    pthread_mutex_unlock(&lock);
    return 1;
}
