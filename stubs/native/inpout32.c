/*
 * Stand-in for inpout32.dll: the Apple SMC behind I/O ports 0x300 (data) and 0x304 (command),
 * a device that only a Mac has. It speaks the key protocol that AppleSMC.cs drives: status 0x0c
 * after a command, 0x04 while key bytes, the length or write data are due, 0x05 while read data
 * is due. Its key table is read once, at the first port access, from SMC_KEYS
 * ("KEY=hex bytes" separated by spaces, e.g. "FNum=02 F0Ac=1f40"), then lives here: a write
 * stores the bytes, a write of F<n>Mn also sets F<n>Ac (the fan settles at its new minimum),
 * and an unknown key reads as zeros.
 */
#include <stdlib.h>
#include <string.h>

#define DATA_PORT 0x300
#define CMD_PORT 0x304
#define READ_CMD 0x10
#define WRITE_CMD 0x11
#define MAX_KEYS 64
#define MAX_BYTES 32

struct smc_key { char name[4]; int len; unsigned char bytes[MAX_BYTES]; };

static struct smc_key keys[MAX_KEYS];
static int key_count = -1;

enum state { IDLE, KEY, LENGTH, READING, WRITING };
static enum state state = IDLE;
static int writing, position, length, status;
static char key[4];
static unsigned char buffer[MAX_BYTES];

static struct smc_key *find(const char *name, int create)
{
    for (int i = 0; i < key_count; i++)
        if (memcmp(keys[i].name, name, 4) == 0)
            return &keys[i];
    if (!create || key_count == MAX_KEYS)
        return NULL;
    memcpy(keys[key_count].name, name, 4);
    keys[key_count].len = 0;
    return &keys[key_count++];
}

static void load_keys(void)
{
    const char *text = getenv("SMC_KEYS");
    key_count = 0;
    while (text && *text) {
        while (*text == ' ')
            text++;
        const char *equals = strchr(text, '=');
        if (!equals || equals - text != 4)
            return;
        struct smc_key *entry = find(text, 1);
        if (!entry)
            return;
        text = equals + 1;
        entry->len = 0;
        while (text[0] && text[1] && text[0] != ' ' && entry->len < MAX_BYTES) {
            char hex[3] = { text[0], text[1], 0 };
            entry->bytes[entry->len++] = (unsigned char)strtoul(hex, NULL, 16);
            text += 2;
        }
        while (*text && *text != ' ')
            text++;
    }
}

/* Keeps the written bytes under `name`. */
static void put(const char *name)
{
    struct smc_key *entry = find(name, 1);
    if (!entry)
        return;
    memcpy(entry->bytes, buffer, length);
    entry->len = length;
}

static void store(void)
{
    put(key);
    if (key[0] == 'F' && key[2] == 'M' && key[3] == 'n') {
        char actual[4] = { 'F', key[1], 'A', 'c' };
        put(actual);
    }
}

static void data_written(int value)
{
    switch (state) {
    case KEY:
        key[position++] = (char)value;
        if (position == 4)
            state = LENGTH;
        status = 0x04;
        break;
    case LENGTH:
        length = value < MAX_BYTES ? value : MAX_BYTES;
        position = 0;
        if (writing) {
            state = length ? WRITING : IDLE;
            status = 0x04;
        } else {
            struct smc_key *entry = find(key, 0);
            memset(buffer, 0, sizeof buffer);
            if (entry)
                memcpy(buffer, entry->bytes, entry->len < length ? entry->len : length);
            state = length ? READING : IDLE;
            status = 0x05;
        }
        break;
    case WRITING:
        buffer[position++] = (unsigned char)value;
        if (position == length) {
            store();
            state = IDLE;
            status = 0;
        }
        break;
    default:
        break;
    }
}

void Out32(int port, int value)
{
    if (key_count < 0)
        load_keys();
    if (port == CMD_PORT && (value == READ_CMD || value == WRITE_CMD)) {
        writing = value == WRITE_CMD;
        state = KEY;
        position = 0;
        status = 0x0c;
    } else if (port == DATA_PORT) {
        data_written(value & 0xff);
    }
}

int Inp32(int port)
{
    if (key_count < 0)
        load_keys();
    if (port == CMD_PORT)
        return status;
    if (port == DATA_PORT && state == READING) {
        unsigned char value = buffer[position++];
        if (position == length) {
            state = IDLE;
            status = 0;
        }
        return value;
    }
    return 0;
}
