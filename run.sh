#!/usr/bin/env bash
# Builds the program and starts it from its output folder, with the stand-ins of stubs/ (README).
set -e
cd "$(dirname "$0")"
dotnet build src/RalraLor.csproj -nologo -v q
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 -screen 0 1280x900x24 &
    xvfb=$!
    export DISPLAY=:99
fi
# the panel stand-in connects once Połącz is clicked, on any of this machine's addresses
python3 stubs/panel.py $(hostname -I) 127.0.0.1 > panel.log 2>&1 &
panel=$!
# the update-server stand-in, reached through the proxy setting
python3 stubs/update_server.py --port 8080 > update_server.log 2>&1 &
server=$!
trap 'kill $panel $server ${xvfb:-} 2>/dev/null || true' EXIT
cd src/bin/Debug/net48
http_proxy=http://127.0.0.1:8080 MONO_IOMAP=all mono RalraLor.exe
