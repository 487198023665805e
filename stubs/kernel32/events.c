/*
 * Stand-in for the Windows kernel32.dll event calls (CreateEvent, WaitForSingleObject, SetEvent,
 * CloseHandle) that Chipmunk.Plugins.Remoting.Framework's Win32.cs makes; under Mono on Linux they
 * have no entry points. The build compiles every .c file in stubs/kernel32 into one library,
 * libkernel32.so, which each calling assembly's .dll.config maps "kernel32.dll" to (Mono dllmap).
 * Events are real: a mutex and condition variable per handle, auto-reset or manual-reset as asked,
 * INFINITE (-1) or a timeout in milliseconds. Names are ignored: each CreateEvent makes a new
 * event. CloseHandle is defined only here, for every handle kind in the library: it first offers
 * the handle to comm_close() (weak; comm.c defines it for its port handles and returns nonzero
 * when it owned and closed the handle), then closes an event of this file; an event still waited
 * on is freed when its last waiter returns.
 */
#include <pthread.h>
#include <stdlib.h>
#include <time.h>
#include <errno.h>

#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_FAILED 0xFFFFFFFF

__attribute__((weak)) int comm_close(void *h);

typedef struct event {
	pthread_mutex_t lock;
	pthread_cond_t cond;
	int manual_reset, signalled, waiters, closed;
	struct event *next;
} event_t;

static pthread_mutex_t events_lock = PTHREAD_MUTEX_INITIALIZER;
static event_t *events;

/* Finds h among the open events and returns it locked (NULL if it is none); unlink also removes it. */
static event_t *lock_event(void *h, int unlink)
{
	event_t **p;
	event_t *ev = NULL;
	pthread_mutex_lock(&events_lock);
	for (p = &events; *p != NULL; p = &(*p)->next)
		if (*p == h) {
			ev = *p;
			pthread_mutex_lock(&ev->lock);
			if (unlink)
				*p = ev->next;
			break;
		}
	pthread_mutex_unlock(&events_lock);
	return ev;
}

static void free_event(event_t *ev)
{
	pthread_cond_destroy(&ev->cond);
	pthread_mutex_destroy(&ev->lock);
	free(ev);
}

void *CreateEvent(void *attributes, int manual_reset, int initial_state, const char *name)
{
	pthread_condattr_t attr;
	event_t *ev = calloc(1, sizeof(event_t));
	if (ev == NULL)
		return NULL;
	pthread_mutex_init(&ev->lock, NULL);
	pthread_condattr_init(&attr);
	pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
	pthread_cond_init(&ev->cond, &attr);
	pthread_condattr_destroy(&attr);
	ev->manual_reset = manual_reset;
	ev->signalled = initial_state;
	pthread_mutex_lock(&events_lock);
	ev->next = events;
	events = ev;
	pthread_mutex_unlock(&events_lock);
	return ev;
}

int SetEvent(void *h)
{
	event_t *ev = lock_event(h, 0);
	if (ev == NULL)
		return 0;
	ev->signalled = 1;
	if (ev->manual_reset)
		pthread_cond_broadcast(&ev->cond);
	else
		pthread_cond_signal(&ev->cond);
	pthread_mutex_unlock(&ev->lock);
	return 1;
}

unsigned int WaitForSingleObject(void *h, int milliseconds)
{
	struct timespec until;
	int rc = 0, last;
	unsigned int result;
	event_t *ev;
	clock_gettime(CLOCK_MONOTONIC, &until);
	if (milliseconds >= 0) {
		until.tv_sec += milliseconds / 1000;
		until.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
		if (until.tv_nsec >= 1000000000L) {
			until.tv_sec++;
			until.tv_nsec -= 1000000000L;
		}
	}
	ev = lock_event(h, 0);
	if (ev == NULL)
		return WAIT_FAILED;
	ev->waiters++;
	while (!ev->signalled && !ev->closed && rc != ETIMEDOUT)
		rc = milliseconds < 0 ? pthread_cond_wait(&ev->cond, &ev->lock)
		                      : pthread_cond_timedwait(&ev->cond, &ev->lock, &until);
	if (ev->signalled) {
		result = WAIT_OBJECT_0;
		if (!ev->manual_reset)
			ev->signalled = 0;
	} else
		result = ev->closed ? WAIT_FAILED : WAIT_TIMEOUT;
	ev->waiters--;
	last = ev->closed && ev->waiters == 0;
	pthread_mutex_unlock(&ev->lock);
	if (last)
		free_event(ev);
	return result;
}

int CloseHandle(void *h)
{
	int free_now;
	event_t *ev;
	if (comm_close != NULL && comm_close(h))
		return 1;
	ev = lock_event(h, 1);
	if (ev == NULL)
		return 0;
	ev->closed = 1;
	free_now = ev->waiters == 0;
	pthread_cond_broadcast(&ev->cond);
	pthread_mutex_unlock(&ev->lock);
	if (free_now)
		free_event(ev);
	return 1;
}
