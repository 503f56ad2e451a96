/*
 * Stand-in for the modem lines of a serial port, for a program that opens the pseudo-terminal
 * made by start.sh (COM7) as its serial port: a pseudo-terminal refuses the modem-line ioctls
 * that Mono's SerialPort sends, so these answer them with lines that are always up.
 * Loaded with LD_PRELOAD; every other ioctl, and these on a real port, go to the C library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	int rc = real(fd, request, arg);
	if (rc == -1 && arg) switch (request) {
	case TIOCMGET: *(int *)arg = lines; return 0;
	case TIOCMSET: lines = *(int *)arg; return 0;
	case TIOCMBIS: lines |= *(int *)arg; return 0;
	case TIOCMBIC: lines &= ~*(int *)arg; return 0;
	}
	return rc;
}
