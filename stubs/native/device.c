/*
 * Stand-in for the device's native libraries, cemapi.dll and coredll.dll (one library serves both
 * names). Device memory lies below 2 GB, as on the 32-bit device: every block is mapped at a low
 * address, asked for with MAP_FIXED_NOREPLACE from a cursor that steps through 256 MB to 2 GB and
 * wraps round to reuse freed room. MAPILogonEx hands on to the managed device through the hook it
 * registers.
 */
#define _GNU_SOURCE
#include <sys/mman.h>
#include <pthread.h>
#include <errno.h>
#include <unistd.h>
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <stdlib.h>

#define HEADER 16
#define LOW_START ((uintptr_t)0x10000000)
#define LOW_END ((uintptr_t)0x80000000)
#define E_FAIL ((int)0x80004005)
#define MAPI_E_NOT_ENOUGH_MEMORY ((int)0x8007000E)

/* Each block: mapped size, the next block chained to it by MAPIAllocateMore, and whether it is such a chained block. */
typedef struct block { uint32_t size; uint32_t next; uint32_t chained; uint32_t pad; } block;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uintptr_t cursor = LOW_START;

/* Tries each page-aligned hint from the cursor on; a kernel that takes the hint as a plain hint may answer elsewhere, which counts only below 2 GB. */
static block *alloc_block(int cb)
{
	size_t size = (size_t)(cb < 0 ? 0 : cb) + HEADER;
	size_t page = (size_t)sysconf(_SC_PAGESIZE);
	size_t span = (size + page - 1) & ~(page - 1);
	void *p = MAP_FAILED;
	pthread_mutex_lock(&lock);
	for (int wraps = 0; p == MAP_FAILED && wraps < 2;)
	{
		if (span > LOW_END - cursor)
		{
			cursor = LOW_START;
			wraps++;
			continue;
		}
		void *hint = (void *)cursor;
		cursor += span;
		p = mmap(hint, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
		if (p == MAP_FAILED && errno != EEXIST)
			break;
		if (p != MAP_FAILED && (uintptr_t)p > LOW_END - size)
		{
			munmap(p, size);
			p = MAP_FAILED;
		}
	}
	pthread_mutex_unlock(&lock);
	if (p == MAP_FAILED)
		return NULL;
	block *b = (block *)p;
	b->size = (uint32_t)size;
	return b;
}

static block *header(void *p) { return (block *)((char *)p - HEADER); }

int MAPIAllocateBuffer(int cbSize, void **lppBuffer)
{
	block *b = alloc_block(cbSize);
	if (b == NULL)
		return MAPI_E_NOT_ENOUGH_MEMORY;
	*lppBuffer = (char *)b + HEADER;
	return 0;
}

int MAPIAllocateMore(int cbSize, void *lpObject, void **lppBuffer)
{
	block *b = alloc_block(cbSize);
	if (b == NULL)
		return MAPI_E_NOT_ENOUGH_MEMORY;
	b->chained = 1;
	pthread_mutex_lock(&lock);
	block *root = header(lpObject);
	b->next = root->next;
	root->next = (uint32_t)(uintptr_t)b;
	pthread_mutex_unlock(&lock);
	*lppBuffer = (char *)b + HEADER;
	return 0;
}

/* A chained block goes with the buffer it was chained to. */
int MAPIFreeBuffer(void *lpBuffer)
{
	if (lpBuffer == NULL)
		return 0;
	block *b = header(lpBuffer);
	if (b->chained)
		return 0;
	while (b != NULL)
	{
		block *next = (block *)(uintptr_t)b->next;
		munmap(b, b->size);
		b = next;
	}
	return 0;
}

/* SRowSet: cRows, then rows of 12 bytes (pad, cValues, lpProps). */
void FreeProws(void *lpRows)
{
	if (lpRows == NULL)
		return;
	uint32_t rows = *(uint32_t *)lpRows;
	for (uint32_t i = 0; i < rows; i++)
		MAPIFreeBuffer((void *)(uintptr_t)*(uint32_t *)((char *)lpRows + 12 + 12 * i));
	MAPIFreeBuffer(lpRows);
}

void *LocalAlloc(int uFlags, int uBytes)
{
	void *p;
	return MAPIAllocateBuffer(uBytes, &p) == 0 ? p : NULL;
}

void *LocalFree(void *hMem)
{
	MAPIFreeBuffer(hMem);
	return NULL;
}

int MAPIInitialize(void *lpMapiInit) { return 0; }

int MAPIUninitialize(void) { return 0; }

static int (*logon_hook)(void **lppSession);

void DeviceSetLogonHook(int (*hook)(void **)) { logon_hook = hook; }

int MAPILogonEx(int ulUIParam, void *lpszProfileName, void *lpszPassword, void *flFlags, void **lppSession)
{
	return logon_hook == NULL ? E_FAIL : logon_hook(lppSession);
}

/* Registered window messages: one id per name, whatever its case. */
static char *names[0x3FFF];
static int count;

int RegisterWindowMessage(const char *name)
{
	int id = 0;
	pthread_mutex_lock(&lock);
	for (int i = 0; i < count && id == 0; i++)
		if (strcasecmp(names[i], name) == 0)
			id = 0xC000 + i;
	if (id == 0 && count < 0x3FFF)
	{
		names[count] = strdup(name);
		id = 0xC000 + count++;
	}
	pthread_mutex_unlock(&lock);
	return id;
}
