#!/bin/sh
# Starts MariaDB, the stand-in bank and the stand-in of the document server if they aren't running, builds
# the program if needed and starts it.
set -e
cd "$(dirname "$0")"
./db.sh
[ -e bin/LanvaVan.exe ] && [ -e bin/Bank.Stub.exe ] && [ -e bin/DmsServer.exe ] || dotnet build LanvaVan.sln
export MONO_IOMAP=all
# The stand-in bank (stubs/Bank) on 127.0.0.1; while one is running, a second one ends at once.
mono bin/Bank.Stub.exe >/dev/null 2>&1 &
pgrep -f bin/DmsServer.exe >/dev/null || (mono bin/DmsServer.exe 7001 bin/DmsServer >bin/DmsServer.log 2>&1 &)
exec mono bin/LanvaVan.exe
