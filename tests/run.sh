#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono (UI tests need an X display: xvfb-run).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build IecSymbolPublishing.sln -nologo -v q
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
status=0
xvfb-run -a mono "$runner" tests/IecSymbolPublishing.Tests/bin/Debug/net48/IecSymbolPublishing.Tests.dll -noappdomain -noshadow 2>&1 | tee "$out" || status=$?
summary=$(grep -E 'Total: [0-9]+' "$out" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
rm -f "$out"
exit $status
