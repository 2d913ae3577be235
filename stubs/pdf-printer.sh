#!/usr/bin/env bash
# Stands in for a real printer: Debian's CUPS with the cups-pdf driver (packages cups and
# printer-driver-cups-pdf). Starts cupsd if it is not running, adds the printer "PDF" if it is
# missing and makes it the default, so Mono's PrintDocument finds an installed printer. Safe to run
# again; prints nothing unless something fails.
# Printed pages land as PDF files in ~/PDF of the printing user, where "~" is that user's home from
# the password database (cups-pdf's "Out ${HOME}/PDF"), not the HOME variable of the printing process.
# For root on these machines that is /root/PDF, even when HOME points at a temporary folder.
set -uo pipefail
command -v cupsd >/dev/null && command -v lpadmin >/dev/null || { echo "pdf-printer: cups is not installed" >&2; exit 1; }
running() { [ "$(LC_ALL=C lpstat -r 2>/dev/null)" = "scheduler is running" ]; }
if ! running; then
  cupsd || { echo "pdf-printer: cupsd did not start" >&2; exit 1; }
  for _ in $(seq 50); do running && break; sleep 0.1; done
fi
lpstat -p PDF >/dev/null 2>&1 ||
  lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd >/dev/null 2>&1 ||
  { echo "pdf-printer: could not add printer PDF" >&2; exit 1; }
[ "$(LC_ALL=C lpstat -d 2>/dev/null)" = "system default destination: PDF" ] || lpoptions -d PDF >/dev/null 2>&1 ||
  { echo "pdf-printer: could not make PDF the default printer" >&2; exit 1; }
exit 0
