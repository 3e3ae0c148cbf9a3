UPDATE [dbo].[GlobalConfig] SET [gc_attr_value] = N'460' WHERE [gc_attr_name] = N'Version'
GO
