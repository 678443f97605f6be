#!/usr/bin/env bash
# The lab: runs a command inside a private network namespace (only lo, up) with the serial shim preloaded and the
# FTDI driver stand-in found, after starting the device stand-ins it is given. Each device is one argument, the
# device stand-in's own arguments (stubs/Device/Device.cs):
#   stubs/lab.sh "udp THC_THC1 00A1B2 3.1.7 3.0.0 addr=127.0.0.2" "uart PLD880_G2 0012AB 2.1.0 3.0.0 boot port=/tmp/ttyS0" -- COMMAND...
# uart and ftdi devices sit behind a pty from socat at port=PATH (ftdi: the port that libFTD2XX.so opens);
# usb devices answer on loopback UDP port usb=PORT, which stubs/LibUsbDotNet enumerates.
set -eu
stubs=$(cd "$(dirname "$0")" && pwd)
if [ -z "${ZENNORIX_LAB:-}" ]; then
	export ZENNORIX_LAB=1
	exec unshare -n bash -c 'ip link set lo up && exec bash "$0" "$@"' "$0" "$@"
fi
export LD_PRELOAD="$stubs/serialshim.so${LD_PRELOAD:+:$LD_PRELOAD}"
export LD_LIBRARY_PATH="$stubs/ftdi${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
device="mono $stubs/Device/bin/Debug/net48/Device.exe"
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
while [ $# -gt 0 ] && [ "$1" != "--" ]; do
	spec=$1; shift
	read -r face type serial _ <<<"$spec"
	port=$(sed -n 's/.*port=\([^ ]*\).*/\1/p' <<<"$spec")
	case $face in
	uart|ftdi)
		if [ "$face" = ftdi ]; then
			export ZENNORIX_FTDI_PORT=$port ZENNORIX_FTDI_SERIAL=$serial
		fi
		socat pty,raw,echo=0,link="$port" EXEC:"$device $spec" 2>/dev/null &
		;;
	usb)
		export ZENNORIX_USB_DEVICES="${ZENNORIX_USB_DEVICES:+$ZENNORIX_USB_DEVICES;}127.0.0.1:$(sed -n 's/.*usb=\([0-9]*\).*/\1/p' <<<"$spec")"
		$device $spec 2>/dev/null &
		;;
	*)
		$device $spec 2>/dev/null &
		;;
	esac
	pids+=($!)
done
[ $# -gt 0 ] && shift
sleep "${ZENNORIX_LAB_START:-2}"
"$@"
