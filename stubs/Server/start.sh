#!/usr/bin/env bash
# Stand-in for the app's back end: points the host names the app's code names at 127.0.0.1 in
# /etc/hosts, makes a certificate for them (signed by a local CA that the machine is told to trust),
# then builds the server and runs it on 127.0.0.1:443 in the foreground.
#   start.sh [DATA_DIR]   all of it; DATA_DIR (or $STUB_SERVER_DATA) defaults to stubs/Server/data
#   start.sh setup        only the host names and the certificate (for tests that start the server
#                         in-process with Server.Program.Start)
# Certificate files go to $STUB_SERVER_CERTS (default /etc/stub-server): ca.crt, server.crt, server.key.
# Needs root (it writes /etc/hosts and the CA store, and listens on port 443).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
certs=${STUB_SERVER_CERTS:-/etc/stub-server}

# (1) The host names in the modules' code, but the sign-in service's and the XML/schema ones.
hosts=$(grep -rhoE "https?://[a-zA-Z0-9.-]+" "$root"/0*/src | sed -E 's#^https?://##' | tr 'A-Z' 'a-z' | grep '\.' \
  | grep -vE '(^|\.)(microsoftonline\.com|microsoft\.com|xamarin\.com|w3\.org|openxmlformats\.org|aka\.ms|factisresearch\.com)$' \
  | sort -u)
{
  sed '/# stub-server begin/,/# stub-server end/d' /etc/hosts
  echo "# stub-server begin"
  for h in $hosts; do echo "127.0.0.1 $h"; done
  echo "# stub-server end"
} > /tmp/stub-server-hosts
cat /tmp/stub-server-hosts > /etc/hosts   # in place: /etc/hosts may be a mount
rm -f /tmp/stub-server-hosts

# (2) A local CA (made once) and a server certificate for exactly these names (remade when they change).
if ! command -v openssl >/dev/null || ! command -v update-ca-certificates >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssl ca-certificates >/dev/null
fi
mkdir -p "$certs"
if [ ! -f "$certs/ca.crt" ] || [ ! -f "$certs/ca.key" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Stub Server Local CA" \
    -keyout "$certs/ca.key" -out "$certs/ca.crt" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  rm -f "$certs/hosts.txt"
fi
if [ ! -f "$certs/server.crt" ] || [ "$(cat "$certs/hosts.txt" 2>/dev/null)" != "$hosts" ]; then
  san=$(for h in $hosts; do printf 'DNS:%s,' "$h"; done)IP:127.0.0.1
  openssl req -newkey rsa:2048 -nodes -subj "/CN=stub-server" -keyout "$certs/server.key" -out "$certs/server.csr" 2>/dev/null
  printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n' "$san" > "$certs/server.ext"
  openssl x509 -req -in "$certs/server.csr" -CA "$certs/ca.crt" -CAkey "$certs/ca.key" -CAcreateserial -days 825 \
    -extfile "$certs/server.ext" -out "$certs/server.crt" 2>/dev/null
  echo "$hosts" > "$certs/hosts.txt"
fi
if ! cmp -s "$certs/ca.crt" /usr/local/share/ca-certificates/stub-server-ca.crt; then
  cp "$certs/ca.crt" /usr/local/share/ca-certificates/stub-server-ca.crt
  update-ca-certificates >/dev/null 2>&1
fi
[ "${1:-}" = "setup" ] && exit 0

# (3) Build and run.
data=${1:-${STUB_SERVER_DATA:-$here/data}}
slot=${BUILD_SLOT:-start}
BUILD_SLOT=$slot dotnet build "$here/Server.csproj" -nologo -v q
exec dotnet "$here/bin.$slot/Debug/net10.0/Server.dll" --data "$data" --cert "$certs/server.crt" --key "$certs/server.key"
