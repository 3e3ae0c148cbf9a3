CREATE TABLE [dbo].[GlobalConfig] ([gc_attr_name] nvarchar(64) NOT NULL PRIMARY KEY, [gc_attr_value] nvarchar(max) NULL)
GO
CREATE TABLE [dbo].[SmtpConfig] ([sc_attr_name] nvarchar(64) NOT NULL PRIMARY KEY, [sc_attr_value] nvarchar(max) NULL)
GO
CREATE TABLE [dbo].[LoginUser] ([lu_name] nvarchar(64) NOT NULL PRIMARY KEY, [lu_type] int NOT NULL)
GO
CREATE TABLE [dbo].[SystemEventLog] ([sel_no] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [sel_type] int NOT NULL, [sel_time] datetime NOT NULL, [sel_message] nvarchar(max) NULL)
GO
CREATE TABLE [dbo].[Campaign] ([c_no] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [c_id] uniqueidentifier NOT NULL UNIQUE, [c_type] int NOT NULL, [c_name] nvarchar(256) NOT NULL, [c_name_desc] nvarchar(max) NULL, [c_createtime] datetime NOT NULL)
GO
CREATE TABLE [dbo].[CampaignTarget] ([c_id] uniqueidentifier NOT NULL PRIMARY KEY, [ct_connstr] nvarchar(max) NULL, [ct_query] nvarchar(max) NULL, [ct_from_addr] nvarchar(256) NULL, [ct_subject] nvarchar(max) NULL, [ct_htmlbody] nvarchar(max) NULL, [ct_final_htmlbody] nvarchar(max) NULL, [ct_trace] int NOT NULL, [ct_trace_url] nvarchar(max) NULL, [ct_test_toaddr] nvarchar(256) NULL)
GO
CREATE TABLE [dbo].[CampaignLink] ([cl_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [c_id] uniqueidentifier NOT NULL, [cl_destUrl] nvarchar(max) NOT NULL)
GO
CREATE TABLE [dbo].[CampaignAttach] ([ca_no] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [c_id] uniqueidentifier NOT NULL, [ca_filename] nvarchar(256) NOT NULL)
GO
CREATE TABLE [dbo].[CampaignTestLog] ([ctl_no] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [c_id] uniqueidentifier NOT NULL, [ctl_to] nvarchar(256) NULL, [ctl_err_type] int NOT NULL, [ctl_message] nvarchar(max) NULL, [ctl_time] datetime NOT NULL)
GO
CREATE TABLE [dbo].[EventLog] ([el_no] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [c_id] uniqueidentifier NOT NULL, [el_type] int NOT NULL, [el_time] datetime NOT NULL, [el_message] nvarchar(max) NULL)
GO
CREATE TABLE [dbo].[SendOption] ([c_id] uniqueidentifier NOT NULL PRIMARY KEY, [so_status] int NOT NULL, [so_flag] int NOT NULL, [so_schedule] datetime NOT NULL, [so_helo_domain] nvarchar(256) NULL, [so_max_send] int NOT NULL, [so_retry_intv] int NOT NULL, [so_out_server] nvarchar(256) NULL, [so_out_port] int NOT NULL, [so_out_authuser] nvarchar(256) NULL, [so_out_authpwd] nvarchar(256) NULL)
GO
CREATE TABLE [dbo].[Contact] ([c_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [ab_id] uniqueidentifier NOT NULL, [c_name] nvarchar(256) NULL, [c_email] nvarchar(256) NOT NULL, [c_subscribe] int NOT NULL, [c_usrcol01] nvarchar(256) NULL, [c_usrcol02] nvarchar(256) NULL, [c_usrcol03] nvarchar(256) NULL, [c_usrcol04] nvarchar(256) NULL, [c_usrcol05] nvarchar(256) NULL)
GO
