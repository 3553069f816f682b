#!/usr/bin/env bash
# The start: runs the game server stand-in on loopback and the player (the Unity player's part) against it.
# Usage: bash play.sh [port]    (type the player's commands; `quit` ends)
set -euo pipefail
cd "$(dirname "$0")"
PORT="${1:-8080}"
dotnet build Program.sln -v q -nologo >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$PORT" >&2 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
sleep 1
GAME_SERVER="http://127.0.0.1:$PORT" dotnet stubs/Player/bin/Debug/net10.0/Player.dll
