import sqlite3, urllib.error, urllib.request
import pytest

URL = 'http://127.0.0.1:8080/Service1.asmx'


def test_wsdl_describes_transaction():
	assert '<wsdl:operation name="Transaction">' in urllib.request.urlopen(URL + '?wsdl').read().decode()


def rows(name):
	return sqlite3.connect('data/%s.db' % name).execute('select Value from TestTransactions').fetchall()


def test_transaction_writes_a_row_in_each_database_then_faults():
	names = ['Northwind', 'pubs', 'DataBaseCourse']
	before = {name: rows(name) for name in names}
	envelope = b'<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body><Transaction xmlns="http://tempuri.org/"/></soap:Body></soap:Envelope>'
	headers = {'Content-Type': 'text/xml; charset=utf-8', 'SOAPAction': '"http://tempuri.org/Transaction"'}
	with pytest.raises(urllib.error.HTTPError) as fault:
		urllib.request.urlopen(urllib.request.Request(URL, envelope, headers))
	assert fault.value.code == 500 and b'<soap:Fault>' in fault.value.read()
	for name in names:
		assert rows(name) == before[name] + [(name,)]
