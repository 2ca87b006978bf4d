#!/usr/bin/env bash
# Starts the program with the stand-ins of stubs/ and PowerShell from tools/ on the PATH.
here="$(cd "$(dirname "$0")" && pwd)"
export PATH="$here/stubs:$here/tools:$PATH" MONO_IOMAP=all TERM=dumb MONO_HELP_VIEWER=xchm
exec mono "$here/src/bin/Debug/net48/Tmd.exe" "$@"
