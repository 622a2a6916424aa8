#!/usr/bin/env bash
# Starts PostgreSQL on 127.0.0.1:5432 and makes sure the privebex role, database and schema exist.
# Safe to run again. Needs root (it manages the cluster and runs psql as the postgres user).
set -euo pipefail

ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SCHEMA="$ROOT/src/SoldeVex.PriveBex.Web.UI/App_Data/privebex.sql"
PORT=5432
DB_USER=privebex
DB_PASSWORD=privebex
DB_NAME=privebex

as_postgres() {
    (cd / && runuser -u postgres -- "$@")
}

# The installed PostgreSQL version (highest) and its "main" cluster.
VERSION="$(ls /usr/lib/postgresql | sort -V | tail -n 1)"
if [ -z "$VERSION" ]; then
    echo "db.sh: PostgreSQL is not installed" >&2
    exit 1
fi

if ! pg_lsclusters -h | awk -v v="$VERSION" '$1 == v && $2 == "main" { found = 1 } END { exit !found }'; then
    pg_createcluster --port "$PORT" "$VERSION" main >/dev/null
fi

if ! pg_lsclusters -h | awk -v v="$VERSION" '$1 == v && $2 == "main" && $4 ~ /^online/ { found = 1 } END { exit !found }'; then
    pg_ctlcluster "$VERSION" main start
fi

for _ in $(seq 1 60); do
    if pg_isready -q -h 127.0.0.1 -p "$PORT"; then
        break
    fi
    sleep 0.5
done
pg_isready -q -h 127.0.0.1 -p "$PORT" || { echo "db.sh: PostgreSQL does not answer on 127.0.0.1:$PORT" >&2; exit 1; }

psql_admin() {
    as_postgres psql -p "$PORT" -X -q -t -A -v ON_ERROR_STOP=1 "$@"
}

if [ "$(psql_admin -c "SELECT 1 FROM pg_roles WHERE rolname = '$DB_USER'")" != "1" ]; then
    psql_admin -c "CREATE ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'"
fi

if [ "$(psql_admin -c "SELECT 1 FROM pg_database WHERE datname = '$DB_NAME'")" != "1" ]; then
    psql_admin -c "CREATE DATABASE $DB_NAME OWNER $DB_USER"
fi

PGPASSWORD="$DB_PASSWORD" PGOPTIONS="-c client_min_messages=warning" \
    psql -h 127.0.0.1 -p "$PORT" -U "$DB_USER" -d "$DB_NAME" -X -q -v ON_ERROR_STOP=1 -f "$SCHEMA" >/dev/null
