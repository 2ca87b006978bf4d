#!/usr/bin/env bash
# Installs what the program, its tests and its start need: Mono, Xvfb and the help viewer
# from Debian, PowerShell from NuGet (into tools/).
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xchm >/dev/null; then
	apt-get update
	apt-get install -y mono-devel xvfb xauth xchm
fi
if [ ! -x tools/pwsh ]; then
	dotnet tool install --tool-path tools PowerShell --version 7.6.10
fi
# PowerShell.cs looks powershell up on the PATH, as Windows names it.
ln -sf pwsh tools/powershell
dotnet build src/Tmd.csproj
