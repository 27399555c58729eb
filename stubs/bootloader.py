#!/usr/bin/env python3
"""Stand-in for the USB-CAN(FD) adapter's serial bootloader, for upgrading without the adapter.

It opens a pseudo-terminal, links its port at PORT and answers the frames that Upg_frm sends.
Command frames are 23 bytes: 'h' ':' 'W'/'R' cmd, payload, the sum of bytes 0-19 at 20, 'E' '.'.
Data frames (0x1B, last 0x1C) carry the packet number at bytes 4-5, little-endian, then the
packet's bytes, the sum of all bytes before it, 'E' '.'. Replies are 23 bytes: 'h' ':' 'Z' cmd,
payload, sum, 'E' '.'. 0x19 handshake (starts a new image), 0x1A baud switch, 0x1B/0x1C data
(answered with the next packet number), 0x1D sum (the 32-bit little-endian sum of the stored
bytes), 0x1E status, after which the image is written to IMAGE. A frame whose sum byte is wrong
gets no answer.
"""
import argparse
import os
import re
import select
import termios
import tty

FIXED_LEN_CMDS = (0x19, 0x1A, 0x1D, 0x1E)
SPEEDS = {getattr(termios, n): int(n[1:]) for n in dir(termios) if re.fullmatch(r"B\d+", n)}


def reply(cmd, payload=b""):
    data = bytearray(23)
    data[0:4] = b"h:Z" + bytes([cmd])
    data[4:4 + len(payload)] = payload
    data[20] = sum(data[:20]) & 0xFF
    data[21:23] = b"E."
    return bytes(data)


def valid(frame):
    return frame.endswith(b"E.") and sum(frame[:-3]) & 0xFF == frame[-3]


def main():
    parser = argparse.ArgumentParser(description="Serial bootloader stand-in on a pseudo-terminal.")
    parser.add_argument("port", help="path at which the port is linked, typed into 串口号")
    parser.add_argument("image", help="file the received image is written to")
    parser.add_argument("--baud", type=int, help="the one rate at which the handshake is answered")
    parser.add_argument("--flash", type=int, help="flash size in bytes; nothing past it is stored")
    args = parser.parse_args()

    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(args.port):
        os.remove(args.port)
    os.symlink(os.ttyname(slave), args.port)
    print("bootloader stand-in on", args.port, flush=True)

    image = bytearray()
    buf = bytearray()
    while True:
        if not select.select([master], [], [], 0.1)[0]:
            buf.clear()  # a frame that never completed gets no answer
            continue
        buf += os.read(master, 4096)
        start = buf.find(b"h:")
        if start < 0:
            del buf[:-1]
            continue
        del buf[:start]
        if len(buf) < 23:
            continue
        cmd = buf[3]
        if cmd in FIXED_LEN_CMDS:
            frame = bytes(buf[:23])
            del buf[:23]
        elif valid(buf):
            frame = bytes(buf)
            buf.clear()
        else:
            continue
        if not valid(frame):
            continue

        if cmd == 0x19:
            speed = SPEEDS.get(termios.tcgetattr(slave)[5])
            if args.baud and speed != args.baud:
                continue
            image = bytearray()
            os.write(master, reply(cmd))
        elif cmd in (0x1B, 0x1C):
            number = frame[4] | frame[5] << 8
            data = frame[6:-3]
            offset = number * len(data)
            end = len(data) if args.flash is None else max(0, min(len(data), args.flash - offset))
            if end > 0:
                image.extend(bytes(max(0, offset + end - len(image))))
                image[offset:offset + end] = data[:end]
            os.write(master, reply(cmd, (number + 1).to_bytes(2, "little")))
        elif cmd == 0x1D:
            os.write(master, reply(cmd, (sum(image) & 0xFFFFFFFF).to_bytes(4, "little")))
        elif cmd == 0x1E:
            with open(args.image, "wb") as f:
                f.write(image)
            os.write(master, reply(cmd))
        elif cmd == 0x1A:
            os.write(master, reply(cmd))


if __name__ == "__main__":
    main()
