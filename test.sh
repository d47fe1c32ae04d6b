#!/usr/bin/env bash
# Builds the program, the SDK service stand-in and the tests, then runs the tests under Mono
# (under xvfb-run where there is no screen), with the opener stand-in first on PATH and a
# registry of their own.
set -e
cd "$(dirname "$0")"
dotnet build -v q tests/TseMonitor.Tests.csproj
export PATH="$PWD/stubs:$PATH" MONO_IOMAP=all USERPROFILE="${USERPROFILE:-$HOME}" MONO_REGISTRY_PATH="$(mktemp -d)"
run="mono tests/bin/Debug/net48/xunit.console.exe tests/bin/Debug/net48/TseMonitor.Tests.dll -noappdomain"
if [ -n "$DISPLAY" ]; then $run; else xvfb-run -a $run; fi
