/*
 * Stand-in for the Windows HID layer (setupapi.dll, hid.dll, kernel32.dll) and one USB analyser
 * (VID 1781, PID 0C8B), for RalnoVan's Model/Windows P/Invoke layer under Mono on Linux.
 * RalnoVan.dll.config maps setupapi.dll, hid.dll and kernel32.dll's CreateFileW to this library.
 *
 * Build (from the repository root):
 *   gcc -shared -fPIC -O2 -Wall -o stubs/hid/libhidstub.so stubs/hid/hidstub.c $(pkg-config --cflags mono-2) -lpthread
 * The mono_* symbols are left undefined on purpose: they bind to the running mono executable,
 * which exports its statically linked runtime (linking -lmono-2.0 would load a second runtime).
 *
 * What it plays:
 * - SetupDiGetClassDevsW/SetupDiEnumDeviceInterfaces/SetupDiGetDeviceInterfaceDetailW list one
 *   HID interface, DEVICE_PATH below. Strings are UTF-16 (the C# side imports the W entry points
 *   with CharSet.Unicode, which Mono marshals as UTF-16 on Linux too).
 * - CreateFileW opens that path: a pipe whose read end Mono itself opens as /proc/self/fd/N
 *   (File.OpenRead through the embedding API), because Mono's FileStream only accepts handles
 *   Mono opened. The returned handle is that FileStream's; the stream is kept by a GC handle and
 *   made inert (finalizer suppressed, its SafeFileHandle set invalid), so only the caller's
 *   SafeFileHandle owns and closes it. There is no CloseHandle: disposing the SafeFileHandle
 *   closes it through Mono, and the writer thread then stops on EPIPE. One session at a time: a
 *   new CreateFileW ends the previous one (its reader then sees end of file).
 * - HidD_SetFeature takes 32-byte feature reports [0]=0x53, [1]=command, [2]=len|(seq<<5),
 *   [3..]=payload. SetConfig (0x10) reads the start frequency in kHz from payload[0..3], the step
 *   in Hz from payload[4..7] and the readings per sweep from payload[8..9] (little-endian, see
 *   SweepSettingsV3.ToBytes) and starts streaming; StopSweep (0x85) pauses, StartSweep (0x89)
 *   resumes; other commands are accepted and ignored.
 * - A writer thread streams 64-byte input reports, one sweep every 100 ms: [0]=report id 0x01,
 *   [1..2]=sample offset within the sweep (uint16 LE), [3..63]=61 readings, one byte each.
 *   Sweeps come from the file named by RALNOVAN_SWEEPS (one sweep a line, readings 0-255
 *   separated by spaces, replayed in a loop), read at CreateFileW; without it a noise floor of
 *   68 +/- 2. Each line is the spectrum over 2400-2483.5 MHz, its readings spread evenly over
 *   that range: each reading of the configured sweep takes the line's reading nearest its
 *   frequency, and the noise floor outside that range.
 * - HidD_GetPreparsedData/HidP_GetCaps report usage page 0xFF00, input 64, feature 32 bytes.
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

#define DEVICE_PATH "\\\\?\\hid#vid_1781&pid_0c8b#stub#{4d1e55b2-f16f-11cf-88cb-001111000030}"
#define INVALID_HANDLE ((intptr_t)-1)
#define DEVINFO_SET ((intptr_t)0x5E7)
#define PACKET 64
#define PER_PACKET (PACKET - 3)
#define SWEEP_MS 100
#define FILE_START_KHZ 2400000.0
#define FILE_STOP_KHZ 2483500.0

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct {
    uint16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength, Reserved[17];
    uint16_t NumberLinkCollectionNodes, NumberInputButtonCaps, NumberInputValueCaps, NumberInputDataIndices,
             NumberOutputButtonCaps, NumberOutputValueCaps, NumberOutputDataIndices,
             NumberFeatureButtonCaps, NumberFeatureValueCaps, NumberFeatureDataIndices;
} HIDP_CAPS;

static const GUID hid_guid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };

/* The open device: one session at a time. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static intptr_t dev_handle = INVALID_HANDLE;
static uint32_t dev_gchandle;
static int dev_wfd = -1, dev_streaming, dev_readings;
static uint32_t dev_start_khz, dev_step_hz;
static volatile int dev_stop;
static pthread_t dev_writer;

/* The sweeps of RALNOVAN_SWEEPS: sweep i is values[start[i] .. start[i] + len[i]). */
static uint8_t *values;
static int *start, *len, nsweeps;

static void load_sweeps(void)
{
    const char *name = getenv("RALNOVAN_SWEEPS");
    FILE *f = name && *name ? fopen(name, "r") : NULL;
    int cap = 0, vcap = 0, nvalues = 0, c = 0;

    free(values); free(start); free(len);
    values = NULL; start = len = NULL; nsweeps = 0;
    if (!f)
        return;
    while (c != EOF) {
        int n = 0, v = -1;
        /* One line: numbers separated by blanks; anything else ends a number. */
        if (nsweeps == cap) {
            cap = cap ? cap * 2 : 64;
            start = realloc(start, cap * sizeof(int));
            len = realloc(len, cap * sizeof(int));
        }
        start[nsweeps] = nvalues;
        while ((c = fgetc(f)) != EOF && c != '\n') {
            if (c >= '0' && c <= '9') {
                v = (v < 0 ? 0 : v) * 10 + (c - '0');
                if (v > 255) v = 255;
                continue;
            }
            if (v >= 0) {
                if (nvalues == vcap) values = realloc(values, vcap = vcap ? vcap * 2 : 4096);
                values[nvalues++] = (uint8_t)v;
                n++;
            }
            v = -1;
        }
        if (v >= 0) {
            if (nvalues == vcap) values = realloc(values, vcap = vcap ? vcap * 2 : 4096);
            values[nvalues++] = (uint8_t)v;
            n++;
        }
        if (n > 0)
            len[nsweeps++] = n;
    }
    fclose(f);
}

/* Writes one packet; waits while the pipe is full. Returns 0 once the reader is gone or on stop. */
static int write_packet(int fd, const uint8_t *packet)
{
    struct pollfd pfd = { fd, POLLOUT, 0 };
    while (write(fd, packet, PACKET) != PACKET) {
        if (errno != EAGAIN || dev_stop)
            return 0;
        poll(&pfd, 1, 100);
    }
    return 1;
}

static void *writer(void *arg)
{
    int fd = (int)(intptr_t)arg, next = 0;
    unsigned seed = (unsigned)time(NULL);
    uint8_t sweep[65536], packet[PACKET];
    sigset_t set;

    /* A write to a closed pipe then fails with EPIPE instead of raising SIGPIPE. */
    sigemptyset(&set);
    sigaddset(&set, SIGPIPE);
    pthread_sigmask(SIG_BLOCK, &set, NULL);

    while (!dev_stop) {
        int readings, i, off;
        double start_khz, step_khz;
        pthread_mutex_lock(&lock);
        readings = dev_streaming ? dev_readings : 0;
        start_khz = dev_start_khz;
        step_khz = dev_step_hz / 1000.0;
        pthread_mutex_unlock(&lock);
        if (readings <= 0) {
            usleep(10000);
            continue;
        }
        for (i = 0; i < readings; i++) {
            double khz = start_khz + i * step_khz;
            if (nsweeps > 0 && khz >= FILE_START_KHZ && khz <= FILE_STOP_KHZ) {
                int n = len[next];
                sweep[i] = values[start[next] + (n > 1 ? (int)((khz - FILE_START_KHZ) * (n - 1) / (FILE_STOP_KHZ - FILE_START_KHZ) + 0.5) : 0)];
            } else {
                sweep[i] = (uint8_t)(66 + rand_r(&seed) % 5);
            }
        }
        if (nsweeps > 0)
            next = (next + 1) % nsweeps;
        for (off = 0; off < readings; off += PER_PACKET) {
            int count = readings - off < PER_PACKET ? readings - off : PER_PACKET;
            memset(packet, 0, PACKET);
            packet[0] = 0x01;
            packet[1] = (uint8_t)(off & 0xFF);
            packet[2] = (uint8_t)(off >> 8);
            memcpy(packet + 3, sweep + off, count);
            if (!write_packet(fd, packet)) {
                /* The reader closed its handle: the device is gone. */
                pthread_mutex_lock(&lock);
                dev_handle = INVALID_HANDLE;
                pthread_mutex_unlock(&lock);
                return NULL;
            }
        }
        usleep(SWEEP_MS * 1000);
    }
    return NULL;
}

/* Invokes a corlib method by class and name; NULL (and a message) if it threw. */
static MonoObject *invoke(const char *ns, const char *cls, const char *method, int argc, void *obj, void **args)
{
    MonoObject *exc = NULL, *result;
    MonoMethod *m = mono_class_get_method_from_name(mono_class_from_name(mono_get_corlib(), ns, cls), method, argc);
    if (!m) {
        fprintf(stderr, "hidstub: %s.%s.%s not found\n", ns, cls, method);
        return NULL;
    }
    result = mono_runtime_invoke(m, obj, args, &exc);
    if (exc) {
        fprintf(stderr, "hidstub: %s.%s.%s threw\n", ns, cls, method);
        return NULL;
    }
    return result;
}

/* Ends the previous session: the caller closed its handle, or leaked it. */
static void end_session(void)
{
    if (dev_wfd < 0)
        return;
    dev_stop = 1;
    pthread_join(dev_writer, NULL);
    close(dev_wfd);
    mono_gchandle_free(dev_gchandle);
    dev_wfd = -1;
    dev_handle = INVALID_HANDLE;
    dev_stop = 0;
}

static int is_device_path(const uint16_t *name)
{
    const char *p = DEVICE_PATH;
    for (; *p && name && *name; p++, name++) {
        uint16_t a = *name < 128 ? (uint16_t)(*name | ((*name >= 'A' && *name <= 'Z') ? 0x20 : 0)) : *name;
        if (a != (uint16_t)*p)
            return 0;
    }
    return name && !*p && !*name;
}

/* kernel32.dll */

intptr_t CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                     uint32_t flags, intptr_t template_file)
{
    int fds[2];
    char path[64];
    void *args[1];
    MonoDomain *domain;
    MonoObject *stream, *safe, *value;

    if (!is_device_path(name)) {
        errno = 2; /* ERROR_FILE_NOT_FOUND */
        return INVALID_HANDLE;
    }
    end_session();
    if (pipe(fds) != 0)
        return INVALID_HANDLE;

    domain = mono_get_root_domain();
    mono_thread_attach(domain);
    snprintf(path, sizeof path, "/proc/self/fd/%d", fds[0]);
    args[0] = mono_string_new(domain, path);
    stream = invoke("System.IO", "File", "OpenRead", 1, NULL, args);
    close(fds[0]);
    if (!stream) {
        close(fds[1]);
        errno = 5; /* ERROR_ACCESS_DENIED */
        return INVALID_HANDLE;
    }
    dev_gchandle = mono_gchandle_new(stream, 0);
    args[0] = stream;
    invoke("System", "GC", "SuppressFinalize", 1, NULL, args);
    safe = invoke("System.IO", "FileStream", "get_SafeFileHandle", 0, stream, NULL);
    value = safe ? invoke("System.Runtime.InteropServices", "SafeHandle", "DangerousGetHandle", 0, safe, NULL) : NULL;
    if (!value) {
        mono_gchandle_free(dev_gchandle);
        close(fds[1]);
        errno = 5;
        return INVALID_HANDLE;
    }
    /* From now on only the caller's SafeFileHandle closes the handle. */
    invoke("System.Runtime.InteropServices", "SafeHandle", "SetHandleAsInvalid", 0, safe, NULL);

    fcntl(fds[1], F_SETFL, O_NONBLOCK);
    load_sweeps();
    pthread_mutex_lock(&lock);
    dev_handle = *(intptr_t *)mono_object_unbox(value);
    dev_wfd = fds[1];
    dev_streaming = 0;
    dev_readings = 0;
    pthread_create(&dev_writer, NULL, writer, (void *)(intptr_t)fds[1]);
    pthread_mutex_unlock(&lock);
    return dev_handle;
}

/* hid.dll */

void HidD_GetHidGuid(GUID *guid)
{
    *guid = hid_guid;
}

unsigned char HidD_SetFeature(intptr_t handle, const uint8_t *report, uint32_t length)
{
    unsigned char ok = 0;
    pthread_mutex_lock(&lock);
    if (handle != dev_handle || handle == INVALID_HANDLE || length != 32 || report[0] != 0x53) {
        errno = 87; /* ERROR_INVALID_PARAMETER */
    } else {
        ok = 1;
        if (report[1] == 0x10 && (report[2] & 0x1F) >= 10) {
            int readings = report[3 + 8] | (report[3 + 9] << 8);
            dev_readings = readings > 65535 ? 65535 : readings;
            memcpy(&dev_start_khz, report + 3, 4);
            memcpy(&dev_step_hz, report + 3 + 4, 4);
            dev_streaming = 1;
        } else if (report[1] == 0x85) {
            dev_streaming = 0;
        } else if (report[1] == 0x89) {
            dev_streaming = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

unsigned char HidD_GetPreparsedData(intptr_t handle, HIDP_CAPS **preparsed)
{
    HIDP_CAPS *caps;
    if (handle != dev_handle || handle == INVALID_HANDLE || !(caps = calloc(1, sizeof *caps)))
        return 0;
    caps->Usage = 1;
    caps->UsagePage = 0xFF00;
    caps->InputReportByteLength = PACKET;
    caps->FeatureReportByteLength = 32;
    caps->NumberLinkCollectionNodes = 1;
    *preparsed = caps;
    return 1;
}

unsigned char HidD_FreePreparsedData(HIDP_CAPS *preparsed)
{
    free(preparsed);
    return 1;
}

int32_t HidP_GetCaps(const HIDP_CAPS *preparsed, HIDP_CAPS *caps)
{
    if (!preparsed)
        return (int32_t)0xC0110001; /* HIDP_STATUS_INVALID_PREPARSED_DATA */
    *caps = *preparsed;
    return 0x00110000; /* HIDP_STATUS_SUCCESS */
}

/* setupapi.dll: one device information set holding the one interface. */

intptr_t SetupDiGetClassDevsW(const GUID *guid, const uint16_t *enumerator, void *parent, uint32_t flags)
{
    return DEVINFO_SET;
}

int32_t SetupDiEnumDeviceInterfaces(intptr_t set, void *info, const GUID *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    if (set != DEVINFO_SET || index != 0 || memcmp(guid, &hid_guid, sizeof hid_guid) != 0) {
        errno = 259; /* ERROR_NO_MORE_ITEMS */
        return 0;
    }
    data->InterfaceClassGuid = hid_guid;
    data->Flags = 1; /* SPINT_ACTIVE */
    data->Reserved = 1;
    return 1;
}

int32_t SetupDiGetDeviceInterfaceDetailW(intptr_t set, SP_DEVICE_INTERFACE_DATA *data, uint8_t *detail, uint32_t size,
                                         uint32_t *required, void *info)
{
    uint32_t i, n = sizeof DEVICE_PATH, need = 4 + 2 * n;
    if (required)
        *required = need;
    if (set != DEVINFO_SET || !data || data->Reserved != 1)
        return errno = 87, 0;
    if (!detail || size < need)
        return errno = 122, 0; /* ERROR_INSUFFICIENT_BUFFER */
    for (i = 0; i < n; i++) {
        uint16_t c = (uint8_t)DEVICE_PATH[i];
        memcpy(detail + 4 + 2 * i, &c, 2);
    }
    return 1;
}

int32_t SetupDiDestroyDeviceInfoList(intptr_t set)
{
    return set == DEVINFO_SET;
}
