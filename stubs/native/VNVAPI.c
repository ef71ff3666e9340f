/*
 * Stand-in for VNVAPI.dll: the NVIDIA GPUs, a device that this machine does not have.
 * NVAPI_GPUS, read at each call, lists the GPUs separated by ';', each "name=current,min,max"
 * (e.g. "GeForce 9400M=52,30,105").
 */
#include <stdlib.h>
#include <string.h>

typedef struct {
    short phyID;
    double current;
    double minTem;
    double maxTemp;
} nvInfo;

/* The text of GPU `id` in NVAPI_GPUS and its length, or NULL when there is no such GPU. */
static const char *gpu(int id, size_t *length)
{
    const char *text = getenv("NVAPI_GPUS");
    if (!text || !*text || id < 0)
        return NULL;
    for (int i = 0; i < id; i++) {
        text = strchr(text, ';');
        if (!text)
            return NULL;
        text++;
    }
    *length = strcspn(text, ";");
    return text;
}

int GetPhyGpuCount(void)
{
    size_t length;
    int count = 0;
    while (gpu(count, &length))
        count++;
    return count;
}

/* The marshaller frees the returned string, so it is allocated with malloc. */
char *GetGpuName(int phyGPUid)
{
    size_t length;
    const char *text = gpu(phyGPUid, &length);
    if (!text)
        return NULL;
    const char *equals = memchr(text, '=', length);
    size_t size = equals ? (size_t)(equals - text) : length;
    char *name = malloc(size + 1);
    memcpy(name, text, size);
    name[size] = 0;
    return name;
}

short ReadTemp(int phyid, nvInfo *value)
{
    size_t length;
    const char *text = gpu(phyid, &length);
    const char *equals = text ? memchr(text, '=', length) : NULL;
    if (!equals)
        return -1;
    char *end;
    value->phyID = (short)phyid;
    value->current = strtod(equals + 1, &end);
    value->minTem = *end == ',' ? strtod(end + 1, &end) : 0;
    value->maxTemp = *end == ',' ? strtod(end + 1, &end) : 0;
    return 0;
}
