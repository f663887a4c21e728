#!/usr/bin/env bash
# Installs what is missing, builds DbTool, the SQL Server stand-in and the tests, starts the
# stand-in on a fresh database file and runs all the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
missing=""
for package in mono-devel libgdiplus xvfb xauth; do
	dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
dotnet build -nologo -v q stubs/SqlServer/SqlServer.csproj
dotnet build -nologo -v q tests/DbTool.Tests/DbTool.Tests.csproj

port=${DBTOOL_TEST_PORT:-14333}
work=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$port" "$work/photos.db" > "$work/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -rf "$work"' EXIT
for i in $(seq 150); do
	(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
	sleep 0.2
done
export DBTOOL_TEST_SERVER="127.0.0.1,$port"

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
status=0
timeout 1200 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	tests/DbTool.Tests/bin/Debug/net48/DbTool.Tests.dll -noshadow -parallel none | tee "$work/tests.log" || status=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$work/tests.log" || true)
if [ -n "$summary" ]; then
	set -- $(echo "$summary" | tr -dc '0-9 ')
	echo "tests: $(($1 - $2 - $3 - $4)) passed, $(($2 + $3)) failed, $4 skipped"
fi
exit $status
