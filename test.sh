#!/usr/bin/env bash
# Builds everything and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build AlsaTix.sln -nologo -v quiet -clp:ErrorsOnly
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
# The app keeps its database in the user's documents folder, which Mono takes from HOME: the tests
# get a device folder of their own.
device="$(mktemp -d)"
trap 'rm -rf "$device"' EXIT
HOME="$device" mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/AlsaTix.Tests/bin/Debug/net48/AlsaTix.Tests.dll -noappdomain "$@"
