#!/usr/bin/env python3
"""Stand-in for the GPS receiver on the serial cable (a device the program talks to).

Makes a pty pair and links the program's end to LINK (e.g. /tmp/ttyGPS; the program opens it as
its serial port, with ptyserial.so preloaded). Sends LOG, NMEA sentence by sentence or (--binary)
frame by frame, at a steady pace, from the start again at the end. Appends every byte the program
sends to RECEIVED, so a run shows which commands arrived. With --image, the firmware-update
command ($PNAWS,FWU,1 or binary message 137 mode 1) starts the firmware loader (loader.py): no
log is sent until its "D", and the flashed image is written to IMAGE.

    python3 receiver.py LINK LOG RECEIVED [--binary] [--interval SECONDS] [--image IMAGE]
"""
import argparse
import os
import re
import select
import termios
import time
import tty

import loader

FIRMWARE_UPDATE = re.compile(rb"\$PNAWS,FWU,1|\xe0\xe2...\x89\x01", re.S)


def split_nmea(data):
    """Sentences, each up to and including its LF."""
    pieces = [line + b"\n" for line in data.split(b"\n")]
    pieces[-1] = pieces[-1][:-1]
    return [p for p in pieces if p]


def split_binary(data):
    """Frames E0 E2, length (2 bytes LE, n), n + 6 more bytes (version, payload, checksum, F0 F3)."""
    frames = []
    pos = data.find(b"\xe0\xe2")
    while 0 <= pos and pos + 4 <= len(data):
        end = pos + 8 + (data[pos + 2] | data[pos + 3] << 8)
        frames.append(data[pos:end])
        pos = data.find(b"\xe0\xe2", end)
    return frames


class Receiver:
    def __init__(self, link, pieces, received, interval, image=None):
        self.pieces = pieces
        self.received = received
        self.interval = interval
        self.image = image
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)
        os.set_blocking(self.master, False)
        tmp = link + ".tmp"
        if os.path.lexists(tmp):
            os.remove(tmp)
        os.symlink(os.ttyname(self.slave), tmp)
        os.replace(tmp, link)

    def handle_incoming(self, data):
        """Bytes the program sent: appended to the received file."""
        with open(self.received, "ab") as f:
            f.write(data)

    def send(self, piece):
        """Writes one piece; when the program is not reading and the pty is full, the old bytes
        are dropped so the program later gets a fresh stream."""
        try:
            if os.write(self.master, piece) == len(piece):
                return
        except BlockingIOError:
            pass
        termios.tcflush(self.slave, termios.TCIFLUSH)

    def run(self):
        index = 0
        next_send = time.monotonic()
        while True:
            timeout = max(0.0, next_send - time.monotonic())
            readable, _, _ = select.select([self.master], [], [], timeout)
            if readable:
                try:
                    data = os.read(self.master, 4096)
                except BlockingIOError:
                    data = b""
                if data:
                    self.handle_incoming(data)
                    if self.image and FIRMWARE_UPDATE.search(data):
                        loader.run(self.master, self.image)
                        next_send = time.monotonic()
            if time.monotonic() >= next_send and self.pieces:
                self.send(self.pieces[index])
                index = (index + 1) % len(self.pieces)
                next_send += self.interval


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the GPS receiver on a pty.")
    parser.add_argument("link", help="path linked to the program's end of the pty")
    parser.add_argument("log", help="log file to send, looping")
    parser.add_argument("received", help="file that every received byte is appended to")
    parser.add_argument("--binary", action="store_true", help="the log is binary frames")
    parser.add_argument("--interval", type=float, default=0.05, help="seconds between pieces")
    parser.add_argument("--image", help="file the firmware loader writes the flashed image to")
    args = parser.parse_args()
    with open(args.log, "rb") as f:
        data = f.read()
    pieces = split_binary(data) if args.binary else split_nmea(data)
    Receiver(args.link, pieces, args.received, args.interval, args.image).run()


if __name__ == "__main__":
    main()
