"""Stand-in for the chart export server (highChartServer).

It takes ChartService's request, {"options": "<chart options as JSON text>", "type": "image/png"}, and answers
with a blank PNG of the width and height that the options' chart object asks for. It draws no chart.
Usage: python3 stubs/chart_server.py [port]
"""
import json
from http.server import BaseHTTPRequestHandler

from common import answer, blank_png, serve


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        try:
            request = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
            chart = json.loads(request["options"]).get("chart", {})
            status, content_type, body = 200, "image/png", blank_png(chart.get("width", 600), chart.get("height", 400))
        except (ValueError, KeyError, TypeError) as error:
            status, content_type, body = 400, "text/plain", str(error).encode()
        answer(self, status, content_type, body)


if __name__ == "__main__":
    serve(Handler, 8082)
