/*
 * Stand-in for WinRing0.dll: the CPU's model-specific registers, a device that this machine
 * does not open to programs. MSR_<index in hex>, read at each call, holds EAX for logical
 * processor 0, 1, ... separated by spaces (e.g. MSR_19C=00260000 00280000); RdmsrTx takes the
 * lowest set bit of the affinity mask as the processor, and EDX is 0.
 */
#include <stdio.h>
#include <stdlib.h>

int InitializeOls(void)
{
    return 1;
}

unsigned int GetDllStatus(void)
{
    return 0;
}

int RdmsrTx(unsigned int index, unsigned int *eax, unsigned int *edx, size_t threadAffinityMask)
{
    char name[32];
    snprintf(name, sizeof name, "MSR_%X", index);
    const char *text = getenv(name);
    if (!text || !threadAffinityMask)
        return 0;

    int processor = 0;
    while (!(threadAffinityMask & 1)) {
        threadAffinityMask >>= 1;
        processor++;
    }
    for (int i = 0; i <= processor; i++) {
        char *end;
        unsigned long value = strtoul(text, &end, 16);
        if (end == text)
            return 0;
        if (i == processor) {
            *eax = (unsigned int)value;
            *edx = 0;
            return 1;
        }
        text = end;
    }
    return 0;
}
