#!/usr/bin/env bash
# Builds and tests the library: starts MariaDB (db/start.sh) and CUPS with a cups-pdf queue
# named by Omd.ini [Printer] Omd_Obgsm where they are not running, then runs the xunit tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
exec 9>/tmp/omd-test.lock; flock 9   # one run at a time on this machine: they share the database and the printer
bash db/start.sh 9>&-   # the servers it starts must not keep the lock
queue=$(sed -n 's/^Omd_Obgsm=//p' src/Omd.ini | tr -d '\r')
export OMD_PDF_DIR=${OMD_PDF_DIR:-/var/tmp/omd_pdf}
mkdir -p "$OMD_PDF_DIR"; chmod 777 "$OMD_PDF_DIR"
sed -i "s#^\(Out\|AnonDirName\) .*#\1 $OMD_PDF_DIR#; s#^\#\?AnonDirName .*#AnonDirName $OMD_PDF_DIR#" /etc/cups/cups-pdf.conf
grep -q "^Out $OMD_PDF_DIR" /etc/cups/cups-pdf.conf || echo "Out $OMD_PDF_DIR" >> /etc/cups/cups-pdf.conf
pgrep -x cupsd >/dev/null || { cupsd 9>&-; sleep 2; }
lpstat -p "$queue" >/dev/null 2>&1 || lpadmin -p "$queue" -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E
locale -a | grep -qx zh_CN.utf8 || localedef -i zh_CN -f UTF-8 zh_CN.UTF-8
export LANG=zh_CN.UTF-8   # the hospital's culture: Mono takes it from LANG, its text encoding from the C library's locale
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test tests/Omd_Class.Tests.csproj "$@"
