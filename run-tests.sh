#!/usr/bin/env bash
# The one test command: builds the solution and what the tests need, starts the services the tests
# use on 127.0.0.1, runs the tests, and stops the services again by their process ids.
set -euo pipefail
cd "$(dirname "$0")"

work=$(mktemp -d)
pids=()
cleanup() {
  for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
  wait 2>/dev/null || true
  rm -rf "$work"
}
trap cleanup EXIT

# The native stand-ins (libWLWV.so, libSoundEffects.so), found through LD_LIBRARY_PATH.
bash stubs/native/build.sh
export LD_LIBRARY_PATH="$PWD/stubs/native/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"

# azurite stands in for Azure Table and Blob storage (AzureToolKit.Core); never start it without --disableTelemetry.
npm ci --prefix tests/services --no-audit --no-fund
tests/services/node_modules/.bin/azurite --silent --disableTelemetry --location "$work/azurite" \
  --blobHost 127.0.0.1 --tableHost 127.0.0.1 --queueHost 127.0.0.1 &
pids+=($!)

# The singing service stand-in (singer list, synthesis, feedback) on 127.0.0.1; the tests read its
# URL from SINGING_SERVICE_URL.
dotnet build stubs/SingingService/SingingService.csproj -o "$work/singing-service"
dotnet "$work/singing-service/SingingService.dll" 5077 "$work/feedback" &
pids+=($!)
export SINGING_SERVICE_URL=http://127.0.0.1:5077
export SINGING_SERVICE_FEEDBACK_DIR="$work/feedback"

dotnet build SingingTool.sln

# azurite's Blob and Table ports and the singing service's.
for port in 10000 10002 5077; do
  for i in $(seq 1 100); do
    (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break
    sleep 0.2
  done
done

# The settings (AppConfig and the others) go to a folder of this run, not to the user's.
XDG_DATA_HOME="$work/data" dotnet test tests/SingingTool.Tests/SingingTool.Tests.csproj --no-build
