#!/usr/bin/env bash
# Starts the server stand-in (stubs/Server) in the background and the host (host/), which reads
# its commands from standard input, e.g. ./run.sh < host/example.txt
cd "$(dirname "$0")"
dotnet build host/Host.csproj -nologo -v q >&2 && dotnet build stubs/Server -nologo -v q >&2 || exit 1
dotnet run --no-build --project stubs/Server >&2 &
SERVER=$!
trap 'pkill -P $SERVER; kill $SERVER 2>/dev/null' EXIT
# The host goes on without the server (the game then shows its no-internet overlay); wait for it briefly.
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/${GAME_SERVER_PORT:-5080}) 2>/dev/null && break; sleep 0.2; done
dotnet run --no-build --project host
