#!/usr/bin/env bash
# Builds the game server stand-in and the start, starts the server in the background on a free loopback port,
# runs the game from its first scene against it (the game's log on the console), then stops the server.
# Arguments go to the start (e.g. --age-gate, --seconds 60). The build log goes to run/build.log, the server's to
# run/gameserver.log.
set -euo pipefail
cd "$(dirname "$0")/../.."
mkdir -p run
for project in stubs/GameServer/GameServer.csproj examples/Start/Start.csproj; do
    dotnet build "$project" -nologo -v q > run/build.log 2>&1 || { cat run/build.log; exit 1; }
done
rm -f run/gameserver.pem run/gameserver.log
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 0 --cert run/gameserver.pem > run/gameserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null && wait $server; true' EXIT
for _ in $(seq 1 100); do
    grep -q "listening on" run/gameserver.log 2>/dev/null && break
    kill -0 $server 2>/dev/null || { cat run/gameserver.log; exit 1; }
    sleep 0.1
done
endpoint=$(sed -n 's/.*listening on \(https:[^ ]*\).*/\1/p' run/gameserver.log)
dotnet examples/Start/bin/Debug/net10.0/Start.dll --server "$endpoint" --trust run/gameserver.pem "$@"
