#!/bin/sh
# Makes a self-signed certificate for the search stand-in as FOLDER/cert.pem and FOLDER/key.pem,
# reusing a pair already there, and makes it trusted system-wide and by Mono. Needs root.
# - subjectAltName holds IP:127.0.0.1 and also DNS:127.0.0.1, because Mono's TLS (btls) checks
#   the name https://127.0.0.1 against DNS entries only and otherwise fails with a name mismatch.
# - The certificate is copied to /usr/local/share/ca-certificates/NAME.crt and
#   update-ca-certificates is run; its Debian hook (package ca-certificates-mono) runs cert-sync,
#   which copies the bundle into Mono's stores (/usr/share/.mono/certs and new-certs). That hook
#   drops a replaced certificate with the same subject without adding the new one, so cert-sync is
#   run again here whenever Mono's btls store does not hold this certificate.
# Usage: make-cert.sh FOLDER [NAME]
set -e
dir=${1:?usage: make-cert.sh FOLDER [NAME]}
name=${2:-zalrivel-search-stand-in}
mkdir -p "$dir"
if [ ! -s "$dir/cert.pem" ] || [ ! -s "$dir/key.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 \
        -keyout "$dir/key.pem" -out "$dir/cert.pem" -subj "/CN=127.0.0.1" \
        -addext "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost" \
        -addext "extendedKeyUsage=serverAuth" 2>/dev/null
    echo "made $dir/cert.pem"
fi
target=/usr/local/share/ca-certificates/$name.crt
if ! cmp -s "$dir/cert.pem" "$target"; then
    mkdir -p /usr/local/share/ca-certificates
    cp "$dir/cert.pem" "$target"
    update-ca-certificates >/dev/null 2>&1
    echo "trusted $target"
fi
if command -v cert-sync >/dev/null; then
    hash=$(openssl x509 -in "$dir/cert.pem" -noout -subject_hash)
    if ! grep -qF "$(sed -n 2p "$dir/cert.pem")" "/usr/share/.mono/new-certs/Trust/$hash.0" 2>/dev/null; then
        cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
        echo "synced Mono's certificate store"
    fi
fi
