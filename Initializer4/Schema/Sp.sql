IF OBJECT_ID('dbo.GlobalConfigSelectAll') IS NOT NULL DROP PROCEDURE dbo.GlobalConfigSelectAll
GO
CREATE PROCEDURE dbo.GlobalConfigSelectAll
AS
BEGIN
    SELECT gc_attr_name, gc_attr_value FROM GlobalConfig;
END
GO
IF OBJECT_ID('dbo.SmtpConfigGetValue') IS NOT NULL DROP PROCEDURE dbo.SmtpConfigGetValue
GO
CREATE PROCEDURE dbo.SmtpConfigGetValue
    @sc_attr_name nvarchar(64)
AS
BEGIN
    SELECT sc_attr_value FROM SmtpConfig WHERE sc_attr_name = @sc_attr_name;
END
GO
IF OBJECT_ID('dbo.SmtpConfigValueUpdate') IS NOT NULL DROP PROCEDURE dbo.SmtpConfigValueUpdate
GO
CREATE PROCEDURE dbo.SmtpConfigValueUpdate
    @sc_attr_name nvarchar(64),
    @sc_attr_value nvarchar(max)
AS
BEGIN
    UPDATE SmtpConfig SET sc_attr_value = @sc_attr_value WHERE sc_attr_name = @sc_attr_name;
END
GO
IF OBJECT_ID('dbo.LoginUserSelectByName') IS NOT NULL DROP PROCEDURE dbo.LoginUserSelectByName
GO
CREATE PROCEDURE dbo.LoginUserSelectByName
    @lu_name nvarchar(64)
AS
BEGIN
    SELECT lu_name, lu_type FROM LoginUser WHERE lu_name = @lu_name;
END
GO
IF OBJECT_ID('dbo.SystemEventLogSelectAll') IS NOT NULL DROP PROCEDURE dbo.SystemEventLogSelectAll
GO
CREATE PROCEDURE dbo.SystemEventLogSelectAll
AS
BEGIN
    SELECT sel_no, sel_type, sel_time, sel_message FROM SystemEventLog ORDER BY sel_no DESC;
END
GO
IF OBJECT_ID('dbo.CampaignSelectByType2') IS NOT NULL DROP PROCEDURE dbo.CampaignSelectByType2
GO
CREATE PROCEDURE dbo.CampaignSelectByType2
    @c_type int
AS
BEGIN
    SELECT c.c_no, c.c_id, c.c_type, c.c_name, c.c_name_desc, c.c_createtime, COALESCE(s.so_status, 0) AS so_status
    FROM Campaign c LEFT JOIN SendOption s ON s.c_id = c.c_id WHERE c.c_type = @c_type ORDER BY c.c_no;
END
GO
IF OBJECT_ID('dbo.CampaignSelectById') IS NOT NULL DROP PROCEDURE dbo.CampaignSelectById
GO
CREATE PROCEDURE dbo.CampaignSelectById
    @c_id uniqueidentifier
AS
BEGIN
    SELECT c_no, c_id, c_type, c_name, c_name_desc, c_createtime FROM Campaign WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignUpdate') IS NOT NULL DROP PROCEDURE dbo.CampaignUpdate
GO
CREATE PROCEDURE dbo.CampaignUpdate
    @c_id uniqueidentifier,
    @c_name nvarchar(256),
    @c_name_desc nvarchar(max)
AS
BEGIN
    UPDATE Campaign SET c_name = @c_name, c_name_desc = @c_name_desc WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignTargetSelectById') IS NOT NULL DROP PROCEDURE dbo.CampaignTargetSelectById
GO
CREATE PROCEDURE dbo.CampaignTargetSelectById
    @c_id uniqueidentifier
AS
BEGIN
    SELECT c_id, ct_connstr, ct_query, ct_from_addr, ct_subject, ct_htmlbody, ct_final_htmlbody, ct_trace, ct_trace_url, ct_test_toaddr
    FROM CampaignTarget WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignTargetSendUpdate') IS NOT NULL DROP PROCEDURE dbo.CampaignTargetSendUpdate
GO
CREATE PROCEDURE dbo.CampaignTargetSendUpdate
    @c_id uniqueidentifier,
    @ct_trace int,
    @ct_trace_url nvarchar(max),
    @ct_test_toaddr nvarchar(256)
AS
BEGIN
    UPDATE CampaignTarget SET ct_trace = @ct_trace, ct_trace_url = @ct_trace_url, ct_test_toaddr = @ct_test_toaddr WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignTargetFinalHtmlBodyUpdate') IS NOT NULL DROP PROCEDURE dbo.CampaignTargetFinalHtmlBodyUpdate
GO
CREATE PROCEDURE dbo.CampaignTargetFinalHtmlBodyUpdate
    @c_id uniqueidentifier,
    @ct_final_htmlbody nvarchar(max)
AS
BEGIN
    UPDATE CampaignTarget SET ct_final_htmlbody = @ct_final_htmlbody WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignTargetUpdateTestToAddr') IS NOT NULL DROP PROCEDURE dbo.CampaignTargetUpdateTestToAddr
GO
CREATE PROCEDURE dbo.CampaignTargetUpdateTestToAddr
    @c_id uniqueidentifier,
    @ct_test_toaddr nvarchar(256)
AS
BEGIN
    UPDATE CampaignTarget SET ct_test_toaddr = @ct_test_toaddr WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignLinkSelectByCid') IS NOT NULL DROP PROCEDURE dbo.CampaignLinkSelectByCid
GO
CREATE PROCEDURE dbo.CampaignLinkSelectByCid
    @c_id uniqueidentifier
AS
BEGIN
    SELECT cl_id, c_id, cl_destUrl FROM CampaignLink WHERE c_id = @c_id ORDER BY cl_id;
END
GO
IF OBJECT_ID('dbo.CampaignAttachSelectById') IS NOT NULL DROP PROCEDURE dbo.CampaignAttachSelectById
GO
CREATE PROCEDURE dbo.CampaignAttachSelectById
    @c_id uniqueidentifier
AS
BEGIN
    SELECT ca_no, c_id, ca_filename FROM CampaignAttach WHERE c_id = @c_id ORDER BY ca_no;
END
GO
IF OBJECT_ID('dbo.CampaignTestLogDelete') IS NOT NULL DROP PROCEDURE dbo.CampaignTestLogDelete
GO
CREATE PROCEDURE dbo.CampaignTestLogDelete
    @c_id uniqueidentifier
AS
BEGIN
    DELETE FROM CampaignTestLog WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.CampaignTestLogSelectById') IS NOT NULL DROP PROCEDURE dbo.CampaignTestLogSelectById
GO
CREATE PROCEDURE dbo.CampaignTestLogSelectById
    @c_id uniqueidentifier
AS
BEGIN
    SELECT ctl_no, c_id, ctl_to, ctl_err_type, ctl_message, ctl_time FROM CampaignTestLog WHERE c_id = @c_id ORDER BY ctl_no;
END
GO
IF OBJECT_ID('dbo.EventLogSelectById') IS NOT NULL DROP PROCEDURE dbo.EventLogSelectById
GO
CREATE PROCEDURE dbo.EventLogSelectById
    @c_id uniqueidentifier
AS
BEGIN
    SELECT el_no, c_id, el_type, el_time, el_message FROM EventLog WHERE c_id = @c_id ORDER BY el_no DESC;
END
GO
IF OBJECT_ID('dbo.SendOptionSelectById') IS NOT NULL DROP PROCEDURE dbo.SendOptionSelectById
GO
CREATE PROCEDURE dbo.SendOptionSelectById
    @c_id uniqueidentifier
AS
BEGIN
    SELECT c_id, so_status, so_flag, so_schedule, so_helo_domain, so_max_send, so_retry_intv, so_out_server, so_out_port, so_out_authuser, so_out_authpwd
    FROM SendOption WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.SendOptionUpdateStatus') IS NOT NULL DROP PROCEDURE dbo.SendOptionUpdateStatus
GO
CREATE PROCEDURE dbo.SendOptionUpdateStatus
    @c_id uniqueidentifier,
    @so_status int
AS
BEGIN
    UPDATE SendOption SET so_status = @so_status WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.SendOptionUpdate') IS NOT NULL DROP PROCEDURE dbo.SendOptionUpdate
GO
CREATE PROCEDURE dbo.SendOptionUpdate
    @c_id uniqueidentifier,
    @so_max_send int,
    @so_retry_intv int,
    @so_flag int,
    @so_helo_domain nvarchar(256),
    @so_out_server nvarchar(256),
    @so_out_port int,
    @so_out_authuser nvarchar(256),
    @so_out_authpwd nvarchar(256)
AS
BEGIN
    UPDATE SendOption SET so_max_send = @so_max_send, so_retry_intv = @so_retry_intv, so_flag = @so_flag, so_helo_domain = @so_helo_domain,
        so_out_server = @so_out_server, so_out_port = @so_out_port, so_out_authuser = @so_out_authuser, so_out_authpwd = @so_out_authpwd
    WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.SendOptionUpdateSetFlag') IS NOT NULL DROP PROCEDURE dbo.SendOptionUpdateSetFlag
GO
CREATE PROCEDURE dbo.SendOptionUpdateSetFlag
    @c_id uniqueidentifier,
    @so_flag int
AS
BEGIN
    UPDATE SendOption SET so_flag = so_flag | @so_flag WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.SendOptionUpdateUnSetFlag') IS NOT NULL DROP PROCEDURE dbo.SendOptionUpdateUnSetFlag
GO
CREATE PROCEDURE dbo.SendOptionUpdateUnSetFlag
    @c_id uniqueidentifier,
    @so_flag int
AS
BEGIN
    UPDATE SendOption SET so_flag = so_flag & ~@so_flag WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.SendOptionUpdateSchedule') IS NOT NULL DROP PROCEDURE dbo.SendOptionUpdateSchedule
GO
CREATE PROCEDURE dbo.SendOptionUpdateSchedule
    @c_id uniqueidentifier,
    @so_schedule datetime
AS
BEGIN
    UPDATE SendOption SET so_schedule = @so_schedule WHERE c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.ContactInsert') IS NOT NULL DROP PROCEDURE dbo.ContactInsert
GO
CREATE PROCEDURE dbo.ContactInsert
    @ab_id uniqueidentifier,
    @c_name nvarchar(256),
    @c_email nvarchar(256),
    @c_subscribe int,
    @c_usrcol01 nvarchar(256),
    @c_usrcol02 nvarchar(256),
    @c_usrcol03 nvarchar(256),
    @c_usrcol04 nvarchar(256),
    @c_usrcol05 nvarchar(256)
AS
BEGIN
    INSERT INTO Contact (ab_id, c_name, c_email, c_subscribe, c_usrcol01, c_usrcol02, c_usrcol03, c_usrcol04, c_usrcol05)
    VALUES (@ab_id, @c_name, @c_email, @c_subscribe, @c_usrcol01, @c_usrcol02, @c_usrcol03, @c_usrcol04, @c_usrcol05);
END
GO
IF OBJECT_ID('dbo.ContactDelete') IS NOT NULL DROP PROCEDURE dbo.ContactDelete
GO
CREATE PROCEDURE dbo.ContactDelete
    @ab_id uniqueidentifier,
    @c_id int
AS
BEGIN
    DELETE FROM Contact WHERE ab_id = @ab_id AND c_id = @c_id;
END
GO
IF OBJECT_ID('dbo.ContactSubscribeUpdate') IS NOT NULL DROP PROCEDURE dbo.ContactSubscribeUpdate
GO
CREATE PROCEDURE dbo.ContactSubscribeUpdate
    @c_email nvarchar(256),
    @c_subscribe int
AS
BEGIN
    UPDATE Contact SET c_subscribe = @c_subscribe WHERE c_email = @c_email;
END
GO
