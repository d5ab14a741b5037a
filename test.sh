#!/usr/bin/env bash
# Builds everything and runs all tests under Mono (README: "Build and test").
set -e
cd "$(dirname "$0")"
dotnet build CCWatch.slnx -nologo
export MONO_IOMAP=all MONO_REGISTRY_PATH="$(mktemp -d)"
cp -r src/CCWatch/registry/. "$MONO_REGISTRY_PATH"
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
