# Stand-in for SQL Server: a TDS server on 127.0.0.1:1433 that answers what Mono's SqlClient sends here
# and keeps each database that it is given as a SQLite file in data/, so that sqlite3 does the SQL work.
import os, socket, sqlite3, struct, sys, threading

names = sys.argv[1:]


def read(s):
	body = b''
	while True:
		head = s.recv(8, socket.MSG_WAITALL)
		if len(head) < 8:
			return None, None
		kind, status, size = struct.unpack('>BBH', head[:4])
		body += s.recv(size - 8, socket.MSG_WAITALL)
		if status & 1:
			return kind, body


def send(s, body):
	s.sendall(struct.pack('>BBHHBB', 4, 1, len(body) + 8, 0, 1, 0) + body)


def text(value, width='B'):
	return struct.pack('<' + width, len(value)) + value.encode('utf-16le')


def token(kind, body):
	return struct.pack('<BH', kind, len(body)) + body


def done(status, count=0):
	return struct.pack('<BHHQ', 0xFD, status, 0, count)


def error(number, message):
	return token(0xAA, struct.pack('<IBB', number, 1, 16) + text(message, 'H') + text('') + text('') + bytes(4)) + done(2)


def serve(s):
	while True:
		kind, body = read(s)
		if kind is None:
			break
		if kind == 0x12:
			send(s, bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 255, 9, 0, 0, 0, 0, 0, 2]))
		elif kind == 0x10:
			start, size = struct.unpack('<HH', body[68:72])
			name = body[start:start + 2 * size].decode('utf-16le')
			if name not in names:
				send(s, error(4060, 'Cannot open database "%s" requested by the login.' % name))
				break
			db = sqlite3.connect('data/%s.db' % name)
			ack = struct.pack('<B4s', 1, b'\x74\0\0\4') + text('SQL Server stand-in') + bytes(4)
			send(s, token(0xE3, b'\1' + text(name) + text('')) + token(0xAD, ack) + done(0))
		else:
			try:
				count = db.execute(body[struct.unpack('<I', body[:4])[0]:].decode('utf-16le')).rowcount
				db.commit()
				send(s, done(0x10, max(count, 0)))
			except sqlite3.Error as e:
				send(s, error(50000, str(e)))
	s.close()


for name in names:
	if not os.path.exists('data/%s.db' % name):
		sqlite3.connect('data/%s.db' % name).executescript(open('schema.sql').read())
server = socket.create_server(('127.0.0.1', 1433))
while True:
	threading.Thread(target=serve, args=(server.accept()[0],)).start()
