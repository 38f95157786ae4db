#!/usr/bin/env bash
# The start with the game's servers: starts the stand-in game server (stubs/GameServer) on a
# loopback port, runs the game (stubs/AndroidHost) with http_proxy pointed at it, so the game's
# requests to game-service.example reach it, and stops the server when the game ends.
# GAME_SERVER_PORT sets the port (8089); GAME_SERVER_POSTS the file that keeps the leaderboard's
# posts between runs (~/.local/share/InfiniteCaveGameServer/posts.jsonl).
set -eu
cd "$(dirname "$0")/.."

port="${GAME_SERVER_PORT:-8089}"
posts="${GAME_SERVER_POSTS:-${XDG_DATA_HOME:-$HOME/.local/share}/InfiniteCaveGameServer/posts.jsonl}"
mkdir -p "$(dirname "$posts")"

# A second game (a multiplayer fight) uses the server the first one started.
if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    dotnet run --project stubs/GameServer -- --port "$port" --posts "$posts" &
    server=$!
    trap 'kill $server 2>/dev/null' EXIT

    # Wait until the server listens (or has stopped).
    until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
        kill -0 $server 2>/dev/null || exit 1
        sleep 0.5
    done
fi

env -u no_proxy -u NO_PROXY http_proxy="http://127.0.0.1:$port" dotnet run --project stubs/AndroidHost "$@"
