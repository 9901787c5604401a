#!/usr/bin/env bash
# Builds everything, starts the stand-in application server on PORT (default 8090)
# and runs the example client against it as user ana. The server ends with this script.
set -eu
cd "$(dirname "$0")/.."
PORT=${PORT:-8090}
dotnet build KGnUTLAPBD.slnx -v quiet -nologo > /dev/null
# The server runs until its standard input ends: fd 3 stays open until this script exits.
exec 3> >(mono stubs/AppServer/bin/Debug/net48/AppServer.exe "$PORT")
for i in $(seq 50); do
    (echo > /dev/tcp/localhost/"$PORT") 2> /dev/null && break
    sleep 0.2
done
mono examples/Client/bin/Debug/net48/Client.exe localhost "$PORT" ana clave
