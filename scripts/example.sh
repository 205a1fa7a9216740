#!/bin/bash
# Runs examples/MicroCoreExample: starts PostgreSQL, (re)creates the database microcore from db/*.sql,
# starts the SQL Server stand-in (stubs/SqlServer) on SQLSTANDIN_PORT and runs the example against it.
set -e
cd "$(dirname "$0")/.."
export SQLSTANDIN_PORT="${SQLSTANDIN_PORT:-14330}"
export MICROCORE_PG="${MICROCORE_PG:-Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=microcore}"
export PGPASSWORD=postgres PGOPTIONS="--client-min-messages=warning"
PSQL="psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U postgres"

bash scripts/pg-start.sh
$PSQL -d postgres -c "DROP DATABASE IF EXISTS microcore WITH (FORCE)" -c "CREATE DATABASE microcore"
for f in $(ls db/*.sql | LC_ALL=C sort); do
	$PSQL -d microcore -f "$f"
done

dotnet build stubs/SqlServer -v q -nologo
dotnet build examples/MicroCoreExample -v q -nologo
if (echo > /dev/tcp/127.0.0.1/$SQLSTANDIN_PORT) 2>/dev/null; then
	echo "port $SQLSTANDIN_PORT is in use; set SQLSTANDIN_PORT to a free port" >&2
	exit 1
fi
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll &
STANDIN=$!
trap 'kill $STANDIN 2>/dev/null' EXIT
for i in $(seq 1 30); do
	(echo > /dev/tcp/127.0.0.1/$SQLSTANDIN_PORT) 2>/dev/null && break
	kill -0 $STANDIN 2>/dev/null || { echo "the stand-in did not start" >&2; exit 1; }
	sleep 1
done
dotnet run --project examples/MicroCoreExample --no-build
