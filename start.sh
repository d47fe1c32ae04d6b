#!/usr/bin/env bash
# Builds the program and the SDK service stand-in, starts the stand-in serving a reply file
# (stubs/replies/healthy.json unless one is given), then the program; under xvfb-run where
# there is no screen.
set -e
cd "$(dirname "$0")"
reply="$(realpath "${1:-stubs/replies/healthy.json}")"
dotnet build -v q stubs/TseService/TseService.csproj
dotnet build -v q src/TseMonitor.csproj
export PATH="$PWD/stubs:$PATH" MONO_IOMAP=all USERPROFILE="${USERPROFILE:-$HOME}"
mono stubs/TseService/bin/Debug/net48/TseService.exe "$reply" 8009 &
trap 'kill $!' EXIT
if [ -n "$DISPLAY" ]; then
    mono src/bin/Debug/net48/TseMonitor.exe
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono src/bin/Debug/net48/TseMonitor.exe
fi
