#!/usr/bin/env bash
# Installs what a new machine lacks, builds, starts the servers the tests need (SMTP and the
# Azure Search stand-in, both on 127.0.0.1) and runs the tests under Mono.
# Results: tests/results/results.xml. Usage: bash run-tests.sh [xunit.console options]
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

source stubs/servers.sh
install_missing

dotnet build tests/Zalrivel.Sitefinity.Utils.Tests.csproj -nologo -v q

start_servers

mkdir -p tests/results && rm -f tests/results/results.xml
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
# Mono 6.8 now and then hangs while it unloads the test domain after the last test (its timer
# thread is aborted in the middle of a sort); such a run is stopped and run once more.
for attempt in 1 2; do
    status=0
    timeout 300 mono "$runner" tests/bin/Debug/Zalrivel.Sitefinity.Utils.Tests.dll -noshadow -xml tests/results/results.xml "$@" || status=$?
    [ $status -ne 124 ] && break
done
exit $status
