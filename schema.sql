create table TestTransactions(Value varchar(50));
