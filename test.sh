#!/usr/bin/env bash
# Runs every test: starts a private MariaDB server on 127.0.0.1 (its own data folder and port,
# root without password), hands its connection string to the tests in CYLERIO_TEST_DB, runs
# `dotnet test` and stops that server by its process id, also when the tests fail.
set -u
here=$(cd "$(dirname "$0")" && pwd)
tmp=$(mktemp -d)
port=$((20000 + RANDOM % 20000))
mariadb-install-db --no-defaults --datadir="$tmp/data" --user=root --auth-root-authentication-method=normal >"$tmp/install.log" 2>&1 || { cat "$tmp/install.log"; exit 1; }
mariadbd --no-defaults --datadir="$tmp/data" --socket="$tmp/mysqld.sock" --pid-file="$tmp/mysqld.pid" \
  --port="$port" --bind-address=127.0.0.1 --user=root --skip-log-bin --max-connections=2000 >"$tmp/mysqld.log" 2>&1 &
pid=$!
trap 'kill "$pid" 2>/dev/null; wait "$pid" 2>/dev/null; rm -rf "$tmp"' EXIT
for _ in $(seq 60); do
  mariadb-admin --no-defaults -h127.0.0.1 -P"$port" -uroot ping >/dev/null 2>&1 && break
  sleep 1
done
# DataBaseSupport.CreateDbTables reads the schema script from the common application-data folder
# (Mono: /usr/share) under Cylerio\Media Server\Data; MONO_IOMAP=all maps that backslash path.
mkdir -p "/usr/share/Cylerio/Media Server/Data"
cp "$here/002_BL/Data/MySql_CreateAndFillTables.sql" "/usr/share/Cylerio/Media Server/Data/"
export CYLERIO_TEST_DB="Server=127.0.0.1;Port=$port;Uid=root;Pwd=;SslMode=None;"
MONO_IOMAP=all xvfb-run -a dotnet test "$here/Cylerio.sln" "$@"
