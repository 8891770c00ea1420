#!/usr/bin/env bash
# Printer stand-in setup: CUPS with its PDF printer (Debian's cups and printer-driver-cups-pdf), no code of ours.
# Installs them if missing, starts the CUPS scheduler, adds the cups-pdf queue "PDF" as the package's own postinst
# does (it skips that where CUPS cannot be started during the install) and makes it the default printer.
# Idempotent; run as root. Mono's System.Drawing reaches CUPS through libcups.so.2 (dllmap in /etc/mono/config).
# A job printed by root lands as a PDF in /root/PDF (/etc/cups/cups-pdf.conf: Out ${HOME}/PDF).
set -euo pipefail
dpkg -s cups printer-driver-cups-pdf >/dev/null 2>&1 \
  || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq cups printer-driver-cups-pdf >/dev/null; }
running() { lpstat -r 2>/dev/null | grep -q 'is running'; }
running || { cupsd; for _ in $(seq 50); do running && break; sleep 0.2; done; }
lpstat -v PDF >/dev/null 2>&1 \
  || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -o printer-is-shared=no -o PageSize=A4
lpadmin -d PDF
