/*
 * Stand-in for the APL interpreter, the host program that the bridge talks to and that these
 * machines lack. It hands out zeroed workspace memory and instance handles, nothing more.
 */
#include <stdint.h>
#include <stdlib.h>

static char used[4096]; /* used[h] is set while handle h is out */

static void *getmem(uint64_t size)
{
    return calloc(1, size);
}

static int newinstance(const uint16_t *workspace, const uint16_t *className)
{
    for (int h = 1; h < (int)sizeof used; ++h)
        if (!used[h]) {
            used[h] = 1;
            return h;
        }
    return 0;
}

static void release(int handle)
{
    if (handle > 0 && handle < (int)sizeof used)
        used[handle] = 0;
}

static struct {
    void *(*getmem)(uint64_t);
    int (*newinstance)(const uint16_t *, const uint16_t *);
    void (*release)(int);
} table = { getmem, newinstance, release };

void *TelsalinInterfaces(void)
{
    return &table;
}
