#!/bin/bash
# Installs and starts MariaDB, sets root password to "password", and loads user.sql.
set -e
cd "$(dirname "$0")"

if ! command -v mariadbd >/dev/null && ! command -v mysqld >/dev/null \
   && [ ! -x /usr/sbin/mariadbd ] && [ ! -x /usr/sbin/mysqld ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

# Make sure networking is not disabled (default bind-address 127.0.0.1 is fine).
sed -i 's/^\s*skip-networking/#skip-networking/' /etc/mysql/my.cnf /etc/mysql/mariadb.conf.d/*.cnf 2>/dev/null || true

if ! mysqladmin ping >/dev/null 2>&1; then
  service mariadb start || (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi

SQL="ALTER USER 'root'@'localhost' IDENTIFIED VIA mysql_native_password USING PASSWORD('password') OR unix_socket; FLUSH PRIVILEGES;"
mysql -uroot -e "$SQL" 2>/dev/null || mysql -uroot -ppassword -e "$SQL"
mysql -uroot -ppassword < user.sql
echo "Database ready on 127.0.0.1:3306 (root/password)."
