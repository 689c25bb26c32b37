#!/usr/bin/env bash
# Installs (from Debian) and starts the mail servers the e-mail tests use, as root: SMTP on
# 127.0.0.1:2525 (aiosmtpd, smtp.py) delivering into one maildir, and IMAP on 127.0.0.1:1143 and
# POP3 on 127.0.0.1:1110 (dovecot, dovecot.conf) reading it. Any user, password "secret".
# The maildir, logs and dovecot's state live in MAIL_DIR. A server already listening is left as it is.
set -euo pipefail
cd "$(dirname "$0")"
DIR="${MAIL_DIR:-/var/lib/messagebots-mail}"

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || [ ! -e /usr/lib/dovecot/imap ] || [ ! -e /usr/lib/dovecot/pop3 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-aiosmtpd dovecot-imapd dovecot-pop3d >/dev/null
fi

# Dovecot refuses uid 0 for mail, so the maildir and the SMTP server belong to Debian's mail user.
mkdir -p "$DIR"/mailbox/Maildir/{cur,new,tmp}
chmod 755 "$DIR"
chown -R mail:mail "$DIR/mailbox"
install -m 644 smtp.py "$DIR/smtp.py"
sed "s|@DIR@|$DIR|g" dovecot.conf > "$DIR/dovecot.conf"

if ! listening 2525; then
  setsid runuser -u mail -- /usr/bin/python3 "$DIR/smtp.py" "$DIR/mailbox/Maildir" >>"$DIR/smtp.log" 2>&1 </dev/null &
fi
if ! listening 1143 || ! listening 1110; then
  dovecot -c "$DIR/dovecot.conf"
fi

for _ in $(seq 50); do
  listening 2525 && listening 1143 && listening 1110 && exit 0
  sleep 0.2
done
echo "mail servers did not start; see $DIR/smtp.log and $DIR/dovecot.log" >&2
exit 1
