/*
 * LD_PRELOAD stand-in for a real serial device's modem lines and serial info, so that Mono's
 * SerialPort can open a pseudo-terminal (the bootloader stand-in's port). The kernel answers
 * ENOTTY on a pty to TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC (DTR, RTS) and to TIOCGSERIAL/TIOCSSERIAL
 * (non-standard rates); where it does, this makes the call succeed. Every other ioctl, and these
 * on a real serial device, go through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <linux/serial.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = TIOCM_DTR | TIOCM_RTS;
            return 0;
        case TIOCGSERIAL:
            /* Mono divides baud_base by the rate, so it must not be 0. */
            memset(arg, 0, sizeof(struct serial_struct));
            ((struct serial_struct *)arg)->baud_base = 115200;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
        case TIOCSSERIAL:
            return 0;
        }
    }
    return result;
}
