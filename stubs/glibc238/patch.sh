#!/bin/sh
# Makes Rhino3dm's arm64 native library load on glibc 2.36: builds the shim beside it, points
# the versioned symbols at unversioned ones, and marks the newer version needs as weak.
# Usage: patch.sh SOURCE.so OUTDIR
set -e
here=$(cd "$(dirname "$0")" && pwd)
out="$2"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libglibc238shim.so" "$here/shim.c"
cp "$1" "$out/librhino3dm_native.so.tmp"
for s in __isoc23_strtoul __isoc23_wcstol __isoc23_sscanf __isoc23_vsscanf __isoc23_fscanf \
         __isoc23_swscanf fmod _ZSt21ios_base_library_initv; do
  patchelf --clear-symbol-version "$s" "$out/librhino3dm_native.so.tmp"
done
patchelf --add-needed libglibc238shim.so "$out/librhino3dm_native.so.tmp"
patchelf --set-rpath '$ORIGIN' "$out/librhino3dm_native.so.tmp"
python3 "$here/weaken.py" "$out/librhino3dm_native.so.tmp" GLIBC_2.38 GLIBCXX_3.4.32
mv "$out/librhino3dm_native.so.tmp" "$out/librhino3dm_native.so"
