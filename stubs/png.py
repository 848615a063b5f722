"""Part of the stand-ins in stubs/: writes a blank (light grey) PNG of a given size for the maps and chart stand-ins."""
import struct
import zlib


def _chunk(kind, data):
    return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)


def blank_png(width, height):
    width, height = max(1, int(width)), max(1, int(height))
    rows = (b"\x00" + b"\xee" * width) * height  # filter byte, then one grey byte per pixel
    header = struct.pack(">IIBBBBB", width, height, 8, 0, 0, 0, 0)  # 8-bit greyscale
    return b"\x89PNG\r\n\x1a\n" + _chunk(b"IHDR", header) + _chunk(b"IDAT", zlib.compress(rows)) + _chunk(b"IEND", b"")
