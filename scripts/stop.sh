#!/usr/bin/env bash
# Stops what scripts/start.sh (and scripts/test.sh) started; PostgreSQL keeps running.
cd "$(dirname "$0")/.."
[ -f .run/nginx.pid ] && nginx -p "$PWD/" -c scripts/nginx.conf -s stop
for name in fastcgi soa; do
    [ -f .run/$name.pid ] && pkill -P "$(cat .run/$name.pid)" 2>/dev/null; [ -f .run/$name.pid ] && kill "$(cat .run/$name.pid)" 2>/dev/null
    rm -f .run/$name.pid
done
pkill -f "fastcgi-mono-server4.exe /applications=/:$PWD/" 2>/dev/null
exit 0
