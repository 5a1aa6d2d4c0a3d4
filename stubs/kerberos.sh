# Stand-in for the domain's sign-in: a local Kerberos realm whose KDC gives SqlClient a ticket for MSSQLSvc/localhost.
export KRB5_CONFIG=$PWD/stubs/krb5.conf KRB5_KDC_PROFILE=$PWD/stubs/krb5.conf KRB5CCNAME=$PWD/data/krb5cc
if [ ! -f data/principal ]; then
	kdb5_util create -s -P backend
	kadmin.local -q "addprinc -pw backend $(whoami)"
	kadmin.local -q "addprinc -randkey MSSQLSvc/localhost"
fi
krb5kdc -n > data/kdc.log 2>&1 &
until echo backend | kinit $(whoami); do sleep 1; done
