/*
 * Exposes one SOAP operation that inserts a marker row into TestTransactions in three local SQL
 * Server databases, over four connections used one after another, and then always fails with a
 * server fault. The connections differ in how they join a distributed transaction: the first two
 * use automatic enlistment, the third opts out, and the fourth opts out but joins the COM+ context
 * transaction explicitly.
 */
namespace Transactions
{
	using System.ComponentModel;
	using System.Web;
	using System.Web.Services;
	using System.Data.SqlClient;
	using System.EnterpriseServices;
	using System.Web.Services.Protocols;
	
	public class Service1 : System.Web.Services.WebService
	{
		public Service1()
		{

			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components stays null because InitializeComponent is empty, so only the base
			// disposal runs.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		[WebMethod]
		public void Transaction()
		{
			//start a transaction using one connection
			using(SqlConnection conn = new SqlConnection("Server=(local);DataBase=Northwind;Integrated Security=True;Application Name = Advanced ADO.NET + Cross Database Transactions;Pooling=true;Max Pool Size=5;Min Pool Size = 2;Connect timeout=30;"))
			{
				// Pooling keys on the full connection string, so the Northwind and pubs strings
				// each get their own pool, while the third and fourth strings are identical and
				// share one pool.
				conn.Open();
				
				SqlCommand cmd = new SqlCommand("insert into TestTransactions(Value) values ('Northwind')", conn);
				
				cmd.ExecuteNonQuery();

				conn.Close();
			}
			
			//start a transaction using another connection
			using(SqlConnection conn = new SqlConnection("Server=(local);DataBase=pubs;Integrated Security=True;Application Name = Advanced ADO.NET + Cross Database Transactions;Pooling=true;Max Pool Size=5;Min Pool Size = 2;Connect timeout=30;"))
			{
				conn.Open();
				
				SqlCommand cmd = new SqlCommand("insert into TestTransactions(Value) values ('pubs')", conn);
				
				cmd.ExecuteNonQuery();

				conn.Close();
			}

			//start a transaction using another connection
			using(SqlConnection conn = new SqlConnection("Server=(local);DataBase=DataBaseCourse;Integrated Security=True;Application Name = Advanced ADO.NET + Cross Database Transactions;Pooling=true;Max Pool Size=5;Min Pool Size = 2;Connect timeout=30;Enlist=false"))
			{
				// Enlist=false keeps this connection out of any ambient transaction, so its insert
				// commits on its own whatever happens to the fault thrown below.
				conn.Open();
				
				SqlCommand cmd = new SqlCommand("insert into TestTransactions(Value) values ('DataBaseCourse')", conn);
				
				cmd.ExecuteNonQuery();

				conn.Close();
			}
			//start a transaction using another connection
			using(SqlConnection conn = new SqlConnection("Server=(local);DataBase=DataBaseCourse;Integrated Security=True;Application Name = Advanced ADO.NET + Cross Database Transactions;Pooling=true;Max Pool Size=5;Min Pool Size = 2;Connect timeout=30;Enlist=false"))
			{
				conn.Open();
				
				// Automatic enlistment is off for this string, so this call is the only thing that
				// ties the following insert to the current COM+ context transaction.
				conn.EnlistDistributedTransaction((ITransaction)ContextUtil.Transaction);
				SqlCommand cmd = new SqlCommand("insert into TestTransactions(Value) values ('Enlisted')", conn);
				cmd.ExecuteNonQuery();

				conn.Close();
			}

			//throw an exception
			throw new SoapException("We blew up...", SoapException.ServerFaultCode);

		}
	}
}
