#!/usr/bin/env bash
# Installs what is missing (Mono, Xvfb), builds everything and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

packages="mono-runtime mono-devel libmono-system-windows-forms4.0-cil libmono-system-management4.0-cil
    libmono-system-servicemodel4.0a-cil libmono-system-serviceprocess4.0-cil xvfb xauth"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $packages
fi

dotnet build PatchProgram.sln -nologo -v q

runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/PatchProgram.Tests/bin/Debug/net48/PatchProgram.Tests.dll -noshadow | tee /tmp/patchprogram-tests.log
status=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' /tmp/patchprogram-tests.log | tail -1)
total=$(echo "$summary" | sed 's/Total: \([0-9]*\).*/\1/')
failed=$(( $(echo "$summary" | sed 's/.*Errors: \([0-9]*\), Failed: \([0-9]*\)/\1 + \2/') ))
echo "$(( total - failed )) passed, $failed failed"
exit $status
