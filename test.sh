#!/usr/bin/env bash
# Builds every project and runs the tests against the stand-in database: loads stubs/intex.sql into
# this machine's PostgreSQL 15 as the database intex (user intex, password intex), anew each run.
set -euo pipefail
cd "$(dirname "$0")"
pg_ctlcluster 15 main start >/dev/null 2>&1 || pg_ctlcluster 15 main status >/dev/null
su postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
DROP DATABASE IF EXISTS intex;
DROP ROLE IF EXISTS intex;
CREATE ROLE intex LOGIN PASSWORD 'intex';
CREATE DATABASE intex OWNER intex;
SQL
PGPASSWORD=intex psql -h localhost -U intex -d intex -q -v ON_ERROR_STOP=1 -f stubs/intex.sql
dotnet build AB45GAAUF.slnx
dotnet test AB45GAAUF.slnx --no-build
