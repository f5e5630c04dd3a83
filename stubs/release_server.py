# Stand-in for the Azure DevOps release service (it can't be had here): serves
# definitions/<definitionId>.json for a GET on any path; credentials are ignored.
import os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs

DEFINITIONS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "definitions")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        ids = parse_qs(urlparse(self.path).query).get("definitionId", [""])
        path = os.path.join(DEFINITIONS, os.path.basename(ids[0]) + ".json")
        if not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
