#!/usr/bin/env bash
# SQL Server stand-in setup (the DBA's part): starts PostgreSQL 15 (installs Debian's postgresql if
# missing), creates the first administrator's login and the program's database with what the T-SQL
# translation needs (setup.sql), then applies the program's embedded migration scripts through DbUp's
# SQL Server path, journaled in dbo.schemaversions (setup/DbSetup).
# Settings for the program: host 127.0.0.1, port 5432, database expert, login admin, password Expert-2025
# (override with EXPERT_DB_NAME, EXPERT_DB_LOGIN, EXPERT_DB_PASSWORD).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
db=${EXPERT_DB_NAME:-expert}
login=${EXPERT_DB_LOGIN:-admin}
pass=${EXPERT_DB_PASSWORD:-Expert-2025}

[ -x /usr/lib/postgresql/15/bin/postgres ] || { apt-get update -qq && apt-get install -y -qq postgresql-15 >/dev/null; }
pg_lsclusters -h | grep -q '^15 *main' || pg_createcluster 15 main >/dev/null
pg_lsclusters -h | grep -q '^15 *main.*online' || pg_ctlcluster 15 main start

psqlx() { runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@"; }
psqlx -v login="$login" -v pass="$pass" <<'SQL'
select format('create role %I superuser login', :'login') where not exists (select from pg_roles where rolname = :'login') \gexec
select format('alter role %I login password %L', :'login', :'pass') \gexec
SQL
psqlx -tAc "select 1 from pg_database where datname = '$db'" | grep -q 1 || psqlx -c "create database \"$db\" owner \"$login\""
psqlx -d "$db" -v admin="$login" < "$here/setup.sql"

dotnet build "$here/setup/DbSetup.csproj" -nologo -v q >/dev/null
exe=$(ls "$root"/Expert/bin/Debug/Expert.exe "$root"/Expert/bin/Debug/Expert.dll 2>/dev/null | head -1 || true)
mono "$here/setup/bin/Debug/DbSetup.exe" "Server=127.0.0.1,5432;Database=$db;User Id=$login;password=$pass" "$exe"
