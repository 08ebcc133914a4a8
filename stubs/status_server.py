#!/usr/bin/env python3
# Stand-in for the game's server-status web site, which can't be had here. Serves the HTML file
# named on the command line, read anew for each request, for GET .../server-status (the app asks
# for it through a proxy, as http_proxy=http://127.0.0.1:PORT), and 404 for anything else or
# while the file is missing. Prints the port it listens on (PORT 0 takes a free one).
# Usage: status_server.py PAGE.html PORT
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        try:
            if not self.path.endswith("/server-status"):
                raise FileNotFoundError(self.path)
            with open(sys.argv[1], "rb") as page:
                body = page.read()
        except FileNotFoundError:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


server = HTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
