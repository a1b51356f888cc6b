create table MideRo_Action(AId int identity(1,1) primary key, AName varchar(50), AValue varchar(50));
create table MideRo_Role(RId int identity(1,1) primary key, RName varchar(50));
create table MideRo_Role_Action(RId int, AId int);
