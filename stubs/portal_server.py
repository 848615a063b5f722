"""Stand-in for the portal sign-in service (cfServer): answers /placeAuth with the profile of the demo customer.

The real portal knows the signed-in user from its session cookies; this stand-in always answers for demo customer
501 of company 1, who may use place search. It sets no cookies.
Usage: python3 stubs/portal_server.py [port]
"""
import json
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
            answer(self, 200, "application/json", json.dumps(PROFILE).encode())
        else:
            answer(self, 404, "application/json", b"{}")


if __name__ == "__main__":
    serve(Handler, 8081)
