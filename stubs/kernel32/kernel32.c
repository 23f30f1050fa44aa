/*
 * Stand-in for the Win32 calls that RS232.cs and ControlPanel.cs make to kernel32.dll, for Linux.
 * Briberen.exe.config maps kernel32.dll to the libkernel32.so built from this file. Only the
 * functions the program calls are here, with the Win32 meaning the callers rely on:
 * "COMn" is the path in the environment variable COMn, else /dev/ttyS(n-1); reads, writes and
 * overlapped operations complete at once; an event that WaitCommEvent left pending is signalled
 * when bytes arrive on its port. Handles are small positive ints, since RS232 keeps them in Int32.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/eventfd.h>
#include <sys/file.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE_VALUE (-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_SHARING_VIOLATION 32
#define ERROR_IO_PENDING 997
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define EV_RXCHAR 0x0001
#define MAX_HANDLES 65536

#pragma pack(push, 1)
typedef struct {
    int32_t DCBlength, BaudRate, Flags;
    int16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits, XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    int16_t wReserved2;
} DCB;
typedef struct { int32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant,
                 WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant; } COMMTIMEOUTS;
typedef struct { int32_t Flags, cbInQue, cbOutQue; } COMSTAT;
typedef struct { int32_t Internal, InternalHigh, Offset, OffsetHigh, hEvent; } OVERLAPPED;
#pragma pack(pop)

enum kind { K_FREE, K_PORT, K_EVENT, K_THREAD };
typedef struct {
    enum kind kind;
    int fd;                 /* port */
    COMMTIMEOUTS timeouts;  /* port */
    int signalled;          /* event */
    int watch;              /* event: port handle whose input signals it, or 0 */
    pthread_t thread;       /* thread */
    volatile int terminate; /* thread */
    int wake;               /* thread: signalled by TerminateThread to end a wait at once */
    int joined;             /* thread */
    void (*start)(void);    /* thread */
} handle;

static handle *table[MAX_HANDLES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static __thread int last_error;
static __thread handle *self;

/*
 * A thread that TerminateThread marked ends on its next call into this library, or at once when
 * it is waiting in WaitForSingleObject.
 */
static void check_terminated(void)
{
    if (self && self->terminate)
        pthread_exit(NULL);
}

/* Numbers are handed out in turn, so a closed handle that a thread still holds is not soon reused. */
static int new_handle(enum kind kind)
{
    static int last;
    pthread_mutex_lock(&lock);
    for (int i = 1; i < MAX_HANDLES; i++) {
        int h = (last + i) % MAX_HANDLES;
        if (h == 0 || (table[h] && table[h]->kind != K_FREE))
            continue;
        last = h;
        if (!table[h])
            table[h] = malloc(sizeof(handle));
        memset(table[h], 0, sizeof(handle));
        table[h]->kind = kind;
        table[h]->fd = -1;
        pthread_mutex_unlock(&lock);
        return h;
    }
    pthread_mutex_unlock(&lock);
    return INVALID_HANDLE_VALUE;
}

static handle *get(int h, enum kind kind)
{
    check_terminated();
    if (h <= 0 || h >= MAX_HANDLES || !table[h] || table[h]->kind != kind) {
        last_error = ERROR_INVALID_HANDLE;
        return NULL;
    }
    last_error = 0;
    return table[h];
}

static int bytes_waiting(int fd)
{
    int n = 0;
    if (ioctl(fd, FIONREAD, &n) < 0)
        return 0;
    return n;
}

static void sleep_ms(int ms)
{
    struct timespec ts = { ms / 1000, (long)(ms % 1000) * 1000000L };
    while (nanosleep(&ts, &ts) < 0 && errno == EINTR)
        ;
}

int32_t CreateFile(const char *name, int32_t access, int32_t share, int32_t sa, int32_t disposition,
                   int32_t flags, int32_t templ)
{
    char dev[32];
    const char *path = getenv(name);
    check_terminated();
    if (!path) {
        if (strncmp(name, "COM", 3) != 0 || name[3] < '1' || name[3] > '4' || name[4]) {
            last_error = ERROR_FILE_NOT_FOUND;
            return INVALID_HANDLE_VALUE;
        }
        snprintf(dev, sizeof dev, "/dev/ttyS%d", name[3] - '1');
        path = dev;
    }
    int fd = open(path, O_RDWR | O_NOCTTY | O_NONBLOCK);
    if (fd < 0) {
        last_error = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE_VALUE;
    }
    /* Share mode 0: the port is refused while another handle holds it. */
    if (share == 0 && flock(fd, LOCK_EX | LOCK_NB) < 0) {
        close(fd);
        last_error = ERROR_SHARING_VIOLATION;
        return INVALID_HANDLE_VALUE;
    }
    int h = new_handle(K_PORT);
    if (h == INVALID_HANDLE_VALUE) {
        close(fd);
        return h;
    }
    table[h]->fd = fd;
    last_error = 0;
    return h;
}

static const struct { int baud; speed_t speed; } speeds[] = {
    { 110, B110 }, { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 },
    { 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 },
    { 230400, B230400 }
};
#define NSPEEDS (sizeof speeds / sizeof speeds[0])

int32_t GetCommState(int32_t h, DCB *dcb)
{
    handle *p = get(h, K_PORT);
    struct termios t;
    if (!p || tcgetattr(p->fd, &t) < 0)
        return FALSE;
    memset(dcb, 0, sizeof *dcb);
    dcb->DCBlength = sizeof *dcb;
    speed_t s = cfgetospeed(&t);
    for (unsigned i = 0; i < NSPEEDS; i++)
        if (speeds[i].speed == s)
            dcb->BaudRate = speeds[i].baud;
    switch (t.c_cflag & CSIZE) {
    case CS5: dcb->ByteSize = 5; break;
    case CS6: dcb->ByteSize = 6; break;
    case CS7: dcb->ByteSize = 7; break;
    default: dcb->ByteSize = 8; break;
    }
    dcb->Parity = (t.c_cflag & PARENB) ? ((t.c_cflag & PARODD) ? 1 : 2) : 0;
    dcb->StopBits = (t.c_cflag & CSTOPB) ? 2 : 0;
    return TRUE;
}

int32_t SetCommState(int32_t h, DCB *dcb)
{
    handle *p = get(h, K_PORT);
    struct termios t;
    speed_t s = 0;
    if (!p || tcgetattr(p->fd, &t) < 0)
        return FALSE;
    for (unsigned i = 0; i < NSPEEDS; i++)
        if (speeds[i].baud == dcb->BaudRate)
            s = speeds[i].speed;
    if (!s || dcb->ByteSize < 5 || dcb->ByteSize > 8)
        return FALSE;
    cfmakeraw(&t);
    cfsetispeed(&t, s);
    cfsetospeed(&t, s);
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CSTOPB);
    t.c_cflag |= CLOCAL | CREAD;
    t.c_cflag |= dcb->ByteSize == 5 ? CS5 : dcb->ByteSize == 6 ? CS6 : dcb->ByteSize == 7 ? CS7 : CS8;
    if (dcb->Parity == 1)
        t.c_cflag |= PARENB | PARODD;
    else if (dcb->Parity == 2)
        t.c_cflag |= PARENB;
    if (dcb->StopBits != 0)
        t.c_cflag |= CSTOPB;
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    return tcsetattr(p->fd, TCSANOW, &t) == 0;
}

int32_t GetCommTimeouts(int32_t h, COMMTIMEOUTS *to)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    *to = p->timeouts;
    return TRUE;
}

/* Reads return at once with what is buffered, the mode RS232 sets (ReadIntervalTimeout -1). */
int32_t SetCommTimeouts(int32_t h, COMMTIMEOUTS *to)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    p->timeouts = *to;
    return TRUE;
}

int32_t SetupComm(int32_t h, int32_t in, int32_t out)
{
    return get(h, K_PORT) != NULL;
}

int32_t SetCommMask(int32_t h, int32_t mask)
{
    return get(h, K_PORT) != NULL;
}

int32_t PurgeComm(int32_t h, int32_t flags)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    tcflush(p->fd, TCIOFLUSH);
    return TRUE;
}

int32_t ClearCommError(int32_t h, int32_t *errors, COMSTAT *stat)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    *errors = 0;
    stat->Flags = 0;
    stat->cbInQue = bytes_waiting(p->fd);
    stat->cbOutQue = 0;
    return TRUE;
}

int32_t CreateEvent(int32_t sa, int32_t manual, int32_t initial, const char *name)
{
    check_terminated();
    int h = new_handle(K_EVENT);
    if (h != INVALID_HANDLE_VALUE)
        table[h]->signalled = initial != 0;
    return h == INVALID_HANDLE_VALUE ? 0 : h;
}

int32_t ResetEvent(int32_t h)
{
    handle *e = get(h, K_EVENT);
    if (!e)
        return FALSE;
    e->signalled = 0;
    return TRUE;
}

int32_t CloseHandle(int32_t h)
{
    check_terminated();
    pthread_mutex_lock(&lock);
    if (h <= 0 || h >= MAX_HANDLES || !table[h] || table[h]->kind == K_FREE) {
        pthread_mutex_unlock(&lock);
        last_error = ERROR_INVALID_HANDLE;
        return FALSE;
    }
    if (table[h]->kind == K_PORT)
        close(table[h]->fd);
    /* A thread's record stays, as the thread itself still reads its terminate flag. */
    if (table[h]->kind != K_THREAD)
        table[h]->kind = K_FREE;
    pthread_mutex_unlock(&lock);
    last_error = 0;
    return TRUE;
}

int32_t WaitCommEvent(int32_t h, int32_t *mask, OVERLAPPED *ovr)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    if (bytes_waiting(p->fd) > 0) {
        *mask = EV_RXCHAR;
        return TRUE;
    }
    *mask = 0;
    handle *e = get(ovr->hEvent, K_EVENT);
    if (e)
        e->watch = h;
    last_error = ERROR_IO_PENDING;
    return FALSE;
}

int32_t WaitForSingleObject(int32_t h, int32_t ms)
{
    handle *e = get(h, K_EVENT);
    if (!e)
        return -1;
    if (e->signalled)
        return WAIT_OBJECT_0;
    handle *p = e->watch > 0 && e->watch < MAX_HANDLES ? table[e->watch] : NULL;
    struct pollfd pfd[2] = { { p && p->kind == K_PORT ? p->fd : -1, POLLIN, 0 },
                             { self ? self->wake : -1, POLLIN, 0 } };
    int r = poll(pfd, 2, ms);
    check_terminated();
    if (r > 0 && (pfd[0].revents & POLLIN) && !(pfd[0].revents & POLLHUP)) {
        e->signalled = 1;
        return WAIT_OBJECT_0;
    }
    /* No port, or a line whose other end hung up: silence for the whole timeout, no spinning. */
    if (r != 0 || pfd[0].fd < 0) {
        poll(&pfd[1], 1, ms);
        check_terminated();
    }
    return WAIT_TIMEOUT;
}

int32_t ReadFile(int32_t h, uint8_t *buf, int32_t n, int32_t *read_count, OVERLAPPED *ovr)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    ssize_t r = read(p->fd, buf, n);
    *read_count = r > 0 ? (int32_t)r : 0;
    if (ovr) {
        ovr->Internal = 0;
        ovr->InternalHigh = *read_count;
    }
    return TRUE;
}

int32_t WriteFile(int32_t h, const uint8_t *buf, int32_t n, int32_t *written, OVERLAPPED *ovr)
{
    handle *p = get(h, K_PORT);
    if (!p)
        return FALSE;
    int32_t done = 0;
    while (done < n) {
        ssize_t r = write(p->fd, buf + done, n - done);
        if (r > 0) {
            done += r;
            continue;
        }
        struct pollfd pfd = { p->fd, POLLOUT, 0 };
        if (r < 0 && errno == EAGAIN && poll(&pfd, 1, 1000) > 0 && (pfd.revents & POLLOUT))
            continue;
        break;
    }
    *written = done;
    if (ovr) {
        ovr->Internal = 0;
        ovr->InternalHigh = done;
    }
    return TRUE;
}

int32_t GetOverlappedResult(int32_t h, OVERLAPPED *ovr, int32_t *count, int32_t wait)
{
    if (!get(h, K_PORT))
        return FALSE;
    *count = ovr->InternalHigh;
    return TRUE;
}

int32_t GetLastError(void)
{
    return last_error;
}

static void *thread_main(void *arg)
{
    self = arg;
    self->start();
    return NULL;
}

int32_t CreateThread(int32_t sa, int32_t stack, void (*start)(void), int32_t param, int32_t flags,
                     int32_t tid)
{
    check_terminated();
    int h = new_handle(K_THREAD);
    if (h == INVALID_HANDLE_VALUE)
        return 0;
    table[h]->start = start;
    table[h]->wake = eventfd(0, EFD_NONBLOCK | EFD_CLOEXEC);
    if (pthread_create(&table[h]->thread, NULL, thread_main, table[h]) != 0) {
        close(table[h]->wake);
        table[h]->kind = K_FREE;
        return 0;
    }
    return h;
}

int32_t SetThreadPriority(int32_t h, int32_t priority)
{
    return get(h, K_THREAD) != NULL;
}

int32_t TerminateThread(int32_t h, int32_t code)
{
    handle *t = get(h, K_THREAD);
    if (!t)
        return FALSE;
    t->terminate = 1;
    check_terminated();
    /* As on Windows the thread is gone when this returns: a wait is ended at once, other code
       ends at its next call. A thread that never calls in again is left after 2 s. */
    uint64_t one = 1;
    if (write(t->wake, &one, sizeof one) < 0)
        return FALSE;
    struct timespec deadline;
    clock_gettime(CLOCK_REALTIME, &deadline);
    deadline.tv_sec += 2;
    if (!t->joined && pthread_timedjoin_np(t->thread, NULL, &deadline) == 0)
        t->joined = 1;
    return TRUE;
}

/* No speaker here: the terminal bell on stderr, for as long as the beep would last. */
int32_t Beep(int32_t freq, int32_t ms)
{
    check_terminated();
    fputc('\a', stderr);
    fflush(stderr);
    sleep_ms(ms);
    return TRUE;
}
