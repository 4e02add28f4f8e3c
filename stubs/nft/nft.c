/* Stand-in for the native tracking library "nft" and the camera device it drives: both are the
 * maker's or a device's and cannot be had. Plain C, no dependency: every libnft_* function that
 * the C# wrappers call, with NativeAPI's signatures (bool as int, structs by value), its answers
 * computed from its inputs. Built as libnft.so (RGBA8 frames) and, with -DNFT_BGRA, as
 * lib__Internal.so, which stands in for the iOS app binary (BGRA8 frames). */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int x, y; } Vector2i;
typedef struct { float x, y; } Vector2f;
typedef struct { float x, y, z; } Vector3f;
typedef struct { float x, y, z, w; } Vector4f;
typedef struct { float m[12]; } Matrix34f; /* row-major 3x4 */
typedef struct { float m[16]; } Matrix44f; /* column-major 4x4 */

enum { PIX_FMT_UNK = 0, PIX_FMT_RGBA8 = 6, PIX_FMT_BGRA8 = 7 };
enum { TARGET_UNK = -1, TARGET_2D = 0, TARGET_CYLINDER = 1 };
enum { TRACKING_LOST = -1, TRACKING_GOOD = 1 };
enum { TRIGGER_AUTO = 1, MACRO = 4 };

static const Vector2i sizes[] = {{640, 480}, {1280, 720}, {1920, 1080}};
static const float rates[][2] = {{15, 30}, {30, 30}, {30, 60}};
#define COUNT(a) ((int)(sizeof(a) / sizeof(a[0])))

typedef struct Camera Camera;
typedef struct { Camera *camera; } Calibration;
struct Camera { int opened, started, size, rate, focus, torch; Calibration calibration; };

typedef struct { Vector2i size; int format, index; double timestamp; unsigned char *data; } Frame;
typedef struct { Camera *camera; int started, count; } FrameStreamer;
typedef struct { int type, runtimeId, status; char *file, *name; Vector3f parameters; void *meta; } Target;
typedef struct { Target **targets; int count, simultaneous, started; } TargetTracker;

/* Camera: indices 0..2 (DeviceType) open; sizes and frame-rate ranges from the tables above. */
void *libnft_Camera_ctor(void) { Camera *c = calloc(1, sizeof *c); c->calibration.camera = c; return c; }
void libnft_Camera_dtor(Camera *c) { free(c); }
int libnft_Camera_open(Camera *c, int index) { return c->opened = index >= 0 && index <= 2; }
int libnft_Camera_start(Camera *c) { return c->started = c->opened; }
int libnft_Camera_stop(Camera *c) { c->started = 0; return 1; }
int libnft_Camera_close(Camera *c) { c->opened = c->started = 0; return 1; }
Vector2i libnft_Camera_size(Camera *c) { return sizes[c->size]; }
int libnft_Camera_supportedSizeCount(Camera *c) { (void)c; return COUNT(sizes); }
Vector2i libnft_Camera_supportedSize(Camera *c, int i) { Vector2i none = {0, 0}; (void)c; return i >= 0 && i < COUNT(sizes) ? sizes[i] : none; }
int libnft_Camera_setSize(Camera *c, Vector2i size) {
    for (int i = 0; i < COUNT(sizes); i++)
        if (sizes[i].x == size.x && sizes[i].y == size.y) { c->size = i; return 1; }
    return 0;
}
int libnft_Camera_supportedFrameRateRangeCount(Camera *c) { (void)c; return COUNT(rates); }
float libnft_Camera_supportedFrameRateRangeLower(Camera *c, int i) { (void)c; return i >= 0 && i < COUNT(rates) ? rates[i][0] : 0; }
float libnft_Camera_supportedFrameRateRangeUpper(Camera *c, int i) { (void)c; return i >= 0 && i < COUNT(rates) ? rates[i][1] : 0; }
int libnft_Camera_frameRateRange(Camera *c) { return c->rate; }
int libnft_Camera_setFrameRateRange(Camera *c, int i) { if (i < 0 || i >= COUNT(rates)) return 0; c->rate = i; return 1; }
int libnft_Camera_setFlashTorchMode(Camera *c, int on) { if (!c->opened) return 0; c->torch = on; return 1; }
int libnft_Camera_setFocusMode(Camera *c, int mode) { if (!c->opened || mode < 0 || mode > MACRO) return 0; c->focus = mode; return 1; }
int libnft_Camera_autoFocus(Camera *c) { return c->opened && c->focus == TRIGGER_AUTO; }
void *libnft_Camera_cameraCalibration(Camera *c) { return &c->calibration; }

/* Calibration, owned by its camera: focal length = width in pixels, principal point = centre. */
void libnft_Calibration_dtor(Calibration *k) { (void)k; }
Vector2i libnft_Calibration_getSize(Calibration *k) { return sizes[k->camera->size]; }
Vector2f libnft_Calibration_getFocalLength(Calibration *k) { Vector2i s = sizes[k->camera->size]; Vector2f f = {s.x, s.x}; return f; }
Vector2f libnft_Calibration_getPrincipalPoint(Calibration *k) { Vector2i s = sizes[k->camera->size]; Vector2f p = {s.x / 2.0f, s.y / 2.0f}; return p; }
Vector4f libnft_Calibration_getDistortionParameters(Calibration *k) { Vector4f d = {0, 0, 0, 0}; (void)k; return d; }
int libnft_Calibration_getRotation(Calibration *k) { (void)k; return 0; }

/* The scale and turn (row-major 2x2) that make the image, turned by rotation degrees about the
 * view axis, cover a viewport of the given aspect. */
static void cover(Calibration *k, float aspect, int rotation, float r[4]) {
    Vector2i s = sizes[k->camera->size];
    float image = rotation % 180 ? (float)s.y / s.x : (float)s.x / s.y;
    float sx = aspect > image ? 1 : image / aspect, sy = aspect > image ? aspect / image : 1;
    float a = rotation * (float)M_PI / 180, c = cosf(a), n = sinf(a);
    r[0] = sx * c; r[1] = -sx * n; r[2] = sy * n; r[3] = sy * c;
}

Matrix44f libnft_Calibration_getImageProjection(Calibration *k, float aspect, int rotation) {
    float r[4];
    Matrix44f p = {{0}};
    cover(k, aspect, rotation, r);
    p.m[0] = r[0]; p.m[4] = r[1]; p.m[1] = r[2]; p.m[5] = r[3];
    p.m[10] = p.m[15] = 1;
    return p;
}

/* An OpenGL perspective from the intrinsics, then turned and scaled by cover(). */
Matrix44f libnft_Calibration_getProjectionGL(Calibration *k, float near, float far, float aspect, int rotation) {
    Vector2i s = sizes[k->camera->size];
    Vector2f f = libnft_Calibration_getFocalLength(k), c = libnft_Calibration_getPrincipalPoint(k);
    float r[4], row0[4] = {2 * f.x / s.x, 0, 1 - 2 * c.x / s.x, 0}, row1[4] = {0, 2 * f.y / s.y, 2 * c.y / s.y - 1, 0};
    Matrix44f p = {{0}};
    cover(k, aspect, rotation, r);
    for (int j = 0; j < 4; j++) {
        p.m[j * 4 + 0] = r[0] * row0[j] + r[1] * row1[j];
        p.m[j * 4 + 1] = r[2] * row0[j] + r[3] * row1[j];
    }
    p.m[10] = -(far + near) / (far - near);
    p.m[14] = -2 * far * near / (far - near);
    p.m[11] = -1;
    return p;
}

/* Frames */
void *libnft_Frame_ctor(void) { return calloc(1, sizeof(Frame)); }
void libnft_Frame_dtor(Frame *f) { if (f) free(f->data); free(f); }
void *libnft_Frame_getFrameData(Frame *f) { return f->data; }
int libnft_Frame_getFormat(Frame *f) { return f->format; }
Vector2i libnft_Frame_getSize(Frame *f) { return f->size; }
double libnft_Frame_getTimeStamp(Frame *f) { return f->timestamp; }
int libnft_Frame_getIndex(Frame *f) { return f->index; }

/* Frame streamer: while it and its camera are started, each peek makes a new frame (the caller
 * frees it) of the camera's size, pixels computed from position and index, at 30 frames a second. */
void *libnft_FrameStreamer_ctor(void) { return calloc(1, sizeof(FrameStreamer)); }
void libnft_FrameStreamer_dtor(FrameStreamer *s) { free(s); }
int libnft_FrameStreamer_attachCamera(FrameStreamer *s, Camera *c) { s->camera = c; return c != NULL; }
int libnft_FrameStreamer_start(FrameStreamer *s) { return s->started = s->camera != NULL; }
int libnft_FrameStreamer_stop(FrameStreamer *s) { s->started = 0; return 1; }
void *libnft_FrameStreamer_peek(FrameStreamer *s) {
    if (!s->started || !s->camera || !s->camera->started)
        return NULL;
    Frame *f = calloc(1, sizeof *f);
    f->size = sizes[s->camera->size];
    f->index = s->count++;
    f->timestamp = f->index / 30.0;
    f->data = malloc((size_t)f->size.x * f->size.y * 4);
#ifdef NFT_BGRA
    f->format = PIX_FMT_BGRA8;
    const int red = 2, blue = 0;
#else
    f->format = PIX_FMT_RGBA8;
    const int red = 0, blue = 2;
#endif
    for (int y = 0; y < f->size.y; y++)
        for (int x = 0; x < f->size.x; x++) {
            unsigned char *p = f->data + ((size_t)y * f->size.x + x) * 4;
            p[red] = x & 255; p[1] = y & 255; p[blue] = f->index & 255; p[3] = 255;
        }
    return f;
}

/* Targets: the file is path + '/' + name; width and height come from its PNG or JPEG header. */
static int runtimeIds;

static Target *target_new(int type) { Target *t = calloc(1, sizeof *t); t->type = type; t->runtimeId = ++runtimeIds; t->status = TRACKING_LOST; return t; }
static void target_free(Target *t) { if (t) { free(t->file); free(t->name); } free(t); }

static void target_setup(Target *t, const char *path, const char *name) {
    size_t n = path ? strlen(path) : 0;
    free(t->file); free(t->name);
    t->name = strdup(name ? name : "");
    t->file = malloc(n + strlen(t->name) + 2);
    sprintf(t->file, "%s%s%s", path ? path : "", n && path[n - 1] != '/' ? "/" : "", t->name);
}

/* 1 when the file opens; w and h from its header, 0 when it has none. */
static int image_size(const Target *t, int *w, int *h) {
    static unsigned char b[65536];
    FILE *f = t->file ? fopen(t->file, "rb") : NULL;
    if (!f)
        return 0;
    size_t n = fread(b, 1, sizeof b, f);
    fclose(f);
    *w = *h = 0;
    if (n >= 24 && memcmp(b, "\x89PNG", 4) == 0) {
        *w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
        *h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
    } else if (n > 9 && b[0] == 0xFF && b[1] == 0xD8) {
        for (size_t i = 2; i + 8 < n && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3])) {
            int m = b[i + 1];
            if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
                *h = b[i + 5] << 8 | b[i + 6];
                *w = b[i + 7] << 8 | b[i + 8];
                break;
            }
        }
    }
    return 1;
}

static Vector2f target_size(const Target *t) { int w = 0, h = 0; image_size(t, &w, &h); Vector2f s = {w, h}; return s; }

void *libnft_ITarget_ctor(void) { return target_new(TARGET_UNK); }
void libnft_ITarget_dtor(Target *t) { target_free(t); }
int libnft_ITarget_getRuntimeID(Target *t) { return t->runtimeId; }
const char *libnft_ITarget_getUID(Target *t) { return t->file; }
const char *libnft_ITarget_getName(Target *t) { return t->name; }
void *libnft_ITarget_getMeta(Target *t) { return t->meta; }
void libnft_ITarget_setMeta(Target *t, void *meta) { t->meta = meta; }
void *libnft_ITarget_tryCastToTarget2D(Target *t) { return t->type == TARGET_2D ? t : NULL; }
void *libnft_ITarget_tryCastToTargetCylinder(Target *t) { return t->type == TARGET_CYLINDER ? t : NULL; }
intptr_t libnft_ITarget_type(Target *t) { return t->type; }
int libnft_ITarget_status(Target *t) { return t->status; }

/* The one fixed rigid pose of a tracked target: turned 90 degrees about x, 2 units in front. */
static const float pose[3][4] = {{1, 0, 0, 0.1f}, {0, 0, -1, 0.2f}, {0, 1, 0, -2}};

Matrix34f libnft_ITarget_pose(Target *t) {
    Matrix34f m = {{0}};
    if (t->status == TRACKING_GOOD)
        memcpy(m.m, pose, sizeof pose);
    return m;
}

Matrix44f libnft_ITarget_poseGL(Target *t) {
    Matrix44f m = {{0}};
    if (t->status == TRACKING_GOOD)
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 4; j++)
                m.m[j * 4 + i] = pose[i][j];
    m.m[15] = 1;
    return m;
}

void *libnft_Target2D_ctor(void) { return target_new(TARGET_2D); }
void libnft_Target2D_dtor(Target *t) { target_free(t); }
void libnft_Target2D_setup(Target *t, const char *path, int storageType, const char *name) { (void)storageType; target_setup(t, path, name); }
Vector2f libnft_Target2D_size(Target *t) { return target_size(t); }

void *libnft_TargetCylinder_ctor(void) { return target_new(TARGET_CYLINDER); }
void libnft_TargetCylinder_dtor(Target *t) { target_free(t); }
void libnft_TargetCylinder_setup(Target *t, const char *path, int storageType, const char *name, Vector3f parameters) {
    (void)storageType;
    target_setup(t, path, name);
    t->parameters = parameters;
}
Vector2f libnft_TargetCylinder_size(Target *t) { return target_size(t); }

/* Tracker: keeps the valid targets it loads; each processed frame after start marks the first
 * `simultaneous` of them TRACKING_GOOD and the rest TRACKING_LOST. */
void *libnft_TargetTracker_ctor(void) { TargetTracker *r = calloc(1, sizeof *r); r->simultaneous = 1; return r; }
void libnft_TargetTracker_dtor(TargetTracker *r) { free(r->targets); free(r); }
int libnft_TargetTracker_getSimultaneousNum(TargetTracker *r) { return r->simultaneous; }
int libnft_TargetTracker_setSimultaneousNum(TargetTracker *r, int n) { if (n < 1) return 0; r->simultaneous = n; return 1; }
int libnft_TargetTracker_attachStreamer(TargetTracker *r, FrameStreamer *s) { (void)r; return s != NULL; }
int libnft_TargetTracker_start(TargetTracker *r) { return r->started = 1; }
int libnft_TargetTracker_stop(TargetTracker *r) { r->started = 0; return 1; }

int libnft_TargetTracker_loadTargetBlocked(TargetTracker *r, Target *t) {
    int w, h;
    if (!image_size(t, &w, &h))
        return 0;
    r->targets = realloc(r->targets, (r->count + 1) * sizeof *r->targets);
    r->targets[r->count++] = t;
    return 1;
}

void libnft_TargetTracker_process(TargetTracker *r, Frame *f) {
    if (!r->started || !f)
        return;
    for (int i = 0; i < r->count; i++)
        r->targets[i]->status = i < r->simultaneous ? TRACKING_GOOD : TRACKING_LOST;
}

void libnft_TargetTracker_clearAll(TargetTracker *r) {
    for (int i = 0; i < r->count; i++)
        r->targets[i]->status = TRACKING_LOST;
    r->count = 0;
}
