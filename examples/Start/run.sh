#!/usr/bin/env bash
# Builds the game server stand-in and the start, starts the server in the background on a free loopback port,
# runs the game from its first scene against it (the game's log on the console), then stops the server.
# Arguments go to the start (e.g. --age-gate, --seconds 60). The server's log goes to run/gameserver.log.
set -euo pipefail
cd "$(dirname "$0")/../.."
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q "-clp:ErrorsOnly;NoSummary"
dotnet build examples/Start/Start.csproj -nologo -v q "-clp:ErrorsOnly;NoSummary"
mkdir -p run
rm -f run/gameserver.pem run/gameserver.log
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 0 --cert run/gameserver.pem > run/gameserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 1 100); do
    grep -q "listening on" run/gameserver.log 2>/dev/null && break
    kill -0 $server 2>/dev/null || { cat run/gameserver.log; exit 1; }
    sleep 0.1
done
endpoint=$(sed -n 's/.*listening on \(https:[^ ]*\).*/\1/p' run/gameserver.log)
dotnet examples/Start/bin/Debug/net10.0/Start.dll --server "$endpoint" --trust run/gameserver.pem "$@"
