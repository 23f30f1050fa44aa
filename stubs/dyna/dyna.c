/*
 * Stand-in dynamometer for trying and testing the program without the device. It opens a
 * pseudo-terminal, makes LINK a symbolic link to its slave side (start the program with
 * COM1=LINK) and talks the device's side of the wire: every 100 ms one 8-byte packet (Id 100)
 * answering the last request read (Id 99), from a state kept in memory. Each line on standard
 * input is a load in the current cell's unit. Requests are logged on standard error.
 *
 * Usage: dyna LINK
 */
#define _XOPEN_SOURCE 700
#define _DEFAULT_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

/* Command and key codes, as in Protocol.cs. */
enum {
    GET_VALUE = 1, GET_MAX = 2, GET_BASE = 3, GET_LIN_STATE = 4, GET_TIME = 5, GET_0_STATE = 6,
    GET_CELL_C = 10, GET_CELL_N = 11, SET_CELL = 12, GET_CELL = 13, SET_CELL_N = 14,
    GET_LIN_CNT = 20, GET_LIN = 21, SET_LIN = 22,
    GET_RELE1 = 30, SET_RELE1 = 31, GET_RELE2 = 32, SET_RELE2 = 33,
    GET_SER_NUM = 40, GET_FIRMWARE = 41, SET_KEY = 50,
    GET_FILTER = 60, GET_LIGHT = 61, SET_FILTER = 62, SET_LIGHT = 63,
    KEY_MAX = 3, KEY_NULL = 4, KEY_LINUP = 8, KEY_LINDN = 9,
    HOST_ID = 99, DEV_ID = 100
};
#define CELLS 4
#define POINTS 9

static struct {
    int32_t base;
    int32_t scale[CELLS], unit[CELLS], type[CELLS];
    int32_t points[CELLS][POINTS];
    int32_t cell;
    int32_t zero, zero_offset, lin, filter, light;
    int32_t rele[2], rele_en[2];
    int32_t load, peak;
    int peak_mode, peak_turn, peak_off;
    uint8_t counter;
} st;

static long start_ms;

static long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000L + ts.tv_nsec / 1000000L;
}

static int32_t value(void)
{
    return st.load - st.zero_offset;
}

static void send_packet(int fd, uint8_t cmd, int32_t p4, uint8_t p1)
{
    uint8_t b[8] = { DEV_ID, cmd, p4 & 0xFF, (p4 >> 8) & 0xFF, (p4 >> 16) & 0xFF, (p4 >> 24) & 0xFF, p1, 0 };
    int sum = 0;
    for (int i = 0; i < 7; i++)
        sum += b[i];
    b[7] = (uint8_t)(-sum);
    if (write(fd, b, 8) < 0 && errno != EAGAIN)
        perror("dyna: write");
}

static void press_key(int32_t key)
{
    switch (key) {
    case KEY_NULL:
        st.zero = !st.zero;
        st.zero_offset = st.zero ? st.load : 0;
        break;
    case KEY_LINUP:
        st.lin = st.lin == 1 ? 0 : 1;
        break;
    case KEY_LINDN:
        st.lin = st.lin == 2 ? 0 : 2;
        break;
    case KEY_MAX:
        st.peak_mode = !st.peak_mode;
        st.peak = value();
        st.peak_off = !st.peak_mode;
        break;
    }
}

/* Answers one request; cmd 0 (none pending) is answered as GET_VALUE. */
static void answer(int fd, uint8_t cmd, int32_t p4, uint8_t p1)
{
    int c = p1 < CELLS ? p1 : 0;
    int p = p1 < POINTS ? p1 : 0;
    if (cmd)
        fprintf(stderr, "dyna: request %u param4 %d param1 %u\n", cmd, p4, p1);
    switch (cmd) {
    case GET_BASE: send_packet(fd, cmd, st.base, 0); return;
    case GET_CELL_C: send_packet(fd, cmd, CELLS, 0); return;
    case GET_CELL_N: send_packet(fd, cmd, st.cell, 0); return;
    case SET_CELL:
        st.unit[c] = (p4 >> 24) & 0xFF;
        st.type[c] = (p4 >> 16) & 0xFF;
        st.scale[c] = p4 & 0xFFFF;
        /* fall through */
    case GET_CELL: send_packet(fd, cmd, st.unit[c] << 24 | st.type[c] << 16 | st.scale[c], c); return;
    case SET_CELL_N:
        if (p4 >= 0 && p4 < CELLS)
            st.cell = p4;
        send_packet(fd, cmd, st.cell, 0);
        return;
    case GET_0_STATE: send_packet(fd, cmd, st.zero, 0); return;
    case GET_LIN_STATE: send_packet(fd, cmd, st.lin, 0); return;
    case GET_TIME: send_packet(fd, cmd, (int32_t)(now_ms() - start_ms), 0); return;
    case SET_FILTER: st.filter = p4; /* fall through */
    case GET_FILTER: send_packet(fd, cmd, st.filter, 0); return;
    case SET_LIGHT: st.light = p4; /* fall through */
    case GET_LIGHT: send_packet(fd, cmd, st.light, 0); return;
    case GET_LIN_CNT: send_packet(fd, cmd, POINTS, 0); return;
    case SET_LIN: st.points[st.cell][p] = p4; /* fall through */
    case GET_LIN: send_packet(fd, cmd, st.points[st.cell][p], p); return;
    case SET_RELE1: case SET_RELE2:
        st.rele[cmd == SET_RELE2] = p4;
        st.rele_en[cmd == SET_RELE2] = p1 == 1;
        send_packet(fd, cmd, p4, p1 == 1);
        return;
    case GET_RELE1: case GET_RELE2:
        send_packet(fd, cmd, st.rele[cmd == GET_RELE2], st.rele_en[cmd == GET_RELE2]);
        return;
    case GET_SER_NUM: send_packet(fd, cmd, 12345, 0); return;
    case GET_FIRMWARE: send_packet(fd, cmd, 0x0102, 0); return;
    case SET_KEY:
        press_key(p4);
        send_packet(fd, cmd, p4, 0);
        return;
    }
    if (st.peak_off) {
        st.peak_off = 0;
        send_packet(fd, GET_MAX, st.peak, 0);
    } else if (st.peak_mode && (st.peak_turn = !st.peak_turn)) {
        send_packet(fd, GET_MAX, st.peak, 1);
    } else {
        send_packet(fd, GET_VALUE, value(), st.counter++);
    }
}

static void read_load(char *line)
{
    char *end;
    double force = strtod(line, &end);
    while (*end == ' ' || *end == '\t' || *end == '\n' || *end == '\r')
        end++;
    if (end == line || *end || st.scale[st.cell] == 0) {
        printf("dyna: not a load: %s", line);
        fflush(stdout);
        return;
    }
    st.load = (int32_t)(force * st.base / st.scale[st.cell]);
    if (st.peak_mode && value() > st.peak)
        st.peak = value();
}

int main(int argc, char **argv)
{
    if (argc != 2) {
        fprintf(stderr, "usage: dyna LINK\n");
        return 2;
    }
    int master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) < 0 || unlockpt(master) < 0) {
        perror("dyna: pseudo-terminal");
        return 1;
    }
    const char *slave_path = ptsname(master);
    /* The slave stays open here, so the program closing and reopening the port keeps the link. */
    int slave = open(slave_path, O_RDWR | O_NOCTTY);
    struct termios t;
    tcgetattr(slave, &t);
    cfmakeraw(&t);
    tcsetattr(slave, TCSANOW, &t);
    fcntl(master, F_SETFL, O_NONBLOCK);
    unlink(argv[1]);
    if (symlink(slave_path, argv[1]) < 0) {
        perror("dyna: symlink");
        return 1;
    }
    printf("%s\n", slave_path);
    fflush(stdout);

    setvbuf(stdin, NULL, _IONBF, 0);
    st.base = 419430;
    st.scale[0] = 500; st.unit[0] = 1; st.type[0] = 112;
    st.scale[1] = 1000; st.unit[1] = 2; st.type[1] = 99;
    st.rele[0] = 250 * 419430 / 500;
    st.rele_en[0] = 1;
    start_ms = now_ms();

    uint8_t rx[8];
    int n = 0;
    uint8_t req_cmd = 0, req_p1 = 0;
    int32_t req_p4 = 0;
    char line[256];
    int stdin_open = 1;
    long next = now_ms() + 100;
    for (;;) {
        struct pollfd pfd[2] = { { master, POLLIN, 0 }, { stdin_open ? 0 : -1, POLLIN, 0 } };
        long wait = next - now_ms();
        if (wait < 0)
            wait = 0;
        poll(pfd, 2, (int)wait);
        if (pfd[0].revents & POLLIN) {
            uint8_t b;
            while (read(master, &b, 1) == 1) {
                if (n == 0 && b != HOST_ID)
                    continue;
                rx[n++] = b;
                if (n < 8)
                    continue;
                int sum = 0;
                for (int i = 0; i < 8; i++)
                    sum += rx[i];
                if ((sum & 0xFF) == 0) {
                    req_cmd = rx[1];
                    req_p4 = rx[2] | rx[3] << 8 | rx[4] << 16 | (int32_t)((uint32_t)rx[5] << 24);
                    req_p1 = rx[6];
                    n = 0;
                } else {
                    /* A bad frame: look for the next Id 99 among the bytes after its first. */
                    int i = 1;
                    while (i < 8 && rx[i] != HOST_ID)
                        i++;
                    memmove(rx, rx + i, 8 - i);
                    n = 8 - i;
                }
            }
        }
        if (pfd[1].revents & (POLLIN | POLLHUP)) {
            if (fgets(line, sizeof line, stdin))
                read_load(line);
            else
                stdin_open = 0;
        }
        if (now_ms() >= next) {
            next = now_ms() + 100;
            answer(master, req_cmd, req_p4, req_p1);
            req_cmd = 0;
        }
    }
}
