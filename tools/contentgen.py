#!/usr/bin/env python3
"""Writes the placeholder content under Content/: plain textures, pass-through effects and tileset
collision data (.xnb for MonoGame DesktopGL), BMFont .fnt files with a drawn glyph page, Spriter .scml
files, atlas coordinates, video frames and silent sounds. The names are read from the game's sources
(src/) and from the maps under Content/Levels. Run from anywhere: python3 tools/contentgen.py"""
import base64, functools, glob, itertools, json, os, re, shlex, struct, zlib

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
OUT = os.path.join(ROOT, "Content")
SOURCES = {os.path.relpath(p, ROOT): open(p, encoding="utf-8-sig", errors="replace").read()
           for p in glob.glob(os.path.join(ROOT, "src", "**", "*.cs"), recursive=True)}
UNRESOLVED = set()
MAPS = {p: json.load(open(p, encoding="utf-8")) for p in glob.glob(os.path.join(OUT, "Levels", "*", "*.json"))}
MAP_OBJECTS = [dict(o.get("properties") or {}, type=o.get("type", ""), width=o.get("width", 0), height=o.get("height", 0))
               for m in MAPS.values() for l in m.get("layers", []) for o in l.get("objects") or []]

# ---------------------------------------------------------------- xnb
def varint(n):
    b = b""
    while True:
        b += bytes([(n & 0x7F) | (0x80 if n > 0x7F else 0)])
        n >>= 7
        if not n:
            return b

def xstr(s):
    s = s.encode("utf-8")
    return varint(len(s)) + s

def xnb(reader, payload):
    body = varint(1) + xstr(reader) + struct.pack("<i", 0) + varint(0) + varint(1) + payload
    return b"XNBd" + bytes([5, 0]) + struct.pack("<I", 10 + len(body)) + body

WRITTEN = {}

def write(name, data):
    # the build copies Content/ to the output as on a case-insensitive disk: of two names that differ
    # only in case keep one, the lower-case one the code tries first (e.g. Mapa/icone_coracao_N)
    other = WRITTEN.setdefault(name.lower(), name)
    if other != name:
        if sum(c.islower() for c in name) <= sum(c.islower() for c in other):
            return
        os.remove(os.path.join(OUT, other))
        WRITTEN[name.lower()] = name
    path = os.path.join(OUT, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb" if isinstance(data, bytes) else "w", **({} if isinstance(data, bytes) else {"encoding": "utf-8"})) as f:
        f.write(data)

# ---------------------------------------------------------------- glyphs (X11 misc-fixed 5x8, public domain)
GLYPH_CODES = list(range(32, 127)) + list(range(160, 256))
GLYPH_DATA = zlib.decompress(base64.b64decode(
    "eNpVVIty4yAM1DDEQxiqOjrsSV2H/v9f3q6EezmadiOhN9qKzJNxJIvUWinW+oOfKlm73hT6UnNNgN7xqW4ffgWH9wxQoLA2"
    "mnnAn2kii1/I+M2FgCnlsq74joQVdrnBX0WapbbCcuSWrFHfB+OM9XS5racRR0K6QvvmMv5qAkpr/CDp4nmRpuQU6VkAhMRy"
    "0A37Xe5/ts3KQv9hqPs0xD8Zb10ZF5LLyL96XcTV73feuxv8NEf9xI741p+9Q7/ywM9G2Nkx9t28Xpvxz4hnx96Sy+b3JfPe"
    "42bmCXuHQEQktkb7x6O63eBckU/5Lsr87BhywlH2LW9nSMnXd8UEaR/9Y4AFY8E7hR4V7U++Ry1n8edsPnC3R/4szftP8Eh4"
    "UEwv+phzETm2bSOGvXfcQvYBIL+yUOmHi7I0vmdBuuo12qwj9gUdb5v3wgHEvXrAkctA8fmZWX+O+VGACt5d/js5Np9L2Tv2"
    "Mlfko81Dqz4A9QeL7OvOX0W7mjCfa4y6fX1tKktdRENT+7yLdiT0+vp+fatcRsiT/5FBfR15hZ59iyUoM/s+V/l8vT5ut1ny"
    "b/Elx9Q93AzdWT6WrrfBZ+gHI69lJZG8X84Tjr7vuQSSRsTaA6l51wumM/p+8QKcIhEG/ANh5WgSWLL6u6eJuQZW0cmT++t+"
    "h9yx9ojPergPrIfotAayHqJJoA+YO6z7fhwn/Gz62fSzaR+Y8uSFr7XzDLTsXHvfa4w5sAZidrHvU0Yd1/6Pj/3z4gUGH3yA"
    "vyNWMPhRA8vkQ5qI+PFSE/FfNKn3F3ygffQR2CwQ98ETu/ji2+IbtXv/wQv4WdQ7eWJveiYiT8kzC/kvT1o3GQ=="))
GLYPHS = {c: GLYPH_DATA[i * 8:i * 8 + 8] for i, c in enumerate(GLYPH_CODES)}

def draw_text(px, w, h, x, y, text, rgba):
    for ch in text:
        for r, bits in enumerate(GLYPHS.get(ord(ch), GLYPHS[63])):
            for c in range(5):
                if bits & (16 >> c) and 0 <= x + c < w and 0 <= y + r < h:
                    px[((y + r) * w + x + c) * 4:((y + r) * w + x + c) * 4 + 4] = bytes(rgba)
        x += 6

# ---------------------------------------------------------------- reading names from the sources
def tops(s):
    """Index and character of each character of s outside strings and brackets; ends at an unmatched closer."""
    depth, i = 0, 0
    while i < len(s):
        ch = s[i]
        if ch == '"':
            verbatim = s[max(0, i - 2):i].count("@") > 0
            i += 1
            while True:
                if s[i] == "\\" and not verbatim:
                    i += 2
                elif s[i] == '"' and verbatim and s[i + 1:i + 2] == '"':
                    i += 2
                elif s[i] == '"':
                    break
                else:
                    i += 1
        elif ch in "([{":
            depth += 1
        elif ch in ")]}":
            depth -= 1
            if depth < 0:
                yield i, ch
                return
        elif depth == 0:
            yield i, ch
        i += 1

def split_top(s, sep):
    cuts = [i for i, ch in tops(s) if ch == sep]
    return [s[a + 1:b].strip() for a, b in zip([-1] + cuts, cuts + [len(s)])]

def find_top(s, sep):
    return next((i for i, ch in tops(s) if ch == sep), -1)

def call_args(text, start):
    """The arguments of the call whose '(' is at text[start]."""
    inner = text[start + 1:]
    close = [i for i, ch in tops(inner)][-1]
    return split_top(inner[:close], ",")

def evaluate(expr, where=""):
    """Every string an expression can take: literals, concatenations, ternaries, RNG ranges, VARS."""
    e = expr.strip()
    while e.startswith("(") and find_top(e[1:], ")") == len(e) - 2:
        e = e[1:-1].strip()
    q = find_top(e, "?")
    if q >= 0 and e[q + 1:q + 2] not in "?.":
        rest = e[q + 1:]
        c = find_top(rest, ":")
        return union(evaluate(rest[:c], where), evaluate(rest[c + 1:], where))
    cuts = [(i, ch) for i, ch in tops(e) if ch in "+-" and i > 0 and e[i - 1] not in "+-*/(,=<>"]
    values = []
    for (a, op), (b, _) in zip([(-1, "+")] + cuts, cuts + [(len(e), "")]):
        t = e[a + 1:b].strip()
        v = term(t, where)
        if v is None:
            return None
        values.append((op, not re.match(r'[@$]*"', t), v))
    out = set()
    for combo in itertools.product(*[[(op, num, x) for x in v] for op, num, v in values]):
        acc, acc_num = "", True
        for op, num, x in combo:
            if acc_num and num and re.fullmatch(r"-?\d+", x):
                acc = str(int(acc or 0) + (int(x) if op == "+" else -int(x)))
            else:
                acc, acc_num = acc + x, False
        out.add(acc)
    return sorted(out)

def union(*lists):
    return None if any(l is None for l in lists) else sorted(set(sum(lists, [])))

def term(t, where):
    t = re.sub(r"\.ToString\(\)$", "", t.strip())
    m = re.fullmatch(r'@"((?:[^"]|"")*)"', t)
    if m:
        return [m.group(1).replace('""', '"')]
    m = re.fullmatch(r'"((?:[^"\\]|\\.)*)"', t)
    if m:
        return [re.sub(r"\\(.)", r"\1", m.group(1))]
    m = re.fullmatch(r'\$"(.*)"', t)
    if m:
        parts = re.split(r"\{([^}]*)\}", m.group(1))
        vals = [[p] if i % 2 == 0 else evaluate(p, where) for i, p in enumerate(parts)]
        return None if None in vals else ["".join(p) for p in itertools.product(*vals)]
    if re.fullmatch(r"-?\d+", t):
        return [t]
    m = re.fullmatch(r"(?:Core\.)?RNG\.NextInt\((\d+),\s*(\d+)\)", t)
    if m:
        return [str(i) for i in range(int(m.group(1)), int(m.group(2)) + 1)]
    m = re.fullmatch(r"(?:LanguageManager\.)?GetLanguageDependentFileName\((.*)\)", t)
    if m:
        v = evaluate(m.group(1), where)
        return None if v is None else sorted({n for x in v for n in language_names(x)})
    if t.startswith("(") and find_top(t[1:], ")") == len(t) - 2:
        return evaluate(t[1:-1], where)
    key = re.sub(r"\s+", "", t)
    for k in (os.path.basename(where) + ":" + key, key):
        if k in VARS:
            return VARS[k]
    if (where, key) in _busy or where not in SOURCES:
        return None
    if (where, key) not in _known:
        _busy.add((where, key))
        _known[where, key] = from_code(SOURCES[where], key, where)
        _busy.discard((where, key))
    return _known[where, key]

_busy, _known = set(), {}

def from_code(text, key, where):
    """Values of a method's returns, a loop counter's range, a variable's assignments, the arguments its
    method's callers (or the maps' objects) pass for it, and the cases it is compared with."""
    m = re.fullmatch(r"(?:\w+\.)?(\w+)\(\w*\)", key)
    if m:
        d = re.search(r"\b" + m.group(1) + r"\([^)]*\)\s*\{", text)
        if not d:
            return None
        body = text[d.end():d.end() + [i for i, ch in tops(text[d.end():])][-1]]
        return union(*[evaluate(r, where) for r in re.findall(r"\breturn\s+([^;]+);", body)] or [None])
    m = re.fullmatch(r"(?:this\.)?(\w+)", key)
    if not m:
        return None
    name = m.group(1)
    f = re.search(r"foreach\s*\(\s*(?:string|var)\s+" + name + r"\s+in\s+new\s*(?:string\s*)?\[\s*\]\s*\{([^}]*)\}", text)
    if f:
        return union(*[evaluate(v, where) for v in split_top(f.group(1), ",")])
    f = re.search(r"for\s*\(\s*(?:int|var)\s+" + name + r"\s*=\s*(\d+)\s*;\s*" + name + r"\s*(<=?)\s*(\d+)\s*;", text)
    if f:
        return [str(i) for i in range(int(f.group(1)), int(f.group(3)) + (f.group(2) == "<="))]
    found = set()
    for v in re.findall(r"(?<![\w.])(?:this\.)?" + name + r"\s*=(?!=)\s*([^;]+);", text):
        found |= set(evaluate(v, where) or [])
    if found and re.search(r"\b" + name + r"\s*(\+\+|\+=)", text) and all(re.fullmatch(r"-?\d+", v) for v in found):
        found |= set(rng(min(map(int, found)), max(map(int, found)) + 3))
    for d in re.finditer(r"(\w+)\s*\(([^()]*(?:\([^()]*\))?[^()]*)\)\s*(?::\s*(?:base|this)\s*\(|\{)", text):
        params = split_top(d.group(2), ",")
        idx = [i for i, prm in enumerate(params) if re.fullmatch(r"[\w.<>\[\]]+\s+" + name + r"(\s*=.*)?", prm)]
        if not idx or d.group(1) in ("if", "for", "foreach", "while", "switch", "catch", "using"):
            continue
        found |= {str(o[name]) for o in MAP_OBJECTS if o["type"] == d.group(1) and name in o}
        for caller, ctext in SOURCES.items() if re.search(r"\bclass\s+" + d.group(1) + r"\b", text) else [(where, text)]:
            if d.group(1) not in ctext:
                continue
            for c in re.finditer(r"(?:\bnew\s+|(?<![\w.]))" + d.group(1) + r"\s*\(", ctext):
                args = call_args(ctext, c.end() - 1)
                if c.start() == d.start():
                    continue
                if len(args) > idx[0] and ":" not in args[idx[0]].split("?")[0]:
                    found |= set(evaluate(args[idx[0]], caller) or [])
    found |= set(re.findall(r"(?<![\w.])(?:this\.)?" + name + r"\s*==\s*[\"']([^\"']*)[\"']", text))
    for sw in re.finditer(r"switch\s*\(\s*(?:this\.)?" + name + r"\s*\)\s*\{", text):
        body = text[sw.end():sw.end() + [i for i, ch in tops(text[sw.end():])][-1]]
        found |= {a or b for a, b in re.findall(r"case\s+(?:[\"']([^\"']*)[\"']|(-?\d+))\s*:", body)}
    return sorted(found) or None

def calls(pattern, argument=0):
    """(file, expression) of the given argument of every call matching pattern."""
    for path, text in SOURCES.items():
        for m in re.finditer(pattern + r"\s*\(", text):
            args = call_args(text, m.end() - 1)
            if len(args) > argument and not re.match(r"(string|String|T)\s", args[argument]):
                yield path, args[argument]

# ---------------------------------------------------------------- values the sources leave to maps, saves and enums
LANGUAGE_SUFFIXES = ["", "EN"]  # LanguageManager: Portuguese files bare, English ones with "EN"

def language_names(name):
    return [name + s for s in LANGUAGE_SUFFIXES]

def rng(a, b):
    return [str(i) for i in range(a, b + 1)]

WORLDS, STAGES = rng(0, 11), rng(0, 7)
VARS = {
    "GetCurrentLanguagePrefix(true)": LANGUAGE_SUFFIXES,
    "LanguageManager.GetCurrentLanguagePrefix(true)": LANGUAGE_SUFFIXES,
    "GetCurrentLanguagePrefix()": ["PT_BR", "EN"],
    "LanguageManager.GetCurrentLanguagePrefix()": ["PT_BR", "EN"],
    "LanguageManager.GetMelodiesPath()": ["Melodies" + s + "/" for s in LANGUAGE_SUFFIXES],
    "Sandbox.Self.currentWorld": WORLDS, "Scenes.Sandbox.Self.currentWorld": WORLDS,
    "Sandbox.Self.currentStage": STAGES, "StageIntro.cs:world": WORLDS, "StageIntro.cs:act": STAGES, "currentWorld": WORLDS,
    "currentStage": STAGES, "parameters[0]": WORLDS, "parameters[1]": STAGES,
    "PrincesaEntreFases.cs:parameters[0]": ["0"] + [str(w * 10 + 5) for w in range(1, 12)] + ["99"],
    "PrincesaEntreFases.cs:id": ["0"] + [str(w * 10 + 5) for w in range(1, 9)],
    "BigTornado.cs:name": ["leaf1", "leaf2", "rubble1", "rubble2", "rubble3", "rubble4", "pacoquitula",
                           "knight_leg", "knight_shoulder", "bone1", "bone2", "knight_arm"],
    "ConsumableItem.cs:itemType": ["HP_S", "HP_M", "HP_L", "Energy", "DEF", "DMG"],
    "MinibossStone.cs:index": rng(1, 8),
    "textureID": rng(1, 4), "BigMeteor.cs:textureType": rng(1, 3), "CustomDoor.cs:type": rng(1, 6),
    "MathHelper.Clamp(type,1,7)": rng(1, 7), "GatoProjectile.cs:type": rng(1, 5),
    "Stalactite.cs:size": rng(1, 3), "GlassPart.cs:size": rng(1, 3), "WaterBubbles.cs:_bolhaID": rng(1, 5),
    "GetJarName(size)": ["Objects/" + a + "jar" + str(i) for a in ("", "astec_") for i in (1, 2, 3)],
    "PushableBox.cs:texture": [""],
    "FallingPlatform.cs:GetPath()": ["Objects/plat" + s for s in STAGES] + ["Objects/plat_castle", "Objects/plat_cave",
                                     "Levels/11/sand_plataform", "Levels/9/plat_mansion"],
    "FallingRock.cs:area.Width": sorted({str(o["width"]) for o in MAP_OBJECTS if o["type"] == "FallingRock"}) or ["32"],
    "FallingRock.cs:area.Height": sorted({str(o["height"]) for o in MAP_OBJECTS if o["type"] == "FallingRock"}) or ["32"],
    "TextureObject.cs:texture": sorted({o["texture"] for o in MAP_OBJECTS if o["type"] == "TextureObject" and "texture" in o}),
}

# ---------------------------------------------------------------- textures
FOLDER_LOOK = {  # colour and default size of a texture by its first folder
    "Menu": ((60, 60, 110), (80, 16)), "Pause": ((60, 60, 110), (64, 16)), "Hud": ((50, 100, 60), (32, 32)),
    "Mapa": ((60, 110, 140), (32, 32)), "Objects": ((120, 90, 50), (32, 32)), "Enemies": ((150, 50, 50), (32, 32)),
    "NPCs": ((150, 110, 160), (32, 32)), "Levels": ((90, 90, 90), (32, 32)), "Skins": ((200, 170, 60), (32, 32)),
    "Particles": ((220, 220, 220), (8, 8)), "Textbox": ((40, 40, 80), (18, 18)), "Tooltip": ((40, 40, 80), (64, 16)),
}
SIZES = {  # where the code's arithmetic or the screen needs a size of its own
    "pixel": (1, 1), "Objects/branco": (1, 1), "cinema": (853, 40), "space": (853, 360), "clouds": (853, 360), "lame_transition": (1800, 360),
    "Menu/bg": (853, 360), "Menu/bgmainMenu": (854, 360), "Menu/bgsubMenu": (853, 360), "Menu/frame": (160, 120),
    "Hud/logo1": (640, 360), "Hud/logo2": (640, 360), "Hud/logo3": (640, 360), "Objects/barra loading": (200, 60),
    "Mapa/cursor": (120, 20), "Mapa/cursor select": (80, 100), "Mapa/base": (1400, 1600), "Mapa/base2": (1400, 1600),
    "Mapa/hud": (853, 40), "Mapa/lava": (64, 16), "Menu/Save/chibihero": (192, 128), "NPCs/villager6": (320, 64),
    "NPCs/blacksmith": (512, 128), "NPCs/blacksmith_2": (512, 128), "NPCs/shopkeeper1": (640, 64), "NPCs/shopkeeper2": (320, 64),
    "NPCs/racketboy": (768, 192), "NPCs/guard": (768, 128), "NPCs/barman": (128, 128), "NPCs/carameldog-Sheet": (752, 42),
    "Objects/checkpoint": (352, 96), "Objects/nave_ss": (416, 368), "Levels/0/porta": (480, 96),
    "Mapa/fase1": (128, 136), "Mapa/fasevila": (112, 106), "Mapa/fase2": (143, 228), "Mapa/fase3": (153, 257),
    "Mapa/fase4": (144, 167), "Mapa/fase5": (112, 147), "Mapa/fase6": (112, 147), "Mapa/fase7": (176, 236), "Mapa/bolinha": (13, 8), "Hud/stage_intro": (320, 107), "Objects/moeda": (96, 16), "Menu/Discord": (80, 16),
}
SIZES.update({"NPCs/villager%d" % i: (384, 128) for i in (1, 2, 3, 4, 5, 7)})
SIZES.update({"Enemies/slime": (512, 192), "Enemies/death_anim": (840, 120), "Objects/chest": (420, 38), "Objects/lever": (96, 32),
              "Objects/spring": (384, 64), "Particles/fireball": (640, 134), "Objects/custom_door_4": (320, 105),
              "Objects/custom_door_5": (320, 105), "Objects/custom_door_6": (518, 133)})
SIZES.update({"Objects/custom_door_%d" % i: (1344, 96) for i in (1, 2, 3)})
SIZES.update({"Skins/%s/%s" % (f, n): s for f in ("Heroi", "HeroiSombrio", "HeroiDourado")
              for n, s in (("heroi", (256, 48)), ("mapa", (192, 128)), ("cabeca", (32, 32)), ("preview", (64, 64)), ("ssj", (1120, 800)),
                           ("bestarangue", (136, 30)))})
WHITE = {"pixel", "Objects/branco"}
CLEAR = {"Menu/bg", "Menu/bgmainMenu", "clouds"}  # drawn over other screens: a transparent frame
BIG = 256 * 256  # larger ones are written as .png, which the ContentManager reads when there is no .xnb

def png(path, w, h, pixels):
    raw = b"".join(b"\0" + pixels[y * w * 4:(y + 1) * w * 4] for y in range(h))
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    write(path, b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
          + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))

def texture(name, size=None, rgba=None, label=True, pixels=None):
    look = FOLDER_LOOK.get(name.split("/")[0], ((110, 110, 110), (32, 32)))
    w, h = size or SIZES.get(name) or SIZES.get(name[:-2] if name.endswith("EN") else "") or look[1]
    rgba = rgba or ((255, 255, 255, 255) if name in WHITE else (0, 0, 0, 0) if name in CLEAR else look[0] + (255,))
    px = bytearray(pixels or bytes(rgba) * (w * h))
    if name == "lame_transition":  # the curtain: its left screen-width opaque black
        px = bytearray((bytes((0, 0, 0, 255)) * 853 + bytes(4 * (w - 853))) * h)
    text = os.path.basename(name)
    if label and rgba[3] == 255 and w >= 6 * len(text) + 2 and h >= 10:
        draw_text(px, w, h, 1, 1, text, (255, 255, 255, 255))
    if w * h > BIG:
        return png(name + ".png", w, h, px)
    data = bytes(px)
    write(name + ".xnb", xnb("Microsoft.Xna.Framework.Content.Texture2DReader",
                             struct.pack("<iiiii", 0, w, h, 1, len(data)) + data))

def texture_names():
    names = set()
    for pattern in (r"\bLoadTexture", r"\bLoad<Texture2D>", r"\bLoadLanguageDependentTexture"):
        for where, expr in calls(pattern):
            values = evaluate(expr, where)
            if values is None:
                UNRESOLVED.add((where, expr))
            for n in values or []:
                names.update(language_names(n) if "Dependent" in pattern else [n])
                LOADED.setdefault(where, set()).update(language_names(n) if "Dependent" in pattern else [n])
    return {n for n in names if n and not n.endswith("/")}

# ---------------------------------------------------------------- sprite sheets: as large as the frames that the
# AddAnimation calls on them read (pixels, atlas regions, or fractions of the sheet's side), unless SIZES says otherwise
LOADED = {}  # source file -> texture names it loads
CELL = 48  # a frame cut as a fraction of its sheet (texture.Width / 6) comes out this large

def num(e):
    return int(eval(e.replace("/", "//"))) if re.fullmatch(r"(0x[\da-fA-F]+|[\d\s+\-*/()])+", e) else None

def frame_count(e):
    if "Point" in e:
        return len(re.findall(r"new\s+Point\s*\(", e))
    m = re.search(r"\{(.*)\}", e, re.S)
    if not m:
        return num(e)
    v = [num(x) for x in split_top(m.group(1), ",")]
    return None if None in v else max(v) + 1

def assigned(name, text):
    """The right-hand sides assigned to name, or to one of its members (name.animation.spriteSheet = ...)."""
    return re.findall(r"(?<![\w.])(?:this\.)?" + re.escape(name) + r"(?:\.\w+)*\s*=(?![=>])\s*([^;]+);", text)

def dim(e, where, text, depth=0):
    """A frame side: ("px", pixels), ("of", n) for the sheet's side / n, or None."""
    e = re.sub(r"^\(\s*(?:int|float)\s*\)\s*", "", e.strip())
    while e.startswith("(") and find_top(e[1:], ")") == len(e) - 2:
        e = e[1:-1].strip()
    if num(e) is not None:
        return ("px", num(e))
    m = re.fullmatch(r"(?:[\w.]+\.)?(?:Width|Height)(?:\s*/\s*(.+))?", e)
    if m:
        d = dim(m.group(1), where, text, depth + 1) if m.group(1) else ("px", 1)
        return ("of", d[1]) if d and d[0] == "px" and d[1] > 0 else None
    if re.fullmatch(r"(?:this\.)?\w+", e) and depth < 3:
        for v in assigned(e.split(".")[-1], text):
            d = dim(v, where, text, depth + 1)
            if d:
                return d
    v = [int(x) for x in evaluate(e, where) or [] if re.fullmatch(r"\d+", x)] if re.fullmatch(r"[\w.]+", e) else []
    return ("px", max(v)) if v else None

def atlas_frames():
    frames = {}
    for text in SOURCES.values():
        for m in re.finditer(r'(?:AddState\(\s*"([^"]+)"\s*,\s*\w+|GetTxCoords\(\s*"([^"]+)"\s*\))\s*,\s*(\d+)', text):
            frames[m.group(1) or m.group(2)] = int(m.group(3))
    return frames

ATLAS_FRAME = (32, 48)

def rect(e, where, text, depth=0):
    """(x, y, w, h) of a Rectangle expression: literal, an atlas region (as atlases() writes it), or a variable holding one."""
    e = e.strip()
    m = re.fullmatch(r"new\s+Rectangle\s*\((.*)\)", e, re.S)
    if m:
        v = [num(a) for a in split_top(m.group(1), ",")]
        return tuple(v) if len(v) == 4 and None not in v else None
    m = re.fullmatch(r"[\w.]+\.GetTxCoords\s*\((.*)\)", e, re.S)
    if m:
        n = max([atlas_frames().get(r, 4) for r in evaluate(m.group(1), where) or []] or [4])
        return (0, 0, ATLAS_FRAME[0] * n, ATLAS_FRAME[1])
    if re.fullmatch(r"\w+", e) and depth < 2:
        for v in assigned(e, text):
            r = rect(v, where, text, depth + 1)
            if r:
                x, y, w, h = r
                for side, value in re.findall(r"(?<![\w.])" + e + r"\.(Width|Height)\s*=\s*(\d+)\s*;", text):
                    w, h = (int(value), h) if side == "Width" else (w, int(value))
                return (x, y, w, h)
    return None

def animation_needs(text, where):
    """(receiver, width, height) that each AddAnimation call of text needs of its sheet; each side is
    ("px", pixels) or ("of", n) (n frames of CELL pixels)."""
    for m in re.finditer(r"((?:[\w\]\[]+\.)*)\bAddAnimation(C?)\s*\(", text):
        args = call_args(text, m.end() - 1)
        if re.match(r"(string|int|Rectangle)\s", args[1] if len(args) > 1 else "string "):
            continue
        named = dict(re.match(r"(\w+)\s*:\s*(.*)", a, re.S).groups() for a in args if re.match(r"\w+\s*:(?!:)", a))
        args = [a for a in args if not re.match(r"\w+\s*:(?!:)", a)] + ["0"] * 8
        receiver = re.sub(r"^(this|base)\.", "", m.group(1)).split(".")[0]
        r = rect(args[1], where, text)
        if r:
            yield receiver, ("px", r[0] + r[2]), ("px", r[1] + r[3])
            continue
        at = 5 if "Point" in args[3] else 6
        fw, fh, n = dim(args[1], where, text), dim(args[2], where, text), frame_count(args[3])
        if n is None:
            n = (dim(args[3], where, text) or ("px", 1))[1]
        x = dim(named.get("frameCoordX", named.get("frameNumberX", args[at])), where, text)
        y = dim(named.get("frameCoordY", named.get("frameNumberY", args[at + 1])), where, text)
        x = x[1] if x and x[0] == "px" else 0
        y = y[1] if y and y[0] == "px" else 0
        if not m.group(2) and fw and fh and fw[0] == fh[0] == "px":  # AddAnimation counts its place in frames
            x, y = x * fw[1], y * fh[1]
        yield (receiver, fw and (("px", x + n * fw[1]) if fw[0] == "px" else fw),
               fh and (("px", y + fh[1]) if fh[0] == "px" else fh))

def sheet_names(receiver, where, text, names, depth=0):
    """The textures that a receiver (a variable holding an animation or an object) is given in text."""
    found = set()
    for v in assigned(receiver, text) if receiver else []:
        for c in re.finditer(r"\bLoad(?:Texture|<Texture2D>)\s*\(", v):
            found.update(n for n in evaluate(call_args(v, c.end() - 1)[0], where) or [] if n in names)
        found.update(n for n in re.findall(r'"([^"]+)"', v) if n in names)
        for a in re.findall(r"new\s+\w+\s*\(\s*(\w+)\s*[,)]", v) if depth < 2 else []:
            found |= sheet_names(a, where, text, names, depth + 1)
    return found

def sheet_sizes(names):
    sheets = {}
    def need(name, w, h):
        size = sheets.get(name, FOLDER_LOOK.get(name.split("/")[0], (0, (32, 32)))[1])
        px = lambda d: 0 if not d else d[1] if d[0] == "px" else d[1] * CELL
        sheets[name] = (max(size[0], px(w)), max(size[1], px(h)))
    for where, loaded in LOADED.items():  # literal frames: on every sheet that their file loads
        w = h = 0
        base = re.search(r"\bclass\s+\w+\s*:\s*(\w+)", SOURCES[where])  # a subclass that only swaps the sheet keeps its base's animations
        text = SOURCES[where] if "AddAnimationC" in SOURCES[where] or not base else next(
            (t for t in SOURCES.values() if re.search(r"\bclass\s+" + base.group(1) + r"\b", t)), "")
        for m in re.finditer(r"\bAddAnimationC\s*\(", text):
            args = call_args(text, m.end() - 1)
            named = dict(re.match(r"(\w+)\s*:\s*(.*)", a, re.S).groups() for a in args if re.match(r"\w+\s*:(?!:)", a))
            args = [a for a in args if not re.match(r"\w+\s*:(?!:)", a)] + ["0"] * 8
            at = 5 if "Point" in args[3] else 6
            fw, fh, n = num(args[1]), num(args[2]), frame_count(args[3])
            x, y = num(named.get("frameCoordX", args[at])), num(named.get("frameCoordY", args[at + 1]))
            if None not in (fw, fh, n, x, y):
                w, h = max(w, x + n * fw), max(h, y + fh)
        for name in loaded if w else []:
            need(name, ("px", w), ("px", h))
    # every frame, also those computed from the sheet or read from an atlas: on the sheet its animation is given
    own = {}  # class -> the needs of the animations it adds on its own sheet
    for where in sorted(SOURCES):
        cuts = [m.start() for m in re.finditer(r"\bclass\s+\w+", SOURCES[where])] or [0]
        for text in (SOURCES[where][a:b] for a, b in zip(cuts, cuts[1:] + [None])):  # each class apart
            cls, loaded = re.match(r"(?:class\s+(\w+))?", text).group(1), LOADED.get(where, set())
            sheet = {n for m in re.finditer(r"\bbase\s*\(", text) for v in call_args(text, m.end() - 1)
                     for c in re.finditer(r"\bLoadTexture\s*\(", v) for n in evaluate(call_args(v, c.end() - 1)[0], where) or []}
            sheet |= set().union(*[sheet_names(r, where, text, names) for r in ("texture", "animation", "spriteSheet")])
            for receiver, w, h in animation_needs(text, where):
                targets, px = sheet_names(receiver, where, text, names), all(d is None or d[0] == "px" for d in (w, h))
                if receiver in ("", "animation", "anim", "spriteSheet", "texture"):  # the object's own sheet
                    own.setdefault(cls, []).append((w, h))
                    targets |= sheet or (loaded if px or len(loaded) == 1 else set())
                for name in sorted(targets or (loaded if px else ())):
                    need(name, w, h)
    for where in sorted(LOADED):
        text = SOURCES[where]
        base = re.search(r"\bclass\s+\w+\s*:\s*(\w+)", text)  # a subclass that only swaps the sheet keeps its base's animations
        if base and "AddAnimation" not in text:
            for name in sorted(LOADED[where]):
                for w, h in own.get(base.group(1), []):
                    need(name, w, h)
        for v, c in re.findall(r"(\w+)\s*=\s*new\s+(\w+)\s*\(", text):  # an object of a class whose sheet is swapped here
            for name in sorted(sheet_names(v, where, text, names)):
                for w, h in own.get(c, []):
                    need(name, w, h)
    SIZES.update({n: s for n, s in sheets.items() if n not in SIZES and not (n.endswith("EN") and n[:-2] in SIZES)})

# ---------------------------------------------------------------- effects (MGFX 10 for OpenGL)
# Each is a pixel shader only, sampling the sprite texture times the vertex colour (SpriteBatch keeps its own
# vertex shader); it declares every parameter its callers set, with the type they set it with.
F, F2, F3, F4, TEX = ("f", 0, 1, 1), ("f", 1, 1, 2), ("f", 1, 1, 3), ("f", 1, 1, 4), ("t", 3, 0, 0)
COLORIZE = [("tintColor", F4), ("colors", F4 + (8,)), ("factor", F), ("addedBrightness", F)]
GLITCH = [("MaskTexture", TEX)] + [(n, F) for n in ("_GreenLinesStrenght", "_BoxesLevel", "_GreenLevel", "_BoxOffsetX",
          "_BoxOffsetY", "_InvertUVx", "_InvertUVy", "_changeColors", "_I1cx", "_I1cy", "_I2cx", "_I2cy",
          "_GlitchnessBoxes", "_GlitchnessGreens")] + [("glitchTiling", F4)]
EFFECTS = {
    "Tint": [("tintColor", F4)], "Colorize": [("tintColor", F4), ("factor", F)],
    "Gorillize": COLORIZE, "Eaglify": COLORIZE, "Yetify": COLORIZE,
    "FadeObject": [("transitionSize", F), ("factor", F), ("leftToRight", F)],
    "Edgy": [("pixelSize", F2), ("offsetY", F)],
    "Dash": [(n, F) for n in ("_Strength", "_Speed", "_Frequency", "_Time", "_Direction")],
    "BurningPaper": [("MaskTexture", TEX), ("burnLevel", F), ("glowColor", F4), ("burnK", F)],
    "RadialBlur": [("center", F2), ("strength", F), ("width", F), ("nsamples", F)],
    "ColorMultiply": [("progress", F), ("increment", F)],
    "HeatEffect": [("offsetY", F), ("variationDislocation", F)],
    "WaterEffect": [("offsetY", F), ("variationDislocation", F), ("MaskTexture", TEX)],
    "ShockwaveEffect": [("center", F2), ("progress", F), ("shockParams", F3), ("effectiveness", F), ("aspectRationFix", F2)],
    "Glitch": GLITCH, "GlitchAlpha": GLITCH + [(n, F) for n in ("_alphaControl", "_alphaAditionBoxes", "_alphaAditionLines")],
    "AuroraBorealis": [("Texture1", TEX), ("Texture2", TEX), ("Texture3", TEX), ("Time", F), ("PosX", F)],
    "BrightPass": [("factor", F)], "Blur": [],
    "LowLife": [("color", F4), ("progress", F), ("addColor", F4), ("effectiveness", F), ("pi", F)],
    "Grayscale": [("factor", F), ("grayscaleMultiplier", F3)], "Invert": [("enabled", F)],
    "gBlur": [("TexSize", F2), ("progress", F), ("r", F), ("g", F), ("b", F)],
}
PIXEL_SHADER = b"""#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
"""

def effect(name, params):
    i32 = lambda n: struct.pack("<i", n)
    def parameter(pname, kind):
        t, cls, rows, cols = kind[:4]
        head = bytes([cls, 7 if t == "t" else 3]) + xstr(pname) + xstr("") + i32(0) + bytes([rows, cols])
        if len(kind) > 4:  # array: its elements, no data of its own
            return head + i32(kind[4]) + b"".join(parameter("", kind[:4]) for _ in range(kind[4])) + i32(0)
        return head + i32(0) + i32(0) + (b"" if t == "t" else b"\0" * 4 * rows * cols)
    params = params + [("Texture", TEX)]
    shader = (b"\0" + i32(len(PIXEL_SHADER)) + PIXEL_SHADER + b"\1" + bytes([0, 0, 0, 0]) + xstr("ps_s0")
              + bytes([len(params) - 1]) + b"\0\0")
    passes = b"".join(xstr("P%d" % i) + i32(0) + i32(-1) + i32(0) + b"\0\0\0" for i in range(2))
    body = (i32(0) + i32(1) + shader + i32(len(params)) + b"".join(parameter(n, k) for n, k in params)
            + i32(1) + xstr("Technique1") + i32(0) + i32(2) + passes + b"MGFX")
    mgfx = b"MGFX" + bytes([10, 0]) + i32(zlib.crc32(name.encode() + body) & 0x7FFFFFFF) + body
    write("Shaders/" + name + ".xnb", xnb("Microsoft.Xna.Framework.Content.EffectReader", i32(len(mgfx)) + mgfx))

# ---------------------------------------------------------------- sounds: silent PCM WAV under every name FMOD opens
VARS["SoundExtention.ogg"] = [".ogg"]
SOUND_CALLS = [(r"\bCreateSound", 1), (r"\bCreateDisconectedMelodyEvent", 1), (r"\bFile\.Exists", 0)]

def wav(name, seconds, rate=2000):
    n = int(rate * seconds)
    write(name, b"RIFF" + struct.pack("<I", 36 + n) + b"WAVEfmt " + struct.pack("<IHHIIHH", 16, 1, 1, rate, rate, 1, 8)
          + b"data" + struct.pack("<I", n) + b"\x80" * n)

def sound_length(name):  # a stage's base music holds its harmonies' entry points (see music_events)
    if re.fullmatch(r"Music/\d+/Act\d+/base\.ogg", name):
        return 8
    return 4 if name.startswith("Music/") and "/Melodies" not in name or "Final" in name or "Prologo" in name else 0.5

def scripted_events():  # (world, act, event names, harmony expressions, count) of each ScriptedEventsManager entry
    manager = SOURCES.get(os.path.join("src", "Engine", "Music", "ScriptedEventsManager.cs"), "")
    for block in re.split(r"(?=currentWorld\s*==\s*\d+\s*&&[^)]*currentStage\s*==\s*\d+)", manager)[1:]:
        w, a = re.match(r"currentWorld\s*==\s*(\d+)\s*&&[^)]*currentStage\s*==\s*(\d+)", block).groups()
        for m in re.finditer(r"new\s+\w+\s*\(\s*hero\s*,", block):
            args = call_args(block, block.index("(", m.start()))
            count = int(args[-1]) if re.fullmatch(r"\d+", args[-1]) else 1
            yield w, a, evaluate(args[1], "") or [], split_top(args[4][args[4].index("{") + 1:args[4].rindex("}")], ","), count

# the music events an act's code waits for (the "Event" + ID switch each sets, the switches its tags set), played at the
# act's EventBlock once the switches of its conditions are on: world, act -> ID, harmony, conditions (switches), tags;
# 1-1, 7-1, 9-3 and 10-1 to 10-3 open with a melody, as their cutscenes that meet a bar's end stop and restart the
# current one; the village plays it once world 10 is beaten, when its guard's beach cutscene can start
MUSIC_EVENTS = {("0", "1"): [("001", "M1", "g_world10Beaten", "")],
                ("1", "1"): [("001", "M1V1", "", "")], ("7", "1"): [("001", "M2", "", "")],
                ("7", "3"): [("Transformacao", "M1", "Transformando", "start:CanMorph"),
                             ("UltimasPalavras", "M1", "BruxoIsDead", "cutscene:Cutscene73SwordAndSorcery")],
                ("8", "3"): [("001", "M1", "", ""), ("002", "M2", "intro", ""), ("003", "M3", "Event002", ""),
                             ("Papafala", "M4", "CanPlayMorte", "start:canEnterCut")],
                ("9", "3"): [("001", "M13", "", "")], ("10", "1"): [("001", "M1", "", "")],
                ("10", "2"): [("001", "M1", "", "")], ("10", "3"): [("001", "M1", "", "")]}

def sound_names():
    names = set()
    for pattern, argument in SOUND_CALLS:
        for where, expr in calls(pattern, argument):
            values = evaluate(expr, where)
            if values is None:
                UNRESOLVED.add((where, expr))
            names.update(values or [])
    for where, expr in calls(r"\bCreateSceneFX"):
        names.update("Content/Sound/NewFX/" + n + ".ogg" for n in evaluate(expr, where) or [])
    for w, a, events, harmonies, count in scripted_events():
        for event in events:
            for melodies in VARS["LanguageManager.GetMelodiesPath()"]:
                base = "Content/Music/%s/Act%s/%s%s" % (w, a, melodies, event)
                names.update([base + " %d.ogg" % i for i in range(1, len(harmonies) + 1)] if count > 1 else [base + ".ogg"])
    for (w, a), events in MUSIC_EVENTS.items():
        names.update("Content/Music/%s/Act%s/%s%s.ogg" % (w, a, melodies, e[0]) for e in events for melodies in VARS["LanguageManager.GetMelodiesPath()"])
    return {n.replace("Content /", "Content/")[len("Content/"):] for n in names
            if n.startswith(("Content/", "Content /")) and re.search(r"\.(ogg|wav|mp3)$", n)}

def music_events(names):
    """MusicManager's events.xml (MusicInfo, XmlSerializer) beside each stage's base music: an INTRO and each
    harmony its scripted events and music events ask for, spread over the music; two idle loop areas; event group 0 for
    an EventBlock, with the act's music events."""
    harmonies = {k: {e[1] for e in events} for k, events in MUSIC_EVENTS.items()}
    for w, a, _, hs, _ in scripted_events():
        for v in union(*[evaluate(h) or [] for h in hs]):  # GimmickManager.VerifyVariation: 1-1 appends variation 1-4
            harmonies.setdefault((w, a), set()).update([v[:-1] + str(i) for i in range(1, 5)] if (w, a) == ("1", "1") else [v])
    for name in names:
        m = re.fullmatch(r"(Music/(\d+)/Act(\d+)/)base\.ogg", name)
        if not m:
            continue
        end = int(sound_length(name) * 1000)
        ids = ["INTRO"] + sorted(harmonies.get(m.group(2, 3), ()), key=lambda h: [int(n) for n in re.findall(r"\d+", h)])
        step = end // (len(ids) + 1)
        x = ['<?xml version="1.0"?>', '<MusicInfo>', '<loopAreaInfo>']
        x += ['<LoopAreaInfo><ID>%d</ID><times><int>%d</int><int>%d</int></times></LoopAreaInfo>' % (i + 1, i * end // 2, (i + 1) * end // 2 - 10)
              for i in range(2)]
        events = "".join('<SubEvent><tags>%s</tags><musicID>%s</musicID><eventID>%s</eventID><conditions>%s</conditions></SubEvent>'
                         % (t, h, e, c) for e, h, c, t in MUSIC_EVENTS.get(m.group(2, 3), []))
        x += ['</loopAreaInfo>', '<eventGroupList><EventGroup><ID>0</ID><eventAreas><EventArea><index>1,2,3,4</index>'
              + ('<subEventList>%s</subEventList>' % events if events else '<subEventList />')
              + '</EventArea></eventAreas></EventGroup></eventGroupList>', '<eventInfo>']
        x += ['<EventInfo><ID>%s</ID><loop_area_ID>0</loop_area_ID><entry_time>%d</entry_time><duration>%d</duration></EventInfo>'
              % (h, i * step, step) for i, h in enumerate(ids)]
        write(m.group(1) + "events.xml", "\n".join(x + ['</eventInfo>', '</MusicInfo>', '']))

# ---------------------------------------------------------------- fonts: BMFont XML and a page of drawn glyphs

def fonts():  # every "Content/Fonts/<name>.fnt" the sources open; its line height is the 16 or 8 in its name
    page = bytearray(128 * 96 * 4)
    chars = ""
    for i, code in enumerate(GLYPH_CODES):
        x, y = i % 16 * 8, i // 16 * 8
        draw_text(page, 128, 96, x, y, chr(code), (255, 255, 255, 255))
        chars += '    <char id="%d" x="%d" y="%d" width="5" height="8" xoffset="0" yoffset="{top}" xadvance="6"/>\n' % (code, x, y)
    for name in sorted({f for t in SOURCES.values() for f in re.findall(r'Content/Fonts/(\w+)\.fnt', t)}):
        line = 16 if "16" in name else 8
        top = (line - 8) // 2
        texture("Fonts/%s_0" % name, (128, 96), (0, 0, 0, 0), False, page)
        write("Fonts/%s.fnt" % name, '<?xml version="1.0"?>\n<font>\n'
              '  <info face="%s" size="%d" bold="0" italic="0" charset="" unicode="1" stretchH="100" smooth="0" aa="1" padding="0,0,0,0" spacing="1,1" outline="0"/>\n'
              '  <common lineHeight="%d" base="%d" scaleW="128" scaleH="96" pages="1" packed="0" alphaChnl="0" redChnl="4" greenChnl="4" blueChnl="4"/>\n'
              '  <pages>\n    <page id="0" file="%s_0.png"/>\n  </pages>\n  <chars count="%d">\n%s  </chars>\n</font>\n'
              % (name, line, line, top + 7, name, len(GLYPH_CODES), chars.replace("{top}", str(top))))

# ---------------------------------------------------------------- maps: tilesets, their collision data, backgrounds
TILE_COLOURS = {"solid": (110, 80, 50, 255), "semisolid": (160, 130, 80, 255), "slope": (110, 80, 50, 255),
                "ladder": (200, 170, 60, 255)}

def map_content():
    for path, m in MAPS.items():
        folder = "Levels/%s/" % os.path.basename(os.path.dirname(path))
        for t in m.get("tilesets", []):
            w, h, tw, th = t["imagewidth"], t["imageheight"], t["tilewidth"], t["tileheight"]
            cols = w // (tw + t.get("spacing", 0))
            props = t.get("tileproperties") or {}
            px = b"".join(bytes(TILE_COLOURS.get((props.get(str(y // th * cols + x // tw)) or {}).get("solid"), (60, 120, 60, 255)))
                          for y in range(h) for x in range(w))
            name = folder + os.path.splitext(os.path.basename(t["image"]))[0]
            texture(name, (w, h), label=False, pixels=px)
            write(name + "_collision.xnb", xnb("DumaCommon.CollisionDataReader, MelneTia", struct.pack("<i", w * h) + b"\1" * (w * h)))
        for l in m.get("layers", []):
            if l.get("type") == "imagelayer" and l.get("image"):
                texture(folder + os.path.splitext(os.path.basename(l["image"]))[0], (853, 360), (40, 50, 70, 255))

# ---------------------------------------------------------------- videos: a folder of numbered frames per clip
def videos(frames=90, w=640, h=360):
    for where, text in SOURCES.items():
        for m in re.finditer(r"\bVideo\.Create\s*\(", text):
            folder, name = call_args(text, m.end() - 1)
            for f in evaluate(folder, where) or []:
                for n in evaluate(name, where) or []:
                    clip = os.path.join(f, n)[len("Content/"):]
                    for frame in (0, frames - 1):
                        px = bytearray(bytes((20, 20, 30, 255)) * (w * h))
                        draw_text(px, w, h, 4, 4, "%s %d" % (n, frame), (255, 255, 255, 255))
                        png(clip + "/%d.png" % frame, w, h, px)

# ---------------------------------------------------------------- atlas coordinates read by TextureReader
def atlases(frame=ATLAS_FRAME):
    frames = atlas_frames()
    skins = [f for f in evaluate("folder", os.path.join("src", "Skin.cs")) or [] if f]
    atlas = {}
    for where, text in SOURCES.items():
        files = re.findall(r'new\s+(?:\w+\.)*TextureReader\s*\(\s*"(?:\./)?Content/([^"]+\.txt)"', text)
        files += ["Skins/%s/heroi.txt" % f for f in skins if re.search(r"\b\w+\.TextureReader\(\)", text)]
        for f in files:
            atlas.setdefault(f, set()).update(r for m in re.finditer(r"GetTxCoords\s*\(", text)
                                              for r in evaluate(call_args(text, m.end() - 1)[0], where) or [])
    for f, regions in atlas.items():
        write(f, "".join("%s = 0 0 %d %d\n" % (r, frame[0] * frames.get(r, 4), frame[1]) for r in sorted(regions)))

# ---------------------------------------------------------------- Spriter: one entity per file, one sprite per animation
# file | texture folder | animations | boxes (^box standing on the origin, else centred on it; box=n n pixels wide and high, else 48,
# as the boxes that a boomerang must touch before the collision box that marks it as having hit; box@a,b only in animations
# a and b, box!a,b in all but them; box@a:y raised y pixels there) | points (+ only in the second half of each animation,
# - only in the first half; @x,y pixels right of and below the entity's origin, such as the dragon's crystals at the height
# of the fireballs of the hero on its floor) | variables=default | sprite files. Each animation lasts past the latest time the code looks at it,
# or a:ms ms (the trap room head's Recover, which lasts until the crystal that the boss fades at 0.01 a frame is gone).
SPRITER = r"""
Enemies/bossEagle/Tempest_Eagle | Enemies/bossEagle | atirar_penas caindo_chao cansada cansada_hit dash dash_diagonal idle levantando morte tonta tornado trans_cansada_idle | collision_bounds hurt
Enemies/bossAlien/drones/shooting drone/drone | Enemies/bossAlien/drones/shooting drone | ataque caindo dano explodindo idle morte | collision_bounds hurt=64
Enemies/bossAlien/drones/hammer drone/drone | Enemies/bossAlien/drones/hammer drone | ataque_atingindo ataque_caindo ataque_prep chao_idle explodindo idle morte | collision_bounds hurt
Enemies/bossSpider/aranha | Enemies/bossSpider | Recover "attack L" "attack L_rachada" "attack R" "attack R_rachada" attack_L_recoil attack_R_recoil dano fraqueza idle idle_rachada morte morte_caindo morte_lava quebrando_L quebrando_R "shoot egg" "shoot egg_rachada" "side step_L" "side step_L_rachada" "side step_R" "side step_R_rachada" "step up" "step up_rachada" | collision_bounds hurt hurt_3 hurt_6 | +attack_point particle
Enemies/bossDragon/dragao | Enemies/bossDragon | Idle "azul destruida" "bolas de fogo" "cuspir veneno_idle" "cuspir veneno_prep" "cuspir veneno_return" "introdução" morte raios raiosSafe "tempestade de gelo_idle" "tempestade de gelo_prep" "tempestade de gelo_return" "verde destruida" "vermelha destruida" | hurt | cristal_vermelho_point@0,48 cristal_azul_point@0,48 cristal_verde_point@0,48 bola_fogo_point poison_point poison_point_1 bafp_gelo_point bafp_gelo_point_2 | | 77
Enemies/bossDragon/blob | Enemies/bossDragon | blob_bounce_2 | collision_bounds box_001
Enemies/bossDragon/winter_orb | Enemies/bossDragon | "ice ball"
Enemies/bossSorcerer/feiticeiro | Enemies/bossSorcerer | cutsceneLevantaPedra cutsceneOpenSecretPassage glitch hurt idle idleCut introducao_1 introducao_2 introducao_3 introducao_5 introducao_abrindo_olhos introducao_levantando introducao_sentado_idle introducap_4 missel_magico morte ofegante pre-morte raios sumido summon teleporte_aparecendo teleporte_sumindo transforming andando andando_assustado ataque_fatal caido "olhando assustado" | collision_bounds | olhos_1 olhos_2
Enemies/bossGorilla/master_gorilla | Enemies/bossGorilla | dash dropAttack hanging_attack hanging_idle idle jump jump__air landing laser laser_morte morte tonto | ^collision_bounds!jump__air ^collision_bounds@jump__air:8 ^hurt | -coco_point +coco_release
Enemies/bossGorilla_ciborgue/master_gorilla | Enemies/bossGorilla_ciborgue | dash dropAttack hanging_attack hanging_idle idle jump jump__air landing laser laser_morte morte tonto | ^collision_bounds!jump__air ^collision_bounds@jump__air:8 ^hurt | -coco_point +coco_release
Enemies/bossScorpion/scorpion | Enemies/bossScorpion | "Attack 2 Attack" "Attack 2 Idle" "Attack 2 Return" "Attack 2 Turn" "Attack 2 Walk" "Attack 2 Weak" Attack Death Idle Intro Walk | collision_bounds hit hurt hurt_sting | particle_point sting_point
Enemies/bossAranha/aranha | Enemies/bossAranha | idle
Enemies/bossSnake/Queen_Serpent | Enemies/bossSnake | "abaixo da terra" "abaixo da terra return" aparecendo "boca aberta" "boca aberta_return" "bola de fogo" "bola de fogo cima" desenterrando "engolindo bola de fogo" enterrando fraqueza fraqueza_levantando idle inicio inicio2 morte rabada | collision_bounds hurt ignoreHeroDamage collision_rabada mouth_area | "bola de fogo point" particle_point
Enemies/DLC_BEACH/bossSnake/Queen_Serpent | Enemies/DLC_BEACH/bossSnake | "abaixo da terra" "abaixo da terra return" aparecendo "boca aberta" "boca aberta_return" "bola de fogo" "bola de fogo cima" desenterrando "engolindo bola de fogo" enterrando fraqueza fraqueza_levantando idle inicio inicio2 morte rabada | collision_bounds hurt ignoreHeroDamage collision_rabada mouth_area | "bola de fogo point" particle_point
Enemies/bossAlien/alien | Enemies/bossAlien | apanhando_1a apanhando_1b apanhando_1c "escudo abrindo" "escudo fechado" "escudo fechando" "escudo fechando fresta" idle_1a idle_1b idle_1c idle_2 "introdução" "introdução_forma 3" "introdução_forma 3_001" laser_do_olho "morte_explosão" morte_inicio morte_movendo "olhando por fresta" pre_intro "primeira cut" "primeira morte" "primeira morte cut" "primeira morte cut_2" "tentáculo" "tentáculo_aparecendo" "tentáculo_ataque" "tentáculo_sumido" "tentáculo_sumindo" base_forma_3 | collision_bounds head_hurt idle_2=64 collision_tentacle tentacle_hurt | eye_point
Enemies/bossYeti/yeti | Enemies/bossYeti | "baby yeti" idle idle_gelo "introdução" morte pulo soco_chao_direito soco_chao_direito_gelo soco_chao_esquerdo soco_chao_esquerdo_gelo soco_parede_direito soco_parede_direito_gelo soco_parede_esquerdo soco_parede_esquerdo_gelo tempestade | collision_bounds hurt hurt_1 face box_000 box_001 box_002 | particle
Enemies/DLC_MINIBOSS/baiacus/baiacu_frames | Enemies/DLC_MINIBOSS/baiacus | BounceHor BounceHorDry BounceVer BounceVerDry Dead Deflate IdleBig IdleBigDry IdleMini Inflate InflateDuplicate Morte | collision_bound hurt | | inInvul=0 duplicate=0
Enemies/DLC_MINIBOSS/reicobra/reicobra | Enemies/DLC_MINIBOSS/reicobra | dive idle_pos idle_pre morte peek retreat rise spit spit_wall start teleporting | collision_bound hitbox hurt | +barrel_point | inInvul=0
Enemies/DLC_BEACH/reicobra/reicobra | Enemies/DLC_BEACH/reicobra | dive idle_pos idle_pre morte peek retreat rise spit spit_wall start teleporting | collision_bound hitbox hurt | +barrel_point | inInvul=0
Enemies/DLC_MORTOS/bossGatoJackson/Felinus | Enemies/DLC_MORTOS/bossGatoJackson | arrepiado arrepiado_brilho arrepiado_brilho_aparecendo arrepiado_prep breath_idle breath_recover caindo change_direction contra_ataque derrotado dodge garrada_chao garrada_parede garrada_teto gato_correndo gato_idle girando_ar girando_ar_raiva idle idle_cutscene idle_falando intro moonwalk prepara_sonic pulo pulo_raiva sonic sonic_acelera | ^collision_bound ^hitbox ^hurt | +projectle_point +projectile_point_1 +projectile_point_2 +projectile_point_3 particle_point | inInvul=0 dodgeState=
Enemies/DLC_MINIBOSS/salaarmadilha/salaarmadilha_mao | Enemies/DLC_MINIBOSS/salaarmadilha | Clap Death Idle Slam Slap01 Slap02 | collision_bound hurt
Enemies/DLC_MINIBOSS/salaarmadilha/salaarmadilha_cabeca | Enemies/DLC_MINIBOSS/salaarmadilha | CloseBoca Death Flinch Flipside Idle OpenBoca Recover:2400 | collision_bound!Flipside,Recover hurt | left_eye right_eye
Enemies/DLC_MINIBOSS/genpenguin/genpenguin_frames | Enemies/DLC_MINIBOSS/genpenguin | FlagBoth FlagBothFast FlagLeft FlagLeftFast FlagRight FlagRightFast Grump Idle IdleIntro Intro JumpAir JumpAirUp JumpReady LaunchLeft LaunchRight Limbo Morte SlideLeft SlideRight | collision_bound hitbox | | inInvul=0
Enemies/DLC_MINIBOSS/xamagoblin/xamagoblin_frames | Enemies/DLC_MINIBOSS/xamagoblin | AirCharge AirChargeStrike Bite ChargeGround ChargeGroundStrike ChargeGroundWizorb Dash Fall FallBezier Hurt Idle JumpLand Morte Rise RiseBezier Windup | collision_bound hitbox | +charge_point | inInvul=0
Enemies/DLC_MINIBOSS/fungozilla/fungozilla | Enemies/DLC_MINIBOSS/fungozilla | Buried Death Hide Hurt Idle Rise Sheen Spread | collision_bound hitbox hurt | | inInvul=0
Enemies/bossWifi/Roboteador_final | Enemies/bossWifi | WIFI | collision_bound hitbox counter physCounter laser | center ref_point +shoot | inInvul=0
Enemies/bossWifi/Roboteador_final-effecs | Enemies/bossWifi | WIFI
Enemies/DLC_MORTOS/CoffinZe/zedocaixao | Enemies/DLC_MORTOS/CoffinZe | atirando_morcego derrotado derrotado_idle entrando_caixao falando falando_idle idle introducao invocando_bombas invocando_zombies no_caixao rindo saindo_caixao teleport_entrando teleport_no_caixao teleport_saindo | hitbox hurt!derrotado,derrotado_idle,entrando_caixao,falando,falando_idle,no_caixao | +summon_point | CanSummonCoffins=null
Enemies/DLC_MORTOS/CoffinZe/coffin | Enemies/DLC_MORTOS/CoffinZe | aberto abrindo bomba fechado fechando | hurt_box@bomba
Enemies/DLC_MORTOS/Escaravelho/escaravelho | Enemies/DLC_MORTOS/Escaravelho | idle idle_brilhando piscando
""".replace("WIFI", "Beware Caution Counter CounterProjectiles CutsceneWait DashEnd DashIdle DashStart DeathClassic "
            "DeathPostClassic Idle IdleCutscene LaserDeLeveling LaserEnd LaserIdle LaserLeveling LaserStart Laughing ShootDown "
            "ShootEnd ShootEndSolo ShootStart ShootStartSolo ShootStraightDouble ShootStraightSolo ShootUp ShotFloorCharge "
            "ShotFloorEnd ShotFloorIdle ShotFloorStart TeleportIn TeleportInCutscene TeleportOut")
@functools.lru_cache(maxsize=None)
def spriter_users(scml):
    """The sources that open an .scml (by its path, or by its name where no source names the path), and those
    that hold an object of a class that opens it."""
    name = os.path.basename(scml) + ".scml"
    users = [w for w, t in SOURCES.items() if scml + ".scml" in t] or [w for w, t in SOURCES.items() if "/" + name in t]
    classes = {c for w in users for c in re.findall(r"\bclass\s+(\w+)", SOURCES[w])}
    holders = {w: {v for c in classes for v in re.findall(r"\b" + c + r"\s+(\w+)\s*[;=,)]", t)}
               for w, t in SOURCES.items() if w not in users}
    return users, {w: v for w, v in holders.items() if v}

TRANSITION = re.compile(r"\b(?:\w*ChangeState|Play|SetAnimation|Kill|Die|Destroy|\w*Ended|\w*Finished)\s*\(|\bkill\s*=\s*true")

def ends_animation(callback, text):
    """Whether a finish callback always moves on: a top-level statement of its body changes the state or the
    animation, with no return before it (a callback that moves on only after some ends wants the animation looped)."""
    callback = re.sub(r"^new\s+Action\s*\((.*)\)$", r"\1", callback.strip(), flags=re.S)
    body = re.search(r"(?:delegate\s*(?:\(\s*\))?|\(\s*\)\s*=>)\s*(\{.*\}|.*)$", callback, re.S)
    if body:
        body = body.group(1)
    else:
        d = re.search(r"\bvoid\s+" + re.escape(callback.split(".")[-1]) + r"\s*\(\s*\)\s*\{", text)
        if not d:
            return False
        body = text[d.end() - 1:d.end() + [i for i, ch in tops(text[d.end():])][-1] + 1]
    body = body.strip()
    if body.startswith("{"):
        body = body[1:body.rindex("}")]
    for statement in split_top(body.replace("}", "};"), ";"):
        statement = re.sub(r"^[{};\s]+", "", statement)
        conditional = re.match(r"(if|else|for|foreach|while|switch|do|case)\b", statement)
        if conditional and re.search(r"\breturn\b", statement):
            return False
        if not conditional and TRANSITION.search(statement):
            return True
    return False

@functools.lru_cache(maxsize=None)
def void_methods(where):
    """(body start, body end, name) of each parameterless void method of a source."""
    text = re.sub(r"\"(?:\\.|[^\"\\\n])*\"|'(?:\\.|[^'\\])'|//[^\n]*",  # char literals such as '"' and comments
                  lambda m: m.group(0) if m.group(0)[0] == '"' else " " * len(m.group(0)), SOURCES[where])  # blanked in place
    return [(d.end(), d.end() + [i for i, ch in tops(text[d.end():])][-1], d.group(1))
            for d in re.finditer(r"\bvoid\s+(\w+)\s*\(\s*\)\s*\{", text)]

def spriter_timing(scml, name):
    """The latest time (ms) at which the code that plays an .scml looks at an animation's time: in the update of
    that animation's state (or a state update that names it), or outside the states' updates (any animation);
    a method nothing calls looks at none."""
    users, holders = spriter_users(scml)
    times = []
    for w, text in SOURCES.items():
        receivers = holders.get(w)
        if w not in users and not receivers:
            continue
        methods = void_methods(w)
        states = {}
        for m in re.finditer(r"AddState\s*\(\s*\"([^\"]+)\"\s*,\s*(\w+)\s*\)", text):
            states.setdefault(m.group(2), set()).add(m.group(1))
        for m in re.finditer(r"((?:[\w\]\[]+\.)*)Time\s*(?:>=?|\.Between\s*\(|,|=(?![=>]))\s*(\d+)(?:f?\s*,\s*(\d+))?", text):
            root = re.sub(r"^this\.", "", m.group(1)).split(".")[0]
            if w not in users and root not in receivers:
                continue
            method = next((d for d in methods if d[0] <= m.start() < d[1]), None)
            if method and len(re.findall(r"\b" + method[2] + r"\b", text)) == 1:
                continue
            if method and method[2] in states and name not in states[method[2]] | set(re.findall(r'"([^"]+)"', text[method[0]:method[1]])):
                continue
            times.append(int(m.group(3) or m.group(2)))  # a range's end
    return max(times or [0])

def spriter_loops(scml, name):
    """An animation loops unless the code that plays it waits for its end (a finish callback that always moves on)."""
    users, _ = spriter_users(scml)
    for w in users:
        text = SOURCES[w]
        for m in re.finditer(r"AddFinishCallback\s*\(\s*\"" + re.escape(name) + r"\"\s*,", text):
            if ends_animation(call_args(text, text.index("(", m.start()))[1], text):
                return False
    return True

def spriter():
    for line in filter(None, SPRITER.strip().split("\n")):
        f = [x.strip() for x in line.split("|")] + [""] * 4
        scml, folder, anims, boxes = f[0], f[1], shlex.split(f[2]), f[3].split()
        texture(folder + "/spriter", (48, 48))
        boxes = [re.match(r"(\^?)([^@!=]+)=?(\d*)([@!]?)([^:]*):?(\d*)$", b).groups() for b in boxes]
        points = [("point", p.lstrip("+-").split("@")[0], p[0], ' x="%s" y="%d"' % (p.split("@")[1].split(",")[0], -int(p.split(",")[1])) if "@" in p else "")
                  for p in shlex.split(f[4])]
        x = ['<?xml version="1.0" encoding="UTF-8"?>', '<spriter_data scml_version="1.0">', '<folder id="0">']
        x += ['<file id="%d" name="spriter.png" width="48" height="48" pivot_x="0.5" pivot_y="0.5"/>' % i for i in range(int(f[6] or 1))]
        x += ['</folder>', '<entity id="0" name="%s">' % os.path.basename(scml)]
        x += ['<obj_info name="%s" type="box" w="%s" h="%s" pivot_x="0.5" pivot_y="%s"/>' % (b, size or 48, size or 48, 0 if stand else 0.5)
              for b, (stand, size) in dict((b, (stand, size)) for stand, b, size, mode, only, lift in boxes).items()]
        if f[5]:
            x += ['<var_defs>'] + ['<i id="%d" name="%s" type="string" default="%s"/>' % (i, *v.split("="))
                                   for i, v in enumerate(f[5].split())] + ['</var_defs>']
        for a, name in enumerate(anims):
            name, _, ms = name.partition(":")
            length = int(ms or max(spriter_timing(scml, name), 1000) + 100)
            timelines = [("", "corpo", "", "")] + [("box", b, "", lift and ' x="0" y="%s"' % lift) for stand, b, size, mode, only, lift in boxes
                                                   if (name in only.split(",")) == (mode == "@")] + points
            x.append('<animation id="%d" name="%s" length="%d"%s><mainline>' % (a, name, length, "" if spriter_loops(scml, name) else ' looping="false"'))
            for k, sign in enumerate("+-"):  # the second key, at half length, swaps the points that signal by appearing
                x.append('<key id="%d" time="%d">%s</key>' % (k, k * length // 2, "".join(
                    '<object_ref timeline="%d"/>' % i for i, t in enumerate(timelines) if t[2] != sign)))
            x.append('</mainline>')
            if f[5]:
                x.append('<meta>%s</meta>' % "".join('<varline def="%d"><key time="0" val="%s"/></varline>' % (i, v.split("=")[1])
                                                      for i, v in enumerate(f[5].split())))
            x += ['<timeline name="%s"%s><key><object%s/></key></timeline>' % (name_, kind and ' object_type="%s"' % kind,
                  at if kind else ' folder="0" file="0"') for kind, name_, sign, at in timelines]
            x.append('</animation>')
        write(scml + ".scml", "\n".join(x + ['</entity>', '</spriter_data>', '']))

def main():
    for old in glob.glob(os.path.join(OUT, "**", "*.*"), recursive=True):
        if re.search(r"\.(xnb|png|ogg|wav|mp3|scml|fnt)$", old):
            os.remove(old)
    names = texture_names()
    sheet_sizes(names)
    for name in sorted(names):
        texture(name)
    for name, params in EFFECTS.items():
        effect(name, params)
    fonts()
    for name in sorted(sound_names()):
        wav(name, sound_length(name))
    music_events(sound_names())
    map_content()
    videos()
    spriter()
    atlases()
    for name in sorted({n for t in SOURCES.values() for n in re.findall(r'StreamReader\("Content/([^"]+\.data)"', t)}):
        write(name, "")  # text read line by line (AlienEyeCut's wave): an empty file reads as silence
    for shader in sorted({s for t in SOURCES.values() for s in re.findall(r'"Shaders/(\w+)"', t)} - set(EFFECTS)):
        print("effect without parameters listed:", shader)
    for where, expr in sorted(UNRESOLVED):
        print("not resolved: %s  (%s)" % (expr, where))

if __name__ == "__main__":
    main()
