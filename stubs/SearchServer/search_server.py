#!/usr/bin/env python3
# Stand-in for the Azure Cognitive Search service: an HTTPS server on 127.0.0.1 that keeps index
# definitions, aliases and documents in memory and answers the REST calls that the .NET client
# Azure.Search.Documents 11.5 makes (any api-version is accepted), plus the older
# GET /indexes/NAME/docs/autocomplete call. Search is plain but real: analysed tokens (lowercased
# words, split as Lucene's standard analyzer splits them), the simple and full (Lucene) query
# syntaxes, OData $filter and $orderby, facets, highlights, scoring-profile text weights and
# tag/distance functions, suggesters and autocomplete. Nothing is persisted.
#
# Usage: python3 search_server.py --port PORT --key KEY --cert CERT.pem --keyfile KEY.pem
# The client reaches it with service name "127" and DNS suffix "0.0.1:PORT".

import argparse
import datetime as dt
import functools
import json
import math
import re
import ssl
import sys
import threading
import traceback
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

LOCK = threading.RLock()
INDEXES = {}  # name -> {"def": definition, "docs": {key: document}, "etag": etag}
ALIASES = {}  # name -> {"name": ..., "indexes": [index], "@odata.etag": etag}
COUNTER = [0]
API_KEY = None
SERVICE = "127"


class ApiError(Exception):
    def __init__(self, status, code, message):
        super().__init__(message)
        self.status, self.code, self.message = status, code, message


def bad(message, code="InvalidRequestParameter"):
    return ApiError(400, code, message)


def new_etag():
    COUNTER[0] += 1
    return '"0x8DC%011X"' % COUNTER[0]


def split_list(value):
    if isinstance(value, list):
        return [v.strip() for v in value if v.strip()]
    return [v.strip() for v in (value or "").split(",") if v.strip()]


# ---------------------------------------------------------------- fields, values, documents

TYPES = {"Edm.String", "Edm.Int32", "Edm.Int64", "Edm.Double", "Edm.Single", "Edm.Boolean",
         "Edm.DateTimeOffset", "Edm.GeographyPoint", "Edm.ComplexType"}
NUMERIC = {"Edm.Int32", "Edm.Int64", "Edm.Double", "Edm.Single", "num"}
NAME_RE = re.compile(r"^[a-z0-9][a-z0-9-]{0,127}$")
FIELD_RE = re.compile(r"^[A-Za-z][A-Za-z0-9_]{0,127}$")
KEY_RE = re.compile(r"^[A-Za-z0-9_=-]{1,1024}$")
WORD = re.compile(r"\w+(?:['\u2019.]\w+)*")  # as the standard tokenizer: o'neil, 3.14
DT_RE = re.compile(r"^(\d{4})-(\d{2})-(\d{2})(?:T(\d{2}):(\d{2})(?::(\d{2})(?:\.(\d+))?)?)?"
                   r"(Z|[+-]\d{2}:?\d{2})?$", re.I)


def base_type(t):
    return t[11:-1] if t.startswith("Collection(") else t


def is_coll(t):
    return t.startswith("Collection(")


def tokens(text):
    return [m.group().lower() for m in WORD.finditer(text)]


def parse_dt(s):
    m = DT_RE.match(s.strip()) if isinstance(s, str) else None
    if not m:
        return None
    y, mo, d, h, mi, se, frac, tz = m.groups()
    try:
        v = dt.datetime(int(y), int(mo), int(d), int(h or 0), int(mi or 0), int(se or 0),
                        int((frac or "0")[:6].ljust(6, "0")), tzinfo=dt.timezone.utc)
    except ValueError:
        return None
    if tz and tz.upper() != "Z":
        sign = 1 if tz[0] == "+" else -1
        v -= sign * dt.timedelta(hours=int(tz[1:3]), minutes=int(tz[-2:]))
    return v


def fmt_dt(v):
    s = v.strftime("%Y-%m-%dT%H:%M:%S")
    return s + (".%03dZ" % (v.microsecond // 1000) if v.microsecond else "Z")


def normalize_fields(fields):
    seen = set()
    for f in fields:
        name, t = f.get("name"), f.get("type") or ""
        if not name or not FIELD_RE.match(name) or name.startswith("azureSearch"):
            raise bad("Invalid field name '%s'." % name)
        if name in seen:
            raise bad("The field name '%s' is used more than once." % name)
        seen.add(name)
        bt = base_type(t)
        if bt not in TYPES:
            raise bad("The type '%s' of field '%s' is not supported." % (t, name))
        if bt == "Edm.ComplexType":
            normalize_fields(f.get("fields") or [])
            continue
        defaults = {"key": False, "retrievable": True, "searchable": bt == "Edm.String",
                    "filterable": True, "sortable": not is_coll(t),
                    "facetable": bt != "Edm.GeographyPoint"}
        for k, v in defaults.items():
            if f.get(k) is None:
                f[k] = v
        if f["searchable"] and bt != "Edm.String":
            raise bad("Field '%s' of type '%s' cannot be searchable." % (name, t))
        if f["sortable"] and is_coll(t):
            raise bad("Field '%s' is a collection and cannot be sortable." % name)
        if f["facetable"] and bt == "Edm.GeographyPoint":
            raise bad("Field '%s' of type Edm.GeographyPoint cannot be facetable." % name)
        f.setdefault("synonymMaps", [])


def all_paths(fields, prefix=""):
    for f in fields:
        yield prefix + f["name"], f
        if base_type(f["type"]) == "Edm.ComplexType":
            yield from all_paths(f.get("fields") or [], prefix + f["name"] + "/")


def leaf_map(d):
    return {p: f for p, f in all_paths(d["fields"]) if base_type(f["type"]) != "Edm.ComplexType"}


def values_at(doc, path):
    vals = [doc]
    for part in path.split("/"):
        nxt = []
        for v in vals:
            for x in (v if isinstance(v, list) else [v]):
                if isinstance(x, dict) and x.get(part) is not None:
                    nxt.append(x[part])
        vals = nxt
    out = []
    for v in vals:
        out.extend(v if isinstance(v, list) else [v])
    return out


def check_scalar(f, bt, v, path):
    if bt == "Edm.ComplexType":
        if not isinstance(v, dict):
            raise bad("A JSON object was expected for field '%s'." % path)
        return clean_doc(f.get("fields") or [], v, path + "/")
    if bt in ("Edm.Double", "Edm.Single") and v in ("NaN", "INF", "-INF"):
        return v
    ok = {"Edm.String": isinstance(v, str),
          "Edm.Int32": type(v) is int and -2 ** 31 <= v < 2 ** 31,
          "Edm.Int64": type(v) is int,
          "Edm.Double": type(v) in (int, float), "Edm.Single": type(v) in (int, float),
          "Edm.Boolean": type(v) is bool,
          "Edm.DateTimeOffset": parse_dt(v) is not None,
          "Edm.GeographyPoint": isinstance(v, dict) and v.get("type") == "Point"
          and isinstance(v.get("coordinates"), list) and len(v["coordinates"]) == 2
          and all(type(c) in (int, float) for c in v["coordinates"])}[bt]
    if not ok:
        raise bad("The request is invalid. Details: Cannot convert the literal '%s' to the expected "
                  "type '%s' of field '%s'." % (json.dumps(v), bt, path))
    if bt == "Edm.DateTimeOffset":
        return fmt_dt(parse_dt(v))
    if bt == "Edm.GeographyPoint":
        return {"type": "Point", "coordinates": [float(c) for c in v["coordinates"]],
                "crs": {"type": "name", "properties": {"name": "EPSG:4326"}}}
    if bt == "Edm.Double":
        return float(v)
    return v


def clean_doc(fields, doc, prefix=""):
    byname = {f["name"]: f for f in fields}
    out = {}
    for k, v in doc.items():
        if k.startswith("@search.") or k.startswith("@odata."):
            continue
        f = byname.get(k)
        if f is None:
            raise bad("The request is invalid. Details: The property '%s%s' does not exist on type "
                      "'search.documentFields'. Make sure to only use property names that are "
                      "defined by the type." % (prefix, k))
        bt = base_type(f["type"])
        if v is None:
            out[k] = None
        elif is_coll(f["type"]):
            if not isinstance(v, list):
                raise bad("A JSON array was expected for field '%s%s'." % (prefix, k))
            out[k] = [check_scalar(f, bt, x, prefix + k) for x in v]
        else:
            out[k] = check_scalar(f, bt, v, prefix + k)
    return out


def typed(value, t):
    """A stored value as filters and sorting compare it."""
    if value is None:
        return None
    if is_coll(t):
        return [typed(v, base_type(t)) for v in value]
    if t == "Edm.DateTimeOffset":
        return parse_dt(value)
    if t == "Edm.GeographyPoint":
        return tuple(value["coordinates"])
    if t in ("Edm.Double", "Edm.Single") and isinstance(value, str):
        return {"NaN": math.nan, "INF": math.inf, "-INF": -math.inf}[value]
    return value


def km(a, b):
    (lng1, lat1), (lng2, lat2) = a, b
    p1, p2 = math.radians(lat1), math.radians(lat2)
    h = (math.sin((p2 - p1) / 2) ** 2
         + math.cos(p1) * math.cos(p2) * math.sin(math.radians(lng2 - lng1) / 2) ** 2)
    return 2 * 6371.0 * math.asin(min(1.0, math.sqrt(h)))


def in_polygon(pt, poly):
    x, y, inside = pt[0], pt[1], False
    for (x1, y1), (x2, y2) in zip(poly, poly[1:] + poly[:1]):
        if (y1 > y) != (y2 > y) and x < (x2 - x1) * (y - y1) / (y2 - y1) + x1:
            inside = not inside
    return inside


# ---------------------------------------------------------------- search text

def lex_query(s, full):
    out, i, n = [], 0, len(s)
    stop = set(' \t\r\n()"') | (set(":^~") if full else set("|+"))
    while i < n:
        c = s[i]
        if c.isspace():
            i += 1
        elif c in "()":
            out.append((c, None))
            i += 1
        elif c == '"':
            j, buf = i + 1, []
            while j < n and s[j] != '"':
                if s[j] == "\\" and j + 1 < n:
                    j += 1
                buf.append(s[j])
                j += 1
            if j >= n and full:
                raise bad("Failed to parse query string at line 1, column %d." % (i + 1))
            out.append(("PHRASE", "".join(buf)))
            i = j + 1
        elif full and s.startswith(("&&", "||"), i):
            out.append(("AND" if c == "&" else "OR", None))
            i += 2
        elif c in "|+" and not (full and c == "|"):
            out.append(("OR" if c == "|" else "AND", None))
            i += 1
        elif c == "-" or (full and c == "!"):
            out.append(("NOT", None))
            i += 1
        elif full and c == "/":
            j, buf = i + 1, []
            while j < n and s[j] != "/":
                if s[j] == "\\" and j + 1 < n:
                    buf.append(s[j])
                    j += 1
                buf.append(s[j])
                j += 1
            if j >= n:
                raise bad("Failed to parse query string at line 1, column %d." % (i + 1))
            out.append(("REGEX", "".join(buf)))
            i = j + 1
        else:
            chars = []  # (char, is_wildcard)
            while i < n and s[i] not in stop:
                if s[i] == "\\" and i + 1 < n:
                    chars.append((s[i + 1], False))
                    i += 2
                else:
                    chars.append((s[i], s[i] in "*?" and (full or s[i] == "*")))
                    i += 1
            word = "".join(ch for ch, _ in chars)
            if full and word in ("AND", "OR", "NOT") and not any(w for _, w in chars):
                out.append((word, None))
            elif full and i < n and s[i] == ":":
                out.append(("FIELD", word))
                i += 1
            else:
                fuzzy = None
                while full and i < n and s[i] in "^~":
                    op, j = s[i], i + 1
                    while j < n and (s[j].isdigit() or s[j] == "."):
                        j += 1
                    if op == "~":
                        fuzzy = int(float(s[i + 1:j])) if s[i + 1:j].strip(".") else 2
                    i = j
                if chars:
                    out.append(("WORD", (chars, fuzzy)))
    return out


def edits(a, b):
    prev = list(range(len(b) + 1))
    for i, ca in enumerate(a, 1):
        cur = [i]
        for j, cb in enumerate(b, 1):
            cur.append(min(prev[j] + 1, cur[j - 1] + 1, prev[j - 1] + (ca != cb)))
        prev = cur
    return prev[-1]


class QueryParser:
    def __init__(self, text, full, mode_all, searchable):
        self.toks, self.i = lex_query(text, full), 0
        self.full, self.default = full, "and" if mode_all else "or"
        self.searchable = searchable

    def parse(self):
        node = self.seq(None)
        while self.i < len(self.toks):  # a stray ")"
            if self.full:
                raise bad("Failed to parse query string: unbalanced parentheses.")
            self.i += 1
            more = self.seq(None)
            node = more if node is None else node if more is None else (self.default, [node, more])
        return node

    def seq(self, field):
        groups, pending = [[]], None
        while self.i < len(self.toks) and self.toks[self.i][0] != ")":
            kind = self.toks[self.i][0]
            if kind in ("AND", "OR"):
                if self.full and groups == [[]]:  # the full syntax needs a clause before AND/OR
                    raise bad("Failed to parse query string: nothing before '%s'." % kind)
                pending = kind.lower()
                self.i += 1
                continue
            node = self.unary(field)
            op, pending = pending or self.default, None
            if node is None:
                continue
            if op == "or" and groups[-1]:
                groups.append([])
            groups[-1].append(node)
        ors = [g[0] if len(g) == 1 else ("and", g) for g in groups if g]
        return None if not ors else ors[0] if len(ors) == 1 else ("or", ors)

    def unary(self, field):
        kind, val = self.toks[self.i]
        self.i += 1
        if kind == "NOT":
            if self.i >= len(self.toks) or self.toks[self.i][0] in (")", "AND", "OR"):
                return None
            inner = self.unary(field)
            return None if inner is None else ("not", inner)
        if kind == "(":
            node = self.seq(field)
            if self.i < len(self.toks):
                self.i += 1
            elif self.full:
                raise bad("Failed to parse query string: missing ')'.")
            return node
        if kind == "FIELD":
            if val not in self.searchable:
                raise bad("Field '%s' is not searchable or does not exist in the index." % val)
            if self.i >= len(self.toks) or self.toks[self.i][0] in (")", "AND", "OR"):
                raise bad("Failed to parse query string: nothing follows '%s:'." % val)
            return self.unary(val)
        if kind == "PHRASE":
            toks = tokens(val)
            if len(toks) == 1:
                return ("term", field, toks[0].__eq__)
            return ("phrase", field, toks) if toks else None
        if kind == "REGEX":
            try:
                rx = re.compile(val, re.I)
            except re.error:
                raise bad("Failed to parse query string: invalid regular expression '/%s/'." % val)
            return ("term", field, rx.fullmatch)
        chars, fuzzy = val
        wild = [k for k, (_, w) in enumerate(chars) if w]
        text = "".join(ch for ch, _ in chars)
        if not wild:
            toks = tokens(text)
            if fuzzy is not None and len(toks) == 1:
                return ("term", field, lambda t, w=toks[0], d=fuzzy: edits(t, w) <= d)
            nodes = [("term", field, t.__eq__) for t in toks]
            return None if not nodes else nodes[0] if len(nodes) == 1 else (self.default, nodes)
        if wild == [len(chars) - 1] and chars[-1][0] == "*":
            return ("term", field, lambda t, p=text[:-1].lower(): t.startswith(p))
        rx = "".join((".*" if ch == "*" else ".") if w else re.escape(ch.lower()) for ch, w in chars)
        return ("term", field, re.compile(rx).fullmatch)


def doc_tokens(doc, paths):
    return {p: [tokens(v) for v in values_at(doc, p) if isinstance(v, str)] for p in paths}


def evaluate(node, toks, scope, weights):
    """Returns (matched, score, {field: matched tokens}) for one document."""
    kind = node[0]
    if kind in ("term", "phrase"):
        score, hits = 0.0, {}
        for path in ([node[1]] if node[1] else scope):
            tf = 0
            for vt in toks.get(path, ()):
                if kind == "term":
                    found = [t for t in vt if node[2](t)]
                else:
                    k = len(node[2])
                    found = node[2] * sum(1 for j in range(len(vt) - k + 1) if vt[j:j + k] == node[2])
                if found:
                    tf += len(found)
                    hits.setdefault(path, set()).update(found)
            if tf:
                score += weights.get(path, 1.0) * (1.0 + math.log(tf))
        return bool(hits), score, hits
    if kind == "not":
        return not evaluate(node[1], toks, scope, weights)[0], 0.0, {}
    parts = [evaluate(n, toks, scope, weights) for n in node[1]]
    matched = all(p[0] for p in parts) if kind == "and" else any(p[0] for p in parts)
    hits = {}
    for m, _, h in parts:
        for k, v in (h.items() if m else ()):
            hits.setdefault(k, set()).update(v)
    return matched, sum(p[1] for p in parts if p[0]), hits


def compile_search(text, full, mode_all, d, scope_text=None):
    """Returns (node or "*", scope, searchable)."""
    searchable = [p for p, f in leaf_map(d).items() if f.get("searchable")]
    scope = split_list(scope_text) or searchable
    for p in scope:
        if p not in searchable:
            raise bad("Field '%s' is not searchable or does not exist in the index." % p)
    if not text or text.strip() in ("", "*"):
        return "*", scope, searchable
    return QueryParser(text, full, mode_all, searchable).parse(), scope, searchable


def match_doc(q, doc, weights):
    node, scope, searchable = q
    if node == "*":
        return True, 1.0, {}
    if node is None:
        return False, 0.0, {}
    return evaluate(node, doc_tokens(doc, searchable), scope, weights)


# ---------------------------------------------------------------- OData $filter and $orderby

FTOK = re.compile(r"""\s*(?:
    (?P<geo>geography'(?:[^']|'')*')
  | (?P<str>'(?:[^']|'')*')
  | (?P<dt>\d{4}-\d{2}-\d{2}T\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?(?:Z|[+-]\d{2}:\d{2}))
  | (?P<num>-?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)(?![\w.])
  | (?P<id>[A-Za-z_][\w.]*)
  | (?P<p>[(),:/])
)""", re.X | re.I)
COMPARE = {"eq", "ne", "gt", "ge", "lt", "le"}


class FilterParser:
    def __init__(self, text, d, purpose):
        self.text, self.d, self.purpose, self.vars = text, d, purpose, {}
        self.toks, pos = [], 0
        while pos < len(text):
            if not text[pos:].strip():
                break
            m = FTOK.match(text, pos)
            if not m:
                raise self.error(pos)
            kind = m.lastgroup
            self.toks.append((kind, m.group(kind), m.start(kind)))
            pos = m.end()
        self.i = 0

    def error(self, pos=None, why="syntax error"):
        if pos is None:
            pos = self.toks[self.i][2] if self.i < len(self.toks) else len(self.text)
        what = "$filter" if self.purpose == "filter" else "$orderby"
        return bad("Invalid expression: %s at position %d in '%s'.\r\nParameter name: %s"
                   % (why, pos, self.text, what))

    def peek(self, kind=None, value=None):
        if self.i >= len(self.toks):
            return False
        k, v, _ = self.toks[self.i]
        return (kind is None or k == kind) and (value is None or v.lower() == value)

    def take(self, kind, value=None):
        if not self.peek(kind, value):
            raise self.error()
        self.i += 1
        return self.toks[self.i - 1][1]

    def parse_filter(self):
        node = self.expr()
        if self.i < len(self.toks):
            raise self.error()
        if node[-1] != "Edm.Boolean":
            raise self.error(0, "the expression is not a boolean expression")
        return node

    def parse_orderby(self):
        items = []
        while True:
            node = self.primary()
            if node[0] == "path" and (is_coll(node[-1]) or node[-1] in ("Edm.ComplexType",
                                                                       "Edm.GeographyPoint")):
                raise self.error(None, "field '%s' cannot be sorted on" % "/".join(node[2]))
            if node[0] not in ("path", "geo.distance", "search.score"):
                raise self.error(None, "only fields, geo.distance and search.score can be sorted on")
            desc = False
            if self.peek("id", "asc") or self.peek("id", "desc"):
                desc = self.take("id").lower() == "desc"
            items.append((node, desc))
            if self.i >= len(self.toks):
                return items
            self.take("p", ",")

    def expr(self):
        node = self.conj()
        while self.peek("id", "or"):
            self.i += 1
            node = ("or", node, self.bool(self.conj()), "Edm.Boolean")
        return node

    def conj(self):
        node = self.unary()
        while self.peek("id", "and"):
            self.i += 1
            node = ("and", self.bool(node), self.bool(self.unary()), "Edm.Boolean")
        return node

    def bool(self, node):
        if node[-1] != "Edm.Boolean":
            raise self.error(None, "a boolean expression was expected")
        return node

    def unary(self):
        if self.peek("id", "not"):
            self.i += 1
            return ("not", self.bool(self.unary()), "Edm.Boolean")
        left = self.primary()
        if self.peek("id") and self.toks[self.i][1].lower() in COMPARE:
            op = self.take("id").lower()
            right = self.primary()
            kinds = {left[-1], right[-1]} - {"null"}
            if any(is_coll(k) or k in ("Edm.ComplexType", "Edm.GeographyPoint") for k in kinds):
                raise self.error(None, "collections, complex and geography values cannot be "
                                       "compared; use any/all or geo.distance")
            if len(kinds) == 2 and not kinds <= NUMERIC:
                raise self.error(None, "cannot compare %s with %s" % tuple(sorted(kinds)))
            if op not in ("eq", "ne") and "Edm.Boolean" in kinds:
                raise self.error(None, "booleans support only eq and ne")
            return ("cmp", op, left, right, "Edm.Boolean")
        return left

    def field(self, parts, var):
        if var:
            f, t = self.vars[var]
            parts = parts[1:]
        else:
            f, t = {"fields": self.d["fields"]}, "Edm.ComplexType"
        for k, part in enumerate(parts):
            if base_type(t) != "Edm.ComplexType" or (is_coll(t) and (k or not var)):
                raise self.error(None, "'%s' cannot be navigated; use any/all" % "/".join(parts))
            f = next((x for x in f.get("fields") or [] if x["name"] == part), None)
            if f is None:
                raise self.error(None, "Could not find a property named '%s' on type "
                                       "'search.document'" % part)
            t = f["type"]
        if parts and self.purpose in ("filter", "sort") and base_type(t) != "Edm.ComplexType":
            attr = "filterable" if self.purpose == "filter" else "sortable"
            if not f.get(attr):
                raise self.error(None, "the field '%s' is not %s" % ("/".join(parts), attr))
        return t

    def primary(self):
        if self.i >= len(self.toks):
            raise self.error()
        kind, val, pos = self.toks[self.i]
        self.i += 1
        if kind == "p" and val == "(":
            node = self.expr()
            self.take("p", ")")
            return node
        if kind == "str":
            return ("lit", val[1:-1].replace("''", "'"), "Edm.String")
        if kind == "num":
            return ("lit", float(val) if re.search(r"[.eE]", val) else int(val), "num")
        if kind == "dt":
            return ("lit", parse_dt(val), "Edm.DateTimeOffset")
        if kind == "geo":
            return self.geo_literal(val[10:-1].replace("''", "'"), pos)
        if kind != "id":
            raise self.error(pos)
        low = val.lower()
        if low in ("true", "false"):
            return ("lit", low == "true", "Edm.Boolean")
        if low == "null":
            return ("lit", None, "null")
        if val in ("INF", "NaN"):
            return ("lit", float(val.lower()), "num")
        if self.peek("p", "("):
            return self.function(low, pos)
        parts = [val]
        while self.peek("p", "/"):
            self.i += 1
            name = self.take("id")
            if name in ("any", "all") and self.peek("p", "("):
                return self.lambda_(name, parts)
            parts.append(name)
        var = parts[0] if parts[0] in self.vars else None
        return ("path", var, parts, self.field(parts, var))

    def geo_literal(self, text, pos):
        num = r"\s*(-?[\d.]+(?:[eE][+-]?\d+)?)\s+(-?[\d.]+(?:[eE][+-]?\d+)?)\s*"
        m = re.match(r"(?i)^\s*POINT\s*\(%s\)\s*$" % num, text)
        if m:
            return ("lit", (float(m.group(1)), float(m.group(2))), "Edm.GeographyPoint")
        m = re.match(r"(?i)^\s*POLYGON\s*\(\((.*)\)\)\s*$", text)
        if m:
            pts = [re.fullmatch(num, p) for p in m.group(1).split(",")]
            if all(pts) and len(pts) >= 4:
                return ("lit", [(float(p.group(1)), float(p.group(2))) for p in pts], "polygon")
        raise self.error(pos, "invalid geography literal")

    def function(self, name, pos):
        self.take("p", "(")
        args = []
        while not self.peek("p", ")"):
            args.append(self.expr())
            if not self.peek("p", ")"):
                self.take("p", ",")
        self.take("p", ")")
        kinds = [a[-1] for a in args]
        if name == "search.score" and not args and self.purpose == "sort":
            return ("search.score", "num")
        if name == "geo.distance" and sorted(kinds) == ["Edm.GeographyPoint"] * 2:
            return ("geo.distance", args[0], args[1], "num")
        if name == "geo.intersects" and kinds == ["Edm.GeographyPoint", "polygon"]:
            return ("geo.intersects", args[0], args[1], "Edm.Boolean")
        if (name == "search.in" and len(args) in (2, 3) and args[0][0] == "path"
                and kinds[1:] == ["Edm.String"] * (len(args) - 1)):
            delims = args[2][1] if len(args) == 3 else " ,"
            values = [v for v in re.split("[%s]" % re.escape(delims), args[1][1]) if v]
            return ("search.in", args[0], set(values), "Edm.Boolean")
        if (name in ("search.ismatch", "search.ismatchscoring") and 1 <= len(args) <= 4
                and all(a[0] == "lit" and a[-1] == "Edm.String" for a in args)):
            a = [x[1] for x in args] + [None] * (4 - len(args))
            q = compile_search(a[0], (a[2] or "simple").lower() == "full",
                               (a[3] or "any").lower() == "all", self.d, a[1])
            return ("search.ismatch", q, "Edm.Boolean")
        raise self.error(pos, "unknown function or wrong arguments for '%s'" % name)

    def lambda_(self, op, parts):
        var = parts[0] if parts[0] in self.vars else None
        t = self.field(parts, var)
        if not is_coll(t):
            raise self.error(None, "any/all can only be used on collections")
        path = ("path", var, parts, t)
        self.take("p", "(")
        if op == "any" and self.peek("p", ")"):
            self.i += 1
            return ("any()", path, "Edm.Boolean")
        name = self.take("id")
        self.take("p", ":")
        f = self.d
        for p in parts[1:] if var else parts:
            f = next(x for x in f["fields"] if x["name"] == p)
        self.vars[name] = (dict(f, type=base_type(t)), base_type(t))
        body = self.bool(self.expr())
        del self.vars[name]
        self.take("p", ")")
        return ("lambda", op, path, name, body, "Edm.Boolean")


def raw_values(node, env):
    _, var, parts, _ = node
    if not var:
        return values_at(env["@doc"], "/".join(parts))
    if len(parts) == 1:
        return env[var] if isinstance(env[var], list) else [env[var]]
    return values_at(env[var], "/".join(parts[1:]))


def ev(node, env):
    kind = node[0]
    if kind == "lit":
        return node[1]
    if kind == "path":
        t, vals = node[3], raw_values(node, env)
        if is_coll(t):
            return [typed(v, base_type(t)) for v in vals]
        return typed(vals[0], t) if vals else None
    if kind == "and":
        return bool(ev(node[1], env)) and bool(ev(node[2], env))
    if kind == "or":
        return bool(ev(node[1], env)) or bool(ev(node[2], env))
    if kind == "not":
        return not ev(node[1], env)
    if kind == "cmp":
        a, b, op = ev(node[2], env), ev(node[3], env), node[1]
        if op in ("eq", "ne"):
            return (a == b) == (op == "eq")
        if a is None or b is None:
            return False
        return {"gt": a > b, "ge": a >= b, "lt": a < b, "le": a <= b}[op]
    if kind == "geo.distance":
        a, b = ev(node[1], env), ev(node[2], env)
        return None if a is None or b is None else km(a, b)
    if kind == "geo.intersects":
        a = ev(node[1], env)
        return a is not None and in_polygon(a, node[2][1])
    if kind == "search.in":
        return ev(node[1], env) in node[2]
    if kind == "search.ismatch":
        return match_doc(node[1], env["@doc"], {})[0]
    if kind == "search.score":
        return env["@score"]
    if kind == "any()":
        return bool(ev(node[1], env))
    if kind == "lambda":
        _, op, path, var, body, _ = node
        test = (bool(ev(body, dict(env, **{var: x}))) for x in raw_values(path, env))
        return any(test) if op == "any" else all(test)
    raise ValueError(kind)


# ---------------------------------------------------------------- index operations

def check_index(d, name):
    if not isinstance(d, dict):
        raise bad("The request is invalid. Details: index : A JSON object was expected.")
    d["name"] = d.get("name") or name
    if name and d["name"] != name:
        raise bad("The index name '%s' in the body does not match '%s' in the URL." % (d["name"], name))
    if not NAME_RE.match(d["name"]) or d["name"].endswith("-"):
        raise bad("Index name must only contain lowercase letters, digits or dashes, cannot start "
                  "or end with dashes and is limited to 128 characters.")
    if not d.get("fields"):
        raise bad("The request is invalid. Details: index.fields : At least one field is required.")
    normalize_fields(d["fields"])
    keys = [f for f in d["fields"] if f.get("key")]
    if len(keys) != 1 or keys[0]["type"] != "Edm.String":
        raise bad("The index must have exactly one key field, of type Edm.String.")
    fmap = leaf_map(d)
    for k in ("scoringProfiles", "suggesters", "analyzers", "tokenizers", "tokenFilters",
              "charFilters", "normalizers"):
        d[k] = d.get(k) or []
    names = set()
    for sp in d["scoringProfiles"]:
        names.add(sp.get("name"))
        for fname in ((sp.get("text") or {}).get("weights") or {}):
            if not fmap.get(fname, {}).get("searchable"):
                raise bad("Scoring profile '%s' weights field '%s', which is not a searchable "
                          "field of the index." % (sp.get("name"), fname))
        for fn in sp.get("functions") or []:
            if fn.get("fieldName") not in fmap:
                raise bad("Scoring profile '%s' uses the unknown field '%s'."
                          % (sp.get("name"), fn.get("fieldName")))
    if d.get("defaultScoringProfile") and d["defaultScoringProfile"] not in names:
        raise bad("The default scoring profile '%s' is not defined in the index."
                  % d["defaultScoringProfile"])
    for sg in d["suggesters"]:
        sg.setdefault("searchMode", "analyzingInfixMatching")
        for fname in sg.get("sourceFields") or []:
            f = fmap.get(fname)
            if not f or base_type(f["type"]) != "Edm.String" or not f.get("searchable"):
                raise bad("Suggester '%s' uses field '%s', which is not a searchable string field "
                          "of the index." % (sg.get("name"), fname))
    return d


def index_out(ix):
    return dict(ix["def"], **{"@odata.etag": ix["etag"]})


def get_index(name):
    if name not in INDEXES:
        raise ApiError(404, "ResourceNotFound", "No index with the name '%s' was found in a "
                                                "service named '%s'." % (name, SERVICE))
    return INDEXES[name]


def docs_index(name):
    if name not in INDEXES and name in ALIASES:
        name = ALIASES[name]["indexes"][0]
    return get_index(name)


def check_preconditions(headers, current):
    match, none_match = headers.get("If-Match"), headers.get("If-None-Match")
    if (match and (current is None or (match != "*" and match != current))) or \
            (none_match and current is not None and none_match in ("*", current)):
        raise ApiError(412, "PreconditionFailed", "The precondition given in one of the request "
                       "headers evaluated to false. No change was made to the resource from this "
                       "request.")


def put_index(name, body, headers):
    current = INDEXES.get(name)
    check_preconditions(headers, current and current["etag"])
    d = check_index(body, name)
    d.pop("@odata.etag", None)
    d.pop("@odata.context", None)
    if current:
        new = {f["name"]: f["type"] for f in d["fields"]}
        for f in current["def"]["fields"]:
            if new.get(f["name"]) != f["type"]:
                raise bad("Existing field(s) cannot be deleted or have their type changed: '%s'."
                          % f["name"], "OperationNotAllowed")
        current.update({"def": d, "etag": new_etag()})
        return 200, current
    INDEXES[name] = {"def": d, "docs": {}, "etag": new_etag()}
    return 201, INDEXES[name]


def delete_index(name, headers):
    if name not in INDEXES:
        raise ApiError(404, "ResourceNotFound", "No index with the name '%s' was found in a "
                                                "service named '%s'." % (name, SERVICE))
    check_preconditions(headers, INDEXES[name]["etag"])
    used = [a for a in ALIASES.values() if name in a["indexes"]]
    if used:
        raise bad("The index '%s' cannot be deleted because it is mapped to the alias '%s'."
                  % (name, used[0]["name"]), "OperationNotAllowed")
    del INDEXES[name]


def put_alias(name, body, headers):
    current = ALIASES.get(name)
    check_preconditions(headers, current and current["@odata.etag"])
    if not isinstance(body, dict) or (body.get("name") or name) != name:
        raise bad("The alias name in the body does not match the URL.")
    if not NAME_RE.match(name or ""):
        raise bad("Alias name must only contain lowercase letters, digits or dashes.")
    if name in INDEXES:
        raise bad("The alias name '%s' is already used by an index." % name, "OperationNotAllowed")
    idx = body.get("indexes")
    if not isinstance(idx, list) or len(idx) != 1:
        raise bad("An alias must map to exactly one index.")
    if idx[0] not in INDEXES:
        raise ApiError(404, "ResourceNotFound", "No index with the name '%s' was found in a "
                                                "service named '%s'." % (idx[0], SERVICE))
    ALIASES[name] = {"name": name, "indexes": list(idx), "@odata.etag": new_etag()}
    return (200 if current else 201), ALIASES[name]


# ---------------------------------------------------------------- documents

def index_batch(ix, body):
    actions = body.get("value") if isinstance(body, dict) else None
    if not isinstance(actions, list) or not actions:
        raise bad("The request is invalid. Details: actions : No indexing actions found in the "
                  "request. Please include between 1 and 32000 indexing actions in your request.")
    d = ix["def"]
    keyname = next(f["name"] for f in d["fields"] if f.get("key"))
    prepared = []
    for a in actions:
        act = a.get("@search.action", "upload") if isinstance(a, dict) else None
        if act not in ("upload", "merge", "mergeOrUpload", "delete"):
            raise bad("The request is invalid. Details: '%s' is not a valid indexing action." % act)
        prepared.append((act, {keyname: a.get(keyname)} if act == "delete" else clean_doc(d["fields"], a)))
    results, docs = [], ix["docs"]
    for act, doc in prepared:
        k = doc.get(keyname)
        status, message = 200, None
        if not isinstance(k, str) or not KEY_RE.match(k):
            status = 400
            message = ("Document key cannot be missing or empty." if not k else
                       "Invalid document key: '%s'. Keys can only contain letters, digits, "
                       "underscore (_), dash (-), or equal sign (=)." % k)
        elif act == "delete":
            docs.pop(k, None)
        elif act == "merge" and k not in docs:
            status, message = 404, "Document not found."
        elif act in ("merge", "mergeOrUpload") and k in docs:
            docs[k].update(doc)
        else:
            status = 200 if k in docs else 201
            docs[k] = doc
        results.append({"key": k if isinstance(k, str) else None, "status": status < 300,
                        "errorMessage": message, "statusCode": status})
    return (200 if all(r["status"] for r in results) else 207), {"value": results}


def project(d, doc, select):
    retrievable = [f["name"] for f in d["fields"] if f.get("retrievable", True)]
    names = retrievable
    if select and select != ["*"]:
        for s in select:
            if s not in retrievable:
                raise bad("Invalid expression: Could not find a property named '%s' on type "
                          "'search.document' or it is not retrievable.\r\nParameter name: $select" % s)
        names = select
    return {n: doc.get(n) for n in names}


def scoring(d, body):
    name = body.get("scoringProfile") or d.get("defaultScoringProfile")
    params = {}
    for p in body.get("scoringParameters") or []:
        if "-" not in p:
            raise bad("Scoring parameter '%s' must have the form name-value." % p)
        k, v = p.split("-", 1)
        params[k] = v.split(",")
    if not name:
        return {}, [], params
    profile = next((p for p in d["scoringProfiles"] if p.get("name") == name), None)
    if profile is None:
        raise bad("UnknownScoringProfile: Unknown scoring profile '%s'. The scoring profile must "
                  "be one of those defined in the index '%s'." % (name, d["name"]))
    fns = profile.get("functions") or []
    for fn in fns:
        p = (fn.get("tag") or {}).get("tagsParameter") or \
            (fn.get("distance") or {}).get("referencePointParameter")
        if p and p not in params:
            raise ApiError(400, "MissingRequiredParameter", "MissingScoringParameter: Expected a "
                           "scoring parameter named '%s' for scoring profile '%s'." % (p, name))
    return (profile.get("text") or {}).get("weights") or {}, fns, params


def boost(fns, params, doc):
    total = 0.0
    for fn in fns:
        vals, share = values_at(doc, fn.get("fieldName", "")), 0.0
        if fn.get("type") == "tag":
            tags = {t.lower() for t in params[fn["tag"]["tagsParameter"]]}
            share = 1.0 if any(isinstance(v, str) and v.lower() in tags for v in vals) else 0.0
        elif fn.get("type") == "distance" and vals:
            ref = [float(x) for x in params[fn["distance"]["referencePointParameter"]]]
            dist = km(tuple(vals[0]["coordinates"]), (ref[0], ref[1]))
            share = max(0.0, 1.0 - dist / float(fn["distance"].get("boostingDistance") or 1))
        total += (float(fn.get("boost", 1)) - 1.0) * share
    return 1.0 + total


def facet(spec, fmap, hits):
    parts = spec.split(",")
    name = parts[0].strip()
    f = fmap.get(name)
    if not f or not f.get("facetable"):
        raise bad("Invalid facet expression '%s': field '%s' is not facetable or does not "
                  "exist." % (spec, name))
    opts = {}
    for p in parts[1:]:
        if ":" not in p:
            raise bad("Invalid facet expression '%s'." % spec)
        k, v = p.split(":", 1)
        opts[k.strip()] = v.strip()
    bt = base_type(f["type"])

    def out(v):
        return fmt_dt(v) if isinstance(v, dt.datetime) else v

    def conv(text):
        if bt == "Edm.DateTimeOffset":
            return parse_dt(text)
        if bt in NUMERIC:
            return float(text) if re.search(r"[.eE]", text) else int(text)
        return text

    docvals = [set(typed(v, bt) for v in values_at(doc, name) if typed(v, bt) is not None)
               for doc, _, _ in hits]
    if "values" in opts:
        bounds = [conv(v) for v in opts["values"].split("|")]
        edges = [None] + bounds + [None]
        res = []
        for lo, hi in zip(edges, edges[1:]):
            c = sum(1 for vs in docvals if any((lo is None or v >= lo) and (hi is None or v < hi)
                                               for v in vs))
            b = {"count": c}
            if lo is not None:
                b["from"] = out(lo)
            if hi is not None:
                b["to"] = out(hi)
            res.append(b)
        return name, res
    counts = {}
    for vs in docvals:
        keys = set()
        for v in vs:
            if "interval" in opts:
                iv = opts["interval"]
                if bt == "Edm.DateTimeOffset":
                    v = {"minute": v.replace(second=0, microsecond=0),
                         "hour": v.replace(minute=0, second=0, microsecond=0),
                         "day": v.replace(hour=0, minute=0, second=0, microsecond=0),
                         "month": v.replace(day=1, hour=0, minute=0, second=0, microsecond=0),
                         "year": v.replace(month=1, day=1, hour=0, minute=0, second=0,
                                           microsecond=0)}[iv]
                else:
                    step = conv(iv)
                    v = math.floor(v / step) * step
                    v = int(v) if isinstance(step, int) and isinstance(v, float) else v
            keys.add(v)
        for v in keys:
            counts[v] = counts.get(v, 0) + 1
    if "interval" in opts:
        items = sorted(counts.items(), key=lambda kv: kv[0])
    else:
        order = opts.get("sort", "count")
        if order not in ("count", "-count", "value", "-value"):
            raise bad("Invalid facet expression '%s': unknown sort '%s'." % (spec, order))
        items = sorted(counts.items(), key=lambda kv: kv[0], reverse=order == "-value")
        if "count" in order:
            items.sort(key=lambda kv: kv[1], reverse=order == "count")
        n = int(opts.get("count", 10))
        items = items[:n] if n > 0 else items
    return name, [{"value": out(v), "count": c} for v, c in items]


def highlight(text, toks, pre, post):
    def mark(s):
        return WORD.sub(lambda m: pre + m.group() + post if m.group().lower() in toks else m.group(), s)
    if len(text) <= 200:
        return [mark(text)]
    return [mark(s) for s in re.split(r"(?<=[.!?])\s+", text) if set(tokens(s)) & toks]


def search(ix, body):
    d = ix["def"]
    fmap = leaf_map(d)
    qt = (body.get("queryType") or "simple").lower()
    mode = (body.get("searchMode") or "any").lower()
    if qt not in ("simple", "full") or mode not in ("any", "all"):
        raise bad("Invalid queryType '%s' or searchMode '%s' (semantic search is not enabled)."
                  % (qt, mode))
    top, skip = body.get("top"), body.get("skip") or 0
    top = 50 if top is None else top
    if not isinstance(top, int) or not isinstance(skip, int) or top < 0 or skip < 0 or skip > 100000:
        raise bad("Invalid value for $top or $skip.")
    q = compile_search(body.get("search"), qt == "full", mode == "all", d, body.get("searchFields"))
    weights, fns, params = scoring(d, body)
    filt = FilterParser(body["filter"], d, "filter").parse_filter() if body.get("filter") else None
    order = FilterParser(body["orderby"], d, "sort").parse_orderby() if body.get("orderby") else []
    if len(order) > 32:
        raise bad("$orderby supports at most 32 clauses.")
    hl = []
    for h in split_list(body.get("highlight")):
        name, _, n = h.rpartition("-") if re.search(r"-\d+$", h) else (h, "", "5")
        if not fmap.get(name, {}).get("searchable"):
            raise bad("Invalid highlight field '%s': it must be a searchable field." % name)
        hl.append((name, int(n)))
    pre, post = body.get("highlightPreTag") or "<em>", body.get("highlightPostTag") or "</em>"
    hits = []
    for doc in ix["docs"].values():
        if filt and not ev(filt, {"@doc": doc}):
            continue
        matched, score, found = match_doc(q, doc, weights)
        if matched:
            hits.append((doc, score * (boost(fns, params, doc) if fns else 1.0), found))
    hits.sort(key=lambda h: -h[1])
    if order:
        def cmp(a, b):
            for node, desc in order:
                x = ev(node, {"@doc": a[0], "@score": a[1]})
                y = ev(node, {"@doc": b[0], "@score": b[1]})
                if x != y:
                    r = -1 if x is None else 1 if y is None else (x > y) - (x < y)
                    return -r if desc else r
            return 0
        hits.sort(key=functools.cmp_to_key(cmp))
    result = {}
    if body.get("count"):
        result["@odata.count"] = len(hits)
    if body.get("facets"):
        try:
            result["@search.facets"] = dict(facet(s, fmap, hits) for s in body["facets"])
        except (ValueError, KeyError, TypeError, ZeroDivisionError):
            raise bad("Invalid facet expression in %s." % json.dumps(body["facets"]))
    select = split_list(body.get("select"))
    value = []
    for doc, score, found in hits[skip:skip + min(top, 1000)]:
        item = {"@search.score": round(score, 6)}
        marks = {}
        for name, n in hl:
            toks = found.get(name)
            frags = [x for v in values_at(doc, name) if isinstance(v, str) and toks
                     for x in highlight(v, toks, pre, post) if pre in x]
            if frags:
                marks[name] = frags[:n]
        if hl:
            item["@search.highlights"] = marks
        item.update(project(d, doc, select))
        value.append(item)
    result["value"] = value
    return result


def suggestions(ix, body, complete):
    d = ix["def"]
    text, sname = body.get("search") or "", body.get("suggesterName")
    sg = next((s for s in d["suggesters"] if s.get("name") == sname), None)
    if sg is None:
        raise bad("The specified suggester name '%s' does not exist in this index definition."
                  % sname)
    if not 1 <= len(text) <= 100:
        raise bad("The search parameter must be between 1 and 100 characters long.")
    fields = split_list(body.get("searchFields")) or sg["sourceFields"]
    for f in fields:
        if f not in sg["sourceFields"]:
            raise bad("The field '%s' in searchFields is not a source field of suggester '%s'."
                      % (f, sname))
    filt = FilterParser(body["filter"], d, "filter").parse_filter() if body.get("filter") else None
    words = tokens(text)
    prefix = words.pop() if words and not text[-1].isspace() else ""
    fuzzy = bool(body.get("fuzzy"))
    top = body.get("top") or 5

    def fits(t):  # fuzzy as Lucene's FuzzySuggester: one edit, prefixes of 3+, first letter kept
        return t.startswith(prefix) or (fuzzy and len(prefix) >= 3 and t[0] == prefix[0]
                                        and edits(t[:len(prefix)], prefix) <= 1)

    docs = [doc for doc in ix["docs"].values() if not filt or ev(filt, {"@doc": doc})]
    if not complete:  # suggest: documents with the words and a token that completes the prefix
        out = []
        for doc in docs:
            for f in fields:
                v = next((v for v in values_at(doc, f) if isinstance(v, str)
                          and set(words) <= set(tokens(v)) and any(fits(t) for t in tokens(v))), None)
                if v is not None:
                    item = {"@search.text": v}
                    item.update(project(d, doc, split_list(body.get("select")) or
                                        [next(x["name"] for x in d["fields"] if x.get("key"))]))
                    out.append(item)
                    break
        return {"value": out[:top]}
    mode = body.get("autocompleteMode") or "oneTerm"
    counts = {}
    for doc in docs:
        seen = set()
        for f in fields:
            for v in values_at(doc, f):
                vt = tokens(v) if isinstance(v, str) else []
                if mode != "oneTermWithContext" and not set(words) <= set(vt):
                    continue
                for j, t in enumerate(vt):
                    if not fits(t):
                        continue
                    if mode == "twoTerms":
                        cand = " ".join(vt[j:j + 2])
                    elif mode == "oneTermWithContext" and words:
                        if vt[max(0, j - len(words)):j] != words:
                            continue
                        cand = " ".join(words + [t])
                    else:
                        cand = t
                    seen.add(cand)
        for c in seen:
            counts[c] = counts.get(c, 0) + 1
    ranked = sorted(counts, key=lambda c: (-counts[c], c))[:top]
    head = " ".join(words)
    return {"value": [{"text": c, "queryPlusText": c if mode == "oneTermWithContext" or not head
                       else head + " " + c} for c in ranked]}


# ---------------------------------------------------------------- routing

ROUTE = re.compile(r"^/(indexes|aliases)(?:\('((?:[^']|'')*)'\)|/([^/(]+))?(/.*)?$")
GET_NAMES = {"$filter": "filter", "$orderby": "orderby", "$select": "select", "$skip": "skip",
             "$top": "top", "$count": "count", "facet": "facets",
             "scoringParameter": "scoringParameters"}


def get_params(q):
    out = {}
    for k, v in q.items():
        key = GET_NAMES.get(k, k)
        out[key] = v if key in ("facets", "scoringParameters") else v[-1]
    try:
        for k in ("skip", "top"):
            if k in out:
                out[k] = int(out[k])
    except ValueError:
        raise bad("Invalid value for $top or $skip.")
    for k in ("count", "fuzzy"):
        if k in out:
            out[k] = out[k].lower() == "true"
    return out


def listing(items, q):
    select = split_list((q.get("$select") or [""])[-1])
    if select and select != ["*"]:
        items = [{k: v for k, v in i.items() if k in select} for i in items]
    return {"value": items}


def route(method, path, q, body, headers):
    if path.rstrip("/") == "/servicestats" and method == "GET":
        def c(usage, quota=None):
            return {"usage": usage, "quota": quota}
        return 200, {"counters": {
            "documentCount": c(sum(len(i["docs"]) for i in INDEXES.values())),
            "indexesCount": c(len(INDEXES), 50), "indexersCount": c(0, 50),
            "dataSourcesCount": c(0, 50), "storageSize": c(0, 26843545600),
            "synonymMaps": c(0, 20), "skillsetCount": c(0, 50), "aliasesCount": c(len(ALIASES), 100),
            "vectorIndexSize": c(0, 1073741824)},
            "limits": {"maxFieldsPerIndex": 1000, "maxFieldNestingDepthPerIndex": 10,
                       "maxComplexCollectionFieldsPerIndex": 40,
                       "maxComplexObjectsInCollectionsPerDocument": 3000}}
    m = ROUTE.match(path)
    if not m:
        raise ApiError(404, "ResourceNotFound", "The resource '%s' was not found." % path)
    coll, quoted, plain, rest = m.groups()
    name, rest = quoted.replace("''", "'") if quoted is not None else plain, rest or ""
    rep = headers.get("Prefer") != "return=minimal"
    if coll == "aliases":
        if rest:
            raise ApiError(404, "ResourceNotFound", "The resource '%s' was not found." % path)
        if name is None and method == "GET":
            return 200, listing([ALIASES[a] for a in sorted(ALIASES)], q)
        if name is None and method == "POST":
            if isinstance(body, dict) and body.get("name") in ALIASES:
                raise ApiError(409, "ResourceNameAlreadyInUse", "An alias named '%s' already "
                                                                "exists." % body["name"])
            return put_alias(body.get("name") if isinstance(body, dict) else None, body, headers)
        if name is not None and method == "PUT":
            status, alias = put_alias(name, body, headers)
            return (status, alias) if rep or status == 201 else (204, None)
        if name is not None and name not in ALIASES:
            raise ApiError(404, "ResourceNotFound", "No alias with the name '%s' was found in a "
                                                    "service named '%s'." % (name, SERVICE))
        if method == "GET":
            return 200, ALIASES[name]
        if method == "DELETE":
            check_preconditions(headers, ALIASES[name]["@odata.etag"])
            del ALIASES[name]
            return 204, None
    elif name is None and not rest:
        if method == "GET":
            return 200, listing([index_out(INDEXES[n]) for n in sorted(INDEXES)], q)
        if method == "POST":
            d = check_index(body, None)
            if d["name"] in INDEXES or d["name"] in ALIASES:
                raise ApiError(409, "ResourceNameAlreadyInUse", "Cannot create index '%s' because "
                               "it already exists." % d["name"])
            return 201, index_out(put_index(d["name"], d, {})[1])
    elif not rest:
        if method == "GET":
            return 200, index_out(get_index(name))
        if method == "PUT":
            if name in ALIASES:
                raise bad("The name '%s' is already used by an alias." % name, "OperationNotAllowed")
            status, ix = put_index(name, body, headers)
            return (status, index_out(ix)) if rep or status == 201 else (204, None)
        if method == "DELETE":
            delete_index(name, headers)
            return 204, None
    elif rest in ("/search.stats", "/stats") and method == "GET":
        return 200, {"documentCount": len(get_index(name)["docs"]), "storageSize": 0,
                     "vectorIndexSize": 0}
    elif rest.startswith("/docs"):
        ix, sub = docs_index(name), rest[5:]
        params = body if method == "POST" else get_params(q)
        if not isinstance(params, dict):
            raise bad("The request is invalid. Details: a JSON object was expected.")
        if (sub, method) in (("", "GET"), ("/search.post.search", "POST")):
            return 200, search(ix, params)
        if (sub, method) in (("/search.index", "POST"), ("/index", "POST")):
            return index_batch(ix, params)
        if (sub, method) in (("/autocomplete", "GET"), ("/search.post.autocomplete", "POST")):
            return 200, suggestions(ix, params, True)
        if (sub, method) in (("/suggest", "GET"), ("/search.post.suggest", "POST")):
            return 200, suggestions(ix, params, False)
        if sub == "/$count" and method == "GET":
            return 200, str(len(ix["docs"]))
        km_ = re.match(r"^(?:\('((?:[^']|'')*)'\)|/([^/]+))$", sub)
        if km_ and method == "GET":
            key = km_.group(1).replace("''", "'") if km_.group(1) is not None else km_.group(2)
            if key not in ix["docs"]:
                raise ApiError(404, "ResourceNotFound", "Document not found.")
            return 200, project(ix["def"], ix["docs"][key], split_list(params.get("select")))
    raise ApiError(405 if m else 404, "MethodNotAllowed",
                   "The method %s is not supported for '%s'." % (method, path))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "SearchServerStandIn/1.0"
    timeout = 120

    def do_any(self):
        headers = {}
        try:
            body = self.read_body()
            if self.headers.get("api-key") != API_KEY:
                raise ApiError(403, "Forbidden", "Access denied: the api-key header is missing or "
                                                 "does not match the service's admin key.")
            url = urllib.parse.urlsplit(self.path)
            q = urllib.parse.parse_qs(url.query, keep_blank_values=True)
            if "api-version" not in q:
                raise ApiError(400, "MissingRequiredParameter", "The api-version query parameter "
                               "(?api-version=) is required for all requests.")
            if body:
                try:
                    body = json.loads(body)
                except ValueError:
                    raise bad("The request is invalid. Details: the body is not valid JSON.")
            with LOCK:
                status, payload = route(self.command, urllib.parse.unquote(url.path), q,
                                        body or {}, self.headers)
            etag = isinstance(payload, dict) and payload.get("@odata.etag")
            if etag:
                headers["ETag"] = etag
        except ApiError as e:
            status, payload = e.status, {"error": {"code": e.code, "message": e.message}}
        except Exception as e:  # a bug here: say so rather than hang the client
            traceback.print_exc()
            status, payload = 500, {"error": {"code": "InternalServerError", "message": str(e)}}
        self.reply(status, payload, headers)

    do_GET = do_POST = do_PUT = do_DELETE = do_PATCH = do_any

    def read_body(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            data = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if not size:
                    while self.rfile.readline().strip():
                        pass
                    return data.decode("utf-8-sig")
                data += self.rfile.read(size)
                self.rfile.readline()
        n = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(n).decode("utf-8-sig") if n else ""

    def reply(self, status, payload, headers):
        self.send_response(status)
        if payload is None:
            data = b""
        elif isinstance(payload, str):
            data = payload.encode("utf-8")
            self.send_header("Content-Type", "text/plain; charset=utf-8")
        else:
            data = json.dumps(payload, ensure_ascii=False).encode("utf-8")
            self.send_header("Content-Type", "application/json; odata.metadata=minimal; "
                                             "odata.streaming=true; charset=utf-8")
        for k, v in headers.items():
            self.send_header(k, v)
        self.send_header("OData-Version", "4.0")
        self.send_header("request-id", "%08d" % COUNTER[0])
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


class Server(ThreadingHTTPServer):
    daemon_threads = True

    def finish_request(self, request, client_address):
        request.settimeout(30)
        try:
            conn = self.ssl_context.wrap_socket(request, server_side=True)
        except (ssl.SSLError, OSError) as e:
            sys.stderr.write("TLS handshake with %s failed: %s\n" % (client_address[0], e))
            return
        try:
            self.RequestHandlerClass(conn, client_address, self)
        finally:
            conn.close()


def main():
    global API_KEY
    ap = argparse.ArgumentParser(description="Stand-in for the Azure Cognitive Search service.")
    ap.add_argument("--port", type=int, required=True)
    ap.add_argument("--key", required=True, help="the admin key that the api-key header must carry")
    ap.add_argument("--cert", required=True, help="PEM certificate")
    ap.add_argument("--keyfile", required=True, help="PEM private key")
    args = ap.parse_args()
    API_KEY = args.key
    server = Server(("127.0.0.1", args.port), Handler)
    server.ssl_context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.ssl_context.load_cert_chain(args.cert, args.keyfile)
    sys.stderr.write("search stand-in listening on https://127.0.0.1:%d\n" % args.port)
    server.serve_forever()


if __name__ == "__main__":
    main()
