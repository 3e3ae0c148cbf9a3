#!/bin/bash
# 설치, 빌드, 실행, 테스트: bash run.sh test | initializer | web
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all DEBIAN_FRONTEND=noninteractive

install() {
    command -v mono >/dev/null && command -v xdpyinfo >/dev/null && fc-list | grep -qi nanum && ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 &&
        command -v fastcgi-mono-server4 >/dev/null && command -v nginx >/dev/null && command -v curl >/dev/null && return
    apt-get update -q
    apt-get install -y -q mono-complete xvfb x11-utils fonts-nanum postgresql nginx mono-fastcgi-server4 curl
}

build() {
    for p in stubs/SqlServer stubs/MailerService Initializer4 Web tests; do dotnet build "$p" -nologo -v q; done
}

display() {
    export DISPLAY=${DISPLAY:-:99}
    xdpyinfo >/dev/null 2>&1 || { Xvfb "$DISPLAY" -screen 0 1024x768x24 -noreset >/dev/null 2>&1 & sleep 2; }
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
    start 14330 /tmp/tabsmailer-sqlserver.log dotnet stubs/SqlServer/bin/SqlServer.dll
}

# starts a service unless its port already answers, and waits for the port
start() {
    local port=$1 log=$2; shift 2
    (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && return
    setsid "$@" >$log 2>&1 < /dev/null &
    for i in $(seq 150); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && return; sleep 0.2; done
    echo "$* did not start; see $log"; return 1
}

# the web administration on http://127.0.0.1:8080/ (nginx + fastcgi-mono-server4), with the
# database brought up to date and the mail-service stand-in
web() {
    database
    (cd Initializer4/bin && mono Initializer4.exe) || echo "the Initializer ended with $?"
    start 14331 /tmp/tabsmailer-mailer.log dotnet stubs/MailerService/bin/MailerService.dll
    mkdir -p Web/Media/Image Web/Temp
    start 9000 /tmp/tabsmailer-fastcgi.log fastcgi-mono-server4 /applications=/:$PWD/Web/ /socket=tcp:127.0.0.1:9000
    sed "s#@ROOT@#$PWD/Web#" Web/nginx.conf >/tmp/tabsmailer-nginx.conf
    start 8080 /tmp/tabsmailer-nginx.log nginx -c /tmp/tabsmailer-nginx.conf
    curl -s -o /dev/null -m 300 http://127.0.0.1:8080/Campaign/index.aspx || true
    echo "web administration: http://127.0.0.1:8080/Campaign/index.aspx"
}

# runs the tests (xunit console under Mono) and adds up what passed and failed
passed=0 failed=0
xunit() {
    local out
    out=$(mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Tests.dll "$@" 2>&1) || true
    echo "$out"
    set -- $(echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p')
    passed=$((passed + ${1:-0} - ${2:-0} - ${3:-0} - ${4:-0}))
    failed=$((failed + ${2:-1} + ${3:-0}))
}

case "$1" in
test)
    install; build; display; database
    xunit -class InitializerTests -class DataLayerTests
    web
    xunit -noclass InitializerTests -noclass DataLayerTests
    echo "$passed passed, $failed failed"
    [ $((passed + failed)) -gt 0 ] && [ $failed -eq 0 ]
    ;;
web)
    install; build; display; web
    ;;
initializer)
    install; build; display; database
    cd Initializer4/bin && mono Initializer4.exe
    ;;
*)
    echo "usage: bash run.sh test | initializer | web"; exit 2
    ;;
esac
