IF OBJECT_ID('dbo.GlobalConfigSelectAll') IS NOT NULL DROP PROCEDURE dbo.GlobalConfigSelectAll
GO
CREATE PROCEDURE dbo.GlobalConfigSelectAll
AS
BEGIN
    SELECT gc_attr_name, gc_attr_value FROM GlobalConfig;
END
GO
