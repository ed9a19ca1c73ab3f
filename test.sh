#!/bin/sh
# Installs what a fresh machine lacks, starts MariaDB, builds the solution and runs all tests.
set -e
cd "$(dirname "$0")"
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v xvfb-run >/dev/null || need="$need xvfb"
command -v xauth >/dev/null || need="$need xauth"
command -v mysqld_safe >/dev/null || need="$need mariadb-server"
[ -e /usr/lib/libgdiplus.so ] || need="$need libgdiplus"
if [ -n "$need" ]; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
./db.sh
dotnet build LanvaVan.sln
export MONO_IOMAP=all
xvfb-run -a dotnet test tests/LanvaVan.Tests/LanvaVan.Tests.csproj
