#!/usr/bin/env python3
"""Stand-in for the licence activation server and the update server, on 127.0.0.1.

POST /api/2.0/license/activate takes the multipart form LicenseManager sends (vendor_id,
vendor_auth_code, product_id, license_code) and always refuses it: HTTP 200 with
{"success": false, "error": {"message": ...}}, the message naming the missing fields or the
licence code that this local stand-in does not recognise. It activates no key, ever.

GET /updates/daftarai/update-info.json describes version VERSION (newer than the program's
1.0.0.0), with a download address on this same server; GET of that address returns a small zip.
Anything else is 404.
"""
import argparse
import datetime
import email.parser
import email.policy
import io
import json
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

VERSION = "1.1.0.0"
REQUIRED_FIELDS = ("vendor_id", "vendor_auth_code", "product_id", "license_code")


def parse_multipart(content_type, body):
    """Returns the form fields of a multipart/form-data body as a dict of strings."""
    head = f"Content-Type: {content_type}\r\nMIME-Version: 1.0\r\n\r\n".encode()
    message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(head + body)
    fields = {}
    if message.is_multipart():
        for part in message.iter_parts():
            name = part.get_param("name", header="content-disposition")
            if name:
                fields[name] = part.get_payload(decode=True).decode("utf-8", "replace").strip()
    return fields


def refusal_for(fields):
    """The reason this stand-in gives for refusing the submitted activation."""
    missing = [name for name in REQUIRED_FIELDS if not fields.get(name)]
    if missing:
        return "Missing field(s): " + ", ".join(missing)
    return (f"The licence code '{fields['license_code']}' for product '{fields['product_id']}' is "
            "not recognised by this local stand-in, which activates no licence.")


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body, content_type="application/json"):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def send_json(self, obj):
        self.send(200, json.dumps(obj).encode())

    def download_path(self):
        return f"/downloads/DAFTAR_AI-{VERSION}.zip"

    def do_POST(self):
        if self.path != "/api/2.0/license/activate":
            return self.send(404, b'{"error": "not found"}')
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        fields = parse_multipart(self.headers.get("Content-Type", ""), body)
        self.send_json({"success": False, "error": {"message": refusal_for(fields)}})

    def do_GET(self):
        if self.path == "/updates/daftarai/update-info.json":
            port = self.server.server_address[1]
            return self.send_json({
                "Version": VERSION,
                "ReleaseDate": datetime.date.today().isoformat(),
                "ReleaseNotes": f"Version {VERSION} served by the local update stand-in.",
                "DownloadUrl": f"http://127.0.0.1:{port}{self.download_path()}",
                "IsMandatory": False,
                "MinVersion": "1.0.0.0",
            })
        if self.path == self.download_path():
            data = io.BytesIO()
            with zipfile.ZipFile(data, "w") as archive:
                archive.writestr("README.txt", f"DAFTAR AI {VERSION} (local stand-in download)\n")
            return self.send(200, data.getvalue(), "application/zip")
        self.send(404, b'{"error": "not found"}')


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8402)
    args = parser.parse_args()
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
