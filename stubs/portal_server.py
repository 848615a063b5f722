"""Stand-in for the portal sign-in service (cfServer): answers /placeAuth with the profile of the demo customer.

The real portal knows the signed-in user from its session cookies; this stand-in always answers for demo customer
501 of company 1, who may use place search. Each answer sets a new session cookie (one with no expiry).
Usage: python3 stubs/portal_server.py [port]
"""
import json
import secrets
from http.server import BaseHTTPRequestHandler

from common import answer, serve

PROFILE = {
    "HASPLACESEARCH": True,
    "CUSTOMERID": 501,
    "FIRSTNAME": "Demo",
    "LASTNAME": "Customer",
    "COMPANYID": 1,
    "COMPANYNAME": "Demo Company",
    "LOGOPATH": "",
    "CUSTOMTEXT": "Prepared for Demo Company",
    "HASPREFLIGHTDASHBOARD": True,
    "HEADER": "<header>Demo Portal</header>",
    "FOOTER": "<footer>Demo Portal footer</footer>",
}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path.split("?")[0] == "/placeAuth":
            session = ("Set-Cookie", "CFID=" + secrets.token_hex(8) + "; Path=/")
            answer(self, 200, "application/json", json.dumps(PROFILE).encode(), [session])
        else:
            answer(self, 404, "application/json", b"{}")


if __name__ == "__main__":
    serve(Handler, 8081)
