#!/usr/bin/env bash
# Builds everything and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build AlsaTix.sln -nologo -v quiet -clp:ErrorsOnly
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/AlsaTix.Tests/bin/Debug/net48/AlsaTix.Tests.dll -noappdomain "$@"
