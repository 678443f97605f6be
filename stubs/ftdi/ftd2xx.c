/* Stand-in for FTDI's driver (FTD2XX.dll / libftd2xx), with only the functions that CommFTDI and FtdiDevice call.
 * No FTDI chip exists here: its one device is the pty named by ZENNORIX_FTDI_PORT, whose other end the device
 * stand-in serves; its serial is ZENNORIX_FTDI_SERIAL and its ID has 0x8960 in the low word.
 * Handles are 32-bit (CommFTDI keeps them in a UInt32): the pty's descriptor + 1. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/select.h>
#include <termios.h>
#include <unistd.h>

enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR };

static unsigned read_timeout_ms = 500;

static int fd_of(uintptr_t handle) { return (int)(uint32_t)handle - 1; }

static const char *port(void) { return getenv("ZENNORIX_FTDI_PORT"); }

static const char *serial(void) { const char *s = getenv("ZENNORIX_FTDI_SERIAL"); return s ? s : ""; }

int FT_CreateDeviceInfoList(uint32_t *num)
{
	*num = (port() && access(port(), F_OK) == 0) ? 1 : 0;
	return FT_OK;
}

int FT_GetDeviceInfoDetail(uint32_t index, uint32_t *flags, uint32_t *type, uint32_t *id, uint32_t *loc_id,
                           char *serial_number, char *description, uint32_t *handle)
{
	if (index != 0 || !port())
		return FT_DEVICE_NOT_FOUND;
	*flags = 0;
	*type = 5; /* FT232R */
	*id = 0x04038960;
	*loc_id = 1;
	strncpy(serial_number, serial(), 15);
	serial_number[15] = 0;
	strcpy(description, "ZennoRix FTDI");
	*handle = 0;
	return FT_OK;
}

int FT_OpenEx(const char *arg, uint32_t flags, uint32_t *handle)
{
	int fd;
	if (!port() || strcmp(arg, serial()) != 0)
		return FT_DEVICE_NOT_FOUND;
	fd = open(port(), O_RDWR | O_NOCTTY);
	if (fd < 0)
		return FT_DEVICE_NOT_OPENED;
	*handle = (uint32_t)fd + 1; /* low 32 bits only: FtdiDevice's void* was null before */
	return FT_OK;
}

int FT_Close(uintptr_t handle)
{
	return close(fd_of(handle)) == 0 ? FT_OK : FT_INVALID_HANDLE;
}

/* reads until count bytes came or the read timeout passed */
int FT_Read(uintptr_t handle, unsigned char *buf, uint32_t count, uint32_t *returned)
{
	int fd = fd_of(handle);
	*returned = 0;
	while (*returned < count) {
		fd_set set;
		struct timeval tv = { read_timeout_ms / 1000, (read_timeout_ms % 1000) * 1000 };
		ssize_t n;
		int ready;
		do { /* a signal (Mono's garbage collector sends some) goes on waiting for the time left in tv */
			FD_ZERO(&set);
			FD_SET(fd, &set);
			ready = select(fd + 1, &set, NULL, NULL, &tv);
		} while (ready < 0 && errno == EINTR);
		if (ready <= 0)
			break;
		do
			n = read(fd, buf + *returned, count - *returned);
		while (n < 0 && errno == EINTR);
		if (n <= 0)
			return FT_IO_ERROR;
		*returned += (uint32_t)n;
	}
	return FT_OK;
}

int FT_Write(uintptr_t handle, const unsigned char *buf, uint32_t count, uint32_t *written)
{
	ssize_t n = write(fd_of(handle), buf, count);
	if (n < 0)
		return FT_IO_ERROR;
	*written = (uint32_t)n;
	return FT_OK;
}

int FT_GetQueueStatus(uintptr_t handle, uint32_t *rx)
{
	int n = 0;
	if (ioctl(fd_of(handle), FIONREAD, &n) != 0)
		return FT_IO_ERROR;
	*rx = (uint32_t)n;
	return FT_OK;
}

int FT_GetStatus(uintptr_t handle, uint32_t *rx, uint32_t *tx, uint32_t *events)
{
	*tx = 0;
	*events = 0;
	return FT_GetQueueStatus(handle, rx);
}

int FT_Purge(uintptr_t handle, uint32_t mask)
{
	return tcflush(fd_of(handle), (mask & 1) ? TCIFLUSH : TCOFLUSH) == 0 ? FT_OK : FT_IO_ERROR;
}

int FT_SetTimeouts(uintptr_t handle, uint32_t read_ms, uint32_t write_ms)
{
	read_timeout_ms = read_ms;
	return FT_OK;
}

int FT_SetLatencyTimer(uintptr_t handle, unsigned char latency) { return FT_OK; }

int FT_SetUSBParameters(uintptr_t handle, uint32_t in_size, uint32_t out_size) { return FT_OK; }
