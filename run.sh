#!/usr/bin/env bash
# Starts the server stand-in (stubs/Server) in the background and the host (host/), which reads
# its commands from standard input, e.g. ./run.sh < host/example.txt
cd "$(dirname "$0")"
dotnet build host/Host.csproj -nologo -v q >&2 && dotnet build stubs/Server -nologo -v q >&2 || exit 1
LOG=$(mktemp)
dotnet run --no-build --project stubs/Server > >(tee "$LOG" >&2) &
SERVER=$!
trap 'pkill -P $SERVER; kill $SERVER 2>/dev/null; rm -f "$LOG"' EXIT
# The host goes on without the server (the game then shows its no-internet overlay); wait briefly
# for the server's line that says it listens: a connection while it starts can stop it.
for i in $(seq 50); do grep -q "stand-in on" "$LOG" && break; sleep 0.2; done
dotnet run --no-build --project host
