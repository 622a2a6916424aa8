#!/usr/bin/env bash
# Builds PriveBex and serves it on http://127.0.0.1:8080: PostgreSQL (schema loaded), the service-tier
# stand-in (stubs/SoaServices), fastcgi-mono-server4 on the web root and nginx in front of it.
# scripts/stop.sh stops what this started.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$PWD
web=$root/src/SoldeVex.PriveBex.Web.UI
mkdir -p .run
dotnet build "$web" -nologo -v q
bash scripts/db.sh
bash scripts/soa.sh
(cd "$web" && nohup fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:9000 < /dev/null > "$root/.run/fastcgi.log" 2>&1 3>&- & echo $! > "$root/.run/fastcgi.pid")
nginx -p "$root/" -c scripts/nginx.conf < /dev/null > .run/nginx-start.log 2>&1 || { cat .run/nginx-start.log; exit 1; }
for i in $(seq 1 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/Info && break
    sleep 1
done
echo "PriveBex answers on http://127.0.0.1:8080/"
