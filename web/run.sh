#!/usr/bin/env bash
# Starts the site: builds into web/bin, creates web/App_Data/auth.db from auth-schema.sql when missing,
# and serves http://127.0.0.1:$PORT/ (default 8080) through fastcgi-mono-server4 (on 127.0.0.1:$FASTCGI_PORT,
# default 9000) behind nginx. Ctrl-C, or ending this script, stops both.
set -euo pipefail
site="$(cd "$(dirname "$0")" && pwd)"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"

dotnet build "$site/../src/VALRELIO.Auth.Core.csproj" -o "$site/bin" -nologo -v q
if [ ! -f "$site/App_Data/auth.db" ] && [ -f "$site/App_Data/auth-schema.sql" ]; then
    sqlite3 "$site/App_Data/auth.db" < "$site/App_Data/auth-schema.sql"
fi

run="$(mktemp -d)"
sed -e "s#@SITE@#$site#; s#@RUN@#$run#g; s#@PORT@#$PORT#; s#@FASTCGI_PORT@#$FASTCGI_PORT#" "$site/nginx.conf" > "$run/nginx.conf"
pids=""
stop() {
    trap - EXIT INT TERM
    [ -n "$pids" ] && kill $pids 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$run"
}
trap stop EXIT
trap 'exit 0' INT TERM

# The adapter configuration names its libraries relative to the working folder: the site's bin folder.
cd "$site/bin"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" /printlog=false &
pids="$!"
nginx -c "$run/nginx.conf" -p "$run" -g "daemon off;" &
pids="$pids $!"
echo "Serving http://127.0.0.1:$PORT/"
wait
