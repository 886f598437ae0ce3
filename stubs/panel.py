#!/usr/bin/env python3
"""Stand-in for the building control panel in update mode and the devices on its buses.

The real panel is hardware. This stand-in connects over TCP to the program, as the panel does once
it is told the address shown in the TCP/IP tab, and speaks the bus protocol of src/Command.cs and
src/Defs.cs on its own simulated devices: a mainboard on the PC's bus, an LCD, a GSM expander and a
Tukan expander under it, and a Tukan relay under the Tukan expander. Each device has its own code,
RAM and data memory; its version is read from the application image in code memory.

    python3 stubs/panel.py [--port 5000] HOST...

tries the given addresses in turn, every second, until one accepts; ends when the program closes
the connection.
"""
import argparse
import random
import socket
import struct
import sys
import time

ID_PC = 0x3A696969
FROM_PC, TO_PC, LINK, EOT = 0x55, 0x66, 0x33, 0xAA
VERSION_OFFSET = 0x20          # where the application image keeps its six-byte version text
BUS_DELAY = 0.005              # the bus answers a few milliseconds after a request
BROADCAST_DELAY = 0.1          # devices answer a broadcast in its cycles, not the moment it starts
INFO = struct.Struct('<B' + 'IIB' * 3 + '6sIBH')


def crc_ibutton_update(crc, data):
    crc ^= data
    for _ in range(8):
        crc = (crc >> 1) ^ 0x8C if crc & 1 else crc >> 1
    return crc


def crc(data):
    value = 0
    for b in data:
        value = crc_ibutton_update(value, b)
    return value


def make_id(b0, b1, b2):
    """A bus ID: three bytes and, as the fourth (highest) byte, their iButton CRC."""
    return struct.unpack('<I', bytes([b0, b1, b2, crc([b0, b1, b2])]))[0]


def nibbles(data):
    out = bytearray()
    for b in data:
        out += bytes([b & 0x0F, b >> 4])
    return out


def image(seed, size, version):
    """An application image: seeded bytes with the version text at VERSION_OFFSET."""
    rnd = random.Random(seed)
    img = bytearray(rnd.getrandbits(8) for _ in range(size))
    img[VERSION_OFFSET:VERSION_OFFSET + 6] = version.encode('ascii')
    return img


class Device:
    def __init__(self, name, dev_type, dev_id, parent, bl_version, max_data_len,
                 code, ram, data, version):
        self.name, self.type, self.id, self.parent = name, dev_type, dev_id, parent
        self.bl_version, self.max_data_len = bl_version, max_data_len
        # memory areas: (kind, start address, contents)
        self.areas = [(0x10, code[0], bytearray(b'\xFF' * code[1])),
                      (0x20, ram[0], bytearray(ram[1])),
                      (0x40, data[0], bytearray(b'\xFF' * data[1]))]
        app = image(dev_id, min(4096, code[1]), version)
        self.areas[0][2][:len(app)] = app
        self.port = 0
        self.in_boot_loader = True

    def area(self, addr, length, kind=None):
        """The contents and offset holding [addr, addr + length), or None outside the memory."""
        for k, start, mem in self.areas:
            if (kind is None or k == kind) and start <= addr and addr + length <= start + len(mem):
                return mem, addr - start
        return None

    def info(self):
        version = bytes(self.areas[0][2][VERSION_OFFSET:VERSION_OFFSET + 6])
        maps = []
        for kind, start, mem in self.areas:
            maps += [start, len(mem), kind]
        return INFO.pack(self.type, *maps, version, self.id, self.bl_version, self.max_data_len)


def build_tree():
    mainboard_id = make_id(0x12, 0x34, 0x56)
    tukan_id = make_id(0x21, 0x43, 0x65)
    return [
        Device('Płyta główna', 0xFD, mainboard_id, ID_PC, 5, 256,
               (0x0, 0x1E000), (0x800200, 0x1000), (0x810000, 0x1000), 'V 1.06'),
        Device('Panel LCD', 0xFC, make_id(0x31, 0x32, 0x33), mainboard_id, 3, 256,
               (0x0, 0xE000), (0x800100, 0x800), (0x810000, 0x800), 'V 1.05'),
        Device('Ekspander GSM', 0x05, make_id(0x41, 0x42, 0x43), mainboard_id, 3, 128,
               (0x0, 0x7000), (0x800100, 0x400), (0x810000, 0x400), 'V 1.03'),
        Device('Ekspander Tukan', 0x0C, tukan_id, mainboard_id, 3, 128,
               (0x0, 0x7000), (0x800100, 0x400), (0x810000, 0x400), 'V 1.02'),
        Device('Tukan przekaźnik', 0x0B, make_id(0x51, 0x52, 0x53), tukan_id, 3, 64,
               (0x0, 0x1800), (0x800100, 0x200), (0x810000, 0x200), 'V 1.01'),
    ]


class Panel:
    def __init__(self, sock, devices):
        self.sock = sock
        self.devices = devices
        # the mainboard's data memory holds its settings
        settings = self.devices[0].areas[2][2]
        settings[:] = bytes((i * 7 + 3) & 0xFF for i in range(len(settings)))

    def log(self, text):
        print(text, flush=True)

    def answer(self, dev, port, cmd, payload):
        body = struct.pack('<HB', port, ord(cmd)) + payload
        frame = bytes([TO_PC]) + nibbles(struct.pack('<I', dev.parent) + body) + nibbles([crc(body)]) + bytes([EOT])
        time.sleep(BUS_DELAY)
        self.sock.sendall(frame)

    def linked(self, port):
        for dev in self.devices:
            if dev.in_boot_loader and port != 0 and dev.port == port:
                return dev
        return None

    def frame(self, marker, raw):
        if len(raw) % 2 or any(b > 0x0F for b in raw):
            self.log('Ramka z błędnymi danymi; zignorowano')
            return
        data = bytes(raw[i] | (raw[i + 1] << 4) for i in range(0, len(raw), 2))
        if len(data) < 2 or crc(data[:-1]) != data[-1]:
            self.log('Ramka z błędną sumą kontrolną; zignorowano')
            return
        data = data[:-1]
        if marker == LINK:
            dev_id, port = struct.unpack('<IH', data[:6])
            for dev in self.devices:
                if dev.id == dev_id and dev.in_boot_loader:
                    dev.port = port
                    self.log('Link: %s na porcie %d' % (dev.name, port))
                    return
            self.log('Link: brak urządzenia %08X' % dev_id)
            return
        _, port, cmd = struct.unpack('<IHB', data[:7])
        self.command(port, chr(cmd), data[7:])

    def command(self, port, cmd, payload):
        if cmd == 'b' and port == 0:
            found = [dev for dev in self.devices if dev.in_boot_loader]
            self.log('b: odpowiada %d urządzeń' % len(found))
            time.sleep(BROADCAST_DELAY)
            for dev in found:
                self.answer(dev, 0, 'i', dev.info())
                time.sleep(0.01)
            return
        if cmd == 'j' and port == 0:
            for dev in self.devices:
                dev.in_boot_loader = False
            self.log('j: wszystkie urządzenia wychodzą z bootloadera')
            return
        if cmd == 't':
            text = payload[1:].split(b'\0')[0].decode('cp1250', 'replace')
            self.log('Wyświetlacz: %s' % text)
            return
        if cmd in 'kv':
            self.log('%s: port %d, dane %s' % (cmd, port, payload.hex()))
            return
        dev = self.linked(port)
        if dev is None:
            self.log('%s: brak urządzenia na porcie %d' % (cmd, port))
            return
        if cmd == 'i':
            self.log('i: %s' % dev.name)
            self.answer(dev, port, 'i', dev.info())
        elif cmd == 'j':
            dev.in_boot_loader = False
            self.log('j: %s wychodzi z bootloadera' % dev.name)
        elif cmd in 'gsce':
            addr, length = struct.unpack('<II', payload[:8])
            found = self.memory(dev, cmd, addr, length, 0x10 if cmd == 'e' else None)
            if found is None:
                return
            mem, off = found
            if cmd == 'g':
                self.answer(dev, port, 's', payload[:8] + bytes(mem[off:off + length]))
            elif cmd == 's':
                mem[off:off + length] = payload[8:8 + length]
            elif cmd == 'c':
                self.answer(dev, port, 'c', payload[:8] + bytes([crc(mem[off:off + length])]))
            else:
                mem[off:off + length] = b'\xFF' * length
        elif cmd == 'm':
            dst, src, length = struct.unpack('<III', payload[:12])
            source, target = dev.area(src, length), dev.area(dst, length)
            self.log('m: %s, %d B 0x%X -> 0x%X%s' % (dev.name, length, src, dst,
                                                    '' if source and target else ' - poza pamięcią'))
            if source is not None and target is not None:
                target[0][target[1]:target[1] + length] = source[0][source[1]:source[1] + length]
        else:
            self.log('%s: nieznana komenda' % cmd)

    def memory(self, dev, cmd, addr, length, kind=None):
        found = dev.area(addr, length, kind)
        self.log('%s: %s, %d B @ 0x%X%s' % (cmd, dev.name, length, addr, '' if found else ' - poza pamięcią'))
        return found

    def run(self):
        buf = bytearray()
        while True:
            chunk = self.sock.recv(4096)
            if not chunk:
                self.log('Program zamknął połączenie')
                return
            buf += chunk
            while True:
                starts = [i for i, b in enumerate(buf) if b in (FROM_PC, LINK, TO_PC)]
                if not starts:
                    buf.clear()
                    break
                del buf[:starts[0]]
                end = buf.find(bytes([EOT]))
                if end < 0:
                    break
                marker, raw = buf[0], bytes(buf[1:end])
                del buf[:end + 1]
                if marker != TO_PC:        # 0x66 0xAA is the program's keep-alive
                    self.frame(marker, raw)


def main():
    parser = argparse.ArgumentParser(description='Stand-in for the control panel in update mode.')
    parser.add_argument('--port', type=int, default=5000)
    parser.add_argument('hosts', nargs='+')
    args = parser.parse_args()
    while True:
        for host in args.hosts:
            try:
                sock = socket.create_connection((host, args.port), timeout=1)
            except OSError:
                continue
            sock.settimeout(None)
            print('Połączono z %s:%d' % (host, args.port), flush=True)
            Panel(sock, build_tree()).run()
            sock.close()
            return 0
        time.sleep(1)


if __name__ == '__main__':
    sys.exit(main())
