#!/usr/bin/env python3
# Stand-in for the outside web service that tells a host its external address: a small HTTP
# service that answers every GET with the address the request came from, as plain text. The
# program's App.config (ExternalIPService) points at it. Usage: python3 stubs/external_ip.py [port]
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        body = self.client_address[0].encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8081
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
