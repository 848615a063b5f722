"""Stand-in for the RML-to-PDF server: lays out the text, tables and images it finds in the RML as a PDF.

It takes Rml2PdfService's request, {"Rml": "<document>...</document>"}, reads the story of the document and draws it
with Debian's ReportLab: title, h1-h3 and para as paragraphs (their inline markup kept), blockTable as a table,
image with a data: URI as a picture, spacer, and nextPage as a page break. Page templates and styles of the RML are
not read; every document gets the same letter page and fonts, uncompressed so its text can be read in the file.
The last document is kept in stubs/rml2pdf-last.rml.
Usage: /usr/bin/python3 stubs/rml2pdf_server.py [port]
"""
import base64
import io
import json
import os
import xml.etree.ElementTree as ElementTree
from http.server import BaseHTTPRequestHandler

from reportlab.lib import colors
from reportlab.lib.pagesizes import letter
from reportlab.lib.styles import getSampleStyleSheet
from reportlab.platypus import Image, PageBreak, Paragraph, SimpleDocTemplate, Spacer, Table, TableStyle

from common import answer, serve

STYLES = getSampleStyleSheet()
PARAGRAPH_STYLES = {"title": "Title", "h1": "Heading1", "h2": "Heading2", "h3": "Heading3", "para": "Normal"}


def inner_markup(element):
    text = (element.text or "") + "".join(ElementTree.tostring(child, encoding="unicode") for child in element)
    return text.strip()


def cell(element):
    paragraphs = [flowable for child in element for flowable in flowables(child)]
    return paragraphs or Paragraph(inner_markup(element), STYLES["BodyText"])


def flowables(element):
    tag = element.tag
    if tag in PARAGRAPH_STYLES:
        return [Paragraph(inner_markup(element), STYLES[PARAGRAPH_STYLES[tag]])]
    if tag == "blockTable":
        rows = [[cell(td) for td in tr.iter("td")] for tr in element.iter("tr")]
        width = max((len(row) for row in rows), default=0)
        if width == 0:
            return []
        table = Table([row + [""] * (width - len(row)) for row in rows], repeatRows=1)
        table.setStyle(TableStyle([("GRID", (0, 0), (-1, -1), 0.25, colors.grey), ("VALIGN", (0, 0), (-1, -1), "TOP")]))
        return [table]
    if tag == "image":
        source = element.get("file", "")
        if not source.startswith("data:") or "," not in source:
            return []
        picture = io.BytesIO(base64.b64decode(source.split(",", 1)[1]))
        return [Image(picture, width=float(element.get("width", 200)), height=float(element.get("height", 100)))]
    if tag == "spacer":
        return [Spacer(1, float(element.get("length", 12)))]
    if tag == "nextPage":
        return [PageBreak()]
    return [flowable for child in element for flowable in flowables(child)]


def rml_to_pdf(rml):
    with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "rml2pdf-last.rml"), "w") as last:
        last.write(rml)
    story = ElementTree.fromstring(rml).find("story")
    output = io.BytesIO()
    SimpleDocTemplate(output, pagesize=letter, pageCompression=0).build(flowables(story) or [Spacer(1, 1)])
    return output.getvalue()


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        try:
            request = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
            status, content_type, body = 200, "application/pdf", rml_to_pdf(request["Rml"])
        except (ValueError, KeyError, TypeError, ElementTree.ParseError) as error:
            status, content_type, body = 400, "text/plain", str(error).encode()
        answer(self, status, content_type, body)


if __name__ == "__main__":
    serve(Handler, 8083)
