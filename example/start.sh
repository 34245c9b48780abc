#!/usr/bin/env bash
# Starts the game as a player runs it: serves the update server's stand-in (stubs/update-server) on
# 127.0.0.1, then runs the start with the scene named by the first argument (game by default).
cd "$(dirname "$0")/.."
port="${UPDATE_PORT:-8765}"
python3 -m http.server "$port" --bind 127.0.0.1 --directory stubs/update-server >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
UPDATE_URL="http://127.0.0.1:$port" dotnet run --project example -- "$@"
