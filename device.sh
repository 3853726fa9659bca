#!/usr/bin/env bash
# Maps the device's folders as the PSM device does, then runs the tests or the game.
#   ./device.sh test           build and run every test (save data in a fresh temporary folder)
#   ./device.sh run [SCRIPT]   start the game, replaying the input script SCRIPT if given
# /Application -> 001_TractorTrails/Application (read-only data under /Application/Assets)
# /Documents   -> ./Documents for a run, a temporary folder for the tests (save data)
# The folders are bind-mounted in a private mount namespace (needs root), so runs side by side don't disturb each other.
set -e
root=$(cd "$(dirname "$0")" && pwd)
cmd=$1
shift || true
case "$cmd" in
	test) docs=$(mktemp -d); set -- dotnet test "$root/TractorTrails.sln" "$@" ;;
	run)
		docs="$root/Documents"
		if [ -n "$1" ]; then
			export PSM_INPUT_SCRIPT=$(cd "$(dirname "$1")" && pwd)/$(basename "$1")
		fi
		set -- dotnet run --project "$root/001_TractorTrails/TractorTrails.csproj" ;;
	*) echo "usage: $0 test | run [input-script]" >&2; exit 2 ;;
esac
mkdir -p "$docs" "$root/001_TractorTrails/Application/Assets"
for dir in /Application /Documents; do
	[ -L "$dir" ] && rm "$dir"
	mkdir -p "$dir"
done
exec unshare -m sh -c 'mount --bind "$0" /Application && mount --bind "$1" /Documents && shift && exec "$@"' \
	"$root/001_TractorTrails/Application" "$docs" "$@"
