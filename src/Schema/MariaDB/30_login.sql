-- Login tokens, users, operation log and URL permissions (issue 5).
-- TB_UserInfo_Token: live login tokens (KTokenConfigTools; dEndDate is "yyyy-MM-dd HH:mm:ss" text, compared as text);
-- TB_UserInfo: login users, sIsMMU = '1' marks an MMU account (USSQL_KIOA.SQL_MMU_Login_Check);
-- TB_SystemLog: operation log (DBLogTools; module and type are numbers as text);
-- K_Role / K_Menu / K_Power: roles (D2_ID), menus (D1_ID, D2_URL) and which role may open which menu (UsKPowerTools).
-- ippd_b_users_user: the user centre's password hash per user (KControlTools.GetLoginUserInfoPassWordViewBag).
CREATE TABLE IF NOT EXISTS TB_UserInfo_Token (
    iID        int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sToken     varchar(200) NOT NULL,
    sUserID    varchar(100) NOT NULL DEFAULT '',
    sLoginID   varchar(100) NOT NULL DEFAULT '',
    sTokenInfo text,
    dEndDate   varchar(30)  NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS TB_UserInfo (
    iID        int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sUserID    varchar(100) NOT NULL UNIQUE,
    sLoginID   varchar(100) NOT NULL UNIQUE,
    sUserName  varchar(100) NOT NULL DEFAULT '',
    sOID       varchar(100) NOT NULL DEFAULT '',
    sONAME     varchar(200) NOT NULL DEFAULT '',
    sRoleID    varchar(100) NOT NULL DEFAULT '',
    sUserEmail varchar(200) NOT NULL DEFAULT '',
    sUserPIC   varchar(500) NOT NULL DEFAULT '',
    sUserSex   varchar(10)  NOT NULL DEFAULT '',
    sUserTel   varchar(50)  NOT NULL DEFAULT '',
    sToken     varchar(200) NOT NULL DEFAULT '',
    sIsMMU     varchar(2)   NOT NULL DEFAULT '0'
);

CREATE TABLE IF NOT EXISTS ippd_b_users_user (
    userid        varchar(100) NOT NULL PRIMARY KEY,
    loginpassword varchar(100) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS TB_SystemLog (
    iID         int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sLogModel   varchar(20)  NOT NULL DEFAULT '',
    sLogType    varchar(20)  NOT NULL DEFAULT '',
    sLogTitle   varchar(500) NOT NULL DEFAULT '',
    sLogInfo    text,
    sLogSQL     text,
    sOID        varchar(100) NOT NULL DEFAULT '',
    sUserID     varchar(100) NOT NULL DEFAULT '',
    dCreateDate datetime     NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS K_Role (
    oid     int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    D2_ID   varchar(100) NOT NULL UNIQUE,
    D2_Name varchar(100) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS K_Menu (
    oid     int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    D1_ID   varchar(100) NOT NULL UNIQUE,
    D1_Name varchar(100) NOT NULL DEFAULT '',
    D2_URL  varchar(500) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS K_Power (
    oid   int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    D1_ID varchar(100) NOT NULL,
    D2_ID varchar(100) NOT NULL
);

-- UserInfoCacheTools reads [dbo].[Us_E_USER] and [dbo].[Us_I_RoomGroup] (SQL Server syntax): on MariaDB it runs
-- with sql_mode=MSSQL, so these tables must be in a database named dbo. UsRoomGroupID '--ALL--' = every room;
-- Roomids = room ids separated by ','.
CREATE TABLE IF NOT EXISTS Us_E_USER (
    UsUserID      varchar(100) NOT NULL PRIMARY KEY,
    UsLoginID     varchar(100) NOT NULL DEFAULT '',
    UsUserName    varchar(100) NOT NULL DEFAULT '',
    UsRoomGroupID varchar(100) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS Us_I_RoomGroup (
    ID      varchar(100) NOT NULL PRIMARY KEY,
    Roomids text
);
