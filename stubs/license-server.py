# Stand-in for the licence server: listens on 127.0.0.1 (port from its argument) and answers every request with false; it always refuses.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_GET(self):
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.end_headers()
        self.wfile.write(b"false")


HTTPServer(("127.0.0.1", int(sys.argv[1])), Refuse).serve_forever()
