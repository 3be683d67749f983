#!/usr/bin/env python3
# Stand-in for the maker's web servers (demo gallery, clip-art feed, update PAD file, feedback,
# usage tracking, licence server), which can't be had here. The editor reaches it through its own
# proxy setting (OverrideProxy, ProxyAddress http://127.0.0.1, ProxyPort): every request then
# arrives here with the full address, whatever host the code names. Files come from one folder;
# the licence server's requests (Activate, Deactivate) are always refused.
# Usage: python3 server.py [port, default 8765] [folder, default files/ beside this script]
import mimetypes
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

FOLDER = os.path.realpath(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "files"))
REFUSAL = b"<Error>~ErrorActivateInvalid</Error>"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.answer(b"")

    def do_POST(self):
        self.answer(self.rfile.read(int(self.headers.get("Content-Length") or 0)))

    def answer(self, body):
        url = urlsplit(self.path)
        query = {k.lower(): v[0] for k, v in parse_qs(url.query).items()}
        task = query.get("task", "").lower()
        if task in ("activate", "deactivate"):
            return self.send(200, REFUSAL, "text/xml")
        if task == "hello":
            return self.send(200, b"<Hello/>", "text/xml")
        if task in ("feedback", "track"):
            self.log_message("%s: %s %s", task, query.get("message", query.get("page", "")), unquote(body.decode("ascii", "replace")))
            return self.send(200, b"<Success/>", "text/xml")
        # A gallery list (Task=GetAllRecords&Data=AnimatorGallery) is the file Data.xml; a download
        # page (Download.aspx?Name=Downloads/x) is the file Name; anything else is its path.
        if task == "getallrecords":
            name = query.get("data", "") + ".xml"
        else:
            name = query.get("name") or unquote(url.path).lstrip("/")
        path = os.path.realpath(os.path.join(FOLDER, name))
        if not path.startswith(FOLDER + os.sep) or not os.path.isfile(path):
            return self.send(404, b"Not found", "text/plain")
        with open(path, "rb") as f:
            self.send(200, f.read(), mimetypes.guess_type(path)[0] or "application/octet-stream")

    def send(self, status, data, kind):
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("Serving %s on 127.0.0.1:%d" % (FOLDER, port), flush=True)
    server.serve_forever()
