#!/usr/bin/env python3
"""Stand-in for the maker's firmware update server.

The real server cannot be had. This one listens on 127.0.0.1 and serves the firmware package built,
when it starts, from stubs/firmware/ (the firmware list and the images). The program's requests
reach it through the proxy setting (http_proxy=http://127.0.0.1:PORT), so the address in
DeviceXML.cs stays as written:
- a GET ending in firmware-checksum.php gets the package's MD5 in lower-case hex;
- a GET ending in firmware.zip gets the package;
- anything else gets 404.

    python3 stubs/update_server.py [--port 8080]
"""
import argparse
import hashlib
import http.server
import io
import os
import zipfile

FOLDER = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'firmware')


def build_package(folder=FOLDER):
    """A zip with the firmware/ directory entry first, then firmware.xml and the images."""
    names = ['firmware.xml'] + sorted(n for n in os.listdir(folder) if n != 'firmware.xml')
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, 'w') as package:
        package.writestr(zipfile.ZipInfo('firmware/'), b'')
        for name in names:
            with open(os.path.join(folder, name), 'rb') as f:
                package.writestr(zipfile.ZipInfo('firmware/' + name), f.read(), zipfile.ZIP_DEFLATED)
    return buf.getvalue()


class Handler(http.server.BaseHTTPRequestHandler):
    package = b''
    checksum = ''

    def do_GET(self):
        path = self.path.split('?')[0]
        if path.endswith('firmware-checksum.php'):
            self.reply(self.checksum.encode('ascii'), 'text/plain')
        elif path.endswith('firmware.zip'):
            self.reply(self.package, 'application/zip')
        else:
            self.send_error(404)

    def reply(self, body, content_type):
        self.send_response(200)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        print('Serwer aktualizacji: ' + fmt % args, flush=True)


def main():
    parser = argparse.ArgumentParser(description='Stand-in for the firmware update server.')
    parser.add_argument('--port', type=int, default=8080)
    args = parser.parse_args()
    Handler.package = build_package()
    Handler.checksum = hashlib.md5(Handler.package).hexdigest()
    server = http.server.ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    print('Serwer aktualizacji na 127.0.0.1:%d, paczka %d B, MD5 %s'
          % (args.port, len(Handler.package), Handler.checksum), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
