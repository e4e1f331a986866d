#!/usr/bin/env bash
# Builds the native stand-ins (libWLWV.so, libSoundEffects.so) into stubs/native/lib with gcc.
# The tests find them through LD_LIBRARY_PATH (see run-tests.sh).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p lib
gcc -shared -fPIC -O2 -o lib/libWLWV.so wlwv.c -lm
gcc -shared -fPIC -O2 -o lib/libSoundEffects.so soundeffects.c -lm
