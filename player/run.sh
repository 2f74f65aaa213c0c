#!/usr/bin/env bash
# The start with the game server stand-in: builds both, starts the server on this machine (its log in
# run/server.log), then the player in front of you; the player's options pass through. The server stops with the player.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo stubs/GameServer/GameServer.csproj >&2
dotnet build -v q -nologo player/Player.csproj >&2
mkdir -p run
mono stubs/GameServer/bin/Debug/net48/GameServer.exe >run/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/6601) 2>/dev/null && break; sleep 0.2; done
mono player/bin/Debug/net48/Player.exe "$@"
