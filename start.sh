#!/usr/bin/env bash
# Builds DbTool and the SQL Server stand-in, starts the stand-in on 127.0.0.1:1433 with the
# database file data/photos.db, waits until it listens, then starts DbTool (under Xvfb when
# there is no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -nologo -v q stubs/SqlServer/SqlServer.csproj
dotnet build -nologo -v q src/DbTool.csproj
mkdir -p data
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "${DBTOOL_PORT:-1433}" data/photos.db &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 150); do
	(exec 3<>"/dev/tcp/127.0.0.1/${DBTOOL_PORT:-1433}") 2>/dev/null && break
	sleep 0.2
done
if [ -n "${DISPLAY:-}" ]; then
	mono src/bin/Debug/net48/DbTool.exe
else
	xvfb-run -a mono src/bin/Debug/net48/DbTool.exe
fi
