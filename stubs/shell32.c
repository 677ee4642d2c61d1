/*
 * Stand-in for ShellExecuteEx of shell32.dll: there is no shell dialog here, so the call prints
 * "<verb> <file>" on standard output and reports success.
 */
#include <stdio.h>

/* Program's SHELLEXECUTEINFO, in the same order and with the same sizes. */
typedef struct {
    int cbSize;
    unsigned int fMask;
    void *hwnd;
    const char *lpVerb;
    const char *lpFile;
    const char *lpParameters;
    const char *lpDirectory;
    int nShow;
    void *hInstApp;
    void *lpIDList;
    const char *lpClass;
    void *hkeyClass;
    unsigned int dwHotKey;
    void *hIcon;
    void *hProcess;
} SHELLEXECUTEINFO;

int ShellExecuteEx(SHELLEXECUTEINFO *info)
{
    printf("%s %s\n", info->lpVerb, info->lpFile);
    fflush(stdout);
    return 1;
}
