#!/usr/bin/env bash
# Starts the server stand-in and the program on the device stand-in, with the info server's
# address pointing at the local server.
set -euo pipefail
cd "$(dirname "$0")"
port="${PELTAVEX_PORT:-5080}"
dotnet build -v q stubs/PeltaVex.Host >/dev/null && dotnet build -v q stubs/PeltaVex.Backend >/dev/null
dotnet run --no-build --project stubs/PeltaVex.Backend -- "$port" >/tmp/peltavex-backend.log 2>&1 &
backend=$!
trap 'kill $backend 2>/dev/null' EXIT
for _ in $(seq 50); do curl -s "http://127.0.0.1:$port/index.php?backendurl&id=0" >/dev/null && break; sleep 0.2; done
PELTAVEX_INFO_BACKEND_URL="http://127.0.0.1:$port" dotnet run --no-build --project stubs/PeltaVex.Host -- "$@"
