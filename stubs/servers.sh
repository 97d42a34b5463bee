# Starts the servers that the tests and the example site need, on 127.0.0.1, and stops them when
# the calling shell exits: Debian's aiosmtpd as the SMTP server (each mail saved to the maildir
# $SMTP_MAILDIR) and the Azure Search stand-in (stubs/SearchServer) over HTTPS with a certificate
# that Mono is made to trust.
export SMTP_PORT=${SMTP_PORT:-2525} SEARCH_PORT=${SEARCH_PORT:-9443} SEARCH_KEY=${SEARCH_KEY:-test-admin-key}
export SMTP_MAILDIR=${SMTP_MAILDIR:-/tmp/zalrivel-maildir}

# Installs what a new machine lacks (Debian packages): Mono, Python's aiosmtpd, openssl.
install_missing() {
    need=()
    command -v mono >/dev/null || need+=(mono-complete)
    [ -x /usr/bin/python3 ] && /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || need+=(python3 python3-aiosmtpd)
    command -v openssl >/dev/null || need+=(openssl)
    if [ ${#need[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
    fi
}

wait_port() {
    for _ in $(seq 1 100); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.1
    done
    echo "port $1 did not open" >&2
    return 1
}

start_servers() {
    local here
    here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
    rm -rf "$SMTP_MAILDIR"
    /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$SMTP_MAILDIR" &
    SERVER_PIDS="$!"
    if [ -f "$here/SearchServer/search_server.py" ]; then
        bash "$here/SearchServer/make-cert.sh" /tmp/zalrivel-search-cert >/dev/null
        python3 "$here/SearchServer/search_server.py" --port "$SEARCH_PORT" --key "$SEARCH_KEY" \
            --cert /tmp/zalrivel-search-cert/cert.pem --keyfile /tmp/zalrivel-search-cert/key.pem &
        SERVER_PIDS="$SERVER_PIDS $!"
        wait_port "$SEARCH_PORT"
    fi
    wait_port "$SMTP_PORT"
    trap 'kill $SERVER_PIDS 2>/dev/null || true' EXIT
}
