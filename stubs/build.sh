#!/bin/sh
# Builds the stand-ins and lays out the throw-away run folder /tmp/diskmate-test that the tests' runsettings point at.
# Usage: sh stubs/build.sh [run-folder]   (default /tmp/diskmate-test)
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
run=${1:-/tmp/diskmate-test}
mkdir -p "$run/home/.local/share" "$run/home/.config" "$run/registry" "$run/stub-state" "$run/work" "$run/tmp"
chmod +x "$stubs"/windows/*.exe 2>/dev/null || true
ln -sfn "$stubs/windows" "$run/windows"
# native stand-in library and the Mono config copy that maps the Windows DLL functions onto it
if [ -d "$stubs/native" ]; then
  cc -shared -fPIC -O2 -o "$run/libdiskmate-native.so" "$stubs"/native/*.c
  sed "s|@LIB@|$run/libdiskmate-native.so|g" "$stubs/native/dllmap.xml" > "$run/dllmap.xml"
  sed "/<\/configuration>/{
r $run/dllmap.xml
d
}" /etc/mono/config > "$run/mono-config"
  echo "</configuration>" >> "$run/mono-config"
else
  cp /etc/mono/config "$run/mono-config"
fi
