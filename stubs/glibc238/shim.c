/* Stand-in for the few glibc 2.38 / GLIBCXX 3.4.32 symbols that Rhino3dm's arm64 native library
   asks for, on a system with glibc 2.36 (Debian 12). Each calls its older glibc twin. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <wchar.h>

unsigned long __isoc23_strtoul(const char *s, char **end, int base) { return strtoul(s, end, base); }
long __isoc23_wcstol(const wchar_t *s, wchar_t **end, int base) { return wcstol(s, end, base); }
int __isoc23_vsscanf(const char *s, const char *fmt, va_list ap) { return vsscanf(s, fmt, ap); }

int __isoc23_sscanf(const char *s, const char *fmt, ...)
{
    va_list ap; va_start(ap, fmt); int n = vsscanf(s, fmt, ap); va_end(ap); return n;
}

int __isoc23_fscanf(FILE *f, const char *fmt, ...)
{
    va_list ap; va_start(ap, fmt); int n = vfscanf(f, fmt, ap); va_end(ap); return n;
}

int __isoc23_swscanf(const wchar_t *s, const wchar_t *fmt, ...)
{
    va_list ap; va_start(ap, fmt); int n = vswscanf(s, fmt, ap); va_end(ap); return n;
}

/* libstdc++ 3.4.32 initialises iostreams here; older libstdc++ does it by itself. */
void _ZSt21ios_base_library_initv(void) {}
