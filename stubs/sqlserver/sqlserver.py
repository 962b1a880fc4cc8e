#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server, which can't be had on these machines.

A small TDS 7.4 server on 127.0.0.1:1433 that keeps its data in a SQLite file and runs for real
what the program sends through System.Data.SqlClient: SQL batches, sp_executesql with named
parameters, and calls of the stored procedures that the .sql files created, with their output
parameters. Any login is accepted; no encryption is offered.

    python3 sqlserver.py DATA.sqlite [FILE.sql ...]

At start it loads the procedures kept in the data file, then runs each .sql file (T-SQL batches
separated by GO). Only the few T-SQL forms the project's SQL uses are turned into SQLite:
INT IDENTITY(1,1) PRIMARY KEY, GETDATE(), and
CREATE PROCEDURE name @p TYPE, ..., @out TYPE OUTPUT AS SELECT @out = col, ... FROM ...
whose text is kept in the data file's table stand_in_procedures, as SQL Server keeps procedures
in its database.
"""
import datetime
import decimal
import re
import socketserver
import sqlite3
import struct
import sys

HOST, PORT = "127.0.0.1", 1433
PACKET = 4096
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General, case-insensitive
PROCEDURES = {}  # lower-case name -> (declared output names, select sql, assigned names)
DB_PATH = None

NVARCHAR, VARCHAR, NCHAR, CHAR, VARBINARY, BINARY = 0xE7, 0xA7, 0xEF, 0xAF, 0xA5, 0xAD
INTN, BITN, FLTN, DECIMALN, NUMERICN, DATETIMEN = 0x26, 0x68, 0x6D, 0x6A, 0x6C, 0x6F
FIXED = {0x30: ("<B", 1), 0x32: ("<B", 1), 0x34: ("<h", 2), 0x38: ("<i", 4),
         0x7F: ("<q", 8), 0x3E: ("<d", 8), 0x3B: ("<f", 4)}


class SqlError(Exception):
    def __init__(self, message, number=50000):
        super().__init__(message)
        self.number = number


def ucs2(text):
    return text.encode("utf-16-le")


def b_varchar(text):
    return bytes([len(text)]) + ucs2(text)


def token(kind, body):
    return bytes([kind]) + struct.pack("<H", len(body)) + body


CURCMD = {"SELECT": 0xC1, "INSERT": 0xC3, "DELETE": 0xC4, "UPDATE": 0xC5}  # the client counts all but SELECT


def done(status=0, count=None, kind=0xFD, command=""):
    if count is not None:
        status |= 0x10
    return struct.pack("<BHHQ", kind, status, CURCMD.get(command, 0), count or 0)


def error(message, number):
    body = (struct.pack("<iBB", number, 1, 16) + struct.pack("<H", len(message)) + ucs2(message)
            + b_varchar("sqlserver-standin") + b_varchar("") + struct.pack("<i", 1))
    return token(0xAA, body)


class NoCase(dict):
    """Parameter values by name: T-SQL names are matched without regard to case."""

    def __init__(self, pairs=()):
        super().__init__((k.lstrip("@").lower(), v) for k, v in pairs)

    def __getitem__(self, key):
        return super().__getitem__(key.lower())


class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        if len(chunk) < n:
            raise SqlError("Malformed request")
        self.pos += n
        return chunk

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack("<H", self.take(2))[0]

    def u32(self):
        return struct.unpack("<I", self.take(4))[0]

    def b_varchar(self):
        return self.take(2 * self.u8()).decode("utf-16-le")


# ---- TDS types: what the client sends, and what goes back ----

def read_type_info(r):
    start = r.pos
    kind = r.u8()
    size = None
    if kind in (NVARCHAR, VARCHAR, NCHAR, CHAR):
        size = r.u16()
        r.take(5)
    elif kind in (VARBINARY, BINARY):
        size = r.u16()
    elif kind in (INTN, BITN, FLTN, DATETIMEN):
        size = r.u8()
    elif kind in (DECIMALN, NUMERICN):
        size = r.u8()
        r.take(2)
    elif kind not in FIXED:
        raise SqlError("Parameter type 0x%02X is not supported by the stand-in" % kind)
    return kind, size, r.data[start:r.pos]


def read_plp(r):
    total = struct.unpack("<Q", r.take(8))[0]
    if total == 0xFFFFFFFFFFFFFFFF:
        return None
    parts = []
    while True:
        n = r.u32()
        if n == 0:
            return b"".join(parts)
        parts.append(r.take(n))


def read_value(r, kind, size, info):
    if kind in (NVARCHAR, VARCHAR, NCHAR, CHAR, VARBINARY, BINARY):
        if size == 0xFFFF:
            raw = read_plp(r)
        else:
            n = r.u16()
            raw = None if n == 0xFFFF else r.take(n)
        if raw is None or kind in (VARBINARY, BINARY):
            return raw
        return raw.decode("utf-16-le" if kind in (NVARCHAR, NCHAR) else "cp1252")
    if kind in FIXED:
        fmt, n = FIXED[kind]
        return struct.unpack(fmt, r.take(n))[0]
    n = r.u8()
    if n == 0:
        return None
    raw = r.take(n)
    if kind in (INTN, BITN):
        return int.from_bytes(raw, "little", signed=True)
    if kind == FLTN:
        return struct.unpack("<f" if n == 4 else "<d", raw)[0]
    if kind in (DECIMALN, NUMERICN):
        value = decimal.Decimal(int.from_bytes(raw[1:], "little")).scaleb(-info[-1])
        return float(value if raw[0] else -value)
    days, ticks = struct.unpack("<iI", raw)  # DATETIMEN: days since 1900, 1/300 s
    moment = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, milliseconds=ticks * 10 / 3)
    return moment.strftime("%Y-%m-%d %H:%M:%S")


def write_value(kind, size, value):
    """Encodes an output parameter's value in the type the client declared for it."""
    if kind in (NVARCHAR, VARCHAR, NCHAR, CHAR):
        raw = None if value is None else str(value).encode("utf-16-le" if kind in (NVARCHAR, NCHAR) else "cp1252", "replace")
        if size == 0xFFFF:  # (MAX): PLP, one chunk
            if raw is None:
                return struct.pack("<Q", 0xFFFFFFFFFFFFFFFF)
            return struct.pack("<Q", len(raw)) + (struct.pack("<I", len(raw)) + raw if raw else b"") + struct.pack("<I", 0)
        if raw is None:
            return struct.pack("<H", 0xFFFF)
        raw = raw[:size]
        return struct.pack("<H", len(raw)) + raw
    if kind in (INTN, BITN):
        return b"\x00" if value is None else bytes([size]) + int(value).to_bytes(size, "little", signed=True)
    if kind in FIXED and kind not in (0x3E, 0x3B):
        return struct.pack(FIXED[kind][0], int(value or 0))
    raise SqlError("Output type 0x%02X is not supported by the stand-in" % kind)


def column(values):
    """Type info and value encoder of a result column, chosen from the values it holds."""
    present = [v for v in values if v is not None]
    if present and all(isinstance(v, int) for v in present):
        return bytes([INTN, 8]), lambda v: b"\x00" if v is None else b"\x08" + struct.pack("<q", v)
    if present and all(isinstance(v, (int, float)) for v in present):
        return bytes([FLTN, 8]), lambda v: b"\x00" if v is None else b"\x08" + struct.pack("<d", v)
    if present and all(isinstance(v, bytes) for v in present):
        return bytes([VARBINARY]) + struct.pack("<H", 8000), \
            lambda v: struct.pack("<H", 0xFFFF) if v is None else struct.pack("<H", len(v)) + v[:8000]

    def text(v):
        if v is None:
            return struct.pack("<H", 0xFFFF)
        raw = ucs2(str(v))[:8000]
        return struct.pack("<H", len(raw)) + raw
    return bytes([NVARCHAR]) + struct.pack("<H", 8000) + COLLATION, text


def result_set(cursor):
    rows = cursor.fetchall()
    names = [d[0] for d in cursor.description]
    columns = [column([row[i] for row in rows]) for i in range(len(names))]
    out = bytes([0x81]) + struct.pack("<H", len(names))
    for name, (info, _) in zip(names, columns):
        out += struct.pack("<IH", 0, 0x0001) + info + b_varchar(name)
    for row in rows:
        out += b"\xD1" + b"".join(enc(v) for (_, enc), v in zip(columns, row))
    return out, len(rows)


# ---- T-SQL into SQLite ----

def split_statements(sql):
    """Splits a batch at the semicolons that end complete statements."""
    statements, current = [], ""
    for piece in sql.split(";"):
        current += piece + ";"
        if sqlite3.complete_statement(current):
            if current.strip(" \t\r\n;"):
                statements.append(current)
            current = ""
    if current.strip(" \t\r\n;"):
        statements.append(current.rstrip(";"))
    return statements


def to_sqlite(sql):
    return re.sub(r"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY",
                  "INTEGER PRIMARY KEY AUTOINCREMENT", sql, flags=re.I)


def split_top_level(text):
    parts, depth, current, quoted = [], 0, "", False
    for ch in text:
        if ch == "'":
            quoted = not quoted
        elif not quoted and ch == "(":
            depth += 1
        elif not quoted and ch == ")":
            depth -= 1
        elif not quoted and depth == 0 and ch == ",":
            parts.append(current.strip())
            current = ""
            continue
        current += ch
    return parts + [current.strip()]


PROC_RE = re.compile(r"^\s*CREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)\bAS\b(.*)$", re.I | re.S)
SELECT_RE = re.compile(r"^\s*(?:BEGIN\s+)?SELECT\s+(.*?)\s+(FROM\s+.*?)(?:\s*;)?(?:\s*END)?\s*$", re.I | re.S)


def create_procedure(match):
    name, params, body = match.group(1), match.group(2), match.group(3)
    outputs = {p.lower() for p in re.findall(r"@(\w+)\s+\w+(?:\s*\([^)]*\))?\s+OUT(?:PUT)?\b", params, re.I)}
    select = SELECT_RE.match(body)
    if not select:
        raise SqlError("The stand-in runs procedures of the form AS SELECT @out = col FROM ...")
    assigned, exprs = [], []
    for item in split_top_level(select.group(1)):
        m = re.match(r"@(\w+)\s*=\s*(.+)$", item, re.S)
        if not m:
            raise SqlError("A procedure's SELECT must assign every column to a variable")
        assigned.append(m.group(1).lower())
        exprs.append(m.group(2))
    PROCEDURES[name.lower()] = (outputs, "SELECT " + ", ".join(exprs) + " " + select.group(2), assigned)


def execute(db, sql, params, kind=0xFD):
    """Runs a batch; answers its result sets and DONE tokens (the last one without MORE)."""
    match = PROC_RE.match(sql)
    if match:
        create_procedure(match)
        db.execute("INSERT OR REPLACE INTO stand_in_procedures VALUES (?, ?)", (match.group(1).lower(), sql))
        return done(kind=kind)
    out = b""
    statements = split_statements(to_sqlite(sql)) or [""]
    for i, statement in enumerate(statements):
        more = 0x01 if i < len(statements) - 1 else 0
        try:
            cursor = db.execute(statement, params) if statement else None
        except sqlite3.Error as e:
            raise SqlError(str(e), 102 if "syntax" in str(e) else 208 if "no such" in str(e) else 50000)
        if cursor is not None and cursor.description:
            rows, count = result_set(cursor)
            out += rows + done(more, count, kind, "SELECT")
        else:
            count = cursor.rowcount if cursor is not None and cursor.rowcount >= 0 else None
            out += done(more, count, kind, statement.split(None, 1)[0].upper() if statement.split() else "")
    return out


def call_procedure(db, name, params):
    """Runs a stored procedure; answers RETURNSTATUS, the output parameters and DONEPROC."""
    values = NoCase((p["name"], p["value"]) for p in params)
    if name.lower() in ("sp_executesql", "10"):
        if not params:
            raise SqlError("sp_executesql needs a statement")
        out = execute(db, params[0]["value"], NoCase((p["name"], p["value"]) for p in params[2:]), kind=0xFF)
        outputs = {}
    else:
        if name.lower() not in PROCEDURES:
            raise SqlError("Could not find stored procedure '%s'." % name, 2812)
        declared, select, assigned = PROCEDURES[name.lower()]
        try:
            rows = db.execute(select, values).fetchall()
        except sqlite3.Error as e:
            raise SqlError(str(e))
        if rows:  # as in T-SQL, the last row's values stay in the variables
            values.update(zip(assigned, rows[-1]))
        out, outputs = b"", {k: values[k] for k in declared}
    out += b"\x79" + struct.pack("<i", 0)
    for ordinal, p in enumerate(params):
        key = p["name"].lstrip("@").lower()
        if p["output"] and key in outputs:
            kind, size, info = p["type"]
            out += (b"\xAC" + struct.pack("<H", ordinal) + b_varchar(p["name"]) + b"\x01"
                    + struct.pack("<IH", 0, 0x0001) + info + write_value(kind, size, outputs[key]))
    return out + done(kind=0xFE)


def parse_rpc(data):
    r = Reader(data)
    r.take(r.u32() - 4)  # ALL_HEADERS
    n = r.u16()
    name = str(r.u16()) if n == 0xFFFF else r.take(2 * n).decode("utf-16-le")
    r.u16()  # option flags
    params = []
    while r.pos < len(data) and data[r.pos] not in (0xFF, 0x80):
        pname = r.b_varchar()
        status = r.u8()
        kind, size, info = read_type_info(r)
        params.append({"name": pname, "output": bool(status & 0x01), "type": (kind, size, info),
                       "value": read_value(r, kind, size, info)})
    return name, params


def prelogin_answer():
    options = [(0, bytes([16, 0, 0x07, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (3, b""), (4, b"\x00")]
    head, body = b"", b""
    offset = 5 * len(options) + 1
    for kind, value in options:
        head += struct.pack(">BHH", kind, offset + len(body), len(value))
        body += value
    return head + b"\xFF" + body


def login_answer():
    return (token(0xE3, b"\x01" + b_varchar("APOS") + b_varchar("master"))
            + token(0xE3, b"\x07" + bytes([5]) + COLLATION + b"\x00")
            + token(0xAD, b"\x01" + bytes([0x74, 0, 0, 0x04]) + b_varchar("Microsoft SQL Server") + bytes([16, 0, 0, 0]))
            + token(0xE3, b"\x04" + b_varchar(str(PACKET)) + b_varchar(str(PACKET)))
            + done())


def connect():
    """A connection to the data file, in autocommit, with T-SQL's GETDATE()."""
    db = sqlite3.connect(DB_PATH, isolation_level=None, check_same_thread=False, timeout=30)
    db.create_function("GETDATE", 0, lambda: datetime.datetime.now().strftime("%Y-%m-%d %H:%M:%S"))
    return db


class Session(socketserver.StreamRequestHandler):
    def read_message(self):
        kind, data = None, b""
        while True:
            head = self.rfile.read(8)
            if len(head) < 8:
                return None, None
            kind, status, length = head[0], head[1], struct.unpack(">H", head[2:4])[0]
            data += self.rfile.read(length - 8)
            if status & 0x01:
                return kind, data

    def send(self, payload):
        size = PACKET - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for i, chunk in enumerate(chunks):
            last = 1 if i == len(chunks) - 1 else 0
            self.wfile.write(struct.pack(">BBHHBB", 0x04, last, len(chunk) + 8, 0, (i + 1) & 0xFF, 0) + chunk)
        self.wfile.flush()

    def handle(self):
        db = connect()
        try:
            while True:
                kind, data = self.read_message()
                if kind is None:
                    return
                if kind == 0x12:
                    self.send(prelogin_answer())
                elif kind == 0x10:
                    self.send(login_answer())
                elif kind == 0x06:
                    self.send(done(0x20))
                elif kind in (0x01, 0x03):
                    try:
                        if kind == 0x01:
                            r = Reader(data)
                            r.take(r.u32() - 4)  # ALL_HEADERS
                            self.send(execute(db, data[r.pos:].decode("utf-16-le"), {}))
                        else:
                            self.send(call_procedure(db, *parse_rpc(data)))
                    except SqlError as e:
                        self.send(error(str(e), e.number) + done(0x02, kind=0xFD if kind == 0x01 else 0xFE))
                else:
                    self.send(done())
        finally:
            db.close()


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def run_file(db, path):
    with open(path, encoding="utf-8") as f:
        for batch in re.split(r"^\s*GO\s*$", f.read(), flags=re.M | re.I):
            if batch.strip():
                execute(db, batch, {})


def main():
    global DB_PATH
    if len(sys.argv) < 2:
        sys.exit(__doc__)
    DB_PATH = sys.argv[1]
    db = connect()
    db.execute("CREATE TABLE IF NOT EXISTS stand_in_procedures (name TEXT PRIMARY KEY, definition TEXT)")
    for (definition,) in db.execute("SELECT definition FROM stand_in_procedures").fetchall():
        create_procedure(PROC_RE.match(definition))
    for path in sys.argv[2:]:
        run_file(db, path)
    db.close()
    with Server((HOST, PORT), Session) as server:
        print("SQL Server stand-in on %s:%d, data in %s" % (HOST, PORT, DB_PATH), flush=True)
        server.serve_forever()


if __name__ == "__main__":
    main()
