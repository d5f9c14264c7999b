"""Stand-in for TeoSchool's sync server (school-sync.example/api/) and its history service
(api.example/api/history/); not the real service. Point TeoSchool at it with the appSettings
SyncApiUrl = http://127.0.0.1:8765/api/ and HistoryApiUrl = http://127.0.0.1:8765/api/history/.

sync/auth                 signs in (e-mail + password -> token), or registers the e-mail with its
                          congregation when needRegister is set; an unknown e-mail answers NeedRegister,
                          a wrong password an Error.
sync/{token}              a zipped SyncList JSON: keeps the congregation's students (by Uid) and weeks
                          (by WeekFrom, the replaced version goes to the history) and answers, zipped,
                          with those changed since the client's LastSync (the sent ones included).
sync/users/{token}        the congregation's users, "false" for an unknown token.
sync/registerUser         an administrator adds a user linked to a student.
sync/updateUser/{token}   an administrator changes a user's roles or deletes it (IsDeleted).
history/{yyyyMMdd}        header t = token: the earlier versions of that week, [{SyncDate, Data}].
Everything is kept in DATA_DIR/sync_server.json.
"""
import hashlib, io, json, os, threading, uuid, zipfile
from datetime import datetime, timezone

LOCK = threading.Lock()
ADMIN = 1


def load():
    path = os.path.join(DATA_DIR, "sync_server.json")
    if not os.path.exists(path):
        return {"congregations": {}, "users": {}, "tokens": {}}
    with open(path, encoding="utf-8") as f:
        return json.load(f)


def save(db):
    with open(os.path.join(DATA_DIR, "sync_server.json"), "w", encoding="utf-8") as f:
        json.dump(db, f, ensure_ascii=False)


def reply(obj):
    return 200, "application/json; charset=utf-8", json.dumps(obj, ensure_ascii=False).encode("utf-8")


def now():
    return datetime.now(timezone.utc).strftime("%Y-%m-%dT%H:%M:%S.%fZ")


def parse_time(text):
    value = datetime.fromisoformat(text or "0001-01-01T00:00:00")
    return value.astimezone(timezone.utc) if value.tzinfo else value.replace(tzinfo=timezone.utc)


def hash_password(password):
    return hashlib.sha256((password or "").encode("utf-8")).hexdigest()


def user_info(user):
    return {"Uid": user["Uid"], "Name": user["Name"], "Roles": user["Roles"],
            "StudentId": user.get("StudentId"), "IsDeleted": user.get("IsDeleted", False)}


def token_user(db, token):
    email = db["tokens"].get(token or "")
    user = db["users"].get(email) if email else None
    return None if user is None or user.get("IsDeleted") else user


def auth(request, match):
    body = json.loads(request.body.decode("utf-8"))
    email = (body.get("email") or "").strip().lower()
    with LOCK:
        db = load()
        user = db["users"].get(email)
        if user is None and not body.get("needRegister"):
            return reply({"NeedRegister": True})
        if user is None:
            congregation = {"Uid": str(uuid.uuid4()), "Name": body.get("congregation"),
                            "students": {}, "meets": {}, "history": {}}
            db["congregations"][congregation["Uid"]] = congregation
            user = {"Uid": str(uuid.uuid4()), "Name": body.get("name") or email, "Password": hash_password(body.get("password")),
                    "Roles": ADMIN, "Congregation": congregation["Uid"]}
            db["users"][email] = user
        elif user.get("IsDeleted") or user["Password"] != hash_password(body.get("password")):
            return reply({"Error": "Неверный e-mail или пароль"})
        token = uuid.uuid4().hex
        db["tokens"][token] = email
        save(db)
        return reply({"Token": token, "Name": user["Name"], "UserId": user["Uid"], "Roles": user["Roles"]})


def zipped(obj):
    out = io.BytesIO()
    with zipfile.ZipFile(out, "w", zipfile.ZIP_DEFLATED) as archive:
        archive.writestr("sync", json.dumps(obj, ensure_ascii=False).encode("utf-8"))
    return 200, "application/octet-stream", out.getvalue()


def sync(request, match):
    with zipfile.ZipFile(io.BytesIO(request.body)) as archive:
        sent = json.loads(archive.read(archive.namelist()[0]).decode("utf-8-sig"))
    with LOCK:
        db = load()
        user = token_user(db, match.group(1))
        if user is None:
            return zipped({"error": "Вход не выполнен", "loginError": True})
        congregation = db["congregations"][user["Congregation"]]
        stamp = now()
        for student in sent.get("SyncStudents") or []:
            congregation["students"][student["Uid"]] = {"stamp": stamp, "data": student}
        for meet in sent.get("SyncMeets") or []:
            week = meet["WeekFrom"][:10]
            old = congregation["meets"].get(week)
            if old is not None:
                congregation["history"].setdefault(week.replace("-", ""), []).append(
                    {"SyncDate": old["stamp"], "Data": json.dumps(old["data"], ensure_ascii=False)})
            congregation["meets"][week] = {"stamp": stamp, "data": meet}
        save(db)
        since = parse_time(sent.get("LastSync"))
        changed = lambda items: [i["data"] for i in items.values() if parse_time(i["stamp"]) > since]
        return zipped({"SyncStudents": changed(congregation["students"]), "SyncMeets": changed(congregation["meets"]),
                       "Congregation": {"Uid": congregation["Uid"], "Name": congregation["Name"]},
                       "LastSync": sent.get("LastSync"), "error": None, "loginError": False})


def users(request, match):
    with LOCK:
        db = load()
        user = token_user(db, match.group(1))
        if user is None:
            return reply(False)
        return reply([user_info(u) for u in db["users"].values()
                      if u["Congregation"] == user["Congregation"] and not u.get("IsDeleted")])


def register_user(request, match):
    body = json.loads(request.body.decode("utf-8"))
    email = (body.get("name") or "").strip().lower()
    with LOCK:
        db = load()
        admin = token_user(db, body.get("token"))
        if admin is None or not admin["Roles"] & ADMIN:
            return reply({"Error": "Нет прав администратора"})
        if email in db["users"] and not db["users"][email].get("IsDeleted"):
            return reply({"Error": "Пользователь уже существует"})
        user = {"Uid": str(uuid.uuid4()), "Name": body.get("name"), "Password": hash_password(body.get("password")),
                "Roles": 0, "StudentId": body.get("studentId"), "Congregation": admin["Congregation"]}
        db["users"][email] = user
        save(db)
        return reply(user_info(user))


def update_user(request, match):
    body = json.loads(request.body.decode("utf-8"))
    with LOCK:
        db = load()
        admin = token_user(db, match.group(1))
        if admin is None or not admin["Roles"] & ADMIN:
            return reply({"Error": "Нет прав администратора"})
        user = next((u for u in db["users"].values()
                     if u["Uid"] == body.get("Uid") and u["Congregation"] == admin["Congregation"]), None)
        if user is None:
            return reply({"Error": "Пользователь не найден"})
        user["Roles"] = body.get("Roles", user["Roles"])
        user["IsDeleted"] = bool(body.get("IsDeleted"))
        save(db)
        return reply(user_info(user))


def history(request, match):
    with LOCK:
        db = load()
        user = token_user(db, request.headers.get("t"))
        if user is None:
            return 401, "text/plain", b"unknown token"
        return reply(db["congregations"][user["Congregation"]]["history"].get(match.group(1), []))


ROUTES = [
    ("POST", r"/api/sync/auth", auth),
    ("GET", r"/api/sync/users/([^/]*)", users),
    ("POST", r"/api/sync/registerUser", register_user),
    ("POST", r"/api/sync/updateUser/([^/]*)", update_user),
    ("POST", r"/api/sync/([^/]*)", sync),
    ("GET", r"/api/history/(\d{8})", history),
]
