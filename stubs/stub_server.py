#!/usr/bin/env python3
"""Stand-in for every outside server the library talks to, for tests and the example only:
the shopping site (*.taobao.com), the product's back end (zbzs.shopassist.example), its
sign-in server (192.168.0.46:8081) and its pay server (pay.payassist.example).

It listens on 127.0.0.1 as an HTTP proxy (point the .NET default proxy at it): plain http
requests arrive with their full URL, https ones as CONNECT host:443 and are then served over
TLS with stub.crt (trusted through `cert-sync --user stubs/stub.crt`). No request leaves the
machine. Its data (accounts, lives, items, coupons, shops) is stub_data.json beside it; what
the back end is sent is kept in memory while it runs.

    python3 stubs/stub_server.py [port]        (default 8877)
"""
import hashlib, json, os, secrets, socketserver, ssl, struct, sys, threading, time, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, "stub_data.json"), encoding="utf-8") as f:
    DATA = json.load(f)
TLS = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
TLS.load_cert_chain(os.path.join(HERE, "stub.crt"), os.path.join(HERE, "stub.key"))
LOCK = threading.Lock()
TOKENS = {}        # _tb_token_ -> uid
MATERIALS = {}     # material name -> uid
COUPONS, ITEMS, IMPORTS, CHILDREN, ORDERS = {}, {}, {}, {}, {}


def png(size=32):
    """A blank white PNG, the placeholder for every picture and QR code."""
    def chunk(kind, body):
        return struct.pack(">I", len(body)) + kind + body + struct.pack(">I", zlib.crc32(kind + body))
    rows = b"".join(b"\0" + b"\xff" * (3 * size) for _ in range(size))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


def find(kind, **match):
    return next((r for r in DATA[kind] if all(str(r.get(k)) == str(v) for k, v in match.items())), None)


def dumps(obj):
    return json.dumps(obj, ensure_ascii=False, separators=(",", ":"))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tls_host = None

    def log_message(self, *args):
        pass

    def do_CONNECT(self):
        self.send_response(200, "Connection established")
        self.end_headers()
        try:
            self.connection = TLS.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError):
            self.close_connection = True
            return
        self.rfile = self.connection.makefile("rb")
        self.wfile = socketserver._SocketWriter(self.connection)
        self.tls_host = self.path.split(":")[0]
        self.close_connection = False

    def do_GET(self):
        self.dispatch(b"")

    def do_POST(self):
        self.dispatch(self.rfile.read(int(self.headers.get("Content-Length") or 0)))

    def reply(self, body, ctype="application/json;charset=utf-8", status=200, headers=()):
        body = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def dispatch(self, body):
        url = urlsplit("https://" + self.tls_host + self.path if self.tls_host else self.path)
        self.query = {k: v[0] for k, v in parse_qs(url.query).items()}
        self.cookies = dict(c.strip().split("=", 1) for c in (self.headers.get("Cookie") or "").split(";") if "=" in c)
        self.body = body.decode("utf-8")
        host = url.hostname or ""
        with LOCK:
            if host.endswith("taobao.com"):
                self.site(host, url.path)
            elif host == "zbzs.shopassist.example":
                self.reply(dumps(self.backend(url.path.rsplit("/", 1)[-1], json.loads(self.body or "{}").get("data"))))
            elif url.netloc == "192.168.0.46:8081":
                self.sign_in(url.path)
            elif host == "pay.payassist.example":
                self.pay(url.path)
            else:
                self.reply("no such host in the stand-in", "text/plain", 502)

    # ---- the shopping site -------------------------------------------------------------
    def user(self):
        return find("accounts", uid=self.cookies.get("unb")) if self.cookies.get("unb") else None

    def token_ok(self, form):
        token = self.cookies.get("_tb_token_")
        user = self.user()
        return user and token and form.get("_tb_token_") == token and TOKENS.get(token) == user["uid"]

    def site(self, host, path):
        if host == "img.taobao.com":
            return self.reply(png(), "image/png")
        if host == "login.taobao.com":
            account = find("accounts", login=self.query.get("user"))
            if not account:
                return self.reply("账号不存在", "text/html;charset=utf-8")
            token = secrets.token_hex(6)
            TOKENS[token] = account["uid"]
            cookies = [("Set-Cookie", "unb=%s; Path=/; Domain=.taobao.com" % account["uid"]),
                       ("Set-Cookie", "sn=%s; Path=/; Domain=.taobao.com" % account["sn"].replace(":", "%3A")),
                       ("Set-Cookie", "_tb_token_=%s; Path=/; Domain=.taobao.com" % token)]
            return self.reply("登录成功", "text/html;charset=utf-8", headers=cookies)
        if host == "i.taobao.com":
            return self.reply("<html><body>我的淘宝</body></html>", "text/html;charset=utf-8")
        if path.startswith("/h5/"):
            return self.mtop(path.split("/")[2])
        form = {k: v[0] for k, v in parse_qs(self.body).items()}
        if path == "/live/action.do" and self.query.get("api") == "get_live_list":
            return self.live_list()
        if path == "/live/action.do" and self.query.get("api") == "publish_content_feed":
            return self.publish(form)
        if path == "/ajax/video/material/addMaterial.do":
            return self.add_material(form)
        if path == "/video/component/getUserInfo.do":
            shop = find("shops", title=self.query.get("shopName"))
            shop = dict(shop, isTmall="false") if shop else {}
            return self.reply(dumps({"shopDO": shop}))
        self.reply("not found", "text/plain", 404)

    def mtop(self, api):
        def answer(data, ret):
            self.reply("%s(%s)" % (self.query.get("callback", "mtopjsonp"),
                                   dumps({"api": api, "data": data, "ret": [ret], "v": "1.0"})))
        user = self.user()
        if api == "mtop.user.getusersimple":
            if not user:
                return answer({}, "FAIL_SYS_SESSION_EXPIRED::未登录")
            tk = "%s_%d" % (secrets.token_hex(16), int(time.time() * 1000) + 3600000)
            self.reply("%s(%s)" % (self.query.get("callback"), dumps({"data": {"nick": user["nick"]}, "ret": ["SUCCESS::调用成功"]})),
                       headers=[("Set-Cookie", "_m_h5_tk=%s; Path=/; Domain=.taobao.com" % tk)])
            return
        q = self.query
        token = (self.cookies.get("_m_h5_tk") or "").split("_")[0]
        expected = hashlib.md5(("%s&%s&%s&%s" % (token, q.get("t"), q.get("appKey"), q.get("data"))).encode("utf-8")).hexdigest()
        if not token or q.get("sign") != expected:
            return answer({}, "FAIL_SYS_ILLEGAL_ACCESS::非法请求")
        data = json.loads(q.get("data") or "{}")
        if api == "mtop.taobao.maserati.xplan.render" and user and data.get("accountId") == user["uid"]:
            if user.get("xplan") is False:           # an answer without the profile: the caller falls back to livedetail
                return answer({}, "SUCCESS::调用成功")
            return answer({"name": user["nick"], "joinCount": user["joinCount"], "fans": user["fans"], "picUrl": user["pic"]}, "SUCCESS::调用成功")
        if api == "mtop.mediaplatform.live.livedetail" and user and data.get("creatorId") == user["uid"]:
            return answer({"accountName": user["nick"], "viewCount": str(user["joinCount"]), "fansNum": user["fans"], "headImg": user["pic"]}, "SUCCESS::调用成功")
        if api == "mtop.mediaplatform.video.livedetail.itemlist.withpagination":
            live = find("lives", id=data.get("liveId"), accountID=data.get("creatorId"))
            if not live:
                return answer({}, "FAIL_BIZ_LIVE_NOT_FOUND::直播不存在")
            rows = [{"goodsList": [dict(find("items", itemId=i), itemUrl="https://item.taobao.com/item.htm?id=" + i,
                                        itemH5TaokeUrl="https://h5.m.taobao.com/awp/core/detail.htm?id=" + i,
                                        groupNum=0, duplicate=False, favored=False, hasDiscount=False, extendVal="")]}
                    for i in live["items"]]
            return answer({"itemList": rows}, "SUCCESS::调用成功")
        if api == "mtop.taobao.couponmtopreadservice.findshopbonusactivitys":
            c = find("coupons", activityId=data.get("uuid"), sellerId=data.get("sellerId"))
            module = [dict(c, couponId=c["activityId"], activityId=c["activityId"])] if c else []
            return answer({"module": module, "error": "false", "haveNextPage": "false", "totalCount": str(len(module))}, "SUCCESS::调用成功")
        answer({}, "FAIL_SYS_API_NOT_FOUNDED::接口不存在")

    def live_list(self):
        user = self.user()
        if not user:
            return self.reply(dumps({"success": "false", "msgInfo": "未登录", "model": None}))
        lives = [{k: v for k, v in live.items() if k != "items"} for live in DATA["lives"] if str(live["accountID"]) == user["uid"]]
        size = int(self.query.get("pagesize") or 5)
        self.reply(dumps({"success": "true", "msgCode": "SUCCESS", "msgInfo": "success", "httpStatusCode": 200,
                          "model": {"data": lives[:size], "hasDataPermission": True}}))

    def add_material(self, form):
        if not self.token_ok(form):
            return self.reply("", status=302, headers=[("Location", "https://login.taobao.com/member/login.jhtml")])
        post = json.loads(form.get("data") or "{}")
        data = post.get("data") or {}
        if post.get("bizType") == 2 and not find("coupons", activityId=data.get("uuid"), sellerId=data.get("supplierId")):
            return self.reply(dumps({"isSuccess": False, "message": "优惠券不存在"}))
        if post.get("bizType") == 7 and not find("shops", userId=data.get("userId")):
            return self.reply(dumps({"isSuccess": False, "message": "用户不存在"}))
        name = "material%d" % (len(MATERIALS) + 1)
        MATERIALS[name] = self.user()["uid"]
        material = {"id": len(MATERIALS), "name": name, "bizType": post.get("bizType"), "title": post.get("title"), "data": data}
        self.reply(dumps({"isSuccess": True, "message": "", "content": {"materialName": name, "material": material}}))

    def publish(self, form):
        if not self.token_ok(form):
            return self.reply(dumps({"success": False, "msgInfo": "请重新登录"}))
        draft = json.loads(unquote(form.get("draft") or "%7B%7D"))
        user = self.user()
        if not find("lives", id=draft.get("parentId"), accountID=user["uid"]):
            return self.reply(dumps({"success": False, "msgInfo": "直播不存在"}))
        if MATERIALS.get(draft.get("interactiveName")) != user["uid"]:
            return self.reply(dumps({"success": False, "msgInfo": "素材不存在"}))
        self.reply(dumps({"success": True, "msgInfo": "发布成功", "msgCode": "SUCCESS", "httpStatusCode": 200,
                          "model": {"title": draft.get("title") or draft.get("name"), "publishTime": str(int(time.time() * 1000)),
                                    "detailUrl": "https://liveplatform.taobao.com/live/liveDetail.htm?id=%s" % draft.get("parentId")}}))

    # ---- the product's back end --------------------------------------------------------
    def backend(self, name, data):
        if name in ("softdata", "judge_date"):       # licence, switch and expiry checks: always refused
            return {"code": "0", "msg": "授权无效"}
        if name in ("login", "is_zx", "zb_data"):
            return {"code": 1}
        if name == "features_data":
            return {"code": 1 if data and data.get("features_id") else 0}
        if name == "i_coupons":
            for r in data:
                COUPONS[(r.get("zb_id"), r.get("num_iid"))] = r
            return {"code": 1}
        if name == "shelves_goods":
            for r in data:
                ITEMS.setdefault(r.get("liveId"), {})[r.get("num_iid")] = r
            return {"code": "1"}
        if name == "get_live_data":
            rows = ITEMS.get(data.get("liveId"), {}).values()
            return [{"num_iid": r["num_iid"], "gonggao": r.get("gonggao"), "goodsIndex": r.get("goodsIndex") or "1",
                     "NoticeType": r.get("NoticeType") or "0",
                     "coupons_url": r.get("coupons_url") or COUPONS.get((r.get("zb_id"), r["num_iid"]), {}).get("coupons_url")}
                    for r in rows]
        if name == "import_data":
            for r in data:
                IMPORTS.setdefault(r.get("liveId"), {})[r.get("guid")] = r
            return {"code": "1"}
        if name == "get_shelves_goods":
            return list(IMPORTS.get(data.get("liveId"), {}).values())
        if name == "delete_import":
            had = any(IMPORTS.values())
            IMPORTS.clear()
            return {"code": "1" if had else "0"}
        if name == "add_child_account":
            if not data.get("zb_nc") or not data.get("main_id"):
                return {"code": "0"}
            CHILDREN.setdefault(data["main_id"], {})[data["zb_nc"]] = {
                "zb_nc": data["zb_nc"], "add_child_account_time": time.strftime("%Y-%m-%d %H:%M:%S"), "child_end_time": ""}
            return {"code": "1"}
        if name == "get_child_account":
            return {"code": "1", "list": list(CHILDREN.get(data.get("main_id"), {}).values())}
        if name == "delete_child_account":
            return {"code": "1" if CHILDREN.get(data.get("main_id"), {}).pop(data.get("zb_nc"), None) else "0"}
        return {"code": "0", "msg": "no such api"}

    # ---- sign-in server and pay server -------------------------------------------------
    def sign_in(self, path):
        data = json.loads(self.body or "{}").get("data") or {}
        if path == "/ssologin":
            user = find("sso", id=data.get("id"))
            return self.reply(dumps({"username": user["username"], "password": user["password"]}) if user else "")
        self.reply(dumps({}) if path == "/ssoheartbeat" else "", status=200 if path == "/ssoheartbeat" else 404)

    def pay(self, path):
        if path.startswith("/wxpay/qr/"):
            return self.reply(png(64), "image/png")
        if path == "/stub/paid":                     # only a test's own call marks an order paid
            for no, order in ORDERS.items():
                if order["who"] == self.query.get("who"):
                    order["code"] = 1
            return self.reply(dumps({"code": 1}))
        data = json.loads(self.body or "{}").get("data") or {}
        if path == "/wxpay/pay/native.php":
            if not (find("accounts", uid=data.get("uid")) or find("accounts", sn=data.get("name"))):
                return self.reply(dumps({"code": 0}))
            no = "wx%d%s" % (time.time(), secrets.token_hex(3))
            ORDERS[no] = {"who": data.get("uid") or data.get("name"), "code": 0}
            return self.reply(dumps({"code": 1, "out_trade_no": no, "code_url": "http://pay.payassist.example/wxpay/qr/%s.png" % no}))
        if path == "/wxpay/pay/orderquery2.php":
            return self.reply(dumps({"code": ORDERS.get(data.get("out_trade_no"), {}).get("code", 0)}))
        self.reply("not found", "text/plain", 404)


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8877), Handler)
    server.daemon_threads = True
    print("stand-in listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
