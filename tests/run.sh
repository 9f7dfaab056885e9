#!/usr/bin/env bash
# Builds every part and runs every test project under Mono and Xvfb; ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
passed=0; failed=0; status=0
# a HOME of its own for the test runs: Mono's file dialog keeps its last folder in ~/.mono, and a folder gone since makes it wait
home=$(mktemp -d)
for proj in tests/*/*.Tests.csproj; do
  name=$(basename "$proj" .csproj)
  dotnet build "$proj" -c Release -nologo -v q || { echo "build failed: $proj"; failed=$((failed + 1)); status=1; continue; }
  runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
  out=$(mktemp)
  HOME="$home" xvfb-run -a mono "$runner" "$(dirname "$proj")/bin/Release/$name.dll" -noshadow -parallel none 2>&1 | tee "$out"
  line=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$out" | tail -n 1)
  total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line"); errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
  fails=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
  if [ -z "$line" ]; then echo "no test summary: $proj"; failed=$((failed + 1)); status=1; rm -f "$out"; continue; fi
  passed=$((passed + total - fails - skipped)); failed=$((failed + fails + errors))
  [ "$fails" = 0 ] && [ "$errors" = 0 ] || status=1
  rm -f "$out"
done
rm -rf "$home"
echo "$passed passed, $failed failed"
exit $status
