#!/usr/bin/env bash
# Starts what the program needs on this machine: PostgreSQL with the schema and the demo rows (the database is
# made afresh), and the stand-ins for the outside servers. Run as root from anywhere; Debian's packages must be
# installed (see .ci/run).
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"

pg_ctlcluster 15 main start >/dev/null 2>&1 || true
until pg_isready -q -h localhost; do sleep 1; done
su postgres -c "PGOPTIONS='-c client_min_messages=warning' psql -q -v ON_ERROR_STOP=1" <<'SQL'
DROP DATABASE IF EXISTS weldevik WITH (FORCE);
DROP ROLE IF EXISTS weldevik;
CREATE ROLE weldevik LOGIN PASSWORD 'weldevik';
CREATE DATABASE weldevik OWNER weldevik;
\c weldevik
CREATE EXTENSION postgis;
SQL
export PGPASSWORD=weldevik PGOPTIONS="-c client_min_messages=warning"
psql -q -v ON_ERROR_STOP=1 -h localhost -U weldevik -d weldevik -f "$root/src/Sql/schema.sql" -f "$root/stubs/demo-data.sql"
echo "database weldevik loaded"

# Each stand-in is restarted; its output goes to stubs/<name>.log.
start() {
    local name=$1 port=$2
    shift 2
    pkill -f "stubs/$name" 2>/dev/null || true
    nohup "$@" > "$root/stubs/$name.log" 2>&1 &
    local pid=$!
    until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
        kill -0 "$pid" 2>/dev/null || { cat "$root/stubs/$name.log"; exit 1; }
        sleep 0.2
    done
    echo "$name listening on port $port"
}
start maps_server.py 80 /usr/bin/python3 "$root/stubs/maps_server.py" 80
start portal_server.py 8081 /usr/bin/python3 "$root/stubs/portal_server.py" 8081
# SMTP: Debian's aiosmtpd keeps each message as a file in the Maildir stubs/mail/new/.
start mail 2525 /usr/bin/python3 -m aiosmtpd -n -l localhost:2525 -c aiosmtpd.handlers.Mailbox "$root/stubs/mail"
start chart_server.py 8082 /usr/bin/python3 "$root/stubs/chart_server.py" 8082
start rml2pdf_server.py 8083 /usr/bin/python3 "$root/stubs/rml2pdf_server.py" 8083
