#!/usr/bin/env python3
"""Stand-in for a client device, which cannot be had here: it plays one device against the
engine stand-in (stubs/liquid_ffi_server) over the line protocol described at the top of
liquid_ffi_server.c. It connects, says hello with its name, waits to be paired, sends its display
size, answers the engine's pings, and leaves on Ctrl-C, after --seconds, or when the engine ends
the connection.

    python3 stubs/liquid_device/device.py "My tablet" --seconds 30
"""
import argparse
import os
import socket
import time

PROTOCOL = 1


def main():
    parser = argparse.ArgumentParser(description="Plays one client device for the engine stand-in.")
    parser.add_argument("name", help="the device name shown in the pairing request")
    parser.add_argument("--host", default="localhost")
    parser.add_argument("--port", type=int, default=int(os.environ.get("LIQUID_DEVICE_PORT", "44559")))
    parser.add_argument("--protocol", type=int, default=PROTOCOL, help="send another protocol number")
    parser.add_argument("--size", default="2732x2048", help="display size in pixels, WxH")
    parser.add_argument("--scale", type=float, default=2.0)
    parser.add_argument("--seconds", type=float, default=0, help="leave after this long (0: stay)")
    args = parser.parse_args()
    width, height = args.size.lower().split("x")
    deadline = time.monotonic() + args.seconds if args.seconds > 0 else None

    with socket.create_connection((args.host, args.port)) as sock:
        sock.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)

        def send(line):
            sock.sendall((line + "\n").encode("utf-8"))

        send(f"hello {args.protocol} {args.name}")
        pending = b""
        try:
            while True:
                if deadline is not None:
                    left = deadline - time.monotonic()
                    if left <= 0:
                        print("leaving")
                        return
                    sock.settimeout(left)
                try:
                    data = sock.recv(4096)
                except socket.timeout:
                    continue
                except ConnectionResetError:
                    data = b""
                if not data:
                    print("the engine closed the connection")
                    return
                pending += data
                while b"\n" in pending:
                    raw, pending = pending.split(b"\n", 1)
                    line = raw.decode("utf-8", "replace")
                    if line.startswith("ping "):
                        send("pong " + line[5:])
                        continue
                    print(line, flush=True)
                    if line == "welcome":
                        send(f"display {width} {height} {args.scale}")
        except KeyboardInterrupt:
            print("leaving")


if __name__ == "__main__":
    main()
