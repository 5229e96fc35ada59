/* Stand-in for kernel32's raw disk access, which this machine does not have: the functions that
   FileRecovery's Windows32 declares, over a disk image file named by its path. Mono loads it in
   kernel32's place through the dllmap of FileRecovery.exe.config. */
#include <fcntl.h>
#include <stdint.h>
#include <unistd.h>

typedef struct
{
    uintptr_t Internal;
    uintptr_t InternalHigh;
    uint32_t Offset;
    uint32_t OffsetHigh;
    void *hEvent;
} OVERLAPPED;

/* Opens the file for reading; INVALID_HANDLE_VALUE (-1) when it cannot. */
intptr_t CreateFile(const char *fileName, uint32_t desiredAccess, uint32_t shareMode, void *securityAttributes,
                    uint32_t creationDisposition, uint32_t flagsAndAttributes, void *templateFile)
{
    return open(fileName, O_RDONLY);
}

/* Reads at the offset that the OVERLAPPED structure holds; the read completes at once. What lies past
   the end of the file is not read. */
int ReadFile(intptr_t file, void *buffer, uint32_t bytesToRead, uint32_t *bytesRead, OVERLAPPED *overlapped)
{
    off_t offset = ((off_t)overlapped->OffsetHigh << 32) | overlapped->Offset;
    uint32_t done = 0;
    while (done < bytesToRead)
    {
        ssize_t n = pread((int)file, (char *)buffer + done, bytesToRead - done, offset + done);
        if (n < 0)
        {
            return 0;
        }
        if (n == 0)
        {
            break;
        }
        done += n;
    }
    *bytesRead = done;
    overlapped->InternalHigh = done;
    return 1;
}

int GetOverlappedResult(intptr_t file, OVERLAPPED *overlapped, uint32_t *bytesTransferred, int wait)
{
    *bytesTransferred = overlapped->InternalHigh;
    return 1;
}
