/* Stand-in for kernel32's SetSystemTime on the terminal's Windows host. Under Mono, kernel32.dll
   resolves to the running process, so this library, loaded with LD_PRELOAD, is what DosiBase
   calls. It prints the UTC time that it was asked to set, leaves the clock alone and returns TRUE. */
#include <stdio.h>

typedef struct
{
    unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

int SetSystemTime(const SYSTEMTIME *st)
{
    printf("SetSystemTime stand-in: asked for %04u-%02u-%02u %02u:%02u:%02u UTC; the clock is left alone\n",
           st->wYear, st->wMonth, st->wDay, st->wHour, st->wMinute, st->wSecond);
    fflush(stdout);
    return 1;
}
