#!/usr/bin/env bash
# Builds everything and runs the tests under Mono (see README.md). The tests run in the runner's own
# app domain: unloading a second one aborts Mono's timer thread, which can hang its exit.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build XBElite.slnx -nologo -v q
runner="$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe"
MONO_IOMAP=all timeout 900 mono "$runner" tests/XBEliteWPF.Tests/bin/Debug/net48/XBEliteWPF.Tests.dll -noshadow -noappdomain -parallel none "$@"
