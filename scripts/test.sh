#!/usr/bin/env bash
# Runs the tests: PostgreSQL with the schema and the service-tier stand-in must answer, so this starts both.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/db.sh
bash scripts/soa.sh
dotnet test tests/SoldeVex.PriveBex.Web.UI.Tests "$@"
