/* Stand-in for the COM runtime's CoCreateInstance and for the SyvoLin speech engine, for Mono on
 * Linux, where neither exists. Mono loads it as ole32.dll: it is built into stubs/libole32.so and
 * found through LD_LIBRARY_PATH. It is not the engine and makes no sound: it keeps each object's
 * state, speaking time, events and files plainly, so that the library's jobs run. No key is ever
 * accepted; the engine runs unregistered. */
#define _GNU_SOURCE
#include <spawn.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

typedef int32_t HRESULT;
typedef uint16_t *BSTR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint16_t vt, reserved[3]; union { int32_t i4; BSTR str; } v; } VARIANT;

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define CONNECT_E_NOCONNECTION ((HRESULT)0x80040200)
#define VT_I4 3
#define VT_BSTR 8

static const GUID CLSID_THSynthesizer = {0xD3527DAB, 0xF4A5, 0x473A, {0xB7, 0xCC, 0xCA, 0x2D, 0xB8, 0x49, 0x25, 0x9B}};
static const GUID IID_IUnknown = {0, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_BelnoNo = {0x0C8D1B61, 0xF189, 0x44B0, {0xA4, 0xBE, 0xCE, 0x5E, 0xB5, 0xAE, 0x95, 0xB1}};
static const GUID IID_BelnoNoEvents = {0xE6F8D856, 0xA16B, 0x4366, {0x89, 0xD4, 0x22, 0x11, 0x7E, 0x9B, 0xA8, 0xF7}};
static const GUID IID_IConnectionPointContainer = {0xB196B284, 0xBAB4, 0x101A, {0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07}};
static const GUID IID_IConnectionPoint = {0xB196B286, 0xBAB4, 0x101A, {0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07}};

/* id, name, language, gender */
static const char *const voices[][4] = {
    {"anna-en", "Anna", "en-US", "female"},
    {"boris-de", "Boris", "de-DE", "male"},
};
#define VOICE_COUNT ((int)(sizeof voices / sizeof voices[0]))
static const char *const voice_params[] = {"id", "name", "language", "gender"};

typedef struct { int cookie; void **sink; } Connection;
typedef struct { int word, a, b, ms; } Item; /* a word (offset, viseme, ms) or a bookmark (number) */

/* One object, three faces: BelnoNo, its IConnectionPointContainer, and the connection point of
 * _BelnoNoEvents, which shares the object's reference count. */
typedef struct {
    void **vtbl, **container, **point;
    int refs, initialised, voice, rate, pitch, volume, dialog;
    int status, speak_data; /* status: 0 idle, 1 speaking, 2 paused */
    double started, spoken_ms, total_ms;
    char error[512], *temp_path;
    Connection *connections;
    int connection_count, last_cookie;
} Engine;

#define FROM(p, face) ((Engine *)((char *)(p) - offsetof(Engine, face)))
#define FIRE(e, slot, type, ...) \
    for (int n_ = 0; n_ < (e)->connection_count; n_++) { \
        void **s_ = (e)->connections[n_].sink; ((type)(*(void ***)s_)[slot])(s_, ##__VA_ARGS__); }
typedef void (*Event0)(void *);
typedef void (*Event1)(void *, int);
typedef void (*Event2)(void *, int, int);
typedef void (*Event6)(void *, int, int, int, int, int, int);

static int same(const GUID *a, const GUID *b) { return memcmp(a, b, sizeof *a) == 0; }
static size_t bstr_len(BSTR s) { return s ? ((uint32_t *)s)[-1] / 2 : 0; }

static char *utf8(BSTR s)
{
    size_t n = bstr_len(s);
    unsigned char *out = malloc(n * 3 + 1), *q = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *q++ = c;
        else {
            int more = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
            *q++ = (0xFF << (7 - more)) | c >> (6 * more);
            while (more--) *q++ = 0x80 | ((c >> (6 * more)) & 0x3F);
        }
    }
    *q = 0;
    return (char *)out;
}

/* A BSTR as Mono on Linux frees it: length in bytes, then NUL-terminated UTF-16, in one malloc. */
static BSTR bstr(const char *s)
{
    uint32_t *block = malloc(4 + (strlen(s) + 1) * 2);
    BSTR start = (BSTR)(block + 1), q = start;
    for (const unsigned char *p = (const unsigned char *)s; *p;) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            *q++ = 0xD800 | c >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        *q++ = c;
    }
    *q = 0;
    *block = (q - start) * 2;
    return start;
}

static double now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1e3 + t.tv_nsec / 1e6;
}

static int fail(Engine *e, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(e->error, sizeof e->error, format, args);
    va_end(args);
    return 0;
}

/* Every call but GetError starts here: it clears the last error and needs a running engine. */
static int ready(Engine *e)
{
    e->error[0] = 0;
    return e->initialised || fail(e, "The engine is not initialised: call Init first.");
}

static HRESULT put_bool(int16_t *r, int ok) { *r = ok ? -1 : 0; return S_OK; }
static HRESULT put_int(VARIANT *r, int value) { memset(r, 0, sizeof *r); r->vt = VT_I4; r->v.i4 = value; return S_OK; }
static HRESULT put_text(VARIANT *r, const char *text) { memset(r, 0, sizeof *r); r->vt = VT_BSTR; r->v.str = bstr(text); return S_OK; }

static HRESULT not_implemented(void) { return E_NOTIMPL; }

static HRESULT QueryInterface(Engine *e, const GUID *iid, void **out)
{
    if (same(iid, &IID_IUnknown) || same(iid, &IID_BelnoNo)) *out = &e->vtbl;
    else if (same(iid, &IID_IConnectionPointContainer)) *out = &e->container;
    else { *out = NULL; return E_NOINTERFACE; }
    e->refs++;
    return S_OK;
}

static uint32_t AddRef(Engine *e) { return ++e->refs; }

static uint32_t Release(Engine *e)
{
    if (--e->refs) return e->refs;
    /* Sinks still advised are not released: when Mono's finalizer gets here at shutdown, it has
     * already freed their wrappers. */
    free(e->connections);
    free(e->temp_path);
    free(e);
    return 0;
}

static int is_space(uint16_t c) { return c == ' ' || (c >= '\t' && c <= '\r'); }

/* Splits the text into words and \mrk=N\ bookmarks in text order; returns its speaking time. */
static double parse(Engine *e, BSTR text, Item *items, int *count)
{
    size_t n = bstr_len(text), i = 0, spoken = 0;
    int per_char = 60 - 4 * e->rate;
    *count = 0;
    while (i < n) {
        size_t j = i + 5;
        int mark = 0;
        if (n - i > 6 && !memcmp(text + i, u"\\mrk=", 10)) {
            while (j < n && text[j] >= '0' && text[j] <= '9') mark = mark * 10 + text[j++] - '0';
            if (j > i + 5 && j < n && text[j] == '\\') {
                items[(*count)++] = (Item){0, mark, 0, 0};
                i = j + 1;
                continue;
            }
        }
        if (is_space(text[i])) { i++; spoken++; continue; }
        size_t start = i++;
        while (i < n && !is_space(text[i]) && text[i] != '\\') i++;
        int first = text[start] | 0x20;
        items[(*count)++] = (Item){1, start, first >= 'a' && first <= 'z' ? first - 'a' + 1 : 0, (i - start) * per_char};
        spoken += i - start;
    }
    return spoken * per_char;
}

static void end_speech(Engine *e)
{
    if (!e->status) return;
    e->status = 0;
    FIRE(e, 10, Event1, e->speak_data);
    FIRE(e, 8, Event0);
}

/* Ends the speech once its time has passed; returns the status. */
static int settle(Engine *e)
{
    if (e->status == 1 && e->spoken_ms + now_ms() - e->started >= e->total_ms) end_speech(e);
    return e->status;
}

static HRESULT Init(Engine *e, BSTR flags, BSTR key, int16_t *r)
{
    e->error[0] = 0;
    if (bstr_len(key)) return put_bool(r, fail(e, "Init: the key is refused; no key is accepted."));
    e->initialised = 1;
    e->voice = e->rate = e->pitch = 0;
    e->volume = 100;
    return put_bool(r, 1);
}

static HRESULT SelectVoice(Engine *e, BSTR id, int16_t *r)
{
    int ok = 0;
    if (ready(e)) {
        char *name = utf8(id);
        for (int i = 0; i < VOICE_COUNT && !ok; i++)
            if (!strcmp(voices[i][0], name)) e->voice = i, ok = 1;
        if (!ok) fail(e, "SelectVoice: unknown voice '%s'.", name);
        free(name);
    }
    return put_bool(r, ok);
}

static FILE *open_output(Engine *e, char **name)
{
    if (**name) return fopen(*name, "wb");
    const char *dir = e->temp_path ? e->temp_path : getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp";
    size_t size = strlen(dir) + 24;
    *name = realloc(*name, size);
    snprintf(*name, size, "%s/syvolin-XXXXXX.wav", dir);
    int fd = mkstemps(*name, 4);
    return fd < 0 ? NULL : fdopen(fd, "wb");
}

static void put_le(FILE *f, uint32_t value, int bytes)
{
    for (int i = 0; i < bytes; i++) fputc(value >> (8 * i) & 0xFF, f);
}

/* A WAV of silence, 16-bit mono PCM at 16 kHz, as long as the text's speaking time. */
static HRESULT SpeakToFile(Engine *e, BSTR flags, BSTR text, BSTR file_name, VARIANT *r)
{
    if (!ready(e)) return put_text(r, "");
    Item *items = malloc((bstr_len(text) + 1) * sizeof *items);
    int count;
    uint32_t size = (uint32_t)parse(e, text, items, &count) * 32;
    free(items);
    char *name = utf8(file_name);
    FILE *f = open_output(e, &name);
    int ok = f != NULL;
    if (f) {
        fputs("RIFF", f); put_le(f, 36 + size, 4); fputs("WAVEfmt ", f);
        put_le(f, 16, 4); put_le(f, 1, 2); put_le(f, 1, 2); put_le(f, 16000, 4); put_le(f, 32000, 4);
        put_le(f, 2, 2); put_le(f, 16, 2); fputs("data", f); put_le(f, size, 4);
        for (uint32_t i = 0; i < size; i++) fputc(0, f);
        ok = fclose(f) == 0;
    }
    HRESULT hr = ok ? put_text(r, name) : (fail(e, "SpeakToFile: cannot write '%s'.", name), put_text(r, ""));
    free(name);
    return hr;
}

static HRESULT DeleteFile(Engine *e, BSTR file_name, int16_t *r)
{
    int ok = 0;
    if (ready(e)) {
        char *name = utf8(file_name);
        ok = unlink(name) == 0 || fail(e, "DeleteFile: cannot delete '%s'.", name);
        free(name);
    }
    return put_bool(r, ok);
}

static HRESULT ReadFile(Engine *e, BSTR file_name, VARIANT *r)
{
    if (!ready(e)) return put_text(r, "");
    char *name = utf8(file_name), *text = NULL;
    size_t size = 0;
    FILE *f = fopen(name, "rb"), *content = open_memstream(&text, &size);
    for (int c; f && (c = fgetc(f)) != EOF;) fputc(c, content);
    fclose(content);
    if (f) fclose(f);
    else fail(e, "ReadFile: cannot read '%s'.", name);
    put_text(r, text);
    free(text);
    free(name);
    return S_OK;
}

static HRESULT GetVoiceCount(Engine *e, VARIANT *r) { return put_int(r, ready(e) ? VOICE_COUNT : 0); }

static HRESULT GetVoiceName(Engine *e, int index, VARIANT *r)
{
    char text[128] = "";
    if (ready(e)) {
        if (index >= 0 && index < VOICE_COUNT) snprintf(text, sizeof text, "%s\t%s", voices[index][1], voices[index][0]);
        else fail(e, "GetVoiceName: there is no voice %d.", index);
    }
    return put_text(r, text);
}

static HRESULT GetVoiceParam(Engine *e, BSTR selector, VARIANT *r)
{
    const char *value = "";
    if (ready(e)) {
        char *name = utf8(selector);
        int i = 0;
        while (i < 4 && strcmp(voice_params[i], name)) i++;
        if (i < 4) value = voices[e->voice][i];
        else fail(e, "GetVoiceParam: unknown parameter '%s'.", name);
        free(name);
    }
    return put_text(r, value);
}

static HRESULT GetError(Engine *e, BSTR *r) { *r = bstr(e->error); return S_OK; }

static HRESULT Speak(Engine *e, BSTR flags, BSTR text, int speak_data, int16_t *r)
{
    if (!ready(e)) return put_bool(r, 0);
    if (!bstr_len(text)) return put_bool(r, fail(e, "Speak: the text is empty."));
    end_speech(e);
    Item *items = malloc(bstr_len(text) * sizeof *items);
    int count;
    e->total_ms = parse(e, text, items, &count);
    e->spoken_ms = 0;
    e->started = now_ms();
    e->status = 1;
    e->speak_data = speak_data;
    FIRE(e, 7, Event0);
    FIRE(e, 9, Event1, speak_data);
    for (int i = 0; i < count; i++) {
        if (!items[i].word) { FIRE(e, 11, Event2, speak_data, items[i].a); continue; }
        int next = i + 1;
        while (next < count && !items[next].word) next++;
        FIRE(e, 12, Event6, speak_data, items[i].a, items[i].b, items[i].ms, next < count ? items[next].b : 0, 0);
    }
    free(items);
    return put_bool(r, 1);
}

static HRESULT Stop(Engine *e, int16_t *r)
{
    int ok = ready(e);
    if (ok) end_speech(e);
    return put_bool(r, ok);
}

static HRESULT Pause(Engine *e, int16_t execute, int16_t *r)
{
    int ok = ready(e) && (settle(e) == 1 || fail(e, "Pause: nothing is speaking."));
    if (ok && execute) {
        e->spoken_ms += now_ms() - e->started;
        e->status = 2;
    }
    return put_bool(r, ok);
}

static HRESULT Resume(Engine *e, int16_t execute, int16_t *r)
{
    int ok = ready(e) && (e->status == 2 || fail(e, "Resume: nothing is paused."));
    if (ok && execute) {
        e->started = now_ms();
        e->status = 1;
    }
    return put_bool(r, ok);
}

static HRESULT GetStatus(Engine *e, VARIANT *r) { return put_int(r, ready(e) ? settle(e) : 0); }

static HRESULT Free(Engine *e)
{
    e->error[0] = 0;
    end_speech(e);
    e->initialised = 0;
    return S_OK;
}

static HRESULT set_setting(Engine *e, int *setting, int value, int low, int high, const char *name, int16_t *r)
{
    int ok = ready(e) && ((value >= low && value <= high) || fail(e, "%s: %d is outside %d to %d.", name, value, low, high));
    if (ok) *setting = value;
    return put_bool(r, ok);
}

static HRESULT GetRate(Engine *e, VARIANT *r) { return put_int(r, ready(e) ? e->rate : 0); }
static HRESULT SetRate(Engine *e, int rate, int16_t *r) { return set_setting(e, &e->rate, rate, -10, 10, "SetRate", r); }
static HRESULT GetPitch(Engine *e, VARIANT *r) { return put_int(r, ready(e) ? e->pitch : 0); }
static HRESULT SetPitch(Engine *e, int pitch, int16_t *r) { return set_setting(e, &e->pitch, pitch, -10, 10, "SetPitch", r); }
static HRESULT GetVolume(Engine *e, VARIANT *r) { return put_int(r, ready(e) ? e->volume : 0); }
static HRESULT SetVolume(Engine *e, int volume, int16_t *r) { return set_setting(e, &e->volume, volume, 0, 100, "SetVolume", r); }

/* The engine's own dialog is not rebuilt: the handle is kept. */
static HRESULT AdjustDialog(Engine *e, int window, int16_t *r)
{
    int ok = ready(e);
    if (ok) e->dialog = window;
    return put_bool(r, ok);
}

/* Hands the encoding to Debian's lame, run as a child process. */
static HRESULT WavToMp3(Engine *e, BSTR flags, BSTR file_in, BSTR file_out, VARIANT *r)
{
    if (!ready(e)) return put_text(r, "");
    extern char **environ;
    char *in = utf8(file_in), *out = utf8(file_out), *argv[] = {"lame", "--quiet", in, out, NULL};
    pid_t pid;
    int status = -1;
    if (posix_spawnp(&pid, "lame", NULL, NULL, argv, environ) == 0) waitpid(pid, &status, 0);
    HRESULT hr = status == 0 ? put_text(r, out) : (fail(e, "WavToMp3: lame could not encode '%s'.", in), put_text(r, ""));
    free(in);
    free(out);
    return hr;
}

static HRESULT SetTempPath(Engine *e, BSTR path, int16_t *r)
{
    int ok = 0;
    if (ready(e)) {
        char *name = utf8(path);
        struct stat info;
        ok = (stat(name, &info) == 0 && S_ISDIR(info.st_mode)) || fail(e, "SetTempPath: '%s' is not a folder.", name);
        if (ok) free(e->temp_path), e->temp_path = name;
        else free(name);
    }
    return put_bool(r, ok);
}

static HRESULT GetDefaultVoice(Engine *e, VARIANT *r)
{
    const char *id = getenv("SYVOLIN_DEFAULT_VOICE"); /* stands for the system's default-voice setting */
    return put_text(r, ready(e) && id ? id : "");
}

static void *engine_vtbl[] = {
    QueryInterface, AddRef, Release,
    not_implemented, not_implemented, not_implemented, not_implemented, /* IDispatch */
    Init, SelectVoice, SpeakToFile, DeleteFile, ReadFile, GetVoiceCount, GetVoiceName, GetVoiceParam,
    GetError, Speak, Stop, Pause, Resume, GetStatus, Free, GetRate, SetRate, GetPitch, SetPitch,
    GetVolume, SetVolume, AdjustDialog, WavToMp3, SetTempPath, GetDefaultVoice,
};

static HRESULT container_QueryInterface(void *p, const GUID *iid, void **out) { return QueryInterface(FROM(p, container), iid, out); }
static uint32_t container_AddRef(void *p) { return AddRef(FROM(p, container)); }
static uint32_t container_Release(void *p) { return Release(FROM(p, container)); }

static HRESULT FindConnectionPoint(void *p, const GUID *iid, void **out)
{
    Engine *e = FROM(p, container);
    if (!same(iid, &IID_BelnoNoEvents)) { *out = NULL; return CONNECT_E_NOCONNECTION; }
    *out = &e->point;
    e->refs++;
    return S_OK;
}

static void *container_vtbl[] = {
    container_QueryInterface, container_AddRef, container_Release,
    not_implemented /* EnumConnectionPoints */, FindConnectionPoint,
};

static HRESULT point_QueryInterface(void *p, const GUID *iid, void **out)
{
    if (!same(iid, &IID_IUnknown) && !same(iid, &IID_IConnectionPoint)) { *out = NULL; return E_NOINTERFACE; }
    *out = p;
    FROM(p, point)->refs++;
    return S_OK;
}

static uint32_t point_AddRef(void *p) { return AddRef(FROM(p, point)); }
static uint32_t point_Release(void *p) { return Release(FROM(p, point)); }

static HRESULT Advise(void *p, void **unknown, uint32_t *cookie)
{
    Engine *e = FROM(p, point);
    void **sink;
    HRESULT hr = ((HRESULT (*)(void *, const GUID *, void **))(*(void ***)unknown)[0])(unknown, &IID_BelnoNoEvents, (void **)&sink);
    if (hr) return hr;
    e->connections = realloc(e->connections, (e->connection_count + 1) * sizeof *e->connections);
    e->connections[e->connection_count++] = (Connection){*cookie = ++e->last_cookie, sink};
    return S_OK;
}

static HRESULT Unadvise(void *p, uint32_t cookie)
{
    Engine *e = FROM(p, point);
    for (int i = 0; i < e->connection_count; i++) {
        if (e->connections[i].cookie != (int)cookie) continue;
        void **sink = e->connections[i].sink;
        memmove(e->connections + i, e->connections + i + 1, (--e->connection_count - i) * sizeof *e->connections);
        ((uint32_t (*)(void *))(*(void ***)sink)[2])(sink);
        return S_OK;
    }
    return CONNECT_E_NOCONNECTION;
}

static void *point_vtbl[] = {
    point_QueryInterface, point_AddRef, point_Release,
    not_implemented /* GetConnectionInterface */, not_implemented /* GetConnectionPointContainer */,
    Advise, Unadvise, not_implemented /* EnumConnections */,
};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    if (!same(clsid, &CLSID_THSynthesizer)) { *out = NULL; return REGDB_E_CLASSNOTREG; }
    Engine *e = calloc(1, sizeof *e);
    e->vtbl = engine_vtbl;
    e->container = container_vtbl;
    e->point = point_vtbl;
    HRESULT hr = QueryInterface(e, iid, out);
    if (hr) free(e);
    return hr;
}
