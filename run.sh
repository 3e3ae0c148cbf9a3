#!/bin/bash
# 설치, 빌드, 실행, 테스트: bash run.sh test | initializer
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all DEBIAN_FRONTEND=noninteractive

install() {
    command -v mono >/dev/null && command -v xdpyinfo >/dev/null && fc-list | grep -qi nanum && return
    apt-get update -q
    apt-get install -y -q mono-complete xvfb x11-utils fonts-nanum
}

build() {
    for p in 010_Initializer4 tests; do dotnet build "$p" -nologo -v q; done
}

display() {
    export DISPLAY=${DISPLAY:-:99}
    xdpyinfo >/dev/null 2>&1 || { Xvfb "$DISPLAY" -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 2; }
}

case "$1" in
test)
    install; build; display
    out=$(mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Tests.dll | tee /dev/stderr) || true
    set -- $(echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p')
    echo "$(( ${1:-0} - ${2:-0} - ${3:-0} - ${4:-0} )) passed, $(( ${2:-1} + ${3:-0} )) failed"
    [ "${1:-0}" -gt 0 ] && [ "$(( ${2:-1} + ${3:-0} ))" -eq 0 ]
    ;;
initializer)
    install; build; display
    cd 010_Initializer4/bin && mono Initializer4.exe
    ;;
*)
    echo "usage: bash run.sh test | initializer"; exit 2
    ;;
esac
