#!/usr/bin/env bash
# Builds Security.csproj and its tests, then runs the tests under Mono (and Xvfb, for the screens).
# Installs mono-devel, xvfb and libgdiplus from Debian's packages where they are missing.
set -euo pipefail
cd "$(dirname "$0")/.."

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-devel)
command -v xvfb-run >/dev/null 2>&1 || need+=(xvfb)
ldconfig -p | grep -q libgdiplus || need+=(libgdiplus)
if [ ${#need[@]} -gt 0 ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

dotnet build tests/Security.Tests.csproj -c Release -nologo -clp:NoSummary -v:q

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
status=0
export MONO_REGISTRY_PATH="$(mktemp -d)" # Mono's machine registry (HKLM): a scratch folder for each run
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Release/net48/Security.Tests.dll -noshadow -parallel none "$@" 2>&1 | tee "$log" || status=$?

summary=$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
rm -f "$log"
[ -n "$total" ] || { echo "0 passed, 0 failed"; exit 1; }
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ]
