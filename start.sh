#!/usr/bin/env bash
# Publishes src/ to publish/ and serves the site at http://127.0.0.1:8080/ with lighttpd, in the foreground.
set -e
cd "$(dirname "$0")"
command -v lighttpd >/dev/null || { apt-get update && apt-get install -y lighttpd; }
dotnet publish src/Contents.csproj -c Release -o publish
export CONTENTS_ROOT="$PWD"
export DOTNET_ROOT="${DOTNET_ROOT:-$(dirname "$(readlink -f "$(command -v dotnet)")")}"
exec lighttpd -D -f lighttpd.conf
