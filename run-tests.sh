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

dotnet build SingingTool.sln

# The settings (AppConfig and the others) go to a folder of this run, not to the user's.
XDG_DATA_HOME="$work/data" dotnet test tests/SingingTool.Tests/SingingTool.Tests.csproj --no-build
