#!/usr/bin/env bash
# Starts the local stand-ins on 127.0.0.1 unless they already run: the Gemini API stand-in on port
# 8401 (accepting only the key in GEMINI_STANDIN_KEY, default local-gemini-key), the licence and
# update server stand-in on port 8402, and the PDF printer (cups-pdf). Logs go to /tmp/daftar-*.log.
set -uo pipefail
here=$(cd "$(dirname "$0")" && pwd)
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
start() {
  local port=$1; shift
  listening "$port" && return 0
  setsid nohup "$@" >"/tmp/daftar-standin-$port.log" 2>&1 < /dev/null &
  for _ in $(seq 50); do listening "$port" && return 0; sleep 0.1; done
  echo "stand-in on port $port did not start; see /tmp/daftar-standin-$port.log" >&2
}
[ -f "$here/gemini_standin.py" ] && start 8401 python3 "$here/gemini_standin.py" --port 8401 --key "${GEMINI_STANDIN_KEY:-local-gemini-key}"
[ -f "$here/licence_update_standin.py" ] && start 8402 python3 "$here/licence_update_standin.py" --port 8402
[ -x "$here/pdf-printer.sh" ] && "$here/pdf-printer.sh"
exit 0
