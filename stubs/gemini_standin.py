#!/usr/bin/env python3
"""Stand-in for Google's Gemini generateContent API (POST /v1beta/models/{model}:generateContent).

Usage: python3 gemini_standin.py --port 8401 --key K   (listens on 127.0.0.1 only)

It answers in Gemini's response shape, {"candidates":[{"content":{"parts":[{"text":...}],
"role":"model"}}]}, with text computed from the prompt it receives (contents[0].parts[0].text):
- a summary prompt ("Please provide a concise summary ...") gets the first sentences of the
  document text that follows the first blank line;
- any other prompt is taken as a letter prompt as LlmService.GenerateLetterAsync builds it and gets
  a complete HTML letter worded from its user instructions and reference material.
Only the key given with --key is accepted; any other key gets HTTP 400 with a Google-like
API_KEY_INVALID error body. Other paths get 404.
"""
import argparse
import html
import json
import re
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

PATH_RE = re.compile(r"^/v1beta/models/([A-Za-z0-9._-]+):generateContent$")


def collapse(text):
    return re.sub(r"\s+", " ", text).strip()


def summarize(prompt):
    """First three sentences of the document text after the prompt's first blank line."""
    document = collapse(prompt.split("\n\n", 1)[1] if "\n\n" in prompt else "")
    if not document:
        return "The document contains no text to summarise."
    sentences = re.split(r"(?<=[.!?])\s+", document)
    return " ".join(sentences[:3])


def section(prompt, start, end_markers):
    """Text after the marker `start` up to the first of `end_markers` that follows it."""
    i = prompt.find(start)
    if i < 0:
        return ""
    rest = prompt[i + len(start):]
    ends = [rest.find(m) for m in end_markers if rest.find(m) >= 0]
    return rest[:min(ends)] if ends else rest


def first_words(text, count=8):
    words = collapse(text).split(" ")
    return " ".join(words[:count]) + (" ..." if len(words) > count else "")


def write_letter(prompt):
    """A complete HTML letter built from the parts of a GenerateLetterAsync prompt."""
    instructions = section(prompt, "User Instructions: ", ["\nPrimary Reference Material: "]).strip()
    primary = section(prompt, "Primary Reference Material: ", ["\nAdditional Reference Materials:"]).strip()
    extras = re.split(r"--- Reference \d+ ---", section(prompt, "Additional Reference Materials:", []))[1:]

    match = re.search(r"^Subject:\s*(.+)$", primary, re.MULTILINE)
    subject = match.group(1).strip() if match else first_words(primary) or "your letter"
    paragraphs = [p for p in re.split(r"\n\s*\n", instructions) if p.strip()] or \
        ["We acknowledge receipt of your letter and will respond in due course."]

    body = [f"<p>This is with reference to your letter regarding &quot;{html.escape(subject)}&quot;.</p>"]
    body += [f"<p>{html.escape(collapse(p))}</p>" for p in paragraphs]
    for n, text in enumerate(extras, 1):
        body.append(f"<p>We have also taken into account reference {n}, which begins "
                    f"&quot;{html.escape(first_words(text))}&quot;.</p>")
    return "\n".join([
        "<!DOCTYPE html>",
        "<html>",
        "<head><meta charset=\"utf-8\"><title>Re: " + html.escape(subject) + "</title></head>",
        "<body>",
        "<p><strong>Subject: Re: " + html.escape(subject) + "</strong></p>",
        "<p>Sir/Madam,</p>",
        *body,
        "<p>Yours faithfully,</p>",
        "<p>(Authorised Signatory)</p>",
        "</body>",
        "</html>",
    ])


class Handler(BaseHTTPRequestHandler):
    key = ""

    def log_message(self, format, *args):
        pass

    def send_json(self, status, payload):
        data = json.dumps(payload).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=UTF-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, name, message, reason=None):
        err = {"code": status, "message": message, "status": name}
        if reason:
            err["details"] = [{"@type": "type.googleapis.com/google.rpc.ErrorInfo",
                               "reason": reason, "domain": "googleapis.com"}]
        self.send_json(status, {"error": err})

    def do_GET(self):
        self.error(404, "NOT_FOUND", "Not found.")

    def do_POST(self):
        url = urlsplit(self.path)
        if not PATH_RE.match(url.path):
            self.error(404, "NOT_FOUND", "Not found.")
            return
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length)
        if parse_qs(url.query).get("key", [""])[0] != self.key:
            self.error(400, "INVALID_ARGUMENT", "API key not valid. Please pass a valid API key.", "API_KEY_INVALID")
            return
        try:
            prompt = json.loads(raw)["contents"][0]["parts"][0]["text"]
        except (ValueError, KeyError, IndexError, TypeError):
            self.error(400, "INVALID_ARGUMENT", "Invalid JSON payload received.")
            return
        text = summarize(prompt) if prompt.startswith("Please provide a concise summary") else write_letter(prompt)
        self.send_json(200, {"candidates": [{"content": {"parts": [{"text": text}], "role": "model"},
                                             "finishReason": "STOP", "index": 0}]})


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8401)
    parser.add_argument("--key", required=True)
    args = parser.parse_args()
    Handler.key = args.key
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
