#!/usr/bin/env bash
# Maps the device's folders as the PSM device does, then runs the tests or the game.
#   ./device.sh test           build and run every test (save data in a fresh temporary folder)
#   ./device.sh run [SCRIPT]   start the game, replaying the input script SCRIPT if given
# /Application -> 001_TractorTrails/Application (read-only data under /Application/Assets)
# /Documents   -> ./Documents for a run, a temporary folder for the tests (save data)
set -e
root=$(cd "$(dirname "$0")" && pwd)
cmd=$1
shift || true
case "$cmd" in
	test) docs=$(mktemp -d) ;;
	run) docs="$root/Documents" ;;
	*) echo "usage: $0 test | run [input-script]" >&2; exit 2 ;;
esac
mkdir -p "$docs" "$root/001_TractorTrails/Application/Assets"
ln -sfn "$root/001_TractorTrails/Application" /Application
ln -sfn "$docs" /Documents
if [ "$cmd" = test ]; then
	exec dotnet test "$root/TractorTrails.sln" "$@"
fi
if [ -n "$1" ]; then
	export PSM_INPUT_SCRIPT=$(cd "$(dirname "$1")" && pwd)/$(basename "$1")
fi
exec dotnet run --project "$root/001_TractorTrails/TractorTrails.csproj"
