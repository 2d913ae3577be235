#!/usr/bin/env bash
# Points a built configuration file (DAFTAR_AI.exe.config or the tests' .dll.config) at the local
# stand-ins that start-standins.sh runs on 127.0.0.1, in place of Google's Gemini API, the licence
# server and the update server. The App.config in src/ keeps the real addresses.
set -euo pipefail
config=$1
sed -i -E \
  -e 's#(key="LlmApiUrl" value=")[^"]*#\1http://127.0.0.1:8401/v1beta/models/#' \
  -e 's#(key="UpdateUrl" value=")[^"]*#\1http://127.0.0.1:8402/updates/daftarai/#' \
  -e 's#(key="LicenseActivationUrl" value=")[^"]*#\1http://127.0.0.1:8402/api/2.0/license/activate#' \
  "$config"
