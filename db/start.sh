#!/usr/bin/env bash
# Makes the MariaDB data folder (once), starts the server on 127.0.0.1 and loads db/schema.sql.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=${OMD_DB_DATA:-/var/tmp/omd_mariadb}
sock=$data/mysqld.sock
if ! mariadb-admin --socket="$sock" ping >/dev/null 2>&1; then
  if [ ! -d "$data/mysql" ]; then
    mkdir -p "$data"; chown mysql:mysql "$data"
    mariadb-install-db --defaults-file="$here/my.cnf" --datadir="$data" --user=mysql >/dev/null
  fi
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  mariadbd --defaults-file="$here/my.cnf" --datadir="$data" --socket="$sock" --user=mysql \
    --pid-file="$data/mysqld.pid" --log-error="$data/error.log" &
  for i in $(seq 60); do mariadb-admin --socket="$sock" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$sock" -e "CREATE DATABASE IF NOT EXISTS his CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'his'@'127.0.0.1' IDENTIFIED BY 'his';
GRANT ALL ON *.* TO 'his'@'127.0.0.1';"
if [ -f "$here/schema.sql" ]; then mariadb --socket="$sock" --default-character-set=utf8mb4 his < "$here/schema.sql"; fi
