# Stands in for the game's server: stores each POST as <folder>/received/NNNN-<path>.txt, serves GETs from <folder>/files/.
# Usage: python3 stubs/netserver.py [port=8642] [folder=.]   (listens on 127.0.0.1 only)
import http.server, itertools, os, sys

port = int(sys.argv[1]) if len(sys.argv) > 1 else 8642
root = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else ".")
received, files = os.path.join(root, "received"), os.path.join(root, "files")
os.makedirs(received, exist_ok=True)
counter = itertools.count(1)

class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        name = "%04d-%s.txt" % (next(counter), self.path.split("?")[0].strip("/").replace("/", "_") or "root")
        with open(os.path.join(received, name + ".part"), "wb") as f:
            f.write(body)
        os.replace(os.path.join(received, name + ".part"), os.path.join(received, name))  # whole file or none
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()

    def do_GET(self):
        path = os.path.realpath(os.path.join(files, self.path.split("?")[0].lstrip("/")))
        if not path.startswith(os.path.realpath(files) + os.sep) or not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as f:
            data = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()
