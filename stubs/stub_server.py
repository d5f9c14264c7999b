#!/usr/bin/env python3
"""Stand-in for the outside HTTP services the suite calls (not the real services).

One small local server on 127.0.0.1; each *_stub.py module beside this file adds its routes:
ROUTES = [(method, regex, handler)], handler(request, match) -> (status, content_type, body bytes).
Usage: python3 stubs/stub_server.py [--port 8765] [--data DIR]
"""
import argparse, glob, importlib.util, os, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
ROUTES = []


def load_modules(data_dir):
    for path in sorted(glob.glob(os.path.join(HERE, "*_stub.py"))):
        spec = importlib.util.spec_from_file_location(os.path.basename(path)[:-3], path)
        module = importlib.util.module_from_spec(spec)
        module.DATA_DIR = data_dir
        spec.loader.exec_module(module)
        ROUTES.extend((m, re.compile(p), h) for m, p, h in module.ROUTES)


class Handler(BaseHTTPRequestHandler):
    def handle_any(self, method):
        path = self.path.split("?", 1)[0]
        length = int(self.headers.get("Content-Length") or 0)
        self.body = self.rfile.read(length) if length else b""
        for route_method, pattern, handler in ROUTES:
            match = pattern.fullmatch(path)
            if match and route_method == method:
                status, content_type, body = handler(self, match)
                break
        else:
            status, content_type, body = 404, "text/plain", b"not found"
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.handle_any("GET")

    def do_POST(self):
        self.handle_any("POST")

    def do_PUT(self):
        self.handle_any("PUT")

    def do_DELETE(self):
        self.handle_any("DELETE")


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--data", default=os.path.join(HERE, "data"))
    args = parser.parse_args()
    os.makedirs(args.data, exist_ok=True)
    load_modules(args.data)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print(f"stub server on http://127.0.0.1:{args.port}/", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    sys.exit(main())
