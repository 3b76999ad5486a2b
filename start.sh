#!/usr/bin/env bash
# Starts the app on this machine: builds everything, starts the backend stand-in (stubs/Server) on 127.0.0.1:5199
# in the background and waits for its port, runs the host program (stubs/Host) in this terminal, and stops the
# server when the host quits. An optional argument is the app's data folder (default ./.quasalio-data).
set -euo pipefail
cd "$(dirname "$0")"
PORT=5199   # the port 002_talrerio/src/QuasaLio/BusinessLayer/ServerURLs.json points at
LOG=stubs/Server/data/server.log   # next to the server's own state file

dotnet build QuasaLio.slnx -nologo -v q -clp:ErrorsOnly

port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }
SERVER_PID=
if port_open; then
  echo "A server already listens on 127.0.0.1:$PORT; using it."
else
  mkdir -p stubs/Server/data
  ( cd stubs/Server && exec dotnet bin/Debug/net10.0/StandInServer.dll --Urls "http://127.0.0.1:$PORT" ) > "$LOG" 2>&1 &
  SERVER_PID=$!
  trap 'kill "$SERVER_PID" 2>/dev/null || true; wait "$SERVER_PID" 2>/dev/null || true' EXIT
  for _ in $(seq 1 150); do
    port_open && break
    kill -0 "$SERVER_PID" 2>/dev/null || { echo "The server stopped; see $LOG"; cat "$LOG"; exit 1; }
    sleep 0.2
  done
  port_open || { echo "The server did not open port $PORT; see $LOG"; exit 1; }
  echo "Server stand-in on http://127.0.0.1:$PORT (log: $LOG)."
fi

dotnet stubs/Host/bin/Debug/net10.0/QuasaLio.Host.dll "$@"
