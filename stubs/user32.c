/*
 * Stand-in for the Windows host's user32.dll, built as libuser32.so: only
 * SystemParametersInfo, for the mouse sonar setting, which it keeps and gives back,
 * saying on stderr when it is set. As on Windows, SPI_SETMOUSESONAR takes the new
 * value in pvParam itself, SPI_GETMOUSESONAR a pointer to the variable it fills.
 */
#include <stdio.h>

#define SPI_GETMOUSESONAR 0x100C
#define SPI_SETMOUSESONAR 0x100D

static int mouseSonar = 0;

int SystemParametersInfo(unsigned int uiAction, unsigned int uiParam, void *pvParam, unsigned int fWinIni)
{
	switch (uiAction) {
		case SPI_GETMOUSESONAR:
			*(int *)pvParam = mouseSonar;
			return 1;
		case SPI_SETMOUSESONAR:
			mouseSonar = pvParam != NULL;
			fprintf(stderr, "SystemParametersInfo: mouse sonar set to %d\n", mouseSonar);
			fflush(stderr);
			return 1;
		default:
			return 0;
	}
}
