#!/bin/bash
# Starts the local PostgreSQL 15 (installing it where missing) and makes the loopback login
# postgres/postgres that the tests, the example and the SQL Server stand-in use.
set -e
if ! command -v pg_ctlcluster >/dev/null; then
	apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
if ! pg_lsclusters -h | grep -q "^15 *main"; then
	pg_createcluster 15 main >/dev/null
fi
pg_lsclusters -h | grep -q "^15 *main.*online" || pg_ctlcluster 15 main start
for i in $(seq 1 30); do
	su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1 && break
	sleep 1
done
su postgres -c "psql -qtAc \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null
