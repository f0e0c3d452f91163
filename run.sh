#!/usr/bin/env bash
# NewsPress: ./run.sh start | stop | test
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
PORT=${NEWSPRESS_PORT:-8080}
FCGI=${NEWSPRESS_FCGI_PORT:-9000}

database() {
    service mariadb start >/dev/null
    mysql -e "CREATE USER IF NOT EXISTS 'newspress'@'localhost' IDENTIFIED BY 'newspress';
              CREATE USER IF NOT EXISTS 'newspress'@'127.0.0.1' IDENTIFIED BY 'newspress';
              GRANT ALL ON newspress.* TO 'newspress'@'localhost'; GRANT ALL ON newspress.* TO 'newspress'@'127.0.0.1';"
}

start() {
    database
    dotnet build NewsPress.slnx -v q -nologo
    mkdir -p "$RUN/tmp"
    MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$ROOT/NewsPress" /socket=tcp:127.0.0.1:$FCGI >"$RUN/fastcgi.log" 2>&1 &
    echo $! >"$RUN/fastcgi.pid"
    cat >"$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/tmp;
    fastcgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/NewsPress;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    nginx -p "$RUN" -c "$RUN/nginx.conf"
    for i in $(seq 120); do
        code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/" || true)
        [ "$code" = 200 ] && break
        sleep 2
    done
    echo "NewsPress: http://127.0.0.1:$PORT/ (answered $code)"
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -p "$RUN" -c "$RUN/nginx.conf" -s stop || true
    [ -f "$RUN/fastcgi.pid" ] && kill -- -"$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
    rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test)
        stop
        database
        mysql -e "DROP DATABASE IF EXISTS newspress"
        start
        status=0
        NEWSPRESS_URL="http://127.0.0.1:$PORT/" dotnet test tests/NewsPress.Tests.csproj --no-build -nologo || status=$?
        stop
        exit $status ;;
    *) echo "usage: $0 start|stop|test"; exit 2 ;;
esac
