#!/usr/bin/env python3
"""Writes the game's generated content into OUTDIR (the build output's Content folder):
placeholder textures, silent sounds and songs, and fonts from Content/assets.txt, and an .xnb
for every Content/**/*.xml data file. Files whose bytes are unchanged are not rewritten.
Usage: python3 tools/make_content.py OUTDIR"""
import glob, gzip, hashlib, os, re, struct, sys, zlib
import xml.etree.ElementTree as ET

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
SRC = os.path.join(ROOT, "Content")
OUT = sys.argv[1]
XNA = "Microsoft.Xna.Framework.Content."
DATA_TYPES = {"SpawnerImportData": "ImportData", "RateImportData": "ImportData",
              "MusicPathImportData": "ImportData", "OutfitData": "Skeleton", "CutsceneData": "Cutscene"}


def save(name, data):
    path = os.path.join(OUT, name)
    if os.path.exists(path) and open(path, "rb").read() == data:
        return
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def expand(name):
    m = re.search(r"\{([^}]*)\}", name)
    if not m:
        return [name]
    r = re.fullmatch(r"(\d+)\.\.(\d+)", m.group(1))
    parts = [str(i) for i in range(int(r.group(1)), int(r.group(2)) + 1)] if r else m.group(1).split(",")
    return [n for p in parts for n in expand(name[:m.start()] + p + name[m.end():])]


def uleb(n):
    out = b""
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80])
        n >>= 7
    return out + bytes([n])


def text(s):
    b = s.encode("utf-8")
    return uleb(len(b)) + b


def xnb(readers, body):
    """readers: type reader names; body: the primary object, starting with its reader id."""
    payload = uleb(len(readers)) + b"".join(text(r) + struct.pack("<i", 0) for r in readers) + uleb(0) + body
    return b"XNBd" + bytes([5, 0]) + struct.pack("<I", len(payload) + 10) + payload


def fill(name, kind, w, h):
    """RGBA rows: a flat colour from the name's hash with a one-pixel lighter border."""
    hsh = hashlib.md5(name.encode()).digest()
    base, span, alpha = {"bg": (30, 30, 255), "tex": (80, 60, 255), "glow": (170, 60, 120)}[kind]
    c = bytes([base + v % span for v in hsh[:3]] + [alpha])
    edge = bytes([min(255, v + 70) for v in c[:3]] + [max(alpha, 200)])
    if w < 8 or h < 8:
        return [c * w] * h
    row = edge + c * (w - 2) + edge
    return [edge * w] + [row] * (h - 2) + [edge * w]


def png(rows, w, h):
    def chunk(t, d):
        return struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    raw = b"".join(b"\0" + r for r in rows)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


def psf(path):
    """Glyph bitmaps (lists of row bit strings) by character, from a PSF1 or PSF2 font with a unicode table."""
    d = gzip.open(path).read()
    if d[:2] == b"\x36\x04":
        count, size, h, w, off, uni = (512 if d[2] & 1 else 256), d[3], d[3], 8, 4, 2
    else:
        _, off, _, count, size, h, w = struct.unpack("<7I", d[4:32])
        uni = 1
    rb = (w + 7) // 8
    glyphs = [[int.from_bytes(d[off + g * size + y * rb:off + g * size + (y + 1) * rb], "big") >> (rb * 8 - w)
               for y in range(h)] for g in range(count)]
    chars, pos = {}, off + count * size
    for g in range(count):
        if uni == 2:
            codes = []
            while struct.unpack_from("<H", d, pos)[0] != 0xFFFF:
                codes.append(struct.unpack_from("<H", d, pos)[0])
                pos += 2
            pos += 2
            codes = codes[:codes.index(0xFFFE)] if 0xFFFE in codes else codes
        else:
            end = d.index(b"\xff", pos)
            codes = [ord(ch) for ch in d[pos:end].split(b"\xfe")[0].decode("utf-8")]
            pos = end + 1
        for c in codes:
            chars.setdefault(c, glyphs[g])
    return chars, w, h


def font(psf_name, scale):
    """SpriteFontReader: white glyphs (Texture2D, SurfaceFormat.Color) for ASCII 32-126 in a grid, default '?'."""
    path = "/usr/share/consolefonts/Lat15-%s.psf.gz" % psf_name
    if not os.path.exists(path):
        sys.exit("make_content: %s is missing: install Debian's console-setup-linux" % path)
    chars, w, h = psf(path)
    cw, ch, cols = w * scale, h * scale, 16
    codes = list(range(32, 127))
    tw, th = cw * cols, ch * ((len(codes) + cols - 1) // cols)
    pix = bytearray(tw * th * 4)
    for i, c in enumerate(codes):
        gx, gy = i % cols * cw, i // cols * ch
        for y in range(ch):
            bits = chars[c][y // scale]
            for x in range(cw):
                if bits >> (w - 1 - x // scale) & 1:
                    p = ((gy + y) * tw + gx + x) * 4
                    pix[p:p + 4] = b"\xff\xff\xff\xff"
    rects = lambda rs: struct.pack("<I", len(rs)) + b"".join(struct.pack("<iiii", *r) for r in rs)
    readers = [XNA + "SpriteFontReader", XNA + "Texture2DReader",
               XNA + "ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]", XNA + "RectangleReader",
               XNA + "ListReader`1[[System.Char, mscorlib]]", XNA + "CharReader",
               XNA + "ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]", XNA + "Vector3Reader"]
    body = (uleb(1) + uleb(2) + struct.pack("<iiiiI", 0, tw, th, 1, len(pix)) + bytes(pix)
            + uleb(3) + rects([(i % cols * cw, i // cols * ch, cw, ch) for i in range(len(codes))])
            + uleb(3) + rects([(0, 0, cw, ch)] * len(codes))
            + uleb(5) + struct.pack("<I", len(codes)) + bytes(codes)
            + struct.pack("<if", ch, 0) + uleb(7) + struct.pack("<I", len(codes))
            + b"".join(struct.pack("<fff", 0, cw, 0) for _ in codes) + b"\x01?")
    return xnb(readers, body)


def sound(ms=50, rate=22050):
    fmt = struct.pack("<HHIIHHH", 1, 1, rate, rate * 2, 2, 16, 0)
    data = bytes(rate * ms // 1000 * 2)
    body = struct.pack("<I", len(fmt)) + fmt + struct.pack("<I", len(data)) + data + struct.pack("<iii", 0, 0, ms)
    return xnb([XNA + "SoundEffectReader"], uleb(1) + body)


def song(name):
    rel = os.path.relpath("music/silence.ogg", os.path.dirname(name)).replace(os.sep, "/")
    return xnb([XNA + "SongReader", XNA + "Int32Reader"], uleb(1) + text(rel) + uleb(2) + struct.pack("<i", 600000))


def main():
    xmls = sorted(glob.glob(os.path.join(SRC, "**", "*.xml"), recursive=True))
    key = hashlib.md5(b"".join(open(p, "rb").read() for p in [__file__, os.path.join(SRC, "assets.txt")] + xmls)
                      + "|".join(xmls).encode()).hexdigest().encode()
    stamp = os.path.join(OUT, ".stamp")
    if os.path.exists(stamp) and open(stamp, "rb").read() == key:
        return
    sounds = []
    save("music/silence.ogg", open(os.path.join(ROOT, "tools", "silence.ogg"), "rb").read())
    for path in xmls:
        rel = os.path.relpath(path, SRC)
        root = ET.parse(path).getroot()
        if root.tag not in DATA_TYPES:
            sys.exit("make_content: %s: unknown root element <%s> (expected one of %s)"
                     % (rel, root.tag, ", ".join(DATA_TYPES)))
        if root.tag == "MusicPathImportData":
            sounds += ["sounds/musicTones/tone%d" % (int(s.text) + 1) for s in root.iter("Sound")]
        reader = "ImportData.XmlContentReader`1[[%s.%s, PrototypeDefense]], PrototypeDefense" % (DATA_TYPES[root.tag], root.tag)
        save(rel[:-4] + ".xnb", xnb([reader], uleb(1) + text(open(path, encoding="utf-8").read())))
    for line in open(os.path.join(SRC, "assets.txt"), encoding="utf-8"):
        if not line.strip() or line.startswith("#"):
            continue
        kind, rest = line.split(None, 1)
        if kind in ("bg", "tex", "glow"):
            w, h, name = rest.split(None, 2)
            for n in expand(name.strip()):
                rows = fill(n, kind, int(w), int(h))
                save(n + ".png", png(rows, int(w), int(h)))
        elif kind == "sound":
            sounds += expand(rest.strip())
        elif kind == "song":
            for n in expand(rest.strip()):
                save(n + ".xnb", song(n))
        elif kind == "font":
            psf_name, scale, name = rest.split()
            save("fonts/%s.xnb" % name, font(psf_name, int(scale)))
    data = sound()
    for n in set(sounds):
        save(n + ".xnb", data)
    save(".stamp", key)


main()
