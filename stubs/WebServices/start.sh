#!/usr/bin/env bash
# Starts the web stand-in (FGIS registry and DaData, HTTPS on 127.0.0.1:443). Run as root, from any
# folder: bash stubs/WebServices/start.sh   (idempotent; restarts the server when it runs already).
# Maps the hosts to 127.0.0.1 in /etc/hosts, makes a local certificate authority and the server's
# certificate (kept in /var/lib/expert-webservices), trusts the authority system-wide and in Mono's
# store (cert-sync), builds the server and starts it in the background, and returns once it answers.
# The same folder holds server.log, server.pid, protocols.json and files/ (what the server is sent).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
state=/var/lib/expert-webservices
hosts=(fgis.fsa.gov.ru suggestions.dadata.ru cleaner.dadata.ru)
mkdir -p "$state"
cd "$state"

for host in "${hosts[@]}"; do
  grep -qE "^127\.0\.0\.1[[:space:]](.*[[:space:]])?${host//./\\.}([[:space:]]|$)" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done

if [ ! -s ca.key ] || [ ! -s ca.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -keyout ca.key -out ca.crt \
    -subj "/CN=Expert web stand-in CA" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  rm -f server.crt
fi
if [ ! -s server.crt ] || ! openssl x509 -in server.crt -noout -checkend 86400 >/dev/null; then
  san=$(printf 'DNS:%s,' "${hosts[@]}")
  openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=${hosts[0]}" 2>/dev/null
  openssl x509 -req -sha256 -days 825 -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out server.crt \
    -extfile <(printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n' "${san%,}") 2>/dev/null
fi
if ! cmp -s ca.crt /usr/local/share/ca-certificates/expert-webservices.crt; then
  cp ca.crt /usr/local/share/ca-certificates/expert-webservices.crt
  update-ca-certificates >/dev/null 2>&1
fi
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt

# Stop the server this script started last (from any clone), then build and start this one.
if [ -s server.pid ] && pid=$(cat server.pid) && grep -qa WebServices.dll "/proc/$pid/cmdline" 2>/dev/null; then
  kill "$pid"
  for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
fi
answer() { curl -s -o /dev/null -w '%{http_code}' "https://${hosts[0]}/token/is/actual/" || true; }
if [ "$(answer)" != 000 ]; then echo "port 443 answers already, but not from the server this script started" >&2; exit 1; fi
dotnet build "$here/WebServices.csproj" -c Release -nologo -v q >/dev/null
setsid nohup dotnet "$here/bin/Release/net10.0/WebServices.dll" "$here/data.json" "$state" >server.log 2>&1 </dev/null &
echo $! > server.pid

for _ in $(seq 100); do
  if [ "$(answer)" = 401 ]; then echo "web stand-in: https://${hosts[0]} and DaData on 127.0.0.1:443 (log $state/server.log)"; exit 0; fi
  kill -0 "$(cat server.pid)" 2>/dev/null || break
  sleep 0.3
done
echo "web stand-in did not start; see $state/server.log:" >&2
tail -20 server.log >&2
exit 1
