#!/usr/bin/env bash
# Builds, then starts the service stand-in (base port 18081) and NorsaTec pointed at it through
# ServiceUrls.config beside NorsaTec.exe; the stand-in stops when NorsaTec ends. NorsaTec keeps
# Setting.xml and its logs in the current folder.
set -e
root="$(cd "$(dirname "$0")/../.." && pwd)"
dotnet build "$root/NorsaTec.sln" -v q -nologo
cp "$root/stubs/TwitterServer/ServiceUrls.config" "$root/src/NorsaTec/bin/Debug/net48/"
mono "$root/stubs/TwitterServer/bin/Debug/net48/TwitterServer.exe" 18081 &
trap "kill $!" EXIT
sleep 2
mono "$root/src/NorsaTec/bin/Debug/net48/NorsaTec.exe"
