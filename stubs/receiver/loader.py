"""Part of the receiver stand-in (stubs/receiver/): a stand-in for the receiver's firmware loader.

It answers Firmware.Update (002_TelroVikUtilityFirmwareUpdateEng) as the device's loader does, all
numbers little-endian. Stage 1: '?' is answered '!'; 'M' + address(4) + length(4) + that many
algorithm bytes (read and dropped: the device code is not run here); 'B' + address(4) runs it.
Stage 2: each command starts with '$', echoed '$'; 'B' + base(4) -> 'B'; 'A' + code address(4) -> 'A';
'E' -> 'E' (erase); 'C' + 512 bytes -> 'C', stored at the last code address; 'D' ends the loader.
The flashed image, from the base address on, is written to image_path after every 'E' and 'C',
before the answer, so it is complete when the program has its last answer.
receiver.py enters it on the program's firmware-update command (step 1); it then waits for '?'.
A test may set TELROVIK_LOADER_REFUSE to numbers, e.g. "7,14": those stage-2 '$' (counted from 1
over the stand-in's life) are not answered, as by a loader that missed them.
"""
import os
import select
import struct

_refuse = [int(n) for n in os.environ.get("TELROVIK_LOADER_REFUSE", "").split(",") if n]
_begins = 0


def _read(fd, n):
    data = b""
    while len(data) < n:
        select.select([fd], [], [])
        data += os.read(fd, n - len(data))
    return data


def _u32(fd):
    return struct.unpack("<I", _read(fd, 4))[0]


def _write_image(image_path, base, flash):
    image = bytearray()
    for addr, block in sorted(flash.items()):
        if addr >= base:
            offset = addr - base
            image.extend(bytes(max(0, offset + len(block) - len(image))))
            image[offset:offset + len(block)] = block
    with open(image_path, "wb") as f:
        f.write(image)


def run(fd, image_path):
    """Runs the loader on the pty master fd after the command that starts it; returns after "D"."""
    global _begins
    while _read(fd, 1) != b"?":
        pass
    os.write(fd, b"!")
    while True:
        command = _read(fd, 1)
        if command == b"M":
            _u32(fd)
            _read(fd, _u32(fd))
        elif command == b"B":
            _u32(fd)
            break
    base = code = 0
    flash = {}
    while True:
        if _read(fd, 1) != b"$":
            continue
        _begins += 1
        if _begins in _refuse:
            continue
        os.write(fd, b"$")
        command = _read(fd, 1)
        if command == b"B":
            base = _u32(fd)
            os.write(fd, b"B")
        elif command == b"A":
            code = _u32(fd)
            os.write(fd, b"A")
        elif command == b"E":
            flash.clear()
            _write_image(image_path, base, flash)
            os.write(fd, b"E")
        elif command == b"C":
            flash[code] = _read(fd, 512)
            _write_image(image_path, base, flash)
            os.write(fd, b"C")
        elif command == b"D":
            return
