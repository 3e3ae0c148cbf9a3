INSERT INTO [dbo].[GlobalConfig] ([gc_attr_name], [gc_attr_value]) VALUES (N'Version', N'400')
GO
INSERT INTO [dbo].[SmtpConfig] ([sc_attr_name], [sc_attr_value]) VALUES (N'GlobalHostName', N'localhost')
GO
