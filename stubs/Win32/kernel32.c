/* Stand-in for kernel32.dll as PosPrinter (src/frmDrugInfo.cs) calls it: CreateFile,
   WriteFile, CloseHandle; a failure leaves its code in errno, which Mono hands to Marshal.GetLastWin32Error
   (SetLastError). A port name such as LPT1 opens, for appending, the file of that
   name in the folder named by OMD_LPT_DIR (default /var/tmp/omd_lpt): the label printer's stand-in. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

/* the name comes as UTF-8 (CharSet.Auto under Mono); returns the descriptor, -1 on failure, as an IntPtr */
intptr_t CreateFile(const char *name, int access, int share, int security, int disposition, int flags, int template_file)
{
    const char *dir = getenv("OMD_LPT_DIR");
    char path[4096];
    int fd;
    if (dir == NULL || *dir == 0)
        dir = "/var/tmp/omd_lpt";
    mkdir(dir, 0777);
    snprintf(path, sizeof path, "%s/%s", dir, name);
    fd = open(path, O_WRONLY | O_CREAT | O_APPEND, 0666);
    return fd;
}

int WriteFile(int file, const void *buffer, int length, int *written, void *overlapped)
{
    ssize_t n = write(file, buffer, length);
    *written = n < 0 ? 0 : (int)n;
    if (n != length) {
        if (n >= 0)
            errno = EIO;
        return 0;
    }
    return 1;
}

int CloseHandle(int file)
{
    return close(file) == 0;
}
