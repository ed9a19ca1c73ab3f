#!/bin/sh
# Starts MariaDB and the stand-in bank if they aren't running, builds the program if needed and starts it.
set -e
cd "$(dirname "$0")"
./db.sh
[ -e bin/LanvaVan.exe ] && [ -e bin/Bank.Stub.exe ] || dotnet build LanvaVan.sln
export MONO_IOMAP=all
# The stand-in bank (stubs/Bank) on 127.0.0.1; while one is running, a second one ends at once.
mono bin/Bank.Stub.exe >/dev/null 2>&1 &
exec mono bin/LanvaVan.exe
