"""Stand-in for the maps web service (place autocomplete, place details, static map and street view images).

It answers from the small list of places below: autocomplete gives the places whose description holds the input,
details give a place's point and a viewport around it, and the images are blank PNGs of the requested size.
The program rebuilds image URLs from scheme and host only, so this listens on the default HTTP port.
Usage: python3 stubs/maps_server.py [port]
"""
import json
import re
from http.server import BaseHTTPRequestHandler
from urllib.parse import parse_qs, urlparse

from common import answer, blank_png, serve

PLACES = [
    {"place_id": "maps-congress-lofts", "description": "Congress Lofts, 100 Congress Ave, Austin, TX, USA",
     "types": ["premise"], "lat": 30.268, "lng": -97.745},
    {"place_id": "maps-capitol", "description": "Texas State Capitol, 1100 Congress Ave, Austin, TX, USA",
     "types": ["point_of_interest", "establishment"], "lat": 30.2747, "lng": -97.7404},
    {"place_id": "maps-round-rock", "description": "Round Rock, TX, USA",
     "types": ["locality", "political"], "lat": 30.5083, "lng": -97.6789},
    {"place_id": "maps-fort-worth", "description": "Fort Worth, TX, USA",
     "types": ["locality", "political"], "lat": 32.7555, "lng": -97.3308},
]


def autocomplete(query):
    text = query.get("input", [""])[0].lower()
    predictions = [{"place_id": p["place_id"], "description": p["description"], "types": p["types"]}
                   for p in PLACES if text and text in p["description"].lower()]
    return {"predictions": predictions, "status": "OK" if predictions else "ZERO_RESULTS"}


def details(query):
    place_id = query.get("placeid", [""])[0]
    for p in PLACES:
        if p["place_id"] == place_id:
            location = {"lat": p["lat"], "lng": p["lng"]}
            viewport = {"northeast": {"lat": p["lat"] + 0.01, "lng": p["lng"] + 0.01},
                        "southwest": {"lat": p["lat"] - 0.01, "lng": p["lng"] - 0.01}}
            return {"result": {"place_id": place_id, "formatted_address": p["description"], "types": p["types"],
                               "geometry": {"location": location, "viewport": viewport}}, "status": "OK"}
    return {"status": "NOT_FOUND"}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        if url.path == "/maps/api/place/autocomplete/json":
            answer(self, 200, "application/json", json.dumps(autocomplete(query)).encode())
        elif url.path == "/maps/api/place/details/json":
            answer(self, 200, "application/json", json.dumps(details(query)).encode())
        elif url.path == "/maps/api/streetview/metadata":
            answer(self, 200, "application/json", json.dumps({"status": "OK"}).encode())
        elif url.path in ("/maps/api/staticmap", "/maps/api/streetview"):
            size = re.fullmatch(r"(\d+)x(\d+)", query.get("size", ["640x640"])[0])
            if size is None:
                answer(self, 400, "text/plain", b"size must be WIDTHxHEIGHT")
            else:
                answer(self, 200, "image/png", blank_png(size.group(1), size.group(2)))
        else:
            answer(self, 404, "text/plain", b"not found")


if __name__ == "__main__":
    serve(Handler, 80)
