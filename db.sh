#!/bin/sh
# Starts the local MariaDB server (127.0.0.1:3306) unless it is already running.
if ! mysqladmin --protocol=socket ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
    for i in $(seq 1 30); do
        mysqladmin --protocol=socket ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
