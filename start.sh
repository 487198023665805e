#!/usr/bin/env bash
# Starts Chipmunk: builds the solution if build/Chipmunk.exe is missing or older than a source
# file, installs the plugins built so far where PluginHost.LoadPlugins looks for them
# (Application.UserAppDataPath/Plugins, as an installer would), then runs Chipmunk.exe under Mono.
# Needs a display (DISPLAY) for the windows.
set -e
cd "$(dirname "$0")"

if [ ! -f build/Chipmunk.exe ] || [ -n "$(find . -path ./build -prune -o -path '*/obj' -prune -o -path '*/bin' -prune -o \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' \) -newer build/Chipmunk.exe -print -quit)" ]; then
    dotnet build Chipmunk.sln
fi

# Application.UserAppDataPath under Mono: <ApplicationData>/<company>/<product>/<version>, from
# Chipmunk/src/Properties/AssemblyInfo.cs.
user_data="${XDG_CONFIG_HOME:-$HOME/.config}/QuaroTra/QuaroTra Controller/2.0.0.0"
# build/Plugins holds IChipmunkPlugins, IAppDomainPlugins and Lua (the Chipmunk Lua module).
mkdir -p "$user_data/Plugins"
cp -r -u build/Plugins/. "$user_data/Plugins/"
# The machine-wide copy (Application.CommonAppDataPath/Plugins) that Loader copies from on a first run.
common_data="/usr/share/QuaroTra/QuaroTra Controller/2.0.0.0"
if mkdir -p "$common_data/Plugins" 2>/dev/null; then
    cp -r -u build/Plugins/. "$common_data/Plugins/"
fi

export MONO_IOMAP=all
# the native stand-ins (libkernel32.so) lie in build/; plugins load from a shadow copy elsewhere
export LD_LIBRARY_PATH="$PWD/build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
exec mono build/Chipmunk.exe "$@"
