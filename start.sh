#!/usr/bin/env bash
# Starts AlsaTix as a user runs it: builds, starts the server replacement on 127.0.0.1:$ALSATIX_PORT (default
# 8080, data in data/server), then the host (the device, data in data/device; its log in data/logcat.txt),
# which reads commands from standard input. The server stops when the host exits.
set -euo pipefail
cd "$(dirname "$0")"
port="${ALSATIX_PORT:-8080}"
dotnet build stubs/Server -nologo -v quiet -clp:ErrorsOnly >&2
dotnet build stubs/Host -nologo -v quiet -clp:ErrorsOnly >&2
mkdir -p data/server data/device
mono stubs/Server/bin/Debug/net48/Server.exe "$port" data/server > data/server.log 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null || true' EXIT
until grep -q "^listening on" data/server.log; do
    kill -0 "$server" 2>/dev/null || { cat data/server.log >&2; exit 1; }
    sleep 0.2
done
HOME="$PWD/data/device" mono stubs/Host/bin/Debug/net48/Host.exe "$port" 2> data/logcat.txt
