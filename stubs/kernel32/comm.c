/*
 * Stands in for the Windows kernel32 serial-port calls (CreateFile, CancelIo,
 * EscapeCommFunction and, through comm_close, CloseHandle) that the X10 CM17A plugin's
 * Win32Com makes; under Mono kernel32 has no entry points.
 * A port is a path: CreateFile opens (or creates, as its disposition says) a plain file there;
 * a name without a slash is looked up in $COMM_PORT_DIR when that is set, else in the current
 * folder, and a leading "\\.\" is dropped. Each EscapeCommFunction call on DTR or RTS appends
 * one line to that file: "<monotonic ns> <SETDTR|CLRDTR|SETRTS|CLRRTS> DTR=<0|1> RTS=<0|1>",
 * so a run can read back the line pattern that was sent. Errors come back through errno with
 * the Win32 codes the callers test (Mono's SetLastError reads errno).
 */
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_FILE_EXISTS 80
#define ERROR_INVALID_PARAMETER 87
#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u

struct comm_port {
	struct comm_port *next;
	int fd;
	int exclusive;
	dev_t dev;
	ino_t ino;
	int dtr, rts;
};

static struct comm_port *ports = NULL;
static pthread_mutex_t ports_lock = PTHREAD_MUTEX_INITIALIZER;

/* Must be called with ports_lock held. */
static struct comm_port *find_port(void *h)
{
	struct comm_port *p;
	for (p = ports; p != NULL; p = p->next)
		if (p == h)
			return p;
	return NULL;
}

void *CreateFileA(const char *name, unsigned int access, unsigned int share, void *security,
	unsigned int disposition, unsigned int flags, void *template_file)
{
	static const int modes[] = { 0, O_CREAT | O_EXCL, O_CREAT | O_TRUNC, 0, O_CREAT, O_TRUNC };
	char path[PATH_MAX];
	const char *dir = getenv("COMM_PORT_DIR");
	struct comm_port *p, *q;
	struct stat st;
	int fd, oflags, err;

	(void)security;
	(void)flags;
	(void)template_file;
	if (name == NULL || disposition < 1 || disposition > 5) {
		errno = ERROR_INVALID_PARAMETER;
		return (void *)-1;
	}
	if (strncmp(name, "\\\\.\\", 4) == 0)
		name += 4;
	if (dir != NULL && *dir != '\0' && strchr(name, '/') == NULL)
		snprintf(path, sizeof path, "%s/%s", dir, name);
	else
		snprintf(path, sizeof path, "%s", name);

	oflags = modes[disposition] | O_APPEND | O_CLOEXEC;
	if ((access & GENERIC_READ) && !(access & GENERIC_WRITE))
		oflags |= O_RDONLY;
	else if (access & GENERIC_READ)
		oflags |= O_RDWR;
	else
		oflags |= O_WRONLY;
	fd = open(path, oflags, 0666);
	if (fd < 0 || fstat(fd, &st) != 0 || !S_ISREG(st.st_mode)) {
		err = (fd < 0 && (errno == EACCES || errno == EPERM)) ? ERROR_ACCESS_DENIED
			: (fd < 0 && errno == EEXIST) ? ERROR_FILE_EXISTS : ERROR_FILE_NOT_FOUND;
		if (fd >= 0)
			close(fd);
		errno = err;
		return (void *)-1;
	}

	p = calloc(1, sizeof *p);
	p->fd = fd;
	p->exclusive = (share == 0);
	p->dev = st.st_dev;
	p->ino = st.st_ino;
	pthread_mutex_lock(&ports_lock);
	/* A port open without sharing, or asked for without sharing, is in use: access denied. */
	for (q = ports; q != NULL; q = q->next) {
		if (q->dev == p->dev && q->ino == p->ino && (q->exclusive || p->exclusive)) {
			pthread_mutex_unlock(&ports_lock);
			close(fd);
			free(p);
			errno = ERROR_ACCESS_DENIED;
			return (void *)-1;
		}
	}
	p->next = ports;
	ports = p;
	pthread_mutex_unlock(&ports_lock);
	return p;
}

int CancelIo(void *h)
{
	int ok;
	pthread_mutex_lock(&ports_lock);
	ok = find_port(h) != NULL;
	pthread_mutex_unlock(&ports_lock);
	if (!ok)
		errno = ERROR_INVALID_HANDLE;
	return ok;
}

int EscapeCommFunction(void *h, unsigned int func)
{
	static const char *names[] = { "SETRTS", "CLRRTS", "SETDTR", "CLRDTR" };
	struct comm_port *p;
	struct timespec ts;
	char line[96];
	int n, ok;

	pthread_mutex_lock(&ports_lock);
	p = find_port(h);
	if (p == NULL || func < 3 || func > 6) {
		pthread_mutex_unlock(&ports_lock);
		errno = p == NULL ? ERROR_INVALID_HANDLE : ERROR_INVALID_PARAMETER;
		return 0;
	}
	if (func == 3 || func == 4)
		p->rts = (func == 3);
	else
		p->dtr = (func == 5);
	clock_gettime(CLOCK_MONOTONIC, &ts);
	n = snprintf(line, sizeof line, "%lld %s DTR=%d RTS=%d\n",
		(long long)ts.tv_sec * 1000000000LL + ts.tv_nsec, names[func - 3], p->dtr, p->rts);
	ok = write(p->fd, line, n) == n;
	pthread_mutex_unlock(&ports_lock);
	if (!ok)
		errno = ERROR_ACCESS_DENIED;
	return ok;
}

/* Closes h when it is a port handle made here and returns nonzero; returns 0 for any other. */
int comm_close(void *h)
{
	struct comm_port **pp, *p;
	pthread_mutex_lock(&ports_lock);
	for (pp = &ports; *pp != NULL; pp = &(*pp)->next) {
		if (*pp == h) {
			p = *pp;
			*pp = p->next;
			pthread_mutex_unlock(&ports_lock);
			close(p->fd);
			free(p);
			return 1;
		}
	}
	pthread_mutex_unlock(&ports_lock);
	return 0;
}
