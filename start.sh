#!/usr/bin/env bash
# Starts the program as a user would: builds it (dotnet build does only what is out of date), sets up
# and starts PostgreSQL through the SQL Server stand-in's setup (idempotent; applies pending migration
# scripts) and the printer stand-in (CUPS with its PDF printer), starts the web stand-in (FGIS registry and
# DaData, stubs/WebServices; needs root), then runs Expert.exe under Mono on the current display, or under
# xvfb-run where there is none.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Expert/Expert.csproj -nologo -v q
bash stubs/SqlServer/setup.sh
bash stubs/Printer/setup.sh
bash stubs/WebServices/start.sh
if [ -n "${DISPLAY:-}" ]; then
  exec mono Expert/bin/Debug/Expert.exe "$@"
else
  exec xvfb-run -a -s "-screen 0 1600x1000x24" mono Expert/bin/Debug/Expert.exe "$@"
fi
