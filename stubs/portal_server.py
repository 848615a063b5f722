"""Stand-in for the portal sign-in service (cfServer): answers /placeAuth with the profile of the demo customer.

The real portal knows the signed-in user from its session cookies; this stand-in always answers for demo customer
501 of company 1, who may use place search. It sets no cookies.
Usage: python3 stubs/portal_server.py [port]
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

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
            body, status = json.dumps(PROFILE).encode(), 200
        else:
            body, status = b"{}", 404
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8081
    ThreadingHTTPServer(("localhost", port), Handler).serve_forever()
