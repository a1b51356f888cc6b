#!/usr/bin/env bash
# Builds what is missing and starts the site on http://127.0.0.1:8080/: the SQL Server stand-in
# (stubs/), Mono's FastCGI server and nginx. Runs until stopped; MIDERO_DB names the database file.
set -e
cd "$(dirname "$0")"
dotnet build ComMideRoUI
dotnet build stubs
mkdir -p obj
pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
trap exit INT TERM
dotnet stubs/bin/Debug/net10.0/SqlServerStandIn.dll "${MIDERO_DB:-obj/MideRoPermit.db}" ComMideRoDAL/MideRoPermit.sql & pids+=($!)
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$PWD/ComMideRoUI" /socket=tcp:127.0.0.1:9000 & pids+=($!)
nginx -p "$PWD/" -c "$PWD/nginx.conf" -g "daemon off;" & pids+=($!)
echo "Open http://127.0.0.1:8080/"
wait
