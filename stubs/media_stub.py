"""Stand-in for the jw.org media API (GETPUBMEDIALINKS) that TeoSchool asks for the month's
meeting workbook (not the real service).

GET .../GETPUBMEDIALINKS?issue=yyyyMM&pub=mwb&fileformat=EPUB&langwritten=L answers with the JSON
shape the real API gives (files.L.EPUB[0].file.url) when DATA_DIR holds mwb_L_yyyyMM.epub, and 404
otherwise, as the real API does for an issue it does not have. GET /media/<name>.epub serves the file.
Both addresses of the app (b.jw-cdn.org/apis/pub-media/... and apps.jw.org/...) are answered.
"""
import json, os
from urllib.parse import parse_qs, urlsplit

# DATA_DIR is set by stub_server.py before this module runs.


def links(request, match):
    query = {k: v[0] for k, v in parse_qs(urlsplit(request.path).query).items()}
    pub, issue, lang = query.get("pub", "mwb"), query.get("issue", ""), query.get("langwritten", "")
    fmt = query.get("fileformat", "EPUB")
    name = f"{pub}_{lang}_{issue}.{fmt.lower()}"
    path = os.path.join(DATA_DIR, name)
    if not os.path.isfile(path):
        return 404, "application/json", b'{"message":"Not Found"}'
    url = f"http://{request.headers['Host']}/media/{name}"
    answer = {"pubName": pub, "pub": pub, "issue": issue, "languages": {lang: {"name": lang}},
              "files": {lang: {fmt: [{"title": name, "file": {"url": url, "modifiedDatetime": ""},
                                      "filesize": os.path.getsize(path), "mimetype": "application/epub+zip"}]}}}
    return 200, "application/json", json.dumps(answer).encode()


def media(request, match):
    path = os.path.join(DATA_DIR, os.path.basename(match.group(1)))
    if not os.path.isfile(path):
        return 404, "text/plain", b"not found"
    with open(path, "rb") as f:
        return 200, "application/epub+zip", f.read()


ROUTES = [
    ("GET", r"(?:/apis/pub-media)?/GETPUBMEDIALINKS", links),
    ("GET", r"/media/([\w.-]+\.epub)", media),
]
