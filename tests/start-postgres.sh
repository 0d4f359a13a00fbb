#!/usr/bin/env bash
# Starts the local PostgreSQL cluster and gives the postgres role the password the tests use
# (MELTANIA_TEST_PASSWORD, default "postgres").
set -euo pipefail
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
if ! pg_lsclusters -h | grep -q .; then
    pg_createcluster "$version" main
fi
cluster=$(pg_lsclusters -h | head -1 | awk '{print $1" "$2}')
pg_ctlcluster $cluster start 2>/dev/null || true
for i in $(seq 1 30); do
    su postgres -c "pg_isready -q" && break
    sleep 1
done
su postgres -c "psql -q -c \"ALTER ROLE postgres PASSWORD '${MELTANIA_TEST_PASSWORD:-postgres}';\""
