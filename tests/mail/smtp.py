# The test SMTP server: aiosmtpd on 127.0.0.1:2525, delivering every message, whatever its
# recipients, into the one maildir given as argument, adding a Message-ID where a message has none
# (as a mail server does). It asks for AUTH (PLAIN or LOGIN, plain text on loopback) and accepts
# any user with the password "secret".
import asyncio
import logging
import sys
import warnings
from email.utils import make_msgid

from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import SMTP, AuthResult, LoginPassword


def authenticator(server, session, envelope, mechanism, auth_data):
    # handled=False: aiosmtpd itself answers 235, or 535 to a wrong password.
    return AuthResult(success=isinstance(auth_data, LoginPassword) and auth_data.password == b"secret", handled=False)


class Maildir(Mailbox):
    def handle_message(self, message):
        if "Message-ID" not in message:
            message["Message-ID"] = make_msgid()
        super().handle_message(message)


# Only real errors go to the log, not aiosmtpd's notes on every connection.
logging.getLogger("mail.log").setLevel(logging.ERROR)
warnings.simplefilter("ignore", DeprecationWarning)


async def main(maildir):
    handler = Maildir(maildir)
    server = await asyncio.get_running_loop().create_server(
        lambda: SMTP(handler, authenticator=authenticator, auth_required=True, auth_require_tls=False),
        "127.0.0.1", 2525)
    async with server:
        await server.serve_forever()


asyncio.run(main(sys.argv[1]))
