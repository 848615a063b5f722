"""Shared by the stand-ins in stubs/: a blank PNG of a given size, an HTTP answer, and the server's start."""
import struct
import sys
import zlib
from http.server import ThreadingHTTPServer


def _chunk(kind, data):
    return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)


def blank_png(width, height):
    """A light grey 8-bit greyscale PNG."""
    width, height = max(1, int(width)), max(1, int(height))
    rows = (b"\x00" + b"\xee" * width) * height  # filter byte, then one grey byte per pixel
    header = struct.pack(">IIBBBBB", width, height, 8, 0, 0, 0, 0)
    return b"\x89PNG\r\n\x1a\n" + _chunk(b"IHDR", header) + _chunk(b"IDAT", zlib.compress(rows)) + _chunk(b"IEND", b"")


def answer(handler, status, content_type, body, headers=()):
    handler.send_response(status)
    handler.send_header("Content-Type", content_type)
    for name, value in headers:
        handler.send_header(name, value)
    handler.send_header("Content-Length", str(len(body)))
    handler.end_headers()
    handler.wfile.write(body)


def serve(handler_class, default_port):
    """Listens on localhost, on the port given as the first argument or the default."""
    port = int(sys.argv[1]) if len(sys.argv) > 1 else default_port
    handler_class.protocol_version = "HTTP/1.1"  # keeps connections open, as the real servers do
    ThreadingHTTPServer(("localhost", port), handler_class).serve_forever()
