# Stands in for a real SMTP server (STARTTLS, AUTH, any login) in the MailTool tests.
# Usage: /usr/bin/python3 smtp_server.py MAILDIR CERT.pem KEY.pem ; stops when stdin closes.
import ssl
import sys
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

maildir, cert, key = sys.argv[1:4]
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
context.set_ciphers("DEFAULT:@SECLEVEL=0")  # Mono's SmtpClient speaks TLS 1.0
controller = Controller(Mailbox(maildir), hostname="127.0.0.1", port=25, tls_context=context,
                        require_starttls=True, authenticator=lambda *args: AuthResult(success=True, auth_data=args[-1]))
controller.start()
sys.stdin.read()
controller.stop()
