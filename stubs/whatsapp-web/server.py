#!/usr/bin/env python3
"""Stand-in for WhatsApp Web, which can't be had on these machines.

HTTPS on 127.0.0.1:443 (run it through ./serve, which makes web.whatsapp.com point here):
  /                the signed-in app (sign-in is not rebuilt): the chat icon, and a value in
                   localStorage, as a saved login leaves one
  /send?phone=N    the chat with N (10 to 15 digits), else the invalid-number notice; the
                   message box sends its text on Enter, the attach button shows the document and
                   media buttons with their file inputs, and a chosen file opens a preview with a
                   caption box and a send button
  /messages        every message sent, as WhatsApp would deliver it

Every message sent is appended as one JSON line to DATA/messages.jsonl.

    python3 server.py DATA   (DATA holds cert.pem and key.pem)
"""
import datetime
import html
import http.server
import json
import os
import re
import ssl
import sys
import threading
import urllib.parse

DATA = None
LOCK = threading.Lock()

APP = """<!doctype html>
<html><head><meta charset="utf-8"><title>WhatsApp</title></head>
<body>
<div id="side"><span data-icon="chat" title="New chat" role="button">&#128172; Chats</span></div>
<script>localStorage.setItem("signed-in", new Date().toISOString());</script>
</body></html>
"""

INVALID = """<!doctype html>
<html><head><meta charset="utf-8"><title>WhatsApp</title></head>
<body><div role="dialog">Phone number shared via url is invalid.</div></body></html>
"""

CHAT = """<!doctype html>
<html><head><meta charset="utf-8"><title>WhatsApp</title>
<style>[data-icon] { cursor: pointer; padding: 4px; } #menu[hidden], #preview[hidden] { display: none; }
div[contenteditable] { border: 1px solid #888; min-height: 1.5em; }</style></head>
<body>
<header>+%(phone)s</header>
<footer id="compose">
  <span data-icon="plus" title="Attach" role="button">+</span>
  <div id="menu" hidden>
    <span data-icon="attach-document" role="button">Document</span>
    <input type="file" accept="*" style="display:none">
    <span data-icon="attach-image" role="button">Photos &amp; videos</span>
    <input type="file" accept="image/*,video/mp4,video/3gpp,video/quicktime" style="display:none">
  </div>
  <div id="box" contenteditable="true" data-tab="10" title="Type a message"></div>
</footer>
<div id="preview" hidden>
  <div id="file"></div>
  <div id="caption" contenteditable="true" class="copyable-text" title="Add a caption"></div>
  <span data-icon="send" role="button">Send</span>
</div>
<script>
const phone = %(phone_json)s;
const compose = document.getElementById("compose"), menu = document.getElementById("menu");
const box = document.getElementById("box"), preview = document.getElementById("preview");
const caption = document.getElementById("caption");
let chosen = null;

function deliver(message) {
  message.phone = phone;
  const request = new XMLHttpRequest();
  request.open("POST", "/messages", false);
  request.setRequestHeader("Content-Type", "application/json");
  request.send(JSON.stringify(message));
}

box.addEventListener("keydown", e => {
  if (e.key !== "Enter") return;
  e.preventDefault();
  const text = box.innerText.trim();
  if (text) deliver({kind: "text", text: text});
  box.innerText = "";
});

document.querySelector("[data-icon=plus]").addEventListener("click", () => { menu.hidden = !menu.hidden; });

for (const input of menu.querySelectorAll("input[type=file]")) {
  input.addEventListener("change", () => {
    if (!input.files.length) return;
    const file = input.files[0];
    chosen = {kind: input.accept === "*" ? "document" : "media", file: file.name, size: file.size};
    menu.hidden = true;
    box.remove();  // the caption box takes its place while the preview shows
    document.getElementById("file").className = chosen.kind === "media" ? "image-preview" : "document-preview";
    document.getElementById("file").innerText = file.name + " (" + file.size + " bytes)";
    caption.innerText = "";
    preview.hidden = false;
    input.value = "";
  });
}

document.querySelector("[data-icon=send]").addEventListener("click", () => {
  if (!chosen) return;
  chosen.text = caption.innerText.trim();
  deliver(chosen);
  chosen = null;
  preview.hidden = true;
  compose.appendChild(box);
});
</script>
</body></html>
"""


def messages_path():
    return os.path.join(DATA, "messages.jsonl")


class Handler(http.server.BaseHTTPRequestHandler):
    def answer(self, status, body, kind="text/html; charset=utf-8"):
        raw = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path == "/":
            self.answer(200, APP)
        elif url.path == "/send":
            phone = urllib.parse.parse_qs(url.query).get("phone", [""])[0]
            if re.fullmatch(r"\d{10,15}", phone):
                self.answer(200, CHAT % {"phone": html.escape(phone), "phone_json": json.dumps(phone)})
            else:
                self.answer(200, INVALID)
        elif url.path == "/messages":
            with LOCK:
                lines = open(messages_path(), encoding="utf-8").read().splitlines() if os.path.exists(messages_path()) else []
            self.answer(200, "[" + ",\n".join(lines) + "]\n", "application/json")
        else:
            self.answer(404, "Not found")

    def do_POST(self):
        if urllib.parse.urlsplit(self.path).path != "/messages":
            return self.answer(404, "Not found")
        message = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"{}")
        kept = {"time": datetime.datetime.now().isoformat(timespec="seconds"), "phone": message.get("phone"),
                "kind": message.get("kind"), "text": message.get("text", ""),
                "file": message.get("file"), "size": message.get("size")}
        with LOCK, open(messages_path(), "a", encoding="utf-8") as f:
            f.write(json.dumps(kept, ensure_ascii=False) + "\n")
        self.answer(200, "{}", "application/json")

    def log_message(self, format, *args):
        sys.stderr.write("%s %s\n" % (self.log_date_time_string(), format % args))


def main():
    global DATA
    if len(sys.argv) != 2:
        sys.exit(__doc__)
    DATA = sys.argv[1]
    server = http.server.ThreadingHTTPServer(("127.0.0.1", 443), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(DATA, "cert.pem"), os.path.join(DATA, "key.pem"))
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("WhatsApp Web stand-in on https://127.0.0.1:443, messages in " + messages_path(), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
