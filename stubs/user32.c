/*
 * Stand-in for the Windows host's user32.dll, built as libuser32.so: only
 * SystemParametersInfo, for the mouse sonar setting, which it keeps and gives back,
 * saying on stderr when it is set.
 */
#include <stdio.h>

#define SPI_GETMOUSESONAR 0x100C
#define SPI_SETMOUSESONAR 0x100D

static int mouseSonar = 0;

int SystemParametersInfo(unsigned int uiAction, unsigned int uiParam, int *pvParam, unsigned int fWinIni)
{
	switch (uiAction) {
		case SPI_GETMOUSESONAR:
			*pvParam = mouseSonar;
			return 1;
		case SPI_SETMOUSESONAR:
			mouseSonar = *pvParam;
			fprintf(stderr, "SystemParametersInfo: mouse sonar set to %d\n", mouseSonar);
			fflush(stderr);
			return 1;
		default:
			return 0;
	}
}
