#!/usr/bin/env bash
# Builds the program and its tests, starts the stand-ins from stubs/, and runs the tests under Xvfb
# with a fresh HOME (so the trial, registry, settings and logs start clean). Extra arguments go to
# the xunit console runner, e.g. ./test.sh -class DAFTAR_AI.Tests.OcrTests
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
flock /tmp/daftar-build.lock dotnet build tests/DAFTAR_AI.Tests -v q -nologo
out=$root/tests/DAFTAR_AI.Tests/bin/Debug/net48
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
stubs/start-standins.sh
stubs/point-at-standins.sh "$out/DAFTAR_AI.Tests.dll.config"
export HOME=$(mktemp -d) PATH="$PATH:$root/stubs" XDG_OPEN_LOG=${XDG_OPEN_LOG:-/tmp/daftar-xdg-open.log}
unset XDG_CONFIG_HOME XDG_DATA_HOME
cd "$HOME"
xvfb-run -a mono "$runner" "$out/DAFTAR_AI.Tests.dll" -noshadow "$@" 2>&1 | tee "$HOME/xunit.out" || true
summary=$(grep -E 'Total: [0-9]+' "$HOME/xunit.out" | tail -1)
count() { grep -oE "$1: [0-9]+" <<<"$summary" | grep -oE '[0-9]+' || echo 0; }
total=$(count Total) errors=$(count Errors) failed=$(count Failed) skipped=$(count Skipped)
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$total" -gt 0 ] && [ "$failed" = 0 ] && [ "$errors" = 0 ]
