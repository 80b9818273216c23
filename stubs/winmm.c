/*
 * Stand-in for the Windows host's winmm.dll, built as libwinmm.so: PlaySound plays
 * nothing; it says on stderr which file it was asked to play and whether that file exists.
 */
#include <stdio.h>
#include <unistd.h>

int PlaySound(const char *lpszName, int hModule, int dwFlags)
{
	int exists = access(lpszName, R_OK) == 0;
	fprintf(stderr, "PlaySound: %s (%s)\n", lpszName, exists ? "found" : "not found");
	fflush(stderr);
	return exists;
}
