#!/bin/sh
# Serves src/ with fastcgi-mono-server4 behind nginx on 127.0.0.1, port $1 or $PORT (8080), until
# stopped; its temporary files go to a new folder under /tmp.
port=${1:-${PORT:-8080}}
fcgi=${FCGI_PORT:-9000}
here=$(cd "$(dirname "$0")" && pwd)
tmp=$(mktemp -d)
chmod 755 "$tmp"
sed -e "s|@TMP@|$tmp|; s|@PORT@|$port|; s|@ROOT@|$here/src|; s|@FCGI@|$fcgi|" "$here/nginx.conf" > "$tmp/nginx.conf"
fastcgi-mono-server4 /applications=/:"$here/src" /socket=tcp:127.0.0.1:$fcgi &
fastcgi=$!
nginx -c "$tmp/nginx.conf" -e "$tmp/error.log" &
nginx=$!
trap 'kill $fastcgi $nginx; wait; rm -rf "$tmp"; exit' INT TERM
wait
