#!/usr/bin/env bash
# Builds the library, the stubs, the tests and the example host, then runs the tests under Mono
# (with Xvfb for the screenshot) in a fresh HOME, AppData, temp folder and registry.
set -uo pipefail
cd "$(dirname "$0")"

dotnet build tests/ReportIssue.Tests/ReportIssue.Tests.csproj -nologo -v q || exit 1
dotnet build examples/Host/Host.csproj -nologo -v q || exit 1

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
tests="$PWD/tests/ReportIssue.Tests/bin/Debug/net48/ReportIssue.Tests.dll"

sandbox=$(mktemp -d)
trap 'rm -rf "$sandbox"' EXIT
mkdir -p "$sandbox/home" "$sandbox/tmp" "$sandbox/registry"
export HOME="$sandbox/home" XDG_CONFIG_HOME="$sandbox/home/.config" XDG_DATA_HOME="$sandbox/home/.local/share"
export XDG_CACHE_HOME="$sandbox/home/.cache" TMPDIR="$sandbox/tmp" MONO_REGISTRY_PATH="$sandbox/registry" MONO_IOMAP=all

xvfb-run -a -s "-screen 0 1024x768x24" mono "$runner" "$tests" -noshadow -parallel none | tee "$sandbox/out.txt"
rc=${PIPESTATUS[0]}

summary=$(grep -E "Total: [0-9]+" "$sandbox/out.txt" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<< "$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<< "$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<< "$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<< "$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit "$rc"
