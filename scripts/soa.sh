#!/usr/bin/env bash
# Starts the service-tier stand-in (stubs/SoaServices) on its port unless it already answers there.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p .run
port=$(python3 -c 'import json; print(json.load(open("stubs/SoaServices/settings.json"))["port"])')
if ! curl -s -o /dev/null "http://127.0.0.1:$port/"; then
    nohup python3 stubs/SoaServices/soa_services.py < /dev/null > .run/soa.log 2>&1 3>&- &
    echo $! > .run/soa.pid
    for i in $(seq 1 30); do
        curl -s -o /dev/null "http://127.0.0.1:$port/" && break
        sleep 0.5
    done
fi
