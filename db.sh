#!/bin/sh
# Starts the local MariaDB server (127.0.0.1:3306) unless it is already running, and makes sure
# the program's empty database "lanvavan", the tests' database "lanvavan_test" and their user
# "lanvavan" (password "LanvaVan-2026") exist.
if ! mysqladmin --protocol=socket ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
    for i in $(seq 1 30); do
        mysqladmin --protocol=socket ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
mysql --protocol=socket <<'SQL'
CREATE DATABASE IF NOT EXISTS lanvavan CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'lanvavan'@'localhost' IDENTIFIED BY 'LanvaVan-2026';
CREATE USER IF NOT EXISTS 'lanvavan'@'127.0.0.1' IDENTIFIED BY 'LanvaVan-2026';
GRANT ALL PRIVILEGES ON lanvavan.* TO 'lanvavan'@'localhost';
GRANT ALL PRIVILEGES ON lanvavan.* TO 'lanvavan'@'127.0.0.1';
GRANT ALL PRIVILEGES ON lanvavan_test.* TO 'lanvavan'@'localhost';
GRANT ALL PRIVILEGES ON lanvavan_test.* TO 'lanvavan'@'127.0.0.1';
SQL
