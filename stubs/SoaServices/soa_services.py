#!/usr/bin/env python3
"""Stand-in for the PriveBex suite's service tier: its ASMX services, its Web API and its report server.

- POST /{Service}.asmx/{Method} (form-urlencoded) answers an ASMX <string> holding a SolreraResult
  JSON {success, message {type, text}, data, totalRecords}. Nothing is canned: each answer is computed
  from the fields sent and from an in-memory store seeded from seed.json (beside this file).
  Save/Create/Update/Generate/Alter/Assign/Insert* store rows in a table (Update* and action=1 replace
  the row with the same key), Get/Load/Search/View* read them back (filtered, paged), Delete/Remove*
  remove them, Upload* report on the uploaded file, other methods echo their fields. TABLES names the
  rule and table of the methods whose name doesn't give them; seed.json's "tables" holds first rows.
  Sign-in issues tokens, CheckLicense always refuses, and the methods under "special methods" compute
  their own answers (messages, menus, field texts, org tree, work days, head counts, claim status...).
- POST /api/{controller}/{method} echoes the controller, the method and the raw body.
- GET/POST /ReportServer?/Folder/Report&rs:Command=Render&rs:Format=HTML4.0|PDF&Name=value demands
  HTTP Basic auth (reportUser/reportPassword) and renders the report path and its parameters as an
  HTML page or as a one-page PDF.
Settings: settings.json beside this file; an optional first argument overrides the port. Stdlib only.
"""
import base64, datetime, html, json, os, re, sys, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, unquote_plus, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
SETTINGS, SEED = [json.load(open(os.path.join(HERE, n), encoding="utf-8")) for n in ("settings.json", "seed.json")]
ORG = [dict(o) for o in SEED["orgTree"]]  # the org tree; AssignToObject / DelimitObject change it
STORE = {t.lower(): [dict(r) for r in rs] for t, rs in SEED["tables"].items()}  # lower-case table name -> rows
SESSIONS = {}   # token -> {"Token", "LdapID", "UserName", "LangId"}
LOCK = threading.RLock()
IGNORED = {"token", "outputtype"}
NOT_CONDITIONS = IGNORED | {"tablename", "tbl", "param", "start", "limit", "page", "action"}
SAVE = {"Save", "Create", "Update", "Generate", "Alter", "Assign", "Insert"}
GET, DELETE = {"Get", "Load", "Search", "View"}, {"Delete", "Remove"}
TABLES = {"savetopayroll": ("Save", "MDToPayroll"), "get_view_md_to_payroll": ("Get", "MDToPayroll"),
          "get_execute_md_to_payroll": ("Get", "MDToPayroll"), "deleterecordmdtopayroll": ("Delete", "MDToPayroll"),
          "payrollexecution": ("Save", "PayrollList"), "getdeletepayrolllist": ("Get", "PayrollList")}
AUTO_ID = {"sfilecatalog"}  # tables whose new rows without an Id get max(Id) + 1
DAYS = ["Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"]
NODE_KEYS = ("text", "ObjectClass", "ObjectID", "Abbreviation", "ParentClass", "ParentID", "StartDate", "EndDate")

# ---------------------------------------------------------------- helpers
class Fields:
    """The form fields of one call; names are case-insensitive; Token and OutputType are kept apart."""
    def __init__(self, pairs):
        self.token = next((v for k, v in pairs if k.lower() == "token"), "")
        self.items = [(k, v) for k, v in pairs if k.lower() not in IGNORED]
        self.ci = {k.lower(): v for k, v in self.items}

    def __call__(self, *names):
        return next((self.ci[n.lower()] for n in names if n.lower() in self.ci), "")

def parse_form(raw):
    """parse_qsl, except that a value sent un-encoded as raw JSON keeps its '+' (base64 data)."""
    raw = raw.lstrip("&")
    values = [p.partition("=")[2] for p in raw.split("&") if p]
    return [(k, unquote(r) if r.startswith(("[", "{")) else v)
            for (k, v), r in zip(parse_qsl(raw, keep_blank_values=True), values)]

def result(ok, text, data=None, total=None):
    total = total if total is not None else len(data) if isinstance(data, list) else 0 if data is None else 1
    return {"success": ok, "message": {"type": "Info" if ok else "Error", "text": text}, "data": data, "totalRecords": total}

def as_json(v):
    try:
        return json.loads(v) if isinstance(v, str) and v.strip()[:1] in ("[", "{") else None
    except ValueError:
        return None

def is_rows(x):
    return isinstance(x, list) and all(isinstance(r, dict) for r in x)

def criteria(text):
    """`A[=]1,B[=]` or `A='1',B='x'` -> [(field, value)] without the empty values; None if neither form."""
    pairs = [c.split("[=]", 1) for c in text.split(",") if "[=]" in c] or re.findall(r"(\w+)\s*=\s*'([^']*)'", text)
    return [(k.strip(), v) for k, v in pairs if v != ""] if pairs else None

def split(f):
    """-> scalar fields (a JSON-object param merged in), row-list fields, param criteria."""
    scal, lists, crit = {}, {}, []
    for k, v in f.items:
        j = as_json(v)
        if k.lower() == "param" and isinstance(j, dict):
            scal.update(j)
        elif is_rows(j):
            lists[k] = j
        elif k.lower() == "param" and criteria(v) is not None:
            crit += criteria(v)
        else:
            scal[k] = v
    return scal, lists, crit

def ci_get(row, key, default=None):
    return next((v for k, v in row.items() if k.lower() == key.lower()), default)

def match(row, conds):
    low = {k.lower(): v for k, v in row.items()}
    return all(k.lower() in low and str(low[k.lower()]).lower() == str(v).lower() for k, v in conds)

def verb_of(method):
    m = re.match(r"[A-Z][a-z]*", method)
    return m.group(0) if m else ""

def table_of(method, f):
    rest = method[len(verb_of(method)):]
    rest = rest[:-len("Maintenance")] if rest.endswith("Maintenance") and rest != "Maintenance" else rest
    return f("tableName", "tbl") or rest or method

def rows(table):
    return STORE.setdefault(table.lower(), [])

def page(found, f):
    try:
        limit = int(f("limit") or 0)
        start = int(f("start") or (int(f("page") or 1) - 1) * limit)
    except ValueError:
        limit, start = 0, 0
    return (found[start:start + limit] if limit > 0 else found), len(found)

def max_id(tbl):
    nums = [re.match(r"\d*", str(ci_get(r, "Id") if ci_get(r, "Id") not in (None, "") else ci_get(r, "FileName", "")))
            .group(0) for r in tbl]
    return max((int(n) for n in nums if n), default=0)

def msg_text(mid, lang, param=None):
    ms = [m for m in SEED["messages"] if m["Id"].lower() == str(mid).lower()]
    m = next((m for m in ms if m["LangId"].lower() == str(lang).lower()), None) or next((m for m in ms if m["LangId"] == "EN"), None)
    return None if m is None else m["Text"].replace("{0}", "" if param is None else str(param))

def by_lang(items, lang):
    if not lang:
        return items
    return [r for r in items if r["LangId"].lower() == lang.lower()] or [r for r in items if r["LangId"] == "EN"]

def ymd(s, default=""):
    d = re.sub(r"\D", "", str(s or ""))[:8]
    return d if len(d) == 8 else default

def today():
    return datetime.date.today().strftime("%Y%m%d")

def to_date(s):
    return datetime.date(int(s[:4]), int(s[4:6]), int(s[6:8]))

def count_workdays(d, e):
    weeks, rest = divmod((e - d).days + 1, 7)
    return 0 if e < d else weeks * 5 + sum(1 for i in range(rest) if (d.weekday() + i) % 7 < 5)

def existing(path, test):
    """The path as sent, or with Windows '\\' separators turned into '/', whichever exists."""
    for p in (path, path.replace("\\", "/"), path.rstrip("\\"), path.rstrip("\\/").replace("\\", "/")):
        if p and test(p):
            return p

# ---------------------------------------------------------------- generic rules
def do_echo(f, _method=""):
    scal, lists, crit = split(f)
    return result(True, "Echo of %d field(s)" % len(f.items), [{**scal, **lists, **dict(crit)}], 1)

def do_save(table, f, update=False):
    scal, lists, _ = split(f)
    new = [dict(r) for rs in lists.values() for r in rs] if lists else \
        [{k: v for k, v in scal.items() if k.lower() not in ("tablename", "tbl", "action")}]
    tbl, update, saved = rows(table), update or f("action") == "1", []
    for r in (r for r in new if r):
        if table.lower() in AUTO_ID and ci_get(r, "Id") in (None, ""):
            r = {"Id": max_id(tbl) + 1, **{k: v for k, v in r.items() if k.lower() != "id"}}
        key = next((k for k in r if k.lower() == "id"), next(iter(r)))  # the row's Id, else its first key
        hit = [i for i, o in enumerate(tbl) if str(ci_get(o, key)) == str(r[key])] if update else []
        if hit:
            tbl[hit[0]] = r
        else:
            tbl.append(r)
        saved.append(r)
    return result(True, "%d row(s) saved in %s" % (len(saved), table), saved)

def do_get(table, f):
    scal, lists, crit = split(f)
    tbl = rows(table)
    cols = {k.lower() for r in tbl for k in r}
    conds = crit + [(k, v) for k, v in scal.items() if k.lower() in cols and k.lower() not in NOT_CONDITIONS and str(v) != ""]
    conds += [(k, v) for n, rs in lists.items() if n.lower() == "param" for d in rs for k, v in d.items() if str(v) != ""]
    found, total = page([r for r in tbl if match(r, conds)], f)
    return result(True, "%d row(s) found in %s" % (total, table), found, total)

def do_delete(table, f):
    scal, lists, crit = split(f)
    pats = [list(r.items()) for rs in lists.values() for r in rs] or \
        [[(k, v) for k, v in scal.items() if k.lower() not in NOT_CONDITIONS and str(v) != ""] + crit]
    tbl = rows(table)
    gone = [r for r in tbl if any(p and match(r, p) for p in pats)]
    tbl[:] = [r for r in tbl if not any(r is g for g in gone)]
    return result(True, "%d row(s) deleted from %s" % (len(gone), table), gone)

def do_upload(f, method):
    scal, lists, _ = split(f)
    echo = {**scal, **lists}
    for field, test in (("tmpFilePath", os.path.isfile), ("ExtractFolder", os.path.isdir)):
        if f(field):
            p = existing(f(field), test)
            if not p:
                return result(False, msg_text("000005", "EN", "%s not found" % f(field)), [echo])
            if test is os.path.isfile:
                echo.update(FileSize=os.path.getsize(p), FilePath=f(field))
            else:
                echo["Files"] = sorted(n for _, _, names in os.walk(p) for n in names)
    return result(True, "%s: %s byte(s), %d file(s) received" % (method, echo.get("FileSize", 0), len(echo.get("Files", []))), [echo])

# ---------------------------------------------------------------- special methods (by method name)
SPECIAL = {}

def special(*names):
    def reg(fn):
        SPECIAL.update((n.lower(), fn) for n in names)
        return fn
    return reg

@special("Login")
def login(f, _):
    u = next((u for u in SEED["users"] if u["UserName"].lower() == f("UserName").lower()), None)
    if u is None or u["Password"] != f("Password"):
        return result(False, "Invalid user name or password")
    if u.get("Locked"):
        return result(False, "User %s is locked" % u["UserName"])
    token = uuid.uuid4().hex
    SESSIONS[token] = {"Token": token, "LdapID": u["LdapID"], "UserName": u["UserName"], "LangId": f("LangId") or "EN"}
    return result(True, "User %s signed in" % u["UserName"], dict(SESSIONS[token]))

@special("CheckSession", "CheckSessionUser", "Logout")
def sessions(f, method):
    if method == "CheckSessionUser":
        has = any(s["UserName"].lower() == f("UserName").lower() for s in SESSIONS.values())
        return result(True, "User %s has %s session" % (f("UserName"), "a live" if has else "no"), [{"UserName": f("UserName"), "HasSession": has}])
    s = SESSIONS.pop(f.token, None) if method == "Logout" else SESSIONS.get(f.token)
    if method == "Logout":
        return result(True, "User %s signed out" % s["UserName"] if s else "No live session for that token")
    return result(True, "Session is live", dict(s)) if s else result(False, "Session is not valid")

@special("CheckLicense")
def check_license(f, _):  # always refuses: no key, setting or switch can make it pass
    return result(False, "License check refused for client ID '%s': no licence is registered for this installation." % f("ClientID"))

@special("MessageAfterLogin", "GetMessageData")
def messages(f, method):
    if method == "MessageAfterLogin":
        return result(True, "Welcome message", msg_text("WELCOME", f("LangID") or "EN", f("UserName")))
    text = msg_text(f("MessageId"), f("LangId") or "EN", f("Params"))
    if text is None:
        return result(False, "Message %s not found" % f("MessageId"))
    return dict(result(True, text, {"type": "Info", "text": text}), message={"type": "Info", "text": text})

@special("GetDataFile", "GetMaxIdFile")
def files(f, method):
    if method == "GetMaxIdFile":
        return result(True, "Max Id of %s" % f("tbl"), [{"ID": max_id(rows(f("tbl")))}])
    found = [r for r in rows("SFILECATALOG") if str(ci_get(r, "FileName")) == f("FileName")]
    return result(bool(found), "%d file(s) named %s" % (len(found), f("FileName")), found)

@special("GetStore")
def get_store(f, _):
    if f("StoreName").upper() != "PDSBS0007":
        return do_echo(f)
    p = {k.lower(): v for k, v in criteria(f("Param")) or []}
    texts = [t for t in SEED["fieldTexts"] if t["TableName"].lower() == p.get("tablename", "").lower()]
    found = [{"FieldName": t["FieldName"], "ScreenCaption": t["ScreenCaption"]} for t in by_lang(texts, p.get("langid", "EN"))]
    return result(True, "%d field text(s) of %s" % (len(found), p.get("tablename", "")), found)

@special("CreateTable", "AlterTable", "GetTableStructure")
def table_structure(f, method):
    name, tbl = f("tableName"), rows("TableStructure")
    if method == "GetTableStructure":
        found = [r for r in tbl if str(r.get("TableName", "")).lower() == name.lower()]
        return result(True, "%d field(s) in %s" % (len(found), name), found)
    new = [dict(r, TableName=name) for r in as_json(f("dataStructure")) or [] if isinstance(r, dict)]
    tbl[:] = [r for r in tbl if str(r.get("TableName", "")).lower() != name.lower()] + new
    return result(True, "%s: %d field(s) of %s stored" % (method, len(new), name), new)

@special("GetFieldRefTxt")
def get_field_ref_txt(f, _):
    texts = [t for t in SEED["fieldTexts"] if not f("FieldName") or t["FieldName"].lower() == f("FieldName").lower()]
    keys = ("FieldName", "LangId", "ShortDescription", "HeaderTitle", "ScreenCaption")
    found = [{k: t[k] for k in keys} for t in by_lang(texts, f("LangId") or "EN")]
    return result(True, "%d field text(s)" % len(found), found)

@special("GetAllMenu", "GenerateHomeMenu", "GenerateMenu")
def menus(f, method):
    keys = ["MenuId", "MenuText", "MenuType", "IsMenuGroup"] if method == "GetAllMenu" else ["ParentId", "MenuType"]
    conds = [(k, f(k)) for k in keys if f(k) != ""] + ([("ParentId", "")] if method == "GenerateHomeMenu" else [])
    user = f("UserName").lower()
    pool = [m for m in SEED["menus"] if match(m, conds) and (not user or user in [u.lower() for u in m.get("Users", [user])])]
    found = by_lang(pool, f("LangId"))
    return result(True, "%d menu(s)" % len(found), found)

@special("GenerateWSCalender")
def generate_ws_calender(f, _):
    ws, country, year = f("WorkSchedule"), f("Country"), f("Year")
    a, b = ymd(f("StartDate"), year + "0101" if year else ""), ymd(f("EndDate"), year + "1231" if year else "")
    if not a or not b:
        return result(False, "StartDate and EndDate (or Year) are required")
    days = (to_date(a) + datetime.timedelta(days=i) for i in range((to_date(b) - to_date(a)).days + 1))
    new = [{"WorkSchedule": ws, "Country": country, "Date": d.strftime("%Y%m%d"), "Day": DAYS[d.weekday()]}
           for d in days if d.weekday() < 5]
    tbl = rows("WSCalender")
    tbl[:] = [r for r in tbl if (r.get("WorkSchedule"), r.get("Country")) != (ws, country)] + new
    return result(True, "%d work day(s) generated for %s/%s" % (len(new), ws, country), new)

@special("GetDateWorkDays", "GetPersonalWS")
def work_days(f, method):
    if method == "GetPersonalWS":
        if not f("Year").isdigit():
            return result(False, "Year is required")
        y = int(f("Year"))
        ends = [datetime.date(y + m // 12, m % 12 + 1, 1) - datetime.timedelta(days=1) for m in range(1, 13)]
        found = [{"EmpID": f("EmpID"), "Month": e.month, "WorkDays": count_workdays(e.replace(day=1), e)} for e in ends]
        return result(True, "Work days of %s in %d" % (f("EmpID"), y), found)
    a, b = ymd(f("keyDateStart")), ymd(f("keyDateEnd"))
    if not a or not b:
        return result(False, "keyDateStart and keyDateEnd are required")
    n = count_workdays(to_date(a), to_date(b))
    return result(True, "%d work day(s)" % n, [{"emp_id": f("emp_id"), "WorkDays": n}])

@special("GetReportCatalog", "GetReportParam", "GetContextMenuData")
def seed_rows(f, method):
    kind = {"getreportcatalog": "reportCatalog", "getreportparam": "reportParams"}.get(method.lower(), "contextMenus")
    conds = split(f)[2] if kind != "contextMenus" else [("ObjectClass", f("ObjectClass"))]
    found = [r for r in SEED[kind] if match(r, conds)]
    return result(True, "%d row(s) of %s" % (len(found), kind), found)

@special("GetPaySlipPassword")
def get_pay_slip_password(f, _):
    return result(True, "Pay slip password", [{"Hasil": f("EmployeeID") + "-" + f("Kode")[::-1]}])

@special("GetCalculatedCostTravel", "CalculateClaim")
def calculate(f, method):
    j = as_json(f("CostData", "Param"))
    items = j if is_rows(j) else next((v for v in j.values() if is_rows(v)), [j]) if isinstance(j, dict) else []

    def num(r, keys, default):
        v = next((ci_get(r, k) for k in keys if ci_get(r, k) not in (None, "")), None)
        try:
            return default if v is None else float(str(v).replace(",", ""))
        except ValueError:
            return 0.0
    total = sum(num(r, ("Amount", "Cost", "Price"), 0) * num(r, ("Qty", "Quantity"), 1) for r in items)
    total = int(total) if total == int(total) else round(total, 2)
    if method == "CalculateClaim":
        return result(True, "Claim of %s" % f("EmployeeID"), {"EmployeeID": f("EmployeeID"), "TotalClaim": total})
    return result(True, "Cost of %d item(s)" % len(items), {"TotalCost": total, "Items": len(items)})

@special("MassUpdateClaimStatus")
def mass_update_claim_status(f, _):
    ids = {str(ci_get(r, "ClaimID")) for r in as_json(f("data")) or [] if isinstance(r, dict)}
    changed = [r for r in rows("Claim") if str(ci_get(r, "ClaimID")) in ids]
    for r in changed:
        r["ClaimStatus"] = f("ClaimStatus")
    return result(True, "%d claim row(s) set to %s" % (len(changed), f("ClaimStatus")), changed)

@special("GetPlafon", "GetNowDate", "ExportMasterData", "ExportORMMDType")
def misc(f, method):
    if method == "GetPlafon":
        return do_echo(f)
    if method == "GetNowDate":
        return result(True, "Now", datetime.datetime.now().strftime("%Y-%m-%d %H:%M:%S"))
    tbl = rows(f("tableName"))  # exports: the rows as JSON text
    return result(True, "%d row(s) of %s" % (len(tbl), f("tableName")), json.dumps(tbl), len(tbl))

# ---- org tree (ORM.asmx); node id = ObjectClass + 8-digit ObjectID; dates yyyyMMdd
def find_obj(cls, oid):
    cls, oid = (oid[:-8], oid[-8:]) if len(oid) > 8 and not cls else (cls, oid)
    return next((o for o in ORG if o["ObjectID"] == oid and (not cls or o["ObjectClass"] == cls)), None)

def kids(cls, oid, d1, d2):  # oid "" -> the root objects
    return [o for o in ORG if o["ParentID"] == oid and (not oid or not cls or o["ParentClass"] == cls)
            and o["StartDate"] <= d2 and o["EndDate"] >= d1]

def descendants(o, d1="00000000", d2="99991231"):
    return [d for k in kids(o["ObjectClass"], o["ObjectID"], d1, d2) for d in [k] + descendants(k, d1, d2)]

def nodes(objs, d1, d2, what):
    found = [{"id": o["ObjectClass"] + o["ObjectID"], **{k: o.get(k, "") for k in NODE_KEYS},
              "leaf": not kids(o["ObjectClass"], o["ObjectID"], d1, d2), "HeadCount": o.get("HeadCount", 0),
              "Vacant": o.get("Vacant", 0)} for o in objs]
    return result(True, "%d %s" % (len(found), what), found)

@special("GetRelObjectTreeAsync", "GetRelObjectTreeAsyncMPP", "GetRelObjectTreeAsyncPeriode")
def rel_object_tree(f, method):
    d1 = ymd(f("KeyDate"), today())
    d2 = ymd(f("KeyDateEnd"), d1) if method.endswith("Periode") else d1
    return nodes(kids(f("ObjectClass"), f("ObjectID"), d1, d2), d1, d2, "child object(s)")

@special("GetObjectORM", "GetObjectORMMPP", "GetObjectORMPeriode")
def get_object_orm(f, _):
    d1, d2, o = ymd(f("StartDate"), today()), ymd(f("EndDate"), "99991231"), find_obj(f("ObjectClass"), f("ObjectID"))
    if o is None or o["StartDate"] > d2 or o["EndDate"] < d1:
        return result(False, "Object %s%s not found in %s-%s" % (f("ObjectClass"), f("ObjectID"), d1, d2), [])
    return nodes([o], d1, d2, "object")

@special("MPPHeadCount", "MPPVacant")
def mpp(f, method):
    d, o, what = ymd(f("now"), today()), find_obj(f("ObjectClass"), f("ObjectID")), method[3:]
    if o is None or o["StartDate"] > d or o["EndDate"] < d:
        return result(False, "Object %s%s not found on %s" % (f("ObjectClass"), f("ObjectID"), d), [])
    n = sum(x.get(what, 0) for x in [o] + descendants(o, d, d))
    return result(True, "%s of %s%s on %s: %d" % (what, o["ObjectClass"], o["ObjectID"], d, n),
                  [{"now": d, "ObjectClass": o["ObjectClass"], "ObjectID": o["ObjectID"], what: n}])

@special("GetCostCenter")
def get_cost_center(f, _):
    d, o = ymd(f("KeyDate"), today()), find_obj(f("ObjectClass"), f("ObjectID"))
    if o is None:
        return result(False, "Object %s%s not found" % (f("ObjectClass"), f("ObjectID")), [])
    one = f("IsOneLevel").lower() in ("true", "1", "yes", "x")
    pool = kids(o["ObjectClass"], o["ObjectID"], d, d) if one else descendants(o, d, d)
    return nodes([c for c in pool if c["ObjectClass"] == "CC"], d, d, "cost center(s)")

@special("AssignToObject", "DelimitObject")
def change_tree(f, method):
    o, p, name = find_obj(f("Class"), f("Obj")), find_obj(f("ParClass"), f("ParObj")), f("Class") + f("Obj")
    if method == "DelimitObject":
        d = ymd(f("DelimitDate"))
        if o is None or not d or d < o["StartDate"]:
            return result(False, "Cannot delimit %s at '%s'" % (name, f("DelimitDate")))
        o["EndDate"] = d
        return nodes([o], o["StartDate"], d, "object delimited at %s" % d)
    if o is None or p is None:
        return result(False, "Object %s or parent %s%s not found" % (name, f("ParClass"), f("ParObj")))
    if f("ParObjOld") and (o["ParentID"], o["ParentClass"]) != (f("ParObjOld"), f("ParClassOld") or o["ParentClass"]):
        return result(False, "Object %s is not under %s%s" % (name, f("ParClassOld"), f("ParObjOld")))
    if p is o or any(d is p for d in descendants(o)):
        return result(False, "Object %s cannot go under itself or its own descendant" % name)
    o.update(ParentClass=p["ObjectClass"], ParentID=p["ObjectID"])
    return nodes([o], o["StartDate"], o["EndDate"], "object moved under %s%s" % (p["ObjectClass"], p["ObjectID"]))

@special("GetORMAuth")
def get_orm_auth(f, _):
    s = SESSIONS.get(f.token)
    if s is None:
        return result(False, "Session is not valid", [])
    found = [{"ObjectID": a["ObjectID"]} for a in SEED["ormAuth"] if a["UserName"].lower() == s["UserName"].lower()
             and a["MenuID"].lower() == f("MenuID").lower() and (not f("ObjectClass") or a["ObjectClass"] == f("ObjectClass"))]
    return result(True, "%d authorised object(s) for %s" % (len(found), s["UserName"]), found)

@special("SearchByObject")
def search_by_object(f, _):
    d1, d2 = ymd(f("StartDate"), "00000000"), ymd(f("EndDate"), "99991231")
    desc, abbr, cls = f("ObjectDescription").lower(), f("Abbreviation").lower(), f("ObjectClassTarget") or f("ObjectClass")
    hits = [o for o in ORG if desc in o["text"].lower() and abbr in o["Abbreviation"].lower()
            and (not cls or o["ObjectClass"] == cls) and o["StartDate"] <= d2 and o["EndDate"] >= d1]
    found, total = page(nodes(hits, d1, d2, "")["data"], f)
    return result(True, "%d object(s) found" % total, found, total)

@special("GenerateItemChart", "downloadChart")
def chart(f, method):
    d1, d2 = ymd(f("StartDate"), today()), ymd(f("EndDate"), "99991231")
    items = []
    for t in [find_obj("", f("ObjectID"))] if f("ObjectID") else kids("", "", d1, d2):
        items += [{"id": t["ObjectClass"] + t["ObjectID"], "parent": "", "text": t["text"]}] if t else []
        items += [{"id": o["ObjectClass"] + o["ObjectID"], "parent": o["ParentClass"] + o["ParentID"], "text": o["text"]}
                  for o in (descendants(t, d1, d2) if t else [])]
    return result(True, "%d chart item(s)" % len(items), json.dumps(items) if method == "GenerateItemChart" else items, len(items))

# ---------------------------------------------------------------- dispatch and HTTP
def call(method, pairs):
    f, verb = Fields(pairs), verb_of(method)
    if method.lower() in SPECIAL:
        return SPECIAL[method.lower()](f, method)
    if verb == "Upload":
        return do_upload(f, method)
    verb, table = TABLES.get(method.lower(), (verb, table_of(method, f)))
    if verb in SAVE:
        return do_save(table, f, verb == "Update")
    for verbs, fn in ((GET, do_get), (DELETE, do_delete)):
        if verb in verbs:
            return fn(table, f)
    return do_echo(f)

def make_pdf(lines):
    """A one-page PDF (Helvetica text lines) with a correct xref table."""
    esc = lambda s: s.replace("\\", "\\\\").replace("(", "\\(").replace(")", "\\)")[:95]  # noqa: E731
    content = ("BT /F1 12 Tf 50 800 Td 16 TL\n" + "".join("(%s) Tj T*\n" % esc(l) for l in lines[:48]) + "ET").encode("latin-1", "replace")
    objs = [b"<< /Type /Catalog /Pages 2 0 R >>", b"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            b"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            b"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            b"<< /Length %d >>\nstream\n" % len(content) + content + b"\nendstream"]
    out, offsets = bytearray(b"%PDF-1.4\n%\xe2\xe3\xcf\xd3\n"), []
    for i, o in enumerate(objs, 1):
        offsets.append(len(out))
        out += b"%d 0 obj\n" % i + o + b"\nendobj\n"
    xref = len(out)
    out += b"xref\n0 %d\n0000000000 65535 f \n" % (len(objs) + 1) + b"".join(b"%010d 00000 n \n" % o for o in offsets)
    return bytes(out + b"trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n" % (len(objs) + 1, xref))

class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.route("")

    def do_POST(self):
        self.route(self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace"))

    def send(self, code, body, ctype, headers=()):
        self.send_response(code)
        for k, v in (("Content-Type", ctype), ("Content-Length", str(len(body)))) + tuple(headers):
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(body)

    def route(self, body):
        url = urlsplit(self.path)
        parts = [p for p in url.path.split("/") if p]
        low = [p.lower() for p in parts]
        if any(p.startswith("reportserver") for p in low):
            return self.report(url.query)
        if len(parts) >= 2 and low[-2].endswith(".asmx"):
            with LOCK:
                try:
                    res = call(parts[-1], parse_form(body if self.command == "POST" else url.query))
                except Exception as e:  # an answer the web tier can show, not a stack trace
                    res = result(False, "%s failed: %s" % (parts[-1], e))
            xml = '<?xml version="1.0" encoding="utf-8"?>\n<string xmlns="http://tempuri.org/">%s</string>' % html.escape(json.dumps(res), quote=False)
            return self.send(200, xml.encode("utf-8"), "text/xml; charset=utf-8")
        if "api" in low and len(parts) >= low.index("api") + 3:
            ctl, meth = parts[low.index("api") + 1], "/".join(parts[low.index("api") + 2:])
            res = result(True, "Echo of %s/%s" % (ctl, meth), {"controller": ctl, "method": meth, "parameter": body})
            return self.send(200, json.dumps(res).encode("utf-8"), "application/json; charset=utf-8")
        self.send(404, ("Not found: %s\n" % url.path).encode("utf-8"), "text/plain; charset=utf-8")

    def report(self, query):
        auth, want = self.headers.get("Authorization", ""), "%s:%s" % (SETTINGS["reportUser"], SETTINGS["reportPassword"])
        try:
            ok = auth[:6].lower() == "basic " and base64.b64decode(auth[6:].strip()).decode("utf-8") == want
        except ValueError:
            ok = False
        if not ok:
            return self.send(401, b"401 Unauthorized: report server credentials required\n", "text/plain; charset=utf-8",
                             [("WWW-Authenticate", 'Basic realm="ReportServer"')])
        items = [i for i in query.split("&") if i]
        path = unquote_plus(items.pop(0)) if items and "=" not in items[0] else ""
        fmt, params = "HTML4.0", []
        for k, _, v in (i.partition("=") for i in items):
            k, v = unquote_plus(k), unquote_plus(v)
            if k.lower() == "rs:format":
                fmt = v
            elif not k.lower().startswith(("rs:", "rc:")):
                params.append((k, v))
        if not path:
            return self.send(400, b"No report path given\n", "text/plain; charset=utf-8")
        if fmt.upper() == "PDF":
            return self.send(200, make_pdf(["Report " + path, ""] + ["%s = %s" % p for p in params]), "application/pdf")
        cells = "".join("<tr><td>%s</td><td>%s</td></tr>" % (html.escape(k), html.escape(v)) for k, v in params)
        self.send(200, ("<html><body><h1>%s</h1><table>%s</table></body></html>" % (html.escape(path), cells)).encode("utf-8"),
                  "text/html; charset=utf-8")

if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else int(SETTINGS["port"])
    server = ThreadingHTTPServer((SETTINGS["host"], port), Handler)
    print("PriveBex service tier stand-in on http://%s:%d/" % (SETTINGS["host"], port), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
