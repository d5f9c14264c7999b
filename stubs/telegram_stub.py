"""Stand-in for the Telegram Bot API's sendMessage (not the real service).

MelnoDex's LogFile sends error reports and FAQ questions to <TelegramApiUrl>/bot<token>/sendMessage
with the form fields chat_id and text. This module keeps each message it is sent as one JSON line
(token, chat_id, text) in DATA_DIR/telegram_messages.jsonl and answers as Telegram does.
"""
import json, os
from urllib.parse import parse_qs


def send_message(request, match):
    fields = {k: v[0] for k, v in parse_qs(request.body.decode("utf-8")).items()}
    if not fields.get("text"):
        return 400, "application/json", b'{"ok":false,"error_code":400,"description":"Bad Request: message text is empty"}'
    path = os.path.join(DATA_DIR, "telegram_messages.jsonl")
    with open(path, "a", encoding="utf-8") as f:
        f.write(json.dumps({"token": match.group(1), "chat_id": fields.get("chat_id"), "text": fields["text"]}, ensure_ascii=False) + "\n")
    with open(path, encoding="utf-8") as f:
        message_id = sum(1 for _ in f)
    body = {"ok": True, "result": {"message_id": message_id, "chat": {"id": fields.get("chat_id")}, "text": fields["text"]}}
    return 200, "application/json", json.dumps(body).encode("utf-8")


ROUTES = [("POST", r"/bot([^/]*)/sendMessage", send_message)]
