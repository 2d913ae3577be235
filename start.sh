#!/usr/bin/env bash
# Builds and starts DAFTAR AI under Mono. Starts an Xvfb display (:77) when there is none, and the
# stand-ins from stubs/ (Gemini API, licence and update servers, PDF printer), and points the built
# DAFTAR_AI.exe.config at them. The program runs in ./run, so its data folder lands in
# "./run/C:\/DAFTAR AI Data" (DataManager finds no D: drive and uses "C:\" below the working folder).
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
flock /tmp/daftar-build.lock dotnet build src -v q -nologo
stubs/start-standins.sh
stubs/point-at-standins.sh src/bin/Debug/net48/DAFTAR_AI.exe.config
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :77 -screen 0 1280x800x24 >/tmp/daftar-xvfb.log 2>&1 &
  export DISPLAY=:77
  sleep 1
fi
export PATH="$PATH:$root/stubs"
mkdir -p run && cd run
exec mono "$root/src/bin/Debug/net48/DAFTAR_AI.exe" "$@"
