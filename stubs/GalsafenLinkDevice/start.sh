#!/bin/sh
# Starts the GalsafenLink stand-in (src/GalsafenLinkDevice.cs) on the pseudo-terminal COM7 in the
# current folder, building it and the modem-line shim (obj/modemlines.so) first if needed. The
# program is then started in the same folder with LD_PRELOAD=<this folder>/obj/modemlines.so.
set -e
here=$(cd "$(dirname "$0")" && pwd)
exe="$here/bin/Debug/net48/GalsafenLinkDevice.exe"
if [ ! -f "$exe" ] || [ ! -f "$here/obj/modemlines.so" ] || [ -n "$(find "$here/src" "$here/modemlines.c" -newer "$exe")" ]; then
	dotnet build "$here/GalsafenLinkDevice.csproj" >&2
fi
exec socat PTY,link=COM7,raw,echo=0 EXEC:"mono $exe"
