#!/bin/bash
# Starts the stand-in for the servers Pen Manager talks to (Program.cs here) on 127.0.0.1, ports 443 (https) and 80
# (http), as root: maps the code's host names to 127.0.0.1 in /etc/hosts, makes a local certificate authority and a
# certificate for those names, has the system and Mono trust the authority, builds and starts the server in the
# background and waits until it answers. Running it again while the server answers changes nothing, unless it was started
# with another settings file: then it is restarted with this one.
#   stubs/servers/start.sh          start (or keep) the server
#   stubs/servers/start.sh stop     stop the server that this script started
# Environment (all optional): PM_SERVERS_SETTINGS (default: settings.json here; read on every request),
# PM_SERVERS_DATA (what the ink server keeps; default /tmp/penmanager-servers/data). Log: /tmp/penmanager-servers/server.log
set -euo pipefail

here=$(cd "$(dirname "$0")" && pwd)
run=/tmp/penmanager-servers
pki=/var/lib/penmanager-servers
settings=${PM_SERVERS_SETTINGS:-$here/settings.json}
data=${PM_SERVERS_DATA:-$run/data}
names="ink-server.example notebook-server.example api.melrovex.example api.vendor.example"
trusted=/usr/local/share/ca-certificates/penmanager-servers-ca.crt
pidfile=$run/server.pid
log=$run/server.log

answers() {
    curl -sf --noproxy '*' -m 5 -o /dev/null -H 'appkey: x' https://ink-server.example/penmanager/eula &&
        curl -sf --noproxy '*' -m 5 -o /dev/null http://notebook-server.example/v1/notebooks/attributes
}

running() {
    [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null
}

stop() {
    if running; then
        kill "$(cat "$pidfile")"
        for _ in $(seq 50); do running || break; sleep 0.1; done
    fi
    rm -f "$pidfile"
}

if [ "${1:-}" = stop ]; then
    stop
    exit 0
fi

mkdir -p "$run" "$pki"

# Host names -> 127.0.0.1 (rewritten in place: /etc/hosts may be a mount that cannot be replaced).
line="127.0.0.1 $names # penmanager-servers"
if ! grep -qxF "$line" /etc/hosts; then
    rest=$(grep -v '# penmanager-servers$' /etc/hosts || true)
    printf '%s\n%s\n' "$rest" "$line" > /etc/hosts
fi

# Certificate authority and server certificate.
if [ ! -s "$pki/ca.key" ] || [ ! -s "$pki/ca.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -subj "/CN=Pen Manager servers stand-in CA" \
        -keyout "$pki/ca.key" -out "$pki/ca.crt" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    rm -f "$pki/server.crt"
fi
san="DNS:localhost,IP:127.0.0.1$(for n in $names; do printf ',DNS:%s' "$n"; done)"
if [ ! -s "$pki/server.crt" ] || ! openssl verify -CAfile "$pki/ca.crt" "$pki/server.crt" >/dev/null 2>&1 ||
    ! openssl x509 -in "$pki/server.crt" -noout -checkend 86400 >/dev/null ||
    [ "$(cat "$pki/server.san" 2>/dev/null)" != "$san" ]; then
    openssl req -newkey rsa:2048 -nodes -sha256 -subj "/CN=ink-server.example" \
        -keyout "$pki/server.key" -out "$pki/server.csr" 2>/dev/null
    printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n' \
        "$san" > "$pki/server.ext"
    openssl x509 -req -in "$pki/server.csr" -CA "$pki/ca.crt" -CAkey "$pki/ca.key" -CAcreateserial -days 825 -sha256 \
        -extfile "$pki/server.ext" -out "$pki/server.crt" 2>/dev/null
    echo "$san" > "$pki/server.san"
fi

# Trust: the system's store (curl, openssl) and Mono's (cert-sync reads the system bundle).
if ! cmp -s "$pki/ca.crt" "$trusted" || [ ! -f "$pki/mono-synced" ] || [ "$pki/ca.crt" -nt "$pki/mono-synced" ]; then
    cp "$pki/ca.crt" "$trusted"
    update-ca-certificates >/dev/null 2>&1
    cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
    touch "$pki/mono-synced"
fi

if running && answers && [ "$(cat "$run/server.settings" 2>/dev/null)" = "$settings" ]; then
    echo "servers stand-in already running (pid $(cat "$pidfile")); log: $log"
    exit 0
fi
stop

dotnet build "$here/Servers.csproj" -c Release -nologo -v q -clp:ErrorsOnly >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
echo "--- start $(date -Is)" >>"$log"
(cd "$run" && exec setsid dotnet "$here/bin/Release/net10.0/PenManagerServers.dll" --settings "$settings" \
    --notes "$here/notes" --data "$data" --cert "$pki/server.crt" --key "$pki/server.key" >>"$log" 2>&1 </dev/null) &
echo $! >"$pidfile"
echo "$settings" >"$run/server.settings"

for _ in $(seq 60); do
    if answers; then
        echo "servers stand-in running (pid $(cat "$pidfile")) on 127.0.0.1:443 and :80; log: $log"
        exit 0
    fi
    running || break
    sleep 0.5
done
echo "servers stand-in did not answer; log $log:" >&2
tail -n 30 "$log" >&2
stop
exit 1
