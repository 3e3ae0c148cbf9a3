#!/bin/bash
# 설치, 빌드, 실행, 테스트: bash run.sh test | initializer
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all DEBIAN_FRONTEND=noninteractive

install() {
    command -v mono >/dev/null && command -v xdpyinfo >/dev/null && fc-list | grep -qi nanum && ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 && return
    apt-get update -q
    apt-get install -y -q mono-complete xvfb x11-utils fonts-nanum postgresql
}

build() {
    for p in stubs/SqlServer stubs/MailerService 010_Initializer4 Web tests; do dotnet build "$p" -nologo -v q; done
}

display() {
    export DISPLAY=${DISPLAY:-:99}
    xdpyinfo >/dev/null 2>&1 || { Xvfb "$DISPLAY" -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 2; }
}

# PostgreSQL (port 55432) and the SQL Server stand-in (instance TabsMailer4 on 127.0.0.1:14330)
database() {
    local bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1) data=/var/tmp/tabsmailer-pg
    if [ ! -f $data/PG_VERSION ]; then
        mkdir -p $data && chown postgres $data
        su postgres -c "$bin/initdb -D $data -A trust -U postgres -E UTF8 --locale=C" >/dev/null
    fi
    $bin/pg_isready -q -h 127.0.0.1 -p 55432 ||
        su postgres -c "$bin/pg_ctl -D $data -l $data/log -o '-p 55432 -k /tmp -c listen_addresses=127.0.0.1' -w start" >/dev/null
    if ! (echo >/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
        dotnet stubs/SqlServer/bin/SqlServer.dll >/tmp/tabsmailer-sqlserver.log 2>&1 &
        for i in $(seq 50); do (echo >/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.2; done
    fi
}

case "$1" in
test)
    install; build; display; database
    out=$(mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Tests.dll | tee /dev/stderr) || true
    set -- $(echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p')
    echo "$(( ${1:-0} - ${2:-0} - ${3:-0} - ${4:-0} )) passed, $(( ${2:-1} + ${3:-0} )) failed"
    [ "${1:-0}" -gt 0 ] && [ "$(( ${2:-1} + ${3:-0} ))" -eq 0 ]
    ;;
initializer)
    install; build; display; database
    cd 010_Initializer4/bin && mono Initializer4.exe
    ;;
*)
    echo "usage: bash run.sh test | initializer"; exit 2
    ;;
esac
