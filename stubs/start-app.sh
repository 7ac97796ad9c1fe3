#!/usr/bin/env bash
# Starts Pen Manager with what it needs from stubs/: the server stand-ins (stubs/servers/start.sh, as root),
# the browser stand-in first on PATH, the private-font fix for Mono (stubs/native/pangofix.c), the stand-in pens (PEN_STUB_FILE, default stubs/pens.json beside
# Stubs.dll) and MONO_IOMAP=all for the code's backslash paths. Without a display it runs under Xvfb.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
bash "$top/stubs/servers/start.sh"
dotnet build "$top/src/PenManager.csproj" -nologo -v q
export PATH="$top/stubs/browser:$PATH" MONO_IOMAP=all LD_PRELOAD="$top/stubs/obj/libpangofix.so"
cd "$top/src/bin/Debug/net48"
if [ -n "${DISPLAY:-}" ]; then
    exec mono PenManager.exe "$@"
fi
exec xvfb-run -a -s "-screen 0 1600x1000x24" mono PenManager.exe "$@"
