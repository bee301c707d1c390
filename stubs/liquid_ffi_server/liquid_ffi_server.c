/*
 * Stand-in for the native streaming engine, which cannot be had here: a plain C99 library that
 * exports the subset of the P/Invoke surface the C# client calls (see
 * LiquidApp/src/LiquidFFI/Methods.cs) and does the plain local work each entry point implies.
 * It is not the real engine: nothing is captured or streamed.
 *
 * What it does:
 *   - a file logger under <local app data>/<organization>/<application>/<application>.log;
 *   - one process-wide typed key/value store (the "global state") with per-subscriber notice
 *     queues;
 *   - a TCP "mutex server" on 127.0.0.1:44558 telling a second app instance to wake the first;
 *   - UI, services and Stargate settings per bundle id, persisted in settings.ini;
 *   - selection rect maths, monitors from /sys/class/drm, the first connected network interface,
 *     a software fill-rate test and a plain text performance report;
 *   - once liquid_server_manager_start has run, client devices on a loopback TCP port
 *     ($LIQUID_DEVICE_PORT, default 44559), one at a time and none while connectivity is off.
 *     stubs/liquid_device/device.py plays such a device.
 *
 * Device protocol: text lines ending in '\n', device first.
 *   device: hello <protocol> <name>   first line; <protocol> must be DEVICE_PROTOCOL
 *   engine: incompatible <protocol>   another protocol: IncompatibleNetProtocol, then closed
 *   engine: pairing                   unknown device: PairRequest, waiting for approve_pairing
 *   engine: refused                   the pairing was refused, then closed
 *   engine: welcome                   known or just paired: ServicesStarted, the session begins
 *   device: display <w> <h> <scale>   its size in pixels and its scale: VideoStarted
 *   engine: ping <n>, device: pong <n>   once a second; each second gives a QualityUpdate
 *   engine: bye | drop                disconnected, or told to drop (crash test), then closed
 *   engine: error <text>              a line that was not understood
 * A device that leaves during its session, or is made to leave, gives ClientDisconnected. Paired
 * devices stay known for the life of the process, until the network secret is reset.
 *
 * Every message in a liquid_result_t and every returned string is malloc'd and released by the
 * caller through liquid_string_free.
 *
 * Build: gcc -shared -fPIC -O2 -pthread -o libliquid_ffi_server.so liquid_ffi_server.c -lm
 */
#define _DEFAULT_SOURCE
#define _POSIX_C_SOURCE 200809L

#include <errno.h>
#include <fcntl.h>
#include <glob.h>
#include <ifaddrs.h>
#include <math.h>
#include <net/if.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <pthread.h>
#include <pwd.h>
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include <arpa/inet.h>

#ifndef LIQUID_DRM_DIR
#define LIQUID_DRM_DIR "/sys/class/drm"
#endif
#define MUTEX_PORT 44558

/* ---- Types shared with the C# declarations ------------------------------------------------ */

enum {
    RES_SUCCESS = 0, RES_INVALID_ARGUMENT = -1, RES_INVALID_STRING = -2, RES_INVALID_SESSION = -3,
    RES_UNEXPECTED = -1000, RES_EMPTY_CHANNEL = 3005, RES_SETTINGS_ERROR = 3007,
    RES_PANIC = 3008, RES_NETWORKS_ERROR = 3009
};
enum { RT_SUCCESS = 0, RT_INVALID_ARGUMENT = 1, RT_INVALID_KEYPATH = 6, RT_TYPE_MISMATCH = 7 };
enum { TY_BOOL = 1, TY_F32 = 2, TY_U32 = 6 };
enum {
    EV_QR_CODE_GENERATED = 0, EV_PAIR_REQUEST = 2, EV_INCOMPATIBLE_NET_PROTOCOL = 3,
    EV_CLIENT_DISCONNECTED = 4, EV_SERVICES_STARTED = 5, EV_SERVICES_STOPPED = 6,
    EV_VIDEO_STARTED = 7, EV_QUALITY_UPDATE = 8
};
enum { CONNECTION_NET4 = 1 };
enum { LVL_OFF = 0, LVL_ERROR, LVL_WARN, LVL_INFO, LVL_DEBUG, LVL_TRACE };

typedef struct { int32_t code; char *msg; } liquid_result_t;
typedef int32_t liquid_runtime_result;
typedef struct { float width, height; } liquid_size_t;
typedef struct { float x, y; } liquid_point_t;
typedef struct { liquid_point_t origin; liquid_size_t size; } liquid_rect_t;
typedef struct {
    uint32_t index;
    liquid_point_t scale;
    int32_t upper_left_x, upper_left_y, lower_right_x, lower_right_y;
} liquid_monitor_t;
typedef struct { liquid_monitor_t *data; size_t len; } liquid_monitors_t;
typedef struct { liquid_size_t size; float scale; } liquid_client_info_t;
typedef struct {
    liquid_client_info_t client_info;
    size_t monitor_idx;
    liquid_rect_t selection;
} liquid_initial_state_t;
typedef struct { char *description; char *use_case; int32_t operation; } liquid_dependency_t;
typedef struct { liquid_dependency_t *data; size_t len; } liquid_dependencies_t;
typedef struct { int32_t tag; union { char *custom; } u; } LiquidRuntimeType;
typedef struct { char *key; LiquidRuntimeType *ty; } liquid_runtime_event;
typedef struct { int32_t event_type; void *payload; } liquid_server_manager_event_t;
typedef struct {
    double rtt, last_rtt, signal_rtt, throughput, last_throughput;
    int32_t connection_type;
} liquid_network_quality_t;
/* The C# struct holds a bool inside a union; passed by value it is marshalled as a 4-byte BOOL. */
typedef struct { int32_t tag; int32_t value; } liquid_server_manager_setting;

typedef struct { char *bundle_id, *version, *build; } liquid_appinfo_t;
typedef struct { char *text; } liquid_server_manager_qrinfo_t;
typedef struct { char *name; } networks_network_t;
typedef struct { char *path; int level; FILE *fp; } liquid_logger_t;
typedef struct { char *bundle_id; } ui_settings_manager_t;
typedef struct { int unused; } liquid_runtime;
typedef struct liquid_server_manager liquid_server_manager_t;

/* ---- Small helpers ------------------------------------------------------------------------ */

static char *xstrdup(const char *s)
{
    size_t n = strlen(s ? s : "") + 1;
    char *d = malloc(n);
    if (d) memcpy(d, s ? s : "", n);
    return d;
}

static char *xprintf(const char *fmt, ...)
{
    char buf[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    return xstrdup(buf);
}

static liquid_result_t ok(void)
{
    liquid_result_t r = { RES_SUCCESS, NULL };
    return r;
}

static liquid_result_t fail(int32_t code, const char *fmt, ...)
{
    liquid_result_t r = { code, NULL };
    char buf[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    r.msg = xstrdup(buf);
    return r;
}

/* Application part of "qualifier.organization.application": everything after the second dot. */
static const char *bundle_app(const char *bundle_id)
{
    const char *d1 = strchr(bundle_id, '.'), *d2 = d1 ? strchr(d1 + 1, '.') : NULL;
    return d2 ? d2 + 1 : d1 ? d1 + 1 : bundle_id;
}

/* "<local app data>/<organization>/<application>", where local app data is the folder .NET's
 * LocalApplicationData gives on Linux: $XDG_DATA_HOME, else $HOME/.local/share. */
static char *app_dir(const char *bundle_id)
{
    const char *base = getenv("XDG_DATA_HOME"), *home = getenv("HOME"), *app = bundle_app(bundle_id);
    const char *d1 = strchr(bundle_id, '.'), *org = d1 && app != d1 + 1 ? d1 + 1 : bundle_id;
    int org_len = app != bundle_id ? (int)(app - org - 1) : (int)strlen(bundle_id);
    if (!home || !home[0]) {
        struct passwd *pw = getpwuid(getuid());
        home = pw && pw->pw_dir ? pw->pw_dir : "/tmp";
    }
    if (base && base[0] == '/')
        return xprintf("%s/%.*s/%s", base, org_len, org, app);
    return xprintf("%s/.local/share/%.*s/%s", home, org_len, org, app);
}

static int mkdirs(const char *path)
{
    char *p = xstrdup(path);
    if (!p) return -1;
    for (char *s = p + 1; ; s++) {
        if (*s == '/' || *s == '\0') {
            char c = *s;
            *s = '\0';
            if (mkdir(p, 0755) != 0 && errno != EEXIST) { free(p); return -1; }
            if (c == '\0') break;
            *s = c;
        }
    }
    free(p);
    return 0;
}

static double mono_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (double)ts.tv_sec + (double)ts.tv_nsec / 1e9;
}

/* Local time with milliseconds: "2024-05-01T12:34:56.789+0200", or "20240501-123456-789". */
static void time_string(char *buf, size_t n, int for_file)
{
    struct timespec ts;
    struct tm tm;
    clock_gettime(CLOCK_REALTIME, &ts);
    localtime_r(&ts.tv_sec, &tm);
    size_t len = strftime(buf, n, for_file ? "%Y%m%d-%H%M%S-" : "%Y-%m-%dT%H:%M:%S.", &tm);
    int ms = (int)(ts.tv_nsec / 1000000L) % 1000;
    snprintf(buf + len, n - len, "%03d", ms);
    if (!for_file) strftime(buf + strlen(buf), n - strlen(buf), "%z", &tm);
}

void liquid_string_free(char *s) { free(s); }

/* No global setup is needed: every piece of state is created on first use. */
void liquid_startup(void) {}

/* ---- Logger ------------------------------------------------------------------------------- */

static pthread_mutex_t g_log_mu = PTHREAD_MUTEX_INITIALIZER;
static liquid_logger_t *g_logger;
static const char *const g_level_names[] = { "OFF", "ERROR", "WARN", "INFO", "DEBUG", "TRACE" };

liquid_logger_t *liquid_logger_init(const char *bundle_id, int32_t level)
{
    if (!bundle_id || !bundle_id[0]) return NULL;
    char *dir = app_dir(bundle_id);
    liquid_logger_t *lg = calloc(1, sizeof *lg);
    if (!dir || !lg || mkdirs(dir) != 0) { free(dir); free(lg); return NULL; }
    lg->path = xprintf("%s/%s.log", dir, bundle_app(bundle_id));
    free(dir);
    if (!lg->path) { free(lg); return NULL; }
    lg->level = level < LVL_OFF ? LVL_OFF : level > LVL_TRACE ? LVL_TRACE : level;
    return lg;
}

void liquid_logger_start(liquid_logger_t *lg)
{
    if (!lg) return;
    pthread_mutex_lock(&g_log_mu);
    g_logger = lg;
    pthread_mutex_unlock(&g_log_mu);
}

void liquid_logger_free(liquid_logger_t *lg)
{
    if (!lg) return;
    pthread_mutex_lock(&g_log_mu);
    if (g_logger == lg) g_logger = NULL;
    pthread_mutex_unlock(&g_log_mu);
    if (lg->fp) fclose(lg->fp);
    free(lg->path);
    free(lg);
}

void liquid_log(int32_t level, const char *file, uint32_t line, const char *component,
                const char *message)
{
    char ts[64];
    if (level < LVL_ERROR || level > LVL_TRACE) return;
    time_string(ts, sizeof ts, 0);
    pthread_mutex_lock(&g_log_mu);
    FILE *out = NULL;
    if (!g_logger) {
        if (level == LVL_ERROR) out = stderr;
    } else if (level <= g_logger->level) {
        if (!g_logger->fp) g_logger->fp = fopen(g_logger->path, "a");
        out = g_logger->fp;
    }
    if (out) {
        fprintf(out, "%s %s %s %s:%u %s\n", ts, g_level_names[level],
                component ? component : "-", file ? file : "-", (unsigned)line,
                message ? message : "");
        fflush(out);
    }
    pthread_mutex_unlock(&g_log_mu);
}

static void log_internal(int32_t level, const char *msg)
{
    liquid_log(level, __FILE__, 0, "liquid", msg);
}

/* Flush and close the log file; the logger and all other process state stay. */
void liquid_shutdown(void)
{
    pthread_mutex_lock(&g_log_mu);
    if (g_logger && g_logger->fp) {
        fclose(g_logger->fp);
        g_logger->fp = NULL;
    }
    pthread_mutex_unlock(&g_log_mu);
}

/* ---- App info ----------------------------------------------------------------------------- */

liquid_result_t liquid_appinfo_new(liquid_appinfo_t **out, const char *bundle_id,
                                   const char *version, const char *build)
{
    if (!out || !bundle_id || !bundle_id[0])
        return fail(RES_INVALID_ARGUMENT, "appinfo: a bundle id is required");
    liquid_appinfo_t *ai = calloc(1, sizeof *ai);
    if (!ai) return fail(RES_UNEXPECTED, "appinfo: out of memory");
    ai->bundle_id = xstrdup(bundle_id);
    ai->version = xstrdup(version);
    ai->build = xstrdup(build);
    *out = ai;
    return ok();
}

void liquid_appinfo_free(liquid_appinfo_t *ai)
{
    if (!ai) return;
    free(ai->bundle_id);
    free(ai->version);
    free(ai->build);
    free(ai);
}

/* ---- Global state: one process-wide typed key/value store --------------------------------- */

typedef struct entry {
    char *key;
    int32_t type;
    union { bool b; float f; uint32_t u; } v;
    struct entry *next;                     /* kept sorted by key */
} entry;

typedef struct notice { char *key; int32_t type; struct notice *next; } notice;

typedef struct liquid_runtime_subscriber {
    notice *head, *tail;
    pthread_cond_t cond;
    struct liquid_runtime_subscriber *next;
} liquid_runtime_subscriber;

static pthread_mutex_t g_store_mu = PTHREAD_MUTEX_INITIALIZER;
static entry *g_entries;
static liquid_runtime_subscriber *g_subs;

static entry *store_find(const char *key)
{
    for (entry *e = g_entries; e; e = e->next)
        if (strcmp(e->key, key) == 0) return e;
    return NULL;
}

/* Writes a value (val points to bool, float or uint32_t) and notifies every live
 * subscriber. A key keeps the type of its first write. */
static liquid_runtime_result store_set(const liquid_runtime *rt, const char *key, int32_t type,
                                       const void *val)
{
    if (!rt || !key) return RT_INVALID_ARGUMENT;
    if (!key[0]) return RT_INVALID_KEYPATH;
    liquid_runtime_result res = RT_SUCCESS;
    pthread_mutex_lock(&g_store_mu);
    entry *e = store_find(key);
    if (e && e->type != type) {
        res = RT_TYPE_MISMATCH;
    } else {
        if (!e) {
            entry **pp = &g_entries;
            while (*pp && strcmp((*pp)->key, key) < 0) pp = &(*pp)->next;
            e = calloc(1, sizeof *e);
            if (!e || !(e->key = xstrdup(key))) {
                free(e);
                pthread_mutex_unlock(&g_store_mu);
                return RT_INVALID_ARGUMENT;
            }
            e->type = type;
            e->next = *pp;
            *pp = e;
        }
        switch (type) {
        case TY_BOOL: e->v.b = *(const bool *)val; break;
        case TY_F32: e->v.f = *(const float *)val; break;
        default: e->v.u = *(const uint32_t *)val; break;
        }
        for (liquid_runtime_subscriber *s = g_subs; s; s = s->next) {
            notice *n = calloc(1, sizeof *n);
            if (!n) continue;
            n->key = xstrdup(key);
            n->type = type;
            if (s->tail) s->tail->next = n; else s->head = n;
            s->tail = n;
            pthread_cond_signal(&s->cond);
        }
    }
    pthread_mutex_unlock(&g_store_mu);
    return res;
}

/* Reads a value; a key never written gives the type's zero value. */
static liquid_runtime_result store_get(const liquid_runtime *rt, const char *key, int32_t type,
                                       void *out)
{
    if (!rt || !key || !out) return RT_INVALID_ARGUMENT;
    if (!key[0]) return RT_INVALID_KEYPATH;
    liquid_runtime_result res = RT_SUCCESS;
    pthread_mutex_lock(&g_store_mu);
    entry *e = store_find(key);
    if (e && e->type != type) {
        res = RT_TYPE_MISMATCH;
    } else {
        switch (type) {
        case TY_BOOL: *(bool *)out = e ? e->v.b : false; break;
        case TY_F32: *(float *)out = e ? e->v.f : 0.0f; break;
        default: *(uint32_t *)out = e ? e->v.u : 0u; break;
        }
    }
    pthread_mutex_unlock(&g_store_mu);
    return res;
}

liquid_runtime_result liquid_runtime_get_bool(liquid_runtime *rt, const char *k, bool *out)
{ return store_get(rt, k, TY_BOOL, out); }
liquid_runtime_result liquid_runtime_set_bool(liquid_runtime *rt, const char *k, uint8_t val)
{ bool b = val != 0; return store_set(rt, k, TY_BOOL, &b); }
liquid_runtime_result liquid_runtime_get_f32(liquid_runtime *rt, const char *k, float *out)
{ return store_get(rt, k, TY_F32, out); }
liquid_runtime_result liquid_runtime_set_f32(liquid_runtime *rt, const char *k, float val)
{ return store_set(rt, k, TY_F32, &val); }
liquid_runtime_result liquid_runtime_get_u32(liquid_runtime *rt, const char *k, uint32_t *out)
{ return store_get(rt, k, TY_U32, out); }

/* Handle used by the stand-in itself when it writes into the store. */
static const liquid_runtime g_internal_rt;

liquid_result_t liquid_server_get_global_state(liquid_server_manager_t *server, liquid_runtime **out)
{
    if (!server || !out) return fail(RES_INVALID_ARGUMENT, "global state: null argument");
    *out = calloc(1, sizeof **out);
    return *out ? ok() : fail(RES_UNEXPECTED, "global state: out of memory");
}

void liquid_runtime_free(liquid_runtime *rt) { free(rt); }

liquid_runtime_result liquid_runtime_subscriber_new(liquid_runtime *rt,
                                                    liquid_runtime_subscriber **out)
{
    if (!rt || !out) return RT_INVALID_ARGUMENT;
    liquid_runtime_subscriber *s = calloc(1, sizeof *s);
    pthread_condattr_t attr;
    if (!s) return RT_INVALID_ARGUMENT;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&s->cond, &attr);
    pthread_condattr_destroy(&attr);
    pthread_mutex_lock(&g_store_mu);
    s->next = g_subs;
    g_subs = s;
    pthread_mutex_unlock(&g_store_mu);
    *out = s;
    return RT_SUCCESS;
}

void liquid_runtime_subscriber_free(liquid_runtime_subscriber *s)
{
    if (!s) return;
    pthread_mutex_lock(&g_store_mu);
    for (liquid_runtime_subscriber **pp = &g_subs; *pp; pp = &(*pp)->next)
        if (*pp == s) { *pp = s->next; break; }
    pthread_mutex_unlock(&g_store_mu);
    while (s->head) {
        notice *n = s->head;
        s->head = n->next;
        free(n->key);
        free(n);
    }
    pthread_cond_destroy(&s->cond);
    free(s);
}

liquid_runtime_result liquid_runtime_subscriber_recv_timeout(liquid_runtime_subscriber *s,
                                                             uint64_t timeout_ms,
                                                             liquid_runtime_event **out)
{
    if (!s || !out) return RT_INVALID_ARGUMENT;
    *out = NULL;
    struct timespec deadline;
    clock_gettime(CLOCK_MONOTONIC, &deadline);
    uint64_t secs = timeout_ms / 1000;
    if (secs > 100000000u) secs = 100000000u;
    deadline.tv_sec += (time_t)secs;
    deadline.tv_nsec += (long)(timeout_ms % 1000) * 1000000L;
    if (deadline.tv_nsec >= 1000000000L) { deadline.tv_sec++; deadline.tv_nsec -= 1000000000L; }

    pthread_mutex_lock(&g_store_mu);
    while (!s->head)
        if (pthread_cond_timedwait(&s->cond, &g_store_mu, &deadline) == ETIMEDOUT) break;
    notice *n = s->head;
    if (n) {
        s->head = n->next;
        if (!s->head) s->tail = NULL;
    }
    pthread_mutex_unlock(&g_store_mu);
    if (!n) return RT_SUCCESS;                  /* timed out: *out stays NULL */

    liquid_runtime_event *ev = calloc(1, sizeof *ev);
    LiquidRuntimeType *ty = calloc(1, sizeof *ty);
    if (!ev || !ty) { free(ev); free(ty); free(n->key); free(n); return RT_INVALID_ARGUMENT; }
    ty->tag = n->type;
    ev->key = n->key;
    ev->ty = ty;
    free(n);
    *out = ev;
    return RT_SUCCESS;
}

void liquid_runtime_event_free(liquid_runtime_event *ev)
{
    if (!ev) return;
    if (ev->ty) free(ev->ty->u.custom);
    free(ev->ty);
    free(ev->key);
    free(ev);
}

/* ---- Debug actions ------------------------------------------------------------------------ */

uint8_t liquid_luna_debug_enabled(void) { return 1; }   /* no device here: debug is allowed */

static liquid_result_t set_arrangement(uint32_t value)
{
    if (store_set(&g_internal_rt, "luna.arrangement", TY_U32, &value) != RT_SUCCESS)
        return fail(RES_UNEXPECTED, "luna.arrangement is not stored as u32");
    return ok();
}

liquid_result_t liquid_luna_move_left(void) { return set_arrangement(1); }
liquid_result_t liquid_luna_move_right(void) { return set_arrangement(2); }

/* ---- Settings: per bundle id, persisted in settings.ini ----------------------------------- */

enum { S_BOARDED, S_CHECK_DEPS, S_MANUAL_WIFI, S_CLOSE_TRAY, S_GPU_DIFF, S_HID_INPUT, S_RETINA,
       S_COUNT };
static const char *const g_set_section[S_COUNT] = { "ui", "ui", "ui", "ui", "services",
                                                    "services", "stargate" };
static const char *const g_set_name[S_COUNT] = {
    "boarded", "check_deps_every_launch", "manual_wifi_option_in_home", "close_to_systray",
    "gpu_diff", "hid_input", "retina_mode"
};
static const bool g_set_default[S_COUNT] = { false, false, true, false, true, true, false };

typedef struct bundle_settings {
    char *bundle_id, *path;
    bool v[S_COUNT];
    struct bundle_settings *next;
} bundle_settings;

static pthread_mutex_t g_set_mu = PTHREAD_MUTEX_INITIALIZER;
static bundle_settings *g_settings;

/* Finds the settings of a bundle id, loading settings.ini on first use. Call with g_set_mu. */
static bundle_settings *settings_of(const char *bundle_id)
{
    bundle_settings *bs;
    for (bs = g_settings; bs; bs = bs->next)
        if (strcmp(bs->bundle_id, bundle_id) == 0) return bs;
    char *dir = app_dir(bundle_id);
    bs = calloc(1, sizeof *bs);
    if (!dir || !bs) { free(dir); free(bs); return NULL; }
    bs->bundle_id = xstrdup(bundle_id);
    bs->path = xprintf("%s/settings.ini", dir);
    free(dir);
    memcpy(bs->v, g_set_default, sizeof bs->v);
    FILE *f = fopen(bs->path, "r");
    if (f) {
        char line[256], section[64] = "";
        while (fgets(line, sizeof line, f)) {
            char name[128], value[64];
            if (sscanf(line, " [%63[^]]]", section) == 1) continue;
            if (sscanf(line, " %127[^= \t] = %63s", name, value) != 2) continue;
            for (int i = 0; i < S_COUNT; i++)
                if (!strcmp(section, g_set_section[i]) && !strcmp(name, g_set_name[i]))
                    bs->v[i] = !strcmp(value, "true") || !strcmp(value, "1");
        }
        fclose(f);
    }
    bs->next = g_settings;
    g_settings = bs;
    return bs;
}

/* Returns 0 or an errno value. */
static int settings_save(const bundle_settings *bs)
{
    char *dir = xstrdup(bs->path), *tmp = xprintf("%s.tmp", bs->path);
    int rc = ENOMEM;
    if (dir && tmp) {
        *strrchr(dir, '/') = '\0';
        FILE *f = mkdirs(dir) == 0 ? fopen(tmp, "w") : NULL;
        if (f) {
            const char *section = "";
            for (int i = 0; i < S_COUNT; i++) {
                if (strcmp(section, g_set_section[i]))
                    fprintf(f, "%s[%s]\n", i ? "\n" : "", section = g_set_section[i]);
                fprintf(f, "%s=%s\n", g_set_name[i], bs->v[i] ? "true" : "false");
            }
            rc = fclose(f) == 0 && rename(tmp, bs->path) == 0 ? 0 : errno;
        } else {
            rc = errno;
        }
    }
    free(dir);
    free(tmp);
    return rc;
}

static liquid_result_t settings_get(const char *bundle_id, int idx, bool *out)
{
    if (!bundle_id || !bundle_id[0] || !out) return fail(RES_INVALID_ARGUMENT, "settings: null argument");
    pthread_mutex_lock(&g_set_mu);
    bundle_settings *bs = settings_of(bundle_id);
    if (bs) *out = bs->v[idx];
    pthread_mutex_unlock(&g_set_mu);
    return bs ? ok() : fail(RES_SETTINGS_ERROR, "settings: out of memory");
}

/* Sets the settings [first, last] to value (or to their defaults when value < 0), then saves. */
static liquid_result_t settings_set(const char *bundle_id, int first, int last, int value)
{
    if (!bundle_id || !bundle_id[0]) return fail(RES_INVALID_ARGUMENT, "settings: null bundle id");
    liquid_result_t r = ok();
    pthread_mutex_lock(&g_set_mu);
    bundle_settings *bs = settings_of(bundle_id);
    if (!bs) {
        r = fail(RES_SETTINGS_ERROR, "settings: out of memory");
    } else {
        for (int i = first; i <= last; i++) bs->v[i] = value < 0 ? g_set_default[i] : value != 0;
        int err = settings_save(bs);
        if (err != 0)
            r = fail(RES_SETTINGS_ERROR, "settings: cannot write %s: %s", bs->path, strerror(err));
    }
    pthread_mutex_unlock(&g_set_mu);
    return r;
}

liquid_result_t ui_settings_manager_t_new(ui_settings_manager_t **out, const char *bundle_id)
{
    if (!out || !bundle_id || !bundle_id[0]) return fail(RES_INVALID_ARGUMENT, "settings: null argument");
    bool probe;
    liquid_result_t r = settings_get(bundle_id, S_BOARDED, &probe);   /* loads the file */
    if (r.code != RES_SUCCESS) return r;
    ui_settings_manager_t *m = calloc(1, sizeof *m);
    if (!m || !(m->bundle_id = xstrdup(bundle_id))) { free(m); return fail(RES_UNEXPECTED, "settings: out of memory"); }
    *out = m;
    return ok();
}

void ui_settings_manager_t_free(ui_settings_manager_t *m)
{
    if (!m) return;
    free(m->bundle_id);
    free(m);
}

#define MGR_BUNDLE(m) ((m) ? (m)->bundle_id : NULL)
liquid_result_t ui_settings_reset_defaults(ui_settings_manager_t *m)
{ return settings_set(MGR_BUNDLE(m), S_BOARDED, S_CLOSE_TRAY, -1); }
liquid_result_t ui_settings_get_boarded(ui_settings_manager_t *m, bool *v)
{ return settings_get(MGR_BUNDLE(m), S_BOARDED, v); }
liquid_result_t ui_settings_set_boarded(ui_settings_manager_t *m, uint8_t v)
{ return settings_set(MGR_BUNDLE(m), S_BOARDED, S_BOARDED, v != 0); }
liquid_result_t ui_settings_get_check_deps_every_launch(ui_settings_manager_t *m, bool *v)
{ return settings_get(MGR_BUNDLE(m), S_CHECK_DEPS, v); }
liquid_result_t ui_settings_set_check_deps_every_launch(ui_settings_manager_t *m, uint8_t v)
{ return settings_set(MGR_BUNDLE(m), S_CHECK_DEPS, S_CHECK_DEPS, v != 0); }
liquid_result_t ui_settings_get_manual_wifi_option_in_home(ui_settings_manager_t *m, bool *v)
{ return settings_get(MGR_BUNDLE(m), S_MANUAL_WIFI, v); }
liquid_result_t ui_settings_set_manual_wifi_option_in_home(ui_settings_manager_t *m, uint8_t v)
{ return settings_set(MGR_BUNDLE(m), S_MANUAL_WIFI, S_MANUAL_WIFI, v != 0); }
liquid_result_t ui_settings_get_close_to_systray(ui_settings_manager_t *m, bool *v)
{ return settings_get(MGR_BUNDLE(m), S_CLOSE_TRAY, v); }
liquid_result_t ui_settings_set_close_to_systray(ui_settings_manager_t *m, uint8_t v)
{ return settings_set(MGR_BUNDLE(m), S_CLOSE_TRAY, S_CLOSE_TRAY, v != 0); }

liquid_result_t services_settings_get_gpu_diff(const char *bundle_id, bool *v)
{ return settings_get(bundle_id, S_GPU_DIFF, v); }
liquid_result_t services_settings_get_hid_input(const char *bundle_id, bool *v)
{ return settings_get(bundle_id, S_HID_INPUT, v); }
liquid_result_t services_settings_reset_defaults(const char *bundle_id)
{ return settings_set(bundle_id, S_GPU_DIFF, S_HID_INPUT, -1); }
liquid_result_t stargate_settings_get_retina_mode_enabled(const char *bundle_id, bool *v)
{ return settings_get(bundle_id, S_RETINA, v); }

/* ---- Selection maths (same formulas as the UI's fallback, rounding half to even) ---------- */

liquid_result_t liquid_selection_get_fullscreen_rect(liquid_size_t client, liquid_size_t monitor,
                                                     liquid_rect_t *out)
{
    if (!out || !(client.width > 0 && client.height > 0 && monitor.width > 0 && monitor.height > 0))
        return fail(RES_INVALID_ARGUMENT, "fullscreen rect: sizes must be positive");
    double height = (double)monitor.width * ((double)client.height / (double)client.width);
    out->origin.x = 0.0f;
    out->origin.y = (float)rint(-(height - (double)monitor.height) / 2.0);
    out->size.width = monitor.width;
    out->size.height = (float)height;
    return ok();
}

liquid_result_t liquid_selection_get_zoomed_client_rect(liquid_size_t client, liquid_size_t monitor,
                                                        liquid_point_t scale, float zoom,
                                                        liquid_rect_t *out)
{
    if (!out || !(client.width > 0 && client.height > 0 && monitor.width > 0 &&
                  monitor.height > 0 && zoom > 0 && scale.x > 0 && scale.y > 0))
        return fail(RES_INVALID_ARGUMENT, "zoomed rect: sizes, scale and zoom must be positive");
    double mult = (double)(1.0f / zoom);
    double w = (double)client.width * scale.x * mult, h = (double)client.height * scale.y * mult;
    out->origin.x = (float)ceil(((double)monitor.width - w) / 2.0);
    out->origin.y = (float)ceil(((double)monitor.height - h) / 2.0);
    out->size.width = (float)w;
    out->size.height = (float)h;
    return ok();
}

/* ---- Monitors ----------------------------------------------------------------------------- */

static int read_first_line(const char *path, char *buf, size_t n)
{
    FILE *f = fopen(path, "r");
    if (!f) return -1;
    char *r = fgets(buf, (int)n, f);
    fclose(f);
    if (!r) return -1;
    buf[strcspn(buf, "\r\n")] = '\0';
    return 0;
}

static void add_monitor(liquid_monitors_t *m, int w, int h)
{
    liquid_monitor_t *d = realloc(m->data, (m->len + 1) * sizeof *d);
    if (!d) return;
    m->data = d;
    liquid_monitor_t *mon = &d[m->len];
    mon->index = (uint32_t)m->len;
    mon->scale.x = mon->scale.y = 1.0f;
    mon->upper_left_x = m->len ? d[m->len - 1].lower_right_x : 0;
    mon->upper_left_y = 0;
    mon->lower_right_x = mon->upper_left_x + w;
    mon->lower_right_y = h;
    m->len++;
}

/* Connected DRM connectors, first mode each, laid out side by side; one 1920x1080 otherwise. */
static liquid_monitors_t monitors_read(void)
{
    liquid_monitors_t m = { NULL, 0 };
    glob_t g;
    if (glob(LIQUID_DRM_DIR "/*/status", 0, NULL, &g) == 0) {
        for (size_t i = 0; i < g.gl_pathc; i++) {
            char buf[128], *modes = xstrdup(g.gl_pathv[i]);
            int w, h;
            if (!modes) continue;
            strcpy(strrchr(modes, '/') + 1, "modes");     /* "modes" is shorter than "status" */
            if (read_first_line(g.gl_pathv[i], buf, sizeof buf) == 0 && !strcmp(buf, "connected") &&
                read_first_line(modes, buf, sizeof buf) == 0 &&
                sscanf(buf, "%dx%d", &w, &h) == 2 && w > 0 && h > 0)
                add_monitor(&m, w, h);
            free(modes);
        }
        globfree(&g);
    }
    if (m.len == 0) add_monitor(&m, 1920, 1080);
    return m;
}

liquid_result_t liquid_monitors_get_all(liquid_monitors_t *out)
{
    if (!out) return fail(RES_INVALID_ARGUMENT, "monitors: null argument");
    *out = monitors_read();
    return out->len ? ok() : fail(RES_UNEXPECTED, "monitors: out of memory");
}

void liquid_monitors_free(liquid_monitors_t m) { free(m.data); }

/* ---- Networks ----------------------------------------------------------------------------- */

liquid_result_t networks_get_first_connected(networks_network_t **out)
{
    struct ifaddrs *ifs, *it;
    if (!out) return fail(RES_INVALID_ARGUMENT, "networks: null argument");
    *out = NULL;
    if (getifaddrs(&ifs) != 0) return fail(RES_NETWORKS_ERROR, "getifaddrs: %s", strerror(errno));
    for (it = ifs; it; it = it->ifa_next) {
        unsigned fl = it->ifa_flags;
        if ((fl & IFF_UP) && (fl & IFF_RUNNING) && !(fl & IFF_LOOPBACK) && it->ifa_name) break;
    }
    if (it) {
        networks_network_t *n = calloc(1, sizeof *n);
        if (n && !(n->name = xstrdup(it->ifa_name))) { free(n); n = NULL; }
        *out = n;
    }
    freeifaddrs(ifs);
    return (it && !*out) ? fail(RES_UNEXPECTED, "networks: out of memory") : ok();
}

liquid_result_t networks_get_name(networks_network_t *n, char **out)
{
    if (!n || !out) return fail(RES_INVALID_ARGUMENT, "networks: null argument");
    *out = xstrdup(n->name);
    return *out ? ok() : fail(RES_UNEXPECTED, "networks: out of memory");
}

void networks_network_t_free(networks_network_t *n)
{
    if (!n) return;
    free(n->name);
    free(n);
}

/* ---- Retina fill-rate test ---------------------------------------------------------------- */

#define RETINA_W 2732
#define RETINA_H 2048

static int measure_retina_fps(void)
{
    uint32_t *fb = malloc((size_t)RETINA_W * RETINA_H * sizeof *fb);
    if (!fb) return -1;
    volatile uint32_t sink = 0;
    double start = mono_seconds(), elapsed;
    long frames = 0;
    do {
        uint32_t t = (uint32_t)frames * 7u;
        for (uint32_t y = 0; y < RETINA_H; y++) {
            uint32_t *row = fb + (size_t)y * RETINA_W;
            uint32_t g = ((y + t) & 0xffu) << 8;
            for (uint32_t x = 0; x < RETINA_W; x++)
                row[x] = 0xff000000u | ((t & 0xffu) << 16) | g | ((x + t) & 0xffu);
        }
        sink ^= fb[(size_t)(frames % RETINA_H) * RETINA_W + (size_t)(frames % RETINA_W)];
        frames++;
        elapsed = mono_seconds() - start;
    } while (elapsed < 0.5);
    (void)sink;
    free(fb);
    return (int)lround((double)frames / elapsed);
}

liquid_result_t liquid_server_test_retina_performances(int32_t *fps)
{
    if (!fps) return fail(RES_INVALID_ARGUMENT, "retina test: null argument");
    int v = measure_retina_fps();
    if (v < 0) return fail(RES_UNEXPECTED, "retina test: cannot allocate the frame buffer");
    *fps = v;
    return ok();
}

/* ---- Performance report ------------------------------------------------------------------- */

static liquid_result_t write_report(const char *bundle_id, const char *version, const char *build,
                                    char **out_path)
{
    char stamp[64], now[64];
    char *dir = app_dir(bundle_id), *rdir = dir ? xprintf("%s/Reports", dir) : NULL, *path = NULL;
    int fd = -1;
    free(dir);
    if (!rdir) return fail(RES_UNEXPECTED, "report: out of memory");
    if (mkdirs(rdir) != 0) {
        liquid_result_t r = fail(RES_UNEXPECTED, "report: cannot create %s: %s", rdir, strerror(errno));
        free(rdir);
        return r;
    }
    time_string(stamp, sizeof stamp, 1);
    for (int i = 0; i < 100 && fd < 0; i++) {
        free(path);
        path = i ? xprintf("%s/perf-report-%s-%d.txt", rdir, stamp, i)
                 : xprintf("%s/perf-report-%s.txt", rdir, stamp);
        if (!path) break;
        fd = open(path, O_WRONLY | O_CREAT | O_EXCL, 0644);
        if (fd < 0 && errno != EEXIST) break;
    }
    FILE *f = fd >= 0 ? fdopen(fd, "w") : NULL;
    if (!f) {
        liquid_result_t r = fail(RES_UNEXPECTED, "report: cannot write in %s: %s", rdir, strerror(errno));
        if (fd >= 0) close(fd);
        free(rdir);
        free(path);
        return r;
    }
    free(rdir);

    time_string(now, sizeof now, 0);
    fprintf(f, "Performance report (stand-in engine)\n\ntime: %s\nbundle id: %s\n"
               "version: %s\nbuild: %s\n\nmonitors:\n", now, bundle_id, version, build);
    liquid_monitors_t mons = monitors_read();
    for (size_t i = 0; i < mons.len; i++) {
        const liquid_monitor_t *m = &mons.data[i];
        fprintf(f, "  #%u %dx%d at (%d,%d) scale %.2fx%.2f\n", (unsigned)m->index,
                m->lower_right_x - m->upper_left_x, m->lower_right_y - m->upper_left_y,
                m->upper_left_x, m->upper_left_y, (double)m->scale.x, (double)m->scale.y);
    }
    free(mons.data);
    networks_network_t *net = NULL;
    liquid_result_t nr = networks_get_first_connected(&net);
    fprintf(f, "\nnetwork: %s\n", net ? net->name : "none");
    free(nr.msg);
    networks_network_t_free(net);
    fprintf(f, "retina fps: %d\n\nglobal state:\n", measure_retina_fps());

    pthread_mutex_lock(&g_store_mu);
    for (const entry *e = g_entries; e; e = e->next) {
        switch (e->type) {
        case TY_BOOL: fprintf(f, "  %s (bool) = %s\n", e->key, e->v.b ? "true" : "false"); break;
        case TY_F32: fprintf(f, "  %s (f32) = %g\n", e->key, (double)e->v.f); break;
        default: fprintf(f, "  %s (u32) = %u\n", e->key, (unsigned)e->v.u); break;
        }
    }
    pthread_mutex_unlock(&g_store_mu);

    if (fclose(f) != 0) {
        liquid_result_t r = fail(RES_UNEXPECTED, "report: cannot write %s: %s", path, strerror(errno));
        free(path);
        return r;
    }
    *out_path = path;
    return ok();
}

liquid_result_t liquid_generate_perf_report(liquid_appinfo_t *ai, liquid_runtime *rt, char **out)
{
    if (!ai || !rt || !out) return fail(RES_INVALID_ARGUMENT, "report: null argument");
    return write_report(ai->bundle_id, ai->version, ai->build, out);
}

/* ---- Diagnostics and dependencies --------------------------------------------------------- */

liquid_result_t liquid_panic_test(void)
{
    return fail(RES_PANIC, "panic test: deliberate panic");
}

/* High resolution input needs the input device node; it is missing while that cannot be opened
 * for writing. */
liquid_result_t liquid_get_missing_deps(liquid_dependencies_t *deps)
{
    if (!deps) return fail(RES_INVALID_ARGUMENT, "dependencies: null argument");
    deps->data = NULL;
    deps->len = 0;
    int fd = open("/dev/uinput", O_WRONLY | O_CLOEXEC);
    if (fd >= 0) {
        close(fd);
        return ok();
    }
    deps->data = calloc(1, sizeof *deps->data);
    if (!deps->data) return fail(RES_UNEXPECTED, "dependencies: out of memory");
    deps->data[0].description = xstrdup("High resolution input");
    deps->data[0].use_case = xstrdup("pen and touch input through /dev/uinput");
    deps->data[0].operation = 0;        /* install */
    deps->len = 1;
    return ok();
}

void liquid_dependencies_free(liquid_dependencies_t deps)
{
    for (size_t i = 0; i < deps.len && deps.data; i++) {
        free(deps.data[i].description);
        free(deps.data[i].use_case);
    }
    free(deps.data);
}

/* ---- Server manager ----------------------------------------------------------------------- */

typedef struct server_event {
    liquid_server_manager_event_t ev;   /* first member: the pointer handed out */
    struct server_event *next;
} server_event;

struct liquid_server_manager {
    char *bundle_id, *version, *build;
    pthread_mutex_t mu;
    bool running, connectivity, closing;
    size_t display;
    liquid_rect_t selection;
    server_event *ev_head, *ev_tail;
    int listen_fd, wake[2];
    pthread_t thread;
    /* The client device, guarded by mu; device_fd is closed by the device thread alone. */
    int device_listen_fd, device_wake[2], device_fd, device_state;
    pthread_t device_thread;
    char *device_name, line[256];
    size_t line_len;
    unsigned ping_seq;
    bool ping_answered;
    double ping_sent_at, period_start, tick_at, rtt, last_rtt, throughput;
    uint64_t bytes;
};

#define CHECK_SERVER(s) do { if (!(s)) return fail(RES_INVALID_ARGUMENT, "server: null handle"); } while (0)
#define LOCKED(s, stmt) do { pthread_mutex_lock(&(s)->mu); stmt; pthread_mutex_unlock(&(s)->mu); } while (0)

/* A TCP socket listening on 127.0.0.1:port, or -1 with errno set. */
static int listen_loopback(int port)
{
    struct sockaddr_in addr;
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons((uint16_t)port);
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    int one = 1, fd = socket(AF_INET, SOCK_STREAM | SOCK_CLOEXEC, 0);
    if (fd < 0) return -1;
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(fd, (struct sockaddr *)&addr, sizeof addr) == 0 && listen(fd, 16) == 0) return fd;
    int err = errno;
    close(fd);
    errno = err;
    return -1;
}

static int send_all(int fd, const char *buf, size_t n)
{
    while (n > 0) {
        ssize_t w = send(fd, buf, n, MSG_NOSIGNAL);
        if (w < 0 && errno == EINTR) continue;
        if (w <= 0) return -1;
        buf += w;
        n -= (size_t)w;
    }
    return 0;
}

/* Mutex server: the first connection gets "Welcome" and becomes the bound instance; each later
 * connection makes it send "WakeUp" to the bound instance and is closed at once. When the bound
 * connection closes, the next connection becomes bound. */
static void *mutex_server_loop(void *arg)
{
    liquid_server_manager_t *s = arg;
    int bound = -1;
    for (;;) {
        struct pollfd p[3] = { { s->wake[0], POLLIN, 0 }, { s->listen_fd, POLLIN, 0 },
                               { bound, POLLIN, 0 } };
        if (poll(p, bound >= 0 ? 3 : 2, -1) < 0) {
            if (errno == EINTR) continue;
            break;
        }
        if (p[0].revents) break;                        /* liquid_server_manager_free */
        if (bound >= 0 && p[2].revents) {
            char buf[64];
            ssize_t r = recv(bound, buf, sizeof buf, MSG_DONTWAIT);
            if (r == 0 || (r < 0 && errno != EAGAIN && errno != EWOULDBLOCK && errno != EINTR)) {
                close(bound);
                bound = -1;
            }
        }
        if (p[1].revents & (POLLERR | POLLHUP | POLLNVAL)) break;
        if (!(p[1].revents & POLLIN)) continue;
        int c = accept(s->listen_fd, NULL, NULL);
        if (c < 0) {
            if (errno == EINTR || errno == ECONNABORTED || errno == EAGAIN) continue;
            break;
        }
        if (bound >= 0 && send_all(bound, "WakeUp", 6) == 0) {
            close(c);
            continue;
        }
        if (bound >= 0) close(bound);                   /* the bound instance is gone */
        bound = send_all(c, "Welcome", 7) == 0 ? c : -1;
        if (bound < 0) close(c);
    }
    if (bound >= 0) close(bound);
    return NULL;
}

static void server_push_event(liquid_server_manager_t *s, int32_t type, void *payload)
{
    server_event *e = calloc(1, sizeof *e);
    if (!e) return;
    e->ev.event_type = type;
    e->ev.payload = payload;
    if (s->ev_tail) s->ev_tail->next = e; else s->ev_head = e;
    s->ev_tail = e;
}

void liquid_server_manager_event_free(liquid_server_manager_event_t *ev);

/* ---- Client devices (protocol at the top of this file) ------------------------------------ */

#define DEVICE_PORT 44559
#define DEVICE_PROTOCOL 1
enum { DEV_NONE, DEV_HELLO, DEV_PAIRING, DEV_SESSION, DEV_ENDED };

typedef struct known_device { char *name; struct known_device *next; } known_device;
static pthread_mutex_t g_known_mu = PTHREAD_MUTEX_INITIALIZER;
static known_device *g_known;

static bool device_known(const char *name)
{
    bool found = false;
    pthread_mutex_lock(&g_known_mu);
    for (known_device *k = g_known; k && !found; k = k->next) found = !strcmp(k->name, name);
    pthread_mutex_unlock(&g_known_mu);
    return found;
}

static void device_remember(const char *name)
{
    known_device *k = calloc(1, sizeof *k);
    if (!k || !(k->name = xstrdup(name))) { free(k); return; }
    pthread_mutex_lock(&g_known_mu);
    k->next = g_known;
    g_known = k;
    pthread_mutex_unlock(&g_known_mu);
}

static void devices_forget(void)
{
    pthread_mutex_lock(&g_known_mu);
    while (g_known) {
        known_device *k = g_known;
        g_known = k->next;
        free(k->name);
        free(k);
    }
    pthread_mutex_unlock(&g_known_mu);
}

/* The functions below up to device_accept are called with s->mu held. */

/* Makes the device thread look at the state again. */
static void device_wake(liquid_server_manager_t *s)
{
    ssize_t w;
    do w = write(s->device_wake[1], "x", 1); while (w < 0 && errno == EINTR);
}

static void device_send(liquid_server_manager_t *s, const char *fmt, ...)
{
    char buf[256];
    va_list ap;
    va_start(ap, fmt);
    int n = vsnprintf(buf, sizeof buf - 1, fmt, ap);
    va_end(ap);
    if (n < 0) return;
    if (n > (int)sizeof buf - 2) n = (int)sizeof buf - 2;
    buf[n++] = '\n';
    if (send_all(s->device_fd, buf, (size_t)n) == 0) s->bytes += (uint64_t)n;
}

/* Tells the device msg, if any, and ends the connection: the device thread closes the socket
 * once the device has closed its end, or two seconds later. */
static void device_end(liquid_server_manager_t *s, const char *msg)
{
    if (s->device_state == DEV_NONE || s->device_state == DEV_ENDED) return;
    if (msg) device_send(s, "%s", msg);
    shutdown(s->device_fd, SHUT_WR);
    if (s->device_state == DEV_SESSION) server_push_event(s, EV_CLIENT_DISCONNECTED, NULL);
    s->device_state = DEV_ENDED;
    s->tick_at = mono_seconds() + 2.0;
    device_wake(s);
}

static void device_close(liquid_server_manager_t *s)
{
    close(s->device_fd);
    s->device_fd = -1;
    s->device_state = DEV_NONE;
}

/* Sends the next ping and starts the next one-second period. */
static void device_ping(liquid_server_manager_t *s, double now)
{
    s->ping_answered = false;
    s->ping_sent_at = s->period_start = now;
    s->tick_at = now + 1.0;
    s->bytes = 0;
    device_send(s, "ping %u", ++s->ping_seq);
}

static void device_session_start(liquid_server_manager_t *s)
{
    s->device_state = DEV_SESSION;
    s->rtt = s->last_rtt = s->throughput = 0.0;
    server_push_event(s, EV_SERVICES_STARTED, xstrdup(s->device_name));
    device_send(s, "welcome");
    device_ping(s, mono_seconds());
    device_wake(s);
}

/* The end of a second of the session: its network quality (rtt in ms, throughput in bytes per
 * second both ways), then the next ping. */
static void device_tick(liquid_server_manager_t *s, double now)
{
    liquid_network_quality_t *q = calloc(1, sizeof *q);
    double last_throughput = (double)s->bytes / (now - s->period_start);
    s->throughput = s->throughput > 0 ? 0.8 * s->throughput + 0.2 * last_throughput : last_throughput;
    if (q) {
        q->rtt = s->rtt;
        q->last_rtt = q->signal_rtt = s->last_rtt;
        q->throughput = s->throughput;
        q->last_throughput = last_throughput;
        q->connection_type = CONNECTION_NET4;
        server_push_event(s, EV_QUALITY_UPDATE, q);
    }
    device_ping(s, now);
}

/* The client's size and scale, the current display and the fullscreen selection on it. */
static void device_display(liquid_server_manager_t *s, float w, float h, float scale)
{
    liquid_monitors_t mons = monitors_read();
    size_t idx = s->display < mons.len ? s->display : 0;
    const liquid_monitor_t *m = &mons.data[idx];
    liquid_size_t client = { w, h };
    liquid_size_t monitor = { (float)(m->lower_right_x - m->upper_left_x),
                              (float)(m->lower_right_y - m->upper_left_y) };
    free(mons.data);
    liquid_initial_state_t *st = calloc(1, sizeof *st);
    liquid_result_t r = !(scale > 0) ? fail(RES_INVALID_ARGUMENT, "display: the scale must be positive")
                      : !st ? fail(RES_UNEXPECTED, "display: out of memory")
                      : liquid_selection_get_fullscreen_rect(client, monitor, &st->selection);
    if (r.code != RES_SUCCESS) {
        device_send(s, "error %s", r.msg);
        free(r.msg);
        free(st);
        return;
    }
    st->client_info.size = client;
    st->client_info.scale = scale;
    st->monitor_idx = idx;
    s->selection = st->selection;
    server_push_event(s, EV_VIDEO_STARTED, st);
}

static void device_line(liquid_server_manager_t *s, const char *line)
{
    int protocol, n = 0;
    unsigned seq;
    float w, h, scale;
    if (s->device_state == DEV_HELLO) {
        if (sscanf(line, "hello %d %n", &protocol, &n) != 1 || n == 0 || !line[n]) {
            device_end(s, "error expected: hello <protocol> <name>");
        } else if (protocol != DEVICE_PROTOCOL) {
            server_push_event(s, EV_INCOMPATIBLE_NET_PROTOCOL, NULL);
            device_send(s, "incompatible %d", DEVICE_PROTOCOL);
            device_end(s, NULL);
        } else {
            free(s->device_name);
            s->device_name = xstrdup(line + n);
            if (device_known(s->device_name)) {
                device_session_start(s);
            } else {
                s->device_state = DEV_PAIRING;
                server_push_event(s, EV_PAIR_REQUEST, xstrdup(s->device_name));
                device_send(s, "pairing");
            }
        }
    } else if (s->device_state == DEV_SESSION) {
        if (sscanf(line, "pong %u", &seq) == 1) {
            if (seq == s->ping_seq && !s->ping_answered) {
                s->ping_answered = true;
                s->last_rtt = (mono_seconds() - s->ping_sent_at) * 1000.0;
                s->rtt = s->rtt > 0 ? 0.875 * s->rtt + 0.125 * s->last_rtt : s->last_rtt;
            }
        } else if (sscanf(line, "display %f %f %f", &w, &h, &scale) == 3) {
            device_display(s, w, h, scale);
        } else {
            device_send(s, "error unknown line: %.200s", line);
        }
    }
}

/* Takes a new device while connectivity is on and no other device is connected. */
static void device_accept(liquid_server_manager_t *s)
{
    int c = accept(s->device_listen_fd, NULL, NULL), one = 1;
    if (c < 0) return;
    setsockopt(c, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);   /* pings measure the network */
    pthread_mutex_lock(&s->mu);
    if (s->connectivity && s->device_fd < 0) {
        s->device_fd = c;
        s->device_state = DEV_HELLO;
        s->line_len = 0;
        c = -1;
    }
    pthread_mutex_unlock(&s->mu);
    if (c >= 0) close(c);
}

static void device_read(liquid_server_manager_t *s, int fd)
{
    char buf[512];
    ssize_t r = recv(fd, buf, sizeof buf, 0);
    if (r < 0 && (errno == EINTR || errno == EAGAIN)) return;
    pthread_mutex_lock(&s->mu);
    if (r <= 0) {
        device_end(s, NULL);
        device_close(s);
    } else {
        s->bytes += (uint64_t)r;
        for (ssize_t i = 0; i < r && s->device_state != DEV_ENDED; i++) {
            if (buf[i] == '\n') {
                s->line[s->line_len] = '\0';
                if (s->line_len && s->line[s->line_len - 1] == '\r') s->line[s->line_len - 1] = '\0';
                s->line_len = 0;
                device_line(s, s->line);
            } else if (s->line_len < sizeof s->line - 1) {
                s->line[s->line_len++] = buf[i];
            }
        }
    }
    pthread_mutex_unlock(&s->mu);
}

/* Accepts devices, reads their lines and keeps the session's one-second ticks. */
static void *device_loop(void *arg)
{
    liquid_server_manager_t *s = arg;
    for (;;) {
        pthread_mutex_lock(&s->mu);
        double now = mono_seconds();
        if (s->device_state == DEV_SESSION && now >= s->tick_at) device_tick(s, now);
        if (s->device_state == DEV_ENDED && now >= s->tick_at) device_close(s);
        bool closing = s->closing;
        bool timed = s->device_state == DEV_SESSION || s->device_state == DEV_ENDED;
        int fd = s->device_fd, timeout = timed ? (int)ceil((s->tick_at - now) * 1000.0) : -1;
        pthread_mutex_unlock(&s->mu);
        if (closing) break;
        struct pollfd p[3] = { { s->device_wake[0], POLLIN, 0 }, { s->device_listen_fd, POLLIN, 0 },
                               { fd, POLLIN, 0 } };
        if (poll(p, fd >= 0 ? 3 : 2, timeout) < 0) {
            if (errno == EINTR) continue;
            break;
        }
        if (p[0].revents) {
            char drain[64];
            if (read(s->device_wake[0], drain, sizeof drain) < 0 && errno != EINTR) break;
        }
        /* The leaving device first, so that the device after it finds the place free. */
        if (fd >= 0 && p[2].revents) device_read(s, fd);
        if (p[1].revents & POLLIN) device_accept(s);
    }
    return NULL;
}

/* Closes the listeners and every socket, joins the threads and frees the server. */
static void server_destroy(liquid_server_manager_t *s, bool thread_started)
{
    if (s->running) {
        LOCKED(s, s->closing = true; device_wake(s));
        pthread_join(s->device_thread, NULL);
    }
    if (s->device_fd >= 0) close(s->device_fd);
    if (s->device_listen_fd >= 0) close(s->device_listen_fd);
    if (s->device_wake[0] >= 0) { close(s->device_wake[0]); close(s->device_wake[1]); }
    free(s->device_name);
    if (thread_started) {
        ssize_t w;
        do w = write(s->wake[1], "x", 1); while (w < 0 && errno == EINTR);
        shutdown(s->listen_fd, SHUT_RDWR);
        pthread_join(s->thread, NULL);
    }
    if (s->listen_fd >= 0) close(s->listen_fd);
    if (s->wake[0] >= 0) { close(s->wake[0]); close(s->wake[1]); }
    while (s->ev_head) {
        server_event *e = s->ev_head;
        s->ev_head = e->next;
        liquid_server_manager_event_free(&e->ev);
    }
    pthread_mutex_destroy(&s->mu);
    free(s->bundle_id);
    free(s->version);
    free(s->build);
    free(s);
}

liquid_result_t liquid_server_manager_new(liquid_server_manager_t **out, liquid_appinfo_t *ai)
{
    if (!out || !ai) return fail(RES_INVALID_ARGUMENT, "server: null argument");
    liquid_server_manager_t *s = calloc(1, sizeof *s);
    if (!s) return fail(RES_UNEXPECTED, "server: out of memory");
    s->bundle_id = xstrdup(ai->bundle_id);
    s->version = xstrdup(ai->version);
    s->build = xstrdup(ai->build);
    s->connectivity = true;
    s->wake[0] = s->wake[1] = -1;
    s->device_listen_fd = s->device_fd = s->device_wake[0] = s->device_wake[1] = -1;
    pthread_mutex_init(&s->mu, NULL);

    const char *step = "listen";
    s->listen_fd = listen_loopback(MUTEX_PORT);
    if (s->listen_fd >= 0) {
        step = "pipe";
        if (pipe(s->wake) == 0) {
            step = "thread";
            if (pthread_create(&s->thread, NULL, mutex_server_loop, s) == 0) {
                *out = s;
                log_internal(LVL_INFO, "mutex server listening on 127.0.0.1:44558");
                return ok();
            }
            errno = EAGAIN;
        }
    }
    liquid_result_t r = fail(RES_UNEXPECTED, "mutex server on 127.0.0.1:%d: %s failed: %s",
                             MUTEX_PORT, step, strerror(errno));
    server_destroy(s, false);
    return r;
}

void liquid_server_manager_free(liquid_server_manager_t *s)
{
    if (s) server_destroy(s, true);
}

/* Starts taking client devices on 127.0.0.1:$LIQUID_DEVICE_PORT (default DEVICE_PORT). */
liquid_result_t liquid_server_manager_start(liquid_server_manager_t *s, uint8_t full_stack)
{
    CHECK_SERVER(s);
    (void)full_stack;
    if (s->running) return ok();
    const char *setting = getenv("LIQUID_DEVICE_PORT");
    int port = setting && atoi(setting) > 0 ? atoi(setting) : DEVICE_PORT;
    s->device_listen_fd = listen_loopback(port);
    if (s->device_listen_fd >= 0 && pipe(s->device_wake) == 0) {
        if (pthread_create(&s->device_thread, NULL, device_loop, s) == 0) {
            char *msg = xprintf("client devices accepted on 127.0.0.1:%d", port);
            log_internal(LVL_INFO, msg);
            free(msg);
            s->running = true;
            return ok();
        }
        close(s->device_wake[0]);
        close(s->device_wake[1]);
        s->device_wake[0] = s->device_wake[1] = -1;
        errno = EAGAIN;
    }
    int err = errno;
    if (s->device_listen_fd >= 0) close(s->device_listen_fd);
    s->device_listen_fd = -1;
    return fail(RES_UNEXPECTED, "devices on 127.0.0.1:%d: %s", port, strerror(err));
}

liquid_result_t liquid_server_manager_set_connectivity_enabled(liquid_server_manager_t *s, uint8_t on)
{
    CHECK_SERVER(s);
    pthread_mutex_lock(&s->mu);
    if (!on && s->device_state != DEV_NONE && s->device_state != DEV_ENDED) {
        bool session = s->device_state == DEV_SESSION;
        device_end(s, "bye");
        if (session) server_push_event(s, EV_SERVICES_STOPPED, NULL);
    }
    s->connectivity = on != 0;
    pthread_mutex_unlock(&s->mu);
    return ok();
}

liquid_result_t liquid_server_manager_approve_pairing(liquid_server_manager_t *s, uint8_t approve)
{
    CHECK_SERVER(s);
    pthread_mutex_lock(&s->mu);
    bool pending = s->device_state == DEV_PAIRING;
    if (pending && approve) {
        device_remember(s->device_name);
        device_session_start(s);
    } else if (pending) {
        device_end(s, "refused");
    }
    pthread_mutex_unlock(&s->mu);
    if (!pending)
        return fail(RES_INVALID_SESSION, "no pending pairing request to %s", approve ? "approve" : "refuse");
    return ok();
}

liquid_result_t liquid_server_manager_disconnect(liquid_server_manager_t *s)
{
    CHECK_SERVER(s);
    LOCKED(s, device_end(s, "bye"));
    return ok();
}

liquid_result_t liquid_server_manager_try_recv_event(liquid_server_manager_t *s,
                                                     liquid_server_manager_event_t **out)
{
    if (!s || !out) return fail(RES_INVALID_ARGUMENT, "server: null argument");
    pthread_mutex_lock(&s->mu);
    server_event *e = s->ev_head;
    if (e) {
        s->ev_head = e->next;
        if (!s->ev_head) s->ev_tail = NULL;
    }
    pthread_mutex_unlock(&s->mu);
    *out = e ? &e->ev : NULL;
    if (!e) {
        liquid_result_t r = { RES_EMPTY_CHANNEL, NULL };
        return r;
    }
    return ok();
}

void liquid_server_manager_event_free(liquid_server_manager_event_t *ev)
{
    if (!ev) return;
    if (ev->event_type == EV_QR_CODE_GENERATED && ev->payload)
        free(((liquid_server_manager_qrinfo_t *)ev->payload)->text);
    free(ev->payload);
    free((server_event *)ev);
}

liquid_result_t liquid_server_event_get_quality(liquid_server_manager_event_t *ev,
                                                liquid_network_quality_t **out)
{
    if (!ev || !out || ev->event_type != EV_QUALITY_UPDATE || !ev->payload)
        return fail(RES_INVALID_ARGUMENT, "event is not a quality update");
    *out = ev->payload;                         /* owned by the event */
    return ok();
}

liquid_result_t liquid_server_manager_qrinfo_get_string(liquid_server_manager_qrinfo_t *qr, char **out)
{
    if (!qr || !out || !qr->text) return fail(RES_INVALID_ARGUMENT, "qrinfo: null argument");
    *out = xstrdup(qr->text);
    return ok();
}

liquid_result_t liquid_server_manager_qrinfo_get_code(liquid_server_manager_qrinfo_t *qr,
                                                      uint8_t **data, size_t *len)
{
    if (!qr || !data || !len || !qr->text) return fail(RES_INVALID_ARGUMENT, "qrinfo: null argument");
    *data = (uint8_t *)qr->text;                /* owned by the qrinfo */
    *len = strlen(qr->text);
    return ok();
}

/* Shrinks the selection about its centre to fit the monitor, keeping its aspect ratio, then
 * moves it inside (monitor-local coordinates). An empty selection becomes the whole monitor. */
static liquid_rect_t fit_selection(liquid_rect_t r, float mw, float mh)
{
    if (!(r.size.width > 0 && r.size.height > 0)) {
        liquid_rect_t whole = { { 0.0f, 0.0f }, { mw, mh } };
        return whole;
    }
    float k = fminf(1.0f, fminf(mw / r.size.width, mh / r.size.height));
    r.origin.x += r.size.width * (1.0f - k) / 2.0f;
    r.origin.y += r.size.height * (1.0f - k) / 2.0f;
    r.size.width *= k;
    r.size.height *= k;
    r.origin.x = fminf(fmaxf(r.origin.x, 0.0f), mw - r.size.width);
    r.origin.y = fminf(fmaxf(r.origin.y, 0.0f), mh - r.size.height);
    return r;
}

liquid_result_t liquid_server_manager_set_display(liquid_server_manager_t *s, size_t index,
                                                  liquid_rect_t *initial, liquid_rect_t *out)
{
    if (!s || !out) return fail(RES_INVALID_ARGUMENT, "set display: null argument");
    liquid_monitors_t mons = monitors_read();
    if (index >= mons.len) {
        size_t n = mons.len;
        free(mons.data);
        return fail(RES_INVALID_ARGUMENT, "set display: index %zu out of range (%zu monitors)", index, n);
    }
    const liquid_monitor_t *m = &mons.data[index];
    float mw = (float)(m->lower_right_x - m->upper_left_x);
    float mh = (float)(m->lower_right_y - m->upper_left_y);
    liquid_rect_t empty = { { 0.0f, 0.0f }, { 0.0f, 0.0f } };
    liquid_rect_t sel = fit_selection(initial ? *initial : empty, mw, mh);
    free(mons.data);
    LOCKED(s, s->display = index; s->selection = sel);
    *out = sel;
    return ok();
}

liquid_result_t liquid_server_manager_set_selection(liquid_server_manager_t *s, liquid_rect_t *sel)
{
    if (!s || !sel) return fail(RES_INVALID_ARGUMENT, "set selection: null argument");
    LOCKED(s, s->selection = *sel);
    return ok();
}

liquid_result_t liquid_server_manager_send_report(liquid_server_manager_t *s)
{
    char *path = NULL;
    CHECK_SERVER(s);
    liquid_result_t r = write_report(s->bundle_id, s->version, s->build, &path);
    if (r.code == RES_SUCCESS) {
        char *msg = xprintf("report written to %s", path);
        log_internal(LVL_INFO, msg);
        free(msg);
    }
    free(path);
    return r;
}

/* Paired devices hold the network secret: a new one makes every known device pair again. */
liquid_result_t liquid_server_manager_reset_network_secret(liquid_server_manager_t *s)
{
    CHECK_SERVER(s);
    devices_forget();
    return ok();
}

liquid_result_t liquid_server_manager_reset_network_prefs(liquid_server_manager_t *s)
{
    CHECK_SERVER(s);
    LOCKED(s, s->connectivity = true);
    return liquid_server_manager_reset_network_secret(s);
}

liquid_result_t liquid_server_manager_reset_stargate_prefs(liquid_server_manager_t *s, uint8_t retina)
{
    CHECK_SERVER(s);
    return settings_set(s->bundle_id, S_RETINA, S_RETINA, retina != 0);
}

liquid_result_t liquid_server_manager_set_setting(liquid_server_manager_t *s,
                                                  liquid_server_manager_setting setting)
{
    static const int idx[] = { S_RETINA, S_GPU_DIFF, S_HID_INPUT };
    CHECK_SERVER(s);
    if (setting.tag < 0 || setting.tag > 2)
        return fail(RES_INVALID_ARGUMENT, "unknown server setting %d", (int)setting.tag);
    return settings_set(s->bundle_id, idx[setting.tag], idx[setting.tag], setting.value != 0);
}

liquid_result_t liquid_server_test_client_crash(liquid_server_manager_t *s)
{
    CHECK_SERVER(s);
    pthread_mutex_lock(&s->mu);
    bool session = s->device_state == DEV_SESSION;
    if (session) device_end(s, "drop");
    pthread_mutex_unlock(&s->mu);
    return session ? ok() : fail(RES_INVALID_SESSION, "client crash test: no client is connected");
}
