#!/usr/bin/env bash
# Builds every part and runs all the tests under a virtual display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GalvoZa.slnx
MONO_IOMAP=all xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/GalvoZa.Tests.dll
