#!/bin/bash
# Builds everything and runs the tests: PostgreSQL is started here, the SQL Server stand-in
# (stubs/SqlServer) is started by the tests themselves on a free loopback port.
set -e
cd "$(dirname "$0")/.."
bash scripts/pg-start.sh
dotnet build src/MicroCore.csproj -warnaserror:false
dotnet test tests/MicroCore.Tests
