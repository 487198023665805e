/*
 * Stands in for the modem control lines (DTR, RTS, CTS, DSR, CD, RI) of a serial port when the
 * port is a pseudo-terminal. Mono's SerialPort reads and sets DTR and RTS with TIOCMGET/TIOCMSET
 * while it opens a port; a pty has no such lines, those ioctls fail with ENOTTY and the port
 * cannot open. Loaded with LD_PRELOAD, this keeps the line state of each such descriptor itself:
 * TIOCMSET, TIOCMBIS and TIOCMBIC change it and TIOCMGET reads it back. Every other request, and
 * every request the device itself answers, goes to the C library unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

#define MAX_FD 4096

static int lines[MAX_FD];

typedef int (*ioctl_function)(int, unsigned long, ...);

int ioctl(int fd, unsigned long request, ...)
{
	static ioctl_function real_ioctl;
	va_list ap;
	void *arg;
	int result;
	int *bits;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (real_ioctl == NULL)
		real_ioctl = (ioctl_function)dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FD)
		return result;

	bits = (int *)arg;
	switch (request) {
	case TIOCMGET:
		*bits = lines[fd];
		return 0;
	case TIOCMSET:
		lines[fd] = *bits;
		return 0;
	case TIOCMBIS:
		lines[fd] |= *bits;
		return 0;
	case TIOCMBIC:
		lines[fd] &= ~*bits;
		return 0;
	default:
		return result;
	}
}
