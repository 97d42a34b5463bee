#!/usr/bin/env bash
# Builds the example site and serves it on http://127.0.0.1:$PORT/ (default 8085) with the web
# server stand-in (stubs/WebServer), after starting the SMTP server and the Azure Search stand-in
# (stubs/servers.sh) unless an SMTP server already listens. Ctrl-C stops it all.
# Usage: bash example/start.sh   then e.g. curl http://127.0.0.1:8085/ZalrivelIndexInstaller/Index
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
PORT=${PORT:-8085}

source stubs/servers.sh
install_missing
dotnet build example/Example.csproj -nologo -v q

if (exec 3<>"/dev/tcp/127.0.0.1/$SMTP_PORT") 2>/dev/null; then
    echo "An SMTP server already listens on 127.0.0.1:$SMTP_PORT; using the servers that run."
else
    start_servers
fi

mono stubs/WebServer/bin/Debug/Zalrivel.Stubs.WebServer.exe example "$PORT"
