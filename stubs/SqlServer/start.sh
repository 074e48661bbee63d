#!/usr/bin/env bash
# Starts what DBAccessor's tests talk to, both on 127.0.0.1 and both left running:
#  - MariaDB (Debian's mariadb-server) on $FIX_MARIADB_PORT (default 3307), with a data folder of its
#    own in $FIX_MARIADB_DATA (default /tmp/fix-mariadb), holding the database fix_common and the
#    login fix/fix;
#  - the SQL Server stand-in of this folder on $FIX_SQLSERVER_PORT (default 14330), handing every
#    statement to that MariaDB.
# Each is started only when its port does not answer yet.
set -euo pipefail
cd "$(dirname "$0")"
mariadb_port=${FIX_MARIADB_PORT:-3307}
sqlserver_port=${FIX_SQLSERVER_PORT:-14330}
data=${FIX_MARIADB_DATA:-/tmp/fix-mariadb}

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_for() {
    for _ in $(seq 1 120); do answers "$1" && return 0; sleep 0.5; done
    echo "nothing answers on 127.0.0.1:$1" >&2; return 1
}

if ! answers "$mariadb_port"; then
    if [ ! -d "$data/mysql" ]; then
        mkdir -p "$data"
        mariadb-install-db --datadir="$data" --user=root --auth-root-authentication-method=normal --skip-test-db >"$data/install.log"
    fi
    nohup mariadbd --datadir="$data" --user=root --bind-address=127.0.0.1 --port="$mariadb_port" \
        --socket="$data/mariadb.sock" --pid-file="$data/mariadb.pid" --skip-name-resolve \
        --log-error="$data/error.log" >/dev/null 2>&1 &
    wait_for "$mariadb_port"
    mariadb --socket="$data/mariadb.sock" -uroot -e "CREATE DATABASE IF NOT EXISTS fix_common;
        CREATE USER IF NOT EXISTS 'fix'@'%' IDENTIFIED BY 'fix';
        GRANT ALL ON fix_common.* TO 'fix'@'%';"
fi

if ! answers "$sqlserver_port"; then
    dotnet build -c Release -v q -nologo >/dev/null
    nohup dotnet bin/Release/net10.0/SqlServer.dll "$sqlserver_port" "127.0.0.1:$mariadb_port" >"$data/sqlserver.log" 2>&1 &
    wait_for "$sqlserver_port"
fi
