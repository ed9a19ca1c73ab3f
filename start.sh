#!/bin/sh
# Starts MariaDB if it isn't running, builds the program if needed and starts it.
set -e
cd "$(dirname "$0")"
./db.sh
[ -e bin/LanvaVan.exe ] || dotnet build LanvaVan.sln
export MONO_IOMAP=all
exec mono bin/LanvaVan.exe
