#!/usr/bin/env python3
"""Marks version needs as weak (VER_FLG_WEAK) in an ELF64 file's .gnu.version_r, so the loader
accepts an older library that lacks them. Usage: weaken.py FILE NAME..."""
import struct, sys

path, names = sys.argv[1], set(a.encode() for a in sys.argv[2:])
data = bytearray(open(path, 'rb').read())
shoff, = struct.unpack_from('<Q', data, 0x28)
shentsize, shnum, shstrndx = struct.unpack_from('<HHH', data, 0x3a)
sections = [struct.unpack_from('<IIQQQQIIQQ', data, shoff + i * shentsize) for i in range(shnum)]
for name, kind, flags, addr, offset, size, link, info, align, entsize in sections:
    if kind != 0x6ffffffe:  # SHT_GNU_verneed
        continue
    strtab = sections[link][4]
    need = offset
    for _ in range(info):
        _, cnt, _, aux, nxt = struct.unpack_from('<HHIII', data, need)
        vna = need + aux
        for _ in range(cnt):
            _, flg, _, vname, vnext = struct.unpack_from('<IHHII', data, vna)
            end = data.index(b'\0', strtab + vname)
            if bytes(data[strtab + vname:end]) in names:
                struct.pack_into('<H', data, vna + 4, flg | 0x2)
            vna += vnext
        need += nxt
open(path, 'wb').write(data)
