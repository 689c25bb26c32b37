#!/usr/bin/env bash
# Installs (from Debian) and starts the servers the tests and tries use: PostgreSQL with the
# module's database on 127.0.0.1:5432 (user postgres, password postgres); the Zenvia API
# replacement on 127.0.0.1:5090; the mail servers (SMTP 2525, IMAP 1143, POP3 1110 on 127.0.0.1).
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v pg_ctlcluster >/dev/null || [ ! -d /usr/lib/postgresql/15 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres';\""
for db in messagebots messagebots_tests; do
  su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = '$db'\"" | grep -q 1 \
    || su postgres -c "psql -qc 'CREATE DATABASE $db;'"
done
bash tests/Zenvia/start.sh
bash tests/mail/start.sh
