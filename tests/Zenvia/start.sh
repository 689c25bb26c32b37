#!/usr/bin/env bash
# Starts the Zenvia API replacement (stubs/ZenviaApi) in the background on 127.0.0.1:5090 and waits
# until it answers; does nothing if it already answers. Its output goes to stubs/ZenviaApi/bin/server.log.
# Point the module at it with: export ZENVIA_API_URL=http://127.0.0.1:5090/v2
set -euo pipefail
cd "$(dirname "$0")/../.."

answers() { (exec 3<>/dev/tcp/127.0.0.1/5090) 2>/dev/null; }

if ! answers; then
  dotnet build stubs/ZenviaApi/ZenviaApi.csproj -c Release -o stubs/ZenviaApi/bin/server -v q -nologo >/dev/null
  nohup dotnet stubs/ZenviaApi/bin/server/ZenviaApi.dll >stubs/ZenviaApi/bin/server.log 2>&1 &
  for _ in $(seq 60); do answers && break; sleep 0.5; done
  answers || { echo "The Zenvia API replacement did not start; see stubs/ZenviaApi/bin/server.log" >&2; exit 1; }
fi
